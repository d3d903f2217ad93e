namespace Items
{
	/// <summary>What JournalBook.PageChanged reports: an entry was added to the journal.</summary>
	public enum JournalEventKind
	{
		EntryAdded,
	}

	public delegate void JournalChangedHandler(JournalBook sender, JournalEventKind kind);
}
