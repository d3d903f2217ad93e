namespace App.FileSystem
{
    /// <summary>
    /// The kind of container JsonTokenReader is inside; None when no container is open.
    /// </summary>
    public enum JsonContainerType : byte
    {
        None,
        Object,
        Array
    }
}
