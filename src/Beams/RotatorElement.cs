/*
 * Holds the integer element index that RotatorCell compares with its target index, both when it
 * binds this element and when Rotator checks alignment. The index is saved as one script
 * attribute, copied by Copy and Clone, and reset by Expose. The local matrix turns the image by
 * the negated Angle.
 */
using App.Drawing;
using db;
using Serialization;
using Data2;

namespace Beams {
	/// <summary>
	/// Image that moves between rotator cells; its element index is compared with each cell's
	/// target index.
	/// </summary>
	public class RotatorElement : ImageWidget {

		public const string RotatorElementTypeKey = "rotator.element";

		/// <summary>
		/// An unset index equals an unset cell target, since both are int.MinValue, so such a pair
		/// counts as matching.
		/// </summary>
		protected int ElementIndex;
		//!< value

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(76150) });
		#endregion

		public RotatorElement() {
			// int.MinValue marks an element with no index and is treated as default on save.
			ElementIndex = int.MinValue;
		}

		#region PropertyAttributes (EXP5)
		public int GetElementIndex() {
			return ElementIndex;
		}

		public void SetElementIndex(int a) {
			ElementIndex = a;
		}
		#endregion

		public override string GetTypeName() {
			return StringTable.pae(76116);
		}

		public override void Expose() {
			base.Expose();
			// Reset after the base Expose, so an exposed element has no index until one is set or
			// loaded.
			SetElementIndex(int.MinValue);
		}

		public override ICopyable Copy(ICopyable a) {
			RotatorElement b = a as RotatorElement;
			if (b != null) {
				SetElementIndex(b.ElementIndex);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			return new RotatorElement().Copy(this);
		}

		#region Script
		protected override void UpdateLocalMatrix() {
			// Angle is 0 right after a cell binds this element, so that case skips the rotation;
			// during playback RotatorHandle.AdvanceRotation copies the handle's Angle here.
			if (Angle != 0.0f) {
				// Negative angle turns the image against the handle's angle before the base matrix
				// is built.
				LocalMatrix.SetRotation(-Angle);
			}
			base.UpdateLocalMatrix();
		}

		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			// The local table has one name, so position 0 maps to Step.
			if (type >= 0)
				return type + (int)RotatorElementAttribute.Step;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)RotatorElementAttribute.Step && a < (int)RotatorElementAttribute.Last)
				return attributeNames.GetName(a - (int)RotatorElementAttribute.Step);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)RotatorElementAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			RotatorElementAttribute type = (RotatorElementAttribute)a;
			switch (type) {
				case RotatorElementAttribute.Step: {
					// Same effect as SetElementIndex, which has no side effects.
					ElementIndex = ReaderExtensions.ReadInt32(b);
					return true;
				}
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			RotatorElementAttribute type = (RotatorElementAttribute)a;
			switch (type) {
				case RotatorElementAttribute.Step: {
					b.Write(ElementIndex);
					return true;
				}
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a) {
			RotatorElementAttribute type = (RotatorElementAttribute)a;
			switch (type) {
				case RotatorElementAttribute.Step: {
					// An unset index counts as default, so it is not written out.
					return ElementIndex == int.MinValue;
				}
			}
			return base.IsDefaultAttribute(a);
		}
		#endregion
	}
}
