/*
 * Script command that passes its Boolean argument to SetDragActive on the main game screen.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class SetHudVisibilityAction : Function
	{
		public SetHudVisibilityAction()
		{
			this.AddArgument(StringTable.pae(64616), ValueType.Boolean);
		}

		public override string GetName()
		{
			return StringTable.pae(64636);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			MainGameScreen screen = WindowManager.Instance.FindForm<MainGameScreen>();
			// Without the main game screen the command logs a message from the string table and
			// fails.
			if (screen == null)
			{
				LogSinkRegistry.WriteToDefault(StringTable.pae(64672));
				return false;
			}
			screen.SetDragActive(context.GetArgument(0).AsBool());
			return true;
		}

		public const string ActionName = "SetHudVisibility";
	}
}
