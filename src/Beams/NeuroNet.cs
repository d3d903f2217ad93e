/*
 * Runs a breadth-first signal wave through a network of neurons and their links when a neuron asks
 * to propagate. Neuron.OnDisengaged calls PropagateFrom, which starts RunWave; RunWave walks the
 * net in rings of growing depth, and ExpandWave crosses each output link to the neuron at its
 * other end. ApplySignal animates each link and UpdateFlags sets pressed and enabled state by
 * depth. The wave index stored on neurons and links is the shared visited mark, so each link is
 * animated and each neuron queued at most once per wave. The net also hosts a script container and
 * exposes one script attribute.
 */
using System;
using System.Collections.Generic;
using Model;
using Execution;
using Core2;
using App.Drawing;
using db;
using Serialization;
using Maze.Views;
using Data2;
using CellPhase = Beams.NeuronKind;

namespace Beams {

	public class NeuroNet : SchematicElement, IScriptable {

		public const string NeuronetClassName = "neuronet";

		/// <summary>
		/// Added as a child in Expose and searched by InvokeScriptFunction.
		/// </summary>
		protected ScriptContainer ScriptHost = new ScriptContainer();
		//!< script component

		#region ScriptClassAttributes
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(76036) });
		#endregion

		public NeuroNet() {
		}

        #region PropertyAttributes (EXP5)
		public override string GetTypeName() {
			return StringTable.pae(76016);
		}

		// Interface IScriptExposable

		public ScriptContainer ScriptModule {
			get { return ScriptHost; }
		}
		#endregion

		public override void Dispose() {
			base.Dispose();
		}

		public override void Expose() {
			// The script container is registered before the base exposes the element.
			Add(ScriptHost);
			base.Expose();
		}

		public override ICopyable Copy(ICopyable a) {
			NeuroNet d = a as NeuroNet;
			return base.Copy(a);
		}

		public override ICopyable Clone() {
			return new NeuroNet().Copy(this);
		}

		protected override void OnDrawWire(ShapeRenderer a, Color2 b) {
		}

		#region Script
		protected override void OnStateUpdate() {
			base.OnStateUpdate();
			ClearPending();
		}

		public override int GetAttributeIndex(string a) {
			int type = attributeNames.IndexOf(a);
			if (type >= 0)
				return type + (int)NeuroNetAttribute.Script;
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= (int)NeuroNetAttribute.Script && a < (int)NeuroNetAttribute.Last)
				return attributeNames.GetName(a - (int)NeuroNetAttribute.Script);
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return (int)NeuroNetAttribute.Last;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			NeuroNetAttribute type = (NeuroNetAttribute)a;
			switch (type) {
				case NeuroNetAttribute.Script: {
					return true;
				}
				default: {
					return base.SetAttribute(a, b);
				}
			}
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			NeuroNetAttribute type = (NeuroNetAttribute)a;
			switch (type) {
				case NeuroNetAttribute.Script: {
					return true;
				}
				default: {
					return base.GetAttribute(a, b);
				}
			}
		}

		public override bool IsDefaultAttribute(int a) {
			NeuroNetAttribute type = (NeuroNetAttribute)a;
			switch (type) {
				case NeuroNetAttribute.Script: {
					// The script attribute is never reported as default.
					return false;
				}
				default: {
					return base.IsDefaultAttribute(a);
				}
			}
		}

		public void PropagateFrom(Neuron a) {
			RunWave(a);
		}

		/// <summary>
		/// Returns false for a null or empty name or when no script of that name exists; otherwise
		/// it returns the result of calling the script with this net as receiver.
		/// </summary>
		protected bool InvokeScriptFunction(string a, params object[] theArgs) {
			if (string.IsNullOrEmpty(a))
				return false;
			Procedure aa = ScriptHost.FindScript(a);
			if (aa == null)
				return false;
			return StandardEvaluator.Instance.CallMethod((object)this, aa, theArgs);
		}

		protected void ClearPending() {
		}

		//! Start the propagation from this neuron as head.
		//! Two lists are used as wavefronts: the neurons reached in one step are expanded in the next step,
		//! until no new neuron is reached.
		protected bool RunWave(Neuron a) {
			List<Neuron> theWaveFront = new List<Neuron>(8);
			List<Neuron> theNextWaveFront = new List<Neuron>(8);
			int depth = 0;
			// start the regularized neuronet propagate algorithm
			a.SetWaveIndex(a.GetWaveIndex() + 1);
			a.SetIsSignalled(true);
			// The start neuron is flagged at depth 0, which makes it pressed and enabled if
			// signalled.
			UpdateFlags(a, depth);
			theWaveFront.Add(a);
			// After each swap the second list is the one just cleared, so the loop ends once a
			// ring adds no neuron.
			while (theWaveFront.Count > 0 || theNextWaveFront.Count > 0) {
				// Depth grows before expansion: neighbours of the start get depth 1, their
				// neighbours 2, and so on.
				depth = depth + 1;
				foreach (Neuron b in theWaveFront) {
					ExpandWave(theNextWaveFront, b, depth);
				}
				theWaveFront.Clear();
				// The lists are swapped rather than reallocated, so the ring just built becomes
				// the one expanded next.
				List<Neuron> c = theWaveFront;
				theWaveFront = theNextWaveFront;
				theNextWaveFront = c;
			}
			return true;
		}

		//! Passes the stimulus through the output slots of a neuron and adds the neurons reached on the other side to the next wavefront.
		protected bool ExpandWave(List<Neuron> theWaveFront, Neuron a, int b) {
			foreach (NeuronLinkView slot in a.GetCells()) {
				// Root output slot
				NeuronLink c = slot.LinkedEntity();
				if (c != null) {
					// Maps the slot's end to the opposite end of the link: style 0 gives 1, style
					// 1 gives 0.
					int e = ((short)slot.GetStyle() + (int)1) % 2;
					Neuron f = c.GetNeuron(e);
					// Get corresponding slot of the linked neuron (other side).
					if (f != null) {
						// The link's own index guards ApplySignal, so a link reached twice in the
						// same wave is animated once.
						if (c.GetIndex() != a.GetWaveIndex()) {
							ApplySignal(c, e, b);
							c.SetIndex(a.GetWaveIndex());
						}
						// Only neurons not yet stamped with this wave and behind a world-enabled
						// link are queued; stamping them keeps cycles from looping.
						if (f.GetWaveIndex() != a.GetWaveIndex() && c.IsWorldEnabled()) {
							// The link blocks the signal when its kind matches the end being
							// entered (Phase1 into end 1, Phase0 into end 0); the neuron is still
							// reached but unsignalled, otherwise it inherits the sender's signal.
							if ((e == 1 && c.Kind == CellPhase.Phase1) ||
								(e == 0 && c.Kind == CellPhase.Phase0)) {
								f.SetIsSignalled(false);
							}
							else {
								f.SetIsSignalled(a.GetIsSignalled());
							}
							f.SetWaveIndex(a.GetWaveIndex());
							UpdateFlags(f, b);
							theWaveFront.Add(f);
						}
					}
				}
			}
			return true;
		}

		protected void ApplySignal(NeuronLink a, int b, int g) {
			// Links reached at depth 0 or 1 are shown and flipped according to their phase; deeper
			// links only switch mode and play backward.
			if (g <= 1) {
				a.Visible = true;
				switch ((Direction)(short)b) {
					case Direction.Input0:
						// Flipped for Both or Phase1 kinds; forward playback starts only when the
						// value is not already 1.
						a.Flipped = a.Kind == CellPhase.Both || a.Kind == CellPhase.Phase1;
						if (!a.GetValue().Equals(1f)) {
							a.SetMode((App.Widgets.SliderOrientation)2);
							a.PlayForward();
						}
						break;
					case Direction.Input1:
						a.Flipped = a.Kind == CellPhase.Both || a.Kind == CellPhase.Phase0;
						if (!a.GetValue().Equals(1f)) {
							a.SetMode((App.Widgets.SliderOrientation)0);
							a.PlayForward();
						}
						break;
				}
				return;
			}
			// Deeper links play backward unless their value is already 0.
			switch ((Direction)(short)b) {
				case Direction.Input0:
					if (!a.GetValue().Equals(0f)) {
						a.SetMode((App.Widgets.SliderOrientation)2);
						a.PlayBackward();
					}
					break;
				case Direction.Input1:
					if (!a.GetValue().Equals(0f)) {
						a.SetMode((App.Widgets.SliderOrientation)0);
						a.PlayBackward();
					}
					break;
			}
		}

		protected void UpdateFlags(Neuron a, int b) {
			// Example: a signalled neuron at depth 0 is pressed and enabled, at depth 1 enabled
			// only, at depth 2 neither; an unsignalled neuron is neither at any depth.
			a.SetPressed(a.GetIsSignalled() && b == 0);
			a.SetEnabled(a.GetIsSignalled() && !(b > 1));
		}
		#endregion
	}
}
