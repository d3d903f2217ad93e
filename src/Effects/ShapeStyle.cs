/*
 * Holds a shape's tint offset, scale, rotation, colour mode and hidden flag as a keyframe, and
 * exposes them as attributes 6 to 10 after the base keyframe's own. The animation system blends
 * two of these through Lerp. Serialization reads and writes each value by index through
 * SetAttribute and GetAttribute, and asks IsDefaultAttribute whether a value still matches its
 * default.
 */
using Animation;
using Components;
using Core2;
using Data2;
using Geometry;
using Serialization;

namespace Effects
{
	public class ShapeStyle : Keyframe
	{
		/// <summary>
		/// Each index is 6 plus the name's position in attributeNames. GetAttributeCount returns
		/// 11, one past the last index.
		/// </summary>
		private const int TintAttribute = 6;
		private const int ScaleAttribute = 7;
		private const int RotationAttribute = 8;
		private const int ModeAttribute = 9;
		private const int HiddenAttribute = 10;

		protected Vector22 Tint;
		protected float Scale;
		protected float Rotation;
		protected Color2 Mode;
		protected bool Hidden;
		/// <summary>
		/// Names for attributes 6 to 10, in index order. GetAttributeIndex and GetAttributeName
		/// convert between a position here and an index by adding or subtracting 6.
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable (new string[] {
			db.StringTable.GetString (74622),
			db.StringTable.GetString (74642),
			db.StringTable.GetString (74656),
			db.StringTable.GetString (74668),
			db.StringTable.GetString (74682)
		});
		public ShapeStyle ()
		{
			Tint = (Vector22)Point.Zero;
			Scale = 1f;
			Mode = Color2.White;
		}
		public Vector22 GetTint ()
		{
			return Tint;
		}
		public void SetTint (Vector22 a)
		{
			Tint = a;
		}
		public float GetScale ()
		{
			return Scale;
		}
		public void SetScale (float a)
		{
			Scale = a;
		}
		public float GetRotation ()
		{
			return Rotation;
		}
		public void SetRotation (float a)
		{
			Rotation = a;
		}
		public Color2 GetMode ()
		{
			return Mode;
		}
		public void SetMode (Color2 a)
		{
			Mode = a;
		}
		public bool GetHidden ()
		{
			return Hidden;
		}
		public void SetHidden (bool a)
		{
			Hidden = a;
		}
		public override void Expose ()
		{
			base.Expose ();
			// These are the same defaults IsDefaultAttribute tests, so after Expose it reports
			// each of these attributes as default.
			Tint = Vector22.Zero;
			Scale = 1f;
			Rotation = 0f;
			Mode = Color2.White;
			Hidden = false;
		}
		public override ICopyable Copy (ICopyable a)
		{
			ShapeStyle b = a as ShapeStyle;
			if (b != null) {
				Tint = b.Tint;
				Scale = b.Scale;
				Rotation = b.Rotation;
				Mode = b.Mode;
				Hidden = b.Hidden;
			}
			// Base fields are copied whether or not the source is a ShapeStyle, and the base
			// result is returned.
			return base.Copy (a);
		}
		public override ICopyable Clone ()
		{
			// Copies this instance into a fresh one and returns Copy's result.
			return new ShapeStyle ().Copy (this);
		}
		public override bool Lerp (Keyframe a, Keyframe b, float g)
		{
			ShapeStyle o = a as ShapeStyle;
			ShapeStyle r = b as ShapeStyle;
			if (o != null && r != null) {
				// Fields blend only when both ends are ShapeStyle; otherwise they keep their
				// previous values.
				SetTint (Vector22.Lerp (o.Tint, r.Tint, g));
				SetScale (EasingMath.Lerp (o.Scale, r.Scale, g));
				SetRotation (EasingMath.Lerp (o.Rotation, r.Rotation, g));
				Color2.Lerp (out Mode, ref o.Mode, ref r.Mode, g);
				// A flag cannot be blended, so it keeps a's value for every g below 1 and takes
				// b's only once g reaches 1.
				SetHidden (g < 1f ? o.Hidden : r.Hidden);
			}
			return base.Lerp (a, b, g);
		}
		public override int GetAttributeIndex (string a)
		{
			int b = attributeNames.IndexOf (a);
			if (b >= 0) {
				// For example, the third name gives 2 + 6 = 8, which is RotationAttribute.
				return b + 6;
			}
			return base.GetAttributeIndex (a);
		}
		public override string GetAttributeName (int a)
		{
			if (a >= 6 && a < 11) {
				return attributeNames.GetName (a - 6);
			}
			return base.GetAttributeName (a);
		}
		public override int GetAttributeCount ()
		{
			return 11;
		}
		public override bool SetAttribute (int a, AttributeReader b)
		{
			switch (a) {
			case TintAttribute:
				Tint = Vector22.Read (b);
				return true;
			case ScaleAttribute:
				Scale = ReaderExtensions.ReadSingle (b);
				return true;
			case RotationAttribute:
				Rotation = ReaderExtensions.ReadSingle (b);
				return true;
			case ModeAttribute:
				Mode = ReaderExtensions.ReadAkvValue (b);
				return true;
			case HiddenAttribute:
				Hidden = ReaderExtensions.ReadBool (b);
				return true;
			default:
				return base.SetAttribute (a, b);
			}
		}
		public override bool GetAttribute (int a, AttributeWriter b)
		{
			switch (a) {
			case TintAttribute:
				Vector22.Write (b, Tint);
				return true;
			case ScaleAttribute:
				b.Write (Scale);
				return true;
			case RotationAttribute:
				b.Write (Rotation);
				return true;
			case ModeAttribute:
				b.Write (Mode);
				return true;
			case HiddenAttribute:
				b.Write (Hidden);
				return true;
			default:
				return base.GetAttribute (a, b);
			}
		}
		public override bool IsDefaultAttribute (int a)
		{
			switch (a) {
			case TintAttribute:
				return Tint == Vector22.Zero;
			case ScaleAttribute:
				return Scale.Equals (1f);
			case RotationAttribute:
				return Rotation.Equals (0f);
			case ModeAttribute:
				return Mode == Color2.White;
			case HiddenAttribute:
				// Not hidden is the default, matching Expose.
				return !Hidden;
			default:
				return base.IsDefaultAttribute (a);
			}
		}
	}
}
