/*
 * Hosts a tree of scene objects under a root element and drives it. Playback commands are passed
 * on to the root, pointer input becomes hit tests that pick a current item, and lifecycle hooks
 * run named scripts through the script container and raise the matching events. Setters and input
 * methods only record state and pending flags. OnStateUpdate rebuilds the animator matrix when
 * flag 8 is pending, and OnFlushed runs the hit test when flag 2 or 4 is pending. Child start and
 * stop notifications are counted, so Started and Stopped fire only on the first start and the last
 * stop. The four handler names are attributes 1 to 4.
 */
namespace App.Drawing
{
    using System;
    using System.Collections.Generic;

    using Model;
    using Links;
    using Serialization;
    using global::Geometry;
    using Containers;
    using Data2;
    using Components;
    using Components2;
    using Signals;
    using Execution;
    using Elements;
    using global::Input;

    public class Sequence : Element, IScriptable
    {
        public const string BodyName = "body";

        /// <summary>
        /// Script container that Expose adds as a child; every lifecycle hook uses it to run the
        /// script named by one of the four handler strings.
        /// </summary>
        protected ScriptContainer Host = new ScriptContainer();

        /// <summary>
        /// Offset passed to Animator.Translate in OnStateUpdate; Vector22.Zero skips the
        /// translation.
        /// </summary>
        protected Vector22 interpolationMode;

        protected float Speed;
        /// <summary>
        /// Rebuilt from identity whenever flag 8 is pending: scaled by Speed unless Speed is 1,
        /// then translated by interpolationMode unless it is zero.
        /// </summary>
        protected Matrix3x3 Animator = new Matrix3x3(true);

        /// <summary>
        /// Current is the object found by the last hit test. Previous is the object engaged by
        /// BeginAt until Detach. Pending is the object a press started on, and EndAt clears it.
        /// </summary>
        protected SceneObject Current;
        protected SceneObject Previous;
        protected SceneObject Pending;
        /// <summary>
        /// Ordered by the most recent AddItem; while picking, the last entry is hit-tested in
        /// preference to the root.
        /// </summary>
        protected LinkedList<SceneObject> Items = new LinkedList<SceneObject>();

        // view state
        protected int ActiveCount;
        /// <summary>
        /// ActiveCount counts children that have started and not yet stopped; SuspendCount is only
        /// reset in Expose and read by IsSuspended.
        /// </summary>
        protected int SuspendCount;

        /// <summary>
        /// Last pointer position; the hit test in OnFlushed uses it.
        /// </summary>
        protected Point CurrentPosition;

        protected StartedHandler Started;
        protected StartedHandler Stopped;
        protected ChangedHandler Cleared;
        protected ChangedHandler Loaded;
        protected ChangedHandler Changed;
        protected ChangedHandler Removed;
        protected StartedHandler Paused;
        protected StartedHandler Resumed;
        protected ItemAttachedHandler ItemAttached;
        protected ItemReplacedHandler ItemReplaced;

        /// <summary>
        /// When false, OnFlushed still runs but selects null, which clears Current; MoveWithoutPick
        /// relies on this.
        /// </summary>
        protected bool Picking;

        protected string StartHandler;
        protected string LoadHandler;
        protected string ChangeHandler;
        protected string RemoveHandler;

        public ScriptContainer ScriptModule
        {
            get { return Host; }
        }

        public string GetStartHandler()
        {
            return this.StartHandler;
        }

        public void SetStartHandler(string a)
        {
            this.StartHandler = a;
        }

        public string GetLoadHandler()
        {
            return this.LoadHandler;
        }

        public void SetLoadHandler(string a)
        {
            this.LoadHandler = a;
        }

        public string GetChangeHandler()
        {
            return this.ChangeHandler;
        }

        public void SetChangeHandler(string a)
        {
            this.ChangeHandler = a;
        }

        public string GetRemoveHandler()
        {
            return this.RemoveHandler;
        }

        public void SetRemoveHandler(string a)
        {
            this.RemoveHandler = a;
        }

        public Vector22 GetInterpolation()
        {
            return this.interpolationMode;
        }

        public void SetInterpolation(Vector22 a)
        {
            // Only a real change raises flag 8, so assigning the same value again does not force
            // an animator rebuild.
            if (this.GetInterpolation() != a)
            {
                this.interpolationMode = a;
                this.AddPendingFlags(8u);
            }
        }

        public float GetSpeed()
        {
            return this.Speed;
        }

        public void SetSpeed(float a)
        {
            // float.Equals treats NaN as equal to NaN, so setting NaN twice raises the flag once;
            // any other change raises flag 8.
            if (!this.Speed.Equals(a))
            {
                this.Speed = a;
                this.AddPendingFlags(8u);
            }
        }

        public Matrix3x3 GetAnimator()
        {
            return this.Animator;
        }

        public bool IsPlay
        {
            // True while at least one child has started without stopping; see OnChildStarted.
            get { return this.ActiveCount > 0; }
        }

        public bool IsSuspended()
        {
            return this.SuspendCount > 0;
        }

        public RootElement GetRoot()
        {
            return this.rootNode as RootElement;
        }

        public SceneObject GetCurrent()
        {
            return this.Current;
        }

        public int GetItemCount()
        {
            return this.Items.Count;
        }

        public LinkedList<SceneObject> GetItems()
        {
            return this.Items;
        }

        public override string GetTypeName()
        {
            return db.StringTable.Get(39224);
        }

        public override void Dispose()
        {
            // Unlinks the root from this sequence before clearing state. All ten handler fields
            // are set to null, so this object keeps no subscriber references after disposal.
            RootElement z1 = this.rootNode as RootElement;
            if (z1 != null)
            {
                z1.SetModule(null);
            }

            this.Items.Clear();
            this.Current = null;
            this.Previous = null;
            this.Pending = null;

            this.Started = null;
            this.Stopped = null;

            this.Cleared = null;
            this.Loaded = null;
            this.Changed = null;
            this.Removed = null;

            this.Paused = null;
            this.Resumed = null;

            this.ItemAttached = null;

            this.ItemReplaced = null;

            base.Dispose();
        }

        public override void Expose()
        {
            base.Expose();

            // The root is created only if none exists, so a root supplied before Expose is kept;
            // Host is added before the root, which fixes their child order.
            if (this.rootNode == null)
            {
                this.rootNode = new RootElement();
            }

            this.Add(Host);

            this.Add(rootNode);

            this.rootNode.Expose();
            // The root is exposed before SetModule links it back to this sequence.
            this.rootNode.SetModule(this);

            this.rootNode.SetKey("view_port");

            // Resets view and playback state to its defaults: zero offset, speed 1, identity
            // animator, nothing playing or suspended, picking off and empty handler names.
            this.interpolationMode = Vector22.Zero;
            this.Speed = 1f;
            this.Animator.SetIdentity();

            this.ActiveCount = 0;
            this.SuspendCount = 0;
            this.CurrentPosition = (Point)Vector22.Zero;
            this.Picking = false;

            this.StartHandler = string.Empty;
            this.LoadHandler = string.Empty;
            this.ChangeHandler = string.Empty;
            this.RemoveHandler = string.Empty;
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            // asignation section

            Sequence z1 = a as Sequence;
            if (z1 != null)
            {
                // The source's values are applied after Reset; SetInterpolation and SetSpeed raise
                // flag 8 only when the source value differs from the current one.
                this.Reset();

                this.SetStartHandler(z1.StartHandler);
                this.SetLoadHandler(z1.LoadHandler);
                this.SetChangeHandler(z1.ChangeHandler);
                this.SetRemoveHandler(z1.RemoveHandler);

                this.SetInterpolation(z1.interpolationMode);
                this.SetSpeed(z1.Speed);
            }

            // inheritance section
            base.Copy(a);

            // After base.Copy, every SceneObject under the root is visited in preorder, wired to
            // OnChildStarted and OnChildStopped, and reported to ItemAttached.
            if (z1 != null && this.rootNode != null)
            {
                this.rootNode.ForEachNodePreorder<SceneObject>(OnItemAttached);
            }

            return this;
        }

        public override Data2.ICopyable Clone()
        {
            var a = new Sequence();
            return a.Copy(this);
        }

        public override RenderHandle GetRenderHandle()
        {
            return Registry.NodeFactory.Instance;
        }

        protected override void OnStateUpdate()
        {
            // Example: Speed 2 and offset (3,4) give identity, then Scale(2,2), then
            // Translate((3,4)); Speed 1 with a zero offset leaves the identity. The root is then
            // marked dirty with flag 64.
            if ((this.pendingFlags & 8u) != 0u)
            {
                this.Animator.SetIdentity();

                if (!this.Speed.Equals(1f))
                {
                    this.Animator.Scale(this.Speed, this.Speed);
                }

                if (this.interpolationMode != Vector22.Zero)
                {
                    this.Animator.Translate(this.interpolationMode);
                }

                if (this.rootNode != null)
                {
                    this.rootNode.MarkDirty(64u);
                }
            }
        }

        protected override void OnFlushed()
        {
            // selection section

            if ((this.pendingFlags & 6u) != 0u)
            {
                SceneObject z1 = null;

                // The most recently added item is tested before the root, which is used only when
                // Items is empty; with Picking false the result stays null.
                if (this.Picking)
                {
                    if (this.Items.Last != null)
                    {
                        z1 = this.Items.Last.Value.FindHitObject((Vector22)this.CurrentPosition);
                    }
                    else if (this.rootNode != null)
                    {
                        z1 = ((SceneObject)this.rootNode).FindHitObject((Vector22)this.CurrentPosition);
                    }
                }

                // SetCurrent does nothing when the result equals Current, so an unchanged hit
                // fires no detach, attach or ItemReplaced.
                this.SetCurrent(z1);
            }
        }

        public virtual void BeginAt(PointerEvent a, Point b)
        {
            // Picking turns on only when the position has moved. Flush is called right after the
            // flag is set, so the hit test for the new position can update Current before the code
            // below reads it.
            if (this.CurrentPosition != b)
            {
                this.Picking = true;
                this.CurrentPosition = b;

                this.AddPendingFlags(4u);
            }

            this.Flush();

            // Only the first press engages an object. Previous stays set until Detach, so another
            // BeginAt without Detach does not call OnEngaged again, and Pending keeps the first
            // press target in the same way.
            if (this.Current != null && this.Previous == null)
            {
                this.Previous = this.Current;
                this.Previous.OnEngaged(a, (Vector22)b);
            }

            if (this.Pending == null)
            {
                this.Pending = this.Current;
            }
        }

        public virtual void EndAt(PointerEvent a, Point b, int c)
        {
            if (this.Pending != null)
            {
                // Example: a c of 1 fires OnStepped only if the release happens over the object
                // the press began on (Pending equals Current); a c of 2 or more fires it in every
                // case; a c of 0 or less never does. Pending is cleared every time.
                if ((c == 1 && this.Pending == this.Current) || c > 1)
                {
                    this.Pending.OnStepped(a, (Vector22)b, c);
                }
            }

            // reset current item
            this.Pending = null;
        }

        public virtual void UpdatePosition(Point a)
        {
            // Unlike BeginAt, this always raises flag 4 and leaves Picking unchanged.
            this.CurrentPosition = a;
            this.AddPendingFlags(4u);

            // Current is notified that it is being pointed at unless it is the engaged object. The
            // engaged object gets OnRedirected on every move, even when it is also Current.
            if (this.Current != null && this.Previous != this.Current)
            {
                this.Current.OnDirected((Vector22)this.CurrentPosition);
            }

            if (this.Previous != null)
            {
                this.Previous.OnRedirected((Vector22)this.CurrentPosition);
            }
        }

        public virtual void Detach(PointerEvent a, Point b)
        {
            // Does nothing when no object is engaged.
            if (this.Previous != null)
            {
                Vector22 z1 = (Vector22)b;

                this.Previous.OnDisengaged(a, z1);
                this.Previous = null;
            }
        }

        protected virtual void OnChildStarted(SceneObject arg)
        {
            // Started fires only on the move from 0 to 1. Example: when two children start, 0→1
            // fires Started and 1→2 is silent; when both stop, 2→1 is silent and 1→0 fires
            // Stopped.
            if (this.Started != null && this.ActiveCount == 0)
            {
                this.Started(this);
            }

            this.ActiveCount++;
        }

        protected virtual void OnChildStopped(SceneObject arg)
        {
            // The count drops before the check, so Stopped fires on the move from 1 to 0.
            this.ActiveCount--;

            if (this.Stopped != null && this.ActiveCount == 0)
            {
                this.Stopped(this);
            }
        }

        protected virtual void OnItemAttached(SceneObject a)
        {
            // Links the child's start and stop notifications to the counters, then reports the
            // attachment to ItemAttached subscribers.
            a.HostStarted += OnChildStarted;
            a.HostStopped += OnChildStopped;

            if (this.ItemAttached != null)
            {
                this.ItemAttached(this, a);
            }
        }

        protected override void OnLoadStarting(string arg)
        {
            base.OnLoadStarting(arg);

            // Items is emptied before the load starts, so no entry from the previous content
            // remains. The start handler script runs after the Cleared subscribers.
            this.Items.Clear();

            if (this.Cleared != null)
            {
                Cleared(this, arg);
            }

            Host.RunScript(this, this.StartHandler, new object[0]);
        }

        protected override void OnLoaded(string arg)
        {
            base.OnLoaded(arg);

            // After loading, every SceneObject under the root is wired in preorder, and flag 2
            // schedules a fresh hit test at the stored position.
            this.rootNode.ForEachNodePreorder<SceneObject>(OnItemAttached);

            this.AddPendingFlags(2u);

            if (this.Loaded != null)
            {
                Loaded(this, arg);
            }

            Host.RunScript(this, this.LoadHandler, new object[0]);
        }

        protected override void OnSaveStarting(string arg)
        {
            base.OnSaveStarting(arg);

            // The start of a save raises Changed and runs the change handler; OnSaved below raises
            // Removed and runs the remove handler.
            if (this.Changed != null)
            {
                Changed(this, arg);
            }

            Host.RunScript(this, this.ChangeHandler, new object[0]);
        }

        protected override void OnSaved(string arg)
        {
            base.OnSaved(arg);

            if (this.Removed != null)
            {
                Removed(this, arg);
            }

            Host.RunScript(this, this.RemoveHandler, new object[0]);
        }

        protected override void OnSelfReferenced()
        {
            base.OnSelfReferenced();

            // OnSelfReferenced raises Paused, and OnSelfAdded below raises Resumed; neither runs a
            // script.
            if (this.Paused != null)
            {
                Paused(this);
            }
        }

        protected override void OnSelfAdded()
        {
            base.OnSelfAdded();

            if (this.Resumed != null)
            {
                Resumed(this);
            }
        }

        public override bool AcceptAnyNode(Data2.ICopyable a, Data2.ICopyable arg)
        {
            SceneObject z1 = arg as SceneObject;
            if (z1 != null)
            {
                // Any SceneObject offered as a node is rewound with GoToStart(false) before the
                // base decides whether to accept it, whatever the base returns.
                z1.GoToStart(false);
            }

            return base.AcceptAnyNode(a, arg);
        }

        /// <summary>
        /// a is the new Current and b the previous one, as SetCurrent passes them.
        /// </summary>
        protected virtual void OnCurrentChanged(SceneObject a, SceneObject b)
        {
            if (this.ItemReplaced != null)
            {
                this.ItemReplaced(this, a, b);
            }
        }

        public event StartedHandler Started2
        {
            // Removing before adding keeps each delegate subscribed at most once, so adding the
            // same handler twice still calls it once. Every event below follows this pattern.
            add { this.Started -= value; this.Started += value; }
            remove { this.Started -= value; }
        }

        public event StartedHandler Stopped2
        {
            add { this.Stopped -= value; this.Stopped += value; }
            remove { this.Stopped -= value; }
        }

        public event ChangedHandler Cleared2
        {
            add { this.Cleared -= value; this.Cleared += value; }
            remove { this.Cleared -= value; }
        }

        public event ChangedHandler Loaded2
        {
            add { this.Loaded -= value; this.Loaded += value; }
            remove { this.Loaded -= value; }
        }

        public event ChangedHandler Changed2
        {
            add { this.Changed -= value; this.Changed += value; }
            remove { this.Changed -= value; }
        }

        public event ChangedHandler Removed2
        {
            add { this.Removed -= value; this.Removed += value; }
            remove { this.Removed -= value; }
        }

        public event StartedHandler Paused2
        {
            add { this.Paused -= value; this.Paused += value; }
            remove { this.Paused -= value; }
        }

        public event StartedHandler Resumed2
        {
            add { this.Resumed -= value; this.Resumed += value; }
            remove { this.Resumed -= value; }
        }

        public event ItemAttachedHandler ItemAttached2
        {
            add { this.ItemAttached -= value; this.ItemAttached += value; }
            remove { this.ItemAttached -= value; }
        }

        public event ItemReplacedHandler ItemReplaced2
        {
            add { this.ItemReplaced -= value; this.ItemReplaced += value; }
            remove { this.ItemReplaced -= value; }
        }

        /// <summary>
        /// Table positions plus one give indices 1 to 4, with index 0 left to the base; on_show,
        /// on_hide, on_pushback and on_pulling hold StartHandler, LoadHandler, ChangeHandler and
        /// RemoveHandler in that order. Example: on_hide is position 1, so its index is 2.
        /// </summary>
        private static readonly AttributeNameTable AttributeIndexer = new AttributeNameTable(new string[] { "on_show", "on_hide", "on_pushback", "on_pulling" });

        public override int GetAttributeIndex(string a)
        {
            int z1 = Sequence.AttributeIndexer.IndexOf(a);
            if (z1 >= 0)
            {
                return z1 + 1;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // Indices 1 to 4 are resolved here; any other index, including 0, goes to the base.
            if (a >= 1 && a < 1 + 4)
            {
                return Sequence.AttributeIndexer.GetName(a - 1);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 1 + 4;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            // The cast relies on SequenceAttribute values matching indices 1 to 4; any other value
            // falls through to the base.
            SequenceAttribute z1 = (SequenceAttribute)a;

            switch (z1)
            {
                case SequenceAttribute.OnShowAttributeIndex:
                    this.StartHandler = ReaderExtensions.ReadString(b);
                    return true;
                case SequenceAttribute.OnHideAttributeIndex:
                    this.LoadHandler = ReaderExtensions.ReadString(b);
                    return true;
                case SequenceAttribute.OnPushBackAttributeIndex:
                    this.ChangeHandler = ReaderExtensions.ReadString(b);
                    return true;
                case SequenceAttribute.OnPullingAttributeIndex:
                    this.RemoveHandler = ReaderExtensions.ReadString(b);
                    return true;
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            SequenceAttribute z1 = (SequenceAttribute)a;

            switch (z1)
            {
                case SequenceAttribute.OnShowAttributeIndex:
                    b.Write(this.StartHandler);
                    return true;
                case SequenceAttribute.OnHideAttributeIndex:
                    b.Write(this.LoadHandler);
                    return true;
                case SequenceAttribute.OnPushBackAttributeIndex:
                    b.Write(this.ChangeHandler);
                    return true;
                case SequenceAttribute.OnPullingAttributeIndex:
                    b.Write(this.RemoveHandler);
                    return true;
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            SequenceAttribute z1 = (SequenceAttribute)a;
            switch (z1)
            {
                case SequenceAttribute.OnShowAttributeIndex:
                    // A handler counts as default when it is null or empty.
                    return string.IsNullOrEmpty(this.StartHandler);
                case SequenceAttribute.OnHideAttributeIndex:
                    return string.IsNullOrEmpty(this.LoadHandler);
                case SequenceAttribute.OnPushBackAttributeIndex:
                    return string.IsNullOrEmpty(this.ChangeHandler);
                case SequenceAttribute.OnPullingAttributeIndex:
                    return string.IsNullOrEmpty(this.RemoveHandler);
            }

            return base.IsDefaultAttribute(a);
        }

        protected void SetCurrent(SceneObject a)
        {
            // The order matters: the old object is told first and given the new one, then the new
            // object is given the old one, and ItemReplaced fires last with new and old. Setting
            // the same object does nothing.
            if (this.Current != a)
            {
                SceneObject z1 = this.Current;
                this.Current = a;

                if (z1 != null)
                {
                    z1.OnDetached(a);
                }

                if (this.Current != null)
                {
                    this.Current.OnAttached(z1);
                }

                this.OnCurrentChanged(this.Current, z1);
            }
        }

        public bool AddItem(SceneObject a)
        {
            // An item already in the list moves to the end, so it becomes Items.Last and is
            // hit-tested first; through this method the list holds each object at most once.
            // Example: [A,B] followed by AddItem(A) gives [B,A]. Always returns true.
            LinkedListNode<SceneObject> z1 = this.Items.Find(a);
            if (z1 != null)
            {
                this.Items.Remove(z1);
                this.Items.AddLast(z1);
            }
            else
            {
                this.Items.AddLast(a);
            }

            return true;
        }

        public bool RemoveItem(SceneObject a)
        {
            // Returns false when the object is not in the list.
            return this.Items.Remove(a);
        }

        public void PickAt(Vector22 a)
        {
            // PickAt and MoveWithoutPick differ only in Picking; with Picking false the flag-2 hit
            // test selects null and clears Current.
            this.CurrentPosition = (Point)a;

            this.Picking = true;
            this.FlushPending(2u);
        }

        public void MoveWithoutPick(Vector22 a)
        {
            this.CurrentPosition = (Point)a;

            this.Picking = false;
            this.FlushPending(2u);
        }

        public void PlayForward()
        {
            // Each playback command is passed on to the root when the root is a SceneObject and
            // ignored otherwise.
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.PlayForward();
            }
        }

        public void PlayForward(Distance a)
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.PlayForward(a);
            }
        }

        public void PlayForward(uint a)
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.PlayForward(a);
            }
        }

        public void Pause()
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.Pause();
            }
        }

        public void Resume()
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.Resume();
            }
        }

        public void Halt()
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.Halt();
            }
        }

        public void GoToStart()
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.GoToStart();
            }
        }

        public void GoToEnd()
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.GoToEnd();
            }
        }

        public void GoToFrame(uint a)
        {
            SceneObject z1 = this.rootNode as SceneObject;
            if (z1 != null)
            {
                z1.GoToFrame(a);
            }
        }
    }
}
