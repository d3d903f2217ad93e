/*
 * Script command that hides the sub-scene of the main game screen.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using Execution;
	using Forms;

	public class CloseSubsceneAction : Function
	{
		public CloseSubsceneAction()
		{
		}

		public override string GetName()
		{
			return "CloseSubscene";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			MainGameScreen screen = WindowManager.Instance.FindForm<MainGameScreen>();
			// Without the main game screen the command logs and returns false.
			if (screen == null)
			{
				LogSinkRegistry.WriteToDefault("Miss CpScenesForm!");
				return false;
			}
			screen.HideSubScene();
			return true;
		}

		public const string ActionName = "CloseSubscene";
	}
}
