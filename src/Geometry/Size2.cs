/*
 * Holds a float pair X and Y with equality, implicit conversions to the integer Size and to
 * Vector22, text parsing and attribute serialization. Parsing and binary reading and writing keep
 * the order X then Y. The instance TryParse, Serialize and Deserialize forward to the static
 * TryParseCoords, WriteCoords and ReadCoords.
 */
using System;
using System.Globalization;
using Components;
using Serialization;

namespace Geometry
{
    public struct Size2 : ITextParsable, IPersistable
    {
        public float X;
        public float Y;

        public static readonly Size2 Zero = new Size2(0, 0);
        public static readonly Size2 One = new Size2(1, 1);

        /* constructor */
        public Size2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Size2(Size2 other)
        {
            X = other.GetX();
            Y = other.GetY();
        }

        public float GetX()
        {
            return X;
        }

        public void SetX(float value)
        {
            X = value;
        }

        public float GetY()
        {
            return Y;
        }

        public void SetY(float value)
        {
            Y = value;
        }

        public bool IsZero()
        {
            // Compares exactly with 0: -0.0 also counts as zero, but tiny values such as 1e-7 do
            // not.
            return X == 0 && Y == 0;
        }

        /* override */
        public override bool Equals(object obj)
        {
            return obj is Size2 && this == (Size2)obj;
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
            // Uses the same layout as Size.ToString, X, a comma, Y and a trailing ';', e.g.
            // "1.5,2;" with the invariant culture.
            return string.Format(provider, "{0},{2}{1}", X, ';', Y);
        }

        /* value copy */
        public object Clone()
        {
            // Returns the copy boxed as object, so callers must cast it back to Size2.
            return new Size2(this);
        }

        /* source copy */
        public void SetCoords(float x, float y)
        {
            X = x;
            Y = y;
        }

        /* comparison */
        public static bool operator ==(Size2 left, Size2 right)
        {
            // float.Equals differs from == only for NaN: two NaN coordinates compare equal here,
            // so a Size2 holding NaN equals itself.
            return left.X.Equals(right.X) && left.Y.Equals(right.Y);
        }

        /* comparison */
        public static bool operator !=(Size2 left, Size2 right)
        {
            return !left.X.Equals(right.X) || !left.Y.Equals(right.Y);
        }

        public static implicit operator Size(Size2 size)
        {
            // The int casts truncate toward zero, so (2.9, -2.9) becomes Size(2, -2). The
            // conversion is implicit even though it drops the fraction.
            return new Size((int)size.X, (int)size.Y);
        }

        public static implicit operator Vector22(Size2 size)
        {
            // Copies X and Y unchanged.
            return new Vector22(size.X, size.Y);
        }

        public static bool TryParseCoords(string text, IFormatProvider provider, out Size2 result)
        {
            result = Zero;
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) return false;
            // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
            // white space, but not thousands separators. On failure, fields parsed earlier keep
            // their values and the failing field is 0.
            if (!float.TryParse(parts[0], NumberStyles.Float, provider, out result.X)) return false;
            if (!float.TryParse(parts[1], NumberStyles.Float, provider, out result.Y)) return false;
            return true;
        }

        public static Size2 ParseCoords(string text, IFormatProvider provider)
        {
            var parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            // Throws InvalidCastException for fewer than two pieces. float.Parse throws
            // FormatException on a piece it cannot read.
            if (parts.Length < 2) throw new InvalidCastException(text + " to " + typeof(Size2));
            var result = new Size2();
            result.X = float.Parse(parts[0], NumberStyles.Float, provider);
            result.Y = float.Parse(parts[1], NumberStyles.Float, provider);
            return result;
        }

        /* Serializable */
        public static bool WriteCoords(AttributeWriter writer, Size2 value)
        {
            // Writes X then Y, the order ReadCoords expects. The first failed write stops the
            // rest.
            if (!writer.Write(value.X)) return false;
            if (!writer.Write(value.Y)) return false;
            return true;
        }

        /* Deserializable */
        public static bool ReadCoords(AttributeReader reader, out Size2 value)
        {
            // Any failed read resets the value to (0, 0) before returning false.
            if (!reader.Read(out value.X)) {
                value = new Size2();
                return false;
            }

            if (!reader.Read(out value.Y)) {
                value = new Size2();
                return false;
            }

            return true;
        }

        public static Size2 ReadCoords(AttributeReader reader)
        {
            Size2 value;
            // A failed read returns (0, 0) with no sign of the failure.
            ReadCoords(reader, out value);
            return value;
        }

        public bool TryParse(string text, IFormatProvider provider)
        {
            return TryParseCoords(text, provider, out this);
        }

        public bool Serialize(AttributeWriter writer)
        {
            return WriteCoords(writer, this);
        }

        public bool Deserialize(AttributeReader reader)
        {
            // On failure the instance is reset to (0, 0) and loses its previous values.
            return ReadCoords(reader, out this);
        }
    }
}
