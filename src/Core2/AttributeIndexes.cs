namespace Core2
{
    /// <summary>Attribute indices of FontAsset, in the order of its name table.</summary>
    public enum FontAttribute
    {
        Size, Family, Variant, Ascent, Descent, Spacing, Image, Fill
    }

    /// <summary>Attribute indices of Glyph, in the order of its name table.</summary>
    public enum CharAttribute
    {
        Key, Bounds, Fill, Offset, Advance
    }

    /// <summary>Attribute indices of KerningPair.</summary>
    public enum KerningAttribute
    {
        Character, Amount
    }

    /// <summary>Attribute index of CursorAsset.</summary>
    public enum CursorAttribute
    {
        Name
    }

    /// <summary>Attribute index of TextureAtlas.</summary>
    public enum TextureAtlasAttribute
    {
        AtlasPath
    }

    /// <summary>Attribute indices of TileSheet, in the order of its name table.</summary>
    public enum SheetAttribute
    {
        SetAtlas, SetAnchor, SetAlignmentX, SetAlignmentY, SetSize
    }

    /// <summary>Attribute indices of Tile, in the order of its name table.</summary>
    public enum TileAttribute
    {
        SetId, SetUvs, SetDescription, SetWidth, SetHeight, SetTags
    }
}
