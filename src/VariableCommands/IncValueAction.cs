/*
 * Script command that passes a variable name and a dynamic value to AppendValue on the shared
 * Singleton instance. It always returns true.
 */
namespace VariableCommands
{
	using db;
	using Execution;
	using Services;

	public class IncValueAction : Function
	{
		public IncValueAction()
		{
			this.AddArgument(StringTable.pae(66646), ValueType.String);
			this.AddArgument(StringTable.pae(66664), ValueType.Dynamic);
		}

		public override string GetName()
		{
			return "IncValue";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			Singleton.Instance.AppendValue(context.GetArgument(0).ToString(), context.GetArgument(1));
			return true;
		}

		public const string ActionName = "IncValue";
	}
}
