namespace App.DialogTree
{
	/// <summary>
	/// DialogNode's attributes, indexes 0 to 4.
	/// </summary>
	public enum NodeAttribute
	{
		Key,
		Enabled,
		Tooltip,
		Required,
		Command,
	}

	/// <summary>
	/// Choice's attributes, indexes 0 to 2.
	/// </summary>
	public enum ChoiceAttribute
	{
		Value,
		Title,
		Description,
	}

	/// <summary>
	/// DialogRecord's attributes, indexes 0 to 4.
	/// </summary>
	public enum DialogRecordAttribute
	{
		Key,
		Description,
		Speaker,
		Portrait,
		Sound,
	}
}
