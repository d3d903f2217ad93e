/*
 * Stores an emitter's placement (origin, offset, direction, angle and colour) as an animation
 * keyframe, blends those values between two keyframes, and exposes them as numbered, named
 * attributes for reading and writing. The default values appear in three places: the constructor,
 * Expose and IsDefaultAttribute. All three must agree. A name is turned into a number by
 * GetAttributeIndex, and GetAttributeName turns it back. SetAttribute, GetAttribute and
 * IsDefaultAttribute cast that number to EmitterPlacementAttribute. Any number with no local case
 * goes to the base keyframe.
 */
namespace Effects2
{
	using Components;
	using Animation;

	/// <summary>
	/// Animation keyframe that stores placement values for an emitter and blends them between two
	/// keyframes.
	/// </summary>
	public class EmitterPlacement : Animation.Keyframe
	{
		protected Geometry.Vector22 Origin;

		protected Geometry.Vector22 Offset;

		protected Geometry.Vector22 Direction;

		/// <summary>
		/// Held in radians. The degree accessors convert on every call and store nothing extra.
		/// </summary>
		protected float Angle;

		protected Core2.Color2 Color;

		private static readonly Data2.AttributeNameTable AttributeNames;

		static EmitterPlacement()
		{
			// The order of this array fixes the local attribute numbers: position 0 becomes index
			// 6 and position 4 becomes index 10. Reordering it changes the number every name
			// resolves to.
			AttributeNames = new Data2.AttributeNameTable(new string[]
			{
				db.StringTable.pae(32970),
				db.StringTable.pae(32990),
				db.StringTable.pae(33004),
				db.StringTable.pae(33018),
				db.StringTable.pae(33032),
			});
		}

		/// <summary>
		/// Angle is not assigned here and keeps its field default of 0. That matches the Angle
		/// default that Expose and IsDefaultAttribute use.
		/// </summary>
		public EmitterPlacement()
		{
			Origin = Geometry.Vector22.Zero;
			Offset = Geometry.Vector22.Zero;
			Direction = Geometry.Vector22.One;
			Color = Core2.Color2.White;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Vector22 GetOrigin()
		{
			return Origin;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOrigin(Geometry.Vector22 a)
		{
			Origin = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Vector22 GetOffset()
		{
			return Offset;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOffset(Geometry.Vector22 a)
		{
			Offset = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Vector22 GetDirection()
		{
			return Direction;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDirection(Geometry.Vector22 a)
		{
			Direction = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetAngleRadians()
		{
			return Angle;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetAngleRadians(float a)
		{
			Angle = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public float GetAngleDegrees()
		{
			// Example: π radians gives 180 degrees. The value is stored only in radians.
			return Angle * 180f / 3.1415927f;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetAngleDegrees(float a)
		{
			// Example: 90 degrees gives about 1.5708 radians, and -90 degrees gives the negative
			// of that. No wrapping into a fixed range is done.
			Angle = a * 3.1415927f / 180f;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Core2.Color2 GetColor()
		{
			return Color;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetColor(Core2.Color2 a)
		{
			Color = a;
		}

		public override void Expose()
		{
			// The base runs first and the five local fields are reset after it. These reset values
			// must match IsDefaultAttribute, or a freshly exposed keyframe would report its
			// attributes as non-default.
			base.Expose();
			Origin = Geometry.Vector22.Zero;
			Offset = Geometry.Vector22.Zero;
			Direction = Geometry.Vector22.One;
			Angle = 0f;
			Color = Core2.Color2.White;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			Effects2.EmitterPlacement other = a as Effects2.EmitterPlacement;
			// If the source is not an EmitterPlacement, the local fields keep their current
			// values. base.Copy still runs and its result is returned.
			if (other != null)
			{
				Origin = other.GetOrigin();
				Offset = other.GetOffset();
				Direction = other.GetDirection();
				Angle = other.GetAngleRadians();
				Color = other.GetColor();
			}
			return base.Copy(a);
		}

		public override Data2.ICopyable Clone()
		{
			// The fresh instance starts from constructor defaults and then takes every local field
			// and whatever base.Copy transfers.
			return new Effects2.EmitterPlacement().Copy(this);
		}

		public override bool Lerp(Animation.Keyframe a, Animation.Keyframe b, float g)
		{
			Effects2.EmitterPlacement source = a as Effects2.EmitterPlacement;
			Effects2.EmitterPlacement target = b as Effects2.EmitterPlacement;
			if (source != null && target != null)
			{
				// Each field is blended linearly between the source and target keyframes. The
				// result is written into this keyframe. If either keyframe is not an
				// EmitterPlacement, nothing is blended here and only the base class runs.
				Geometry.Vector22.Lerp(out Offset, ref source.Offset, ref target.Offset, g);
				Geometry.Vector22.Lerp(out Origin, ref source.Origin, ref target.Origin, g);
				Geometry.Vector22.Lerp(out Direction, ref source.Direction, ref target.Direction, g);
				// The angle is blended as a plain number, so it does not take the shorter way
				// around. Blending 6 radians to 0.2 radians sweeps back through π.
				Angle = Components.EasingMath.Lerp(source.Angle, target.Angle, g);
				Core2.Color2.Lerp(out Color, ref source.Color, ref target.Color, g);
			}
			// base.Lerp runs and its result is returned whether or not the local fields were
			// blended.
			return base.Lerp(a, b, g);
		}

		public override int GetAttributeIndex(string a)
		{
			int index = Effects2.EmitterPlacement.AttributeNames.IndexOf(a);
			if (index >= 0)
			{
				// The five local attributes take indices 6 through 10. That leaves a count of 11,
				// which must match GetAttributeName and GetAttributeCount.
				return index + 6;
			}
			// This name is tested only after the table lookup fails, so a name found in the table
			// always takes its table index first.
			if (a == db.StringTable.pae(32954))
			{
				// An alternate name maps to index 7, the same slot as the second name in the
				// table.
				return 6 + 1;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			// Example: index 8 reads table position 2. Indices below 6 or above 10 go to the base.
			if (a >= 6 && a < 11)
			{
				return Effects2.EmitterPlacement.AttributeNames.GetName(a - 6);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			// 11 is one past the highest local index, 10.
			return 11;
		}

		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			// Any number that matches no case below falls through to the base.
			Effects2.EmitterPlacementAttribute attribute = (Effects2.EmitterPlacementAttribute)a;
			switch (attribute)
			{
			case Effects2.EmitterPlacementAttribute.Origin:
			{
				Origin = Geometry.Vector22.Read(b);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Offset:
			{
				Offset = Geometry.Vector22.Read(b);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Direction:
			{
				Direction = Geometry.Vector22.Read(b);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Angle:
			{
				// The stored number is taken as radians with no degree conversion. GetAttribute
				// writes the same radian value back.
				Angle = Serialization.ReaderExtensions.ReadSingle(b);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Color:
			{
				Color = Serialization.ReaderExtensions.ReadAkvValue(b);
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
			Effects2.EmitterPlacementAttribute attribute = (Effects2.EmitterPlacementAttribute)a;
			switch (attribute)
			{
			case Effects2.EmitterPlacementAttribute.Origin:
			{
				Geometry.Vector22.Write(b, Origin);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Offset:
			{
				Geometry.Vector22.Write(b, Offset);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Direction:
			{
				Geometry.Vector22.Write(b, Direction);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Angle:
			{
				b.Write(Angle);
				return true;
			}
			case Effects2.EmitterPlacementAttribute.Color:
			{
				b.Write(Color);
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
			Effects2.EmitterPlacementAttribute attribute = (Effects2.EmitterPlacementAttribute)a;
			switch (attribute)
			{
			case Effects2.EmitterPlacementAttribute.Origin:
			{
				// The comparison is exact, so a value that drifted by a tiny float error counts as
				// non-default and is treated as a set attribute.
				return Origin == Geometry.Vector22.Zero;
			}
			case Effects2.EmitterPlacementAttribute.Offset:
			{
				return Offset == Geometry.Vector22.Zero;
			}
			case Effects2.EmitterPlacementAttribute.Direction:
			{
				return Direction == Geometry.Vector22.One;
			}
			case Effects2.EmitterPlacementAttribute.Angle:
			{
				// float.Equals treats -0 as equal to 0, so a negative zero angle counts as
				// default. NaN does not.
				return Angle.Equals(0f);
			}
			case Effects2.EmitterPlacementAttribute.Color:
			{
				return Color == Core2.Color2.White;
			}
			default:
			{
				return base.IsDefaultAttribute(a);
			}
			}
		}
	}
}
