namespace Flow
{
	/// <summary>
	/// What TaskTracker.Changed reports: Idle once the current task index has moved on.
	/// </summary>
	public enum TaskState
	{
		Idle,
	}

	public delegate void TaskChangedHandler(TaskTracker tracker, TaskState state);
}
