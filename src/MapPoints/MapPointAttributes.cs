namespace MapPoints
{
	/// <summary>
	/// PointMap's attribute.
	/// </summary>
	public enum MapPointAttribute
	{
		MapId,
	}

	/// <summary>
	/// MapPoint's attributes, indexes 0 and 1.
	/// </summary>
	public enum MapPointField
	{
		PointId,
		Marked,
	}
}
