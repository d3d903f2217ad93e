/*
 * Keeps a rectangle in local space and derives a world-space copy of it for filled drawing,
 * outline drawing and hit testing. Edits made through SetShape, keyframes or single corners mark
 * flag 256. OnStateUpdate then calls UpdateTransformedShape, which rebuilds TransformedShape and
 * Bounds from WorldMatrix when any flag in its mask is dirty. Animation state goes through
 * SizedElement keyframes, which carry the quad as a size.
 */
using System;

namespace App.Drawing
{
    using Animation = global::Animation;
    /// <summary>
    /// Plain rectangle element. Shape is kept in local space, and TransformedShape is the
    /// world-space copy used for drawing and hit tests.
    /// </summary>
    public class Quad : SchematicElement, global::Geometry.ICornerPoints
    {
        public const string ShapeName = "quad";

        protected global::Geometry.Quad Shape;
        /// <summary>
        /// Derived from Shape in UpdateTransformedShape, so drawing and AcceptsPoint see the shape
        /// as of the last state update, not any edit made since.
        /// </summary>
        protected global::Geometry.Quad TransformedShape;

        public Quad()
        {
            // Both start as Quad.Empty until Expose, Copy, a keyframe or a corner edit sets Shape.
            Shape = global::Geometry.Quad.Empty;
            TransformedShape = global::Geometry.Quad.Empty;
        }

        public global::Geometry.Quad GetShape()
        {
            return Shape;
        }

        public void SetShape(global::Geometry.Quad shape)
        {
            // Setting an equal quad returns early, so no dirty flag is raised and no rebuild
            // follows.
            if (Shape == shape)
                return;
            Shape = shape;
            MarkDirty(256u);
        }

        public global::Geometry.Quad GetTransformedShape()
        {
            return TransformedShape;
        }

        public override string GetTypeName()
        {
            return db.StringTable.Get(8670);
        }

        /// <summary>
        /// The default size is 32 by 32.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            Shape.Assign(32f, 32f);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable other)
        {
            Quad quad = other as Quad;
            if (quad != null)
            {
                // The shape goes through SetShape before base.Copy, so the dirty flag is raised
                // only when the copied quad differs from the current one.
                SetShape(quad.GetShape());
            }
            return base.Copy(other);
        }

        public override Data2.ICopyable Clone()
        {
            return new Quad().Copy(this);
        }

        public override Animation.AnimationTrack CreateState()
        {
            return new Animation.TypedAnimationTrack<SizedElement>();
        }

        public override void ApplyState(Animation.Keyframe frame)
        {
            SizedElement element = frame as SizedElement;
            if (element != null)
            {
                // Only SizedElement keyframes change the shape. Other keyframe types leave it
                // alone and go straight to the base.
                SetShape(element.GetSize());
            }
            base.ApplyState(frame);
        }

        public override void WriteState(Animation.Keyframe frame)
        {
            SizedElement element = frame as SizedElement;
            if (element != null)
            {
                element.SetSize(GetShape());
            }
            base.WriteState(frame);
        }

        protected override void OnDraw(Core2.ShapeRenderer renderer)
        {
            // The fill is set from Layer before the world-space quad is drawn with WorldTint.
            renderer.SetFill(Layer);
            renderer.SetStroke(Core2.DrawMode.indexedgeom);
            renderer.DrawFilledQuad(TransformedShape, WorldTint);
        }

        protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
        {
            renderer.DrawQuadOutline(TransformedShape, color);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            UpdateTransformedShape();
        }

        public override bool AcceptsPoint(global::Geometry.Vector22 point)
        {
            return TransformedShape.Contains(point);
        }

        global::Geometry.Vector22 global::Geometry.ICornerPoints.GetElementAt(int index)
        {
            return Shape.GetCornerAt(index);
        }

        /// <summary>
        /// Marks dirty only when the corner really changes, so setting the same corner again does
        /// not rebuild the transform.
        /// </summary>
        void global::Geometry.ICornerPoints.SetElementAt(int index, global::Geometry.Vector22 point)
        {
            if (Shape.GetCornerAt(index) == point)
                return;
            Shape.SetCornerAt(index, point);
            MarkDirty(256u);
        }

        int global::Geometry.ICornerPoints.GetCount()
        {
            // The count is fixed at four whatever the shape's size, so valid corner indices run
            // from 0 to 3.
            return 4;
        }

        /// <summary>
        /// Rebuilds on the same flags as the textured mesh position pass. Bounds follow the
        /// transformed shape.
        /// </summary>
        protected void UpdateTransformedShape()
        {
            // These flags add up to 449, the same mask the polygon and polyline elements test. 256
            // is the flag that the shape setters above raise.
            if (IsDirty(256u | 128u | 64u | 1u))
            {
                // Bounds is refreshed in the same step as TransformedShape, so the two stay in
                // step.
                global::Geometry.Quad.Transform(out TransformedShape, WorldMatrix, ref Shape);
                Bounds = TransformedShape.GetBounds();
            }
        }
    }
}
