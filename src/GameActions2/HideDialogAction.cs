/*
 * Script command that passes the "dt_dialog" form name and the bis_scenes slide position to the
 * slide form manager.
 */
namespace GameActions2
{
	using App.Widgets;
	using Execution;

	public class HideDialogAction : Function
	{
		public HideDialogAction()
		{
		}

		public override string GetName()
		{
			return "HideDialog";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			SlideFormManager.Instance.ShowOrSlide("dt_dialog", SlideFormManager.SlidePosition.bis_scenes);
			return true;
		}

		public const string ActionName = "HideDialog";
	}
}
