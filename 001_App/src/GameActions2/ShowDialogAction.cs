namespace GameActions2
{
	using App.DialogTree;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;
	using Singletons;

	public class ShowDialogAction : Function
	{
		public ShowDialogAction()
		{
			this.AddArgument(StringTable.pae(66240), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(66270);
		}

		/// <summary>
		/// Fails when the dialog is unknown or its stored active node is not among its nodes.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			return DefaultState.Instance.RunDialog(context.GetArgument(0).ToString());
		}

		public const string ActionName = "ShowDialog";
	}
}
