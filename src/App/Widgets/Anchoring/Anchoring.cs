namespace App.Widgets.Anchoring
{
    // Kept apart from Core2's alignments: here None means "not anchored", not a placement.

    public enum HorizontalAlignment
    {
        None,
        Left,
        Center,
        Right,
    }

    public enum VerticalAlignment
    {
        None,
        Top,
        Middle,
        Bottom,
    }

    public enum StretchMode
    {
        None,
        Vertical,
        Horizontal,
        Both,
    }
}
