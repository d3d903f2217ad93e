/*
 * Script command that passes its single int argument to SetStage on the main game screen.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class ChangeHintWidgetStyleAction : Function
	{
		public ChangeHintWidgetStyleAction()
		{
			this.AddArgument(StringTable.pae(63492), ValueType.Int);
		}

		public override string GetName()
		{
			return "ChangeHintWidgetStyle";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			MainGameScreen screen = WindowManager.Instance.FindForm<MainGameScreen>();
			// If the main game screen is missing, the command logs an error and fails instead of
			// changing anything.
			if (screen == null)
			{
				LogSinkRegistry.WriteToDefault("Error: ScenesForm is not registered!!!");
				return false;
			}
			screen.SetStage(context.GetArgument(0).AsInt());
			return true;
		}

		public const string ActionName = "ChangeHintWidgetStyle";
	}
}
