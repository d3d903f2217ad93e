/*
 * Keyframe data that holds a list of points for an animated polygon, on top of the pivot and
 * rotation data of PivotRotation. Lerp blends the points of two keys when both lists have the same
 * number of points; otherwise it jumps from the first list to the second at t = 1. The same list
 * is exposed through ICornerPoints, so corner-editing code can read and write single points. It is
 * serialized as attribute "wpos" at index 12, and subclasses chain their own Copy, Lerp and
 * attribute calls down to this class.
 */
using System;
using Animation;
using Data2;
using Geometry;
using Serialization;

namespace App.Drawing
{
    public class MorphingShape : PivotRotation, ICornerPoints
    {
        /// <summary>
        /// Created once in the constructor and never replaced; setters and readers work on this
        /// same list object.
        /// </summary>
        protected PointList MorphShape;

        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[] { "wpos" });

        public MorphingShape()
        {
            MorphShape = new PointList();
        }

        public PointList GetMorphShape()
        {
            return MorphShape;
        }

        public void SetMorphShape(PointList o)
        {
            // The field keeps its own list object; the list passed in as o is not stored.
            MorphShape.CopyFrom(o);
        }

        public override void Dispose()
        {
            // The list is emptied before the base cleanup runs.
            MorphShape.Clear();
            base.Dispose();
        }

        public override ICopyable Copy(ICopyable o)
        {
            if (o is MorphingShape c)
            {
                SetMorphShape(c.GetMorphShape());
            }

            return base.Copy(o);
        }

        public override ICopyable Clone()
        {
            return new MorphingShape().Copy(this);
        }

        public override bool Lerp(Keyframe firstIndirectData, Keyframe afterIndirectData, float t)
        {
            var a = firstIndirectData as MorphingShape;
            var b = afterIndirectData as MorphingShape;
            if (a != null && b != null)
            {
                // Equal counts let the points blend pair by pair. A key with 4 points and one with
                // 5 cannot be blended, so the result steps from a's list to b's instead.
                if (a.GetMorphShape().Count == b.GetMorphShape().Count)
                {
                    PointList.Interpolate(MorphShape, a.GetMorphShape(), b.GetMorphShape(), t);
                }
                else if (t < 1.0f)
                {
                    // With unequal counts, any t below 1, such as 0.5, keeps a's points unchanged.
                    MorphShape.CopyFrom(a.GetMorphShape());
                }
                else
                {
                    // Only t = 1 or above reaches b's points.
                    MorphShape.CopyFrom(b.GetMorphShape());
                }
            }

            return base.Lerp(firstIndirectData, afterIndirectData, t);
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            // "wpos" is entry 0, giving index 12.
            return (i >= 0) ? (i + 12) : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            return (index >= 12 && index < 13) ? attribute_object.GetName(index - 12) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 13;
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            switch (index)
            {
                case 12:
                    // Reads into the existing MorphShape list rather than creating a new one.
                    PointList.ReadInto(value, MorphShape);
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            switch (index)
            {
                case 12:
                    PointList.WriteTo(value, MorphShape);
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch (index)
            {
                case 12:
                    // An empty list is the default, so a key without points can skip the
                    // attribute.
                    return MorphShape.Count == 0;
            }
            return base.IsDefaultAttribute(index);
        }

        Vector22 ICornerPoints.GetElementAt(int i)
        {
            // Indexes MorphShape directly, so i must lie below GetCount().
            return MorphShape[i];
        }

        void ICornerPoints.SetElementAt(int i, Vector22 p)
        {
            MorphShape[i] = p;
        }

        int ICornerPoints.GetCount()
        {
            return MorphShape.Count;
        }
    }
}
