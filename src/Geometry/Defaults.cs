/*
 * Holds four integers, X1, Y1, X2 and Y2, and provides arithmetic on them, corner points around an
 * origin, text parsing and attribute serialization. The corner methods negate X1 and Y1 and keep
 * X2 and Y2 as they are, so the four corners form a box around the origin. Parsing and binary
 * reading and writing all keep the order X1, Y1, X2, Y2. The instance TryParse, Serialize and
 * Deserialize forward to the static TryParseCorners, WriteCorners and ReadCorners. Every operator
 * takes the struct by value, so it returns a new value and never changes its arguments.
 */
using System;
using System.Globalization;
using Geometry;
using Components;
using Serialization;

namespace Geometry
{
    public struct Defaults : ITextParsable, IPersistable
    {
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;

        /// <summary>
        /// All four values are zero. TryParseCorners starts from this value, so any field a failed
        /// parse does not reach stays at zero.
        /// </summary>
        public static readonly Defaults Empty = new Defaults(0, 0, 0, 0);

        /* constructor */
        public Defaults(Defaults other)
        {
            X1 = other.X1;
            Y1 = other.Y1;
            X2 = other.X2;
            Y2 = other.Y2;
        }

        /// <summary>
        /// Maps Left to X1, Top to Y1, Width to X2 and Height to Y2. Each (int) cast truncates
        /// toward zero if those members are not already integers.
        /// </summary>
        public Defaults(Alignment alignment)
        {
            X1 = (int)alignment.Left;
            Y1 = (int)alignment.Top;
            X2 = (int)alignment.Width;
            Y2 = (int)alignment.Height;
        }

        public Defaults(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        /// <summary>
        /// Sets all four fields to the same value, e.g. new Defaults(5) equals new Defaults(5, 5,
        /// 5, 5).
        /// </summary>
        public Defaults(int value)
        {
            X1 = value;
            Y1 = value;
            X2 = value;
            Y2 = value;
        }

        public int GetX1()
        {
            return X1;
        }

        public void SetX1(int value)
        {
            X1 = value;
        }

        public int GetY1()
        {
            return Y1;
        }

        public void SetY1(int value)
        {
            Y1 = value;
        }

        public int GetX2()
        {
            return X2;
        }

        public void SetX2(int value)
        {
            X2 = value;
        }

        public int GetY2()
        {
            return Y2;
        }

        public void SetY2(int value)
        {
            Y2 = value;
        }

        public int SumY()
        {
            return Y1 + Y2;
        }

        public int SumX()
        {
            return X1 + X2;
        }

        /// <summary>
        /// Packs the two sums into a Size, e.g. (2, 3, 10, 8) gives Size(12, 11). OffsetCorners
        /// leaves both sums unchanged.
        /// </summary>
        public Size SumPoint()
        {
            return new Size(X1 + X2, Y1 + Y2);
        }

        /// <summary>
        /// The four corner methods build a box around the origin. For (2, 3, 10, 8) they give (-2,
        /// -3), (10, -3), (10, 8) and (-2, 8), which are GetCorner's indices 0 to 3.
        /// </summary>
        public Point CornerNegatedA()
        {
            return new Point(-X1, -Y1);
        }

        public Point CornerNegatedB()
        {
            return new Point(X2, -Y1);
        }

        public Point CornerPositive()
        {
            return new Point(X2, Y2);
        }

        public Point CornerMixed()
        {
            return new Point(-X1, Y2);
        }

        public bool IsZero()
        {
            return X1 == 0 && X2 == 0 && Y1 == 0 && Y2 == 0;
        }

        /* override */
        public override bool Equals(object obj)
        {
            return obj is Defaults && this == (Defaults)obj;
        }

        public override int GetHashCode()
        {
            // XORs the four field hashes. Equal values always give equal hashes, which Equals and
            // == depend on.
            return X1.GetHashCode() ^ X2.GetHashCode() ^ Y1.GetHashCode() ^ Y2.GetHashCode();
        }

        /* override */
        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        public string ToString(IFormatProvider provider)
        {
            // Joins the fields with ';' in the order X1, Y1, X2, Y2, e.g. "2;3;10;8".
            // TryParseCorners and ParseCorners can read this back only if Separators.Separators2
            // includes ';'.
            return string.Format(provider, "{0}{4}{1}{4}{2}{4}{3}", X1, Y1, X2, Y2, ';');
        }

        public static bool TryParseCorners(string text, IFormatProvider provider, out Defaults result)
        {
            result = Empty;
            // Splits on Separators.Separators2, drops empty pieces and needs at least four pieces;
            // extra pieces are ignored. A null text throws when Split is called.
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4) return false;
            // Each field is written into result as its piece parses, and int.TryParse sets a
            // failing field to 0. If ';' is a separator, "1;2;x;4" returns false with result (1,
            // 2, 0, 0).
            if (!int.TryParse(parts[0], NumberStyles.Integer, provider, out result.X1)) return false;
            if (!int.TryParse(parts[1], NumberStyles.Integer, provider, out result.Y1)) return false;
            if (!int.TryParse(parts[2], NumberStyles.Integer, provider, out result.X2)) return false;
            if (!int.TryParse(parts[3], NumberStyles.Integer, provider, out result.Y2)) return false;
            return true;
        }

        public static Defaults ParseCorners(string text, IFormatProvider provider)
        {
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            // Throws InvalidCastException when fewer than four pieces remain. int.Parse throws its
            // own FormatException or OverflowException on a bad or out-of-range piece.
            if (parts.Length < 4) throw new InvalidCastException(text + " to " + typeof(Defaults));
            return new Defaults(int.Parse(parts[0], provider), int.Parse(parts[1], provider), int.Parse(parts[2], provider), int.Parse(parts[3], provider));
        }

        /* Serializable */
        public static bool WriteCorners(AttributeWriter writer, Defaults value)
        {
            // Writes X1, Y1, X2, Y2 in this order, which ReadCorners must match. It stops at the
            // first write the writer reports as failed, so the output may hold only some of the
            // values.
            if (!writer.Write(value.X1)) return false;
            if (!writer.Write(value.Y1)) return false;
            if (!writer.Write(value.X2)) return false;
            if (!writer.Write(value.Y2)) return false;
            return true;
        }

        /* Deserializable */
        public static bool ReadCorners(AttributeReader reader, out Defaults value)
        {
            // Reads in the same order WriteCorners writes. Any failed read replaces the whole
            // value with all zeros before returning false, so a half-filled result is never
            // returned.
            if (!reader.Read(out value.X1)) {
                value = new Defaults();
                return false;
            }

            if (!reader.Read(out value.Y1)) {
                value = new Defaults();
                return false;
            }

            if (!reader.Read(out value.X2)) {
                value = new Defaults();
                return false;
            }

            if (!reader.Read(out value.Y2)) {
                value = new Defaults();
                return false;
            }

            return true;
        }

        public static Defaults ReadCorners(AttributeReader reader)
        {
            Defaults value;
            // The success flag is dropped, so a failed read yields (0, 0, 0, 0), which cannot be
            // told apart from a stored zero value.
            ReadCorners(reader, out value);
            return value;
        }

        /* source copy */
        public void SetAll(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        /* offset */
        public void OffsetCorners(Point offset)
        {
            // Moves the first pair by the offset and the second pair against it, so X1 + X2 and Y1
            // + Y2 stay the same: (2, 3, 10, 8) offset by (1, 1) becomes (3, 4, 9, 7).
            X1 += offset.X;
            Y1 += offset.Y;
            X2 -= offset.X;
            Y2 -= offset.Y;
        }

        /* value copy */
        public Defaults Clone()
        {
            // Assigning this struct already copies it; Clone gives the same result through the
            // copy constructor.
            return new Defaults(this);
        }

        public Point GetCorner(int index)
        {
            var corner = index;

            // Any index outside 0 to 3, negative ones included, falls back to the index 0 corner
            // instead of throwing.
            if (corner == 0)
                return CornerNegatedA();
            else if (corner == 1)
                return CornerNegatedB();
            else if (corner == 2)
                return CornerPositive();
            else if (corner == 3)
                return CornerMixed();
            else
                return CornerNegatedA();
        }

        /* comparison */
        public static bool operator ==(Defaults left, Defaults right)
        {
            return left.X1 == right.X1 && left.X2 == right.X2 && left.Y1 == right.Y1 && left.Y2 == right.Y2;
        }

        /* comparison */
        public static bool operator !=(Defaults left, Defaults right)
        {
            return left.X1 != right.X1 || left.X2 != right.X2 || left.Y1 != right.Y1 || left.Y2 != right.Y2;
        }

        public static Defaults operator +(Defaults left, Defaults right)
        {
            return new Defaults(left.X1 + right.X1, left.Y1 + right.Y1, left.X2 + right.X2, left.Y2 + right.Y2);
        }

        public static Defaults operator -(Defaults left, Defaults right)
        {
            return new Defaults(left.X1 - right.X1, left.Y1 - right.Y1, left.X2 - right.X2, left.Y2 - right.Y2);
        }

        public static Defaults operator *(Defaults value, int factor)
        {
            // value is a copy, so it is scaled in place and returned without touching the caller's
            // variable, e.g. (2, 3, 10, 8) * 2 gives (4, 6, 20, 16). Products past the int range
            // wrap unless the code runs in a checked context.
            value.X1 *= factor;
            value.Y1 *= factor;
            value.X2 *= factor;
            value.Y2 *= factor;
            return value;
        }

        public static Defaults operator *(int factor, Defaults value)
        {
            value.X1 *= factor;
            value.Y1 *= factor;
            value.X2 *= factor;
            value.Y2 *= factor;
            return value;
        }

        public static Defaults operator *(Defaults value, Size factor)
        {
            // Scales X1 and X2 by factor.X and Y1 and Y2 by factor.Y, e.g. (2, 3, 10, 8) * Size(2,
            // 3) gives (4, 9, 20, 24).
            value.X1 *= factor.X;
            value.Y1 *= factor.Y;
            value.X2 *= factor.X;
            value.Y2 *= factor.Y;
            return value;
        }

        public static Defaults operator *(Size factor, Defaults value)
        {
            value.X1 *= factor.X;
            value.Y1 *= factor.Y;
            value.X2 *= factor.X;
            value.Y2 *= factor.Y;
            return value;
        }

        public static Defaults operator /(Defaults value, int divisor)
        {
            // Integer division truncates toward zero, e.g. (5, -5, 7, 3) / 2 gives (2, -2, 3, 1).
            // A divisor of 0 throws DivideByZeroException.
            value.X1 /= divisor;
            value.Y1 /= divisor;
            value.X2 /= divisor;
            value.Y2 /= divisor;
            return value;
        }

        public static implicit operator Alignment(Defaults value)
        {
            return new Alignment(value);
        }

        public bool TryParse(string text, IFormatProvider provider)
        {
            // Assigning through out this replaces the whole instance. On failure it therefore
            // holds the partial result from TryParseCorners, not its old values.
            return TryParseCorners(text, provider, out this);
        }

        public bool Serialize(AttributeWriter writer)
        {
            return WriteCorners(writer, this);
        }

        public bool Deserialize(AttributeReader reader)
        {
            // On a failed read the instance is reset to all zeros and loses its previous values.
            return ReadCorners(reader, out this);
        }
    }
}
