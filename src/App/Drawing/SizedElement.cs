/*
 * Keyframe that gives PivotRotation a quad size, stored as attribute 12 and interpolated between
 * keys. Each override handles its own field or index and then defers to the base, the same pattern
 * AlphaElement and AnchorElement follow when they place their own attribute at 13. Through
 * ICornerPoints the quad's four corners can be read and set by index 0 to 3.
 */
using Animation;
using Data2;
using Geometry;
using Serialization;
using System.Runtime.CompilerServices;
namespace App.Drawing {
    using Geometry = global::Geometry;
    public class SizedElement : PivotRotation, ICornerPoints {
        protected Geometry.Quad Size;
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8794)});
        public SizedElement() {
            Size = Geometry.Quad.Empty;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Quad GetSize() {
            return Size;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSize(Geometry.Quad value) {
            Size = value;
        }
        public override void Expose() {
            base.Expose();
            // Expose resets the size to 32 by 32 through Assign. The Geometry.Quad.Empty value set in
            // the constructor applies only until then.
            Size.Assign(32, 32);
        }
        public override ICopyable Copy(ICopyable source) {
            SizedElement other = source as SizedElement;
            if (other != null) {
                this.SetSize(other.GetSize());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new SizedElement().Copy(this);
        }
        public override bool Lerp(Keyframe left, Keyframe right, float t) {
            SizedElement start = left as SizedElement;
            SizedElement end = right as SizedElement;
            if (start != null && end != null) {
                // Writes the blended quad straight into this key's Size from the two keys' sizes;
                // when either key is not a SizedElement, Size stays as it is while base.Lerp still
                // runs.
                Geometry.Quad.Interpolate(out this.Size, ref start.Size, ref end.Size, t);
            }
            return base.Lerp(left, right, t);
        }
        public override int GetAttributeIndex(string name) {
            int num = SizedElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                // The single name maps to 12, the index just above PivotRotation's range, which is
                // why subclasses start at 13.
                return num + 12;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index) {
            if (index < 12) {
                return base.GetAttributeName(index);
            }
            if (index < 13) {
                return SizedElement.AttributeNames.GetName(index - 12);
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
            // The quad is read from the stream and replaces Size as a whole through SetSize.
            this.SetSize(Geometry.Quad.ReadFrom(reader));
            return true;
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            if (index != 12) {
                return base.GetAttribute(index, writer);
            }
            Geometry.Quad.WriteTo(writer, Size);
            return true;
        }
        public override bool IsDefaultAttribute(int index) {
            if (index != 12) {
                return base.IsDefaultAttribute(index);
            }
            // Size is never reported as default, so even the 32 by 32 size from Expose counts as
            // non-default.
            return false;
        }
        Vector22 ICornerPoints.GetElementAt(int index) {
            // Corner reads and writes act on Size directly, with GetCount fixing the range at four
            // corners.
            return Size.GetCornerAt(index);
        }
        void ICornerPoints.SetElementAt(int index, Vector22 value) {
            Size.SetCornerAt(index, value);
        }
        int ICornerPoints.GetCount() {
            return 4;
        }
    }
}
