namespace App.Widgets
{
    /// <summary>
    /// The edge a ProgressBar or Slider fills from.
    /// </summary>
    public enum SliderOrientation
    {
        LeftToRight,
        TopToBottom,
        RightToLeft,
        BottomToTop,
    }

    /// <summary>
    /// The corner a FlowLayout starts placing its children from.
    /// </summary>
    public enum FlowDirection
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft,
    }

    /// <summary>
    /// Visual states in frame order (normal, hover, pressed, disabled), as ButtonControl numbers them.
    /// </summary>
    public enum CheckBoxState
    {
        Normal,
        Hover,
        Down,
        Disable,
    }

    public enum ListItemState
    {
        NORMAL,
        HOVERED,
        PUSHED,
        INVALID,
    }

    public enum ItemState
    {
        NONE,
        NORMAL,
        CHECKED,
        HIDDEN,
    }

    /// <summary>
    /// Whether a ScrollBar overlays its panel's content or takes its own strip beside it.
    /// </summary>
    public enum LayoutMode
    {
        Overlay,
        Separate,
    }

    /// <summary>
    /// The edge of its panel a ScrollBar is placed on.
    /// </summary>
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public partial class SlideFormManager
    {
        /// <summary>
        /// The edge a page slides in from; Fade leaves the start position where the page is.
        /// </summary>
        public enum SlidePosition
        {
            Fade,
            CenterLeft1,
            CenterRight1,
            TopCenter1,
            BottomCenter1,
            bis_scenes,
        }
    }
}
