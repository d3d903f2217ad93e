/*
 * Script command that stops the default guidance controller and always succeeds.
 */
namespace GameActions2
{
	using Execution;
	using Guidance;

	public class StopTutorialAction : Function
	{
		public StopTutorialAction()
		{
		}

		public override string GetName()
		{
			return "StopTutorial";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			DefaultGuidanceController.Instance.Stop();
			return true;
		}

		public const string ActionName = "StopTutorial";
	}
}
