namespace Presentation
{
    /// <summary>
    /// Something a drag shown by TooltipController can enter, hover, leave and be dropped on.
    /// </summary>
    public interface DropTarget
    {
        void OnDragEnter(ViewState state);

        void OnDragLeave(ViewState state);

        // Marks the state ready when the dragged item would be accepted here.
        void OnDragOver(ViewState state);

        void OnDragDropped(ViewState state);

        // True while a drag is over the target.
        bool IsDragOver();
    }

    /// <summary>
    /// The source of a drag, told how it ended.
    /// </summary>
    public interface IDragHost
    {
        void OnDropCompleted(ViewState state);

        void OnDragCancelled(ViewState state);
    }

    public enum TooltipState
    {
        Shown,
        Dropped,
        Cancelled,
    }

    public delegate void TooltipStateHandler(TooltipState state, ViewState data);
}
