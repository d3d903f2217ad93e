/*
 * Script command that starts a tutorial, but only when the current profile's Difficulty2 value is
 * 0.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Game.Saves;
	using Guidance;

	public class StartTutorialAction : Function
	{
		public StartTutorialAction()
		{
			this.AddArgument(StringTable.pae(65154), ValueType.String);
		}

		public override string GetName()
		{
			return "StartTutorial";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			Profile profile = SaveManager.Instance.GetCurrentProfile();
			// With no profile the command fails.
			if (profile == null)
			{
				return false;
			}
			// Any other difficulty value skips the tutorial but still returns true.
			if ((int)profile.Difficulty2 == 0)
			{
				DefaultGuidanceController.Instance.Start(context.GetArgument(0).ToString());
			}
			return true;
		}

		public const string ActionName = "StartTutorial";
	}
}
