/*
 * Drives a hint button panel with a cooldown. FlagChild binds keyed child widgets to fields as
 * they are attached. Expose hooks the Countdown fader so that each time change redraws the
 * animations and the gauge and writes the fader progress into Session.TimeScale2.
 * ShowHintCountdown starts the cooldown by hiding or disabling the buttons and showing the
 * cooldown widgets; when Countdown stops, ResetHintState restores them and raises HintRequested
 * with Claimed. Keyed button clicks raise Requested, and state updates re-read an inventory item
 * to refresh the secondary button, finishing the hint once that item's amount is above zero.
 */
using System.Collections.Generic;

namespace Forms {
  //
  // 提示对话框。
  //
  public class HintPanel : App.Widgets.CustomWidget {
    //
    // 提示对话框部件名。
    //
    public const string HintKey = "hint";

    //
    // 提示按钮。
    //
    protected App.Widgets.ButtonControl PrimaryButton;
    //
    // 副按钮。
    //
    protected App.Widgets.ButtonControl SecondaryButton;
    //
    // 冷却时显示的按钮。
    //
    protected App.Widgets.ButtonControl HiddenButton;
    //
    // 动画部件。
    //
    protected App.Widgets.AnimationTrack PulseAnimation;
    //
    // 渐变动画部件。
    //
    protected App.Widgets.AnimationTrack FadeAnimation;
    //
    // 冷却进度条。
    //
    protected App.Widgets.ProgressBar Gauge;
    //
    // 目标信息部件。
    //
    protected App.Widgets.Widget ObjectiveSource;
    //
    // 冷却时间计算器。
    //
    protected Components.Fader Countdown = new Components.Fader();
    //
    // 提示事件。
    //
    protected HintEventHandler HintRequestedHandlers;

    //
    // 扩展属性索引集合。
    //
    private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(55984) });

    //
    // 子部件名称索引。
    //
    private static Dictionary<string, int> childSlots;

    //
    // 构造。
    //
    public HintPanel() {
    }

    //
    // 构造对话框部件。
    //
    // name:名称。
    //
    public HintPanel(string name) : base(name) {
    }

    //
    // 获取提示按钮。
    //
    public App.Widgets.ButtonControl HintButton {
      // Null until FlagChild binds the slot 0 child as a ButtonControl, and null again after
      // Dispose.
      get { return PrimaryButton; }
    }

    //
    // 获取提示动画。
    //
    public App.Widgets.AnimationTrack HintAnimation {
      get { return PulseAnimation; }
    }

    //
    // 提示事件。
    //
    public event HintEventHandler HintRequested {
      // Removing the handler before adding it means a handler subscribed twice through this
      // accessor still runs once per raise.
      add {
        HintRequestedHandlers -= value;
        HintRequestedHandlers += value;
      }
      remove { HintRequestedHandlers -= value; }
    }

    // 获取类型名称。
    //
    // 返回值:
    // 返回类型名称。
    //
    public override string GetTypeName() {
      return db.StringTable.pae(55586);
    }

    // 销毁。
    public override void Dispose() {
      // Base teardown runs first, then the bound child references and the handler list are dropped
      // and Countdown is disposed; the null checks in ResetHintState, ShowHintCountdown and
      // UpdateHintProgress then skip those widgets.
      base.Dispose();
      PrimaryButton = null;
      SecondaryButton = null;
      HiddenButton = null;
      PulseAnimation = null;
      FadeAnimation = null;
      Gauge = null;
      ObjectiveSource = null;
      Countdown.Dispose();
      HintRequestedHandlers = null;
    }

    //
    // 导出函数。
    //
    public override void Expose() {
      base.Expose();
      // TimeChanged drives the display refresh and the session time scale, while Stopped restores
      // the idle button layout.
      Countdown.TimeChanged += HandleCountdownExpired;
      Countdown.Stopped += ResetHintState;
    }

    // 可视克隆。
    //
    // 返回值:
    // 返回可视克隆结果。
    //
    public override Data2.ICopyable Clone() {
      return new HintPanel().Copy(this);
    }

    //
    // 在维护子部件发生变化时被回调。
    //
    // child:子部件。
    //
    protected override void FlagChild(App.Widgets.Widget child) {
      base.FlagChild(child);
      // A child without a key cannot be matched to a slot and is ignored.
      string key = child.GetKey();
      if (key == null)
        return;
      // The key-to-slot table is static and built on the first keyed child, so all panels share
      // one table of seven keys numbered 0 to 6; a key outside it returns early below.
      if (childSlots == null) {
        Dictionary<string, int> slots = new Dictionary<string, int>(7);
        slots.Add(db.StringTable.pae(55598), 0);
        slots.Add(db.StringTable.pae(55622), 1);
        slots.Add(db.StringTable.pae(55650), 2);
        slots.Add(db.StringTable.pae(55672), 3);
        slots.Add(db.StringTable.pae(55702), 4);
        slots.Add(db.StringTable.pae(55732), 5);
        slots.Add(db.StringTable.pae(55760), 6);
        childSlots = slots;
      }
      int slot;
      if (!childSlots.TryGetValue(key, out slot))
        return;
      switch (slot) {
        case 0:
          // A child with a slot's key but the wrong type leaves that field null and gets no click
          // handler; the three button slots share OnHintClicked, which filters by key again.
          PrimaryButton = child as App.Widgets.ButtonControl;
          if (PrimaryButton == null)
            break;
          PrimaryButton.Clicked += OnHintClicked;
          break;
        case 1:
          SecondaryButton = child as App.Widgets.ButtonControl;
          if (SecondaryButton == null)
            break;
          SecondaryButton.Clicked += OnHintClicked;
          break;
        case 2:
          HiddenButton = child as App.Widgets.ButtonControl;
          if (HiddenButton == null)
            break;
          HiddenButton.Clicked += OnHintClicked;
          // The hidden button starts invisible; ShowHintCountdown shows it during the cooldown and
          // ResetHintState hides it again.
          HiddenButton.Visible = false;
          break;
        case 3:
          PulseAnimation = child as App.Widgets.AnimationTrack;
          break;
        case 4:
          FadeAnimation = child as App.Widgets.AnimationTrack;
          break;
        case 5:
          Gauge = child as App.Widgets.ProgressBar;
          if (Gauge == null)
            break;
          // The gauge is likewise hidden until a cooldown starts.
          Gauge.Visible = false;
          break;
        case 6:
          // This slot accepts any widget type; ApplyObjectiveData reads user attributes from it
          // and RefreshQuestText toggles its visibility.
          ObjectiveSource = child;
          break;
      }
    }

    //
    // 在状态更新前被回调。
    //
    // time:时间。
    //
    protected override void OnUpdate(float time) {
      // Countdown is fed the frame time before the base update runs.
      Countdown.Update(time);
      base.OnUpdate(time);
    }

    //
    // 在状态更新后被回调。
    //
    protected override void OnStateUpdate() {
      base.OnStateUpdate();
      // RefreshQuestText is called after every base state update, but it returns at once unless
      // bit 0x4000 of dirtyFlags is set.
      RefreshQuestText();
    }

    // 获取扩展属性索引。
    //
    // name:扩展属性名称。
    // 返回值:
    // 返回扩展属性索引。
    //
    public override int GetAttributeIndex(string name) {
      // A name found in the one-entry table maps past the base range, so a match at table position
      // 0 returns 18; an unknown name gives IndexOf below 0 and falls through to the base lookup.
      int index = AttributeNames.IndexOf(name);
      if (index >= 0)
        return index + 18;
      return base.GetAttributeIndex(name);
    }

    // 获取扩展属性名称。
    //
    // index:扩展属性索引。
    // 返回值:
    // 返回扩展属性名称。
    //
    public override string GetAttributeName(int index) {
      // The reverse lookup subtracts HintAttribute.gkv to reach the table position, for indices
      // from gkv up to but not including bti.
      if (index >= (int)(HintAttribute.gkv) && index < (int)(HintAttribute.bti))
        return AttributeNames.GetName(index - (int)(HintAttribute.gkv));
      return base.GetAttributeName(index);
    }

    // 获取扩展属性数量。
    //
    // 返回值:
    // 返回扩展属性数量。
    //
    public override int GetAttributeCount() {
      // 19 covers indices 0 to 18, the highest being the index GetAttributeIndex gives the table
      // entry.
      return 19;
    }

    // 设置扩展属性。
    //
    // index:扩展属性索引。
    // reader:扩展属性值。
    // 返回值:
    // 返回是否成功。
    //
    public override bool SetAttribute(int index, Serialization.AttributeReader reader) {
      // Index gkv reports success without reading anything, so no value is stored for it; the
      // getter and default check below treat it the same way.
      if ((HintAttribute)index == HintAttribute.gkv)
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
      if ((HintAttribute)index == HintAttribute.gkv)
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
      if ((HintAttribute)index == HintAttribute.gkv)
        return true;
      return base.IsDefaultAttribute(index);
    }

    //
    // 在改变激活按钮状态时被回调。
    //
    // button:激活按钮。
    // kind:激活状态。
    // args:激活信息。
    //
    protected void OnHintClicked(App.Widgets.ButtonControl button, App.Widgets.ButtonEventKind kind, App.Widgets.DragArgs args) {
      // Only events of kind msi count, and only from buttons whose key is one of three fixed
      // strings; any other click returns before HintRequested is raised with Requested.
      if (kind != App.Widgets.ButtonEventKind.msi)
        return;
      string key = button.GetKey();
      if (key == null)
        return;
      if (key != db.StringTable.pae(55772) && key != db.StringTable.pae(55796) && key != db.StringTable.pae(55824))
        return;
      if (HintRequestedHandlers != null)
        HintRequestedHandlers(this, HintEventKind.Requested);
    }

    //
    // 在冷却结束时被回调。
    //
    // fader:时间计算器。
    //
    protected void ResetHintState(Components.Fader fader) {
      // Undoes each change ShowHintCountdown made, widget by widget with its own null check, and
      // only then notifies subscribers with Claimed, so they see the idle layout.
      if (PulseAnimation != null)
        PulseAnimation.Visible = false;
      if (PrimaryButton != null) {
        PrimaryButton.SetEnabled(true);
        PrimaryButton.Visible = true;
      }
      if (SecondaryButton != null) {
        SecondaryButton.SetEnabled(true);
        SecondaryButton.SetClickThrough(false);
      }
      if (FadeAnimation != null)
        FadeAnimation.SetProgress(0f);
      if (Gauge != null)
        Gauge.Visible = false;
      if (HiddenButton != null)
        HiddenButton.Visible = false;
      if (HintRequestedHandlers != null)
        HintRequestedHandlers(this, HintEventKind.Claimed);
    }

    //
    // 在时间更新时被回调。
    //
    // fader:时间计算器。
    //
    protected void HandleCountdownExpired(Components.Fader fader) {
      // Subscribed to TimeChanged in Expose: redraws the progress widgets, then writes the fader's
      // progress into Session.TimeScale2, so the session time scale follows the cooldown while it
      // runs.
      UpdateHintProgress();
      Sessions.Session.Instance.TimeScale2 = fader.GetProgress();
    }

    //
    // 开始冷却。
    //
    // ratio:周期。
    //
    public void ShowHintCountdown(float ratio) {
      // A ratio of 1 or more does nothing. Otherwise the fader starts from the profile's time
      // limit with limit * ratio as the second argument: a limit of 30 and ratio 0.25 give
      // PlayFrom(30, 7.5). The primary button is disabled and hidden, the secondary is disabled
      // but lets clicks through, and the pulse animation, hidden button and gauge appear.
      if (ratio < 1f) {
        float limit = Game.Saves.SaveManager.Instance.GetCurrentProfile().GetTimeLimit();
        Countdown.PlayFrom(limit, limit * ratio);
        if (PulseAnimation != null)
          PulseAnimation.Visible = true;
        if (PrimaryButton != null) {
          PrimaryButton.SetEnabled(false);
          PrimaryButton.Visible = false;
        }
        if (HiddenButton != null)
          HiddenButton.Visible = true;
        if (SecondaryButton != null) {
          SecondaryButton.SetEnabled(false);
          SecondaryButton.SetClickThrough(true);
        }
        if (Gauge != null)
          Gauge.Visible = true;
      }
    }

    //
    // 停止冷却。
    //
    public void FinishHint() {
      // Stops the fader and sets Session.TimeScale2 back to 1, replacing the progress value
      // HandleCountdownExpired last wrote.
      Countdown.Stop();
      Sessions.Session.Instance.TimeScale2 = 1f;
    }

    //
    // 更新显示。
    //
    protected void UpdateHintProgress() {
      // One progress value from Countdown drives both animations and the gauge so they stay in
      // step; missing widgets are skipped.
      float progress = Countdown.GetProgress();
      if (PulseAnimation != null)
        PulseAnimation.SetProgress(progress);
      if (FadeAnimation != null)
        FadeAnimation.SetProgress(progress);
      if (Gauge != null)
        Gauge.AssignValue(progress);
    }

    //
    // 更新副按钮。
    //
    public void RefreshQuestText() {
      if ((dirtyFlags & 0x4000u) == 0)
        return;

      if (SecondaryButton != null) {
        string format = db.StringTable.pae(55846);
        // Item (1, 0) of the default inventory decides the text. An amount above 0 ends the hint
        // through FinishHint, and an amount above 1 switches to the second format: with 3,
        // FinishHint runs and the second format is translated with 3 as its argument; with 1,
        // FinishHint runs and the first format is kept.
        Inventory.SlotState slot = Inventory.InventoryContainer.Default.GetItem(1, 0);
        if (slot != null) {
          if (slot.GetAmount() > 0)
            FinishHint();
          format = slot.GetAmount() > 1U ? db.StringTable.pae(55870) : format;
          SecondaryButton.Text = Hierarchy.LocalizationCatalog.Instance.TranslateText(format, new object[] { slot.GetAmount() });
          // The objective widget is visible only while the slot reports itself active.
          ObjectiveSource.Visible = slot.GetActive();
          return;
        }
        // With no item in that slot, the first format becomes the subtitle and Text is left
        // unchanged.
        SecondaryButton.SetSubtitle(format);
      }
    }

    //
    // 设置关卡信息。
    //
    // index:索引。
    //
    public void ApplyObjectiveData(int index) {
      // Nothing is applied until slot 6 has been bound.
      if (ObjectiveSource == null)
        return;

      string value;
      // Each target reads its own user attribute, named by a format string filled with index; a
      // target whose widget is missing or whose attribute is absent keeps its current source or
      // image.
      string attributeName = string.Format(db.StringTable.pae(55896), index);
      if (HiddenButton != null && ObjectiveSource.TryGetUserAttribute(attributeName, out value))
        HiddenButton.SetSource(value);

      attributeName = string.Format(db.StringTable.pae(55922), index);
      if (PrimaryButton != null && ObjectiveSource.TryGetUserAttribute(attributeName, out value))
        PrimaryButton.SetSource(value);

      attributeName = string.Format(db.StringTable.pae(55950), index);
      if (PulseAnimation != null && ObjectiveSource.TryGetUserAttribute(attributeName, out value))
        PulseAnimation.ImagePath = value;
    }
  }
}
