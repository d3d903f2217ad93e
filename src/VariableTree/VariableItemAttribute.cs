namespace VariableTree
{
	/// <summary>
	/// Attribute indexes of Variable, in the order of its attribute name table.
	/// </summary>
	public enum VariableItemAttribute
	{
		Key = 0,
		Value = 1,
	}

	/// <summary>
	/// Attribute indexes of VariableFolder.
	/// </summary>
	public enum FolderAttribute
	{
		Key = 0,
	}
}
