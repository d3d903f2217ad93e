namespace VariableModel
{
	/// <summary>
	/// Attribute indexes of VariableLeaf, in the order of its attribute name table.
	/// </summary>
	public enum VariableAttribute
	{
		Key = 0,
		Value = 1,
	}
}
