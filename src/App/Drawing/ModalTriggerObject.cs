/*
 * A trigger whose per-key state adds a modal flag, read from FlaggedMorphingShape keyframes.
 * ApplyState applies the base trigger state first and then copies the key's flag into IsModal;
 * WriteState stores the flag back into a key. When the base trigger reports a frame change, the
 * object adds itself to the root Sequence and turns its enabled override off. On arrival it turns
 * the override back on, and it removes itself from the Sequence only when IsModal is false, so a
 * modal trigger stays registered after arriving. Its single attribute takes index 20, after the 20
 * indices used by TriggerObject and the classes below it.
 */
using System;
using Animation;
using Data2;
using Serialization;
using db;

namespace App.Drawing
{
    public class ModalTriggerObject : TriggerObject
    {
        // static member
        public const string ModalTriggerKind = "modal_trigger";

        // member
        protected bool IsModal;

        /// <summary>
        /// The one attribute name comes from StringTable, and its entry 0 maps to index 20.
        /// </summary>
        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[] { StringTable.Get(36994) });

        // member function
        public override string GetTypeName()
        {
            return StringTable.Get(36964);
        }

        public override ICopyable Clone()
        {
            return new ModalTriggerObject().Copy(this);
        }

        public override AnimationTrack CreateState()
        {
            // Keys of this type carry the label, the points and the flag that ApplyState reads.
            return new TypedAnimationTrack<FlaggedMorphingShape>();
        }

        public override void ApplyState(Keyframe inkEditorData)
        {
            // Runs the base first, so the key's label and shape are applied before IsModal is set.
            base.ApplyState(inkEditorData);

            var e = inkEditorData as FlaggedMorphingShape;
            if (e != null)
            {
                IsModal = e.GetFlag();
            }
        }

        public override void WriteState(Keyframe inkEditorData)
        {
            // Runs the base first, then adds the flag to the same key.
            base.WriteState(inkEditorData);

            var e = inkEditorData as FlaggedMorphingShape;
            if (e != null)
            {
                e.SetFlag(IsModal);
            }
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            return i >= 0 ? i + 20 : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            return index >= 20 && index < 21 ? attribute_object.GetName(index - 20) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 21;
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            // The modal index is answered here and is never passed on to TriggerObject.
            var attr = (ModalTriggerAttributeId) index;
            switch (attr)
            {
                case ModalTriggerAttributeId.Modal:
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            var attr = (ModalTriggerAttributeId) index;
            switch (attr)
            {
                case ModalTriggerAttributeId.Modal:
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var attr = (ModalTriggerAttributeId) index;
            switch (attr)
            {
                case ModalTriggerAttributeId.Modal:
                    return true;
            }
            return base.IsDefaultAttribute(index);
        }

        protected override void NotifyFrameChanged()
        {
            base.NotifyFrameChanged();
            // Registers this trigger with the root Sequence on every frame change. The override
            // that follows keeps it disabled until NotifyArrived turns it back on.
            InvokeOnRoot((Sequence obj) => obj.AddItem(this));
            SetEnabledOverride(false);
        }

        protected override void NotifyArrived()
        {
            base.NotifyArrived();
            // A modal trigger stays in the Sequence after arrival; only a non-modal one is
            // removed.
            if (!IsModal)
            {
                InvokeOnRoot((Sequence obj) => obj.RemoveItem(this));
            }
            SetEnabledOverride(true);
        }
    }
}
