/*
 * Keyframe element that adds one float, Alpha, on top of SizedElement's size and exposes it as
 * attribute 13 for copying, interpolation and serialization. Each override handles its own field
 * or index and then defers to the base class, so Alpha is copied or blended before the base fields
 * are. Expose resets Alpha to 0, the same value IsDefaultAttribute treats as default.
 */
using Animation;
using Components;
using Data2;
using Serialization;
using System;
using System.Runtime.CompilerServices;
namespace App.Drawing {
    public class AlphaElement : SizedElement {
        protected float Alpha;
        /// <summary>
        /// Holds the one attribute name; IndexOf and GetName work on positions in this table, and
        /// those positions are shifted by 13 to form attribute indices.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8970)});
        public AlphaElement() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetAlpha() {
            return Alpha;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetAlpha(float value) {
            Alpha = value;
        }
        public override void Expose() {
            base.Expose();
            Alpha = 0f;
        }
        public override ICopyable Copy(ICopyable source) {
            AlphaElement other = source as AlphaElement;
            if (other != null) {
                this.SetAlpha(other.GetAlpha());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new AlphaElement().Copy(this);
        }
        public override bool Lerp(Keyframe left, Keyframe right, float t) {
            AlphaElement start = left as AlphaElement;
            AlphaElement end = right as AlphaElement;
            // Alpha is blended only when both keys are AlphaElement; otherwise it keeps its
            // current value, while base.Lerp still runs on the inherited fields.
            if (start != null && end != null) {
                this.Alpha = EasingMath.Lerp(start.GetAlpha(), end.GetAlpha(), t);
            }
            return base.Lerp(left, right, t);
        }
        public override int GetAttributeIndex(string name) {
            // A name found at table position 0 maps to index 13, just past the 13 indices of the
            // base; an unknown name gives a negative IndexOf and falls through to the base lookup.
            int num = AlphaElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                return num + 13;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index) {
            // Indices below 13 belong to the base, 13 is the alpha name, and anything from 14 up
            // is passed back to the base.
            if (index < 13) {
                return base.GetAttributeName(index);
            }
            if (index < 14) {
                return AlphaElement.AttributeNames.GetName(index - 13);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount() {
            return 14;
        }
        public override bool SetAttribute(int index, AttributeReader reader) {
            if (index != 13) {
                return base.SetAttribute(index, reader);
            }
            this.SetAlpha(ReaderExtensions.ReadSingle(reader));
            return true;
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            if (index != 13) {
                return base.GetAttribute(index, writer);
            }
            writer.Write(this.Alpha);
            return true;
        }
        public override bool IsDefaultAttribute(int index) {
            if (index != 13) {
                return base.IsDefaultAttribute(index);
            }
            return this.Alpha.Equals(0f);
        }
    }
}
