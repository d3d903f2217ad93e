/*
 * Models meshing gears inside a box and spreads a driver gear's turn through the gear train. When
 * a gear is pressed, its parent GearBox frees the gear's pivot. When it is released, the box seats
 * it on the nearest free pivot and links it to touching neighbours, or sends it back home. During
 * state updates, a driver pushes its angle change through its GearLinks. Other gears search the
 * train for a driver and fire engaged and spinning scripts. Dirty flags carry the work: setters
 * and events raise them, and ApplyDirtyFlags or ApplyState acts on them.
 */
using App.Drawing;
using Animation;
using Core2;
using Data2;
using Elements;
using Execution;
using Gearing;
using Geometry;
using Input;
using Links;
using Model;
using Serialization;
using System;
using System.Collections.Generic;

namespace Beams
{
	/// <summary>
	/// A circular scene element whose center is Origin; its hit area, drawn outline and bounds all
	/// follow Radius.
	/// </summary>
	public class Gear : SchematicElement, IScriptable
	{
		public const string KindName = "gear";
		
		protected ScriptContainer Script = new ScriptContainer();
		/// <summary>
		/// Position the gear goes back to when it is released away from every free pivot; AddGear
		/// keeps it while the gear is re-inserted as a child.
		/// </summary>
		protected Vector22 HomePosition;
		protected float Radius = 16;
		protected bool IsDriver;
		/// <summary>
		/// Sign of the driver's first turn, 0 until one is seen; ApplyDirtyFlags uses it to unwrap
		/// angle jumps across a full turn.
		/// </summary>
		protected int Direction;
		protected bool IsFixed;
		/// <summary>
		/// Key of the pivot the gear is seated on, with empty meaning loose; SnapGear sets it and
		/// AddGear clears it.
		/// </summary>
		protected string AxisName = string.Empty;
		protected string OnEngaged2 = string.Empty;
		protected string OnReleased = string.Empty;
		protected string OnStarted = string.Empty;
		protected string OnStopped = string.Empty;
		protected string OnMeshed = string.Empty;
		protected string OnUnmeshed = string.Empty;
		
		protected bool IsDragging;
		/// <summary>
		/// DragOffset is the press point minus the origin in parent space, so the gear keeps its
		/// grip offset instead of jumping to the pointer.
		/// </summary>
		protected Vector22 DragOffset;
		/// <summary>
		/// Holds the inverse of the parent's world matrix, captured at press and reused for every
		/// move of the same drag.
		/// </summary>
		protected Matrix3x3 LocalFrame = new Matrix3x3();
		protected Vector22 Anchor;
		/// <summary>
		/// Last reported states; RefreshEngagement runs scripts only when a new result differs from
		/// these.
		/// </summary>
		protected bool IsEngaged2;
		protected bool IsSpinning;
		/// <summary>
		/// Angle at the previous rotation check, so only the change since then is passed on.
		/// </summary>
		protected float LastAngle;
		
		// Connected gear train holds a link to gear unit which make it easy to locate them.
		protected ChildList<Gear, GearLink> Links = new ChildList<Gear, GearLink>(512u);
		/// <summary>
		/// Scratch list shared by rotation propagation and the driver search, cleared before each
		/// pass; a gear already in it is not entered again, which ends loops in the train.
		/// </summary>
		protected List<Gear> Visited = new List<Gear>(32);
		
		/// <summary>
		/// Get Script.
		/// </summary>
		public ScriptContainer ScriptModule { get { return Script; } }
		
		public float GetRadius()
		{
			return Radius;
		}
		
		/// <summary>
		/// Marks flag 256 only on a real change; 449 contains 256, so ApplyDirtyFlags rebuilds the
		/// bounds for the new radius.
		/// </summary>
		public void SetRadius(float a)
		{
			if (Radius != a)
			{
				Radius = a;
				MarkDirty(256u);
			}
		}
		
		public bool GetIsDriver()
		{
			return IsDriver;
		}

		public void SetIsDriver(bool a)
		{
			IsDriver = a;
		}
		
		public bool GetIsFixed()
		{
			return IsFixed;
		}

		public void SetIsFixed(bool a)
		{
			IsFixed = a;
		}
		
		public string GetAxisName()
		{
			return AxisName;
		}
		
		public void SetAxisName(string a)
		{
			AxisName = a;
		}
		
		public Vector22 GetHomePosition()
		{
			return HomePosition;
		}
		
		public void SetHomePosition(Vector22 a)
		{
			HomePosition = a;
		}
		
		public string GetOnEngaged()
		{
			return OnEngaged2;
		}

		public void SetOnEngaged(string a)
		{
			OnEngaged2 = a;
		}
		
		public string GetOnReleased()
		{
			return OnReleased;
		}
		
		public void SetOnReleased(string a)
		{
			OnReleased = a;
		}
		
		public string GetOnStarted()
		{
			return OnStarted;
		}
		
		public void SetOnStarted(string a)
		{
			OnStarted = a;
		}
		
		public string GetOnStopped()
		{
			return OnStopped;
		}

		public void SetOnStopped(string a)
		{
			OnStopped = a;
		}
		
		public string GetOnMeshed()
		{
			return OnMeshed;
		}
		
		public void SetOnMeshed(string a)
		{
			OnMeshed = a;
		}
		
		public string GetOnUnmeshed()
		{
			return OnUnmeshed;
		}

		public void SetOnUnmeshed(string a)
		{
			OnUnmeshed = a;
		}

		public bool HasAxisName()
		{
			return !string.IsNullOrEmpty(AxisName);
		}
		
		public ChildList<Gear, GearLink> GetLinks()
		{
			return Links;
		}
		
		/// <summary>
		/// Circle at Origin, used by the box for pivot overlap tests.
		/// </summary>
		public Circle GetCircle()
		{
			return new Circle(Origin, Radius);
		}
		
		
		public override string GetTypeName()
		{
			return KindName;
		}
		
		/// <summary>
		/// Registers the script and link list, then restores every gear default; SetRadius(16)
		/// raises no flag on a fresh gear because the field already starts at 16.
		/// </summary>
		public override void Expose()
		{
			Add(Script);
			Add(Links);
			
			base.Expose();
			
			// Locked and selectable start off, which IsDefaultAttribute treats as the default.
			LockedFlag.Base = false;
			SelectableFlag.Base = false;
			
			// Default Gear Info
			SetHomePosition(Vector22.Zero);
			SetRadius(16.0f);
			SetIsDriver(false);
			SetIsFixed(false);
			SetAxisName(string.Empty);
			SetOnEngaged(string.Empty);
			SetOnReleased(string.Empty);
			SetOnStarted(string.Empty);
			SetOnStopped(string.Empty);
			SetOnMeshed(string.Empty);
			SetOnUnmeshed(string.Empty);
			LastAngle = 0f;
		}
		
		/// <summary>
		/// A Gear source has its settings copied through the setters (so a radius change marks
		/// dirty); any source then goes to the base copy.
		/// </summary>
		public override ICopyable Copy(ICopyable src)
		{
			var gear = src as Gear;
			if (gear != null)
			{
				SetHomePosition(gear.HomePosition);
				SetRadius(gear.Radius);
				SetIsDriver(gear.IsDriver);
				SetIsFixed(gear.IsFixed);
				SetAxisName(gear.AxisName);
				SetOnEngaged(gear.OnEngaged2);
				SetOnReleased(gear.OnReleased);
				SetOnStarted(gear.OnStarted);
				SetOnStopped(gear.OnStopped);
				SetOnMeshed(gear.OnMeshed);
				SetOnUnmeshed(gear.OnUnmeshed);
			}
			
			return base.Copy(src);
		}
		
		public override ICopyable Clone()
		{
			return (new Gear()).Copy(this);
		}
		
		protected override void OnFixedUpdate(float dt)
		{
			base.OnFixedUpdate(dt);
		}
		
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			
			// Runs after the base update, so each state pass acts on the flags raised since the
			// last one.
			ApplyDirtyFlags();
		}
		
		protected override void OnDrawWire(ShapeRenderer lines, Color2 color)
		{
			lines.DrawCircle(GetWorldFacing(), Radius, color);
		}
		
		public override bool AcceptsPoint(Vector22 point)
		{
			// Strict squared-distance test around the world center; e.g. radius 16 and an offset
			// of (10, 12) gives 244 < 256, a hit, while (0, 16) gives 256, a miss.
			return (point - GetWorldFacing()).LengthSquared() < (Radius * Radius);
		}
		
		protected override void OnHostStarted(SequencePlayer player)
		{
			base.OnHostStarted(player);
			// Start and stop both mark the neighbours with flag 1024, so they re-run
			// RefreshEngagement and pick up the player's new state.
			InvalidateLinks();
		}
		
		protected override void OnHostStopped(SequencePlayer player)
		{
			base.OnHostStopped(player);
			InvalidateLinks();
		}
		
		public override void OnEngaged(PointerEvent meta, Vector22 point)
		{
			var parent = GetParent() as SceneObject;
			if (parent != null)
			{
				// Pointer points are in world space; the inverse parent matrix maps them into the
				// parent space that Origin uses.
				parent.GetWorldPosition().TryInvert(LocalFrame);
			}
			else
			{
				LocalFrame.SetIdentity();
			}
			
			Vector22 local = (Matrix2)LocalFrame * point;
			DragOffset = local - GetOrigin();
			
			IsDragging = true;
			
			// Pressing a gear inside a box lifts it off its pivot and marks the pivots it would
			// block before the drag begins.
			var box = GetParent() as GearBox;
			if (box != null)
			{
				box.AddGear(this);
			}
			
			base.OnEngaged(meta, point);
		}
		
		public override void OnRedirected(Vector22 point)
		{
			base.OnDirected(point);
			
			// Moves apply only during a drag that began in OnEngaged.
			if (IsDragging)
			{
				var box = GetParent() as GearBox;
				Vector22 pos = (Matrix2)LocalFrame * point - DragOffset;
				
				if (box != null)
				{
					Bounds bound = box.GetBounds3();
					
					// An empty box bound disables clamping. Otherwise each axis is clamped on its
					// own: with Max.X 128, a drag to X 150 stays at 128, while an in-range Y
					// follows the pointer.
					if (!bound.IsEmpty())
					{
						if (!box.GetBounds3().Contains(pos))
						{
							if (pos.X > box.GetBounds3().Max.X)
							{
								pos.X = box.GetBounds3().Max.X;
							}
							else if (pos.X < box.GetBounds3().Min.X)
							{
								pos.X = box.GetBounds3().Min.X;
							}
							
							if (pos.Y > box.GetBounds3().Max.Y)
							{
								pos.Y = box.GetBounds3().Max.Y;
							}
							else if (pos.Y < box.GetBounds3().Min.Y)
							{
								pos.Y = box.GetBounds3().Min.Y;
							}
						}
					}
				}
				
				SetOrigin(pos);
			}
		}
		
		public override void OnDisengaged(PointerEvent meta, Vector22 point)
		{
			base.OnDisengaged(meta, point);
			
			// Snapping happens only at the end of a real drag; IsDragging is cleared in every
			// case.
			if (IsDragging)
			{
				var box = GetParent() as GearBox;
				if (box != null)
				{
					box.SnapGear(this);
				}
			}
			
			IsDragging = false;
		}
		
		/// <summary>
		/// Names take ids 10 to 20 in order after the base class's ids, e.g. "radius" is 10 and
		/// "ison" is 13.
		/// </summary>
		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] {
			"radius",
			"isdriven",
			"drivenId",
			"ison",
			"rotation",
			"event_drive",
			"event_turn",
			"event_wave",
			"event_moveStarted",
			"event_moveEnded",
			"event_moveResumed"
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
			if (id >= 10 && id < 21)
				return AttributeNames.GetName(id - 10);
			return base.GetAttributeName(id);
		}
		
		public override int GetAttributeCount()
		{
			// The 10 base ids plus the 11 names above.
			return 21;
		}
		
		public override bool SetAttribute(int id, AttributeReader r)
		{
			switch ((GearAttribute)id)
			{
				case GearAttribute.radius:
					Radius = r.ReadSingle();
					return true;

				case GearAttribute.axisName:
					AxisName = r.ReadString();
					return true;
					
				case GearAttribute.isDriver:
					IsDriver = r.ReadBool();
					return true;
					
				case GearAttribute.isFixed:
					IsFixed = r.ReadBool();
					return true;
					
				case GearAttribute.homePosition:
					HomePosition = Vector22.Read(r);
					return true;
					
				case GearAttribute.onEngaged:
					OnEngaged2 = r.ReadString();
					return true;
					
				case GearAttribute.onReleased:
					OnReleased = r.ReadString();
					return true;
					
				case GearAttribute.onStarted:
					OnStarted = r.ReadString();
					return true;
					
				case GearAttribute.onStopped:
					OnStopped = r.ReadString();
					return true;
					
				case GearAttribute.onMeshed:
					OnMeshed = r.ReadString();
					return true;
					
				case GearAttribute.onUnmeshed:
					OnUnmeshed = r.ReadString();
					return true;
					
			}
			return base.SetAttribute(id, r);
		}
		
		public override bool GetAttribute(int id, AttributeWriter w)
		{
			switch ((GearAttribute)id)
			{
				case GearAttribute.radius:
					w.Write(Radius);
					return true;

				case GearAttribute.axisName:
					w.Write(AxisName);
					return true;

				case GearAttribute.isDriver:
					w.Write(IsDriver);
					return true;
					
				case GearAttribute.isFixed:
					w.Write(IsFixed);
					return true;
					
				case GearAttribute.homePosition:
					Vector22.Write(w, HomePosition);
					return true;
					
				case GearAttribute.onEngaged:
					w.Write(OnEngaged2);
					return true;
					
				case GearAttribute.onReleased:
					w.Write(OnReleased);
					return true;
					
				case GearAttribute.onStarted:
					w.Write(OnStarted);
					return true;
					
				case GearAttribute.onStopped:
					w.Write(OnStopped);
					return true;
					
				case GearAttribute.onMeshed:
					w.Write(OnMeshed);
					return true;
					
				case GearAttribute.onUnmeshed:
					w.Write(OnUnmeshed);
					return true;
					
			}
			return base.GetAttribute(id, w);
		}
		
		/// <summary>
		/// The defaults tested here are the same values Expose sets.
		/// </summary>
		public override bool IsDefaultAttribute(int id)
		{
			switch ((GearAttribute)id)
			{
				case GearAttribute.radius:
					return Radius == 16.0f;
					
				case GearAttribute.axisName:
					return string.IsNullOrEmpty(AxisName);
					
				case GearAttribute.isDriver:
					return IsDriver == false;
					
				case GearAttribute.isFixed:
					return IsFixed == false;
					
				case GearAttribute.homePosition:
					return HomePosition == Vector22.Zero;
					
				case GearAttribute.onEngaged:
					return string.IsNullOrEmpty(OnEngaged2);
					
				case GearAttribute.onReleased:
					return string.IsNullOrEmpty(OnReleased);
					
				case GearAttribute.onStarted:
					return string.IsNullOrEmpty(OnStarted);
					
				case GearAttribute.onStopped:
					return string.IsNullOrEmpty(OnStopped);
					
				case GearAttribute.onMeshed:
					return string.IsNullOrEmpty(OnMeshed);
					
				case GearAttribute.onUnmeshed:
					return string.IsNullOrEmpty(OnUnmeshed);
					
			}
			// Locked and Selectable count as default while their base flag is false, as Expose
			// leaves them.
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
		/// Runs the meshed script, then marks flag 1024 so the next update re-runs
		/// RefreshEngagement with the new links.
		/// </summary>
		public void CallOnMeshed()
		{
			Script.RunScript(this, OnMeshed, new object[0]);
			MarkDirty(1024u);
		}
		
		public void CallOnUnmeshed()
		{
			Script.RunScript(this, OnUnmeshed, new object[0]);
			MarkDirty(1024u);
		}
		
		/// <summary>
		/// Marks each resolved neighbour with flag 1024 so it re-checks its engagement; links not
		/// yet resolved are skipped.
		/// </summary>
		public void InvalidateLinks()
		{
			foreach (GearLink link in Links)
			{
				if (link.LinkedEntity() != null)
				{
					link.LinkedEntity().MarkDirty(1024u);
				}
			}
		}
		
		// This event will be called automatically by state update function.
		protected void ApplyDirtyFlags()
		{
			if (IsDirty(128u))
			{
				// Only a driver pushes rotation, and only when its angle changed since the last
				// check.
				if (IsDriver && !LastAngle.Equals(Angle))
				{
					// The driver seeds the visited list, so no neighbour can turn it back.
					Visited.Clear();
					Visited.Add(this);
					
					float an = Angle - LastAngle;
					int rotDir = System.Math.Sign(an);
					
					// Unwraps a jump across a full turn: with Direction 1, LastAngle 6.0 and Angle
					// 0.1, the raw -5.9 becomes 0.1 + 2π - 6.0 ≈ 0.38. With Direction still 0, the
					// raw change is kept and its sign becomes Direction.
					if (Direction != rotDir)
					{
						an = Angle + Direction * 2f * (float)System.Math.PI - LastAngle;
						
						if (Direction == 0)
						{
							Direction = rotDir;
						}
					}
					
					// Each neighbour turns by the link ratio times the change; e.g. ratio -0.5 and
					// change 0.2 turn it by -0.1.
					foreach (GearLink link in Links)
					{
						var targetLink = link.LinkedEntity();
						
						if (targetLink != null)
						{
							float dx = link.GetRatio() * an;
							targetLink.PropagateRotation(dx, Visited);
						}
					}
				}
				
				// Recorded for non-drivers too, so a gear later made a driver starts from its
				// current angle.
				LastAngle = Angle;
			}
			
			if (IsDirty(449u))
			{
				// A radius change reaches this block through the 256 bit of 449; the bounds become
				// a box around the world center, grown by the radius on each side.
				Bounds.Assign(GetWorldFacing(), (Size2)GetWorldFacing());
				Bounds.Inflate(Radius, Radius);
			}
			
			if (IsDirty(512u))
			{
				// Flag 512 makes every named link look up its gear again.
				foreach (GearLink link in Links)
				{
					ResolveLink(link);
				}
			}
			
			if (IsDirty(1024u))
			{
				RefreshEngagement();
			}
		}
		
		/// <summary>
		/// Links are stored by name; the target is found among the parent's descendants, and the
		/// ratio -r/R gives an opposite turn scaled by size, e.g. 16 driving 32 gives -0.5. Links
		/// that already match, or whose target is missing, are left as they are.
		/// </summary>
		protected void ResolveLink(GearLink link)
		{
			if (!link.MatchesTarget())
			{
				Gear target = GetParent().FindDescendantByName<Gear>(link.TargetName());
				if (target != null)
				{
					link.LinkedEntity(target);
					link.SetRatio(-Radius / target.GetRadius());
				}
			}
		}
		
		// Directly rotate train, and the function of this entity to performs rotation.
		protected void PropagateRotation(float dx, List<Gear> theWave)
		{
			// Target already performed this wave, add it to collection to inform parent.
			theWave.Add(this);
			
			// Invalid rotation angle
			if (dx.Equals(0f))
			{
				return;
			}
			
			// Wraps at most once beyond ±2π; e.g. 6.2 + 0.2 = 6.4 becomes about 0.12.
			float finalRotation = Angle + dx;
				
			if (finalRotation > 2f * (float)System.Math.PI)
			{
				finalRotation -= 2f * (float)System.Math.PI;
			}
			
			if (finalRotation < -2f * (float)System.Math.PI)
			{
				finalRotation += 2f * (float)System.Math.PI;
			}
			
			SetAngle(finalRotation);
			
			foreach (GearLink link in Links)
			{
				// Links are resolved here on demand, so links added by name take effect; gears
				// already in the wave are skipped.
				ResolveLink(link);
				var targetLink = link.LinkedEntity();
				
				if (targetLink != null && !theWave.Contains(targetLink))
				{
					float targetDx = link.GetRatio() * dx;
					targetLink.PropagateRotation(targetDx, theWave);
				}
			}
		}
		
		/// <summary>
		/// Depth-first search that returns the gear itself if it is a driver, else the first driver
		/// reached through its links, or null when none is connected.
		/// </summary>
		protected Gear FindEngagedGear(List<Gear> theWave)
		{
			// Target already performed this wave, add it to collection to inform parent.
			theWave.Add(this);
			
			// Self evaluation
			if (IsDriver)
			{
				return this;
			}
			
			// Call children's evaluations
			foreach (GearLink link in Links)
			{
				ResolveLink(link);
				var targetLink = link.LinkedEntity();
				
				if (targetLink != null && !theWave.Contains(targetLink))
				{
					targetLink = targetLink.FindEngagedGear(theWave);
					if (targetLink != null)
					{
						return targetLink;
					}
				}
			}
			
			return null;
		}
		
		
		// Algorithm of gear driving system evaluation
		public void RefreshEngagement()
		{
			// A driver is its own source, so it never evaluates engagement.
			if (IsDriver)
			{
				return;
			}
			
			Visited.Clear();
			
			var driven = FindEngagedGear(Visited);
			
			bool isEngaged = driven != null;
			
			// On a change the neighbours are marked to re-evaluate too, then OnEngaged2 or
			// OnReleased runs.
			if (isEngaged != IsEngaged2)
			{
				IsEngaged2 = isEngaged;
				InvalidateLinks();
				Script.RunScript(this, IsEngaged2 ? OnEngaged2 : OnReleased, new object[0]);
			}
			
			// Started fires when the driver found is playing; Stopped fires when it stops playing
			// or can be reached no more.
			if (IsSpinning != (driven != null && driven.IsPlay))
			{
				IsSpinning = driven != null && driven.IsPlay;
				Script.RunScript(this, IsSpinning ? OnStarted : OnStopped, new object[0]);
			}
		}
	}
	
	/// <summary>
	/// Container of gears and pivot bindings that limits dragging to its bounds and handles seating
	/// and meshing.
	/// </summary>
	public class GearBox : SchematicElement, ICornerPoints
	{
		/// <summary>
		/// Largest allowed gap between center distance and the sum of radii for two gears to mesh.
		/// </summary>
		protected const float MeshTolerance = 2.0f;
		public const string GroupKind = "gears";

		protected Bounds BoundsRect;
		protected Geometry.Quad ShapeOutline;
		
		/// <summary>
		/// Filled from the children by RebuildLists when the box is added to a parent.
		/// </summary>
		protected List<Gear> Gears = new List<Gear>();
		protected List<GearBinding> Pivots = new List<GearBinding>();
		
		protected string AnchorName = string.Empty;
		
		/// <summary>
		/// Child found by AnchorName; SnapGear puts each seated gear just before it in child order.
		/// </summary>
		protected SceneObject Anchor;
		
		public Bounds GetBounds3()
		{
			return BoundsRect;
		}
		
		public void SetBounds(Bounds a)
		{
			if (BoundsRect != a)
			{
				BoundsRect = a;
				MarkDirty(256u);
			}
		}
		
		public string GetAnchorName()
		{
			return AnchorName;
		}
		
		public void SetAnchorName(string a)
		{
			if (AnchorName != a)
			{
				AnchorName = a;
				MarkDirty(512u);
			}
		}

		public Geometry.Quad GetShapeOutline()
		{
			return ShapeOutline;
		}

		public SceneObject GetAnchor()
		{
			return Anchor;
		}
		
		
		
		public override string GetTypeName()
		{
			return GroupKind;
		}
		
		public override void Expose()
		{
			base.Expose();
			
			SetBounds(new Bounds(-128f, -128f, 256f, 256f));
		}
		
		public override ICopyable Copy(ICopyable src)
		{
			var gears = src as GearBox;
			if (gears != null)
			{
				SetBounds(gears.BoundsRect);
			}

			return base.Copy(src);
		}
		
		public override ICopyable Clone()
		{
			return (new GearBox()).Copy(this);
		}
		
		public override void OnAddedToParent()
		{
			base.OnAddedToParent();
			
			RebuildLists();
		}
		
		protected override void OnDrawWire(ShapeRenderer lines, Color2 color)
		{
			lines.DrawQuadOutline(ShapeOutline, color);
		}
		
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			ApplyState();
		}
		
		public override bool AcceptsPoint(Vector22 point)
		{
			if (!base.AcceptsPoint(point))
			{
				return false;
			}
			
			return true;
		}
		
		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] {
			"boundary",
			"loc"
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
			if (id >= 10 && id < 12)
				return AttributeNames.GetName(id - 10);
			return base.GetAttributeName(id);
		}
		
		public override int GetAttributeCount()
		{
			return 12;
		}
		
		public override bool SetAttribute(int id, AttributeReader r)
		{
			switch ((GearBoxAttribute)id)
			{
				case GearBoxAttribute.bounds:
					BoundsRect = Bounds.Read(r);
					return true;

				case GearBoxAttribute.anchorName:
					AnchorName = r.ReadString();
					return true;
					
			}
			return base.SetAttribute(id, r);
		}
		
		public override bool GetAttribute(int id, AttributeWriter w)
		{
			switch ((GearBoxAttribute)id)
			{
				case GearBoxAttribute.bounds:
					Bounds.Write(w, BoundsRect);
					return true;
					
				case GearBoxAttribute.anchorName:
					w.Write(AnchorName);
					return true;
					
			}
			return base.GetAttribute(id, w);
		}
		
		/// <summary>
		/// Bounds are never reported as default; an empty anchor name is.
		/// </summary>
		public override bool IsDefaultAttribute(int id)
		{
			switch ((GearBoxAttribute)id)
			{
				case GearBoxAttribute.bounds:
					return false;
					
				case GearBoxAttribute.anchorName:
					return string.IsNullOrEmpty(AnchorName);
					
			}
			return base.IsDefaultAttribute(id);
		}
		
		Vector22 ICornerPoints.GetElementAt(int i)
		{
			return BoundsRect[i];
		}
		
		void ICornerPoints.SetElementAt(int i, Vector22 a)
		{
			// A corner edit marks 256, which is inside the 449 mask ApplyState uses to rebuild the
			// outline.
			if (BoundsRect[i] != a)
			{
				BoundsRect[i] = a;
				MarkDirty(256u);
			}
		}
		
		int ICornerPoints.GetCount()
		{
			return 4;
		}
		
		/// <summary>
		/// Re-adds the gear as a child while keeping its home position. A seated gear is unlinked
		/// and its pivot released first, so that pivot is free before blocked pivots are marked.
		/// </summary>
		public void AddGear(Gear gear)
		{
			Vector22 home = gear.GetHomePosition();
			RemoveChild(gear);
			AddChild(gear);
			
			gear.SetHomePosition(home);
			
			if (gear.HasAxisName())
			{
				UnlinkGear(gear);

				var axis = FindPivot(gear.GetAxisName());
				axis.SetAxis(string.Empty);
				
				gear.SetAxisName(string.Empty);
			}
			
			MarkBlockedPivots(gear);
		}
		
		/// <summary>
		/// Seats the gear on the nearest usable pivot, moving it to that pivot's origin and linking
		/// it to touching gears. With no pivot in reach, it goes home with angle 0. Either way
		/// every pivot is enabled again for the next drag.
		/// </summary>
		public void SnapGear(Gear gear)
		{
			var axis = FindNearestPivot(gear);
			
			if (axis != null)
			{
				if (Anchor != null)
				{
					RemoveChild(gear);
					InsertChildBefore(Anchor, gear);
				}
				
				axis.SetAxis(gear.GetKey());
				gear.SetOrigin(axis.GetOrigin());
				gear.SetAxisName(axis.GetKey());
				gear.WriteStateById(0u);
				
				LinkNeighbours(gear);
			}
			else
			{
				gear.SetAxisName(string.Empty);
				gear.SetOrigin(gear.GetHomePosition());
				gear.WriteStateById(0u);
				gear.SetAngle(0f);
			}
			
			ResetPivotFlags();
		}
		
		protected void RebuildLists()
		{
			Gears.Clear();
			Pivots.Clear();
			
			ForEachChild(CollectChild);
		}
		
		/// <summary>
		/// Picks the closest free, enabled pivot whose squared distance is under the gear's squared
		/// radius; e.g. radius 16 accepts a pivot 10 away (100 &lt; 256) but not one 20 away (400).
		/// </summary>
		public GearBinding FindNearestPivot(Gear gear)
		{
			GearBinding nearest = null;
			float currResul = float.MaxValue;
			
			float boundary = gear.GetRadius() * gear.GetRadius();
			
			foreach (var walk in Pivots)
			{
				if (walk.HasAxis() || !walk.GetEnabledOverride())
				{
					continue;
				}
				
				float testResul = (walk.GetOrigin() - gear.GetOrigin()).LengthSquared();
				
				if (testResul < boundary && testResul < currResul)
				{
					currResul = testResul;
					nearest = walk;
				}
			}
			
			return nearest;
		}
		
		public GearBinding FindPivot(string name)
		{
			var walk = new Predicate<GearBinding>(theAxis => {return theAxis.GetKey() == name ;});
			return Pivots.Find(walk);
		}
		
		public Gear FindGear(string name)
		{
			var walk = new Predicate<Gear>(theGear => {return theGear.GetKey() == name ;});
			return Gears.Find(walk);
		}
		
		/// <summary>
		/// Meshes only with gears that are seated, driving or fixed, when the center distance is
		/// within MeshTolerance of the radius sum; e.g. radii 16 and 24 at distance 41 give |41 -
		/// 40| = 1, which meshes. The meshed script runs even when no link was made.
		/// </summary>
		public void LinkNeighbours(Gear gear)
		{
			foreach (var walk in Gears)
			{
				if (walk.HasAxisName() || walk.GetIsDriver() || walk.GetIsFixed())
				{
					if (walk == gear)
					{
						continue;
					}

					float valRi = walk.GetRadius() + gear.GetRadius();
					float valRiiR = (walk.GetOrigin() - gear.GetOrigin()).Length();
					
					if (System.Math.Abs(valRiiR - valRi) < MeshTolerance)
					{
						gear.GetLinks().AddNamedItem(walk.GetKey());
						walk.GetLinks().AddNamedItem(gear.GetKey());
					}
				}
			}
			
			gear.CallOnMeshed();
		}
		
		/// <summary>
		/// Neighbours are marked while the links still exist; then the back-links are removed by
		/// name, this gear's links cleared, and the unmeshed script run.
		/// </summary>
		public void UnlinkGear(Gear gear)
		{
			gear.InvalidateLinks();
			
			foreach (GearLink walk in gear.GetLinks())
			{
				Gear targetGear = walk.LinkedEntity();
				if (targetGear != null)
				{
					targetGear.GetLinks().RemoveNamedItem(gear.GetKey());
				}
			}
			
			gear.GetLinks().Clear();
			
			gear.CallOnUnmeshed();
		}
		
		/// <summary>
		/// A probe circle 2 units smaller than the gear is placed on each free pivot. The pivot is
		/// disabled at the first counted gear it overlaps; otherwise the last gear checked leaves
		/// it enabled. With no counted gears, its flag stays unchanged.
		/// </summary>
		public void MarkBlockedPivots(Gear gear)
		{
			Circle probe = gear.GetCircle();
			probe.Radius = probe.Radius - 2f;
			
			foreach (var axis in Pivots)
			{
				if (axis.HasAxis())
				{
					continue;
				}
				
				probe.Center = axis.GetOrigin();
				
				foreach (var other in Gears)
				{
					if (other.HasAxisName() || other.GetInheritStateOverride())
					{
						if (gear != other)
						{
							axis.SetEnabledOverride(!other.GetCircle().Intersects(probe));
							if (!axis.GetEnabledOverride())
							{
								break;
							}
						}
					}
				}
			}
		}
		
		public void ResetPivotFlags()
		{
			foreach (var axis in Pivots)
			{
				axis.SetEnabledOverride(true);
			}
		}
		
		protected void ApplyState()
		{
			// The outline is the local bounds mapped by the world matrix, and Bounds is that
			// quad's bounding box.
			if (IsDirty(449u))
			{
				ShapeOutline = (Matrix2)WorldMatrix * BoundsRect;
				Bounds = ShapeOutline.GetBounds();
			}
			
			if (IsDirty(512u))
			{
				// Looks up the anchor again when none is cached but a name is set, or when the
				// cached child's key no longer matches the name.
				if (Anchor == null && !string.IsNullOrEmpty(AnchorName) || Anchor != null && Anchor.GetKey() != AnchorName)
				{
					Anchor = this.FindDescendantByName<SceneObject>(AnchorName);
				}
			}
		}

		private void CollectChild(SceneNode e)
		{
			var gearEntity = e as Gear;
			
			if (gearEntity != null)
			{
				Gears.Add(gearEntity);
			}
			
			var branch = e as GearBinding;
			
			if (branch != null)
			{
				Pivots.Add(branch);
			}
		}
	}
}
