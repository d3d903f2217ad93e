/*
 * Provides a base renderer whose public Draw methods can map geometry through a stored transform
 * and then pass it to protected virtual hooks, which do nothing here and are meant to be
 * overridden. When UseTransform is set, each Draw method converts Transform to Matrix2 and passes
 * the mapped shape on. Transformed items are written into scratch objects owned by the renderer,
 * so a hook must not keep them after the call returns. Outlines, polygons, circles, ellipses and
 * paths all break down into DrawSegment calls. Text is laid out into a reused list of clip regions
 * that is then drawn item by item, while Attach and Dispose add and remove the viewport change
 * subscription.
 */
namespace Core2
{
    public class ShapeRenderer
    {
        protected BlendState Fill;
        protected DrawMode Stroke;
        protected ContextBase Surface;
        protected Geometry.Matrix3x3 Transform;
        protected bool UseTransform;
        protected Viewport2.DisplayViewport Source;
        /// <summary>
        /// Reused by DrawText on every call and cleared first, so regions left from an earlier
        /// string are not drawn again.
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.ClipRegion> ClipList;
        /// <summary>
        /// Scratch targets for transformed items; each transformed DrawItem overwrites them, so the
        /// object a hook receives changes on the next call.
        /// </summary>
        protected Geometry2.Quad ScratchShape;
        protected Geometry2.CornerQuad ScratchBuffer;

        /// <summary>
        /// Unit circle at the origin approximated by 36 points, built once and only read
        /// afterwards; DrawCircle and DrawEllipse map it into CircleOutline.
        /// </summary>
        protected static readonly Geometry.PointList CircleTemplate;

        /// <summary>
        /// Output buffer for the mapped circle points; because it is static, every DrawCircle and
        /// DrawEllipse call on any renderer overwrites it.
        /// </summary>
        protected static readonly Geometry.PointList CircleOutline;
        protected ShapeRenderer(Viewport2.DisplayViewport a)
        {
            // Transform starts as a fresh matrix and only affects drawing once
            // SetUseTransform(true) is called.
            Transform = new Geometry.Matrix3x3(true);
            ClipList = new Enumerators.ReusableList<Geometry2.ClipRegion>(32);
            ScratchShape = new Geometry2.Quad();
            ScratchBuffer = new Geometry2.CornerQuad();
            Source = a;
        }
        static ShapeRenderer()
        {
            CircleTemplate = new Geometry.Circle(Geometry.Vector22.Zero, 1f).ToPolygon(36);
            CircleOutline = new Geometry.PointList(36);
        }
        public BlendState GetFill()
        {
            return Fill;
        }
        /// <summary>
        /// OnFillChanged only runs when the value differs, and it is the base hook that stores it;
        /// an override that skips the base call leaves GetFill returning the old value.
        /// </summary>
        public void SetFill(BlendState a)
        {
            if (Fill != a)
            {
                OnFillChanged(a);
            }
        }
        public DrawMode GetStroke()
        {
            return Stroke;
        }
        /// <summary>
        /// Same rule as SetFill: the value is stored by OnStrokeChanged, which is only called on a
        /// change.
        /// </summary>
        public void SetStroke(DrawMode a)
        {
            if (Stroke != a)
            {
                OnStrokeChanged(a);
            }
        }
        public ContextBase GetSurface()
        {
            return Surface;
        }
        public Geometry.Matrix3x3 GetTransform()
        {
            return Transform;
        }
        public bool IsUseTransform()
        {
            return UseTransform;
        }
        public void SetUseTransform(bool a)
        {
            UseTransform = a;
        }
        public virtual void Attach()
        {
            Source.Changed += OnSourceEvent;
        }
        public virtual void Dispose()
        {
            // Unsubscribes before Source is cleared, so the handler removed is the one Attach
            // added to this viewport.
            Source.Changed -= OnSourceEvent;
            Source = null;
            ClipList.Dispose();
            Surface = null;
        }
        public virtual void OnSourceEvent(Viewport2.DisplayViewport a, Viewport2.ViewportChange b)
        {
        }
        public virtual bool ApplySurface(ContextBase a)
        {
            // The base version only records the context and returns false; the parameterless
            // overload passes null here.
            Surface = a;
            return false;
        }
        public virtual void OnBeginDraw()
        {
        }
        public virtual void OnFillChanged(BlendState a)
        {
            Fill = a;
        }
        public virtual void OnStrokeChanged(DrawMode a)
        {
            Stroke = a;
        }
        protected virtual void OnDrawSegment(Geometry.Vector22 a, Geometry.Vector22 b, Color2 g)
        {
        }
        protected virtual void OnDrawRect(Geometry.Rect2 a, Color2 b)
        {
        }
        protected virtual void OnDrawQuad(Geometry.Quad a, Color2 b)
        {
        }
        protected virtual void OnDrawFilledRect(Geometry.Rect2 a, Color2 b)
        {
        }
        protected virtual void OnDrawFilledQuad(Geometry.Quad a, Color2 b)
        {
        }
        protected virtual void OnDrawItem(Geometry2.ClipRegion a)
        {
        }
        protected virtual void OnDrawItem(Geometry2.Quad a)
        {
        }
        protected virtual void OnDrawItem(Geometry2.CornerQuad a)
        {
        }
        public void DrawSegment(Geometry.Vector22 a, Geometry.Vector22 b, Color2 g)
        {
            if (UseTransform)
            {
                OnDrawSegment((Geometry.Matrix2)Transform * a, (Geometry.Matrix2)Transform * b, g);
                return;
            }
            OnDrawSegment(a, b, g);
        }
        /// <summary>
        /// With a transform the rectangle may no longer be axis-aligned, so the mapped result goes
        /// to OnDrawQuad instead of OnDrawRect.
        /// </summary>
        public void DrawRect(Geometry.Rect2 a, Color2 b)
        {
            if (UseTransform)
            {
                OnDrawQuad((Geometry.Matrix2)Transform * a, b);
                return;
            }
            OnDrawRect(a, b);
        }
        public void DrawQuad(Geometry.Quad a, Color2 b)
        {
            if (UseTransform)
            {
                OnDrawQuad((Geometry.Matrix2)Transform * a, b);
                return;
            }
            OnDrawQuad(a, b);
        }
        /// <summary>
        /// As in DrawRect, a transformed rectangle is drawn through the quad hook, here
        /// OnDrawFilledQuad.
        /// </summary>
        public void DrawFilledRect(Geometry.Rect2 a, Color2 b)
        {
            if (UseTransform)
            {
                OnDrawFilledQuad((Geometry.Matrix2)Transform * a, b);
                return;
            }
            OnDrawFilledRect(a, b);
        }
        public void DrawFilledQuad(Geometry.Quad a, Color2 b)
        {
            if (UseTransform)
            {
                OnDrawFilledQuad((Geometry.Matrix2)Transform * a, b);
                return;
            }
            OnDrawFilledQuad(a, b);
        }
        /// <summary>
        /// The transformed region is exported into ScratchShape, so the hook receives a Quad rather
        /// than a ClipRegion; ClipRegion.ExportTo sets the corner order.
        /// </summary>
        public void DrawItem(Geometry2.ClipRegion a)
        {
            if (UseTransform)
            {
                Geometry2.ClipRegion.ExportTo(ScratchShape, Transform, a);
                OnDrawItem(ScratchShape);
                return;
            }
            OnDrawItem(a);
        }
        public void DrawItem(Geometry2.Quad a)
        {
            if (UseTransform)
            {
                Geometry2.Quad.Transform(ScratchShape, (Geometry.Matrix2)Transform, a);
                OnDrawItem(ScratchShape);
                return;
            }
            OnDrawItem(a);
        }
        public void DrawItem(Geometry2.CornerQuad a)
        {
            if (UseTransform)
            {
                Geometry2.CornerQuad.Transform(ScratchBuffer, Transform, a);
                OnDrawItem(ScratchBuffer);
                return;
            }
            OnDrawItem(a);
        }
        public bool ApplySurface()
        {
            return ApplySurface((ContextBase)null);
        }
        public void DrawList(Enumerators.ReusableList<Geometry2.ClipRegion> theList)
        {
            // The count is read once before the loop, so items added to the list by a hook during
            // drawing are not visited.
            for (int a = theList.GetCount(), b = 0; b < a; b++)
            {
                DrawItem(theList.GetAt(b));
            }
        }
        public void DrawList(Enumerators.ReusableList<Geometry2.Quad> theList)
        {
            for (int a = theList.GetCount(), b = 0; b < a; b++)
            {
                DrawItem(theList.GetAt(b));
            }
        }
        public void DrawList(Enumerators.ReusableList<Geometry2.CornerQuad> theList)
        {
            for (int a = theList.GetCount(), b = 0; b < a; b++)
            {
                DrawItem(theList.GetAt(b));
            }
        }
        public void DrawQuadOutline(Geometry.Quad a, Color2 b)
        {
            DrawSegment(a.corner0, a.corner1, b);
            DrawSegment(a.corner1, a.corner2, b);
            DrawSegment(a.corner2, a.corner3, b);
            DrawSegment(a.corner3, a.corner0, b);
        }
        public void DrawPolygon(Geometry.PointList a, Color2 b)
        {
            // The modulo closes the outline: three points give segments 0-1, 1-2 and 2-0. An empty
            // list draws nothing, and a single point draws one zero-length segment from the point
            // to itself.
            for (int g = a.Count, o = 0; o < g; o++)
            {
                DrawSegment(a[o], a[(o + 1) % g], b);
            }
        }
        public void DrawCircle(Geometry.Vector22 a, float b, Color2 g)
        {
            // Scaling the unit template by b and moving it to a gives a circle of radius b around
            // a. The rented matrix goes back to the pool before drawing, because only the filled
            // CircleOutline is still needed.
            Geometry.Matrix3x3 o = Geometry.AffineSolver.RentMatrix().SetIdentity();
            o.Scale(b, b);
            o.Translate(a.X, a.Y);
            Geometry.PointList.TransformInto(CircleOutline, o, CircleTemplate);
            Geometry.AffineSolver.ReturnMatrix(o);
            DrawPolygon(CircleOutline, g);
        }
        public void DrawEllipse(Geometry.Vector22 a, float b, float g, Color2 o)
        {
            // Same steps as DrawCircle, but scaled by b horizontally and g vertically.
            Geometry.Matrix3x3 r = Geometry.AffineSolver.RentMatrix().SetIdentity();
            r.Scale(b, g);
            r.Translate(a.X, a.Y);
            Geometry.PointList.TransformInto(CircleOutline, r, CircleTemplate);
            Geometry.AffineSolver.ReturnMatrix(r);
            DrawPolygon(CircleOutline, o);
        }
        public void DrawPath(Geometry.Matrix a, Color2 b)
        {
            // Open path of Count - 1 segments joining consecutive points with no closing segment;
            // fewer than two points draw nothing.
            for (int g = a.GetCount() - 1, o = 0; o < g; o++)
            {
                DrawSegment(a.GetItemAt(o), a.GetItemAt(o + 1), b);
            }
        }
        public void DrawText(Geometry.Bounds a, string b, FontAsset g, Color2 o, Alignment r, VerticalAlignment x, bool y)
        {
            // Capacity is raised to the string length before layout fills the list, and the
            // regions are drawn through DrawList, so the current transform applies to each one. A
            // null string throws at b.Length before anything is drawn.
            ClipList.Clear();
            ClipList.SetCapacity(b.Length);
            Data.TextLayoutEngine.LayoutWrappedText(ClipList, (Geometry.Rect2)a, b, g, o, r, x, 0, y);
            DrawList(ClipList);
        }
    }
}
