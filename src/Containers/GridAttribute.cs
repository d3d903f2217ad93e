namespace Containers
{
	/// <summary>
	/// Attribute indexes of ResizableGrid, in the order of its attribute name table.
	/// </summary>
	public enum GridAttribute
	{
		Rows = 0,
		Columns = 1,
	}

	/// <summary>
	/// Attribute indexes of PooledGrid; its own names follow the two of ResizableGrid.
	/// </summary>
	public enum PooledAttribute
	{
		ItemType = 2,
	}
}
