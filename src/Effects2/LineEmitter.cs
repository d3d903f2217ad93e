/*
 * Emits particles from a straight segment of length LineLength, centered on the emitter's local
 * origin along its X axis. UpdateGeometry runs from OnStateUpdate when the dirty mask matches. It
 * turns the two local ends into the world points StartPoint and EndPoint and sets Shape from them.
 * ComputeSpawn and OnDrawWire read those cached points, so they reflect the last update. The two
 * corner handles change the length through the Length property, which raises dirty flag 128, and
 * non-Default directions are perpendicular to the segment.
 */
namespace Effects2
{
	using Components;

	public class LineEmitter : Effects2.ParticleEmitter, Geometry.ICornerPoints
	{
		public const string LineEmitterName = "line_emitter";

		/// <summary>
		/// Full segment length; each end lies half of it from the local origin. It is zero after
		/// the empty constructor until Expose or an attribute sets it, and IsDefaultAttribute
		/// treats exactly 32 as default.
		/// </summary>
		protected float LineLength;

		protected Effects2.EmitterMode EmitMode;

		/// <summary>
		/// World-space ends cached by UpdateGeometry, which spawning, drawing and the bounds all
		/// read.
		/// </summary>
		protected Geometry.Vector22 StartPoint;

		protected Geometry.Vector22 EndPoint;

		private static readonly Data2.AttributeNameTable AttributeNames;

		static LineEmitter()
		{
			AttributeNames = new Data2.AttributeNameTable(new string[]
			{
				db.StringTable.pae(32916),
				db.StringTable.pae(32932),
			});
		}

		public LineEmitter()
		{
		}

		public float Length
		{
			get
			{
				return LineLength;
			}
			set
			{
				// An unchanged length returns without raising flag 128.
				if (!LineLength.Equals(value))
				{
					LineLength = value;
					MarkDirty(128u);
				}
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
			// No dirty flag is raised, since the cached ends do not depend on the mode.
			EmitMode = a;
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(32888);
		}

		public override void Expose()
		{
			base.Expose();
			// The field is written directly, and both values match what IsDefaultAttribute reports
			// as default.
			LineLength = 32f;
			EmitMode = Effects2.EmitterMode.Default;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			Effects2.LineEmitter other = a as Effects2.LineEmitter;
			if (other != null)
			{
				// Copy goes through the property so a changed length marks the emitter dirty, as the
				// corner setters do. SetAttribute writes the field directly and raises no flag.
				Length = other.LineLength;
				SetEmitMode(other.EmitMode);
			}
			return base.Copy(a);
		}

		public override Data2.ICopyable Clone()
		{
			// A fresh emitter is filled from this one through Copy.
			return new Effects2.LineEmitter().Copy(this);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			UpdateGeometry();
		}

		protected override void OnDrawWire(Core2.ShapeRenderer a, Core2.Color2 b)
		{
			// Draws the cached world ends, so it shows the segment as of the last UpdateGeometry.
			a.DrawSegment(StartPoint, EndPoint, b);
		}

		public override bool ComputeSpawn(ref Geometry.Vector22 a, ref Geometry.Vector22 b)
		{
			// A factor in 0..1 places the spawn point along the segment; 0.25 on a segment from
			// (0, 0) to (40, 0) gives (10, 0).
			Geometry.Vector22.Lerp(out a, ref StartPoint, ref EndPoint, RandomUtil.NextFloatBetween(0f, 1f));
			switch (EmitMode)
			{
			case Effects2.EmitterMode.Default:
			{
				// Default uses the base velocity and returns before the angle spread.
				base.ComputeEmitVelocity(ref b);
				return true;
			}
			case Effects2.EmitterMode.Inward:
			{
				// Inward and Outward are opposite directions along the segment, derived from the
				// same Perpendicular and Normalized pair. They are not opposite perpendicular sides.
				b = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(EndPoint - StartPoint));
				break;
			}
			case Effects2.EmitterMode.Outward:
			{
				b = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(StartPoint - EndPoint));
				break;
			}
			case Effects2.EmitterMode.Both:
			{
				// The random pick chooses one of the two perpendicular directions for each
				// particle.
				if (RandomUtil.NextIntBetween(0, 1) == 0)
				{
					b = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(EndPoint - StartPoint));
				}
				else
				{
					b = Geometry.Vector22.Normalized(Geometry.Vector22.Perpendicular(StartPoint - EndPoint));
				}
				break;
			}
			default:
			{
				// An unknown mode produces no particle.
				return false;
			}
			}
			// Acos yields 0..π and a positive Y maps it to 2π minus that, so Cos(-angle) and
			// Sin(-angle) rebuild the direction. Before that rebuild, the angle is shifted by
			// SpreadMin and randomized by NextFloatSpread with half of the rotation value.
			float angle = (float)System.Math.Acos(b.X);
			if (b.Y > 0f)
			{
				angle = 6.2831855f - angle;
			}
			float rotation = RandomUtil.NextFloatSpread(RotationMin, RotationMax);
			angle = RandomUtil.NextFloatSpread(angle + SpreadMin, rotation * 0.5f);
			b.X = Components.MathUtil.Cos(-angle);
			b.Y = Components.MathUtil.Sin(-angle);
			return true;
		}

		public override int GetAttributeIndex(string a)
		{
			// A name in the table maps to index 9 or 10, and any other name goes to the base
			// class.
			int index = Effects2.LineEmitter.AttributeNames.IndexOf(a);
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
			// Only 9 and 10 are looked up here, which matches the count of 11.
			if (a >= 9 && a < 11)
			{
				return Effects2.LineEmitter.AttributeNames.GetName(a - 9);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 11;
		}

		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			Effects2.LineEmitterAttribute attribute = (Effects2.LineEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.LineEmitterAttribute.Length:
			{
				LineLength = Serialization.ReaderExtensions.ReadSingle(b);
				return true;
			}
			case Effects2.LineEmitterAttribute.EmitMode:
			{
				EmitMode = (Effects2.EmitterMode)Serialization.ReaderExtensions.ReadInt32(b);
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
			Effects2.LineEmitterAttribute attribute = (Effects2.LineEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.LineEmitterAttribute.Length:
			{
				b.Write(LineLength);
				return true;
			}
			case Effects2.LineEmitterAttribute.EmitMode:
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
			Effects2.LineEmitterAttribute attribute = (Effects2.LineEmitterAttribute)a;
			switch (attribute)
			{
			case Effects2.LineEmitterAttribute.Length:
			{
				// This is an exact match with the Expose value of 32.
				return LineLength.Equals(32f);
			}
			case Effects2.LineEmitterAttribute.EmitMode:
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
			int index = a;
			if (index == 0)
			{
				// Corner 0 is the left end and corner 1 the right end. Any other index returns
				// Vector22.Zero.
				return new Geometry.Vector22(-LineLength * 0.5f, 0f);
			}
			if (index != 1)
			{
				return Geometry.Vector22.Zero;
			}
			return new Geometry.Vector22(LineLength * 0.5f, 0f);
		}

		void Geometry.ICornerPoints.SetElementAt(int a, Geometry.Vector22 b)
		{
			// Each handle sits at plus or minus half the length on local X, so the dragged X is
			// doubled back into a length. Corner 1 at x = 20 gives 40, and corner 0 at x = -20
			// gives -2 × -20 = 40. Y is ignored, and any other index changes nothing.
			int index = a;
			if (index != 0)
			{
				if (index == 1)
				{
					Length = 2f * b.X;
				}
				return;
			}
			Length = -2f * b.X;
		}

		int Geometry.ICornerPoints.GetCount()
		{
			return 2;
		}

		protected void UpdateGeometry()
		{
			// Mask 177 includes bit 128, which the Length setter raises. Both ends are plus or
			// minus LineLength / 2 on local X, put through the world matrix. For length 32 and a
			// matrix that only translates by (100, 0), the ends are (84, 0) and (116, 0).
			if (IsDirty(177u))
			{
				Geometry.Matrix2 matrix = GetWorldMatrix();
				StartPoint = matrix * new Geometry.Vector22(-LineLength * 0.5f, 0f);
				EndPoint = matrix * new Geometry.Vector22(LineLength * 0.5f, 0f);
				Shape.Assign(StartPoint, EndPoint);
			}
		}
	}
}
