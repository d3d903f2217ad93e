/*
 * Coordinates a rotator's child parts: when added to a parent it sorts its children into cells,
 * elements, handles and buttons. RotatorHandle calls SelectHandle when its sequence player starts,
 * which leaves only that handle enabled among the buttons, and CompleteRotation when it stops,
 * which re-enables every button and runs the script named by RotatorName if every cell's bound
 * element shows its target index. The lists are rebuilt on each add to a parent and emptied on
 * dispose.
 */
using System.Collections.Generic;
using Model;
using Execution;
using App.Drawing;
using db;
using Serialization;
using Data2;
using Elements;

namespace Beams {
	public class Rotator : SchematicElement, IScriptable {

		public const string RotatorTypeKey = "rotator";

		protected ScriptContainer ScriptHost = new ScriptContainer();
		//!< script component

		protected List<RotatorCell> Cells;
		//!< cell links

		protected List<RotatorElement> Elements;
		//!< element links

		protected List<RotatorHandle> Handles;
		//!< handle links

		protected List<ButtonWidget> Parts;
		//!< button links

		protected string RotatorName;
		//!< name of the script function run when all cells are aligned

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(76182) });
		#endregion

		public Rotator() {
			// The lists start empty here and are filled only in OnAddedToParent.
			Cells = new List<RotatorCell>();
			Elements = new List<RotatorElement>();
			Handles = new List<RotatorHandle>();
			Parts = new List<ButtonWidget>();
			RotatorName = string.Empty;
		}

		#region PropertyAttributes (EXP5)
		public override string GetTypeName() {
			return StringTable.pae(76164);
		}

		// Interface IScriptExposable

		public ScriptContainer ScriptModule {
			get { return ScriptHost; }
		}

		public string GetRotatorName() {
			return RotatorName;
		}

		public void SetRotatorName(string a) {
			RotatorName = a;
		}
		#endregion

		public override void Dispose() {
			base.Dispose();
			// The lists are cleared after base disposal, dropping the references they hold.
			Cells.Clear();
			Elements.Clear();
			Handles.Clear();
			Parts.Clear();
		}

		public override void Expose() {
			Add(ScriptHost);
			base.Expose();
			SetRotatorName(string.Empty);
		}

		public override ICopyable Copy(ICopyable a) {
			Rotator b = a as Rotator;
			if (b != null) {
				SetRotatorName(b.RotatorName);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			return new Rotator().Copy(this);
		}

		public override void OnAddedToParent() {
			base.OnAddedToParent();
			// Clearing first means a repeated add to a parent rebuilds the lists instead of
			// appending duplicates.
			Cells.Clear();
			Elements.Clear();
			Handles.Clear();
			Parts.Clear();
			// Each test is independent, so a child of several of these types lands in every
			// matching list.
			ForEachChild(delegate(SceneNode a) {
				RotatorCell a2 = a as RotatorCell;
				if (a2 != null) {
					Cells.Add(a2);
				}
				RotatorElement b = a as RotatorElement;
				if (b != null) {
					Elements.Add(b);
				}
				RotatorHandle a3 = a as RotatorHandle;
				if (a3 != null) {
					Handles.Add(a3);
				}
				ButtonWidget ado = a as ButtonWidget;
				if (ado != null) {
					Parts.Add(ado);
				}
			});
		}

		#region Script
		protected override void OnStateUpdate() {
			base.OnStateUpdate();
			Tick();
		}

		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			if (type >= 0)
				return type + (int)RotatorAttribute.StageName;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)RotatorAttribute.StageName && a < (int)RotatorAttribute.Last)
				return attributeNames.GetName(a - (int)RotatorAttribute.StageName);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)RotatorAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			RotatorAttribute type = (RotatorAttribute)a;
			switch (type) {
				case RotatorAttribute.StageName: {
					// Written straight to the field, the same effect as SetRotatorName.
					RotatorName = ReaderExtensions.ReadString(b);
					return true;
				}
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			RotatorAttribute type = (RotatorAttribute)a;
			switch (type) {
				case RotatorAttribute.StageName: {
					b.Write(RotatorName);
					return true;
				}
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a) {
			RotatorAttribute type = (RotatorAttribute)a;
			switch (type) {
				case RotatorAttribute.StageName: {
					return string.IsNullOrEmpty(RotatorName);
				}
			}
			return base.IsDefaultAttribute(a);
		}

		protected void Tick() {
		}

		/// <summary>
		/// Disables all buttons except the specified handle.
		/// </summary>
		public void SelectHandle(RotatorHandle a) {
			foreach (ButtonWidget ado in Parts) {
				// Every button is disabled first and the chosen handle enabled last, so the handle
				// stays enabled even when it is also in Parts.
				ado.SetEnabledOverride(false);
			}
			a.SetEnabledOverride(true);
		}

		/// <summary>
		/// Enables all buttons again and runs the script when all cells are aligned.
		/// </summary>
		public void CompleteRotation(RotatorHandle a) {
			foreach (ButtonWidget ado in Parts) {
				ado.SetEnabledOverride(true);
			}
			if (AllCellsAligned()) {
				// Runs with no arguments, and only when alignment holds right after the buttons
				// are re-enabled.
				ScriptHost.RunScript(this, RotatorName, new object[0]);
			}
		}

		protected bool AllCellsAligned() {
			// Starts true, so an empty cell list counts as aligned.
			bool flag = true;
			// No early exit: every cell's UpdateState runs even after a mismatch has been found.
			for (int i = 0, a = Cells.Count; i < a; i++) {
				RotatorCell b = Cells[i];
				if (b == null) {
					flag = false; continue;
				}
				b.UpdateState();
				RotatorElement theElement = b.GetElement();
				// Example: targets 0 and 2 with elements at 0 and 2 give true; a missing element
				// gives false, and a cell still at the default target int.MinValue fails unless
				// its element's index is also int.MinValue.
				if (theElement == null || theElement.GetElementIndex() != b.GetTargetIndex()) {
					flag = false;
				}
			}
			return flag;
		}
		#endregion
	}
}
