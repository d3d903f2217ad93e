/*
 * Script command that reads a named variable from the Singleton service and returns a copy of it
 * as its single dynamic result.
 */
namespace VariableCommands
{
	using App.Logging2;
	using Components;
	using db;
	using Execution;
	using Services;

	public class GetValueAction : Function
	{
		public GetValueAction()
		{
			this.AddArgument(StringTable.pae(66704), ValueType.String);
			this.ReturnTypes.Add(ValueType.Dynamic);
		}

		public override string GetName()
		{
			return "GetValue";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			DataValue value = Singleton.Instance.GetValue(context.GetArgument(0).ToString());
			// An unknown variable is logged by name and fails the command, and nothing is pushed.
			if (value == null)
			{
				LogSinkRegistry.WriteFormatToDefault("Can't find '{0}' variable.", new object[]
				{
					context.GetArgument(0).ToString()
				});
				return false;
			}
			// CopyFrom fills the pushed result from the stored value instead of returning the
			// stored object itself.
			context.PushResult().CopyFrom(value);
			return true;
		}

		public const string ActionName = "GetValue";
	}
}
