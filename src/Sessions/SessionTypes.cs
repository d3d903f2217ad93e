namespace Sessions
{
	/// <summary>
	/// Session's own attributes, indexes 0 to 8 in the order of its name table.
	/// </summary>
	public enum SessionAttribute
	{
		SceneName,
		SceneType,
		TimeScale,
		Timestamp,
		ErrorMessage,
		HasError,
		IsSaving,
		Retries,
		IsRestarting,
	}

	/// <summary>
	/// What SessionFailed reports.
	/// </summary>
	public enum SessionEventArgs
	{
		Failed,
	}

	public delegate void SessionFailedHandler(Session sender, SessionEventArgs e);
}
