/*
 * Numbers widget attributes so that a class's own entries follow its base class's. CommonAttribute
 * runs 3 to 10, AnchorAttribute continues at 11 to 13, and FormAttribute takes 14 and 15; several
 * enums then start at 16, right after Opacity. Numbers repeat across enums, so an index means
 * something only together with its class. Alias members give a value a second name, and count or
 * Length members sit one past the last attribute.
 */
namespace App.Widgets
{
    // Attribute indices of the widget classes: each class's own name table, shifted by the count
    // of its base class, in the order the class reads them.

    public enum CommonAttribute
    {
        Bounds = 3,
        Enabled,
        ClickThrough,
        Selectable,
        Name,
        Solid,
        Margin,
        WireColor,

        /// <summary>
        /// CLICK_THROUGH and private_set equal ClickThrough (5); enabled_set equals Solid (8), not
        /// Enabled (4).
        /// </summary>
        CLICK_THROUGH = ClickThrough, private_set = ClickThrough, enabled_set = Solid,
    }

    public enum AnchorAttribute
    {
        HorizontalAnchor = 11,
        VerticalAnchor,
        AnchorMode,
    }

    public enum FormAttribute
    {
        Caption = 14,
        Opacity,
    }

    public enum CurtainAttribute
    {
        /// <summary>
        /// 16 is one past FormAttribute's Opacity; ImpressAttribute uses 16 for a different
        /// attribute.
        /// </summary>
        TransitionOut = 16,
    }

    public enum ImpressAttribute
    {
        TransitionIn = 16,
    }

    public enum StampFormAttribute
    {
        value_count = 17,
        /// <summary>
        /// Shares 17 with value_count, so count becomes 18, one past the single attribute;
        /// ShadowFormAttribute is laid out the same way.
        /// </summary>
        value_strength_scale = 17,
        count,
    }

    public enum ShadowFormAttribute
    {
        value_count = 17,
        value_strength = 17,
        count,
    }

    public enum CurtainSceneAttribute
    {
        value_count = 17,
        /// <summary>
        /// value_count aliases this 17; the four attributes run 17 to 20 and count is 21.
        /// </summary>
        value_start_frame = 17,
        value_start_change_curtain,
        value_end_frame,
        value_end_change_curtain,
        count,
    }

    public enum SceneFormAttribute
    {
        value_count = 16,
        /// <summary>
        /// value_count shares 16 with this; count is 17.
        /// </summary>
        value_reload = 16,
        count,
    }

    public enum PickerAttribute
    {
        Align = 16,
        Count,
    }

    public enum MoveAttribute
    {
        Status = 16,
        Count,
    }

    public enum ToolFormAttribute
    {
        Exclusive = 16,
    }

    public enum ToolTipFormAttribute
    {
        Align = 17,
        Content = 18,
    }

    public enum FrameImageAttribute
    {
        Source = 14,
        Index,
        Alignment,
        Length,
    }

    public enum FrameAttribute
    {
        BeginResource = 17,
        /// <summary>
        /// Shares 17 with BeginResource; FontFamily to LineBreak run 17 to 24, and Length is 25.
        /// </summary>
        FontFamily = 17,
        Text,
        HAlign,
        VAlign,
        ColorPixelShader,
        Overflow,
        MaxLineCount,
        LineBreak,
        Length,

        /// <summary>
        /// HorizontalAlign is 19 and VerticalAlign is 20, the same as HAlign and VAlign.
        /// </summary>
        HorizontalAlign = HAlign, VerticalAlign = VAlign,
    }

    public enum ViewCollectionAttribute
    {
        /// <summary>
        /// Starts at 0, so Length (2) equals the number of attributes; ViewItemAttribute's Length
        /// is 3.
        /// </summary>
        IDName,
        CurrentView,
        Length,
    }

    public enum ViewItemAttribute
    {
        FileName,
        Platform,
        Language,
        Length,
    }

    public enum ToolTipBarAttribute
    {
        BeginResource = 18,
        /// <summary>
        /// Same value as BeginResource; Length is 19.
        /// </summary>
        Text = 18,
        Length,
    }

    public enum AnimationAttribute
    {
        Frequency = 16,
    }

    public enum ButtonAttribute
    {
        /// <summary>
        /// Four attributes, 25 to 28.
        /// </summary>
        Offset = 25,
        Latching,
        HitTest,
        Caption,
    }

    public enum ControlAttribute
    {
        AssetName = 30,
    }

    public enum CheckBoxAttribute
    {
        Caption = 18,
        FontName,
        TextFormat,
        HorizontalAlignment,
        VerticalAlignment,
        Color,
        Padding,
        MaxLines,
        Wrap,
    }

    public enum IconAttribute
    {
        HALIGN = 16,
        VALIGN,

        /// <summary>
        /// Same value as HALIGN (16); VALIGN is 17.
        /// </summary>
        HorizontalPlacement = HALIGN,
    }

    public enum ImageAttribute
    {
        TEXTURE = 14,
        FRAME,
    }

    public enum CustomAttribute
    {
        ATTRIBUTE_MARGIN_OR_PADDING = 14,
    }

    public enum EffectGroupAttribute
    {
        Class = 14,
    }

    public enum FillAttribute
    {
        Filter = 14,
    }

    public enum PanelAttr
    {
        PrimarySource = 14,
        SecondarySource,
        Margin,
    }

    public enum FlowLayoutAttribute
    {
        RANK_TYPE = 17,
        MAJOR_ALIGN,
        ATTRIBUTE_MARGIN_OR_PADDING,
        MULTILINE,
        ADJUST_TO_CHILDREN_IN_MAJOR_AXIS,
        ADJUST_TO_CHILDREN_IN_MINOR_AXIS,

        /// <summary>
        /// Both equal RANK_TYPE (17); the six attributes run 17 to 22.
        /// </summary>
        HorizontalAlign = RANK_TYPE, size_set = RANK_TYPE,
    }

    public enum LayoutAttr
    {
        Layout = 17,
        Formatted,
    }

    public enum ListBoxAttribute
    {
        /// <summary>
        /// Nine attributes, 23 to 31.
        /// </summary>
        items_set = 23,
        layout_set,
        align_set,
        select_set,
        item_layout_set,
        is_descend_set,
        item_size_set,
        item_font_set,
        item_align_set,
    }

    public enum ComboAttribute
    {
        ListName = 30,
        ItemHeight,
    }

    public enum ListItemAttribute
    {
        Selected = 25,
    }

    public enum ListViewAttribute
    {
        Selectable = 23,
    }

    public enum ListViewItemAttribute
    {
        LISTVIEW_ITEM_CHECKED = 22,
    }

    public enum SceneWidgetAttribute
    {
        ScenePath = 14,
        PlayOnLoad,
        MusicName,
        MusicVolume,
        ApplyMusic,
        ApplySound,
    }

    public enum ScrollBarAttribute
    {
        /// <summary>
        /// Nine attributes, 14 to 22.
        /// </summary>
        ImagePath = 14,
        Alignment,
        DisplayMode,
        Side,
        Range,
        DecreaseButtonCaption,
        IncreaseButtonCaption,
        ThumbCaption,
        HideOnSingleValue,
    }

    public enum ProgressAttribute
    {
        Rate = 21,
    }

    public enum SliderAttribute
    {
        ThumbCaption = 21,
    }

    public enum TextAttribute
    {
        /// <summary>
        /// Six attributes, 14 to 19.
        /// </summary>
        Font = 14,
        LocalizationKey,
        HorizontalAlign,
        VerticalAlign,
        Padding,
        MaxLength,
    }

    public enum TextBlockAttribute
    {
        /// <summary>
        /// Eight attributes, 14 to 21.
        /// </summary>
        items_set = 14,
        show_set,
        text_layout_set,
        layout_set,
        align_set,
        font_size_set,
        line_space_set,
        is_wrap_set,
    }

    public enum RichTextAttribute
    {
        font_set = 22,
    }
}
