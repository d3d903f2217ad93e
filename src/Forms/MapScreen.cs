/*
 * Shows a map form whose marker slots are revealed for the active objective's location when the
 * form attaches. WireChildEvents hides each SlotControl child, routes its events to
 * OnMarkerAction, and keeps one keyed child as the Overlay icon. OnAttached reveals the active
 * objective's area, configures one marker per objective in that location, and may move the Overlay
 * onto the first visible marker along the path to the next task's scene. Clicking a marker loads
 * the scene of the MapPoint in its tag, and two keyed buttons close the form in different ways.
 */
using System.Collections.Generic;

namespace Forms {
  public class MapScreen: App.Widgets.FormWidget {
    //
    // 世界对话框部件名称。
    //
    public const string MapFormName = "MapForm";

    //
    // 标题信息。
    //
    protected App.Widgets.IconWidget Overlay;

    //
    // 扩展属性索引集合。
    //
    private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(56160) });

    //
    // 构造。
    //
    public MapScreen() {
    }

    // 返回类型名称。
    //
    // 返回值:
    // 返回类型名称。
    //
    public override string GetFormSubtype() {
      return db.StringTable.pae(56004);
    }

    // 复制函数。
    //
    // source:复制源;
    // 返回值:
    // 返回复制结果。
    //
    public override Data2.ICopyable Copy(Data2.ICopyable source) {
      return base.Copy(source);
    }

    // 可视克隆。
    //
    // 返回值:
    // 返回可视克隆结果。
    //
    public override Data2.ICopyable Clone() {
      return new MapScreen().Copy(this);
    }

    //
    // 在维护子部件发生变化时被回调。
    //
    // child:子部件。
    //
    protected override void WireChildEvents(App.Widgets.Widget child) {
      base.WireChildEvents(child);
      // Each slot control starts hidden and wired to OnMarkerAction, whatever its key; OnAttached
      // shows only the markers of completed objectives.
      if (child is App.Widgets.SlotControl) {
        ((App.Widgets.SlotControl)child).StateChanged3 += OnMarkerAction;
        child.Visible = false;
      }
      string key = child.GetKey();
      if (key == null)
        return;
      if (key != db.StringTable.pae(56022))
        return;
      // The overlay starts hidden; if the keyed child is not an IconWidget, Overlay stays null and
      // the overlay step in OnAttached is skipped.
      Overlay = child as App.Widgets.IconWidget;
      if (Overlay != null)
        Overlay.Visible = false;
    }

    //
    // 在打开对话框后被调用。
    //
    public override void OnAttached() {
      base.OnAttached();

      Dictionary<Game.Maps.MapPoint, App.Widgets.SlotControl> markers = new Dictionary<Game.Maps.MapPoint, App.Widgets.SlotControl>();
      // Without a current profile the overlay is allowed; with one, it depends on
      // Session.IsSaving2.
      bool showOverlay = true;
      Game.Saves.Profile profile = Game.Saves.SaveManager.Instance.GetCurrentProfile();
      if (profile != null)
        showOverlay = Sessions.Session.Instance.IsSaving2;
      Tracking.SharedObjectiveTracker tracker = Tracking.SharedObjectiveTracker.Instance;
      uint activeId = tracker.GetActiveId();
      Game.Maps.MapPoint active = null;
      App.Widgets.Widget area;
      // If the active id has no objective, or its Location names no descendant, no area or marker
      // is touched.
      if (tracker.GetObjectives().TryGetItem(activeId, out active))
      {
        area = this.FindDescendantByName<App.Widgets.Widget>(active.Location);
        if (area != null) {
          area.Visible = true;
          foreach (Game.Maps.MapPoint point in tracker.GetObjectives()) {
            // Only objectives sharing the active one's Location are considered, and each marker is
            // looked up by a name built from the objective key.
            if (point.Location != active.Location)
              continue;
            App.Widgets.SlotControl marker = area.FindDescendantByName<App.Widgets.SlotControl>(string.Format(db.StringTable.pae(56034), point.GetKey()));
            if (marker != null) {
              // A marker is visible only for a completed objective and is disabled for the active
              // one; its tag holds the MapPoint that OnMarkerAction loads.
              marker.Visible = tracker.IsCompleted(point.GetKey());
              marker.SetEnabled(point.GetKey() != active.GetKey());
              marker.GetCaption().SetKey(point.GetDescription());
              marker.SetTag(point);
              markers[point] = marker;
            }
          }
        }
      }
      Tasks.TaskEntry task = Flow.DefaultTaskTracker.Instance.GetNextTask();
      if (task != null && Overlay != null)
        if (showOverlay) {
          List<Game.Maps.MapPoint> path = null;
          // The path runs from the current scene to the next task's scene. The first step whose
          // marker was set up above and is visible places the overlay, copying its enabled state
          // and position, and the loop stops there; if no step qualifies, the overlay stays
          // hidden.
          path = Tracking.SharedObjectiveTracker.Instance.FindObjectives(Sessions.Session.Instance.SceneType2, Sessions.Session.Instance.SceneName, db.StringTable.pae(56056), task.SceneName);
          if (path != null && path.Count > 0)
            foreach (Game.Maps.MapPoint step in path) {
              App.Widgets.SlotControl marker;
              if (markers.TryGetValue(step, out marker) && marker != null && marker.Visible) {
                Overlay.Visible = marker.Visible;
                Overlay.SetEnabled(marker.Enabled());
                Overlay.SetPosition(marker.Position());
                break;
              }
            }
        }
      // The marker lookup is local to this call and is emptied once the overlay step is done.
      markers.Clear();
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
      // Only msi events are handled. One key closes the page module through FormManager; the other
      // closes this form before opening a named window through WindowManager.
      if (kind != App.Widgets.ButtonEventKind.msi)
        return;
      string key = button.GetKey();
      if (key == null)
        return;
      if (key == db.StringTable.pae(56078))
      {
        App.Widgets.FormManager.Instance.CloseForm((App.Widgets.PageModule)Module);
        return;
      }
      if (key != db.StringTable.pae(56104))
        return;
      App.Widgets.WindowManager.Instance.CloseForm(this);
      App.Widgets.WindowManager.Instance.OpenWindow<App.Widgets.FormWidget>(db.StringTable.pae(56134));
    }

    //
    // 在点击时被回调。
    //
    // marker:目标对象。
    // kind:点击通知。
    // state:点击信息。
    //
    public void OnMarkerAction(App.Widgets.SlotControl marker, App.Widgets.MarkerEventKind kind, Presentation.ViewState state) {
      // Only the default event kind acts, and a marker whose tag is not a MapPoint does nothing.
      if (kind != default(App.Widgets.MarkerEventKind))
        return;
      Game.Maps.MapPoint point = marker.GetTag() as Game.Maps.MapPoint;
      if (point != null)
        Sessions.Session.Instance.LoadScene(point.GetName(), point.SceneName);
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

    // 获取扩展属性名称。
    //
    // index:扩展属性索引。
    // 返回值:
    // 返回扩展属性名称。
    //
    public override string GetAttributeName(int index) {
      // Indices from gkv up to but not including bti map to positions in the one-entry name table.
      if (index >= (int)(MapScreenAttribute.gkv) && index < (int)(MapScreenAttribute.bti))
        return AttributeNames.GetName(index - (int)(MapScreenAttribute.gkv));
      return base.GetAttributeName(index);
    }

    // 获取扩展属性数量。
    //
    // 返回值:
    // 返回扩展属性数量。
    //
    public override int GetAttributeCount() {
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
      // Index gkv reports success without reading a value, as the getter and default check below
      // also do for it.
      if ((MapScreenAttribute)index == MapScreenAttribute.gkv)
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
      if ((MapScreenAttribute)index == MapScreenAttribute.gkv)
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
      if ((MapScreenAttribute)index == MapScreenAttribute.gkv)
        return true;
      return base.IsDefaultAttribute(index);
    }
  }
}
