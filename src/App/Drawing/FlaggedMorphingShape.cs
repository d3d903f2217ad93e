/*
 * Keyframe data that adds one boolean, _live, to a labeled morphing shape, so an animation track
 * can carry an on/off value for each key. Copy, Clone, Lerp and the attribute methods each handle
 * _live first and then hand off to LabeledMorphingShape, which handles the label and the points in
 * turn. The flag is never blended: Lerp switches from the first key's value to the second's only
 * at t = 1. The flag takes attribute index 14, just after the 14 indices used by the base levels,
 * which raises the count to 15.
 */
using System;
using Animation;
using Data2;
using Serialization;
using Object = System.Object;

namespace App.Drawing
{
    public class FlaggedMorphingShape : LabeledMorphingShape
    {
        private bool _live;
        /// <summary>
        /// Holds the single serialized name "live"; its position 0 maps to attribute index 14.
        /// </summary>
        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[] { "live" });

        public bool GetFlag()
        {
            return _live;
        }

        public void SetFlag(bool value)
        {
            _live = value;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Expose()
        {
            base.Expose();

            // Reset after the base reset, so a fresh keyframe starts at false, the value
            // IsDefaultAttribute treats as the default.
            _live = false;
        }

        public override ICopyable Copy(ICopyable o)
        {
            // If o is any other ICopyable, _live keeps its current value and only the base levels
            // copy fields.
            if (o is FlaggedMorphingShape c)
            {
                _live = c.GetFlag();
            }
            return base.Copy(o);
        }

        public override ICopyable Clone()
        {
            return new FlaggedMorphingShape().Copy(this);
        }

        public override bool Lerp(Keyframe firstIndirectData, Keyframe afterIndirectData, float t)
        {
            var a = firstIndirectData as FlaggedMorphingShape;
            var b = afterIndirectData as FlaggedMorphingShape;
            if (a != null && b != null)
            {
                // This is a step, not a blend: t = 0.5 or 0.99 gives a's flag, and only t = 1 or
                // above gives b's. If either key is not a FlaggedMorphingShape, _live is left
                // unchanged.
                _live = t < 1.0f ? a.GetFlag() : b.GetFlag();
            }
            return base.Lerp(firstIndirectData, afterIndirectData, t);
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            // Example: "live" gives IndexOf 0 and so index 14. Any other name falls through to the
            // base tables.
            return (i >= 0) ? (i + 14) : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            // Only index 14 belongs to this table, and 14 - 14 = 0 selects "live".
            return (index >= 14 && index < 15) ? attribute_object.GetName(index - 14) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 15;
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            switch (index)
            {
                case 14:
                    _live = ReaderExtensions.ReadBool(value);
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            switch (index)
            {
                case 14:
                    value.Write(_live);
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch (index)
            {
                case 14:
                    // false is the default, so a writer can skip the flag unless it is set.
                    return _live == false;
            }
            return base.IsDefaultAttribute(index);
        }
    }
}
