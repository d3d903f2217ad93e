/*
 * Wraps a link to a SlideCell entity and owns an animation track that the constructor creates and
 * registers as a child. SetTemplate copies into that same track instead of swapping the reference,
 * so the registered child stays the object the base class holds. The script attribute methods add
 * one named attribute after the base class's range and pass every other index down.
 */
using Links;
using Animation;
using db;
using Serialization;
using Data2;
using Beams;

namespace Appearance {
	public class NeuronList : EntityLink<SlideCell> {

		/// <summary>
		/// Created in the constructor and never reassigned in this class; it is only overwritten in
		/// place through Copy.
		/// </summary>
		protected AnimationTrack Template;
		//!< event handler, the connection of change status

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(76268) });
		#endregion

		public NeuronList() {
			Template = new TypedAnimationTrack<StyleState>();
			Add(Template);
		}

		#region PropertyAttributes (EXP5)
		public AnimationTrack GetTemplate() {
			return Template;
		}

		public void SetTemplate(AnimationTrack a) {
			Template.Copy(a);
		}
		#endregion

		public override ICopyable Copy(ICopyable a) {
			NeuronList b = a as NeuronList;
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			// The constructor builds a fresh track first, then Copy fills the rest from the source
			// through the base class.
			return new NeuronList().Copy(this);
		}

		#region Script
		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			// A name found at table position p maps to index ClickHandler + p; GetAttributeName
			// reverses this for indices in [ClickHandler, Last).
			if (type >= 0)
				return type + (int)NeuronListAttribute.ClickHandler;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)NeuronListAttribute.ClickHandler && a < (int)NeuronListAttribute.Last)
				return attributeNames.GetName(a - (int)NeuronListAttribute.ClickHandler);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)NeuronListAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			NeuronListAttribute type = (NeuronListAttribute)a;
			switch (type) {
				// This index is claimed here, so set, get and default checks for it never reach
				// the base class, and no value is read or written.
				case NeuronListAttribute.ClickHandler: {
					return true;
				}
				default: {
					return base.SetAttribute(a, b);
				}
			}
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			NeuronListAttribute type = (NeuronListAttribute)a;
			switch (type) {
				case NeuronListAttribute.ClickHandler: {
					return true;
				}
				default: {
					return base.GetAttribute(a, b);
				}
			}
		}

		public override bool IsDefaultAttribute(int a) {
			NeuronListAttribute type = (NeuronListAttribute)a;
			switch (type) {
				case NeuronListAttribute.ClickHandler: {
					return true;
				}
				default: {
					return base.IsDefaultAttribute(a);
				}
			}
		}
		#endregion
	}
}
