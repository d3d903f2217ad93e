/*
 * Keyframe holding two unsigned frame indices on top of SizedElement's size. LayerElement's
 * ApplyState reads them and its WriteState fills them. Lerp blends both indices between
 * neighbouring keys, and Copy and Clone duplicate them before passing to the base class. The
 * attribute methods answer only their two local slots and forward every other index down the
 * chain. Expose resets both to zero, which is also what IsDefaultAttribute treats as default.
 */
using Animation;
using Components;
using Data2;
using Serialization;
using System.Runtime.CompilerServices;
namespace App.Drawing {
    /// <summary>
    /// Keyframe for LayerElement tracks. OffsetX is the primary frame and OffsetY is the secondary
    /// frame, at indices 13 and 14.
    /// </summary>
    internal class OffsetElement : SizedElement {
        protected uint OffsetX;
        protected uint OffsetY;
        /// <summary>
        /// The first name maps to index 13 (OffsetX) and the second to 14 (OffsetY), so table order
        /// fixes the serialized layout.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8894), db.StringTable.pae(8922)});
        public OffsetElement() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public uint GetOffsetX() {
            return OffsetX;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetOffsetX(uint value) {
            OffsetX = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public uint GetOffsetY() {
            return OffsetY;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetOffsetY(uint value) {
            OffsetY = value;
        }
        /// <summary>
        /// Both indices return to zero after the base reset, so an exposed key points both images
        /// at frame 0.
        /// </summary>
        public override void Expose() {
            base.Expose();
            OffsetX = 0u;
            OffsetY = 0u;
        }
        /// <summary>
        /// Local fields are copied before base.Copy runs. A source that is not an OffsetElement
        /// leaves the offsets as they were.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            OffsetElement other = source as OffsetElement;
            if (other != null) {
                this.SetOffsetX(other.OffsetX);
                this.SetOffsetY(other.OffsetY);
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new OffsetElement().Copy(this);
        }
        /// <summary>
        /// When either neighbour is not an OffsetElement, both offsets keep their current values
        /// and only the base fields blend.
        /// </summary>
        public override bool Lerp(Keyframe left, Keyframe right, float t) {
            OffsetElement start = left as OffsetElement;
            OffsetElement end = right as OffsetElement;
            if (start != null && end != null) {
                // For example, 0 to 10 at t = 0.5 gives 5.
                this.SetOffsetX(EasingMath.Lerp(start.OffsetX, end.OffsetX, t));
                this.SetOffsetY(EasingMath.Lerp(start.OffsetY, end.OffsetY, t));
            }
            return base.Lerp(left, right, t);
        }
        /// <summary>
        /// For example, the second name is at position 1 and maps to 1 + 13 = 14.
        /// </summary>
        public override int GetAttributeIndex(string name) {
            int num = OffsetElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                return num + 13;
            }
            return base.GetAttributeIndex(name);
        }
        /// <summary>
        /// Only 13 and 14 are local. Indices 0 to 12 and 15 and up go to SizedElement.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (index < 13) {
                return base.GetAttributeName(index);
            }
            if (index < 15) {
                return OffsetElement.AttributeNames.GetName(index - 13);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount() {
            // Two slots past SizedElement's 13. Count and offsets must change together.
            return 15;
        }
        /// <summary>
        /// Both values are read as UInt32, matching the uint that GetAttribute writes for each
        /// slot.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
            case 13:
                this.SetOffsetX(ReaderExtensions.ReadUInt32(reader));
                return true;
            case 14:
                this.SetOffsetY(ReaderExtensions.ReadUInt32(reader));
                return true;
            default:
                return base.SetAttribute(index, reader);
            }
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
            case 13:
                writer.Write(OffsetX);
                return true;
            case 14:
                writer.Write(OffsetY);
                return true;
            default:
                return base.GetAttribute(index, writer);
            }
        }
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
            case 13:
                // Zero is the default, matching Expose.
                return OffsetX == 0u;
            case 14:
                return OffsetY == 0u;
            default:
                return base.IsDefaultAttribute(index);
            }
        }
    }
}
