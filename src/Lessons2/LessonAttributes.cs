namespace Lessons2
{
	/// <summary>
	/// Tutorial's attributes, indexes 0 and 1.
	/// </summary>
	public enum TutorialAttribute
	{
		Key,
		Content,
	}

	/// <summary>
	/// ItemSettings' attributes, indexes 0 to 4.
	/// </summary>
	public enum ItemSettingsAttribute
	{
		Title,
		Summary,
		SceneLabel,
		Hint,
		Kind,
	}
}
