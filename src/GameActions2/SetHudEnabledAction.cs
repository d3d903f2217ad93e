/*
 * Script command that passes its Boolean argument to SetSubSceneVisible on the main game screen.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class SetHudEnabledAction : Function
	{
		public SetHudEnabledAction()
		{
			this.AddArgument(StringTable.pae(64724), ValueType.Boolean);
		}

		public override string GetName()
		{
			return StringTable.pae(64744);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			MainGameScreen screen = WindowManager.Instance.FindForm<MainGameScreen>();
			// A missing main game screen is logged with a message from the string table and fails
			// the command.
			if (screen == null)
			{
				LogSinkRegistry.WriteToDefault(StringTable.pae(64774));
				return false;
			}
			screen.SetSubSceneVisible(context.GetArgument(0).AsBool());
			return true;
		}

		public const string ActionName = "SetHudEnabled";
	}
}
