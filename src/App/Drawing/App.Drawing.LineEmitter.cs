/*
 * Emits particles from random points along a straight line centred on the emitter's local origin,
 * lying along its x axis. OnStateUpdate recomputes the world start and end points when
 * IsDirty(705) reports a change, a mask that includes the Length setter's mark. ComputeEmission
 * lerps between those points and picks a direction from Mode. The two ends are also editable
 * corner points whose x sets the length, and Length and Mode are stored as attributes 13 and 14.
 */
using System;
namespace App.Drawing
{
	using Geometry = global::Geometry;
	public class LineEmitter : ParticleEmitter, Geometry.ICornerPoints
	{
		public const string LineEmitterTag = "line_emitter";

		/// <summary>
		/// Full length; each end lies half of it from the origin, so 32 puts the ends at x = -16
		/// and 16.
		/// </summary>
		protected float LineLength;

		protected Effects2.EmitterMode Mode;

		/// <summary>
		/// World-space ends cached by UpdateEndpoints and read by both emission and wire drawing.
		/// </summary>
		protected Geometry.Vector22 StartPoint;

		protected Geometry.Vector22 EndPoint;

		private static readonly Data2.AttributeNameTable AttributeNames;

		public LineEmitter()
			: base()
		{
		}

		public float Length
		{
			get
			{
				return this.LineLength;
			}
			set
			{
				// Only a real change marks 512, and UpdateEndpoints' mask 705 includes that bit
				// (705 = 512 + 193).
				if (this.LineLength != value)
				{
					this.LineLength = value;
					this.MarkDirty(512u);
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Effects2.EmitterMode GetMode()
		{
			return this.Mode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetMode(Effects2.EmitterMode mode)
		{
			this.Mode = mode;
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(36002);
		}

		public override void Expose()
		{
			base.Expose();
			this.LineLength = 32f;
			this.Mode = Effects2.EmitterMode.Default;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			LineEmitter other = source as LineEmitter;
			if (other != null)
			{
				// Writes the field directly, so unlike the Length setter no dirty mark is raised
				// here.
				this.LineLength = other.LineLength;
				this.Mode = other.Mode;
			}
			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new LineEmitter().Copy(this);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			this.UpdateEndpoints();
		}

		protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
		{
			// Uses the endpoints cached at the last state update and does no base drawing.
			renderer.DrawSegment(this.StartPoint, this.EndPoint, color);
		}

		public override bool ComputeEmission(ref Geometry.Vector22 position, ref Geometry.Vector22 velocity)
		{
			Geometry.Vector22.Lerp(out position, ref this.StartPoint, ref this.EndPoint, Components.RandomUtil.NextFloatBetween(0f, 1f));
			switch (this.Mode)
			{
				case Effects2.EmitterMode.Default:
				{
					// Default takes the base velocity and returns at once, skipping the angle
					// spread below.
					base.ComputeVelocity(ref velocity);
					return true;
				}
				case Effects2.EmitterMode.Forward:
				{
					// Forward is the unit normal of the start-to-end direction; Backward reverses
					// that direction and so gets the opposite normal.
					velocity = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(this.EndPoint - this.StartPoint));
					break;
				}
				case Effects2.EmitterMode.Backward:
				{
					velocity = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(this.StartPoint - this.EndPoint));
					break;
				}
				case Effects2.EmitterMode.Both:
				{
					if (Components.RandomUtil.NextIntBetween(0, 1) == 0)
					{
						velocity = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(this.EndPoint - this.StartPoint));
					}
					else
					{
						velocity = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(this.StartPoint - this.EndPoint));
					}
					break;
				}
				default:
				{
					// Any other mode emits nothing.
					return false;
				}
			}
			// Turns the unit direction into an angle whose negation is its standard angle. For
			// example, (0,1) gives acos 0 = π/2, which becomes 3π/2 because Y > 0, and cos(-3π/2),
			// sin(-3π/2) gives back (0,1).
			float angle = (float)System.Math.Acos((double)velocity.X);
			if (velocity.Y > 0f)
			{
				angle = 6.2831855f - angle;
			}
			// The spread drawn from the radius range is halved and used with the base angle
			// shifted by AngleSpread to pick the final angle, which is then rebuilt as a unit
			// vector.
			float spread = Components.RandomUtil.NextFloatSpread(this.MinRadius, this.MaxRadius);
			angle = Components.RandomUtil.NextFloatSpread(angle + this.AngleSpread, spread * 0.5f);
			velocity.X = Components.MathUtil.Cos(-angle);
			velocity.Y = Components.MathUtil.Sin(-angle);
			return true;
		}

		public override int GetAttributeIndex(string name)
		{
			int index = LineEmitter.AttributeNames.IndexOf(name);
			if (index >= 0)
			{
				// Table positions 0 and 1 become 13 and 14, and the count is 15 = 13 + 2.
				return index + 13;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 13 && index < 15)
			{
				return LineEmitter.AttributeNames.GetName(index - 13);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 15;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			switch ((EmitterAttribute)index)
			{
				case EmitterAttribute.Length:
				{
					// Goes through the setter, so a loaded length that differs marks the endpoints
					// dirty.
					this.Length = Serialization.ReaderExtensions.ReadSingle(reader);
					return true;
				}
				case EmitterAttribute.Mode:
				{
					this.SetMode((Effects2.EmitterMode)Serialization.ReaderExtensions.ReadInt32(reader));
					return true;
				}
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			switch ((EmitterAttribute)index)
			{
				case EmitterAttribute.Length:
				{
					writer.Write(this.LineLength);
					return true;
				}
				case EmitterAttribute.Mode:
				{
					writer.Write((int)this.Mode);
					return true;
				}
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((EmitterAttribute)index)
			{
				case EmitterAttribute.Length:
				{
					// 32 matches the value Expose sets.
					return this.LineLength.Equals(32f);
				}
				case EmitterAttribute.Mode:
				{
					return this.Mode == Effects2.EmitterMode.Default;
				}
			}
			return base.IsDefaultAttribute(index);
		}

		/// <summary>
		/// Corner 0 is the left end and corner 1 the right end, both in local space; any other
		/// index gives Zero.
		/// </summary>
		Geometry.Vector22 Geometry.ICornerPoints.GetElementAt(int index)
		{
			int corner = index;
			switch (corner)
			{
				case 0:
				{
					return new Geometry.Vector22(-this.LineLength * 0.5f, 0f);
				}
				case 1:
				{
					return new Geometry.Vector22(this.LineLength * 0.5f, 0f);
				}
				default:
				{
					return Geometry.Vector22.Zero;
				}
			}
		}

		void Geometry.ICornerPoints.SetElementAt(int index, Geometry.Vector22 value)
		{
			// Only the x coordinate matters; the y of the dragged point is dropped so the line
			// stays on the local x axis. Dragging the left end to x = -20 gives Length 40.
			int corner = index;
			switch (corner)
			{
				default:
				{
					return;
				}
				case 0:
				{
					// Through the Length setter, so a dragged end marks the endpoints dirty.
					this.Length = -2f * value.X;
					return;
				}
				case 1:
				{
					this.Length = 2f * value.X;
					return;
				}
			}
		}

		int Geometry.ICornerPoints.GetCount()
		{
			return 2;
		}

		protected void UpdateEndpoints()
		{
			if (this.IsDirty(705u))
			{
				// Half-length offsets on the local x axis are mapped by GetWorldPosition(); the
				// default 32 gives local points (-16, 0) and (16, 0).
				this.StartPoint = this.GetWorldPosition() * new Geometry.Vector22(-this.LineLength * 0.5f, 0f);
				this.EndPoint = this.GetWorldPosition() * new Geometry.Vector22(this.LineLength * 0.5f, 0f);
			}
		}

		static LineEmitter()
		{
			LineEmitter.AttributeNames = new Data2.AttributeNameTable(new string[]
						{
					      db.StringTable.pae(36030), 
					      db.StringTable.pae(36046)
						});
		}
	}
}
