/*
 * Image widget that runs a script when pressed, and that counts as hit only where its image is
 * visibly opaque. A hit needs the base widget hit first; HitsAxisGuide then maps the point with an
 * affine matrix solved from three rendered vertices and samples the image alpha there. Its three
 * string settings are copied, reset to empty by Expose, and stored as attributes 10 to 12.
 */
using App.Drawing;
using Core2;
using Data2;
using Execution;
using Geometry;
using Input;
using Model;
using Serialization;

namespace Beams
{
	public class Lever : ImageWidget, IScriptable
	{
		public const string LeverKind = "ho";
		
		/// <summary>
		/// Object script's module.
		/// </summary>
		protected ScriptContainer Script = new ScriptContainer();
		
		protected string GroupKey = string.Empty;
		protected string HintTarget = string.Empty;
		protected string PressScript = string.Empty;
		
		public ScriptContainer ScriptModule { get { return Script; } }
		
		public string GetGroupKey()
		{
			return GroupKey;
		}
		
		public void SetGroupKey(string a)
		{
			GroupKey = a;
		}
		
		public string GetHintTarget()
		{
			return HintTarget;
		}
		
		public void SetHintTarget(string a)
		{
			HintTarget = a;
		}
		
		public string GetPressScript()
		{
			return PressScript;
		}
		
		public void SetPressScript(string a)
		{
			PressScript = a;
		}
		
		public override string GetTypeName()
		{
			return LeverKind;
		}
		
		public override void Expose()
		{
			Add(Script);
			
			base.Expose();
			
			// Locked and selectable start off, which IsDefaultAttribute treats as the default.
			LockedFlag.Base = false;
			SelectableFlag.Base = false;
			
			SetGroupKey(string.Empty);
			
			SetHintTarget(string.Empty);
			SetPressScript(string.Empty);
		}
		
		public override ICopyable Copy(ICopyable src)
		{
			var lever = src as Lever;
			if (lever != null)
			{
				SetGroupKey(lever.GroupKey);
				SetHintTarget(lever.HintTarget);
				SetPressScript(lever.PressScript);
			}
			
			return base.Copy(src);
		}
		
		public override ICopyable Clone()
		{
			return (new Lever()).Copy(this);
		}
		
		public override bool AcceptsPoint(Vector22 point)
		{
			if (!base.AcceptsPoint(point))
			{
				return false;
			}
			
			return HitsAxisGuide(point);
		}
		
		public override void OnEngaged(PointerEvent meta, Vector22 point)
		{
			// The base press handling runs before the visibility change and the script.
			base.OnEngaged(meta, point);
			
			// On press the lever hides itself and runs its press script, and only while it is
			// enabled in the world.
			if (WorldEnabled)
			{
				SetSelfVisible(false);
				Script.RunScript(this, PressScript, new object[0]);
			}
		}
		
		/// <summary>
		/// Names take ids 10 to 12 after the base class's ids; the count 13 is 10 plus these 3.
		/// </summary>
		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] {
			"script",
			"evtCltEnter",
			"evtCltExit"
			});
		
		public override int GetAttributeIndex(string name)
		{
			int i = AttributeNames.IndexOf(name);
			if (i >= 0)
				return i + 10;
			return base.GetAttributeIndex(name);
		}
		
		public override string GetAttributeName(int id)
		{
			if (id >= 10 && id < 13)
				return AttributeNames.GetName(id - 10);
			return base.GetAttributeName(id);
		}
		
		public override int GetAttributeCount()
		{
			return 13;
		}
		
		public override bool SetAttribute(int id, AttributeReader r)
		{
			switch ((LeverAttribute)id)
			{
				case LeverAttribute.groupKey:
					GroupKey = r.ReadString();
					return true;
					
				case LeverAttribute.hintTarget:
					HintTarget = r.ReadString();
					return true;
					
				case LeverAttribute.pressScript:
					PressScript = r.ReadString();
					return true;
					
			}
			return base.SetAttribute(id, r);
		}
		
		public override bool GetAttribute(int id, AttributeWriter w)
		{
			switch ((LeverAttribute)id)
			{
				case LeverAttribute.groupKey:
					w.Write(GroupKey);
					return true;
					
				case LeverAttribute.hintTarget:
					w.Write(HintTarget);
					return true;
					
				case LeverAttribute.pressScript:
					w.Write(PressScript);
					return true;
					
			}
			return base.GetAttribute(id, w);
		}
		
		public override bool IsDefaultAttribute(int id)
		{
			switch ((LeverAttribute)id)
			{
				case LeverAttribute.groupKey:
					// Compared with == rather than an empty check, so a null key counts as
					// non-default.
					return GroupKey == string.Empty;
					
				case LeverAttribute.hintTarget:
					return string.IsNullOrEmpty(HintTarget);
					
				case LeverAttribute.pressScript:
					return string.IsNullOrEmpty(PressScript);
					
			}
			switch ((AttributeKind)id)
			{
				case AttributeKind.Locked:
					return !LockedFlag.Base;
					
				case AttributeKind.Selectable:
					return !SelectableFlag.Base;
					
			}
			return base.IsDefaultAttribute(id);
		}
		
		/// <summary>
		/// Solves an affine matrix relating the origin and unit axes to vertices 0, 1 and 3 of the
		/// rendered quad. The point is mapped through it and then tested against the image. The
		/// rented matrix goes back to the pool whether or not the solve succeeded, and a failed
		/// solve is a miss.
		/// </summary>
		public bool HitsAxisGuide(Vector22 p)
		{
			if (ImageTexture == null)
			{
				return false;
			}
			
			Matrix3x3 m = AffineSolver.RentMatrix();
			Vector22[] axes = new Vector22[] { AxisVectors.Origin, AxisVectors.UnitX, AxisVectors.UnitY };
			Vector22[] edges = new Vector22[] { Renderer.GetVertex0().AsPoint(), Renderer.GetVertex1().AsPoint(), Renderer.GetVertex3().AsPoint() };
			
			bool hit = false;
			if (AffineSolver.ComputeAffine(m, axes, edges))
			{
				hit = IsNearSurface((Matrix2)m * p);
			}
			AffineSolver.ReturnMatrix(m);
			
			return hit;
		}
		
		public bool IsNearSurface(Vector22 p)
		{
			if (ImageTexture == null || ImageTexture.Image() == null)
			{
				return false;
			}
			
			var sampler = ImageTexture.Image() as Interpolator;
			
			if (sampler == null)
			{
				return false;
			}
			
			// A point is opaque enough only above 5% alpha, so e.g. a sample with 0.03 alpha is a
			// miss.
			return sampler.ComputeFromPoint(p).AlphaFraction() > 0.05f;
		}
	}
}
