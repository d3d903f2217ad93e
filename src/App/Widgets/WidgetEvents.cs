namespace App.Widgets
{
    /// <summary>
    /// What a ButtonControl reports: a completed click, or a press held past the repeat delay.
    /// </summary>
    public enum ButtonEventKind
    {
        Click,
        Hold,

        Clicked = Click, jhp = Click, msi = Click, Held = Hold,
    }

    public delegate void ButtonEventHandler(ButtonControl sender, ButtonEventKind kind, DragArgs args);

    /// <summary>
    /// The page events that PageModule raises: its form entered, exited (closed) and updated.
    /// </summary>
    public enum FormEventKind
    {
        Enter,
        Exit,
        Update,

        Closed = Exit, bah = Exit, ChildEnded = Exit,
    }

    public delegate void FormEventHandler(PageModule sender, FormEventKind kind);

    /// <summary>
    /// A CheckBox reports one kind: its state was toggled by a click.
    /// </summary>
    public enum ControlEventKind
    {
        Click,

        Toggled = Click, Changed = Click, jaa = Click,
    }

    public delegate void CheckBoxToggleHandler(CheckBox sender, ControlEventKind kind);

    /// <summary>
    /// A Slider reports one kind: its value changed.
    /// </summary>
    public enum PropertyEventKind
    {
        ValueChanged,

        jmh = ValueChanged,
    }

    public delegate void SliderChangedHandler(Slider sender, PropertyEventKind kind);

    /// <summary>
    /// What a SlotControl reports to its StateChanged3 subscribers. As the source of a drag it
    /// reports the press that starts it (Enter), the drag's cancel (Leave) and its drop on a target
    /// (Discard, the item is used up).
    /// </summary>
    public enum MarkerEventKind
    {
        DragStarted,
        Pressed,
        Released,
        HoverEntered,
        HoverExited,
        Dropped,
        Clicked,

        Enter = DragStarted, Leave = HoverExited, Discard = Clicked,
    }

    public delegate void MarkerHandler(SlotControl sender, MarkerEventKind kind, Presentation.ViewState view);

    /// <summary>
    /// List box events: the item pointer events relayed from ListItem, and the selection change.
    /// </summary>
    public enum ListEventKind
    {
        click_en,
        down_en,
        up_en,
        right_en,
        draw_en,
        draw_finish_en,
        dropout_en,
        select_en,

        Selected = select_en,
    }

    public delegate void ListSelectHandler(ListBox sender, ListEventKind kind, ListItem item);

    public enum ListViewEventKind
    {
        ItemEnter,
        ItemLeave,
        ItemDown,
        ItemUp,
        ItemClick,
        ItemDoubleClick,
        SelectionChanged,
    }

    public delegate void ListViewEventHandler(ListView sender, ListViewEventKind kind, Widget item);

    public enum TextEventKind
    {
        TextChanged,
        CursorChanged,
        CharInput,
        SpecialInput,

        Changed = TextChanged,
    }

    public delegate void TextChangedHandler(TextBox sender, TextEventKind kind, TextEventArgs args);

    public enum ComboEventKind
    {
        BeforePopup,
        AfterClosePopup,
        Changed,

        ln = Changed,
    }

    public delegate void ComboSelectedHandler(ComboBox sender, ComboEventKind kind, SlotState item);

    /// <summary>
    /// A ScrollBar reports one kind: its value changed.
    /// </summary>
    public enum SourceChange
    {
        Changed,

        Value = Changed,
    }

    public delegate void SourceHandler(ScrollBar sender, SourceChange change);

    /// <summary>
    /// ValueTween progress: a value write, the tween leaving its target, and reaching it again.
    /// </summary>
    public enum ProgressEventType
    {
        Changed,
        Started,
        Finished,

        Reset = Finished, Completed = Finished,
    }

    public delegate void ProgressHandler(ValueTween sender, ProgressEventType kind);

    public enum WindowEvent
    {
        ActiveChanged,
        Opened,
        Closed,
    }

    public delegate void WindowChangedHandler(WindowManager sender, WindowEvent kind);

    public delegate void ViewClosedHandler(AnimationTrack sender);

    public delegate void SceneWidgetEventHandler(SceneWidget sender, string name);

    public delegate void SceneElementEventHandler(SceneWidget sender, App.Drawing.SceneObject element);
}
