namespace Core2
{
    /// <summary>What a MovieClip reports to its handler.</summary>
    public enum ClipEvent
    {
        Started,
        Stopped,
        Paused,
        Resumed,
        Disposed
    }

    public delegate void ClipHandler(MovieClip clip, ClipEvent clipEvent);

    /// <summary>
    /// The pixel format that an image resource records, as a ushort, and hands to its element
    /// (Element.GetOwner/SetOwner); the element only keeps the value.
    /// </summary>
    public enum Holder : ushort
    {
    }
}
