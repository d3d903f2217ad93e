namespace Elements
{
	/// <summary>
	/// Element's own attribute; its name is the attribute's name.
	/// </summary>
	public enum AttributeIndex
	{
		Text,
	}

	/// <summary>
	/// SceneNode's own attributes, indexes 0 to 2.
	/// </summary>
	public enum EntityAttribute
	{
		Name,
		Visible,
		Placement,
	}
}
