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
    /// Owner of an Element (Element.GetOwner/SetOwner); the element only keeps the reference.
    /// </summary>
    public interface Holder
    {
    }
}
