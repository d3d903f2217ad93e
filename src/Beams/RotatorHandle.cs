/*
 * Drives one rotator handle across the playback of its sequence player: on start it offsets the
 * linked cells' elements by the handle's facing and locks every other rotator button, while synced
 * it copies the handle's angle onto those elements, and on stop it moves element names one cell
 * along and hands control back to the parent Rotator. Cells are links to RotatorCell entities that
 * RefreshCells resolves against the parent scene object when dirty bit 256 is set. The name shift
 * makes each affected RotatorCell rebind to its new element on its next update, and
 * Rotator.CompleteRotation then checks alignment. IsForward picks the direction of the shift.
 */
using System;
using Links;
using Animation;
using App.Drawing;
using db;
using Serialization;
using Data2;

namespace Beams {

	public class RotatorHandle : SchematicElement {

		public const string RotatorHandleTypeKey = "rotator.handle";

		protected ChildList<RotatorCell, EntityLink<RotatorCell>> Cells = new ChildList<RotatorCell, EntityLink<RotatorCell>>(256u);
		//!< table of cells

		protected bool IsForward = true;
		//!< rotator direction

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(76246) });
		#endregion

		#region PropertyAttributes (EXP5)
		public RotatorHandle() {
		}

		public ChildList<RotatorCell, EntityLink<RotatorCell>> GetCells() {
			return Cells;
		}

		public bool GetIsForward() {
			return IsForward;
		}

		public void SetIsForward(bool a) {
			IsForward = a;
		}

		public Rotator GetRotator() {
			return GetParent() as Rotator;
		}
		#endregion

		public override string GetTypeName() {
			return StringTable.pae(76214);
		}

		public override void Expose() {
			Add(Cells);
			base.Expose();
			// Marks the cell links dirty so the first state update resolves them.
			MarkDirty(256u);
			SetIsForward(true);
		}

		public override ICopyable Copy(ICopyable a) {
			RotatorHandle b = a as RotatorHandle;
			if (b != null) {
				SetIsForward(b.IsForward);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			return new RotatorHandle().Copy(this);
		}

		#region Script
		protected override void OnStateUpdate() {
			base.OnStateUpdate();
			RefreshCells();
		}

		protected override void OnHostStarted(SequencePlayer a) {
			base.OnHostStarted(a);
			// All three host callbacks skip handles without cells; ShiftCells reads the first and
			// last items and relies on this guard.
			if (Cells.Count != 0) {
				RotateElements();
			}
		}

		protected override void OnHostStopped(SequencePlayer a) {
			base.OnHostStopped(a);
			if (Cells.Count != 0) {
				ShiftCells();
			}
		}

		protected override void OnHostSynced(SequencePlayer a) {
			base.OnHostSynced(a);
			if (Cells.Count != 0) {
				AdvanceRotation();
			}
		}

		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			if (type >= 0)
				return type + (int)RotatorHandleAttribute.Circular;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)RotatorHandleAttribute.Circular && a < (int)RotatorHandleAttribute.Last)
				return attributeNames.GetName(a - (int)RotatorHandleAttribute.Circular);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)RotatorHandleAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			RotatorHandleAttribute type = (RotatorHandleAttribute)a;
			switch (type) {
				case RotatorHandleAttribute.Circular: {
					IsForward = ReaderExtensions.ReadBool(b);
					return true;
				}
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			RotatorHandleAttribute type = (RotatorHandleAttribute)a;
			switch (type) {
				case RotatorHandleAttribute.Circular: {
					b.Write(IsForward);
					return true;
				}
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a) {
			RotatorHandleAttribute type = (RotatorHandleAttribute)a;
			switch (type) {
				case RotatorHandleAttribute.Circular: {
					// Forward is the default, matching the field initializer and Expose.
					return IsForward;
				}
			}
			return base.IsDefaultAttribute(a);
		}

		protected void RefreshCells() {
			if (IsDirty(256u)) {
				SceneObject ithis = GetParent() as SceneObject;
				if (ithis != null) {
					// Links resolve against the parent scene object rather than this handle.
					Cells.SetOwnerOnItems(ithis);
				}
			}
		}

		protected void RotateElements() {
			for (int a = Cells.Count, i = 0; i < a; i++) {
				RotatorCell a2 = Cells.ItemAt(i).LinkedEntity();
				if (a2 != null && a2.GetElement() != null) {
					// The shift is the difference between the handle's world facing and the
					// element's; the origin is then reapplied.
					a2.GetElement().SetShift(GetWorldFacing() - a2.GetElement().GetWorldFacing());
					a2.GetElement().SetOrigin(a2.GetElement().GetOrigin());
				}
			}
			Rotator a3 = GetRotator();
			if (a3 != null) {
				// Locks all other rotator buttons for the duration of the turn.
				a3.SelectHandle(this);
			}
		}

		protected void AdvanceRotation() {
			// Angles are copied only while the director is playing.
			if (Director.IsPlay) {
				for (int a = Cells.Count, i = 0; i < a; i++) {
					RotatorCell a2 = Cells.ItemAt(i).LinkedEntity();
					if (a2 != null && a2.GetElement() != null) {
						a2.GetElement().SetAngle(Angle);
					}
				}
			}
		}

		protected void ShiftCells() {
			int a = Cells.Count;
			RotatorCell a2;
			string text;
			int i;
			RotatorCell b;
			RotatorCell c;
			string text2;
			int j;
			RotatorCell a3;
			RotatorCell b2;
			// Forward example: names [A,B,C] become [C,A,B]; the last name is saved, each cell
			// takes its left neighbour's name walking down from the end, and the first cell gets
			// the saved one.
			if (IsForward) {
				a2 = Cells.ItemAt(a - 1).LinkedEntity();
				text = ((a2 != null) ? a2.GetElementName() : string.Empty);
				// With a single cell the loop is skipped and the cell gets its own name back,
				// which SetElementName ignores.
				for (i = a - 1; i > 0; i--) {
					b = Cells.ItemAt(i - 1).LinkedEntity();
					c = Cells.ItemAt(i).LinkedEntity();
					if (c != null) {
						// A null neighbour passes an empty name, which leaves the receiving cell
						// unbound.
						c.SetElementName((b != null) ? b.GetElementName() : string.Empty);
					}
				}
				a2 = Cells.ItemAt(0).LinkedEntity();
				if (a2 != null) {
					a2.SetElementName(text);
				}
			} else {
				// Backward example: [A,B,C] become [B,C,A]; the first name is saved, each cell
				// takes its right neighbour's name walking up, and the last cell gets the saved
				// one.
				a3 = Cells.ItemAt(0).LinkedEntity();
				text2 = ((a3 != null) ? a3.GetElementName() : string.Empty);
				for (j = 1; j < a; j++) {
					b2 = Cells.ItemAt(j - 1).LinkedEntity();
					a3 = Cells.ItemAt(j).LinkedEntity();
					if (b2 != null) {
						b2.SetElementName((a3 != null) ? a3.GetElementName() : string.Empty);
					}
				}
				a3 = Cells.ItemAt(a - 1).LinkedEntity();
				if (a3 != null) {
					a3.SetElementName(text2);
				}
			}
			Rotator rotator = GetRotator();
			if (rotator != null) {
				// Re-enables the buttons and runs the rotator script if every cell now matches its
				// target.
				rotator.CompleteRotation(this);
			}
		}
		#endregion
	}
}
