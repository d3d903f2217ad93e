/*
 * Runs a hidden-object level in which cover masks found in the scene are dealt, a few at a time,
 * into a pool of icons and cleared by clicking them in the scene. HandleSceneReady collects and
 * disables every visible mask into PendingEntities, and FillPool moves random ones into
 * EntityPool, linking each icon and mask through their tags and re-enabling the mask. A click on a
 * mask starts an effect toward its icon; when that finishes, a second effect ends in OnPlaced,
 * which removes the icon, refills the pool and, once nothing is left, opens the completion form
 * whose closing loads another scene. TryUseHint and FindTarget choose a hint target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Cases;
using App.Drawing;
using App.FileSystem;
using App.Widgets;
using App.Windows;
using CommandKind = App.Windows.CommandKind;
using Assets;
using Beams;
using Camera.Motion;
using Components;
using Data2;
using db;
using Effects;
using Effects2;
using Game.Saves;
using Geometry;
using Input;
using Inventory;
using Resources;
using Serialization;
using Sessions;

namespace Forms;

/// <summary>寻物游戏</summary>
public class MaskGameLevel : MainGameScreen
{
    /// <summary>游戏类型字面名类型</summary>
    public const string GameName = "MaskGame";
    /// <summary>游戏配置文件节点类型</summary>
    public const string MaskKey = "mask";
    /// <summary>隐藏小游戏游戏配置文件节点</summary>
    protected FlowLayout EntityPool;
    /// <summary>地图背景加载器</summary>
    protected ValueTween LoadingProgress;
    /// <summary>地图掩盖加载器</summary>
    protected SceneWidget LoadingPanel;
    /// <summary>待分配的掩盖实体</summary>
    protected List<CollisionMask> PendingEntities;
    /// <summary>蒙版实体</summary>
    protected IconWidget EntityTemplate;
    /// <summary>页面初始物品数量</summary>
    protected int MinPoolSize;
    /// <summary>
    ///   <para>寻物游戏的属性列表</para>
    /// </summary>
    private static readonly AttributeNameTable AttributeNames;
    /// <summary>是否是可拖拽物体</summary>
    private static Predicate<SceneObject> KeyItemFilter;
    /// <summary>是否是可以作为触发物体的物体 比如开关活动框</summary>
    private static Predicate<SceneObject> TriggerItemFilter;

    /// <summary>构造函数</summary>
    public MaskGameLevel()
    {
        PendingEntities = [];
        // At most this many icons are dealt into the pool at once; the rest wait in
        // PendingEntities.
        MinPoolSize = 8;
    }

    /// <summary>获取本逻辑类型名</summary>
    /// <returns>相应类型名</returns>
    public override string GetFormSubtype() => StringTable.pae(54546);

    /// <summary>销毁对象</summary>
    public override void Dispose()
    {
        base.Dispose();
        LoadingProgress = null;
        LoadingPanel = null;
        EntityPool = null;
        PendingEntities.Clear();
    }

    /// <summary>将逻辑封装至脚本内</summary>
    public override void Expose()
    {
        base.Expose();
    }

    /// <summary>复制另一个逻辑对象</summary>
    /// <param name="source">被复制的源逻辑对象</param>
    /// <returns>被复制的目标逻辑对象</returns>
    public override ICopyable Copy(ICopyable source)
    {
        return base.Copy(source);
    }

    /// <summary>克隆</summary>
    /// <returns>克隆得到的对象</returns>
    public override ICopyable Clone()
    {
        return new MaskGameLevel().Copy(this);
    }

    /// <summary>为逻辑运行做准备</summary>
    public override void OnAttached()
    {
        base.OnAttached();
        // Completion is checked right away, so a level whose pool and pending list are already
        // empty finishes on attach.
        TryFinish();
    }

    /// <summary>初始化各种逻辑参数</summary>
    protected override void WireChildEvents(Widget child)
    {
        base.WireChildEvents(child);
        string exhausted;
        if ((exhausted = child.GetKey()) != null)
        {
            // Children are bound by key, and the loading tween also gets OnProgressComplete so the
            // loading panel is hidden when the tween completes.
            if (exhausted == StringTable.pae(54566))
            {
                LoadingProgress = child as ValueTween;
                if (LoadingProgress != null)
                {
                    // 监听加载完成器信号
                    LoadingProgress.ValueChanged += OnProgressComplete;
                }
            }
            else if (exhausted == StringTable.pae(54590))
            {
                LoadingPanel = child as SceneWidget;
            }
            else if (exhausted == StringTable.pae(54608))
            {
                EntityPool = child as FlowLayout;
            }
            else if (exhausted == StringTable.pae(54620))
            {
                EntityTemplate = child as IconWidget;
            }
        }
    }

    /// <summary>获取资源基础路径</summary>
    /// <returns></returns>
    public override string GetBasePath() => PathUtil.CombineNormalized(StringTable.pae(54632), StringTable.pae(54648));

    /// <summary>当场景准备完成的时候调用该函数</summary>
    /// <param name="scene">场景</param>
    /// <param name="name">场景名</param>
    protected override void HandleSceneReady(SceneWidget scene, string name)
    {
        base.HandleSceneReady(scene, name);
        // Masks must be collected before FillPool runs, since FillPool only draws from
        // PendingEntities.
        Scene.ForEachElement(CollectEntity);
        FillPool();
    }

    /// <summary>按钮事件</summary>
    /// <param name="button">按钮</param>
    /// <param name="kind">事件类型</param>
    /// <param name="args">事件参数</param>
    protected override void OnChildClicked(ButtonControl button, ButtonEventKind kind, DragArgs args)
    {
        base.OnChildClicked(button, kind, args);
        if (kind == ButtonEventKind.Clicked)
        {
            string exhausted;
            if ((exhausted = button.GetKey()) != null && exhausted == StringTable.pae(54660))
            {
            }
        }
    }

    /// <summary>检测实体掩盖</summary>
    /// <param name="target">检测实体</param>
    /// <param name="pointer">指针事件</param>
    /// <param name="position">指针位置</param>
    protected override void HandleScenePointer(SceneObject target, PointerEvent pointer, Vector22 position)
    {
        base.HandleScenePointer(target, pointer, position);
        // Targets that are not world-enabled, or whose type name does not match, are ignored.
        if (target.IsWorldEnabled() != false)
        {
            string exhausted;
            if ((exhausted = target.GetTypeName()) != null)
            {
                if (!(exhausted == StringTable.pae(54692)))
                {
                    return;
                }
                SpawnHintAt(target as CollisionMask);
            }
        }
    }

    /// <summary>页面实体切换</summary>
    /// <param name="handle">拖拽实体</param>
    /// <param name="state">切换状态</param>
    protected override void OnActionTriggered(DragHandle handle, DragState state)
    {
        base.OnActionTriggered(handle, state);
        DragState exhausted = state;
        // Only a drop disables the handle; other drag states are left to the base class.
        if (exhausted != DragState.Dropped) return;
        handle.SetEnabledOverride(false);
    }

    /// <summary>逻辑组件运行 (框架)</summary>
    /// <param name="deltaTime">场景时钟</param>
    protected override void OnDropCancelled(Vector22 deltaTime)
    {
        base.OnDropCancelled(deltaTime);
        AssetManager.Instance.GetAsset(StringTable.pae(54704), StringTable.pae(54714));
        // Each call adds the current profile's damage scale to the tween, so the number of calls
        // before the panel opens depends on that scale: with 0.25, the fourth call reaches 1.
        if (LoadingProgress != null)
        {
            // 设置地图掩盖参数
            LoadingProgress.AddValue(SaveManager.Instance.GetCurrentProfile().GetDamageScale());
            // The tween value is treated as a fraction. Once it reaches 1, the panel is shown and
            // played forward; its hiding is handled by OnProgressComplete.
            if (LoadingProgress.GetValue() >= 1f)
            {
                if (LoadingPanel != null)
                {
                    LoadingPanel.Visible = true;
                    LoadingPanel.PlayForward();
                }
                AssetManager.Instance.GetAsset(StringTable.pae(54752), StringTable.pae(54762));
            }
        }
    }

    /// <summary>掩盖动画结束处理</summary>
    /// <param name="module">来源 (运行实体)</param>
    /// <param name="kind">命令类型</param>
    /// <param name="effect">效果</param>
    protected override void OnDialogResult(CarrierModule module, CommandKind kind, EffectPlayer effect)
    {
        base.OnDialogResult(module, kind, effect);
        // Only a finished effect with the expected label is handled; its tag must be a pool icon
        // whose own tag is a mask, the link FillPool sets and SpawnHintAt passes on.
        if (kind != CommandKind.Finished || effect.GetLabel() != StringTable.pae(54806))
        {
            return;
        }
        IconWidget exhausted = effect.GetTag() as IconWidget;
        if (exhausted == null)
        {
            return;
        }
        CollisionMask exhausted2 = exhausted.GetTag() as CollisionMask;
        if (exhausted2 == null)
        {
            return;
        }
        // Both tags are cleared so mask and icon no longer point at each other; a later click on
        // that mask then stops at the untagged check in SpawnHintAt.
        exhausted2.SetTag(null);
        exhausted.SetTag(null);
        Effect exhausted3;
        if (dispatcher != null)
        {
            // A second effect is placed at the icon's centre, with OnPlaced chained onto its state
            // callback and the icon carried in its tag so OnPlaced can remove it.
            exhausted3 = dispatcher.AddEffect(exhausted.AbsoluteBounds().GetCenter(), StringTable.pae(54818));
            if (exhausted3 != null)
            {
                exhausted3.SetStateChanged((ActionCallback)System.Delegate.Combine(exhausted3.GetStateChanged(), new ActionCallback(OnPlaced)));
                exhausted3.SetTag(exhausted);
            }
        }
        var exhausted4 = AssetManager.Instance.GetBundle(StringTable.pae(54844));
        if (exhausted4 != null)
        {
            exhausted4.Play(StringTable.pae(54854));
        }
    }

    /// <returns>属性索引号，若小于0，说明属性名无效</returns>
    public override int GetAttributeIndex(string name)
    {
        // A local name at position 0 becomes index 19, after the base range; unknown names go to
        // the base lookup.
        int num = AttributeNames.IndexOf(name);
        if (num >= 0) return num + 19;
        return base.GetAttributeIndex(name);
    }

    /// <returns>属性名，若为空字符串，说明索引号无效</returns>
    public override string GetAttributeName(int index)
    {
        // Only index 19 is local; every other index goes to the base.
        if (index >= 19 && index < 19 + 1) return AttributeNames.GetName(index - 19);
        return base.GetAttributeName(index);
    }

    /// <returns>属性数量</returns>
    public override int GetAttributeCount()
    {
        // The base range plus one local attribute gives 20.
        return 19 + 1;
    }

    /// <summary>设置属性值</summary>
    /// <param name="index">属性索引号</param>
    /// <param name="reader">输入属性参数</param>
    /// <returns>设置结果，若为否则说明属性名无效</returns>
    public override bool SetAttribute(int index, AttributeReader reader)
    {
        LevelAttribute num = (LevelAttribute)index;
        LevelAttribute exhausted = num;
        // Only MaskConfig is handled here, returning true without reading reader; other indexes go
        // to the base.
        if (exhausted != LevelAttribute.MaskConfig)
            return base.SetAttribute(index, reader);
        return true;
    }

    /// <summary>获取属性参数</summary>
    /// <param name="index">属性索引号</param>
    /// <param name="writer">输出属性参数</param>
    /// <returns>获取结果，若为否则说明属性名无效</returns>
    public override bool GetAttribute(int index, AttributeWriter writer)
    {
        LevelAttribute num = (LevelAttribute)index;
        LevelAttribute exhausted = num;
        if (exhausted != LevelAttribute.MaskConfig)
            return base.GetAttribute(index, writer);
        return true;
    }

    /// <returns>是否是缺省属性</returns>
    public override bool IsDefaultAttribute(int index)
    {
        LevelAttribute num = (LevelAttribute)index;
        LevelAttribute exhausted = num;
        if (exhausted != LevelAttribute.MaskConfig)
            return base.IsDefaultAttribute(index);
        return true;
    }

    /// <returns>是否找到提示目标</returns>
    public override bool TryUseHint(out int hintLevel)
    {
        // hintLevel stays 1 when FindTarget supplies the target and drops to 0 when a target is
        // found by one of the two filters instead.
        hintLevel = 1;
        bool flag = false;
        SceneObject theDrag = null;
        List<Vector22> theHintAnchors = [];
        if (Scene.Scene.GetItemCount() > 0)
        {
            // With scene items present, the search is limited to the last item as the root page;
            // with none, FindTarget searches from the scene root.
            SceneObject theRootPage = Scene.Scene.GetItems().Last.Value;
            if (KeyItemFilter == null)
            {
                // The predicates are built on first use and cached in static fields shared by
                // every level.
                KeyItemFilter = anItem => anItem.GetKey().EndsWith(StringTable.pae(55246), StringComparison.InvariantCultureIgnoreCase);
            }
            // First choice is a descendant whose key ends with the string in KeyItemFilter,
            // compared without case.
            SceneObject exhausted = theRootPage.FindDescendantMatching(KeyItemFilter);
            if (exhausted != null)
            {
                flag = true;
                theDrag = exhausted;
                hintLevel = 0;
            }
            else if (!FindTarget(Scene.Scene.GetItems().Last.Value, out theDrag, theHintAnchors))
            {
                SceneObject theRootPage2 = Scene.Scene.GetItems().Last.Value;
                if (TriggerItemFilter == null)
                {
                    // Last resort on a page is a descendant with the given type name whose key
                    // contains the given string, used only while unlocked and enabled.
                    TriggerItemFilter = anItem => anItem.GetTypeName() == StringTable.pae(55258) && anItem.GetKey().IndexOf(StringTable.pae(55274), StringComparison.InvariantCultureIgnoreCase) >= 0;
                }
                exhausted = theRootPage2.FindDescendantMatching(TriggerItemFilter);
                if (exhausted != null && !exhausted.GetLockedOverride() && exhausted.GetEnabledOverride())
                {
                    theDrag = exhausted;
                    hintLevel = 0;
                }
            }
        }
        else
        {
            FindTarget(Scene.Scene.GetRoot(), out theDrag, theHintAnchors);
        }
        // Every failing path leaves theDrag null, since FindTarget clears its out value before
        // searching.
        if (theDrag == null)
        {
            return false;
        }
        // A key item found by name is played forward instead of playing an effect, and it
        // gets no anchor arrows.
        if (flag)
        {
            theDrag.PlayForward();
        }
        else if (theHintAnchors.Count > 0)
        {
            // For each anchor, an effect marks it and an arrow item runs from the anchor to the
            // target with a third point built from the target's X and the anchor's Y: anchor (100,
            // 40) and target (300, 200) give (300, 40).
            foreach (Vector22 theAnswerBox in theHintAnchors)
            {
                if (dispatcher != null)
                {
                    dispatcher.AddEffect(theAnswerBox, StringTable.pae(54898));
                }
                Vector22 theAnswerEnd = new Vector22(theDrag.GetWorldFacing().X, theAnswerBox.Y);
                if (layer != null)
                {
                    EffectPlayer theAction = layer.StartItem(1, theAnswerBox, theDrag.GetWorldFacing(), theAnswerEnd, ResourceManager.Instance.LoadImage(StringTable.pae(54910)), StringTable.pae(54954));
                    theAction.SetLabel(StringTable.pae(54966));
                }
            }
        }
        else if (dispatcher != null)
        {
            dispatcher.AddEffect(theDrag.GetWorldFacing(), StringTable.pae(54992));
        }
        // The camera only moves while CameraDirector is playing: to the first anchor and then on
        // to the target, or straight to the target when there are no anchors.
        if (CameraDirector.Instance.IsPlay)
        {
            if (theHintAnchors.Count > 0)
            {
                CameraDirector.Instance.QueueMove(theHintAnchors[0], PlaybackMode.Begin);
                CameraDirector.Instance.QueueMove(theDrag, PlaybackMode.Continue);
            }
            else
            {
                CameraDirector.Instance.QueueMove(theDrag, PlaybackMode.Single);
            }
        }
        return true;
    }

    /// <summary>盖子触发解除掩盖</summary>
    protected void SpawnHintAt(CollisionMask mask)
    {
        // The mask is disabled whether or not it has a pool icon.
        mask.SetEnabledOverride(false);
        var exhausted = AssetManager.Instance.GetBundle(StringTable.pae(55004));
        if (exhausted != null)
        {
            exhausted.Play(StringTable.pae(55014));
        }
        // An untagged mask, one not yet dealt or already placed, stops here after the sound.
        if (mask.GetTag() == null)
        {
            return;
        }
        IconWidget exhausted2 = mask.GetTag() as IconWidget;
        if (exhausted2 == null)
        {
            return;
        }
        if (layer != null)
        {
            Rect2 bounds = exhausted2.AbsoluteBounds();
            // The effect item runs from the mask toward the icon centre, with a third point at the
            // icon's X and the mask's Y; its tag carries the icon, which OnDialogResult reads
            // back.
            Vector22 theAnswerBegin = new Vector22(bounds.GetCenter().X, mask.GetWorldFacing().Y);
            EffectPlayer exhausted3 = layer.StartItem(0, mask.GetWorldFacing(), exhausted2.AbsoluteBounds().GetCenter(), theAnswerBegin, mask.GetTexture(), StringTable.pae(55042));
            exhausted3.SetTag(exhausted2);
            exhausted3.SetLabel(StringTable.pae(55054));
            if (dispatcher != null)
            {
                dispatcher.AddEffect(mask.GetWorldFacing(), StringTable.pae(55066));
            }
        }
    }

    /// <summary>掩盖动画结束</summary>
    protected void OnPlaced(Effect animation, ActionState state)
    {
        ActionState exhausted = state;
        if (exhausted != ActionState.Finished) return;
        // The callback is unhooked first so the same effect cannot call OnPlaced again.
        animation.SetStateChanged((ActionCallback)System.Delegate.Remove(animation.GetStateChanged(), new ActionCallback(OnPlaced)));
        IconWidget exhausted2 = animation.GetTag() as IconWidget;
        if (EntityPool != null && exhausted2 != null)
        {
            // Removing the icon frees a pool slot that FillPool refills at once from the pending
            // list.
            EntityPool.RemoveChild(exhausted2);
            exhausted2.Dispose();
        }
        FillPool();
        // Completion is checked once the last cover is placed: the pool and the pending list are
        // empty.
        if (GetTotalCount() == 0)
        {
            TryFinish();
        }
    }

    /// <summary>属性加载界面关闭</summary>
    /// <param name="page">属性加载界面</param>
    /// <param name="kind">关闭谓词</param>
    protected void OnFormSubmitted(PageModule page, FormEventKind kind)
    {
        if (kind == FormEventKind.Closed)
        {
            // Unsubscribing first keeps a later close of the same page from scheduling a second
            // launch.
            page.Activated -= OnFormSubmitted;
            BinaryBuffer exhausted = new BinaryBuffer();
            // Two attributes are read through one buffer, emptied between reads: the level name,
            // then the game type; if either is missing, nothing is scheduled.
            if (Scene.GetRootObject().GetAttribute(StringTable.pae(55080), exhausted))
            {
                LevelInfo exhausted2 = new LevelInfo();
                exhausted2.aLevelName = ReaderExtensions.ReadString(exhausted);
                exhausted.Empty();
                if (Scene.GetRootObject().GetAttribute(StringTable.pae(55102), exhausted))
                {
                    GameTypeLaunch exhausted3 = new GameTypeLaunch
                    {
                        Level = exhausted2
                    };
                    exhausted3.aGameType = ReaderExtensions.ReadString(exhausted);
                    // The load is handed to ActionScheduler instead of running inside the close
                    // event.
                    ActionScheduler.Instance.Schedule(exhausted3.Launch);
                }
            }
        }
    }

    /// <summary>地图移开完成</summary>
    protected void OnProgressComplete(ValueTween tween, ProgressEventType type)
    {
        ProgressEventType exhausted = type;
        // Only completion halts and hides the loading panel; other progress events are ignored.
        if (exhausted != ProgressEventType.Completed) return;
        if (LoadingPanel != null)
        {
            LoadingPanel.Halt();
            LoadingPanel.Visible = false;
        }
    }

    /// <summary>收集掩盖实体</summary>
    protected void CollectEntity(SceneObject entity)
    {
        string exhausted;
        // Only visible masks are collected, and each is disabled until FillPool deals it out and
        // enables it.
        if ((exhausted = entity.GetTypeName()) != null && exhausted == StringTable.pae(55122))
        {
            CollisionMask exhausted2 = entity as CollisionMask;
            if (exhausted2 != null && exhausted2.GetSelfVisible())
            {
                PendingEntities.Add(exhausted2);
                exhausted2.SetEnabledOverride(false);
            }
        }
    }

    /// <summary>添加谜奖盖子</summary>
    protected void FillPool()
    {
        // Nothing is dealt until both the pool and the icon template are bound.
        if (EntityPool == null || EntityTemplate == null)
        {
            return;
        }
        while (true)
        {
            // With MinPoolSize 8, six icons in the pool and five pending masks, two icons are
            // added and three masks stay pending; with one pending mask, only one is added.
            if (EntityPool.GetChildCount() >= MinPoolSize)
            {
                return;
            }
            if (PendingEntities.Count == 0)
            {
                break;
            }
            IconWidget exhausted = EntityTemplate.Clone() as IconWidget;
            EntityPool.AddChild(exhausted);
            // A random pending mask is taken out and linked both ways with the new icon, so the
            // mask can find its icon on click and the placed icon can find its mask.
            int index = RandomUtil.NextIntBetween(0, PendingEntities.Count - 1);
            CollisionMask exhausted2 = PendingEntities[index];
            PendingEntities.RemoveAt(index);
            exhausted.SetTag(exhausted2);
            exhausted2.SetTag(exhausted);
            exhausted2.SetEnabledOverride(true);
            ApplyEntityName(exhausted);
        }
    }

    /// <summary>更新谜奖盖子显示参数</summary>
    public void ApplyEntityName(IconWidget icon)
    {
        if (icon == null)
        {
            return;
        }
        // The icon shows the image named by its mask's GetOnEnterName; an icon without a mask gets
        // an empty path and no image source.
        CollisionMask theWorkTable = icon.GetTag() as CollisionMask;
        if (theWorkTable != null)
        {
            icon.ImagePath = theWorkTable.GetOnEnterName();
            return;
        }
        icon.ImagePath = string.Empty;
        icon.ImageSource = null;
    }

    /// <summary>剩余掩盖实体总数</summary>
    /// <returns></returns>
    public int GetTotalCount() => EntityPool.GetChildCount() + PendingEntities.Count;

    /// <summary>检测游戏是否完成</summary>
    /// <returns>完成返回 true，尚未完成返回 false</returns>
    protected bool TryFinish()
    {
        int exhausted = GetTotalCount();
        if (exhausted != 0) return false;
        ApplyStoredSettings();
        return true;
    }

    /// <summary>隐藏游戏结束后打开完成界面</summary>
    public void ApplyStoredSettings()
    {
        // Plays a named scene element forward if it exists, then grants one unit of the item whose
        // numeric id is stored on the root object.
        SceneObject exhausted = Scene.FindElement(StringTable.pae(55134));
        if (exhausted != null)
        {
            exhausted.PlayForward();
        }
        DelimitedRecord exhausted2 = new DelimitedRecord();
        if (Scene.GetRootObject().GetAttribute(StringTable.pae(55148), exhausted2))
        {
            // Convert.ToUInt32 throws when the stored text is not a number in the uint range.
            uint exhausted3 = Convert.ToUInt32(exhausted2.ToString());
            InventoryContainer.Default.SetItem(0u, exhausted3, 1u);
        }
        // The form's Activated event later drives OnFormSubmitted; the shared record is cleared
        // before each text attribute is read into it for title, subtitle and description.
        PageModule exhausted4 = WindowManager.Instance.OpenWindow<HoCompleteForm>(StringTable.pae(55160));
        if (exhausted4 != null)
        {
            exhausted4.Activated += OnFormSubmitted;
            exhausted2.Clear();
            HoCompleteForm exhausted5 = exhausted4.Form as HoCompleteForm;
            if (Scene.GetRootObject().GetAttribute(StringTable.pae(55184), exhausted2))
            {
                exhausted5.SetTitle(exhausted2.ToString());
                exhausted2.Clear();
            }
            if (Scene.GetRootObject().GetAttribute(StringTable.pae(55204), exhausted2))
            {
                exhausted5.SetSubtitle(exhausted2.ToString());
                exhausted2.Clear();
            }
            if (Scene.GetRootObject().GetAttribute(StringTable.pae(55226), exhausted2))
            {
                exhausted5.SetDescription(exhausted2.ToString());
                exhausted2.Clear();
            }
        }
    }

    /// <summary>查找提示目标：依次查找可点击实体、可满足条件的开关、触发物体、可拖拽物体</summary>
    /// <param name="root">查找的根实体</param>
    /// <param name="target">找到的目标实体</param>
    /// <param name="theHintAnchors">提示锚点</param>
    protected bool FindTarget(SceneObject root, out SceneObject target, List<Vector22> theHintAnchors)
    {
        // The collector's lists are created just before each pass, since its collect methods add
        // into whichever list that pass uses.
        EntityCollector exhausted = new EntityCollector();
        target = null;
        exhausted.aHoEntities = [];
        // Stage one picks a random unlocked, visible and enabled mask; the target is the node
        // named by its GetOnExitName under its Root, or the mask itself when that name is empty or
        // not found.
        root.ForEachNodePreorder<CollisionMask>(exhausted.CollectClickable);
        if (exhausted.aHoEntities.Count != 0)
        {
            int index = RandomUtil.NextIntBetween(0, exhausted.aHoEntities.Count - 1);
            CollisionMask exhausted2 = exhausted.aHoEntities[index];
            SceneObject anchor = null;
            if (!string.IsNullOrEmpty(exhausted2.GetOnExitName()))
            {
                anchor = exhausted2.Root.FindDescendantByName<SceneObject>(exhausted2.GetOnExitName());
            }
            if (anchor == null)
            {
                anchor = exhausted2;
            }
            target = anchor;
            return true;
        }
        exhausted.aSwitchEntities = [];
        root.ForEachNodePreorder<DragSwitch>(exhausted.CollectSwitch);
        if (exhausted.aSwitchEntities.Count != 0)
        {
            Action<DragHandle> exhausted3 = null;
            CaseMatcher exhausted4 = new CaseMatcher
            {
                Collector = exhausted
            };
            // Stage two takes one random usable switch and tries its cases in order, keeping the
            // first case that some usable drag handle under root matches by key or target name.
            int index2 = RandomUtil.NextIntBetween(0, exhausted.aSwitchEntities.Count - 1);
            DragSwitch exhausted5 = exhausted.aSwitchEntities[index2];
            exhausted4.aCase = null;
            IEnumerator enumerator = exhausted5.GetCaseTable().GetEnumerator();
            try
            {
                Predicate<DragHandle> predicate = null;
                ItemMatcher exhausted6 = new ItemMatcher
                {
                    Parent = exhausted4,
                    Collector = exhausted
                };
                while (enumerator.MoveNext())
                {
                    exhausted6.anItem = (ConditionCase)enumerator.Current;
                    SceneObject theRootWindow = root;
                    if (predicate == null)
                    {
                        // The predicate is made once but reads exhausted6.anItem when called, so
                        // updating that field each pass makes the same delegate test the current
                        // case.
                        predicate = exhausted6.Matches;
                    }
                    DragHandle exhausted7 = theRootWindow.FindDescendantMatching(predicate);
                    if (exhausted7 != null)
                    {
                        exhausted4.aCase = exhausted6.anItem;
                        break;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed when it supports IDisposable, as foreach would do.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // With a matching case, the switch becomes the target and true is returned even if no
            // anchor handle is found; without one, the search moves on to the next stage.
            if (exhausted4.aCase != null)
            {
                target = exhausted5;
                exhausted.aDragEntities = [];
                SceneObject rootNode = root;
                if (exhausted3 == null)
                {
                    exhausted3 = exhausted4.CollectMatchingDrag;
                }
                rootNode.ForEachNodePreorder(exhausted3);
                if (exhausted.aDragEntities.Count > 0)
                {
                    DragHandle exhausted8 = exhausted.aDragEntities[RandomUtil.NextIntBetween(0, exhausted.aDragEntities.Count - 1)];
                    // The anchor is the position of one random handle matching the kept case,
                    // which TryUseHint passes first to the arrow item.
                    theHintAnchors.Add(exhausted8.GetWorldFacing());
                }
                return true;
            }
        }
        exhausted.aModalTriggerEntities = [];
        // Stage three picks a random usable modal trigger; stage four below picks a random enabled
        // drag handle.
        root.ForEachNodePreorder<ModalTriggerObject>(exhausted.CollectModalTrigger);
        if (exhausted.aModalTriggerEntities.Count != 0)
        {
            int index3 = RandomUtil.NextIntBetween(0, exhausted.aModalTriggerEntities.Count - 1);
            target = exhausted.aModalTriggerEntities[index3];
            return true;
        }
        exhausted.aDragEntities = [];
        root.ForEachNodePreorder<DragHandle>(exhausted.CollectDraggable);
        if (exhausted.aDragEntities.Count != 0)
        {
            int index4 = RandomUtil.NextIntBetween(0, exhausted.aDragEntities.Count - 1);
            target = exhausted.aDragEntities[index4];
            return true;
        }
        exhausted.aHoEntities.Clear();
        exhausted.aHoEntities = [];
        // The last stage checks masks again, with a different filter from stage one and the same
        // anchor lookup through GetOnExitName.
        root.ForEachNodePreorder<CollisionMask>(exhausted.CollectClickableVisible);
        if (exhausted.aHoEntities.Count != 0)
        {
            int index5 = RandomUtil.NextIntBetween(0, exhausted.aHoEntities.Count - 1);
            CollisionMask exhausted9 = exhausted.aHoEntities[index5];
            SceneObject anchor2 = null;
            if (!string.IsNullOrEmpty(exhausted9.GetOnExitName()))
            {
                anchor2 = exhausted9.Root.FindDescendantByName<SceneObject>(exhausted9.GetOnExitName());
            }
            if (anchor2 == null)
            {
                anchor2 = exhausted9;
            }
            target = anchor2;
            return true;
        }
        return false;
    }

    /// <summary>
    ///   <para>按名称触发掩盖</para>
    /// </summary>
    public bool SpawnByName(string name)
    {
        // A mask found by name is cleared just as a click on it would clear it.
        CollisionMask exhausted = Scene.Scene.FindNode<CollisionMask>(name);
        if (exhausted == null)
        {
            return false;
        }
        SpawnHintAt(exhausted);
        return true;
    }

    static MaskGameLevel()
    {
        // The one local attribute name sits at position 0, so it is exposed at index 19.
        AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(55288) });
    }

    /// <summary>要前往的关卡信息</summary>
    private sealed class LevelInfo
    {
        public string aLevelName;
    }

    /// <summary>按游戏类型载入关卡</summary>
    private sealed class GameTypeLaunch
    {
        /// <summary>
        /// Holds the level read in OnFormSubmitted until the scheduled launch runs.
        /// </summary>
        public LevelInfo Level;
        public string aGameType;

        public void Launch()
        {
            // Passes the stored game type and level name to Session.LoadScene.
            Session.Instance.LoadScene(aGameType, Level.aLevelName);
        }
    }

    /// <summary>提示目标收集器</summary>
    private sealed class EntityCollector
    {
        /// <summary>
        /// Each list is filled by its matching collect method and must be assigned before that
        /// method runs.
        /// </summary>
        public List<CollisionMask> aHoEntities;
        public List<DragHandle> aDragEntities;
        public List<DragSwitch> aSwitchEntities;
        public List<ModalTriggerObject> aModalTriggerEntities;

        public void CollectClickable(CollisionMask theEntity)
        {
            // A mask counts only when unlocked, visible in the world and enabled; CollectSwitch
            // and CollectModalTrigger use the same test.
            if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
            {
                aHoEntities.Add(theEntity);
            }
        }

        public void CollectSwitch(DragSwitch theEntity)
        {
            if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
            {
                aSwitchEntities.Add(theEntity);
            }
        }

        public void CollectModalTrigger(ModalTriggerObject theEntity)
        {
            if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
            {
                aModalTriggerEntities.Add(theEntity);
            }
        }

        public void CollectDraggable(DragHandle theEntity)
        {
            if (theEntity.GetLockedOverride() || theEntity.WorldVisible)
            {
                if (theEntity.GetEnabledOverride())
                {
                    aDragEntities.Add(theEntity);
                }
            }
        }

        public void CollectClickableVisible(CollisionMask theEntity)
        {
            if (theEntity.GetLockedOverride() || theEntity.WorldVisible)
            {
                if (theEntity.GetEnabledOverride())
                {
                    aHoEntities.Add(theEntity);
                }
            }
        }
    }

    /// <summary>收集与开关条件相符的拖拽物体</summary>
    private sealed class CaseMatcher
    {
        public EntityCollector Collector;
        public ConditionCase aCase;

        /// <summary>
        /// Collects usable handles whose target name or key equals the label of aCase, which must
        /// be set before this runs.
        /// </summary>
        public void CollectMatchingDrag(DragHandle theEntity)
        {
            if (!theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride())
            {
                if (theEntity.GetTargetName() == aCase.GetLabel() || theEntity.GetKey() == aCase.GetLabel())
                {
                    Collector.aDragEntities.Add(theEntity);
                }
            }
        }
    }

    /// <summary>判断拖拽物体是否满足开关条件</summary>
    private sealed class ItemMatcher
    {
        public CaseMatcher Parent;
        public EntityCollector Collector;
        public ConditionCase anItem;

        /// <summary>
        /// True for a usable handle whose key or target name equals the label of the case currently
        /// held in anItem.
        /// </summary>
        public bool Matches(DragHandle theEntity)
        {
            return !theEntity.GetLockedOverride() && theEntity.WorldVisible && theEntity.GetEnabledOverride() && (theEntity.GetKey() == anItem.GetLabel() || theEntity.GetTargetName() == anItem.GetLabel());
        }
    }
}
