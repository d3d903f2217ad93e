namespace Presentation
{
    /// <summary>
    /// Something that can be dragged or hovered; receivers check its type name before casting it.
    /// </summary>
    public interface IDragTarget
    {
        string GetTypeName();
    }
}
