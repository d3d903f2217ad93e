namespace App.Widgets
{
    // Attribute indices of the widget classes: each class's own name table, shifted by the count
    // of its base class, in the order the class reads them.

    public enum CommonAttribute
    {
        Bounds = 3,
        Enabled,
        Clickable,
        Selectable,
        Name,
        Solid,
        Margin,
        WireColor,

        VISIBLE = Clickable, private_set = Clickable, enabled_set = Solid,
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
        TransitionOut = 16,
    }

    public enum ImpressAttribute
    {
        TransitionIn = 16,
    }

    public enum StampFormAttribute
    {
        value_count = 17,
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
        value_start_frame = 17,
        value_start_change_curtain,
        value_end_frame,
        value_end_change_curtain,
        count,
    }

    public enum SceneFormAttribute
    {
        value_count = 16,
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
}
