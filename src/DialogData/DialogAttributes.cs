namespace DialogData
{
	/// <summary>
	/// Dialog's attributes, indexes 0 and 1.
	/// </summary>
	public enum DialogAttribute
	{
		Key,
		DisplayName,
	}

	/// <summary>
	/// DialogNode's attributes, indexes 0 and 1.
	/// </summary>
	public enum NodeAttribute
	{
		Key,
		Enabled,
	}
}
