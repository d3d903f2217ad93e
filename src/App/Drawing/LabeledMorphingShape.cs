/*
 * Keyframe data that attaches a string label to a morphing shape and serializes it under the name
 * "path". Each override handles Label and then calls MorphingShape, so one Copy, Lerp or attribute
 * call walks down all class levels in a single pass. During Lerp the label is switched, not
 * blended. The label takes attribute index 13, after the 13 indices of the lower levels, so a
 * subclass that adds attributes starts numbering at 14, the value GetAttributeCount returns here.
 */
using System;
using Animation;
using Data2;
using Serialization;

namespace App.Drawing
{
    public class LabeledMorphingShape : MorphingShape
    {
        /// <summary>
        /// Starts as the empty string in the constructor and in Expose. SetLabel and SetAttribute
        /// store whatever string they are given.
        /// </summary>
        protected string Label;

        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[] { "path" });

        public LabeledMorphingShape()
        {
            Label = string.Empty;
        }

        public string GetLabel()
        {
            return Label;
        }

        public void SetLabel(string s)
        {
            Label = s;
        }

        public override void Expose()
        {
            base.Expose();

            Label = string.Empty;
        }

        public override ICopyable Copy(ICopyable o)
        {
            if (o is LabeledMorphingShape c)
            {
                // Read straight from the source's field; a source of another type leaves Label
                // unchanged.
                Label = c.Label;
            }

            return base.Copy(o);
        }

        public override ICopyable Clone()
        {
            return new LabeledMorphingShape().Copy(this);
        }

        public override bool Lerp(Keyframe firstIndirectData, Keyframe afterIndirectData, float t)
        {
            var a = firstIndirectData as LabeledMorphingShape;
            var b = afterIndirectData as LabeledMorphingShape;
            if (a != null && b != null)
            {
                // A t below 1 keeps a's label and t = 1 switches to b's. Nothing changes unless
                // both keys are LabeledMorphingShape.
                SetLabel(t < 1.0f ? a.Label : b.Label);
            }

            return base.Lerp(firstIndirectData, afterIndirectData, t);
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            // "path" is entry 0 of the table, so it maps to 13.
            return (i >= 0) ? (i + 13) : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            return (index >= 13 && index < 14) ? attribute_object.GetName(index - 13) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 14;
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            // The int index is cast to LabelAttributeId and matched against its Label case. Any
            // index that does not match goes on to MorphingShape.
            var attr = (LabelAttributeId)index;
            switch (attr)
            {
                case LabelAttributeId.Label:
                    value.Write(Label);
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            var attr = (LabelAttributeId)index;
            switch (attr)
            {
                case LabelAttributeId.Label:
                    Label = ReaderExtensions.ReadString(value);
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var attr = (LabelAttributeId) index;
            switch (attr)
            {
                case LabelAttributeId.Label:
                    // Null and empty both count as default, so an unset label can be left out when
                    // writing.
                    return string.IsNullOrEmpty(Label);
            }
            return base.IsDefaultAttribute(index);
        }
    }
}
