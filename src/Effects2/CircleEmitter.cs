/*
 * Emits particles from a disc or from its rim, placed by the world matrix, and offers one radius
 * handle for editing. Radius and EmitMode are stored here. Expose resets them, and Copy, the two
 * attribute slots and the corner interface move them. A radius change through SetRadius raises
 * dirty flag 128, and OnStateUpdate then calls UpdateGeometry to rebuild the square bounds in
 * Shape around the world position. ComputeSpawn picks a spawn point; in the Inward, Outward and
 * Both modes it also sets a unit direction to or from the center and randomizes its angle.
 */
namespace Effects2
{
	using Components;

	public class CircleEmitter : Effects2.ParticleEmitter, Geometry.ICornerPoints
	{
		public const string CircleEmitterName = "circle_emitter";

		/// <summary>
		/// Radius of the disc before the world matrix is applied. The constructor and Expose set it
		/// to 32, and IsDefaultAttribute treats exactly 32 as default.
		/// </summary>
		protected float Radius;

		protected Effects2.EmitterMode EmitMode;

		/// <summary>
		/// Names of this class's own two attributes; their table order maps them to indices 9 and
		/// 10.
		/// </summary>
		private static readonly Data2.AttributeNameTable AttributeNames;

		static CircleEmitter()
		{
			AttributeNames = new Data2.AttributeNameTable(new string[]
			{
				db.StringTable.pae(32780),
				db.StringTable.pae(32796),
			});
		}

		public CircleEmitter()
		{
			Radius = 32f;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetRadius()
		{
			return Radius;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetRadius(float a)
		{
			// An equal value returns early, so an unchanged radius raises no flag and causes no
			// bounds rebuild.
			if (!Radius.Equals(a))
			{
				Radius = a;
				MarkDirty(128u);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Effects2.EmitterMode GetEmitMode()
		{
			return EmitMode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetEmitMode(Effects2.EmitterMode a)
		{
			// No dirty flag is raised, since UpdateGeometry reads only the radius and the world
			// position.
			EmitMode = a;
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(32748);
		}

		public override void Expose()
		{
			base.Expose();
			Radius = 32f;
			EmitMode = Effects2.EmitterMode.Default;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			// A source of another type leaves radius and mode untouched and only goes through
			// base.Copy.
			Effects2.CircleEmitter other = a as Effects2.CircleEmitter;
			if (other != null)
			{
				Radius = other.Radius;
				EmitMode = other.GetEmitMode();
			}
			return base.Copy(a);
		}

		public override Data2.ICopyable Clone()
		{
			return new Effects2.CircleEmitter().Copy(this);
		}

		public override Geometry.Vector22[] GetOutlinePoints()
		{
			// The outline is one point on the local X axis at the radius, and ContainsOutline
			// reads back only the X of its first element.
			return new Geometry.Vector22[]
			{
				new Geometry.Vector22(Radius, 0f),
			};
		}

		public override bool ContainsOutline(Geometry.Vector22[] a)
		{
			Radius = a[0].X;
			return true;
		}

		protected override void OnDrawWire(Core2.ShapeRenderer a, Core2.Color2 b)
		{
			a.DrawCircle(GetWorldPosition(), Radius, b);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			UpdateGeometry();
		}

		public override bool ComputeSpawn(ref Geometry.Vector22 a, ref Geometry.Vector22 b)
		{
			float angle = RandomUtil.NextFloatBetween(0f, 6.2831855f);
			float distance = Radius;
			float rotation = 0f;
			// Default draws the distance uniformly over 0..Radius, which fills the disc more
			// densely near the center, because equal distance steps cover rings of growing area.
			// The other modes keep the distance at Radius, so particles start on the rim.
			if (EmitMode == Effects2.EmitterMode.Default)
			{
				distance = RandomUtil.NextFloatBetween(0f, Radius);
			}
			a.X = Components.MathUtil.Cos(angle) * distance;
			a.Y = Components.MathUtil.Sin(angle) * distance;
			// The offset becomes a world point, so the mode directions below are measured from
			// GetWorldPosition in world space.
			a = WorldMatrix * a;
			switch (EmitMode)
			{
			case Effects2.EmitterMode.Default:
			{
				// Default takes the base velocity and returns before the angle spread below.
				base.ComputeEmitVelocity(ref b);
				return true;
			}
			case Effects2.EmitterMode.Inward:
			{
				b = Geometry.Vector22.Normalized(GetWorldPosition() - a);
				break;
			}
			case Effects2.EmitterMode.Outward:
			{
				b = Geometry.Vector22.Normalized(a - GetWorldPosition());
				break;
			}
			case Effects2.EmitterMode.Both:
			{
				if (RandomUtil.NextIntBetween(0, 1) == 0)
				{
					b = Geometry.Vector22.Normalized(a - GetWorldPosition());
				}
				else
				{
					b = Geometry.Vector22.Normalized(GetWorldPosition() - a);
				}
				break;
			}
			default:
			{
				return false;
			}
			}
			// Acos gives 0..π, and a positive Y maps the angle to 2π minus that, so Cos(-angle)
			// and Sin(-angle) rebuild the same vector. For b = (0, 1): Acos(0) = π/2, Y > 0 gives
			// 3π/2, and Cos(-3π/2), Sin(-3π/2) is (0, 1).
			angle = (float)System.Math.Acos((double)b.X);
			if (b.Y > 0f)
			{
				angle = 6.2831855f - angle;
			}
			// The angle is shifted by SpreadMin and passed to NextFloatSpread with half of a
			// rotation value obtained from RotationMin and RotationMax, and then it is turned back
			// into a unit vector.
			rotation = RandomUtil.NextFloatSpread(RotationMin, RotationMax);
			angle = RandomUtil.NextFloatSpread(angle + SpreadMin, rotation * 0.5f);
			b.X = Components.MathUtil.Cos(-angle);
			b.Y = Components.MathUtil.Sin(-angle);
			return true;
		}

		public override int GetAttributeIndex(string a)
		{
			// A name found in the table maps to 9 plus its table position, so the second name maps
			// to 10. Any other name is resolved by the base class.
			int index = Effects2.CircleEmitter.AttributeNames.IndexOf(a);
			if (index >= 0)
			{
				return index + 9;
			}
			else
			{
				return base.GetAttributeIndex(a);
			}
		}

		public override string GetAttributeName(int a)
		{
			// Only 9 and 10 belong to this class, which matches the count of 11.
			if (a >= 9 && a < 11)
			{
				return Effects2.CircleEmitter.AttributeNames.GetName(a - 9);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 11;
		}

		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			Effects2.CircleEmitterAttribute attribute = (Effects2.CircleEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.CircleEmitterAttribute.Radius:
			{
				// This goes through SetRadius, so a loaded radius that differs raises flag 128.
				SetRadius(Serialization.ReaderExtensions.ReadSingle(b));
				return true;
			}
			case Effects2.CircleEmitterAttribute.EmitMode:
			{
				SetEmitMode((Effects2.EmitterMode)Serialization.ReaderExtensions.ReadInt32(b));
				return true;
			}
			default:
			{
				return base.SetAttribute(a, b);
			}
			}
		}

		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			Effects2.CircleEmitterAttribute attribute = (Effects2.CircleEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.CircleEmitterAttribute.Radius:
			{
				b.Write(Radius);
				return true;
			}
			case Effects2.CircleEmitterAttribute.EmitMode:
			{
				b.Write((int)EmitMode);
				return true;
			}
			default:
			{
				return base.GetAttribute(a, b);
			}
			}
		}

		public override bool IsDefaultAttribute(int a)
		{
			Effects2.CircleEmitterAttribute attribute = (Effects2.CircleEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.CircleEmitterAttribute.Radius:
			{
				return Radius.Equals(32f);
			}
			case Effects2.CircleEmitterAttribute.EmitMode:
			{
				return EmitMode == Effects2.EmitterMode.Default;
			}
			default:
			{
				return base.IsDefaultAttribute(a);
			}
			}
		}

		Geometry.Vector22 Geometry.ICornerPoints.GetElementAt(int a)
		{
			// The single handle sits at (Radius, 0) in local space, whatever index is asked.
			return new Geometry.Vector22(Radius, 0f);
		}

		void Geometry.ICornerPoints.SetElementAt(int a, Geometry.Vector22 b)
		{
			// Through SetRadius, so a dragged handle marks the bounds dirty.
			SetRadius(b.X);
		}

		int Geometry.ICornerPoints.GetCount()
		{
			return 1;
		}

		protected void UpdateGeometry()
		{
			// Mask 177 includes bit 128. Shape spans the world position minus Radius to plus
			// Radius on both axes, so radius 32 at (100, 50) gives (68, 18) to (132, 82).
			if (IsDirty(177u))
			{
				Geometry.Size2 extent = GetWorldPosition();
				Shape.Assign(GetWorldPosition(), extent);
				Shape.Min.Translate(-Radius, -Radius);
				Shape.Max.Translate(Radius, Radius);
			}
		}
	}
}
