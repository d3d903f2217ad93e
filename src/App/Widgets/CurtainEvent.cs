namespace App.Widgets
{
    /// <summary>
    /// State of a CurtainForm. Opening the curtain lands in Middle, pausing it in Normal, and
    /// closing or resetting it in Starting; the animated curtains name these Opening, Closing and
    /// Opened.
    /// </summary>
    public enum CurtainState
    {
        Starting,
        Middle,
        Normal,

        Opening = Middle,
        Closing = Normal,
        Opened = Starting
    }

    /// <summary>
    /// What a CurtainForm reports to its StateHandler: open started (MiddleComplete), screen
    /// covered (StartingComplete), pause started (TransitionInComplete) and curtain gone (Reset).
    /// </summary>
    public enum CurtainEventKind
    {
        MiddleComplete,
        StartingComplete,
        TransitionInComplete,
        Reset,

        OpenCovered = MiddleComplete,
        OpenFinished = StartingComplete,
        CloseCovered = TransitionInComplete,
        CloseFinished = Reset,
        Opened = StartingComplete,
        Paused = Reset
    }

    public delegate void CurtainEvent(CurtainForm form, CurtainEventKind kind);
}
