/*
 * Binds one rotator cell to a RotatorElement found by name and records the element index the cell
 * expects. Changing the name sets dirty bit 2048; on the next state update BindElement looks the
 * element up from the root if the current binding no longer matches, snaps it to the cell's origin
 * with zero shift and angle, and sets its item index from whether it already shows the target.
 * Rotator.AllCellsAligned reads the bound element and target, and RotatorHandle.ShiftCells moves
 * names between cells, which triggers rebinding.
 */
using App.Drawing;
using db;
using Serialization;
using Data2;
using Geometry;

namespace Beams {
	public class RotatorCell : SchematicElement {

		public const string RotatorCellTypeKey = "rotator.cell";

		protected RotatorElement Element;
		//!< bound element

		protected string ElementName;
		//!< name of the bound element

		protected int TargetIndex;
		//!< index the bound element must show

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(76084), StringTable.pae(76102) });
		#endregion

		public RotatorCell() {
			ElementName = string.Empty;
			// int.MinValue marks no target; IsDefaultAttribute treats exactly this value as
			// default.
			TargetIndex = int.MinValue;
		}

		#region PropertyAttributes (EXP5)
		public RotatorElement GetElement() {
			return Element;
		}

		public void SetElement(RotatorElement a) {
			Element = a;
		}

		public string GetElementName() {
			return ElementName;
		}

		public void SetElementName(string a) {
			// Only a real change raises the dirty bit, so assigning the same name causes no
			// rebind.
			if (ElementName != a) { ElementName = a; MarkDirty(2048u); }
		}

		public int GetTargetIndex() {
			return TargetIndex;
		}

		public void SetTargetIndex(int a) {
			// Unlike the name, changing the target does not mark the cell dirty.
			TargetIndex = a;
		}
		#endregion

		public override string GetTypeName() {
			return StringTable.pae(76056);
		}

		public override void Dispose() {
			base.Dispose();
			// Drops the element reference after base disposal.
			Element = null;
		}

		public override void Expose() {
			base.Expose();
			SetElementName(string.Empty);
			SetTargetIndex(int.MinValue);
		}

		public override ICopyable Copy(ICopyable a) {
			RotatorCell b = a as RotatorCell;
			if (b != null) {
				// Going through the setter marks the copy dirty when the name differs, so it binds
				// on its first update.
				SetElementName(b.ElementName);
				SetTargetIndex(b.TargetIndex);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			return new RotatorCell().Copy(this);
		}

		#region Script
		protected override void OnStateUpdate() {
			base.OnStateUpdate();
			BindElement();
		}

		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			if (type >= 0)
				return type + (int)RotatorCellAttribute.ModuleName;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)RotatorCellAttribute.ModuleName && a < (int)RotatorCellAttribute.Last)
				return attributeNames.GetName(a - (int)RotatorCellAttribute.ModuleName);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)RotatorCellAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			RotatorCellAttribute type = (RotatorCellAttribute)a;
			switch (type) {
				case RotatorCellAttribute.ModuleName: {
					SetElementName(ReaderExtensions.ReadString(b));
					return true;
				}
				case RotatorCellAttribute.Step: {
					TargetIndex = ReaderExtensions.ReadInt32(b);
					return true;
				}
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			RotatorCellAttribute type = (RotatorCellAttribute)a;
			switch (type) {
				case RotatorCellAttribute.ModuleName: {
					b.Write(ElementName);
					return true;
				}
				case RotatorCellAttribute.Step: {
					b.Write(TargetIndex);
					return true;
				}
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a) {
			RotatorCellAttribute type = (RotatorCellAttribute)a;
			switch (type) {
				case RotatorCellAttribute.ModuleName: {
					return string.IsNullOrEmpty(ElementName);
				}
				case RotatorCellAttribute.Step: {
					return TargetIndex == int.MinValue;
				}
			}
			return base.IsDefaultAttribute(a);
		}

		public bool IsBound() {
			// True when both are unset, or when the bound element's key equals the name; a null
			// element with a non-empty name, or a key mismatch after a rename, is unbound.
			return Element == null && string.IsNullOrEmpty(ElementName) || Element != null && Element.GetKey() == ElementName;
		}

		protected void BindElement() {
			if (IsDirty(2048u) && !IsBound()) {
				// The lookup replaces the element, with null when nothing under the root has that
				// name.
				Element = Root.FindDescendantByName<RotatorElement>(ElementName);
				if (Element != null) {
					Element.SetOrigin(Origin);
					Element.SetShift(Vector22.Zero);
					Element.SetAngle(0f);
					// Item index 1 when the element already shows the target index, 0 otherwise;
					// element index 3 with target 3 gives 1.
					Element.SetItemIndex((uint)(Element.GetElementIndex() == TargetIndex ? 1 : 0));
					Element.ForEachChild();
				}
			}
		}
		#endregion
	}
}
