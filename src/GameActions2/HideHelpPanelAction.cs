/*
 * Script command that hides the help panel and always succeeds.
 */
namespace GameActions2
{
	using App.Windows;
	using Execution;

	public class HideHelpPanelAction : Function
	{
		public HideHelpPanelAction()
		{
		}

		public override string GetName()
		{
			return "HideHelpPanel";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			HelpPanel.Hide();
			return true;
		}

		public const string ActionName = "HideHelpPanel";
	}
}
