namespace TypedText {
    /// <summary>
    /// Raised by TypedTextWatcher; for Matched the arguments hold the trigger that was typed.
    /// </summary>
    public delegate void TriggerHandler2(TypedTextWatcher sender, TriggerEvent kind, object[] args);

    public enum TriggerEvent {
        Matched,
    }
}
