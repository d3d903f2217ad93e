namespace App.Widgets {
    /// <summary>
    /// What happened to a widget, raised through Widget.StateChanged. PageModule calls
    /// OnEditStarted/OnEditEnded when the pointer enters/leaves a widget, OnDragStarted/OnDragEnded
    /// on button down/up, OnDragged on a click, OnSizeChanged on a move while pressed and
    /// OnOpacityChanged for the wheel; the other names are the listeners' names for the same kinds.
    /// Closed, the close of QuestScreen's sub-scene view, has no raiser in the code yet.
    /// </summary>
    public enum PointerEventKind {
        Entered, Exited, EditStarted, EditEnded, Moved, Resized, DragStarted, Dragged, DragEnded, OpacityChanged, DoubleClick,
        Closed,

        Enter = EditStarted, Leave = EditEnded, Down = DragStarted, Up = DragEnded, Click = Dragged,
        Drag = Resized, Wheel = OpacityChanged,

        click_en = Enter, e2down_en = Leave, e2up_en = Down, e2right_en = Up, draw_en = Click,
        draw_finish_en = DoubleClick, dropout_en = Exited,
    }

    public delegate void PointerEventHandler(Widget sender, PointerEventKind kind, ShapeState state);
}
