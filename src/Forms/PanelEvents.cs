namespace Forms
{
    /// <summary>
    /// What a HintPanel reports: a hint button was clicked, or the cooldown ended and a hint is
    /// earned again.
    /// </summary>
    public enum HintEventKind
    {
        Requested,
        Claimed,
    }

    public delegate void HintEventHandler(HintPanel panel, HintEventKind kind);

    /// <summary>
    /// What a JournalPanel reports as its button is clicked and its book and discovery
    /// animations start and end.
    /// </summary>
    public enum StateKind
    {
        Requested,
        BookOpening,
        BookOpened,
        Discovering,
        Discovered,
    }

    public delegate void StateEventHandler(JournalPanel panel, StateKind kind);
}
