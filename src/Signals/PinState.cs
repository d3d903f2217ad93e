namespace Signals
{
    /// <summary>
    /// The sign a Pin gives its object's frame; Add is the default.
    /// </summary>
    public enum PinState
    {
        Add,
        Sub,
    }

    /// <summary>
    /// Pin's own attribute, after the link's index 0.
    /// </summary>
    public enum PinAttribute
    {
        ModifierAttributeIndex = 1,
    }
}
