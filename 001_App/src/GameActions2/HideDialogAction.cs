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

		/// <summary>
		/// Closes the dialog window through the dialog manager.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			Singletons.DefaultState.Instance.ExitDialog();
			return true;
		}

		public const string ActionName = "HideDialog";
	}
}
