/*
 * Emits particles from a circle around the emitter's world position, either anywhere inside it or
 * on its rim, and gives each one a direction that depends on Shape. ParticleEmitter.EmitParticle
 * calls the overridden ComputeEmission. That method picks a local point on or in the circle and
 * moves it by WorldMatrix. It then either keeps the base velocity or aims along the radius. Radius
 * and Shape join the base attribute table at indexes 13 and 14, and a single editor handle drives
 * Radius.
 */
using System;
using System.Runtime.CompilerServices;
using Components;
using Geometry;
using Serialization;
using db;
using Effects2;
using Data2;
using Core2;

namespace App.Drawing
{
	public class CircleEmitter : ParticleEmitter, ICornerPoints
	{
		public const string TypeKeyCircle = "circle_emitter";

		/// <summary>
		/// Circle radius in local units. Expose sets it to 32, and IsDefaultAttribute treats 32 as
		/// the default.
		/// </summary>
		protected float Radius;
		protected EmitterMode Shape;

		private static readonly AttributeNameTable attributeNames;

		public CircleEmitter()
		{
		}

		[SpecialName]
		public float GetRadius()
		{
			return Radius;
		}

		[SpecialName]
		public void SetRadius(float a)
		{
			Radius = a;
		}

		[SpecialName]
		public EmitterMode GetShape()
		{
			return Shape;
		}

		[SpecialName]
		public void SetShape(EmitterMode a)
		{
			Shape = a;
		}

		public override string GetTypeName()
		{
			return StringTable.pae(34874);
		}

		public override void Expose()
		{
			base.Expose();
			SetRadius(32f);
			SetShape(EmitterMode.Area);
		}

		/// <summary>
		/// Copies Radius and Shape only when a is a CircleEmitter, then always lets the base copy
		/// its own fields.
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			CircleEmitter other = a as CircleEmitter;
			if (other != null)
			{
				SetRadius(other.Radius);
				SetShape(other.Shape);
			}
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new CircleEmitter().Copy(this);
		}

		protected override void OnDrawWire(ShapeRenderer a, Color2 b)
		{
			a.DrawCircle(GetWorldFacing(), Radius, b);
		}

		public override bool ComputeEmission(ref Vector22 a, ref Vector22 b)
		{
			// Uniform angle over a full turn (2π radians).
			float angle = RandomUtil.NextFloatBetween(0f, 6.2831855f);
			float num = Radius;
			// Area picks a distance anywhere from 0 to Radius, which fills the disc. Every other
			// mode keeps the full Radius, so points land on the rim.
			if (Shape == EmitterMode.Area)
			{
				num = RandomUtil.NextFloatBetween(0f, Radius);
			}
			a.X = MathUtil.Cos(angle) * num;
			a.Y = MathUtil.Sin(angle) * num;
			// The point is built around the local origin and only then moved into world space.
			a = (Matrix2)WorldMatrix * a;
			switch (Shape)
			{
			// Area keeps the base velocity and skips the reorientation and jitter below.
			case EmitterMode.Area:
				base.ComputeVelocity(ref b);
				return true;
			case EmitterMode.Inward:
				b = Vector22.Normalized(GetWorldFacing() - a);
				break;
			case EmitterMode.Outward:
				b = Vector22.Normalized(a - GetWorldFacing());
				break;
			case EmitterMode.Both:
				// Both chooses outward when the draw is 0 and inward otherwise.
				if (RandomUtil.NextIntBetween(0, 1) == 0)
				{
					b = Vector22.Normalized(a - GetWorldFacing());
				}
				else
				{
					b = Vector22.Normalized(GetWorldFacing() - a);
				}
				break;
			// Unknown modes emit nothing, and EmitParticle receives false.
			default:
				return false;
			}
			// Recovers the heading from the unit direction. Acos gives 0..π, and a positive Y
			// mirrors it to 2π minus that, so the stored angle is negated. Example: b = (0, 1)
			// gives π/2, then 3π/2; cos(-3π/2) and sin(-3π/2) rebuild (0, 1).
			angle = (float)Math.Acos((double)b.X);
			if (b.Y > 0f)
			{
				angle = 6.2831855f - angle;
			}
			// Same jitter as the base ComputeVelocity. The heading plus AngleSpread is redrawn,
			// with half of a MinRadius/MaxRadius draw as the second argument.
			float num2 = RandomUtil.NextFloatSpread(MinRadius, MaxRadius);
			angle = RandomUtil.NextFloatSpread(angle + AngleSpread, num2 * 0.5f);
			b.X = MathUtil.Cos(-angle);
			b.Y = MathUtil.Sin(-angle);
			return true;
		}

		/// <summary>
		/// The own names follow the base's 13 attributes, so they map to 13 and 14. Any other name
		/// falls through to the base.
		/// </summary>
		public override int GetAttributeIndex(string a)
		{
			int num = attributeNames.IndexOf(a);
			if (num >= 0)
			{
				return num + 13;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			if (a >= 13 && a < 15)
			{
				return attributeNames.GetName(a - 13);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 15;
		}

		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((CircleEmitterAttribute)a)
			{
			case CircleEmitterAttribute.Radius:
				Radius = ReaderExtensions.ReadSingle(b);
				return true;
			case CircleEmitterAttribute.Shape:
				Shape = (EmitterMode)ReaderExtensions.ReadInt32(b);
				return true;
			default:
				return base.SetAttribute(a, b);
			}
		}

		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((CircleEmitterAttribute)a)
			{
			case CircleEmitterAttribute.Radius:
				b.Write(Radius);
				return true;
			case CircleEmitterAttribute.Shape:
				b.Write((int)Shape);
				return true;
			default:
				return base.GetAttribute(a, b);
			}
		}

		public override bool IsDefaultAttribute(int a)
		{
			switch ((CircleEmitterAttribute)a)
			{
			case CircleEmitterAttribute.Radius:
				return Radius.Equals(32f);
			case CircleEmitterAttribute.Shape:
				return Shape == EmitterMode.Area;
			default:
				return base.IsDefaultAttribute(a);
			}
		}

		/// <summary>
		/// The circle offers one handle at (Radius, 0) in local space. Moving it sets Radius from
		/// the X value alone and ignores Y.
		/// </summary>
		Vector22 ICornerPoints.GetElementAt(int a)
		{
			return new Vector22(Radius, 0f);
		}

		void ICornerPoints.SetElementAt(int a, Vector22 b)
		{
			Radius = b.X;
		}

		int ICornerPoints.GetCount()
		{
			return 1;
		}

		static CircleEmitter()
		{
			attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.pae(34906),
				StringTable.pae(34922)
			});
		}
	}
}
