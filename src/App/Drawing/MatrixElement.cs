/*
 * Keyframe for a variable-length set of 2D points, built on PivotRotation and stored as attribute
 * 12. The element keeps one Matrix instance for its whole life: setting, copying, reading and
 * interpolating all write into that instance instead of replacing the field. Through ICornerPoints
 * other code can read and edit the same points by index. An empty matrix counts as the default
 * attribute value.
 */
using Animation;
using Data2;
using Geometry;
using Serialization;
using System.Runtime.CompilerServices;
namespace App.Drawing {
    using Geometry = global::Geometry;
    /// <summary>
    /// Keyframe holding a variable-length point matrix at index 12. ICornerPoints exposes its
    /// points, and the count comes from GetCount.
    /// </summary>
    public class MatrixElement : PivotRotation, ICornerPoints {
        /// <summary>
        /// Assigned only in the constructor; GetMatrix returns this live instance, so changes made
        /// through it act on the element directly.
        /// </summary>
        protected Geometry.Matrix Matrix;
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8950)});
        public MatrixElement() {
            Matrix = new Geometry.Matrix();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Matrix GetMatrix() {
            return Matrix;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetMatrix(Geometry.Matrix value) {
            // Goes through CopyFrom on the existing instance rather than replacing the field, so
            // Matrix keeps referring to the same object.
            Matrix.CopyFrom(value);
        }
        public override void Dispose() {
            // The points are cleared before the base class disposes.
            Matrix.Clear();
            base.Dispose();
        }
        public override ICopyable Copy(ICopyable source) {
            MatrixElement other = source as MatrixElement;
            if (other != null) {
                this.SetMatrix(other.GetMatrix());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new MatrixElement().Copy(this);
        }
        public override bool Lerp(Keyframe left, Keyframe right, float t) {
            MatrixElement start = left as MatrixElement;
            MatrixElement end = right as MatrixElement;
            if (start != null && end != null) {
                // Blends only when both matrices report the same GetCount count. Otherwise it snaps to
                // the start key below t = 1 and to the end key at t = 1.
                if (start.GetMatrix().GetCount() == end.GetMatrix().GetCount()) {
                    // Interpolate writes the blended points into this element's own matrix, taking
                    // the two key matrices as inputs.
                    Geometry.Matrix.Interpolate(this.Matrix, start.GetMatrix(), end.GetMatrix(), t);
                } else if (t < 1f) {
                    this.Matrix.CopyFrom(start.GetMatrix());
                } else {
                    this.Matrix.CopyFrom(end.GetMatrix());
                }
            }
            return base.Lerp(left, right, t);
        }
        public override int GetAttributeIndex(string name) {
            int num = MatrixElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                // The single name maps to index 12; indices below 12 belong to PivotRotation, as
                // GetAttributeName shows.
                return num + 12;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index) {
            if (index < 12) {
                return base.GetAttributeName(index);
            }
            if (index < 13) {
                return MatrixElement.AttributeNames.GetName(index - 12);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount() {
            return 13;
        }
        public override bool SetAttribute(int index, AttributeReader reader) {
            if (index != 12) {
                return base.SetAttribute(index, reader);
            }
            // Reads into the existing matrix instead of creating a new one, keeping the same
            // instance just as SetMatrix does.
            Geometry.Matrix.ReadInto(reader, Matrix);
            return true;
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            if (index != 12) {
                return base.GetAttribute(index, writer);
            }
            Geometry.Matrix.WriteTo(writer, Matrix);
            return true;
        }
        public override bool IsDefaultAttribute(int index) {
            if (index != 12) {
                return base.IsDefaultAttribute(index);
            }
            // Only an empty matrix is default; any point makes the attribute non-default.
            return Matrix.GetCount() == 0;
        }
        Vector22 ICornerPoints.GetElementAt(int index) {
            // The ICornerPoints members forward to the matrix, so valid indices follow its current
            // count rather than a fixed four as in SizedElement.
            return Matrix.GetItemAt(index);
        }
        void ICornerPoints.SetElementAt(int index, Vector22 value) {
            Matrix.SetItemAt(index, value);
        }
        int ICornerPoints.GetCount() {
            return Matrix.GetCount();
        }
    }
}
