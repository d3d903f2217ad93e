namespace Game.Items
{
	/// <summary>
	/// ItemEntry's attributes in the order of its name table; None is the count.
	/// </summary>
	public enum ItemAttribute
	{
		Id,
		ItemName,
		BaseItemName,
		ItemIcon,
		StackSize,
		ItemType,
		Description,
		None,
	}
}
