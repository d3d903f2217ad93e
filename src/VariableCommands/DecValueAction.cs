/*
 * Script command that passes a variable name and a dynamic value to PrependValue on the shared
 * Singleton instance. It always returns true.
 */
namespace VariableCommands
{
	using db;
	using Execution;
	using Services;

	public class DecValueAction : Function
	{
		public DecValueAction()
		{
			this.AddArgument(StringTable.pae(66588), ValueType.String);
			this.AddArgument(StringTable.pae(66606), ValueType.Dynamic);
		}

		public override string GetName()
		{
			return "DecValue";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			Singleton.Instance.PrependValue(context.GetArgument(0).ToString(), context.GetArgument(1));
			return true;
		}

		public const string ActionName = "DecValue";
	}
}
