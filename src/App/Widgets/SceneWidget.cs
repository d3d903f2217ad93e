/*
 * A widget that hosts a Sequence-driven scene. It loads the scene at ScenePath, draws and ticks it
 * along with the widget, passes drags, edits and geometry changes to it, and re-raises its
 * notifications as widget events. Changing the path marks dirty flag 16384, so the next state
 * update runs ApplyPendingChanges, which reloads. The load callback then clears the flag, stores
 * the path and, when PlayOnLoad is set, schedules PlayForward. Each object the scene attaches gets
 * enter and exit handlers that push and pop animation names and start music tooltips, as
 * ApplySound and ApplyMusic allow.
 */
using Elements;
using ResourceManager = Resources.ResourceManager;
using App.Drawing;
using App.Animation;
using Input;
using Core2;
using Components;
using Presentation;
using Geometry;
using Serialization;
using Data2;
using Catalogs;
using Resources;
using System;
using System.Collections.Generic;

namespace App.Widgets
{
public class SceneWidget : AnchoredWidget
{
    public        const    string                                               SceneKey        ="scene";
    
    /// <summary>
    /// Set through SetScenePath whenever a change should reload. HandleSceneLoaded writes the field
    /// directly, so recording the loaded path does not queue another load.
    /// </summary>
    protected             string                                               ScenePath;
    protected             bool                                                 PlayOnLoad;
    /// <summary>
    /// Created once with the widget and never replaced in this class, so handlers attached to it
    /// stay on the same instance. Dispose disposes it without clearing the field.
    /// </summary>
    protected             Sequence                                             SceneRuntime = new Sequence();
    protected             string                                               MusicName;
    /// <summary>
    /// Defaults to 0.5, and IsDefaultAttribute tests that value with exact equality. It is passed
    /// with MusicName to the tooltip refresh when an object is entered.
    /// </summary>
    protected             float                                                MusicVolume;
    protected             bool                                                 ApplyMusic;
    protected             bool                                                 ApplySound;
    
    protected             SceneWidgetEventHandler                              StartedDelegate;
    protected             SceneWidgetEventHandler                              LoadedDelegate;
    protected             SceneWidgetEventHandler                              StoppedDelegate;
    protected             SceneWidgetEventHandler                              FinishedDelegate;
    
    protected             SceneElementEventHandler                             ElementAddedDelegate;
    
    private   static      AttributeNameTable                                   attributeNames;
    
    public SceneWidget()
    {
        // These defaults match Expose and the values IsDefaultAttribute treats as default.
        // PlayOnLoad stays false as the bool default.
        ScenePath = string.Empty;
        MusicName = string.Empty;
        MusicVolume = 0.5f;
        ApplyMusic = true;
        ApplySound = true;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public bool GetPlayOnLoad()
    {
        return (PlayOnLoad);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetPlayOnLoad(bool a)
    {
        PlayOnLoad = (a);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public string GetScenePath()
    {
        return (ScenePath);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetScenePath(string a)
    {
        if(ScenePath != a)
        {
            ScenePath = (a);
            // ApplyPendingChanges checks flag 16384 to decide on a reload, so assigning the same
            // path again neither marks the flag nor reloads.
            MarkDirty(16384u);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetMusicName()
    {
        return (MusicName);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetMusicName(string a)
    {
        MusicName = (a);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public float GetMusicVolume()
    {
        return (MusicVolume);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetMusicVolume(float a)
    {
        MusicVolume = (a);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public bool GetApplyMusic()
    {
        return (ApplyMusic);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetApplyMusic(bool a)
    {
        ApplyMusic = (a);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public bool GetApplySound()
    {
        return (ApplySound);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void SetApplySound(bool a)
    {
        ApplySound = (a);
    }
    
    public   event                            SceneWidgetEventHandler            Started
    {
        add
        {
            // Remove followed by Combine keeps each handler at most once. The same pattern repeats
            // for all five events.
            StartedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(StartedDelegate, value);
            StartedDelegate = (SceneWidgetEventHandler)System.Delegate.Combine(StartedDelegate, value);
        }
        remove
        {
            StartedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(StartedDelegate, value);
        }
    }
    public   event                            SceneWidgetEventHandler            Loaded
    {
        add
        {
            LoadedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(LoadedDelegate, value);
            LoadedDelegate = (SceneWidgetEventHandler)System.Delegate.Combine(LoadedDelegate, value);
        }
        remove
        {
            LoadedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(LoadedDelegate, value);
        }
    }
    public   event                            SceneWidgetEventHandler            Stopped
    {
        add
        {
            StoppedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(StoppedDelegate, value);
            StoppedDelegate = (SceneWidgetEventHandler)System.Delegate.Combine(StoppedDelegate, value);
        }
        remove
        {
            StoppedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(StoppedDelegate, value);
        }
    }
    public   event                            SceneWidgetEventHandler            Finished
    {
        add
        {
            FinishedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(FinishedDelegate, value);
            FinishedDelegate = (SceneWidgetEventHandler)System.Delegate.Combine(FinishedDelegate, value);
        }
        remove
        {
            FinishedDelegate = (SceneWidgetEventHandler)System.Delegate.Remove(FinishedDelegate, value);
        }
    }
    public   event                            SceneElementEventHandler           ElementAdded
    {
        add
        {
            ElementAddedDelegate = (SceneElementEventHandler)System.Delegate.Remove(ElementAddedDelegate, value);
            ElementAddedDelegate = (SceneElementEventHandler)System.Delegate.Combine(ElementAddedDelegate, value);
        }
        remove
        {
            ElementAddedDelegate = (SceneElementEventHandler)System.Delegate.Remove(ElementAddedDelegate, value);
        }
    }
    
    public                    bool                                             IsPlay
    {
        get
        {
            return (SceneRuntime.IsPlay);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsRunning()
    {
        return (SceneRuntime.IsSuspended());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public App.Drawing.SceneObject GetRootObject()
    {
        return (SceneRuntime.GetRoot());
    }
    
    public                    Sequence                                         Scene
    {
        get
        {
            // Returns the live Sequence itself, so callers can drive or query it directly without
            // going through this widget's wrappers.
            return (SceneRuntime);
        }
    }

    public    override     string                                               GetTypeName()
    {
        return (db.StringTable.Get(40322));
    }
    
    public    override     void                                                 Dispose()
    {
        base.Dispose();
        // The sequence is disposed after the base, and every event handler list is dropped so
        // listeners are no longer referenced.
        SceneRuntime.Dispose();
        StartedDelegate = null;
        LoadedDelegate = null;
        StoppedDelegate = null;
        FinishedDelegate = null;
        ElementAddedDelegate = null;
    }
    
    public    override     void                                                 Expose()
    {
        base.Expose();
        // This goes through the setter, so a non-empty path is marked for reload.
        // ApplyPendingChanges then finds the empty path, and LoadScene returns false without
        // touching the sequence.
        SetScenePath(string.Empty);
        PlayOnLoad = false;
        MusicName = string.Empty;
        MusicVolume = 0.5f;
        ApplyMusic = true;
        ApplySound = true;
        // The sequence is exposed before handlers are attached. This list must match the one in
        // LoadScene, which attaches the same seven handlers again after Reset.
        SceneRuntime.Expose();
        // Note the pairings: Cleared2 raises Started, Changed2 raises Stopped, Removed2 raises
        // Finished, and Paused2 passes the sequence to ShowSceneMessage.
        SceneRuntime.Cleared2+=new ChangedHandler(RaiseStarted);
        SceneRuntime.Loaded2+=new ChangedHandler(HandleSceneLoaded);
        SceneRuntime.Changed2+=new ChangedHandler(RaiseStopped);
        SceneRuntime.Removed2+=new ChangedHandler(RaiseFinished);
        SceneRuntime.Paused2+=new StartedHandler(ShowSceneMessage);
        SceneRuntime.ItemReplaced2+=new ItemReplacedHandler(HandleElementSwitched);
        SceneRuntime.ItemAttached2+=new ItemAttachedHandler(HandleElementAdded);
    }
    
    public    override     ICopyable                                            Copy(ICopyable a)
    {
        // This class's fields are copied before base.Copy, the reverse of the order in ListView.
        // Going through SetScenePath marks a reload when the source path differs; the running
        // scene itself is not copied.
        SceneWidget b=a as SceneWidget;
        if(b != null)
        {
            SetScenePath(b.ScenePath);
            PlayOnLoad = (b.PlayOnLoad);
            MusicName = (b.MusicName);
            MusicVolume = (b.MusicVolume);
            ApplyMusic = (b.ApplyMusic);
            ApplySound = (b.ApplySound);
        }
        return base.Copy(a);
    }
    
    public    override     ICopyable                                            Clone()
    {
        return (new SceneWidget().Copy(this));
    }

    protected override     void                                                 OnDraw(ShapeRenderer a)
    {
        base.OnDraw(a);
        // The scene is drawn after the base content, so it appears on top of it.
        SceneRuntime.Draw(a);
    }
    
    protected override     void                                                 OnFixedUpdate(float a)
    {
        base.OnFixedUpdate(a);
        // Both tick paths pass the frame delta straight to the sequence after the base has run.
        SceneRuntime.TickFixedUpdate(a);
    }
    
    protected override     void                                                 OnUpdate(float a)
    {
        base.OnUpdate(a);
        SceneRuntime.TickUpdate(a);
    }
    
    protected override     void                                                 OnUpdateState(uint a)
    {
        base.OnUpdateState(a);
        // OnUpdateState flushes the sequence, while OnStateUpdate applies the dirty flags. The
        // reload caused by a path change happens in OnStateUpdate.
        SceneRuntime.Flush();
    }

    protected override     void                                                 OnStateUpdate()
    {
        base.OnStateUpdate();
        ApplyPendingChanges();
    }

    /// <summary>
    /// Starting an edit picks the scene object at the page module's position, and ending an edit
    /// moves there without picking, which clears the current object; nothing happens when the
    /// module is not a PageModule.
    /// </summary>
    public    override     void                                                 OnEditStarted(Widget a)
    {
        base.OnEditStarted(a);
        PageModule b=Module as PageModule;
        if(b != null)
        {
            SceneRuntime.PickAt((Vector22)b.GetPosition());
        }
    }
    
    public    override     void                                                 OnEditEnded(Widget a)
    {
        base.OnEditEnded(a);
        PageModule b=Module as PageModule;
        if(b != null)
        {
            SceneRuntime.MoveWithoutPick((Vector22)b.GetPosition());
        }
    }

    public    override     void                                                 OnDragStarted(PointerEvent a, Point b)
    {
        base.OnDragStarted(a, b);
        // Drag start, move and end map to BeginAt, EndAt and Detach on the sequence. Each one runs
        // after the base handler, with the same arguments.
        SceneRuntime.BeginAt(a, b);
    }
    
    public    override     void                                                 OnDragged(PointerEvent a, Point b, int g)
    {
        base.OnDragged(a, b, g);
        SceneRuntime.EndAt(a, b, g);
    }
    
    public    override     void                                                 OnPositionChanged(Point a)
    {
        base.OnPositionChanged(a);
        SceneRuntime.UpdatePosition(a);
    }
    
    public    override     void                                                 OnSizeChanged(Point a)
    {
        base.OnSizeChanged(a);
        // Size changes are passed to UpdatePosition, just as position changes are.
        SceneRuntime.UpdatePosition(a);
    }
    
    public    override     void                                                 OnDragEnded(PointerEvent a, Point b)
    {
        base.OnDragEnded(a, b);
        SceneRuntime.Detach(a, b);
    }

    public    override     int                                                  GetAttributeIndex(string a)
    {
        // Table index 0 maps to attribute 14, so the six names cover 14 to 19 and
        // GetAttributeCount reports 20. Names not in the table fall through to the base.
        int b=attributeNames.IndexOf(a);
        if(b >= 0)
        {
            return (b + 14);
        }
        return (base.GetAttributeIndex(a));
    }

    public    override     string                                               GetAttributeName(int a)
    {
        if(a >= 14 && a < 20)
        {
            return (attributeNames.GetName(a - 14));
        }
        return (base.GetAttributeName(a));
    }
    
    public    override     int                                                  GetAttributeCount()
    {
        return (20);
    }
    
    public    override     bool                                                 SetAttribute(int a, AttributeReader b)
    {
        switch((SceneWidgetAttribute)a)
        {
        case SceneWidgetAttribute.ScenePath:
            // Reading the path through the setter means that loading saved attributes queues a
            // reload for the next state update.
            SetScenePath(b.ReadString());
            return (true);
        case SceneWidgetAttribute.PlayOnLoad:
            PlayOnLoad = b.ReadBool();
            return (true);
        case SceneWidgetAttribute.MusicName:
            MusicName = b.ReadString();
            return (true);
        case SceneWidgetAttribute.MusicVolume:
            MusicVolume = b.ReadSingle();
            return (true);
        case SceneWidgetAttribute.ApplyMusic:
            ApplyMusic = b.ReadBool();
            return (true);
        case SceneWidgetAttribute.ApplySound:
            ApplySound = b.ReadBool();
            return (true);
        default:
            return (base.SetAttribute(a, b));
        }
    }
    
    public    override     bool                                                 GetAttribute(int a, AttributeWriter b)
    {
        switch((SceneWidgetAttribute)a)
        {
        case SceneWidgetAttribute.ScenePath:
            b.Write(ScenePath);
            return (true);
        case SceneWidgetAttribute.PlayOnLoad:
        {
            b.Write((bool)(PlayOnLoad));
            return (true);
        }
        case SceneWidgetAttribute.MusicName:
            b.Write(MusicName);
            return (true);
        case SceneWidgetAttribute.MusicVolume:
            b.Write(MusicVolume);
            return (true);
        case SceneWidgetAttribute.ApplyMusic:
        {
            b.Write((bool)(ApplyMusic));
            return (true);
        }
        case SceneWidgetAttribute.ApplySound:
        {
            b.Write((bool)(ApplySound));
            return (true);
        }
        default:
            return (base.GetAttribute(a, b));
        }
    }
    
    public    override     bool                                                 IsDefaultAttribute(int a)
    {
        switch((SceneWidgetAttribute)a)
        {
        case SceneWidgetAttribute.ScenePath:
            // The path counts as default only when it is exactly empty, while MusicName also
            // accepts null. The volume must equal 0.5 exactly.
            return (ScenePath == string.Empty);
        case SceneWidgetAttribute.PlayOnLoad:
            return ((bool)(!PlayOnLoad));
        case SceneWidgetAttribute.MusicName:
            return (string.IsNullOrEmpty(MusicName));
        case SceneWidgetAttribute.MusicVolume:
            return (MusicVolume.Equals(0.5f));
        case SceneWidgetAttribute.ApplyMusic:
        {
            return ((bool)(ApplyMusic));
        }
        case SceneWidgetAttribute.ApplySound:
        {
            return ((bool)(ApplySound));
        }
        default:
            return (base.IsDefaultAttribute(a));
        }
    }

    public    virtual      void                                                 RaiseStarted(Sequence a, string b)
    {
        if(StartedDelegate != null)
        {
            StartedDelegate(this, b);
        }
    }
    
    public    virtual      void                                                 HandleSceneLoaded(Sequence a, string b)
    {
        // 4294950911 has every bit set except 16384, so this clears the reload flag that
        // SetScenePath raised. For the same reason the path is stored directly, not through the
        // setter.
        dirtyFlags = dirtyFlags & 4294950911u;
        ScenePath = (b);
        // Position and size are pushed to the newly loaded scene before Loaded handlers run.
        SceneRuntime.SetInterpolation((Vector22)AbsolutePosition());
        SceneRuntime.SetDisplayMode(AbsoluteBounds().GetSize());
        if(LoadedDelegate != null)
        {
            LoadedDelegate(this, b);
        }
        // Playing forward is scheduled rather than called here, so it runs after this load
        // notification has finished.
        if(PlayOnLoad)
        {
            // UpdateState runs before scheduling, and ActionScheduler hands this widget back as
            // theTarget.
            UpdateState();
            ActionScheduler.Instance.Schedule(this, (object theTarget)=>
            {
                (theTarget as SceneWidget).PlayForward();
            }
            );
        }
    }

    public    virtual      void                                                 RaiseStopped(Sequence a, string b)
    {
        if(StoppedDelegate != null)
        {
            StoppedDelegate(this, b);
        }
    }
    
    public    virtual      void                                                 RaiseFinished(Sequence a, string b)
    {
        if(FinishedDelegate != null)
        {
            FinishedDelegate(this, b);
        }
    }
    
    public    virtual      void                                                 ShowSceneMessage(Sequence a)
    {
        // The sequence's text is used as the tag list for ResourceManager.LoadByTags.
        ResourceManager.Instance.LoadByTags(a.GetText());
    }
    
    protected virtual      void                                                 HandleElementAdded(Sequence a, SceneObject b)
    {
        // Each object the sequence attaches gets enter and exit handlers before ElementAdded is
        // raised, so listeners see an object that is already wired.
        b.Attached+=new ObjectChangeHandler(HandleElementEnter);
        b.Detached+=new ObjectChangeHandler(HandleElementExit);
        if(ElementAddedDelegate != null)
        {
            ElementAddedDelegate(this, b);
        }
    }
    
    protected virtual      void                                                 HandleElementEnter(App.Drawing.SceneObject a, App.Drawing.SceneObject b)
    {
        if(ApplySound)
        {
            // Each enter pushes exactly one name, either the object's label or a repeat of the
            // current top name. That keeps the single PopName on exit balanced, as long as
            // ApplySound keeps the same value between the two.
            if(!string.IsNullOrEmpty(a.GetLabel()))
            {
                AnimationPlayer.Instance.PushName(a.GetLabel());
            }
            else
            {
                AnimationPlayer.Instance.PushName(AnimationPlayer.Instance.PeekName());
            }
        }
        if(ApplyMusic)
        {
            // Music uses the entering object as an ITextOwner; an object that does not implement
            // it is passed as null.
            PlayEnterMusic(a);
        }
    }
    
    protected virtual      void                                                 HandleElementExit(App.Drawing.SceneObject a, App.Drawing.SceneObject b)
    {
        if(ApplySound)
        {
            AnimationPlayer.Instance.PopName();
        }
        if(ApplyMusic)
        {
            PlayExitMusic(a);
        }
    }
    
    public    virtual      void                                                 HandleElementSwitched(Sequence a, SceneObject b, SceneObject g)
    {
        // Only the newly current object is used. If it is not a DropTarget, the tooltip target is
        // set to null.
        TooltipController.Instance.SetTarget(b as DropTarget);
    }
    
    protected              void                                                 ApplyPendingChanges()
    {
        // Each flag group is checked separately, so one pass can invalidate, reposition, resize
        // and reload. The reload runs last, after the geometry has been refreshed.
        if(IsDirty(2u))
        {
            SceneRuntime.InvalidateDescendants(2u);
        }
        if(IsDirty(129u))
        {
            SceneRuntime.SetInterpolation((Vector22)AbsolutePosition());
        }
        if(IsDirty(257u))
        {
            SceneRuntime.SetDisplayMode(AbsoluteBounds().GetSize());
        }
        if(IsDirty(16384u))
        {
            ReloadScene();
        }
    }
    
    public                 bool                                                 ReloadScene()
    {
        return (LoadScene(ScenePath));
    }
    
    public                 bool                                                 LoadScene(string a)
    {
        // A null or empty path returns false before Reset, which leaves any current scene loaded.
        if(string.IsNullOrEmpty(a))
        {
            return (false);
        }
        // After Reset, the seven handlers are attached again exactly as in Expose. The result is
        // whatever Load reports.
        SceneRuntime.Reset();
        SceneRuntime.Cleared2+=new ChangedHandler(RaiseStarted);
        SceneRuntime.Loaded2+=new ChangedHandler(HandleSceneLoaded);
        SceneRuntime.Changed2+=new ChangedHandler(RaiseStopped);
        SceneRuntime.Removed2+=new ChangedHandler(RaiseFinished);
        SceneRuntime.Paused2+=new StartedHandler(ShowSceneMessage);
        SceneRuntime.ItemReplaced2+=new ItemReplacedHandler(HandleElementSwitched);
        SceneRuntime.ItemAttached2+=new ItemAttachedHandler(HandleElementAdded);
        if(!SceneRuntime.Load(a))
        {
            return (false);
        }
        return (true);
    }
    
    public                 bool                                                 HasElement(string a)
    {
        bool b=SceneRuntime.Save(a);
        return (b);
    }
    
    public                 SceneObject                                          FindElement(string a)
    {
        // Both lookups hand typed node searches to the sequence, with SceneObject as the type.
        return (SceneRuntime.FindNode<SceneObject>(a));
    }
    
    public                 void                                                 ForEachElement(System.Action<SceneObject> theAction)
    {
        SceneRuntime.ForEachNode<SceneObject>(theAction);
    }

    protected              void                                                 PlayEnterMusic(App.Drawing.SceneObject a)
    {
        // The current MusicName and MusicVolume are read at the moment of entry, so changes to
        // them apply to later entries.
        Tooltips.ScheduleRefresh(a as ITextOwner, MusicName, MusicVolume);
    }
    
    protected              void                                                 PlayExitMusic(App.Drawing.SceneObject a)
    {
        Tooltips.ShowHint(a as ITextOwner);
    }
    
    /// <summary>
    /// The playback controls forward straight to the sequence. The parameterless PlayForward is the
    /// one HandleSceneLoaded schedules when PlayOnLoad is set.
    /// </summary>
    public                 void                                                 PlayForward()
    {
        SceneRuntime.PlayForward();
    }
    
    public                 void                                                 PlayForward(Components.Distance a)
    {
        SceneRuntime.PlayForward(a);
    }
    
    public                 void                                                 PlayForward(uint a)
    {
        SceneRuntime.PlayForward(a);
    }
    
    public                 void                                                 Pause()
    {
        SceneRuntime.Pause();
    }
    
    public                 void                                                 Resume()
    {
        SceneRuntime.Resume();
    }
    
    public                 void                                                 Halt()
    {
        SceneRuntime.Halt();
    }
    
    public                 void                                                 GoToStart()
    {
        SceneRuntime.GoToStart();
    }
    
    public                 void                                                 GoToEnd()
    {
        SceneRuntime.GoToEnd();
    }
    
    public                 void                                                 GoToFrame(uint a)
    {
        SceneRuntime.GoToFrame(a);
    }

    static SceneWidget()
    {
        // The order of these six entries decides which index each name maps to, counting up from
        // 14.
        attributeNames = new AttributeNameTable(db.StringTable.Get(40336), db.StringTable.Get(40348), db.StringTable.Get(40366), db.StringTable.Get(40394), db.StringTable.Get(40424), db.StringTable.Get(40458));
    }
}
}
