/*
 * Script command that marks a task as complete on the default task tracker, using its string
 * argument as the task name. It always succeeds.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Flow;

	public class CompleteTaskAction : Function
	{
		public CompleteTaskAction()
		{
			this.AddArgument(StringTable.pae(63238), ValueType.String);
		}

		public override string GetName()
		{
			return "CompleteTask";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			DefaultTaskTracker.Instance.CompleteTask(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "CompleteTask";
	}
}
