/*
 * Script command that assigns its dynamic argument to an existing variable in the Singleton
 * service, and only to one that already exists.
 */
namespace VariableCommands
{
	using Components;
	using db;
	using Execution;
	using Services;

	public class SetValueAction : Function
	{
		public SetValueAction()
		{
			this.AddArgument(StringTable.pae(66828), ValueType.String);
			this.AddArgument(StringTable.pae(66846), ValueType.Dynamic);
		}

		public override string GetName()
		{
			return "SetValue";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			DataValue value = Singleton.Instance.GetValue(context.GetArgument(0).ToString());
			// A missing variable is skipped quietly, and the result of TryAssignValue is ignored,
			// so the command always reports success.
			if (value != null)
			{
				value.TryAssignValue(context.GetArgument(1));
			}
			return true;
		}

		public const string ActionName = "SetValue";
	}
}
