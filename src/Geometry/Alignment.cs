/*
 * Holds four float values (Left, Top, Width, Height) as a mutable value type. It offers
 * component-wise arithmetic, equality, text formatting and parsing, and binary persistence through
 * an attribute writer and reader. The instance members TryParse, Serialize and Deserialize forward
 * to the static TryParse, Write and Read. Those static methods handle the fields in the fixed
 * order Left, Top, Width, Height, and both the text and binary forms depend on that order.
 * Arithmetic operators work on by-value copies, and + and - return their result through the
 * implicit conversion to Defaults.
 */
using System.Runtime.CompilerServices;

namespace Geometry {
    public struct Alignment : Components.ITextParsable,Serialization.IPersistable
    {
        public float Left;
        public float Top;
        public float Width;
        public float Height;

        /// <summary>
        /// All zeros, assigned in the static constructor; the static TryParse resets its result to
        /// this value before parsing.
        /// </summary>
        public static readonly Alignment Empty;

        public Alignment(Alignment other)
        {
            Left = other.Left;
            Top = other.Top;
            Width = other.Width;
            Height = other.Height;
        }

        /// <summary>
        /// Maps the Defaults fields by position: X1 to Left, Y1 to Top, X2 to Width and Y2 to
        /// Height.
        /// </summary>
        public Alignment(Defaults defaults)
        {
            Left = defaults.X1;
            Top = defaults.Y1;
            Width = defaults.X2;
            Height = defaults.Y2;
        }

        public Alignment(float left, float top, float width, float height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Sets all four fields to one value, e.g. new Alignment(2f) gives (2, 2, 2, 2).
        /// </summary>
        public Alignment(float value)
        {
            Left = value;
            Top = value;
            Width = value;
            Height = value;
        }

        [SpecialName]
        public float GetLeft()
        {
            return Left;
        }

        [SpecialName]
        public void SetLeft(float value)
        {
            Left = value;
        }

        [SpecialName]
        public float GetTop()
        {
            return Top;
        }

        [SpecialName]
        public void SetTop(float value)
        {
            Top = value;
        }

        [SpecialName]
        public float GetWidth()
        {
            return Width;
        }

        [SpecialName]
        public void SetWidth(float value)
        {
            Width = value;
        }

        [SpecialName]
        public float GetHeight()
        {
            return Height;
        }

        [SpecialName]
        public void SetHeight(float value)
        {
            Height = value;
        }

        /// <summary>
        /// Sum of Top and Height, e.g. Top 10 and Height 30 give 40.
        /// </summary>
        [SpecialName]
        public float Bottom()
        {
            return Top + Height;
        }

        [SpecialName]
        public float Right()
        {
            return Left + Width;
        }

        /// <summary>
        /// The corner methods negate Left and Top but keep Width and Height as they are. For (2, 3,
        /// 10, 20), CornerA is (-2, -3), CornerB is (10, -3), CornerC is (10, 20) and CornerD is
        /// (-2, 20).
        /// </summary>
        [SpecialName]
        public Vector22 CornerA()
        {
            return new Vector22(-Left, -Top);
        }

        [SpecialName]
        public Vector22 CornerB()
        {
            return new Vector22(Width, -Top);
        }

        [SpecialName]
        public Vector22 CornerC()
        {
            return new Vector22(Width, Height);
        }

        [SpecialName]
        public Vector22 CornerD()
        {
            return new Vector22(-Left, Height);
        }

        /// <summary>
        /// Uses float.Equals, so -0f counts as zero and any NaN field makes the result false.
        /// </summary>
        [SpecialName]
        public bool IsEmpty()
        {
            return Left.Equals(0f) && Width.Equals(0f) && Top.Equals(0f) && Height.Equals(0f);
        }

        /// <summary>
        /// Only a boxed Alignment can match; any other type, Defaults included, returns false
        /// before the fields are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Alignment && this == (Alignment) obj;
        }

        /// <summary>
        /// XOR of the four field hashes. Equal values always hash equally, and permuted fields such
        /// as (1, 2, 0, 0) and (2, 1, 0, 0) give the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Left.GetHashCode() ^ Width.GetHashCode() ^ Top.GetHashCode() ^ Height.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Passes Left, Top, Width, Height and the ';' character as five arguments to a format
        /// string taken from db.StringTable. The provider controls number formatting, and the
        /// parameterless ToString passes the invariant culture.
        /// </summary>
        public string ToString(System.IFormatProvider provider)
        {
            return
                string.Format(
                    provider,
                    db.StringTable.Get(41754),
                    Left,
                    Top,
                    Width,
                    Height,
                    ';'
                );
        }

        /// <summary>
        /// Writes the parse result over this instance, even when parsing fails; see the static
        /// TryParse for what is left behind.
        /// </summary>
        public bool TryParse(string text, System.IFormatProvider provider)
        {
            return TryParse(text, provider, out this);
        }

        /// <summary>
        /// IPersistable entry points that forward to the static Write and Read, so one field order
        /// governs both directions.
        /// </summary>
        public bool Serialize(Serialization.AttributeWriter writer)
        {
            return Write(writer, this);
        }

        public bool Deserialize(Serialization.AttributeReader reader)
        {
            return Read(reader, out this);
        }

        public void Set(float left, float top, float width, float height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Moves the top-left corner by the offset while Left + Width and Top + Height stay the
        /// same, so the far edges do not move. For example, (0, 0, 100, 50) offset by (10, 5)
        /// becomes (10, 5, 90, 45).
        /// </summary>
        public void Offset(Point offset)
        {
            Left += offset.X;
            Top += offset.Y;
            Width -= offset.X;
            Height -= offset.Y;
        }

        public Alignment Clone()
        {
            return new Alignment(this);
        }

        /// <summary>
        /// Maps 0 through 3 to CornerA through CornerD, truncating each through the
        /// Vector22-to-Point conversion. Any other index, including a negative one, falls back to
        /// CornerA.
        /// </summary>
        public Point GetCorner(int index)
        {
            switch (index)
            {
                case 0:
                    return (Point) CornerA();
                case 1:
                    return (Point) CornerB();
                case 2:
                    return (Point) CornerC();
                case 3:
                    return (Point) CornerD();
                default:
                    return (Point) CornerA();
            }
        }

        /// <summary>
        /// Compares field by field with float.Equals, so two NaN fields count as equal here, unlike
        /// with the float == operator.
        /// </summary>
        public static bool operator ==(Alignment left, Alignment right)
        {
            return left.Left.Equals(right.Left) &&
                   left.Width.Equals(right.Width) &&
                   left.Top.Equals(right.Top) &&
                   left.Height.Equals(right.Height);
        }

        /// <summary>
        /// The exact negation of ==, written out field by field with the same float.Equals rules.
        /// </summary>
        public static bool operator !=(Alignment left, Alignment right)
        {
            return !left.Left.Equals(right.Left) ||
                   !left.Width.Equals(right.Width) ||
                   !left.Top.Equals(right.Top) ||
                   !left.Height.Equals(right.Height);
        }

        /// <summary>
        /// Adds field by field and returns the sum converted to Defaults through the implicit
        /// operator below. For example, (1, 2, 3, 4) + (1, 1, 1, 1) gives a Defaults built from (2,
        /// 3, 4, 5).
        /// </summary>
        public static Defaults operator +(Alignment left, Alignment right)
        {
            return
                new Alignment(
                    left.Left + right.Left,
                    left.Top + right.Top,
                    left.Width + right.Width,
                    left.Height + right.Height
                );
        }

        public static Defaults operator -(Alignment left, Alignment right)
        {
            return
                new Alignment(
                    left.Left - right.Left,
                    left.Top - right.Top,
                    left.Width - right.Width,
                    left.Height - right.Height
                );
        }

        /// <summary>
        /// alignment is a by-value copy, so scaling its fields in place and returning it leaves the
        /// caller's operand unchanged. Both scalar overloads give the same result in either operand
        /// order.
        /// </summary>
        public static Alignment operator *(Alignment alignment, float scalar)
        {
            alignment.Left = alignment.Left * scalar;
            alignment.Top = alignment.Top * scalar;
            alignment.Width = alignment.Width * scalar;
            alignment.Height = alignment.Height * scalar;
            return alignment;
        }

        public static Alignment operator *(float scalar, Alignment alignment)
        {
            alignment.Left = alignment.Left * scalar;
            alignment.Top = alignment.Top * scalar;
            alignment.Width = alignment.Width * scalar;
            alignment.Height = alignment.Height * scalar;
            return alignment;
        }

        /// <summary>
        /// Scales Left and Width by scale.X, and Top and Height by scale.Y. For example, (2, 4, 10,
        /// 20) times (0.5, 2) gives (1, 8, 5, 40).
        /// </summary>
        public static Alignment operator *(Alignment alignment, Size2 scale)
        {
            alignment.Left = alignment.Left * scale.X;
            alignment.Top = alignment.Top * scale.Y;
            alignment.Width = alignment.Width * scale.X;
            alignment.Height = alignment.Height * scale.Y;
            return alignment;
        }

        public static Alignment operator *(Size2 scale, Alignment alignment)
        {
            alignment.Left = alignment.Left * scale.X;
            alignment.Top = alignment.Top * scale.Y;
            alignment.Width = alignment.Width * scale.X;
            alignment.Height = alignment.Height * scale.Y;
            return alignment;
        }

        /// <summary>
        /// Float division, so a zero divisor gives infinities or NaN instead of throwing.
        /// </summary>
        public static Alignment operator /(Alignment alignment, float divisor)
        {
            alignment.Left = alignment.Left / divisor;
            alignment.Top = alignment.Top / divisor;
            alignment.Width = alignment.Width / divisor;
            alignment.Height = alignment.Height / divisor;
            return alignment;
        }

        public static implicit operator Defaults(Alignment alignment)
        {
            return new Defaults(alignment);
        }

        /// <summary>
        /// Splits the text on Components.Separators.Separators2 with empty pieces dropped, so
        /// repeated separators do not produce extra fields. The first four pieces are parsed as
        /// Left, Top, Width and Height, and any further pieces are ignored. Parsing stops at the
        /// first bad piece: fields parsed before it keep their values, and float.TryParse leaves
        /// the failing one at 0. For example, the pieces 1, x, 3, 4 return false with Left 1 and
        /// all other fields 0.
        /// </summary>
        public static bool TryParse(string text, System.IFormatProvider provider, out Alignment result)
        {
            result = Empty;
            var parts = text.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                return false;
            }

            if (!float.TryParse(
                parts[0],
                System.Globalization.NumberStyles.Float,
                provider,
                out result.Left))
            {
                return false;
            }

            if (!float.TryParse(
                parts[1],
                System.Globalization.NumberStyles.Float,
                provider,
                out result.Top))
            {
                return false;
            }

            if (!float.TryParse(
                parts[2],
                System.Globalization.NumberStyles.Float,
                provider,
                out result.Width))
            {
                return false;
            }

            if (!float.TryParse(
                parts[3],
                System.Globalization.NumberStyles.Float,
                provider,
                out result.Height))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws InvalidCastException when fewer than four pieces remain, with a message built
        /// from a string-table format, the text and the type. A piece that is not a number makes
        /// float.Parse throw its own exception instead.
        /// </summary>
        public static Alignment Parse(string text, System.IFormatProvider provider)
        {
            var parts = text.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                throw new System.InvalidCastException(
                    string.Format(db.StringTable.Get(41800), text, typeof(Alignment)));
            }

            return new Alignment(
                float.Parse(
                    parts[0],
                    System.Globalization.NumberStyles.Float,
                    provider),
                float.Parse(
                    parts[1],
                    System.Globalization.NumberStyles.Float,
                    provider),
                float.Parse(
                    parts[2],
                    System.Globalization.NumberStyles.Float,
                    provider),
                float.Parse(
                    parts[3],
                    System.Globalization.NumberStyles.Float,
                    provider)
            );
        }

        /// <summary>
        /// Writes the four floats in Left, Top, Width, Height order and stops at the first failed
        /// write. When false is returned, earlier fields may already be in the writer.
        /// </summary>
        public static bool Write(Serialization.AttributeWriter writer, Alignment alignment)
        {
            if (!writer.Write(alignment.Left))
            {
                return false;
            }

            if (!writer.Write(alignment.Top))
            {
                return false;
            }

            if (!writer.Write(alignment.Width))
            {
                return false;
            }

            if (!writer.Write(alignment.Height))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads in the same order Write uses. Any failure resets the whole result to default, so
        /// callers never get a half-read value.
        /// </summary>
        public static bool Read(Serialization.AttributeReader reader, out Alignment alignment)
        {
            if (!reader.Read(out alignment.Left))
            {
                alignment = default(Alignment);
                return false;
            }

            if (!reader.Read(out alignment.Top))
            {
                alignment = default(Alignment);
                return false;
            }

            if (!reader.Read(out alignment.Width))
            {
                alignment = default(Alignment);
                return false;
            }

            if (!reader.Read(out alignment.Height))
            {
                alignment = default(Alignment);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the success flag, so a failed read returns all zeros, which cannot be told apart
        /// from a stored empty alignment.
        /// </summary>
        public static Alignment Read(Serialization.AttributeReader reader)
        {
            Alignment alignment;
            Read(reader, out alignment);
            return alignment;
        }

        static Alignment()
        {
            Empty = new Alignment(0f, 0f, 0f, 0f);
        }
    }
}
