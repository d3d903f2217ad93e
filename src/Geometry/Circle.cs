/*
 * A mutable 2D circle value, a centre point plus a radius, with containment and overlap tests, a
 * bounding box, a polygon approximation, linear blending and two persistence paths. Text parsing
 * splits on the shared Separators2 set and reads X, Y and radius in that order. Binary persistence
 * writes the centre through Vector22.Write and then the radius, and reading consumes them in the
 * same order. The instance TryParse and Deserialize methods overwrite the whole struct through
 * their static counterparts.
 */
using System;
using System.Globalization;

namespace Geometry
{
    /// <remarks>2d эллипс с одинаковыми осями</remarks>
    public struct Circle : Components.ITextParsable, Serialization.IPersistable
    {
        public Vector22 Center;

        public float Radius;

        /// <summary>
        /// All fields are at their defaults, so the centre is zero and the radius is 0;
        /// TryParseText starts its output from this value.
        /// </summary>
        public static readonly Circle Empty;

        [System.Runtime.CompilerServices.SpecialName]
        public Vector22 GetCenter()
        {
            return Center;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCenter(Vector22 a)
        {
            Center = a;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public float GetRadius()
        {
            return Radius;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetRadius(float a)
        {
            Radius = a;
        }

        public void Set(Vector22 a, float b)
        {
            Center = a;
            Radius = b;
        }

        public void Set(float a, float b, float g)
        {
            Center.X = a;
            Center.Y = b;
            Radius = g;
        }

        public Circle(Vector22 a, float b)
        {
            Center = a;
            Radius = b;
        }

        public Circle(float a, float b, float g)
        {
            Center.X = a;
            Center.Y = b;
            Radius = g;
        }

        public Circle(Circle a)
        {
            Center = a.Center;
            Radius = a.Radius;
        }

        public bool Contains(Vector22 a)
        {
            // Compares squared lengths, so no square root is needed; <= counts a point on the rim
            // as inside. Example: centre (0,0), radius 2 and point (2,0) give 4 <= 4, which is
            // true.
            return (a - Center).LengthSquared() <= Radius * Radius;
        }

        public Bounds GetBounds()
        {
            // Passes the square of side 2*Radius around Center; centre (1,1) with radius 2 passes
            // -1, -1, 4, 4.
            return new Bounds(Center.X - Radius, Center.Y - Radius, 2f * Radius, 2f * Radius);
        }

        public PointList ToPolygon(int a)
        {
            PointList result = new PointList(a);
            // 6.2831855 is 2π as a float, so the a vertices are spaced evenly around a full turn,
            // starting on the +X side at angle 0; with a = 4 they fall at 0, 90, 180 and 270
            // degrees. With a = 0 the loop never runs.
            float num = 6.2831855f / a;
            for (int i = 0; i < a; i++)
            {
                #region variables

                Vector22 nThis;
                nThis = default(Vector22);
                float num2 = num * i;

                #endregion

                nThis.X = Center.X + Radius * (float)Math.Cos(num2);
                nThis.Y = Center.Y + Radius * (float)Math.Sin(num2);
                result[i] = nThis;
            }
            return result;
        }

        public bool Intersects(Circle a)
        {
            // Strict <, so circles that only touch, with the centre distance equal to the sum of
            // the radii, do not count as intersecting. One circle lying inside the other still
            // returns true.
            return (a.Center - Center).LengthSquared() < (a.Radius + Radius) * (a.Radius + Radius);
        }

        public static bool operator ==(Circle a, Circle b)
        {
            return a.Center == b.Center && a.Radius == b.Radius;
        }

        public static bool operator !=(Circle a, Circle b)
        {
            // The radius test is !(==), so a NaN radius reports unequal here just as == reports
            // not equal.
            return a.Center != b.Center || !(a.Radius == b.Radius);
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override bool Equals(object a)
        {
            return a is Circle && this == (Circle)a;
        }

        public override int GetHashCode()
        {
            return Center.GetHashCode() ^ Radius.GetHashCode();
        }

        public static Circle Lerp(Circle a, Circle b, float g)
        {
            Circle result = new Circle();
            // Centre and radius are blended separately with the same factor g, so the circle moves
            // and resizes together.
            Vector22.Lerp(out result.Center, ref a.Center, ref b.Center, g);
            result.Radius = Components.EasingMath.Lerp(a.Radius, b.Radius, g);
            return result;
		}

		public static void Lerp(out Circle a, ref Circle b, ref Circle g, float o) {
			Vector22.Lerp(out a.Center, ref b.Center, ref g.Center, o);
			a.Radius=Components.EasingMath.Lerp(b.Radius, g.Radius, o);
        }

        public static bool TryParseText(string a, IFormatProvider b, out Circle g)
        {
            // Fields are filled one token at a time, so on a false return the earlier fields keep
            // their parsed values and the failing one is 0. Example: the tokens "1", "2", "x" fail
            // with centre (1,2) and radius 0.
            g = Empty;
            string[] array = a.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            // At least X, Y and radius are needed; tokens after the third are ignored.
            if (array.Length < 3)
            {
                return false;
            }
            if (!System.Single.TryParse(array[0], NumberStyles.Float, b, out g.Center.X))
            {
                return false;
            }
            if (!System.Single.TryParse(array[1], NumberStyles.Float, b, out g.Center.Y))
            {
                return false;
            }
            if (!System.Single.TryParse(array[2], NumberStyles.Float, b, out g.Radius))
            {
                return false;
            }
            return true;
        }

        public static Circle ParseText(string a, IFormatProvider b)
        {
            string[] array = a.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (array.Length < 3)
            {
                // Too few tokens throws InvalidCastException with a message from the string table;
                // a token that is not a number makes Single.Parse throw instead.
                throw new System.InvalidCastException(String.Format(db.StringTable.Get(23760), a, typeof(Circle)));
            }
            return new Circle(System.Single.Parse(array[0], b), System.Single.Parse(array[1], b), System.Single.Parse(array[2], b));
        }

        public string ToString(IFormatProvider a)
        {
            return String.Format(a, db.StringTable.Get(23726), Center.X, Center.Y, Radius, ';');
        }

        public bool TryParse(string a, IFormatProvider b)
        {
            return TryParseText(a, b, out this);
        }

        public bool Serialize(Serialization.AttributeWriter a)
        {
            return SerializeTo(a, this);
        }

        public bool Deserialize(Serialization.AttributeReader a)
        {
            return DeserializeFrom(a, out this);
        }

        public static bool SerializeTo(Serialization.AttributeWriter a, Circle b)
        {
            // The first failed write stops the sequence and returns false; the order here must
            // match DeserializeFrom.
            if (!Vector22.Write(a, b.Center))
            {
                return false;
            }
            if (!a.Write(b.Radius))
            {
                return false;
            }
            return true;
        }

        public static bool DeserializeFrom(Serialization.AttributeReader a, out Circle b)
        {
            if (!Vector22.Read(a, out b.Center))
            {
                // Any failed read resets the whole output to default, so a partly read centre
                // never leaks out.
                b = default(Circle);
                return false;
            }
            if (!a.Read(out b.Radius))
            {
                b = default(Circle);
                return false;
            }
            return true;
        }

        public static Circle DeserializeFrom(Serialization.AttributeReader a)
        {
            Circle result;
            // The success flag is dropped, so a failed read yields the default circle.
            DeserializeFrom(a, out result);
            return result;
        }
    }
}
