namespace Attributes
{
	/// <summary>
	/// Attribute indexes of NamedItem.
	/// </summary>
	public enum AttributeId
	{
		Key = 0,
	}
}
