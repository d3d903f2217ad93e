/*
 * Holds an integer pair X and Y with equality, implicit conversions to the float Size2 and to
 * Point, text parsing and attribute serialization. Parsing and binary reading and writing keep the
 * order X then Y. The instance TryParse, Serialize and Deserialize forward to the static
 * TryParseCoords, WriteCoords and ReadCoords.
 */
using System;
using System.Globalization;
using Components;
using Serialization;

namespace Geometry
{
    public struct Size : ITextParsable, IPersistable
    {
        public int X;
        public int Y;

        /// <summary>
        /// Zero is also the starting value for TryParseCoords, so fields a failed parse does not
        /// reach stay 0.
        /// </summary>
        public static readonly Size Zero = new Size(0, 0);
        public static readonly Size One = new Size(1, 1);

        /* constructor */
        public Size(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Size(Size other)
        {
            X = other.X;
            Y = other.Y;
        }

        public int GetX()
        {
            return X;
        }

        public void SetX(int value)
        {
            X = value;
        }

        public int GetY()
        {
            return Y;
        }

        public void SetY(int value)
        {
            Y = value;
        }

        public bool IsZero()
        {
            return X == 0 && Y == 0;
        }

        /* override */
        public override bool Equals(object obj)
        {
            return obj is Size && this == (Size)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        /* override */
        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        public string ToString(IFormatProvider provider)
        {
            // The arguments are X, ';' and Y, so the output is X, a comma, Y and then ';', e.g. X
            // = 3, Y = 4 gives "3,4;".
            return string.Format(provider, "{0},{2}{1}", X, ';', Y);
        }

        /* source copy */
        public void SetCoords(int x, int y)
        {
            X = x;
            Y = y;
        }

        /* value copy */
        public Size Clone()
        {
            return new Size(this);
        }

        /* comparison */
        public static bool operator ==(Size left, Size right)
        {
            return left.X == right.X && left.Y == right.Y;
        }

        /* comparison */
        public static bool operator !=(Size left, Size right)
        {
            return left.X != right.X || left.Y != right.Y;
        }

        public static implicit operator Size2(Size size)
        {
            // Each int converts to float, so values above 16,777,216 in magnitude may be rounded.
            return new Size2(size.X, size.Y);
        }

        public static implicit operator Point(Size size)
        {
            // Copies X and Y into a Point unchanged.
            return new Point(size.X, size.Y);
        }

        public static bool TryParseCoords(string text, IFormatProvider provider, out Size result)
        {
            result = Zero;
            // Needs at least two non-empty pieces after splitting on Separators.Separators2;
            // further pieces are ignored. Fields are written as they parse, so if ';' is a
            // separator, "7;x" returns false with X = 7 and Y = 0.
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return false;
            if (!int.TryParse(parts[0], NumberStyles.Integer, provider, out result.X)) return false;
            if (!int.TryParse(parts[1], NumberStyles.Integer, provider, out result.Y)) return false;
            return true;
        }

        public static Size ParseCoords(string text, IFormatProvider provider)
        {
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            // Throws InvalidCastException for fewer than two pieces. int.Parse throws
            // FormatException or OverflowException for a bad piece.
            if (parts.Length < 2) throw new InvalidCastException(text + " to " + typeof(Size));
            var result = new Size();
            result.X = int.Parse(parts[0], NumberStyles.Integer, provider);
            result.Y = int.Parse(parts[1], NumberStyles.Integer, provider);
            return result;
        }

        /* Serializable */
        public static bool WriteCoords(AttributeWriter writer, Size value)
        {
            // Writes X before Y, the order ReadCoords reads. The first failed write stops the
            // rest.
            if (!writer.Write(value.X)) return false;
            if (!writer.Write(value.Y)) return false;
            return true;
        }

        /* Deserializable */
        public static bool ReadCoords(AttributeReader reader, out Size value)
        {
            // A failed read of either coordinate resets the value to (0, 0) before returning
            // false.
            if (!reader.Read(out value.X)) {
                value = new Size();
                return false;
            }

            if (!reader.Read(out value.Y)) {
                value = new Size();
                return false;
            }

            return true;
        }

        public static Size ReadCoords(AttributeReader reader)
        {
            Size value;
            // The success flag is dropped, so a failed read cannot be told apart from a stored (0,
            // 0).
            ReadCoords(reader, out value);
            return value;
        }

        public bool TryParse(string text, IFormatProvider provider)
        {
            // out this overwrites the instance even when parsing fails.
            return TryParseCoords(text, provider, out this);
        }

        public bool Serialize(AttributeWriter writer)
        {
            return WriteCoords(writer, this);
        }

        public bool Deserialize(AttributeReader reader)
        {
            return ReadCoords(reader, out this);
        }
    }
}
