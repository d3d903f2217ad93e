/*
 * A polygon that reacts to input and playback by running scripts through its ScriptContainer. Five
 * script strings are tied to five hooks: attach runs EnterScript, detach runs ExitScript, engage
 * runs BeginContactScript, disengage runs EndContactScript and each step runs ContactScript, each
 * time with an empty argument array. When the host SequencePlayer finishes while playing, the
 * label of its current key is passed to RunScript, which is why this class's keys are
 * LabeledMorphingShape. SensorData holds localized text whose key is serialized as "bindScript".
 * The six attributes take indices 11 to 16, and the class also makes false the default for the
 * locked and selectable flags, matching what Expose sets.
 */
using System;
using UnityEngine;
using Animation;
using App.Widgets;
using Data2;
using Geometry;
using Serialization;
using Execution;
using Model;
using Input;
using AnimationTrack = Animation.AnimationTrack;

namespace App.Drawing
{
    public class SensorObject : PolygonObject, IBoundsProvider, IScriptable
    {
        // static member
        public const string SensorKind = "sensor";

        // member
        protected ScriptContainer ScriptModule2 = new ScriptContainer();

        /// <summary>
        /// Localized text whose key is read and written through the BindScript attribute; its text
        /// is cleared in Expose.
        /// </summary>
        protected LocalizedText SensorData = new LocalizedText();

        /// <summary>
        /// Each script string starts empty, and its hook still passes it to RunScript when empty.
        /// </summary>
        protected string EnterScript = string.Empty;
        protected string ExitScript = string.Empty;
        protected string BeginContactScript = string.Empty;
        protected string EndContactScript = string.Empty;
        protected string ContactScript = string.Empty;

        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[]
        {
            "bindScript",
            "onEvent",
            "onLeave",
            "onPress",
            "onRelease",
            "onDrag"
        });

        // member function
        public SensorObject()
        {
        }

        Rect2 IBoundsProvider.GetBounds()
        {
            // Bounds is recomputed from WireShape in UpdateWireShape, so this reports the
            // world-space box as of the last state update.
            return (Rect2) Bounds;
        }

        public ScriptContainer ScriptModule
        {
            get { return ScriptModule2; }
        }

        public LocalizedText GetSensorData()
        {
            return SensorData;
        }

        public string GetEnterScript()
        {
            return EnterScript;
        }

        public void SetEnterScript(string o)
        {
            EnterScript = o;
        }

        public string GetExitScript()
        {
            return ExitScript;
        }

        public void SetExitScript(string o)
        {
            ExitScript = o;
        }

        public string GetBeginContactScript()
        {
            return BeginContactScript;
        }

        public void SetBeginContactScript(string o)
        {
            BeginContactScript = o;
        }

        public string GetEndContactScript()
        {
            return EndContactScript;
        }

        public void SetEndContactScript(string o)
        {
            EndContactScript = o;
        }

        public string GetContactScript()
        {
            return ContactScript;
        }

        public void SetContactScript(string o)
        {
            ContactScript = o;
        }

        public override string GetTypeName()
        {
            return "DrfSensor";
        }

        public override void Dispose()
        {
            base.Dispose();
            // References held by SensorData are released after the base cleanup.
            SensorData.ClearReferences();
        }

        public override void Expose()
        {
            // The script container is added before base.Expose runs.
            Add(ScriptModule2);

            base.Expose();

            // Sensors start unlocked and not selectable. IsDefaultAttribute below treats these
            // false values as the defaults, so the two flags are written only once they are set.
            LockedFlag.Base = false;
            SelectableFlag.Base = false;
            SensorData.ClearText();
            SetEnterScript(string.Empty);
            SetExitScript(string.Empty);
            SetBeginContactScript(string.Empty);
            SetEndContactScript(string.Empty);
            SetContactScript(string.Empty);
        }

        public override ICopyable Copy(ICopyable o)
        {
            if (o is SensorObject c)
            {
                // SensorData copies from the source's text object, and the five scripts are taken
                // over as strings.
                SensorData.CopyFrom(c.SensorData);
                SetEnterScript(c.EnterScript);
                SetExitScript(c.ExitScript);
                SetBeginContactScript(c.BeginContactScript);
                SetEndContactScript(c.EndContactScript);
                SetContactScript(c.ContactScript);
            }

            return base.Copy(o);
        }

        public override ICopyable Clone()
        {
            return new SensorObject().Copy(this);
        }

        public override AnimationTrack CreateState()
        {
            // Keys carry a label besides the points, and OnHostFinished runs that label as a
            // script.
            return new TypedAnimationTrack<LabeledMorphingShape>();
        }

        protected override void OnHostFinished(SequencePlayer inkdata)
        {
            base.OnHostFinished(inkdata);

            // Runs nothing when the player is not playing or when its current key is not a
            // LabeledMorphingShape.
            if (inkdata.IsPlay)
            {
                var inkEditorData = inkdata.CurrentKey() as LabeledMorphingShape;
                if (inkEditorData != null)
                {
                    ScriptModule2.RunScript(this, inkEditorData.GetLabel(), new object[0]);
                }
            }
        }

        public override void OnAttached(SceneObject cursor)
        {
            base.OnAttached(cursor);
            // Each hook calls the base first and then runs its script, so the base handling is
            // done before the script starts.
            ScriptModule2.RunScript(this, EnterScript, new object[0]);
        }

        public override void OnDetached(SceneObject cursor)
        {
            base.OnDetached(cursor);
            ScriptModule2.RunScript(this, ExitScript, new object[0]);
        }

        public override void OnEngaged(PointerEvent inputEvent, Vector22 cursor)
        {
            base.OnEngaged(inputEvent, cursor);
            ScriptModule2.RunScript(this, BeginContactScript, new object[0]);
        }

        public override void OnDisengaged(PointerEvent inputEvent, Vector22 cursor)
        {
            base.OnDisengaged(inputEvent, cursor);
            ScriptModule2.RunScript(this, EndContactScript, new object[0]);
        }

        public override void OnStepped(PointerEvent inputEvent, Vector22 cursor, int numTap)
        {
            base.OnStepped(inputEvent, cursor, numTap);
            ScriptModule2.RunScript(this, ContactScript, new object[0]);
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            // Example: "onLeave" is entry 2 and gives index 13; GetAttributeName(13) returns entry
            // 13 - 11 = 2, the same name.
            return i >= 0 ? i + 11 : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            // The six names cover indices 11 to 16; TriggerObject numbers from 17.
            return index >= 11 && index < 17 ? attribute_object.GetName(index - 11) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 17;
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            var attr = (SensorAttributeId) index;
            switch (attr)
            {
                case SensorAttributeId.BindScript:
                    // BindScript sets the key of SensorData, not its text.
                    SensorData.SetKey(ReaderExtensions.ReadString(value));
                    return true;
                case SensorAttributeId.Enter:
                    SetEnterScript(ReaderExtensions.ReadString(value));
                    return true;
                case SensorAttributeId.Exit:
                    SetExitScript(ReaderExtensions.ReadString(value));
                    return true;
                case SensorAttributeId.BeginContact:
                    SetBeginContactScript(ReaderExtensions.ReadString(value));
                    return true;
                case SensorAttributeId.EndContact:
                    SetEndContactScript(ReaderExtensions.ReadString(value));
                    return true;
                case SensorAttributeId.Contact:
                    SetContactScript(ReaderExtensions.ReadString(value));
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            var attr = (SensorAttributeId) index;
            switch (attr)
            {
                case SensorAttributeId.BindScript:
                    value.Write(SensorData.GetKey());
                    return true;
                case SensorAttributeId.Enter:
                    value.Write(EnterScript);
                    return true;
                case SensorAttributeId.Exit:
                    value.Write(ExitScript);
                    return true;
                case SensorAttributeId.BeginContact:
                    value.Write(BeginContactScript);
                    return true;
                case SensorAttributeId.EndContact:
                    value.Write(EndContactScript);
                    return true;
                case SensorAttributeId.Contact:
                    value.Write(ContactScript);
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var attr = (SensorAttributeId) index;
            switch (attr)
            {
                case SensorAttributeId.BindScript:
                    return string.IsNullOrEmpty(SensorData.GetKey());
                case SensorAttributeId.Enter:
                    return string.IsNullOrEmpty(EnterScript);
                case SensorAttributeId.Exit:
                    return string.IsNullOrEmpty(ExitScript);
                case SensorAttributeId.BeginContact:
                    return string.IsNullOrEmpty(BeginContactScript);
                case SensorAttributeId.EndContact:
                    return string.IsNullOrEmpty(EndContactScript);
                case SensorAttributeId.Contact:
                    return string.IsNullOrEmpty(ContactScript);
            }
            // Reached only for indices the sensor switch did not handle. The Locked and Selectable
            // defaults differ from the base because Expose sets both flags to false.
            switch ((AttributeKind) index)
            {
                case AttributeKind.Locked:
                    return LockedFlag.Base == false;
                case AttributeKind.Selectable:
                    return SelectableFlag.Base == false;
            }
            return base.IsDefaultAttribute(index);
        }
    }
}
