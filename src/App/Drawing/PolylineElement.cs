/*
 * Holds an editable list of points in local space and keeps a world-space copy, RenderPoints, for
 * drawing and bounds. Point changes arrive through SetPoints, the ICornerPoints element setter or
 * an animation keyframe carrying a MatrixElement, and each path marks dirty bit 256 after an
 * inequality check. OnStateUpdate first lets the base class refresh WorldMatrix.
 * UpdateRenderPoints then transforms the points into RenderPoints and recomputes Bounds from them.
 */
using Animation;
using Core2;
using Data2;
using Geometry;
using Serialization;
using System.Runtime.CompilerServices;
namespace App.Drawing
{
    /// <summary>
    /// Polyline board item class.
    /// </summary>
    public class PolylineElement : SchematicElement, ICornerPoints
    {
        public const string KindName = "polyline";
        protected Matrix Points = new Matrix();
        /// <summary>
        /// World-space copy of Points, rewritten by UpdateRenderPoints and drawn by OnDrawWire.
        /// </summary>
        protected Matrix RenderPoints = new Matrix();
        /// <summary>
        /// Its one name answers for attribute index 10, just past the base class's indexes, which
        /// is why GetAttributeCount returns 11.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            db.StringTable.pae(8434)
        });
        public PolylineElement()
        {
        }
        /// <summary>
        /// Gets the line path.
        /// </summary>
        [SpecialName]
        public Matrix GetPoints()
        {
            return Points;
        }
        /// <summary>
        /// Sets the line path.
        /// </summary>
        [SpecialName]
        public void SetPoints(Matrix value)
        {
            // A change marks bit 256, which both UpdateRenderPoints and ConductorElement's rebuild
            // include in their masks.
            if (Points != value)
            {
                Points.CopyFrom(value);
                MarkDirty(256u);
            }
        }
        [SpecialName]
        public Matrix GetRenderPoints()
        {
            return RenderPoints;
        }
        public override string GetTypeName()
        {
            return db.StringTable.pae(8414);
        }
        public override void Dispose()
        {
            base.Dispose();
            Points.Clear();
        }
        public override void Expose()
        {
            base.Expose();
            // A fresh polyline is a single segment from (-10, -10) to (10, 10).
            Points.Resize(2);
            Points.SetItemAt(0, new Vector22(-10f, -10f));
            Points.SetItemAt(1, new Vector22(10f, 10f));
        }
        public override ICopyable Copy(ICopyable source)
        {
            PolylineElement polyline = source as PolylineElement;
            if (polyline != null)
            {
                SetPoints(polyline.GetPoints());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone()
        {
            return new PolylineElement().Copy(this);
        }
        /// <summary>
        /// Keyframes for this element carry its points as a MatrixElement, which ApplyState reads
        /// and WriteState fills.
        /// </summary>
        public override AnimationTrack CreateState()
        {
            return new TypedAnimationTrack<MatrixElement>();
        }
        public override void ApplyState(Keyframe properties)
        {
            MatrixElement matrixElement = properties as MatrixElement;
            if (matrixElement != null)
            {
                // Going through SetPoints means a keyframe marks bit 256 only when it passes the
                // change check; the base then applies its transform values.
                SetPoints(matrixElement.GetMatrix());
            }
            base.ApplyState(properties);
        }
        public override void WriteState(Keyframe properties)
        {
            MatrixElement matrixElement = properties as MatrixElement;
            if (matrixElement != null)
            {
                matrixElement.SetMatrix(GetPoints());
            }
            base.WriteState(properties);
        }
        protected override void OnDrawWire(ShapeRenderer paint, Color2 color)
        {
            // Replaces the base outline instead of adding to it.
            paint.DrawPath(RenderPoints, color);
        }
        protected override void OnStateUpdate()
        {
            // RefreshGeometry in the base runs first so WorldMatrix is current before the points
            // are transformed.
            base.OnStateUpdate();
            UpdateRenderPoints();
        }
        public override bool AcceptsPoint(Vector22 pt)
        {
            return false;
        }
        public override int GetAttributeIndex(string name)
        {
            int num = AttributeNames.IndexOf(name);
            if (num >= 0)
            {
                return num + 10;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index)
        {
            if (index >= 10 && index < 11)
            {
                return AttributeNames.GetName(index - 10);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            return 11;
        }
        public override bool SetAttribute(int index, AttributeReader source)
        {
            PolylineAttribute attribute = (PolylineAttribute)index;
            if (attribute == PolylineAttribute.Points)
            {
                return true;
            }
            return base.SetAttribute(index, source);
        }
        public override bool GetAttribute(int index, AttributeWriter dest)
        {
            PolylineAttribute attribute = (PolylineAttribute)index;
            if (attribute == PolylineAttribute.Points)
            {
                return true;
            }
            return base.GetAttribute(index, dest);
        }
        public override bool IsDefaultAttribute(int index)
        {
            PolylineAttribute attribute = (PolylineAttribute)index;
            if (attribute == PolylineAttribute.Points)
            {
                return true;
            }
            return base.IsDefaultAttribute(index);
        }
        Vector22 ICornerPoints.GetElementAt(int index)
        {
            return Points.GetItemAt(index);
        }
        void ICornerPoints.SetElementAt(int index, Vector22 value)
        {
            // Same change rule as SetPoints, applied to one point.
            if (Points.GetItemAt(index) != value)
            {
                Points.SetItemAt(index, value);
                MarkDirty(256u);
            }
        }
        int ICornerPoints.GetCount()
        {
            return Points.GetCount();
        }
        /// <summary>
        /// Updates render path of the polyline.
        /// </summary>
        protected void UpdateRenderPoints()
        {
            // 449 is 256 for point edits plus 128, 64 and 1, so moving this element or its parent
            // also re-projects the points.
            if (IsDirty(449u))
            {
                Matrix.TransformInto(RenderPoints, WorldMatrix, Points);
                // This replaces the point-sized Bounds that RaiseResized assigned during the base
                // update.
                Bounds = RenderPoints.GetBounds();
            }
        }
    }
}
