namespace Links
{
	/// <summary>
	/// Attribute indexes of EntityLink.
	/// </summary>
	public enum LinkAttribute
	{
		Href = 0,
	}
}
