/*
 * Script command that passes its string argument to SetError on the session instance. It always
 * succeeds.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Sessions;

	public class SetObjectiveAction : Function
	{
		public SetObjectiveAction()
		{
			this.AddArgument(StringTable.pae(64884), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(64906);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			Session.Instance.SetError(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "SetObjective";
	}
}
