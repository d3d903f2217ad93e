/*
 * Drives a journal widget through a two-stage reveal made of a trigger button, a book animation
 * and then a discovery animation, reporting each stage through the shared StateHandler delegate.
 * FlagChild binds the three child controls by key. ShowPrimary hides the trigger and plays the
 * book animation, and ShowSecondary hides the book and plays the discovery animation. Both
 * animations report their end through OnVisibilityChanged, which tells them apart by key and,
 * after the second, restores the trigger. One local attribute is added after the base range, at
 * index 18.
 */
using App.Widgets;
using Data2;
using db;
using Serialization;

namespace Forms;

/// <summary>日记(场景或者物体)逻辑类</summary>
public class JournalPanel : CustomWidget
{
  /// <summary>配置字段共值</summary>
  public const string JournalName = "journal";
  /// <summary>日记 3d 触发器</summary>
  protected ButtonControl PrimaryView;
  /// <summary>书籍动画</summary>
  protected AnimationTrack SecondaryView;
  /// <summary>发现动画</summary>
  protected AnimationTrack ResultView;
  /// <summary>日记状态变化事件</summary>
  protected StateEventHandler StateHandler;
  /// <summary>日记组件逻辑类型属性列表</summary>
  private static readonly AttributeNameTable AttributeNames;

  /// <summary>构造函数</summary>
  public JournalPanel()
  {
  }

  /// <summary>构造函数</summary>
  /// <param name="name">名称</param>
  public JournalPanel(string name) : base(name)
  {
  }

  /// <summary>日记状态变化事件</summary>
  public event StateEventHandler StateChanged2
  {
    add
    {
      // Removing before adding keeps a handler from being stored twice: subscribing the same
      // delegate again still leaves one copy in StateHandler.
      StateHandler -= value;
      StateHandler += value;
    }
    remove
    {
      StateHandler -= value;
    }
  }

  /// <returns>获取本逻辑类型名</returns>
  public override string GetTypeName() => StringTable.pae(55308);

  /// <summary>销毁对象</summary>
  public override void Dispose()
  {
    base.Dispose();
    PrimaryView = null;
    SecondaryView = null;
    ResultView = null;
    // Clearing the delegate drops every subscriber, so the disposed panel raises no further state
    // events.
    StateHandler = null;
  }

  /// <summary>克隆</summary>
  /// <returns>克隆得到的对象</returns>
  public override ICopyable Clone()
  {
    // A fresh instance is built with the parameterless constructor and then filled from this one
    // by Copy.
    return new JournalPanel().Copy(this);
  }

  /// <summary>初始化子控件</summary>
  /// <param name="child">子控件</param>
  protected override void FlagChild(Widget child)
  {
    base.FlagChild(child);
    string exhausted;
    // A child without a key gets only the base handling.
    if ((exhausted = child.GetKey()) == null)
    {
      return;
    }
    if (exhausted == StringTable.pae(55326))
    {
      // A failed cast leaves the field null and returns before subscribing, so the null checks in
      // ShowPrimary and ShowSecondary skip that view.
      PrimaryView = (child as ButtonControl);
      if (PrimaryView == null) return;
      PrimaryView.Clicked += OnStateRequested;
    }
    else if (exhausted == StringTable.pae(55356))
    {
      SecondaryView = (child as AnimationTrack);
      if (SecondaryView == null) return;

      // 将加载完成的委托细分给事件
      SecondaryView.Finished += OnVisibilityChanged;
    }
    else if (exhausted == StringTable.pae(55400))
    {
      // Both animations share OnVisibilityChanged, which tells them apart by their keys.
      ResultView = (child as AnimationTrack);
      if (ResultView != null)
      {
        // 将加载完成的委托细分给事件
        ResultView.Finished += OnVisibilityChanged;
      }
    }
  }

  /// <returns>属性索引号，若小于0，说明属性名无效</returns>
  public override int GetAttributeIndex(string name)
  {
    // Local names map after the base range: a name at position 0 of AttributeNames returns 18, and
    // unknown names fall back to the base lookup.
    int num = AttributeNames.IndexOf(name);
    if (num >= 0) return num + 18;
    return base.GetAttributeIndex(name);
  }

  /// <returns>属性名，若为空字符串，说明索引号无效</returns>
  public override string GetAttributeName(int index)
  {
    // Only index 18 is local and maps to position 0; every other index goes to the base.
    if (index >= 18 && index < 18 + 1) return AttributeNames.GetName(index - 18);
    return base.GetAttributeName(index);
  }

  /// <returns>属性数量</returns>
  public override int GetAttributeCount()
  {
    // The base range plus this class's single attribute gives 19.
    return 18 + 1;
  }

  /// <summary>设置属性值</summary>
  /// <param name="index">属性索引号</param>
  /// <param name="reader">输入属性参数</param>
  /// <returns>设置结果，若为否则说明属性名无效</returns>
  public override bool SetAttribute(int index, AttributeReader reader)
  {
    HintAttribute num = (HintAttribute)index;
    HintAttribute exhausted = num;
    // Only the Media index is handled here, returning true without touching reader; every other
    // index is passed to the base.
    if (exhausted != HintAttribute.Media)
      return base.SetAttribute(index, reader);
    return true;
  }

  /// <summary>获取属性参数</summary>
  /// <param name="index">属性索引号</param>
  /// <param name="writer">输出属性参数</param>
  /// <returns>获取结果，若为否则说明属性名无效</returns>
  public override bool GetAttribute(int index, AttributeWriter writer)
  {
    HintAttribute num = (HintAttribute)index;
    HintAttribute exhausted = num;
    if (exhausted != HintAttribute.Media)
      return base.GetAttribute(index, writer);
    return true;
  }

  /// <returns>是否是缺省属性</returns>
  public override bool IsDefaultAttribute(int index)
  {
    HintAttribute num = (HintAttribute)index;
    HintAttribute exhausted = num;
    if (exhausted != HintAttribute.Media)
      return base.IsDefaultAttribute(index);
    return true;
  }

  /// <summary>按钮事件处理</summary>
  /// <param name="button">按钮</param>
  /// <param name="kind">事件类型</param>
  /// <param name="args">事件参数</param>
  protected void OnStateRequested(ButtonControl button, ButtonEventKind kind, DragArgs args)
  {
    // Only a click on the button with the expected key raises Requested; the panel changes no
    // views itself and leaves the response to the subscriber.
    if (kind == ButtonEventKind.Clicked)
    {
      string exhausted;
      if ((exhausted = button.GetKey()) != null)
      {
        if (!(exhausted == StringTable.pae(55446))) return;
        if (StateHandler != null)
        {
          StateHandler(this, StateKind.Requested);
        }
      }
    }
  }

  /// <summary>动画播放结束处理</summary>
  /// <param name="track">动画</param>
  protected void OnVisibilityChanged(AnimationTrack track)
  {
    string exhausted;
    if ((exhausted = track.GetKey()) != null)
    {
      // One key only reports BookOpened and returns; a second key falls through to the reset
      // below; any other key ends the handler.
      if (!(exhausted == StringTable.pae(55476)))
      {
        if (!(exhausted == StringTable.pae(55520))) return;
      }
      else
      {
        if (StateHandler != null)
        {
          StateHandler(this, StateKind.BookOpened);
        }
        return;
      }
      // After that animation ends, the result view is hidden and the trigger is enabled and shown
      // again, returning the panel to its starting look before Discovered is raised.
      ResultView.Visible = false;
      PrimaryView.SetEnabled(true);
      PrimaryView.Visible = true;
      if (StateHandler != null)
      {
        StateHandler(this, StateKind.Discovered);
      }
    }
  }

  /// <summary>点击日记</summary>
  public void ShowPrimary()
  {
    // Subscribers hear BookOpening after the trigger is hidden and the book animation has started;
    // each step is skipped if its view was never bound.
    if (PrimaryView != null)
    {
      PrimaryView.SetEnabled(false);
      PrimaryView.Visible = false;
    }
    if (SecondaryView != null)
    {
      SecondaryView.Visible = true;
      SecondaryView.Play();
    }
    if (StateHandler != null)
    {
      StateHandler(this, StateKind.BookOpening);
    }
  }

  /// <summary>显示发现动画</summary>
  public void ShowSecondary()
  {
    // Subscribers hear Discovering after the swap; the end of the result animation arrives later
    // through OnVisibilityChanged.
    if (SecondaryView != null)
    {
      SecondaryView.Visible = false;
    }
    if (ResultView != null)
    {
      ResultView.Visible = true;
      ResultView.Play();
    }
    if (StateHandler != null)
    {
      StateHandler(this, StateKind.Discovering);
    }
  }

  static JournalPanel()
  {
    // The single local attribute name sits at position 0, so it is exposed at index 18.
    AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(55566) });
  }
}
