namespace Items
{
	/// <summary>JournalBook's own attribute, index 0 of its name table.</summary>
	public enum JournalAttribute
	{
		PageSpread,
	}
}
