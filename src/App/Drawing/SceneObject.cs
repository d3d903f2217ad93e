/*
 * Each SceneObject is a scene-graph node with its own keyframe track and sequence player. It
 * caches world tint, enabled and visibility state derived from its parent, and relays player and
 * pointer callbacks as its own events. Setters mark dirty bits, UpdateWorldState combines the
 * node's values with the parent's cached ones, and children are re-marked only when a cached value
 * changes. Playback commands recurse over selectable children from last to first before acting on
 * this node's player, whose Changed callback feeds the current keyframe back through ApplyState.
 * The constructor creates the track with CreateState before Expose subscribes to the player, sets
 * defaults and rewinds; Dispose raises Disposing, drops all handlers and clears the player.
 */
namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    using Input = global::Input;
    using System;
    using System.Collections.Generic;
    using Components;
    using global::Geometry;

    /// <summary>
    /// Derived classes extend it through the virtual hooks CreateState, ApplyState, WriteState,
    /// AcceptsPoint and the position and facing getters. The base versions give a node with no
    /// transform of its own that never accepts a hit point itself.
    /// </summary>
    public class SceneObject : Elements.SceneNode
    {
        public const string EntityKind = "entity";
        /// <summary>
        /// The node's own player. Every playback method points it at ChildSet with Track before
        /// issuing a command, and Expose subscribes this node's On* methods to its events.
        /// </summary>
        protected Animation.SequencePlayer player;
        /// <summary>
        /// The keyframe track built by CreateState in the constructor. ApplyState and WriteState
        /// move Tint and LocalEnabled between it and the node, and its frame duration turns frame
        /// numbers into time.
        /// </summary>
        protected Animation.AnimationTrack ChildSet;
        protected Core2.Color2 Tint;
        /// <summary>
        /// Each ToggleFlag has a Base value, which the plain getters, Copy and attribute
        /// serialization use, and an effective value, which the Override methods read and write.
        /// UpdateWorldState and FindHitObject convert some flags to bool directly.
        /// </summary>
        protected Bits.ToggleFlag SelfVisibleFlag;
        protected Bits.ToggleFlag EnabledFlag;
        protected Bits.ToggleFlag LockedFlag;
        protected Bits.ToggleFlag SelectableFlag;
        protected Bits.ToggleFlag InheritStateFlag;
        protected Core2.BlendState Layer;
        protected string Label;
        protected bool IsEngaged;
        protected bool IsAttached;
        /// <summary>
        /// Cached results of UpdateWorldState. When inheritance is on they combine this node's
        /// values with the parent's; Expose resets them directly to white, true and true.
        /// </summary>
        protected Core2.Color2 WorldTint;
        /// <summary>
        /// Set from keyframes through ApplyState and kept apart from EnabledFlag. It gates
        /// WorldVisibility, not WorldEnabled.
        /// </summary>
        protected bool LocalEnabled;
        protected bool WorldVisibility;
        protected bool WorldEnabled;
        /// <summary>
        /// Region tested by FindHitObject before AcceptsPoint. Within this class it is only read,
        /// there and in GetBounds.
        /// </summary>
        protected Geometry.Bounds Bounds;
        /// <summary>
        /// Backing delegates for the events below. Each stays null while it has no subscribers,
        /// which is why every raise site tests it first.
        /// </summary>
        protected ChangeHandler stateUpdated;
        protected ChangeHandler hostStarted;
        protected ChangeHandler hostStopped;
        protected ChangeHandler hostBegan;
        protected ChangeHandler hostEnded;
        protected ChangeHandler hostLooped;
        protected ChangeHandler hostFinished;
        protected ChangeHandler hostSynced;
        protected ChangeHandler hostPaused;
        protected ChangeHandler hostResumed;
        protected ChangeHandler rewound;
        protected ChangeHandler jumpedToEnd;
        protected ObjectChangeHandler attachedHandler;
        protected ObjectChangeHandler detachedHandler;
        protected ObjectPointHandler directedHandler;
        protected ObjectPointHandler redirectedHandler;
        protected HitHandler engagedHandler;
        protected HitHandler disengagedHandler;
        protected SteppedHandler steppedHandler;
        protected ChangeHandler disposing;
        /// <summary>
        /// Six attribute names, stored so that table position p is attribute index p + 3.
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames;

        static SceneObject()
        {
            bq.Bootstrap.pbr();
            // The six names fill attribute indices 3 to 8 in this order, matching the cases of
            // GetAttribute, SetAttribute and IsDefaultAttribute: the first maps to the enabled
            // flag and the last to the label.
            attributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(7898), db.StringTable.pae(7916), db.StringTable.pae(7932), db.StringTable.pae(7946), db.StringTable.pae(7964), db.StringTable.pae(7986) });
        }

        public SceneObject()
        {
            // The player has to exist before Expose runs, because Expose initializes it and
            // subscribes to its events.
            this.player = new Animation.SequencePlayer();
            // CreateState is virtual and called from this constructor. An override therefore runs
            // before the derived constructor's body and cannot rely on fields that body sets.
            this.ChildSet = this.CreateState();
            // Expose initializes the player again, as after Reset's Dispose; clearing it first
            // keeps its clock callbacks subscribed once.
            this.player.ClearState();
            this.Expose();
        }

        /// <summary>
        /// Child allocation and the check below both defer to the shared NodeFactory, so any type
        /// name it knows can become a child.
        /// </summary>
        public override Data2.ICopyable AllocateChild(string typeName)
        {
            return Registry.NodeFactory.Instance.Allocate(typeName);
        }

        public override bool CanContainChildren(string typeName)
        {
            return Registry.NodeFactory.Instance.Contains(typeName);
        }

        public override Data2.ICopyable Clone()
        {
            // The fresh SceneObject has already received Expose defaults in its constructor. Copy
            // then overwrites them from this node and rewinds the copy.
            return new SceneObject().Copy(this);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // If source is not a SceneObject, only base.Copy runs, and GoToStart still rewinds
            // this node.
            SceneObject other = source as SceneObject;
            if(other != null)
            {
                // Base values are copied through the setters, so dirty bits and Sequence
                // notifications fire only where they apply. Values set only through the Override
                // methods are not copied.
                this.SetTint(other.Tint);
                this.SetEnabled(other.GetEnabled());
                this.SetLocked2(other.GetLocked());
                this.SetSelectable(other.GetSelectable());
                this.SetInheritState(other.GetInheritState());
                this.SetLayer(other.Layer);
                this.SetLabel(other.GetLabel());
            }
            base.Copy(source);
            // Rewinding comes last, after every value is copied. It raises Rewound on each
            // selectable node of the subtree, children first.
            this.GoToStart();
            return this;
        }

        public void ForEachChild()
        {
            // Writes this node's current Tint and LocalEnabled into every keyframe of ChildSet
            // through WriteState. The base WriteState leaves keys that are not EasedKeyframe
            // unchanged.
            this.ChildSet.ForEachItem(new Action<Animation.Keyframe>(this.WriteState));
        }

        public void UpdateWorldState()
        {
            // 0x1d is 0x10|8|4|1, the union of the masks 0x11, 9 and 5 tested inside, and bit 1
            // appears in each of those masks.
            if(this.IsDirty(0x1d))
            {
                SceneObject parent = this.GetParent() as SceneObject;
                if(this.IsDirty(0x11))
                {
                    // Example: EnabledFlag true, inheritance on and the parent's WorldEnabled
                    // false gives WorldEnabled false. If it was true before, the children get bit
                    // 0x10 and recompute their own value on their next update.
                    bool previous = this.WorldEnabled;
                    this.WorldEnabled = (bool) this.EnabledFlag;
                    if((parent != null) && (bool) this.InheritStateFlag)
                    {
                        this.WorldEnabled &= parent.IsWorldEnabled();
                    }
                    if(this.WorldEnabled != previous)
                    {
                        // Children are marked only when the cached value actually changes, so a
                        // recompute that ends with the same result does not re-dirty the subtree.
                        this.MarkChildrenDirty(0x10);
                    }
                }
                if(this.IsDirty(9))
                {
                    bool previous = this.WorldVisibility;
                    // Visibility needs both the effective self-visible flag and LocalEnabled from
                    // the current keyframe. A key with enabled false hides the node even while
                    // Visible is true.
                    this.WorldVisibility = this.SelfVisibleFlag.GetEffective() && this.LocalEnabled;
                    if((parent != null) && (bool) this.InheritStateFlag)
                    {
                        this.WorldVisibility &= parent.WorldVisible;
                    }
                    if(this.WorldVisibility != previous)
                    {
                        this.MarkChildrenDirty(8);
                    }
                }
                if(this.IsDirty(5))
                {
                    Core2.Color2 previous = this.WorldTint;
                    this.WorldTint = this.Tint;
                    if((parent != null) && (bool) this.InheritStateFlag)
                    {
                        // The parent's cached WorldTint is read as it stands. The product is
                        // current only if the parent's own update has already run.
                        this.WorldTint = (Core2.Color2) (this.WorldTint * parent.GetWorldTint());
                    }
                    if(this.WorldTint != previous)
                    {
                        this.MarkChildrenDirty(4);
                    }
                }
            }
            // Mask 0x41 passes bit 0x40 on to the children with no cached value to compare, so it
            // propagates whenever it is dirty here.
            if(this.IsDirty(0x41))
            {
                this.MarkChildrenDirty(0x40);
            }
        }

        public SceneObject FindHitObject(Vector22 point)
        {
            // Walks from GetLastNode() back through Previous. Children later in the list are therefore
            // tested first, matching the topmost-drawn order.
            for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
            {
                SceneObject child = node.Value as SceneObject;
                if(child != null)
                {
                    // The recursion makes this a depth-first search. A hit anywhere in a later
                    // child's subtree wins over earlier children and over this node.
                    child = child.FindHitObject(point);
                    if(child != null)
                    {
                        return child;
                    }
                }
            }
            // This node is tested only after every child misses. The base AcceptsPoint returns
            // false, so a plain SceneObject returns only a descendant or null.
            if((!(bool) this.LockedFlag && this.WorldVisibility) && (this.Bounds.ContainsHalfOpen(point) && this.AcceptsPoint(point)))
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// Each PlayForward, PlayBackward, Pause, Resume, GoToTime, Halt, GoToStart, GoToEnd and
        /// GoToFrame method below follows the same order: first the children whose effective
        /// selectable flag is set, then this node. A non-selectable child, and its whole subtree,
        /// is skipped by the recursive pass.
        /// </summary>
        public void PlayForward(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.PlayForward(recursive);
                    }
                }
            }
            // Track is called before each command so the player acts on ChildSet; every playback
            // method below repeats this pair.
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().PlayForward();
        }

        public void PlayForward(uint frame, bool recursive)
        {
            // Frames become time through this node's frame duration; frame 12, for example,
            // becomes 12 times GetFrameDuration(). The uint is cast to int first, so in an
            // unchecked context a frame above int.MaxValue turns negative.
            this.PlayForward(this.GetChildSet().GetFrameDuration() * (int) frame, recursive);
        }

        public void PlayForward()
        {
            // The overloads without a recursive flag always recurse.
            this.PlayForward(true);
        }

        public void PlayForward(Distance time, bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.PlayForward(time, recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            // The time overloads call SeekTo on the player rather than its PlayForward, and
            // children receive the same Distance.
            this.GetPlayback().SeekTo(time);
        }

        public void PlayForward(uint frame)
        {
            this.PlayForward(this.GetChildSet().GetFrameDuration() * (int) frame, true);
        }

        public void PlayForward(Distance time)
        {
            this.PlayForward(time, true);
        }

        public void Halt(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.Halt(recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().Halt();
        }

        public void Halt()
        {
            this.Halt(true);
        }

        public void PlayBackward(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.PlayBackward(recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().PlayBackward();
        }

        public void PlayBackward(uint frame, bool recursive)
        {
            // Converted with this node's frame duration, just as in PlayForward, so children are
            // positioned by time and not by their own frame counts.
            this.PlayBackward(this.GetChildSet().GetFrameDuration() * (int) frame, recursive);
        }

        public void PlayBackward()
        {
            this.PlayBackward(true);
        }

        public void PlayBackward(Distance time, bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.PlayBackward(time, recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            // The backward time overloads call SeekBackTo on the player.
            this.GetPlayback().SeekBackTo(time);
        }

        public void PlayBackward(uint frame)
        {
            this.PlayBackward(this.GetChildSet().GetFrameDuration() * (int) frame, true);
        }

        public void PlayBackward(Distance time)
        {
            this.PlayBackward(time, true);
        }

        public void Pause(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.Pause(recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            // Pause and Resume only forward the command. HostPaused and HostResumed fire when the
            // player raises Paused and Resumed, which Expose routes to OnHostPaused and
            // OnHostResumed.
            this.GetPlayback().Pause();
        }

        public void Pause()
        {
            this.Pause(true);
        }

        public void Resume(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.Resume(recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().Resume();
        }

        public void Resume()
        {
            this.Resume(true);
        }

        public void GoToStart(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.GoToStart(recursive);
                    }
                }
            }
            // Rewinds to the start and then raises Rewound once per node. In a recursive
            // call, children raise theirs before the parent does.
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().GoToStart();
            if(this.rewound != null)
            {
                this.rewound(this);
            }
        }

        public void GoToStart()
        {
            this.GoToStart(true);
        }

        public void GoToEnd(bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.GoToEnd(recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            // Jumps to the end and then raises JumpedToEnd, again with children first.
            this.GetPlayback().GoToEnd();
            if(this.jumpedToEnd != null)
            {
                this.jumpedToEnd(this);
            }
        }

        public void GoToEnd()
        {
            this.GoToEnd(true);
        }

        /// <summary>
        /// Children receive the frame converted to time through GoToTime. This node alone
        /// seeks by frame number through SetFrame. The time is only computed when recursing.
        /// </summary>
        public void GoToFrame(uint frame, bool recursive)
        {
            if(recursive)
            {
                // Example: frame 5 with a frame duration of 0.1 gives 0.5, and every child gets
                // that same time whatever its own frame duration is.
                Distance time = (int) frame * this.ChildSet.GetFrameDuration();
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.GoToTime(time, recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().SetFrame(frame);
        }

        public void GoToFrame(uint frame)
        {
            this.GoToFrame(frame, true);
        }

        public void GoToTime(Distance time, bool recursive)
        {
            if(recursive)
            {
                for(LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); node != null; node = node.Previous)
                {
                    SceneObject child = node.Value as SceneObject;
                    if((child != null) && child.GetSelectableOverride())
                    {
                        child.GoToTime(time, recursive);
                    }
                }
            }
            this.GetPlayback().Track(this.ChildSet);
            this.GetPlayback().SetTime(time);
        }

        public void GoToTime(Distance time)
        {
            this.GoToTime(time, true);
        }

        public void GoToTime(float time, bool recursive)
        {
            // Float overloads wrap the value in a Distance and otherwise match GoToTime(Distance).
            this.GoToTime(new Distance(time), recursive);
        }

        public void GoToTime(float time)
        {
            this.GoToTime(new Distance(time), true);
        }

        public bool InvokeOnRoot(Action<Sequence> theAction)
        {
            // When module is not a Sequence, null included, the action is skipped and false is
            // returned, so change notifications from such a node reach no Sequence.
            Sequence sequence = this.module as Sequence;
            if(sequence == null)
            {
                return false;
            }
            theAction(sequence);
            return true;
        }

        public Animation.AnimationTrack GetChildSet()
        {
            return this.ChildSet;
        }

        public Animation.SequencePlayer GetPlayback()
        {
            return this.player;
        }

        /// <summary>
        /// Protected alias of the same player that GetPlayback returns.
        /// </summary>
        protected Animation.SequencePlayer Director { get { return this.player; } }

        // The controller commands of ControllerTrack: play from a frame, stop, and show a frame.
        public void GotoAndPlay(uint frame) => this.PlayForward(frame);
        public void Stop() => this.Halt();
        public void GotoAndStop(uint frame) => this.GoToFrame(frame);

        public Core2.Color2 GetTint()
        {
            return this.Tint;
        }

        public void SetTint(Core2.Color2 value)
        {
            // Marks bit 4 only when the colour really changes, so UpdateWorldState recomputes
            // WorldTint only then.
            if(this.Tint != value)
            {
                this.Tint = value;
                this.MarkDirty(4);
            }
        }

        public bool GetSelfVisible()
        {
            return this.SelfVisibleFlag.GetEffective();
        }

        private static Action<Sequence> visibleChangedAction;
        private static Action<Sequence> selfVisibleChangedAction;

        public void SetSelfVisible(bool value)
        {
            // Compares and sets the effective value, unlike the Visible setter, which works on
            // Base. Both mark bit 8 and add pending flag 2 on the Sequence.
            if(this.SelfVisibleFlag.GetEffective() != value)
            {
                this.SelfVisibleFlag.SetEffective(value);
                this.MarkDirty(8);
                // The delegate is created on first use and kept in a static field, so one instance
                // serves every SceneObject.
                if(selfVisibleChangedAction == null)
                {
                    selfVisibleChangedAction = delegate(Sequence sequence)
                    {
                        sequence.AddPendingFlags(2);
                    };
                }
                this.InvokeOnRoot(selfVisibleChangedAction);
            }
        }

        public bool GetEnabled()
        {
            return this.EnabledFlag.Base;
        }

        public void SetEnabled(bool value)
        {
            // The setter also proceeds whenever GetInverted() is true. In that state every call
            // marks bit 0x10 again, even if Base already equals value.
            if((this.EnabledFlag.Base != value) || this.EnabledFlag.GetInverted())
            {
                this.EnabledFlag.Base = value;
                this.MarkDirty(0x10);
            }
        }

        public bool GetEnabledOverride()
        {
            return this.EnabledFlag.GetEffective();
        }

        public void SetEnabledOverride(bool value)
        {
            // Override setters compare the effective value, so setting the value it already holds
            // marks nothing.
            if(this.EnabledFlag.GetEffective() != value)
            {
                this.EnabledFlag.SetEffective(value);
                this.MarkDirty(0x10);
            }
        }

        private static Action<Sequence> lockedChangedAction;
        private static Action<Sequence> lockedOverrideChangedAction;

        public bool GetLocked()
        {
            return this.LockedFlag.Base;
        }

        /// <summary>
        /// Locking changes do not affect world state here, so they mark bit 0x20, which
        /// UpdateWorldState never tests. They also notify the root Sequence, because hit testing
        /// depends on the lock.
        /// </summary>
        public void SetLocked2(bool value)
        {
            if((this.LockedFlag.Base != value) || this.LockedFlag.GetInverted())
            {
                this.LockedFlag.Base = value;
                this.MarkDirty(0x20);
                if(lockedChangedAction == null)
                {
                    lockedChangedAction = delegate(Sequence sequence)
                    {
                        sequence.AddPendingFlags(2);
                    };
                }
                // When module is not a Sequence, InvokeOnRoot does nothing, but the lock is still
                // stored and marked.
                this.InvokeOnRoot(lockedChangedAction);
            }
        }

        public bool GetLockedOverride()
        {
            return this.LockedFlag.GetEffective();
        }

        public void SetLockedOverride(bool value)
        {
            if(this.LockedFlag.GetEffective() != value)
            {
                this.LockedFlag.SetEffective(value);
                this.MarkDirty(0x20);
                if(lockedOverrideChangedAction == null)
                {
                    lockedOverrideChangedAction = delegate(Sequence sequence)
                    {
                        sequence.AddPendingFlags(2);
                    };
                }
                this.InvokeOnRoot(lockedOverrideChangedAction);
            }
        }

        public bool GetSelectable()
        {
            return this.SelectableFlag.Base;
        }

        /// <summary>
        /// Selectable changes mark nothing dirty and notify no one. They only matter to the
        /// recursive playback passes (PlayForward, Halt, GoToStart and the others) and to child
        /// lookups that read it later.
        /// </summary>
        public void SetSelectable(bool value)
        {
            this.SelectableFlag.Base = value;
        }

        public bool GetSelectableOverride()
        {
            return this.SelectableFlag.GetEffective();
        }

        public void SetSelectableOverride(bool value)
        {
            // As with the Base setter, there is no change check and no dirty mark.
            this.SelectableFlag.SetEffective(value);
        }

        public bool GetInheritState()
        {
            return this.InheritStateFlag.Base;
        }

        public void SetInheritState(bool value)
        {
            // Toggling inheritance can change all three world values, so 0x1c (0x10|8|4) re-runs
            // every branch of UpdateWorldState.
            if((this.InheritStateFlag.Base != value) || this.InheritStateFlag.GetInverted())
            {
                this.InheritStateFlag.Base = value;
                this.MarkDirty(0x1c);
            }
        }

        public bool GetInheritStateOverride()
        {
            return this.InheritStateFlag.GetEffective();
        }

        public void SetInheritStateOverride(bool value)
        {
            if(this.InheritStateFlag.GetEffective() != value)
            {
                this.InheritStateFlag.SetEffective(value);
                this.MarkDirty(0x1c);
            }
        }

        public string GetLabel()
        {
            return this.Label;
        }

        public void SetLabel(string value)
        {
            // Label and Layer setters store the value without marking dirty or notifying anyone.
            // In this class they are read by Copy and by serialization.
            this.Label = value;
        }

        public bool IsAttachedState()
        {
            return this.IsAttached;
        }

        public bool GetEngaged()
        {
            return this.IsEngaged;
        }

        public Core2.BlendState GetLayer()
        {
            return this.Layer;
        }

        public void SetLayer(Core2.BlendState value)
        {
            this.Layer = value;
        }

        public Core2.Color2 GetWorldTint()
        {
            return this.WorldTint;
        }

        public bool IsWorldEnabled()
        {
            return this.WorldEnabled;
        }

        public Geometry.Bounds GetBounds()
        {
            return this.Bounds;
        }

        /// <summary>
        /// Every event accessor removes the handler before combining it. Adding the same handler
        /// twice leaves a single subscription, and one remove detaches it fully.
        /// </summary>
        public event ChangeHandler StateUpdated
        {
            add
            {
                this.stateUpdated = (ChangeHandler) Delegate.Remove(this.stateUpdated, value);
                this.stateUpdated = (ChangeHandler) Delegate.Combine(this.stateUpdated, value);
            }
            remove
            {
                this.stateUpdated = (ChangeHandler) Delegate.Remove(this.stateUpdated, value);
            }
        }

        /// <summary>
        /// Raised through OnHostStarted when the player fires Started; the sender passed to
        /// handlers is this node, not the player.
        /// </summary>
        public event ChangeHandler HostStarted
        {
            add
            {
                this.hostStarted = (ChangeHandler) Delegate.Remove(this.hostStarted, value);
                this.hostStarted = (ChangeHandler) Delegate.Combine(this.hostStarted, value);
            }
            remove
            {
                this.hostStarted = (ChangeHandler) Delegate.Remove(this.hostStarted, value);
            }
        }

        public event ChangeHandler HostStopped
        {
            add
            {
                this.hostStopped = (ChangeHandler) Delegate.Remove(this.hostStopped, value);
                this.hostStopped = (ChangeHandler) Delegate.Combine(this.hostStopped, value);
            }
            remove
            {
                this.hostStopped = (ChangeHandler) Delegate.Remove(this.hostStopped, value);
            }
        }

        /// <summary>
        /// Raised through OnHostBegan from the player's Began event.
        /// </summary>
        public event ChangeHandler HostBegan
        {
            add
            {
                this.hostBegan = (ChangeHandler) Delegate.Remove(this.hostBegan, value);
                this.hostBegan = (ChangeHandler) Delegate.Combine(this.hostBegan, value);
            }
            remove
            {
                this.hostBegan = (ChangeHandler) Delegate.Remove(this.hostBegan, value);
            }
        }

        /// <summary>
        /// Raised through OnHostEnded from the player's Ended event.
        /// </summary>
        public event ChangeHandler HostEnded
        {
            add
            {
                this.hostEnded = (ChangeHandler) Delegate.Remove(this.hostEnded, value);
                this.hostEnded = (ChangeHandler) Delegate.Combine(this.hostEnded, value);
            }
            remove
            {
                this.hostEnded = (ChangeHandler) Delegate.Remove(this.hostEnded, value);
            }
        }

        /// <summary>
        /// Raised through OnHostLooped from the player's Looped event.
        /// </summary>
        public event ChangeHandler HostLooped
        {
            add
            {
                this.hostLooped = (ChangeHandler) Delegate.Remove(this.hostLooped, value);
                this.hostLooped = (ChangeHandler) Delegate.Combine(this.hostLooped, value);
            }
            remove
            {
                this.hostLooped = (ChangeHandler) Delegate.Remove(this.hostLooped, value);
            }
        }

        /// <summary>
        /// Raised through OnHostFinished from the player's Finished event.
        /// </summary>
        public event ChangeHandler HostFinished
        {
            add
            {
                this.hostFinished = (ChangeHandler) Delegate.Remove(this.hostFinished, value);
                this.hostFinished = (ChangeHandler) Delegate.Combine(this.hostFinished, value);
            }
            remove
            {
                this.hostFinished = (ChangeHandler) Delegate.Remove(this.hostFinished, value);
            }
        }

        /// <summary>
        /// Raised through OnHostSynced when the player fires Changed, before the current key is
        /// applied.
        /// </summary>
        public event ChangeHandler HostSynced
        {
            add
            {
                this.hostSynced = (ChangeHandler) Delegate.Remove(this.hostSynced, value);
                this.hostSynced = (ChangeHandler) Delegate.Combine(this.hostSynced, value);
            }
            remove
            {
                this.hostSynced = (ChangeHandler) Delegate.Remove(this.hostSynced, value);
            }
        }

        public event ChangeHandler HostPaused
        {
            add
            {
                this.hostPaused = (ChangeHandler) Delegate.Remove(this.hostPaused, value);
                this.hostPaused = (ChangeHandler) Delegate.Combine(this.hostPaused, value);
            }
            remove
            {
                this.hostPaused = (ChangeHandler) Delegate.Remove(this.hostPaused, value);
            }
        }

        public event ChangeHandler HostResumed
        {
            add
            {
                this.hostResumed = (ChangeHandler) Delegate.Remove(this.hostResumed, value);
                this.hostResumed = (ChangeHandler) Delegate.Combine(this.hostResumed, value);
            }
            remove
            {
                this.hostResumed = (ChangeHandler) Delegate.Remove(this.hostResumed, value);
            }
        }

        /// <summary>
        /// Raised by GoToStart after the player rewinds, once per node visited.
        /// </summary>
        public event ChangeHandler Rewound
        {
            add
            {
                this.rewound = (ChangeHandler) Delegate.Remove(this.rewound, value);
                this.rewound = (ChangeHandler) Delegate.Combine(this.rewound, value);
            }
            remove
            {
                this.rewound = (ChangeHandler) Delegate.Remove(this.rewound, value);
            }
        }

        /// <summary>
        /// Raised by GoToEnd after the player reaches the end, once per node visited.
        /// </summary>
        public event ChangeHandler JumpedToEnd
        {
            add
            {
                this.jumpedToEnd = (ChangeHandler) Delegate.Remove(this.jumpedToEnd, value);
                this.jumpedToEnd = (ChangeHandler) Delegate.Combine(this.jumpedToEnd, value);
            }
            remove
            {
                this.jumpedToEnd = (ChangeHandler) Delegate.Remove(this.jumpedToEnd, value);
            }
        }

        /// <summary>
        /// Raised by OnAttached and OnDetached with the other object, after IsAttached is updated.
        /// </summary>
        public event ObjectChangeHandler Attached
        {
            add
            {
                this.attachedHandler = (ObjectChangeHandler) Delegate.Remove(this.attachedHandler, value);
                this.attachedHandler = (ObjectChangeHandler) Delegate.Combine(this.attachedHandler, value);
            }
            remove
            {
                this.attachedHandler = (ObjectChangeHandler) Delegate.Remove(this.attachedHandler, value);
            }
        }

        public event ObjectChangeHandler Detached
        {
            add
            {
                this.detachedHandler = (ObjectChangeHandler) Delegate.Remove(this.detachedHandler, value);
                this.detachedHandler = (ObjectChangeHandler) Delegate.Combine(this.detachedHandler, value);
            }
            remove
            {
                this.detachedHandler = (ObjectChangeHandler) Delegate.Remove(this.detachedHandler, value);
            }
        }

        /// <summary>
        /// Raised by OnDirected and OnRedirected with the point they receive.
        /// </summary>
        public event ObjectPointHandler Directed
        {
            add
            {
                this.directedHandler = (ObjectPointHandler) Delegate.Remove(this.directedHandler, value);
                this.directedHandler = (ObjectPointHandler) Delegate.Combine(this.directedHandler, value);
            }
            remove
            {
                this.directedHandler = (ObjectPointHandler) Delegate.Remove(this.directedHandler, value);
            }
        }

        public event ObjectPointHandler Redirected
        {
            add
            {
                this.redirectedHandler = (ObjectPointHandler) Delegate.Remove(this.redirectedHandler, value);
                this.redirectedHandler = (ObjectPointHandler) Delegate.Combine(this.redirectedHandler, value);
            }
            remove
            {
                this.redirectedHandler = (ObjectPointHandler) Delegate.Remove(this.redirectedHandler, value);
            }
        }

        /// <summary>
        /// Raised by OnEngaged and OnDisengaged after IsEngaged is updated.
        /// </summary>
        public event HitHandler Engaged
        {
            add
            {
                this.engagedHandler = (HitHandler) Delegate.Remove(this.engagedHandler, value);
                this.engagedHandler = (HitHandler) Delegate.Combine(this.engagedHandler, value);
            }
            remove
            {
                this.engagedHandler = (HitHandler) Delegate.Remove(this.engagedHandler, value);
            }
        }

        public event HitHandler Disengaged
        {
            add
            {
                this.disengagedHandler = (HitHandler) Delegate.Remove(this.disengagedHandler, value);
                this.disengagedHandler = (HitHandler) Delegate.Combine(this.disengagedHandler, value);
            }
            remove
            {
                this.disengagedHandler = (HitHandler) Delegate.Remove(this.disengagedHandler, value);
            }
        }

        /// <summary>
        /// Raised by OnStepped with the pointer event, point and step count.
        /// </summary>
        public event SteppedHandler Stepped
        {
            add
            {
                this.steppedHandler = (SteppedHandler) Delegate.Remove(this.steppedHandler, value);
                this.steppedHandler = (SteppedHandler) Delegate.Combine(this.steppedHandler, value);
            }
            remove
            {
                this.steppedHandler = (SteppedHandler) Delegate.Remove(this.steppedHandler, value);
            }
        }

        /// <summary>
        /// Raised at the start of Dispose, before any handler is cleared.
        /// </summary>
        public event ChangeHandler Disposing
        {
            add
            {
                this.disposing = (ChangeHandler) Delegate.Remove(this.disposing, value);
                this.disposing = (ChangeHandler) Delegate.Combine(this.disposing, value);
            }
            remove
            {
                this.disposing = (ChangeHandler) Delegate.Remove(this.disposing, value);
            }
        }

        public virtual Animation.AnimationTrack CreateState()
        {
            // The base track holds EasedKeyframe keys, the only type the base ApplyState and
            // WriteState act on. An override that returns another key type leaves those hooks
            // inert unless they are overridden too.
            return new Animation.TypedAnimationTrack<EasedKeyframe>();
        }

        public virtual Matrix2 GetWorldPosition()
        {
            // A plain SceneObject has no transform of its own. It reports its SceneObject parent's
            // world position, which may be overridden there, or Identity at the top. OnDrawWire
            // uses this result.
            SceneObject parent = this.GetParent() as SceneObject;
            if(parent == null)
            {
                return Matrix3x3.Identity;
            }
            return parent.GetWorldPosition();
        }

        public virtual void ApplyState(Animation.Keyframe key)
        {
            // Only EasedKeyframe keys apply; a null key or any other type leaves the node
            // unchanged. Both setters mark their dirty bits only on a real change.
            EasedKeyframe keyframe = key as EasedKeyframe;
            if(keyframe != null)
            {
                this.SetTint(keyframe.GetInterpolation());
                this.SetLocalEnabled(keyframe.IsEnabled());
            }
        }

        public virtual bool AcceptsPoint(Vector22 point)
        {
            return false;
        }

        public virtual Vector22 GetWorldFacing()
        {
            SceneObject parent = this.GetParent() as SceneObject;
            if(parent == null)
            {
                // A node without a SceneObject parent faces Zero; otherwise the parent's virtual
                // result is returned.
                return Vector22.Zero;
            }
            return parent.GetWorldFacing();
        }

        public virtual Vector22 GetLocalFacing()
        {
            SceneObject parent = this.GetParent() as SceneObject;
            if(parent == null)
            {
                return Vector22.Zero;
            }
            // Returns the parent's local facing, not one of its own, unless a derived class
            // overrides this.
            return parent.GetLocalFacing();
        }

        public virtual void WriteState(Animation.Keyframe key)
        {
            EasedKeyframe keyframe = key as EasedKeyframe;
            if(keyframe != null)
            {
                keyframe.SetInterpolation(this.Tint);
                keyframe.SetEnabled(this.LocalEnabled);
            }
        }

        public void WriteStateById(uint frame)
        {
            // When there is no key at that frame, nothing is written.
            Animation.Keyframe key = this.ChildSet.GetKeyAtFrame(frame);
            if(key != null)
            {
                this.WriteState(key);
            }
        }

        protected virtual void OnHostLooped(Animation.SequencePlayer sender)
        {
            if(this.hostLooped != null)
            {
                this.hostLooped(this);
            }
        }

        public virtual void OnAttached(SceneObject other)
        {
            // IsAttached is set before the handlers run, so they already see the new value through
            // IsAttachedState.
            this.IsAttached = true;
            if(this.attachedHandler != null)
            {
                this.attachedHandler(this, other);
            }
        }

        public virtual void OnStepped(Input.PointerEvent pointerEvent, Vector22 point, int step)
        {
            if(this.steppedHandler != null)
            {
                this.steppedHandler(this, pointerEvent, point, step);
            }
        }

        public virtual void OnDirected(Vector22 point)
        {
            if(this.directedHandler != null)
            {
                this.directedHandler(this, point);
            }
        }

        public virtual void OnRedirected(Vector22 point)
        {
            if(this.redirectedHandler != null)
            {
                this.redirectedHandler(this, point);
            }
        }

        public virtual void OnEngaged(Input.PointerEvent pointerEvent, Vector22 point)
        {
            // IsEngaged is set before the handlers run, so GetEngaged already returns true inside
            // them.
            this.IsEngaged = true;
            if(this.engagedHandler != null)
            {
                this.engagedHandler(this, pointerEvent, point);
            }
        }

        public virtual void OnDetached(SceneObject other)
        {
            this.IsAttached = false;
            if(this.detachedHandler != null)
            {
                this.detachedHandler(this, other);
            }
        }

        public virtual void OnDisengaged(Input.PointerEvent pointerEvent, Vector22 point)
        {
            this.IsEngaged = false;
            if(this.disengagedHandler != null)
            {
                this.disengagedHandler(this, pointerEvent, point);
            }
        }

        protected virtual void OnHostStarted(Animation.SequencePlayer sender)
        {
            if(this.hostStarted != null)
            {
                this.hostStarted(this);
            }
        }

        protected virtual void OnHostStopped(Animation.SequencePlayer sender)
        {
            if(this.hostStopped != null)
            {
                this.hostStopped(this);
            }
        }

        protected virtual void OnHostBegan(Animation.SequencePlayer sender)
        {
            if(this.hostBegan != null)
            {
                this.hostBegan(this);
            }
        }

        protected virtual void OnHostEnded(Animation.SequencePlayer sender)
        {
            if(this.hostEnded != null)
            {
                this.hostEnded(this);
            }
        }

        protected virtual void OnHostSynced(Animation.SequencePlayer sender)
        {
            if(this.hostSynced != null)
            {
                this.hostSynced(this);
            }
            // Handlers run before the current key is applied, so during HostSynced the node still
            // has its previous Tint and LocalEnabled.
            this.ApplyState(this.player.CurrentKey());
        }

        protected virtual void OnHostFinished(Animation.SequencePlayer sender)
        {
            if(this.hostFinished != null)
            {
                this.hostFinished(this);
            }
        }

        protected virtual void OnHostPaused(Animation.SequencePlayer sender)
        {
            if(this.hostPaused != null)
            {
                this.hostPaused(this);
            }
        }

        protected virtual void OnHostResumed(Animation.SequencePlayer sender)
        {
            if(this.hostResumed != null)
            {
                this.hostResumed(this);
            }
        }

        public bool IsPlay
        {
            get
            {
                return this.player.IsPlay;
            }
        }

        public bool IsReversed()
        {
            return this.player.IsReversed();
        }

        protected bool GetLocalEnabled()
        {
            return this.LocalEnabled;
        }

        protected void SetLocalEnabled(bool value)
        {
            if(this.LocalEnabled != value)
            {
                this.LocalEnabled = value;
                // LocalEnabled feeds WorldVisibility, so it marks the visibility bit 8, not the
                // enabled bit 0x10.
                this.MarkDirty(8);
            }
        }

        protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
        {
            // Draws a 32 by 32 quad (0x20 each way), transformed by GetWorldPosition.
            renderer.DrawQuadOutline(this.GetWorldPosition() * new global::Geometry.Quad(0x20, 0x20), color);
        }

        protected override void OnFixedUpdate(float deltaTime)
        {
            // The player advances on the fixed step. Any Changed event it raises reaches
            // ApplyState through OnHostSynced.
            this.player.Advance(deltaTime);
        }

        protected override void OnStateUpdate()
        {
            // The state-update hook recomputes the cached world values from the current dirty
            // bits.
            this.UpdateWorldState();
        }

        protected override void OnStateUpdated()
        {
            // StateUpdated is raised from the separate OnStateUpdated hook.
            if(this.stateUpdated != null)
            {
                this.stateUpdated(this);
            }
        }

        protected override void OnUpdate(float deltaTime)
        {
        }

        public override void Dispose()
        {
            // Disposing is raised first, while the handlers and the player are still intact.
            if(this.disposing != null)
            {
                this.disposing(this);
            }
            // Clearing each delegate keeps later events from reaching old subscribers and drops
            // this node's references to them.
            this.stateUpdated = null;
            this.hostStarted = null;
            this.hostStopped = null;
            this.hostBegan = null;
            this.hostEnded = null;
            this.hostLooped = null;
            this.hostFinished = null;
            this.hostSynced = null;
            this.hostPaused = null;
            this.hostResumed = null;
            this.rewound = null;
            this.jumpedToEnd = null;
            this.attachedHandler = null;
            this.detachedHandler = null;
            this.directedHandler = null;
            this.redirectedHandler = null;
            this.engagedHandler = null;
            this.disengagedHandler = null;
            this.steppedHandler = null;
            this.disposing = null;
            base.Dispose();
            // The player is cleared only after base.Dispose has run.
            this.player.ClearState();
        }

        public override void Expose()
        {
            // ChildSet is added to this node before base.Expose, and is exposed itself right after
            // it.
            this.Add(this.ChildSet);
            base.Expose();
            this.ChildSet.Expose();
            // The player is initialized before its nine events are hooked to the On* methods.
            this.player.Initialize();
            this.player.Started += new Animation.HostEventHandler(this.OnHostStarted);
            this.player.Stopped += new Animation.HostEventHandler(this.OnHostStopped);
            this.player.Began += new Animation.HostEventHandler(this.OnHostBegan);
            this.player.Ended += new Animation.HostEventHandler(this.OnHostEnded);
            this.player.Changed += new Animation.HostEventHandler(this.OnHostSynced);
            this.player.Looped += new Animation.HostEventHandler(this.OnHostLooped);
            this.player.Finished += new Animation.HostEventHandler(this.OnHostFinished);
            this.player.Paused += new Animation.HostEventHandler(this.OnHostPaused);
            this.player.Resumed += new Animation.HostEventHandler(this.OnHostResumed);
            // Defaults go through the setters, so each marks its dirty bit only if the value
            // differs. The enabled, locked, selectable and inherit flags are all set true.
            this.SetTint(Core2.Color2.White);
            this.SetLocalEnabled(true);
            this.SetEnabled(true);
            this.SetLocked2(true);
            this.SetSelectable(true);
            this.SetInheritState(true);
            this.SetLayer(default(Core2.BlendState));
            this.SetLabel(string.Empty);
            // The world caches are assigned directly, without dirty bits, and hold these values
            // until UpdateWorldState next changes them.
            this.WorldTint = Core2.Color2.White;
            this.WorldVisibility = true;
            this.WorldEnabled = true;
            this.IsEngaged = false;
            this.IsAttached = false;
            // Rewinds the player to the start and raises Rewound, which has no subscribers
            // yet at this point.
            this.GoToStart();
        }

        public override int GetAttributeCount()
        {
            // Indices 0 to 8: this class handles 3 to 8 and index 0 by name, and leaves the rest
            // to the base class.
            return 9;
        }

        public override int GetAttributeIndex(string name)
        {
            int index = attributeNames.IndexOf(name);
            if(index >= 0)
            {
                // A table hit at position 2, for example, returns 5, the selectable flag's index.
                return (index + 3);
            }
            // One more name maps to index 0; any other name falls back to the base class.
            if(name == db.StringTable.pae(7890))
            {
                return 0;
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if((index >= 3) && (index < 9))
            {
                return attributeNames.GetName(index - 3);
            }
            return base.GetAttributeName(index);
        }

        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            switch(index)
            {
                case 3:
                    // Only Base values are written; values set only through the Override methods
                    // are not serialized.
                    writer.Write(this.EnabledFlag.Base);
                    return true;

                case 4:
                    writer.Write(this.LockedFlag.Base);
                    return true;

                case 5:
                    writer.Write(this.SelectableFlag.Base);
                    return true;

                case 6:
                    writer.Write(this.InheritStateFlag.Base);
                    return true;

                case 7:
                    // Layer is written as its int value and cast back in SetAttribute.
                    writer.Write((int) this.Layer);
                    return true;

                case 8:
                    writer.Write(this.Label);
                    return true;
            }
            return base.GetAttribute(index, writer);
        }

        public override string[] GetChildrenTypeNames()
        {
            return Registry.NodeFactory.Instance.GetTypeNames();
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch(index)
            {
                // A flag counts as default while its Base is true, matching the true values Expose
                // sets.
                case 3:
                    return this.EnabledFlag.Base;

                case 4:
                    return this.LockedFlag.Base;

                case 5:
                    return this.SelectableFlag.Base;

                case 6:
                    return this.InheritStateFlag.Base;

                case 7:
                    return (this.Layer == default(Core2.BlendState));

                case 8:
                    // Only the empty string counts as default; a null label does not.
                    return (this.Label == string.Empty);
            }
            return base.IsDefaultAttribute(index);
        }

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            switch(index)
            {
                case 3:
                    this.SetEnabled(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;

                case 4:
                    this.SetLocked2(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;

                case 5:
                    this.SetSelectable(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;

                case 6:
                    this.SetInheritState(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;

                case 7:
                    this.SetLayer((Core2.BlendState) Serialization.ReaderExtensions.ReadInt32(reader));
                    return true;

                case 8:
                    // Label is assigned directly; the other cases go through setters, with their
                    // change checks and dirty marks.
                    this.Label = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
            }
            return base.SetAttribute(index, reader);
        }

        public override bool Visible
        {
            get
            {
                // The getter returns Base, while GetSelfVisible and UpdateWorldState use the
                // effective value.
                return this.SelfVisibleFlag.Base;
            }
            set
            {
                if((this.SelfVisibleFlag.Base != value) || this.SelfVisibleFlag.GetInverted())
                {
                    this.SelfVisibleFlag.Base = value;
                    this.MarkDirty(8);
                    if(visibleChangedAction == null)
                    {
                        visibleChangedAction = delegate(Sequence sequence)
                        {
                            sequence.AddPendingFlags(2);
                        };
                    }
                    this.InvokeOnRoot(visibleChangedAction);
                }
            }
        }

        /// <summary>
        /// This returns the cached result of the last UpdateWorldState run, so it can lag until dirty
        /// state is processed.
        /// </summary>
        public override bool WorldVisible
        {
            get
            {
                // Each inheriting child's UpdateWorldState reads this from its parent, so the
                // parent's update has to run first for a child's visibility to reflect it.
                return this.WorldVisibility;
            }
        }
    }
}
