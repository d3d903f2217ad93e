/*
 * Script command that enables or disables a dialog node on the default state. It takes two string
 * arguments and a Boolean flag.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Singletons;

	public class SetDialogNodeEnabledAction : Function
	{
		public SetDialogNodeEnabledAction()
		{
			this.AddArgument(StringTable.pae(66118), ValueType.String);
			this.AddArgument(StringTable.pae(66148), ValueType.String);
			this.AddArgument(StringTable.pae(66174), ValueType.Boolean);
		}

		public override string GetName()
		{
			return StringTable.pae(66196);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// The third argument is read with AsBool; the command reports success whatever the
			// state does with it.
			DefaultState.Instance.SetNodeEnabled(context.GetArgument(0).ToString(), context.GetArgument(1).ToString(), context.GetArgument(2).AsBool());
			return true;
		}

		public const string ActionName = "SetDialogNodeEnabled";
	}
}
