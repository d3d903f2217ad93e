/*
 * Displays a message dialog. WireChildEvents binds one keyed RichTextBlock as TextLabel,
 * OnAttached fills it with the session's ErrorMessage2 each time the form opens, and a keyed
 * button closes a named window. The text accessors return an empty string or do nothing when no
 * label is bound.
 */
namespace Forms {
  public class ObjectiveDialog: App.Widgets.FormWidget {
    //
    // 目标对话框名。
    //
    public const string DialogName = "ObjectiveDialog";

    //
    // 信息文本部件。
    //
    protected App.Widgets.RichTextBlock TextLabel;

    //
    // 扩展属性索引集合。
    //
    private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(56280) });

    //
    // 构造。
    //
    public ObjectiveDialog() {
    }

    //
    // 信息文本。
    //
    public string Text {
      // Text reads and writes the label's Text, while GetText and SetText below go through its
      // text format instead; both return an empty string when there is no label.
      get { return TextLabel != null ? TextLabel.Text : string.Empty; }
      set {
        if (TextLabel != null)
          TextLabel.Text = value;
      }
    }
    [System.Runtime.CompilerServices.SpecialName] public string GetText() {
      return TextLabel != null ? TextLabel.GetTextFormat() : string.Empty;
    }
    /// <summary>
    /// Sets the format string rather than the plain text, the same call OnAttached uses.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] public void SetText(string text) {
      if (TextLabel != null)
        TextLabel.SetTextFormat(text);
    }

    // 返回类型名称。
    //
    // 返回值:
    // 返回类型名称。
    //
    public override string GetFormSubtype() {
      return db.StringTable.pae(56180);
    }

    // 销毁。
    public override void Dispose() {
      // Base teardown runs first; once TextLabel is dropped, the accessors return empty results.
      base.Dispose();
      TextLabel = null;
    }

    // 可视克隆。
    //
    // 返回值:
    // 返回可视克隆结果。
    //
    public override Data2.ICopyable Clone() {
      return new ObjectiveDialog().Copy(this);
    }

    //
    // 在维护子部件发生变化时被回调。
    //
    // child:子部件。
    //
    protected override void WireChildEvents(App.Widgets.Widget child) {
      base.WireChildEvents(child);
      string key = child.GetKey();
      if (key == null)
        return;
      // Only this key binds; a matching child of another type leaves TextLabel null.
      if (key != db.StringTable.pae(56214))
        return;
      TextLabel = child as App.Widgets.RichTextBlock;
    }

    //
    // 在打开对话框后被调用。
    //
    public override void OnAttached() {
      base.OnAttached();
      // The label is refilled from Session.ErrorMessage2 on every attach, replacing whatever Text
      // or SetText put there.
      if (TextLabel != null)
        TextLabel.SetTextFormat(Sessions.Session.Instance.ErrorMessage2);
    }

    //
    // 在状态更新前被回调。
    //
    // time:时间。
    //
    protected override void OnUpdate(float time) {
      base.OnUpdate(time);
    }

    //
    // 在状态更新后被回调。
    //
    protected override void OnStateUpdate() {
      base.OnStateUpdate();
    }

    //
    // 激活通知。
    //
    // button:激活对象；
    // kind:激活状态；
    // args:激活信息。
    //
    protected override void OnChildClicked(App.Widgets.ButtonControl button, App.Widgets.ButtonEventKind kind, App.Widgets.DragArgs args) {
      base.OnChildClicked(button, kind, args);
      // Only msi events from the one keyed button close a window, which is looked up by name
      // rather than closing this form directly.
      if (kind != App.Widgets.ButtonEventKind.msi)
        return;
      string key = button.GetKey();
      if (key == null)
        return;
      if (key != db.StringTable.pae(56226))
        return;
      App.Widgets.WindowManager.Instance.CloseWindow(db.StringTable.pae(56246));
    }

    //
    // 在子部件复选框发生事件时被回调。
    //
    // checkBox:复选框。
    // kind:事件类型。
    //
    protected override void OnChildTimeline(App.Widgets.CheckBox checkBox, App.Widgets.ControlEventKind kind) {
      base.OnChildTimeline(checkBox, kind);
    }

    //
    // 在子部件滑块发生事件时被回调。
    //
    // slider:滑块。
    // kind:事件类型。
    //
    protected override void OnChildEnter(App.Widgets.Slider slider, App.Widgets.PropertyEventKind kind) {
      base.OnChildEnter(slider, kind);
    }

    // 获取扩展属性名称。
    //
    // index:扩展属性索引。
    // 返回值:
    // 返回扩展属性名称。
    //
    public override string GetAttributeName(int index) {
      // Indices from gkv up to but not including bti map to positions in the one-entry name table.
      if (index >= (int)(ObjectiveDialogAttribute.gkv) && index < (int)(ObjectiveDialogAttribute.bti))
        return AttributeNames.GetName(index - (int)(ObjectiveDialogAttribute.gkv));
      return base.GetAttributeName(index);
    }

    // 获取扩展属性数量。
    //
    // 返回值:
    // 返回扩展属性数量。
    //
    public override int GetAttributeCount() {
      // Reports 17 attributes; the single table name is resolved through AttributeNames in
      // GetAttributeName.
      return 17;
    }

    // 设置扩展属性。
    //
    // index:扩展属性索引。
    // reader:扩展属性值。
    // 返回值:
    // 返回是否成功。
    //
    public override bool SetAttribute(int index, Serialization.AttributeReader reader) {
      // Index gkv reports success without storing anything; every other index goes to the base.
      if ((ObjectiveDialogAttribute)index == ObjectiveDialogAttribute.gkv)
        return true;
      return base.SetAttribute(index, reader);
    }

    // 获取扩展属性。
    //
    // index:扩展属性索引。
    // writer:扩展属性值。
    // 返回值:
    // 返回是否成功。
    //
    public override bool GetAttribute(int index, Serialization.AttributeWriter writer) {
      if ((ObjectiveDialogAttribute)index == ObjectiveDialogAttribute.gkv)
        return true;
      return base.GetAttribute(index, writer);
    }

    // 获取默认扩展属性。
    //
    // index:扩展属性索引。
    // 返回值:
    // 返回是否为默认值。
    //
    public override bool IsDefaultAttribute(int index) {
      if ((ObjectiveDialogAttribute)index == ObjectiveDialogAttribute.gkv)
        return true;
      return base.IsDefaultAttribute(index);
    }
  }
}
