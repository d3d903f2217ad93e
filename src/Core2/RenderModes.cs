namespace Core2
{
    /// <summary>
    /// Fill state a ShapeRenderer draws with (ShapeRenderer.SetFill); Normal is the default.
    /// </summary>
    public enum BlendState
    {
        Normal = 0,
        Clamp = 1,

        Default = Normal,
        None = Normal,
        uDefault = Normal,
        iuf = Normal
    }

    /// <summary>
    /// Stroke mode a ShapeRenderer draws with (ShapeRenderer.SetStroke): the blend of a second
    /// texture (Normal to Overlay, as QuadBatchRenderer picks its material) or the kind of
    /// primitive. Normal is the default.
    /// </summary>
    public enum DrawMode
    {
        Normal = 0,
        Additive = 1,
        Subtractive = 2,
        Multiply = 3,
        Screen = 4,
        Overlay = 5,
        Fill = 6,
        Backdrop = 7,
        Textured = 8,
        Masked = 9,
        Gradient = 10,
        Linear = 11,
        indexedgeom = 12,
        quads = 13,

        Default = Normal,
        None = Normal,
        uDefault = Normal,
        iuk = Normal
    }
}
