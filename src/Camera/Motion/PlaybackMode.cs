namespace Camera.Motion
{
	/// <summary>
	/// The pointer action done at the end of a queued move. A drag is a press at its start and a
	/// release at its end; the callers name these after their place in the drag.
	/// </summary>
	public enum PlaybackMode
	{
		Press,
		Release,
		Click,
		Begin = Press,
		Immediate = Press,
		Replace = Press,
		Continue = Release,
		Chained = Release,
		Append = Release,
		Single = Click,
	}
}
