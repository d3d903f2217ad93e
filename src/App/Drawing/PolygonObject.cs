/*
 * A scene element drawn as a polygon outline and hit-tested against it. Shape holds the corners in
 * local space. When SetShape or a corner edit marks the object dirty with 256, the next
 * OnStateUpdate rebuilds WireShape by transforming Shape with WorldMatrix and recomputes Bounds
 * from it. Wire drawing, hit tests and bounds all read WireShape, so they reflect Shape only as of
 * the last state update. For animation, keys are MorphingShape: WriteState copies Shape into a
 * key, and ApplyState brings a key's points back through SetShape, which marks the object dirty.
 * The single "polygon" attribute takes index 10.
 */
using System;
using System.Xml;
using Animation;
using Data2;
using Serialization;
using Geometry;
using Core2;

namespace App.Drawing
{
    public class PolygonObject : SchematicElement, ICornerPoints
    {
        // static member
        public const string PolygonKind = "polygon";

        // member
        protected PointList Shape = new PointList();

        /// <summary>
        /// World-space copy of Shape, rebuilt in UpdateWireShape and read for wire drawing, hit
        /// tests and Bounds.
        /// </summary>
        protected PointList WireShape = new PointList();

        private static readonly AttributeNameTable attribute_object = new AttributeNameTable(new string[] { "polygon" });

        // member function
        public PolygonObject()
        {
        }

        public PointList GetShape()
        {
            return Shape;
        }

        public void SetShape(PointList o)
        {
            // The copy and MarkDirty are both skipped when the != check finds o equal to Shape,
            // such as when the list is passed back to itself.
            if (Shape != o)
            {
                Shape.CopyFrom(o);
                MarkDirty(256u);
            }
        }

        public PointList GetWireShape()
        {
            return WireShape;
        }

        public override string GetTypeName()
        {
            return "DrfVisual";
        }

        public override void Dispose()
        {
            base.Dispose();
            // Corners are cleared after the base cleanup.
            Shape.Clear();
        }

        public override void Expose()
        {
            base.Expose();
            // A new polygon is a 32 by 32 square centered on the local origin, with each corner at
            // -16 or 16 on each axis.
            Shape.Resize(4);
            Shape[0] = new Vector22(-16f, -16f);
            Shape[1] = new Vector22(16f, -16f);
            Shape[2] = new Vector22(16f, 16f);
            Shape[3] = new Vector22(-16f, 16f);
        }

        public override ICopyable Copy(ICopyable o)
        {
            if (o is PolygonObject c)
            {
                SetShape(c.GetShape());
            }

            return base.Copy(o);
        }

        public override ICopyable Clone()
        {
            return new PolygonObject().Copy(this);
        }

        public override AnimationTrack CreateState()
        {
            // Keys of this track are MorphingShape, so an animated polygon interpolates its
            // corners.
            return new TypedAnimationTrack<MorphingShape>();
        }

        public override void ApplyState(Keyframe inkEditorData)
        {
            var e = inkEditorData as MorphingShape;
            if (e != null)
            {
                // The shape is applied before base.ApplyState, so the dirty mark from SetShape is
                // already set when the base state is applied.
                SetShape(e.GetMorphShape());
            }

            base.ApplyState(inkEditorData);
        }

        public override void WriteState(Keyframe inkEditorData)
        {
            var e = inkEditorData as MorphingShape;
            if (e != null)
            {
                // The key keeps its own list object, so later edits to Shape do not reach into the
                // stored key.
                e.SetMorphShape(Shape);
            }

            base.WriteState(inkEditorData);
        }

        protected override void OnDraw(ShapeRenderer context)
        {
        }

        protected override void OnDrawWire(ShapeRenderer context, Color2 color)
        {
            context.DrawPolygon(WireShape, color);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            // The wire shape is rebuilt after the base update has run.
            UpdateWireShape();
        }

        public override bool AcceptsPoint(Vector22 inoutRect)
        {
            // The test uses the world-space outline, not Shape, so the point must be in world
            // coordinates.
            return WireShape.Contains(inoutRect);
        }

        public override int GetAttributeIndex(string attribute)
        {
            var i = attribute_object.IndexOf(attribute);
            // "polygon" is entry 0, giving index 10; SensorObject starts its numbering at 11.
            return i >= 0 ? i + 10 : base.GetAttributeIndex(attribute);
        }

        public override string GetAttributeName(int index)
        {
            return index >= 10 && index < 11 ? attribute_object.GetName(index - 10) : base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 11;
        }

        public override bool SetAttribute(int index, AttributeReader value)
        {
            var attr = (PolygonAttributeId) index;
            switch (attr)
            {
                case PolygonAttributeId.Polygon:
                    return true;
            }
            return base.SetAttribute(index, value);
        }

        public override bool GetAttribute(int index, AttributeWriter value)
        {
            var attr = (PolygonAttributeId) index;
            switch (attr)
            {
                case PolygonAttributeId.Polygon:
                    return true;
            }
            return base.GetAttribute(index, value);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var attr = (PolygonAttributeId) index;
            switch (attr)
            {
                case PolygonAttributeId.Polygon:
                    return true;
            }
            return base.IsDefaultAttribute(index);
        }

        Vector22 ICornerPoints.GetElementAt(int i)
        {
            return Shape[i];
        }

        void ICornerPoints.SetElementAt(int i, Vector22 p)
        {
            // Only a real change marks the object dirty, so setting a corner to its current
            // position does not trigger a rebuild.
            if (Shape[i] != p)
            {
                Shape[i] = p;
                MarkDirty(256u);
            }
        }

        int ICornerPoints.GetCount()
        {
            return Shape.Count;
        }

        protected void UpdateWireShape()
        {
            // The mask 449 includes the 256 bit that SetShape and SetElementAt set, so corner
            // changes lead to a rebuild; the mask's other bits can also trigger one. When none are
            // set, WireShape and Bounds keep their previous values.
            if (IsDirty(449u))
            {
                PointList.TransformInto(WireShape, WorldMatrix, Shape);
                Bounds = WireShape.Bounds();
            }
        }
    }
}
