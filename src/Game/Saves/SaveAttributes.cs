namespace Game.Saves
{
	/// <summary>
	/// The profile's difficulty; Easy is 0, the default and the one that runs tutorials.
	/// </summary>
	public enum Difficulty
	{
		Easy,
		Normal,
		Hard,
		Expert,
	}

	/// <summary>
	/// Profile's own attributes, indexes 0 to 9 in the order of its name table.
	/// </summary>
	public enum ProfileAttribute
	{
		Name,
		Difficulty,
		MusicVolume,
		SoundVolume,
		EffectsVolume,
		AmbientVolume,
		ControlScheme,
		AutoAim,
		Vibration,
		Language,
	}

	/// <summary>
	/// SaveSlot's attributes, indexes 0 to 4.
	/// </summary>
	public enum SaveSlotField
	{
		Index,
		Title,
		Description,
		DisplayText,
		SavedAt,
	}

	/// <summary>
	/// DataRecord's attributes, indexes 0 and 1.
	/// </summary>
	public enum DataRecordField
	{
		Amount,
		Language,
	}
}
