/*
 * A mutable corner record with a position, an extent and a colour, all held in public fields.
 * Implicit conversions expose the position as a Vector22 and the colour as a Color2, and equality
 * compares all five fields by value. Static Transform applies a 2x3 affine matrix to the position.
 * Static Interpolate blends every field linearly. Both write into an existing target, which lets
 * Quad update its corners in place.
 */
using System;
using System.Globalization;
using Components;
using Core2;
using Geometry;
using db;

namespace Geometry2
{
    /// <summary>
    /// A corner with position, extent and colour.
    /// </summary>
    public class Vertex : IResettable
    {
        public float PosX;
        public float PosY;
        public float ExtentX;
        public float ExtentY;
        public Color2 Style;

        public Vertex()
        {
            // New vertices start white with zero position and extent, the same state Reset
            // produces.
            Style = Color2.White;
        }

        public Vector22 AsPoint()
        {
            // Goes through the implicit Vector22 conversion below, so the result is a new point
            // holding PosX and PosY.
            return this;
        }

        public void SetPosition(Vector22 value)
        {
            PosX = value.X;
            PosY = value.Y;
        }

        public Vector22 GetExtent()
        {
            return new Vector22(ExtentX, ExtentY);
        }

        public void SetExtent(Vector22 value)
        {
            ExtentX = value.X;
            ExtentY = value.Y;
        }

        public Color2 GetStyle()
        {
            return Style;
        }

        public void SetStyle(Color2 value)
        {
            Style = value;
        }

        public override bool Equals(object obj)
        {
            Vertex other = obj as Vertex;
            return other != null && other == this;
        }

        public override int GetHashCode()
        {
            return (PosX.GetHashCode() & 255) << 24 | (PosY.GetHashCode() & 255) << 16 | (ExtentX.GetHashCode() & 255) << 8 | ExtentX.GetHashCode() & 255;
        }

        public override string ToString()
        {
            // Formats with the invariant culture, so decimal separators do not follow the current
            // culture.
            return ToFormattedString(CultureInfo.InvariantCulture);
        }

        public string ToFormattedString(IFormatProvider provider)
        {
            return string.Format(provider, StringTable.Get(39786), PosX, PosY, ExtentX, ExtentY, Style);
        }

        public void Offset(float x, float y)
        {
            // Only the position moves; the extent stays as it is.
            PosX += x;
            PosY += y;
        }

        public void Offset(Vector22 offset)
        {
            PosX += offset.X;
            PosY += offset.Y;
        }

        public void Reset()
        {
            PosX = 0f;
            PosY = 0f;
            ExtentX = 0f;
            ExtentY = 0f;
            Style = Color2.White;
        }

        public Vertex CopyFrom(Vertex other)
        {
            PosX = other.PosX;
            PosY = other.PosY;
            ExtentX = other.ExtentX;
            ExtentY = other.ExtentY;
            Style = other.Style;
            return this;
        }

        public static implicit operator Vector22(Vertex vertex)
        {
            return new Vector22(vertex.PosX, vertex.PosY);
        }

        public static implicit operator Color2(Vertex vertex)
        {
            return vertex.Style;
        }

        public static bool operator ==(Vertex left, Vertex right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }
            if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
            {
                return false;
            }
            // float.Equals treats NaN as equal to NaN, unlike ==, so a vertex with NaN fields
            // still equals an identical vertex by value.
            return left.PosX.Equals(right.PosX) && left.PosY.Equals(right.PosY) && left.ExtentX.Equals(right.ExtentX) && left.ExtentY.Equals(right.ExtentY) && left.Style == right.Style;
        }

        public static bool operator !=(Vertex left, Vertex right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return false;
            }
            if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
            {
                return true;
            }
            return !left.PosX.Equals(right.PosX) || !left.PosY.Equals(right.PosY) || !left.ExtentX.Equals(right.ExtentX) || !left.ExtentY.Equals(right.ExtentY) || left.Style != right.Style;
        }

        public static void Transform(Vertex target, Matrix2 matrix, Vertex source)
        {
            // Affine transform: with M11=1, M12=0, M13=5, M21=0, M22=1 and M23=2, the point (2,3)
            // becomes (7,5); extent and style are copied over unchanged.
            target.PosX = matrix.M11 * source.PosX + matrix.M12 * source.PosY + matrix.M13;
            target.PosY = matrix.M21 * source.PosX + matrix.M22 * source.PosY + matrix.M23;
            target.ExtentX = source.ExtentX;
            target.ExtentY = source.ExtentY;
            target.Style = source.Style;
        }

        public static void Transform(Vertex target, Matrix2 matrix, Vector22 point)
        {
            // Writes only the position; the target's extent and style stay as they were.
            target.PosX = matrix.M11 * point.X + matrix.M12 * point.Y + matrix.M13;
            target.PosY = matrix.M21 * point.X + matrix.M22 * point.Y + matrix.M23;
        }

        public static void Interpolate(Vertex target, Vertex from, Vertex to, float amount)
        {
            // Linear blend: from 0 to 8 with amount 0.25 gives 2; amount is not clamped, so values
            // outside 0 to 1 extrapolate.
            target.PosX = from.PosX + (to.PosX - from.PosX) * amount;
            target.PosY = from.PosY + (to.PosY - from.PosY) * amount;
            target.ExtentX = from.ExtentX + (to.ExtentX - from.ExtentX) * amount;
            target.ExtentY = from.ExtentY + (to.ExtentY - from.ExtentY) * amount;
            // The colour blends through Color2 subtraction, scaling and addition in the same way.
            target.Style = from.Style + (to.Style - from.Style) * amount;
        }
    }
}
