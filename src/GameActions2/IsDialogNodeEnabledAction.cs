/*
 * Script command that asks the default state whether a dialog node is enabled. It takes two string
 * arguments and pushes the answer as its single Boolean result.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Singletons;

	public class IsDialogNodeEnabledAction : Function
	{
		public IsDialogNodeEnabledAction()
		{
			this.AddArgument(StringTable.pae(66020), ValueType.String);
			this.AddArgument(StringTable.pae(66050), ValueType.String);
			this.ReturnTypes.Add(ValueType.Boolean);
		}

		public override string GetName()
		{
			return StringTable.pae(66076);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// The two arguments are passed to IsNodeEnabled in their original order.
			context.PushResult().SetBool(DefaultState.Instance.IsNodeEnabled(context.GetArgument(0).ToString(), context.GetArgument(1).ToString()));
			return true;
		}

		public const string ActionName = "IsDialogNodeEnabled";
	}
}
