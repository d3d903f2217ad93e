namespace App.Widgets
{
    /// <summary>
    /// A widget whose caption text can carry a hint popup (ButtonControl, CheckBox). The popup
    /// keeps its window on the caption and is placed around the text bounds.
    /// </summary>
    public interface ITextOwner
    {
        LocalizedText GetCaption();

        bool IsTextEditing();

        global::Geometry.Rect2 GetTextBounds();
    }
}
