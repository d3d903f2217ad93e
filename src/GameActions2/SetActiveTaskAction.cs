/*
 * Script command that jumps the default task tracker to the task named in its string argument. It
 * always succeeds.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Flow;

	public class SetActiveTaskAction : Function
	{
		public SetActiveTaskAction()
		{
			this.AddArgument(StringTable.pae(64198), ValueType.String);
		}

		public override string GetName()
		{
			return "SetActiveTask";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			DefaultTaskTracker.Instance.JumpToTask(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "SetActiveTask";
	}
}
