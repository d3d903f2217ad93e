namespace Game.Maps
{
	/// <summary>
	/// A point's state in PathMap's breadth-first search.
	/// </summary>
	public enum SearchState
	{
		None,
		WaveFront,
	}

	/// <summary>
	/// MapLink's attribute.
	/// </summary>
	public enum MapLinkAttribute
	{
		TargetId,
	}
}
