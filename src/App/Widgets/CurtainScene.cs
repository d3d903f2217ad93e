/*
 * Opens and closes a curtain by playing frame ranges of a child scene node. OnChildAdded takes the
 * child with a fixed key as CurtainNode and, through its ElementAdded event, hooks the finished
 * and stopped events of the scene root. TryOpenCurtain plays from StartFrame. HandleFrameReached
 * halts the node and calls CloseCurtain once the root reports OpenEndFrame while Opening.
 * TryPauseCurtain plays from CloseStartFrame, and reaching CloseEndFrame while Closing halts the
 * node and calls ResetCurtain. The four frames are serialized as attributes whose indices start at
 * value_count.
 */
namespace App.Widgets
{
    /// <summary>
    /// 幕布场景。通过播放场景中指定的帧区间来打开或关闭幕布。
    /// </summary>
    public class CurtainScene : CurtainForm
    {
        public const string CurtainSceneName = "CurtainScene";

        protected string SceneLabel;

        /// <summary>
        /// 场景对象。
        /// </summary>
        protected SceneWidget CurtainNode;

        /// <summary>
        /// 打开时的起始帧。
        /// </summary>
        protected uint StartFrame;

        /// <summary>
        /// 打开时的结束帧。
        /// </summary>
        protected uint OpenEndFrame;

        /// <summary>
        /// 关闭时的起始帧。
        /// </summary>
        protected uint CloseStartFrame;

        /// <summary>
        /// 关闭时的结束帧。
        /// </summary>
        protected uint CloseEndFrame;

        /// <summary>
        /// Names of the four frame attributes. GetAttributeIndex adds value_count to a name's
        /// position in this table, so the order of the entries fixes the index each name resolves
        /// to.
        /// </summary>
        private readonly static Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.Get(24994), db.StringTable.Get(25036), db.StringTable.Get(25074), db.StringTable.Get(25118) });

        public CurtainScene()
        {
            this.SceneLabel = string.Empty;
        }

        public uint GetStartFrame()
        {
            return this.StartFrame;
        }

        public void SetStartFrame(uint a)
        {
            this.StartFrame = a;
        }

        public uint GetOpenEndFrame()
        {
            return this.OpenEndFrame;
        }

        public void SetOpenEndFrame(uint a)
        {
            this.OpenEndFrame = a;
        }

        public uint GetCloseStartFrame()
        {
            return this.CloseStartFrame;
        }

        public void SetCloseStartFrame(uint a)
        {
            this.CloseStartFrame = a;
        }

        public uint GetCloseEndFrame()
        {
            return this.CloseEndFrame;
        }

        public void SetCloseEndFrame(uint a)
        {
            this.CloseEndFrame = a;
        }

        public override string GetFormSubtype()
        {
            return db.StringTable.Get(24952);
        }

        /// <summary>
        /// All four frames are reset to 0, the value IsDefaultAttribute treats as default, so a
        /// freshly exposed curtain reports every frame attribute as default.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            this.StartFrame = 0;
            this.OpenEndFrame = 0;
            this.CloseStartFrame = 0;
            this.CloseEndFrame = 0;
        }

        /// <summary>
        /// The frames are copied only when the source is a CurtainScene, and they are assigned to
        /// the fields directly. For any other ICopyable only base.Copy runs.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            CurtainScene b = a as CurtainScene;
            if (b != null)
            {
                this.StartFrame = b.StartFrame;
                this.OpenEndFrame = b.OpenEndFrame;
                this.CloseStartFrame = b.CloseStartFrame;
                this.CloseEndFrame = b.CloseEndFrame;
            }

            return base.Copy(a);
        }

        /// <summary>
        /// A blank instance is filled through Copy, so the clone carries the four frames plus
        /// whatever base.Copy copies.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new CurtainScene().Copy(this);
        }


        /// <summary>
        /// base.OnChildAdded runs first. Only a child whose key matches the fixed string is
        /// adopted; a child with that key that is not a SceneWidget leaves CurtainNode null and
        /// hooks nothing.
        /// </summary>
        public override void OnChildAdded(Elements.SceneNode a)
        {
            base.OnChildAdded(a);
            if (a.GetKey() == db.StringTable.Get(24980))
            {
                this.CurtainNode = a as SceneWidget;
                if (this.CurtainNode != null)
                {
                    this.CurtainNode.ElementAdded += this.HandleNodeAdded;
                }
            }
        }

        protected virtual void HandleNodeAdded(SceneWidget a, App.Drawing.SceneObject b)
        {
            // Only the scene root's finished and stop events are watched, not those of its other
            // nodes.
            if (object.ReferenceEquals(b, a.Scene.Root))
            {
                b.HostFinished += this.HandleFrameReached;
                b.HostStopped += this.HandleHostStopped;
            }
        }

        /// <summary>
        /// Frames are matched by exact equality with the playback's current key frame. Example:
        /// with OpenEndFrame 30, a finished event at frame 30 while Opening halts the node and
        /// calls CloseCurtain, but an event at 29 or 31 does nothing. The Closing check runs next,
        /// on whatever GetState() returns at that point.
        /// </summary>
        protected virtual void HandleFrameReached(App.Drawing.SceneObject a)
        {
            if (this.GetState() == CurtainState.Opening && a.GetPlayback().CurrentKey().Frame == this.OpenEndFrame)
            {
                this.CurtainNode.Halt();
                this.CloseCurtain();
            }

            if (this.GetState() == CurtainState.Closing && a.GetPlayback().CurrentKey().Frame == this.CloseEndFrame)
            {
                this.CurtainNode.Halt();
                this.ResetCurtain();
            }
        }

        protected virtual void HandleHostStopped(App.Drawing.SceneObject a)
        {
            // The stop frame is passed to GoToFrame, the same call used with a frame number
            // when the curtain opens or pauses.
            this.CurtainNode.GoToFrame(a.GetPlayback().CurrentKey().Frame);
        }

        /// <summary>
        /// A name found in the table maps to value_count plus its position, so position 2 gives
        /// value_count + 2. Names not in the table fall through to the base lookup.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int index = CurtainScene.AttributeNames.IndexOf(a);
            if (index >= 0)
            {
                return index + (int)CurtainSceneAttribute.value_count;
            }

            return base.GetAttributeIndex(a);
        }

        /// <summary>
        /// This reverses GetAttributeIndex only for indices in [value_count, count): value_count +
        /// 2 returns the table entry at position 2. Lower indices go to the base.
        /// </summary>
        public override string GetAttributeName(int a)
        {
            if (a >= (int)CurtainSceneAttribute.value_count && a < (int)CurtainSceneAttribute.count)
            {
                return CurtainScene.AttributeNames.GetName(a - (int)CurtainSceneAttribute.value_count);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int)CurtainSceneAttribute.count;
        }

        /// <summary>
        /// Each frame is read as an unsigned 32-bit integer. Other indices go to the base, and its
        /// result is passed through.
        /// </summary>
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            CurtainSceneAttribute at = (CurtainSceneAttribute)a;
            switch (at)
            {
                case CurtainSceneAttribute.value_start_frame: this.SetStartFrame(Serialization.ReaderExtensions.ReadUInt32(b)); return true;
                case CurtainSceneAttribute.value_start_change_curtain: this.SetOpenEndFrame(Serialization.ReaderExtensions.ReadUInt32(b)); return true;
                case CurtainSceneAttribute.value_end_frame: this.SetCloseStartFrame(Serialization.ReaderExtensions.ReadUInt32(b)); return true;
                case CurtainSceneAttribute.value_end_change_curtain: this.SetCloseEndFrame(Serialization.ReaderExtensions.ReadUInt32(b)); return true;
                default: return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            CurtainSceneAttribute at = (CurtainSceneAttribute)a;
            switch (at)
            {
                case CurtainSceneAttribute.value_start_frame: b.Write(this.StartFrame); return true;
                case CurtainSceneAttribute.value_start_change_curtain: b.Write(this.OpenEndFrame); return true;
                case CurtainSceneAttribute.value_end_frame: b.Write(this.CloseStartFrame); return true;
                case CurtainSceneAttribute.value_end_change_curtain: b.Write(this.CloseEndFrame); return true;
                default: return base.GetAttribute(a, b);
            }
        }

        /// <summary>
        /// The default for each of the four frames is 0, matching Expose.
        /// </summary>
        public override bool IsDefaultAttribute(int a)
        {
            CurtainSceneAttribute at = (CurtainSceneAttribute)a;
            switch (at)
            {
                case CurtainSceneAttribute.value_start_frame: return 0 == this.StartFrame;
                case CurtainSceneAttribute.value_start_change_curtain: return 0 == this.OpenEndFrame;
                case CurtainSceneAttribute.value_end_frame: return 0 == this.CloseStartFrame;
                case CurtainSceneAttribute.value_end_change_curtain: return 0 == this.CloseEndFrame;
                default: return base.IsDefaultAttribute(a);
            }
        }

        /// <summary>
        /// CurtainNode must already have been set by OnChildAdded. The node is moved to StartFrame
        /// and its state updated before playback starts from that frame. base.TryOpenCurtain runs
        /// last, and its result is returned.
        /// </summary>
        public override bool TryOpenCurtain()
        {
            this.CurtainNode.GoToFrame(this.StartFrame);
            this.CurtainNode.UpdateState();
            this.CurtainNode.PlayForward(this.StartFrame);
            return base.TryOpenCurtain();
        }

        public override bool TryPauseCurtain()
        {
            // Pausing plays the scene forward from CloseStartFrame until HandleFrameReached
            // sees CloseEndFrame.
            this.CurtainNode.GoToFrame(this.CloseStartFrame);
            this.CurtainNode.UpdateState();
            this.CurtainNode.PlayForward(this.CloseStartFrame);
            return base.TryPauseCurtain();
        }
    }
}
