/*
 * Script command that calls SetDialogTitle on the default state with its two string arguments, in
 * the order given.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Singletons;

	public class SetDialogActiveNodeAction : Function
	{
		public SetDialogActiveNodeAction()
		{
			this.AddArgument(StringTable.pae(65922), ValueType.String);
			this.AddArgument(StringTable.pae(65952), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(65978);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// ShowDialog reads this value back through GetDialogTitle to choose the node to open.
			DefaultState.Instance.SetDialogTitle(context.GetArgument(0).ToString(), context.GetArgument(1).ToString());
			return true;
		}

		public const string ActionName = "SetDialogActiveNode";
	}
}
