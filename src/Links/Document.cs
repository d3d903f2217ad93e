namespace Links
{
    /// <summary>
    /// The list that owns a link; a link tells it when its target name changes.
    /// </summary>
    public interface Document : Data2.ICopyable
    {
        void Invalidate();
    }
}
