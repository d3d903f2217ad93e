namespace Core2
{
    /// <summary>
    /// Horizontal placement of text and icons in their box. The callers name the same three
    /// placements in several ways; the unset value places on the left.
    /// </summary>
    public enum Alignment
    {
        Left = 0,
        Center = 1,
        Right = 2,

        HORIZONTAL_LEFT = Left,
        HORIZONTAL_CENTER = Center,
        HORIZONTAL_RIGHT = Right,
        H_UNDEFINED = Left,
        H_CENTER = Center,
        H_RIGHT = Right,
        None = Left,
        iup = Left,
        his = Left,
        izm = Left,
        // FlowLayout keeps its fill order in the same field.
        LeftToRightThenTopToBottom = Left,
        TopToBottomThenLeftToRight = Center
    }

    /// <summary>
    /// Vertical placement of text and icons in their box; the unset value places at the top.
    /// </summary>
    public enum VerticalAlignment
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,

        VERTICAL_TOP = Top,
        VERTICAL_MIDDLE = Middle,
        VERTICAL_BOTTOM = Bottom,
        UNDEFINED = Top,
        CENTER = Middle,
        DOWN = Bottom,
        Center = Middle,
        None = Top,
        ius = Top,
        iut = Top,
        him = Top
    }
}
