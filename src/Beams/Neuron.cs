/*
 * Models one clickable neuron in a NeuroNet: on release it starts a propagation wave through its
 * parent net, and it carries the per-wave state, a wave index and a signalled flag, that the net
 * reads and writes. Its output slots resolve to link entities during state update, and each
 * resolved link is told which of its two ends this neuron occupies, which is how
 * NeuroNet.ExpandWave finds the neuron at the other end. When its world-enabled state changes
 * during an update, it runs the script named by Label2 with the new state.
 */
namespace Beams {
	using Links;
	using Core2;
	using App.Drawing;
	using Input;
	using Maze.Views;
	using Serialization;
	using Data2;
	using Geometry;
	using db;

	public class Neuron : ButtonWidget {

		public const string NeuronTypeKey = "neuron";

		protected string Label2;
		//!< name of the script function run when the enabled state changes

		protected ChildList<NeuronLink, NeuronLinkView> Cells = new ChildList<NeuronLink, NeuronLinkView>(2048u);
		//!< output slots

		protected int WaveIndex;
		//!< index of the last propagation wave that reached this neuron

		protected bool IsSignalled;
		//!< whether the propagation reaching this neuron carries the signal

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(75952), StringTable.pae(75970) });
		#endregion

		public Neuron() {
			Label2 = string.Empty;
		}

		#region PropertyAttributes (EXP5)
		public string GetLabel2() {
			return Label2;
		}

		public void SetLabel2(string a) {
			Label2 = a;
		}

		public ChildList<NeuronLink, NeuronLinkView> GetCells() {
			return Cells;
		}

		public int GetWaveIndex() {
			return WaveIndex;
		}

		public void SetWaveIndex(int a) {
			WaveIndex = a;
		}

		public bool GetIsSignalled() {
			return IsSignalled;
		}

		public void SetIsSignalled(bool a) {
			IsSignalled = a;
		}
		#endregion

		public override string GetTypeName() {
			return StringTable.pae(75936);
		}

		public override void Expose() {
			Add(Cells);
			base.Expose();
			// These resets match the defaults IsDefaultAttribute reports for base visibility and
			// Label2; wave index and signal also start cleared.
			SelfVisibleFlag.Base = false;
			Label2 = string.Empty;
			WorldEnabled = false;
			WaveIndex = 0;
			IsSignalled = false;
		}

		public override ICopyable Copy(ICopyable a) {
			// Only Label2 is copied here; the wave index and signal flag are per-run state and are
			// not copied.
			Neuron b = a as Neuron;
			if (b != null) {
				SetLabel2(b.Label2);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			return new Neuron().Copy(this);
		}

		#region Script
		protected override void OnStateUpdate() {
			// Captured before the update chain so a change made by it can be detected.
			bool eyeOpen = WorldEnabled;
			UpdateWorldState();
			RefreshGeometry();
			UpdateTransformedShape();
			UpdatePressState();
			RefreshFromSources();
			RelinkCells();
			// The script runs only on a change, with the new enabled value as its single argument.
			if (eyeOpen != WorldEnabled) {
				InvokeScript();
			}
		}

		protected override void OnDraw(ShapeRenderer a) {
			base.OnDraw(a);
		}

		public override void OnDisengaged(PointerEvent a, Vector22 b) {
			base.OnDisengaged(a, b);
			NeuroNet n = GetParent() as NeuroNet;
			// Propagation starts only from an enabled neuron that is not pressed after the base
			// handler has run.
			if (n != null && WorldEnabled && !PressedFlag) {
				n.PropagateFrom(this);
			}
		}

		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			if (type >= 0)
				return type + (int)NeuronAttribute.NeuronValue;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)NeuronAttribute.NeuronValue && a < (int)NeuronAttribute.Last)
				return attributeNames.GetName(a - (int)NeuronAttribute.NeuronValue);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)NeuronAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			NeuronAttribute type = (NeuronAttribute)a;
			switch (type) {
				case NeuronAttribute.NeuronValue: {
					// The value attribute is the pressed state itself.
					SetPressed(ReaderExtensions.ReadBool(b));
					return true;
				}
				case NeuronAttribute.ModuleName: {
					SetLabel2(ReaderExtensions.ReadString(b));
					return true;
				}
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			NeuronAttribute type = (NeuronAttribute)a;
			switch (type) {
				case NeuronAttribute.NeuronValue: {
					b.Write(GetPressed());
					return true;
				}
				case NeuronAttribute.ModuleName: {
					b.Write(Label2);
					return true;
				}
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a) {
			NeuronAttribute type = (NeuronAttribute)a;
			switch (type) {
				case NeuronAttribute.NeuronValue: {
					return !PressedFlag;
				}
				case NeuronAttribute.ModuleName: {
					return string.IsNullOrEmpty(Label2);
				}
				default: {
					AttributeKind type1 = (AttributeKind)a;
					// The base visibility flag counts as default while off, matching what Expose
					// sets.
					if (type1 == AttributeKind.Base) {
						return !SelfVisibleFlag.Base;
					}
					return base.IsDefaultAttribute(a);
				}
			}
		}

		protected override void RaiseMoved() {
			base.RaiseMoved();
			// Moving the neuron marks every linked link dirty with bit 32768.
			foreach (NeuronLinkView slot in Cells) {
				if (slot.LinkedEntity() != null) {
					(slot.LinkedEntity()).MarkDirty(32768u);
				}
			}
		}

		protected void InvokeScript() {
			// ! call the component script
			ScriptHost.RunScript(this, Label2, new object[] { WorldEnabled });
		}

		protected void RelinkCells() {
			// Runs only while dirty bit 2048 is set; the slot list was constructed with the same
			// value.
			if ((dirtyFlags & 2048u) != 0u) {
				SceneObject ithis = GetParent() as SceneObject;
				if (ithis != null) {
					foreach (NeuronLinkView aslot in Cells) {
						// Each slot resolves against the parent scene object, not this neuron.
						aslot.Resolve(ithis);
						// The slot's style is this neuron's end of the link; ExpandWave later
						// reads the opposite end.
						if (aslot.LinkedEntity() != null) {
							(aslot.LinkedEntity()).SetNeuron((short)aslot.GetStyle(), this);
						}
					}
				}
			}
		}
		#endregion
	}
}
