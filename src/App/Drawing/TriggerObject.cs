/*
 * A sensor that follows a child animation track and reports when playback reaches a new key. Each
 * Finished event from the host while the director is playing compares the current key's frame with
 * LastFrame. A different frame counts as an arrival: it halts playback, queues a move to LastFrame
 * and runs ArrivalScript. The same frame counts as a frame change and runs ActionScript. The
 * queued move, held in PendingFrameChange, is carried out in OnHostStopped with GoToFrame and
 * discarded by Started, Began and Expose. Engaging a trigger that is enabled in the world calls
 * SyncFramesWithPlayback to start or redirect playback. The trigger's own attributes take indices
 * 17 to 19.
 */
using System;
using Animation;
using App.Widgets;
using Data2;
using Geometry;
using Serialization;
using Execution;
using Model;
using Input;

namespace App.Drawing
{
    public class TriggerObject : SensorObject
    {
        // static member
        public const string TriggerKind = "trigger";

        // member
        protected string ActionScript;
        /// <summary>
        /// Script run on each arrival, with the director's frame as its only argument.
        /// </summary>
        protected string ArrivalScript;

        /// <summary>
        /// uint.MaxValue means no frame has been seen yet, so the first Finished event during
        /// playback always counts as an arrival.
        /// </summary>
        protected uint LastFrame;

        /// <summary>
        /// When false, engaging during playback jumps ahead to the next key; see
        /// SyncFramesWithPlayback.
        /// </summary>
        protected bool IsEnabled;
        /// <summary>
        /// Optional callback told of Changed and Arrived events before the matching script runs;
        /// when it is null, only the scripts run.
        /// </summary>
        protected TriggerCallback TriggerHandler;

        /// <summary>
        /// Set when an arrival halts playback. OnHostStopped then goes to LastFrame once and clears
        /// the flag.
        /// </summary>
        protected bool PendingFrameChange;

        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[]
        {
            "enter",
            "onEnter",
            "onExit"
        });

        /// <summary>
        /// Shared by all triggers and run on the root Sequence at every arrival.
        /// </summary>
        private static Action<Sequence> _StaticTriggerAction = obj =>
            obj.AddPendingFlags(2u);

        // member function
        public TriggerObject()
        {
            ActionScript = string.Empty;
            ArrivalScript = string.Empty;

            LastFrame = uint.MaxValue;

            IsEnabled = true;
        }

        public uint GetLastFrame()
        {
            return LastFrame;
        }

        public TriggerCallback GetHandler()
        {
            return TriggerHandler;
        }

        public void SetHandler(TriggerCallback o)
        {
            TriggerHandler = o;
        }

        public bool GetEnabled2()
        {
            return IsEnabled;
        }

        public void SetEnabled2(bool o)
        {
            IsEnabled = o;
        }

        public string GetActionScript()
        {
            return ActionScript;
        }

        public void SetActionScript(string o)
        {
            ActionScript = o;
        }

        public string GetArrivalScript()
        {
            return ArrivalScript;
        }

        public void SetArrivalScript(string o)
        {
            ArrivalScript = o;
        }

        public override string GetTypeName()
        {
            return "DrfVisualTrigger";
        }

        public override void Dispose()
        {
            base.Dispose();
            SensorData.ClearReferences();
        }

        public override void Expose()
        {
            base.Expose();

            SensorData.ClearText();
            SetActionScript(string.Empty);
            SetArrivalScript(string.Empty);

            // Enabled is the default, which matches the constructor and IsDefaultAttribute.
            SetEnabled2(true);
            // Also cleared on Started and Began, so a move queued earlier is not replayed when
            // playback stops later.
            PendingFrameChange = false;
        }

        public override ICopyable Copy(ICopyable o)
        {
            if (o is TriggerObject c)
            {
                SetActionScript(c.ActionScript);
                SetArrivalScript(c.ArrivalScript);

                // Only the enabled state is copied here; LastFrame, the handler and
                // PendingFrameChange keep their values.
                SetEnabled2(c.GetEnabled2());

                SensorData.CopyFrom(c.GetSensorData());
            }

            return base.Copy(o);
        }

        public override ICopyable Clone()
        {
            return new TriggerObject().Copy(this);
        }

        public override void OnEngaged(PointerEvent inputEvent, Vector22 state)
        {
            base.OnEngaged(inputEvent, state);

            // Runs only when the trigger is enabled in the world, and the result of
            // SyncFramesWithPlayback is not used.
            if (WorldEnabled) SyncFramesWithPlayback();
        }

        protected override void OnHostStarted(SequencePlayer inkdata)
        {
            base.OnHostStarted(inkdata);

            // Starting from the current key means the first Finished event on that same frame
            // counts as a frame change, not an arrival.
            LastFrame = inkdata.CurrentKey().Frame;
            PendingFrameChange = false;
        }

        protected override void OnHostBegan(SequencePlayer inkdata)
        {
            base.OnHostBegan(inkdata);

            PendingFrameChange = false;
        }

        protected override void OnHostFinished(SequencePlayer inkdata)
        {
            base.OnHostFinished(inkdata);

            // The play state and current key are read from Director, not from the inkdata
            // argument.
            if (Director.IsPlay)
            {
                // Example: with LastFrame 10, finishing on a key at frame 20 is an arrival at 20,
                // and a later finish still on frame 20 is a frame change.
                if (Director.CurrentKey().Frame != LastFrame)
                {
                    LastFrame = Director.CurrentKey().Frame;

                    // Playback is halted now. The child move waits until playback stops.
                    PendingFrameChange = true;

                    // Halt is called before NotifyArrived, so the handler and ArrivalScript run
                    // after the halt.
                    Halt();
                    NotifyArrived();
                }
                else
                {
                    NotifyFrameChanged();
                }
            }
        }

        protected override void OnHostEnded(SequencePlayer inkdata)
        {
            base.OnHostEnded(inkdata);

            // Under clamp modes the stored frame snaps to the clamped end key, so ending there
            // is not treated as a new arrival.
            switch (ChildSet.GetWrapMode())
            {
                // Any other wrap mode leaves LastFrame unchanged.
                case TrackMode.ClampToStart:

                    LastFrame = ChildSet.GetFirstKey().Frame;

                    break;

                case TrackMode.ClampToEnd:

                    LastFrame = ChildSet.GetLastKey().Frame;

                    break;
            }
        }

        protected override void OnHostStopped(SequencePlayer inkdata)
        {
            base.OnHostStopped(inkdata);

            if (PendingFrameChange)
            {
                // Goes to the frame recorded in OnHostFinished, or the one set in OnHostEnded,
                // then clears the flag so a later stop does nothing.
                GoToFrame(LastFrame);

                PendingFrameChange = false;
            }
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            // Example: "onExit" is entry 2, giving index 19; ModalTriggerObject starts its
            // numbering at 20.
            return i >= 0 ? i + 17 : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            return index >= 17 && index < 20 ? attribute_object.GetName(index - 17) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 20;
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            var attr = (TriggerAttributeId) index;
            switch (attr)
            {
                case TriggerAttributeId.Enabled:
                    SetEnabled2(ReaderExtensions.ReadBool(value));
                    return true;
                case TriggerAttributeId.Action:
                    SetActionScript(ReaderExtensions.ReadString(value));
                    return true;
                case TriggerAttributeId.Arrival:
                    SetArrivalScript(ReaderExtensions.ReadString(value));
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            var attr = (TriggerAttributeId) index;
            switch (attr)
            {
                case TriggerAttributeId.Enabled:
                    value.Write(IsEnabled);
                    return true;
                case TriggerAttributeId.Action:
                    value.Write(ActionScript);
                    return true;
                case TriggerAttributeId.Arrival:
                    value.Write(ArrivalScript);
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var attr = (TriggerAttributeId) index;
            switch (attr)
            {
                case TriggerAttributeId.Enabled:
                    // true is the default, so only a disabled trigger needs the attribute written.
                    return IsEnabled;
                case TriggerAttributeId.Action:
                    return string.IsNullOrEmpty(ActionScript);
                case TriggerAttributeId.Arrival:
                    return string.IsNullOrEmpty(ArrivalScript);
            }
            return base.IsDefaultAttribute(index);
        }

        protected virtual void NotifyFrameChanged()
        {
            TriggerHandler?.Invoke(this, TriggerEvent.Changed);
            ScriptModule2.RunScript(this, ActionScript, new object[] {Director.Frame});
        }

        protected virtual void NotifyArrived()
        {
            TriggerHandler?.Invoke(this, TriggerEvent.Arrived);
            // The shared root action runs after the handler and before ArrivalScript.
            InvokeOnRoot(_StaticTriggerAction);
            ScriptModule2.RunScript(this, ArrivalScript, new object[] {Director.Frame});
        }

        protected bool SyncFramesWithPlayback()
        {
            if (Director.IsPlay)
            {
                if (!IsEnabled)
                {
                    // A disabled trigger skips ahead: playback halts and plays forward to the key
                    // FindKeyAfter returns for the current frame. If there is no such key, nothing
                    // changes.
                    Keyframe key = ChildSet.FindKeyAfter(Director.Frame);

                    if (key != null)
                    {
                        Halt();
                        PlayForward(key.Frame);
                    }
                }
            }
            else
            {
                // When not playing, playback starts toward the director's current key, unless that
                // key's frame is already the frame of the child track's last key.
                if (ChildSet.GetLastKey().Frame != Director.CurrentKey().Frame)
                {
                    PlayForward(Director.CurrentKey().Frame);
                }
            }

            return true;
        }
    }
}
