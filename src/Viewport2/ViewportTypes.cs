namespace Viewport2
{
    /// <summary>
    /// The screen mode that DisplayViewport holds as its quality and that the display module
    /// reports and applies.
    /// </summary>
    public enum ControlScheme
    {
        Windowed = 0,
        FullScreen = 1,
        Standard = Windowed,
        hjz = FullScreen
    }

    /// <summary>
    /// Which aspect of the viewport a Changed notice is about; one per dirty flag.
    /// </summary>
    public enum ViewportChange
    {
        Size,
        ScaleMode,
        Quality,
        KeepAspect,
        Fullscreen,
        SizeChanged = Size
    }

    /// <summary>
    /// The delegate of DisplayViewport.Changed.
    /// </summary>
    public delegate void ViewportChangedHandler(DisplayViewport viewport, ViewportChange change);
}
