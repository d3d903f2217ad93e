/*
 * Provides two fixed-point number types that keep their value as a scaled Int64. FixedPoint16
 * scales by 65536 (a 16-bit binary fraction). Distance scales by 10^4, giving four decimal digits,
 * and can also format and parse text. The arithmetic operators act on the raw integers: addition,
 * subtraction, modulo and comparison use them directly, while multiplication and division rescale
 * by the factor once. Conversions back to integers differ between the two: FixedPoint16 floors,
 * while Distance truncates toward zero. Distance builds its scale and its constants in a static
 * constructor, in the order given there.
 */
using System;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Text;

namespace Components
{
    // Technical properties of 16.16-type fixed-point number.
    public struct FixedPoint16 : IEquatable<FixedPoint16>
    {
        const int FFXED_SHIFTER = 16;
        const Int64 FFXED_SILENCE = 65536;

        /// <summary>
        /// Holds the value times 65536. For example, 1.5 is stored as 98304.
        /// </summary>
        private Int64 INNER_SILENCE;

        public static readonly FixedPoint16 One = new FixedPoint16(1);
        public static readonly FixedPoint16 Zero = new FixedPoint16(0);

        public FixedPoint16(float fx)
        {
            // The cast truncates toward zero, so fractions below 1/65536 are lost. For example,
            // 1.5f gives 98304.
            INNER_SILENCE = (Int64)(FFXED_SILENCE * fx);
        }
        public FixedPoint16(double fx)
        {
            INNER_SILENCE = (Int64)(FFXED_SILENCE * fx);
        }
        public FixedPoint16(Int32 ix)
        {
            // The value is widened to Int64 before the shift, so large Int32 values keep their
            // high bits.
            INNER_SILENCE = (Int64)ix << FFXED_SHIFTER;
        }
        public FixedPoint16(Int64 ix)
        {
            INNER_SILENCE = ix << FFXED_SHIFTER;
        }

        public override bool Equals(object obj)
        {
            return obj is FixedPoint16 && Equals((FixedPoint16)obj);
        }
        public override int GetHashCode()
        {
            return INNER_SILENCE.GetHashCode();
        }

        public override string ToString()
        {
            return FormatValue(CultureInfo.InvariantCulture);
        }
        public bool Equals(FixedPoint16 rhs)
        {
            return rhs.INNER_SILENCE == INNER_SILENCE;
        }
        public string FormatValue(IFormatProvider theFormat)
        {
            // The text goes through float, so it carries at most float precision, not the full
            // 16.16 value.
            return this.ToSingle().ToString(theFormat);
        }

        public float ToSingle()
        {
            return (float)(INNER_SILENCE / (float)FFXED_SILENCE);
        }
        public double ToDouble()
        {
            return (double)(INNER_SILENCE / (double)FFXED_SILENCE);
        }
        public Int32 ToInt32()
        {
            // The arithmetic shift floors toward negative infinity. For example, -1.5 (raw -98304)
            // gives -2.
            return (Int32)(INNER_SILENCE >> FFXED_SHIFTER);
        }
        public Int64 ToInt64()
        {
            return INNER_SILENCE >> FFXED_SHIFTER;
        }

        public static bool operator ==(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            return lhs.INNER_SILENCE == rhs.INNER_SILENCE;
        }
        public static bool operator !=(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            return lhs.INNER_SILENCE != rhs.INNER_SILENCE;
        }

        public static FixedPoint16 operator +(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            lhs.INNER_SILENCE = lhs.INNER_SILENCE + rhs.INNER_SILENCE;
            return lhs;
        }
        public static FixedPoint16 operator -(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            lhs.INNER_SILENCE = lhs.INNER_SILENCE - rhs.INNER_SILENCE;
            return lhs;
        }
        public static FixedPoint16 operator *(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            // The raw product has 32 fractional bits, so it is shifted back by 16. For example,
            // 1.5 * 2 gives 98304 * 131072 >> 16 = 196608, which is 3.0. The product overflows
            // Int64 once the value product reaches about 2^31.
            lhs.INNER_SILENCE = lhs.INNER_SILENCE * rhs.INNER_SILENCE >> FFXED_SHIFTER;
            return lhs;
        }
        public static FixedPoint16 operator /(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            // The dividend is shifted first so the quotient keeps 16 fractional bits. For example,
            // 3 / 2 gives (196608 << 16) / 131072 = 98304, which is 1.5. A zero divisor throws
            // DivideByZeroException.
            lhs.INNER_SILENCE = (lhs.INNER_SILENCE << FFXED_SHIFTER) / rhs.INNER_SILENCE;
            return lhs;
        }
        public static FixedPoint16 operator %(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            // Both values share the same scale, so the raw remainder is the value remainder. Its
            // sign follows lhs.
            lhs.INNER_SILENCE = lhs.INNER_SILENCE % rhs.INNER_SILENCE;
            return lhs;
        }

        public static bool operator >(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            return lhs.INNER_SILENCE > rhs.INNER_SILENCE;
        }
        public static bool operator <(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            return lhs.INNER_SILENCE < rhs.INNER_SILENCE;
        }
        public static bool operator >=(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            return lhs.INNER_SILENCE >= rhs.INNER_SILENCE;
        }
        public static bool operator <=(FixedPoint16 lhs, FixedPoint16 rhs)
        {
            return lhs.INNER_SILENCE <= rhs.INNER_SILENCE;
        }
        public static FixedPoint16 operator <<(FixedPoint16 lhs, int rhs)
        {
            // Shifts move the raw bits, so << 1 doubles the value and >> 1 halves it, flooring.
            lhs.INNER_SILENCE = lhs.INNER_SILENCE << rhs;
            return lhs;
        }
        public static FixedPoint16 operator >>(FixedPoint16 lhs, int rhs)
        {
            lhs.INNER_SILENCE = lhs.INNER_SILENCE >> rhs;
            return lhs;
        }
        public static FixedPoint16 operator -(FixedPoint16 theFixd)
        {
            theFixd.INNER_SILENCE = -theFixd.INNER_SILENCE;
            return theFixd;
        }

        public static explicit operator FixedPoint16(Int32 rhs)
        {
            return new FixedPoint16(rhs);
        }
        public static explicit operator FixedPoint16(Int64 rhs)
        {
            return new FixedPoint16(rhs);
        }
        public static explicit operator FixedPoint16(float rhs)
        {
            return new FixedPoint16(rhs);
        }
        public static explicit operator FixedPoint16(double rhs)
        {
            return new FixedPoint16(rhs);
        }

        public static explicit operator Int32(FixedPoint16 lhs)
        {
            return lhs.ToInt32();
        }
        public static explicit operator Int64(FixedPoint16 lhs)
        {
            return lhs.ToInt64();
        }
        public static explicit operator float(FixedPoint16 lhs)
        {
            return lhs.ToSingle();
        }
        public static explicit operator double(FixedPoint16 lhs)
        {
            return lhs.ToDouble();
        }
    }

    // Decimal fixed-point number with four fractional digits.
    public struct Distance : IEquatable<Distance>, ITextParsable
    {
        const int FX_FLOAT_DECIMAL = 4;
        /// <summary>
        /// Holds the value times FX_FLOAT_SCALE (10^4). For example, 2.5 is stored as 25000.
        /// </summary>
        private Int64 rawValue;

        /// <summary>
        /// This is not a constant and is 0 until the static constructor runs. That constructor sets
        /// it first, so that One and Zero are built with the real scale.
        /// </summary>
        private static readonly Int64 FX_FLOAT_SCALE;

        public static readonly Distance One;
        public static readonly Distance Zero;
        public static readonly Distance Epsilon;

        public Int64 GetRawValue()
        {
            return rawValue;
        }

        public Distance(float fx)
        {
            // Math.Round here uses its default to-even rounding. For example, 1.23456 gives
            // 12345.6, which rounds to 12346.
            rawValue = (Int64)Math.Round(FX_FLOAT_SCALE * fx);
        }
        public Distance(double fx)
        {
            rawValue = (Int64)Math.Round(FX_FLOAT_SCALE * fx);
        }
        public Distance(Int32 ix)
        {
            // The Int32 operand is promoted to Int64 before the multiply, so no 32-bit overflow
            // occurs.
            rawValue = ix * FX_FLOAT_SCALE;
        }
        public Distance(Int64 ix)
        {
            rawValue = ix * FX_FLOAT_SCALE;
        }
        /// <summary>
        /// Each fraction argument is one digit after the point, tenths first. For example,
        /// Distance(3, 1, 2, 5) gives 30000 + 1000 + 200 + 50 = 31250, which is 3.125. The digits
        /// are always added, so Distance(-1, 5) gives -0.5.
        /// </summary>
        public Distance(Int32 ix, params int[] theFractions)
        {
            rawValue = ix * FX_FLOAT_SCALE;
            for (int i = 0; i < theFractions.Length; i++)
            {
                rawValue += theFractions[i] * MathUtil.Pow(10L, (uint)(FX_FLOAT_DECIMAL - i - 1));
            }
        }

        public override bool Equals(object obj)
        {
            return obj is Distance && Equals((Distance)obj);
        }
        public override int GetHashCode()
        {
            return rawValue.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        public bool Equals(Distance rhs)
        {
            return rhs.rawValue == rawValue;
        }

        // Converting.
        public string ToString(IFormatProvider theFormat)
        {
            StringBuilder sb = new StringBuilder();
            // A value between -1 and 0 has an integer part of 0, which prints with no sign, so the
            // minus is added here. For example, -0.25 prints "-0" before the fraction.
            if (rawValue < 0 && ToInt64() == 0)
            {
                sb.Append('-');
            }
            sb.Append(ToInt64().ToString(theFormat));
            // The separator comes from the format's NumberFormatInfo when there is one. Otherwise
            // the string from pae(1222) is used.
            NumberFormatInfo numberFormat = theFormat.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
            if (numberFormat != null)
            {
                sb.Append(numberFormat.NumberDecimalSeparator);
            }
            else
            {
                sb.Append(db.LocalizedStrings.pae(1222));
            }

            // The fraction is read from the lowest digit up. Each digit is inserted at
            // fractionStart, so the text ends up highest digit first. Trailing zeros are skipped
            // until the first nonzero digit, but the tenths digit is always written. For example,
            // raw 31250 gives "3.125" and raw 30000 gives "3.0".
            int fractionStart = sb.Length;
            bool hasDigits = false;
            for (int i = 0; i < FX_FLOAT_DECIMAL; i++)
            {
                int power = MathUtil.Pow(10, (uint)i);
                // Math.Abs keeps digits of negative values positive. For example, for raw -31250
                // with i = 1, -50 / 10 gives -5, which becomes 5.
                long digit = Math.Abs(rawValue % (power * 10) / power);
                if (digit != 0 || hasDigits || i == FX_FLOAT_DECIMAL - 1)
                {
                    hasDigits = true;
                    sb.Insert(fractionStart, digit.ToString(theFormat));
                }
            }

            return sb.ToString();
        }

        public bool TryParse(string strValue, IFormatProvider theFormat)
        {
            // The parsed value replaces this instance through the out argument. On failure it
            // holds Zero or a partly built value.
            return TryParseDecimal(strValue, theFormat, out this);
        }

        public float ToSingle()
        {
            return (float)rawValue / (float)FX_FLOAT_SCALE;
        }
        public double ToDouble()
        {
            return (double)rawValue / (double)FX_FLOAT_SCALE;
        }
        public Int32 ToInt32()
        {
            // Integer division truncates toward zero. For example, -1.5 (raw -15000) gives -1.
            return (Int32)(rawValue / FX_FLOAT_SCALE);
        }
        public Int64 ToInt64()
        {
            return rawValue / FX_FLOAT_SCALE;
        }

        /// <summary>
        /// The raw value is stored unscaled, so FromRaw(1) is 0.0001.
        /// </summary>
        public static Distance FromRaw(Int64 rawValue)
        {
            Distance result;
            result.rawValue = rawValue;
            return result;
        }

        public static bool operator ==(Distance lhs, Distance rhs)
        {
            return lhs.rawValue == rhs.rawValue;
        }
        public static bool operator !=(Distance lhs, Distance rhs)
        {
            return lhs.rawValue != rhs.rawValue;
        }

        public static Distance operator +(Distance lhs, Distance rhs)
        {
            lhs.rawValue = lhs.rawValue + rhs.rawValue;
            return lhs;
        }
        public static Distance operator -(Distance lhs, Distance rhs)
        {
            lhs.rawValue = lhs.rawValue - rhs.rawValue;
            return lhs;
        }
        public static Distance operator *(Distance lhs, Distance rhs)
        {
            // The raw product carries the scale twice, so one factor is divided out. For example,
            // 2.5 * 1.5 gives 25000 * 15000 / 10000 = 37500, which is 3.75. The remainder is
            // truncated toward zero.
            lhs.rawValue = lhs.rawValue * rhs.rawValue / FX_FLOAT_SCALE;
            return lhs;
        }
        public static Distance operator *(Distance lhs, int rhs)
        {
            // An integer factor has no fraction, so no rescale is needed.
            lhs.rawValue = lhs.rawValue * rhs;
            return lhs;
        }
        public static Distance operator *(int lhs, Distance rhs)
        {
            rhs.rawValue = lhs * rhs.rawValue;
            return rhs;
        }
        public static Distance operator /(Distance lhs, Distance rhs)
        {
            // The dividend is scaled up first so the quotient keeps four decimals. For example, 3
            // / 2 gives 30000 * 10000 / 20000 = 15000, which is 1.5. A zero divisor throws
            // DivideByZeroException.
            lhs.rawValue = lhs.rawValue * FX_FLOAT_SCALE / rhs.rawValue;
            return lhs;
        }
        public static Distance operator /(Distance lhs, int rhs)
        {
            // Dividing the raw value truncates toward zero at the fourth decimal.
            lhs.rawValue = lhs.rawValue / rhs;
            return lhs;
        }
        public static Distance operator %(Distance lhs, Distance rhs)
        {
            lhs.rawValue = lhs.rawValue % rhs.rawValue;
            return lhs;
        }

        public static bool operator >(Distance lhs, Distance rhs)
        {
            return lhs.rawValue > rhs.rawValue;
        }
        public static bool operator <(Distance lhs, Distance rhs)
        {
            return lhs.rawValue < rhs.rawValue;
        }
        public static bool operator >=(Distance lhs, Distance rhs)
        {
            return lhs.rawValue >= rhs.rawValue;
        }
        public static bool operator <=(Distance lhs, Distance rhs)
        {
            return lhs.rawValue <= rhs.rawValue;
        }
        public static Distance operator -(Distance theFixd)
        {
            theFixd.rawValue = -theFixd.rawValue;
            return theFixd;
        }

        public static explicit operator Distance(Int32 rhs)
        {
            return new Distance(rhs);
        }
        public static explicit operator Distance(Int64 rhs)
        {
            return new Distance(rhs);
        }
        public static explicit operator Distance(float rhs)
        {
            return new Distance(rhs);
        }
        public static explicit operator Distance(double rhs)
        {
            return new Distance(rhs);
        }

        public static explicit operator Int32(Distance lhs)
        {
            return lhs.ToInt32();
        }
        public static explicit operator Int64(Distance lhs)
        {
            return lhs.ToInt64();
        }
        public static explicit operator float(Distance lhs)
        {
            return lhs.ToSingle();
        }
        public static explicit operator double(Distance lhs)
        {
            return lhs.ToDouble();
        }

        public static bool TryParseDecimal(string strValue, IFormatProvider theFormat, out Distance result)
        {
            // Any early false return leaves result as Zero.
            result = Zero;
            // The separator comes from pae(1228) unless the format supplies NumberFormatInfo,
            // which also provides the negative sign.
            string separator = db.LocalizedStrings.pae(1228);
            string negativeSign = "-";
            NumberFormatInfo numberFormat = theFormat.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
            if (numberFormat != null)
            {
                separator = numberFormat.NumberDecimalSeparator;
                negativeSign = numberFormat.NegativeSign;
            }

            int index = strValue.IndexOf(separator, StringComparison.InvariantCulture);
            long parsed;
            string integerText = index < 0 ? strValue : strValue.Substring(0, index);
            // The integer part must parse on its own, so text with nothing before the separator,
            // such as ".5", fails.
            if (!long.TryParse(integerText, NumberStyles.Integer, theFormat, out parsed))
            {
                return false;
            }
            // The sign is read from the text, not from the parsed number, because "-0.5" parses to
            // 0 and would lose its sign. The fraction digits are then subtracted. For example,
            // "-2.75" gives -20000 - 7000 - 500 = -27500.
            bool isNegative = integerText.TrimStart().StartsWith(negativeSign, StringComparison.InvariantCulture);

            result.rawValue = parsed * FX_FLOAT_SCALE;
            if (index >= 0)
            {
                strValue = strValue.Substring(index + 1);
                // At most four digits are read, and extra ones are dropped, not rounded. For
                // example, "1.23456" gives 12345.
                int digitCount = Math.Min(strValue.Length, FX_FLOAT_DECIMAL);
                for (index = 0; index < digitCount; index++)
                {
                    // Each character is parsed alone. A non-digit returns false with result
                    // holding the value built so far.
                    if (!long.TryParse(strValue[index].ToString(), NumberStyles.Integer, theFormat, out parsed))
                    {
                        return false;
                    }
                    long fraction = parsed * MathUtil.Pow(10L, (uint)(FX_FLOAT_DECIMAL - index - 1));
                    result.rawValue = isNegative ? result.rawValue - fraction : result.rawValue + fraction;
                }
            }

            return true;
        }

        /// <summary>
        /// The success flag is dropped, so invalid text yields Zero or a partial value instead of
        /// an exception.
        /// </summary>
        public static Distance ParseDecimal(string strValue, IFormatProvider theFormat)
        {
            Distance result;
            TryParseDecimal(strValue, theFormat, out result);
            return result;
        }

        static Distance()
        {
            FX_FLOAT_SCALE = MathUtil.Pow(10L, (uint)FX_FLOAT_DECIMAL);
            // This comes after FX_FLOAT_SCALE is set, because the Int32 constructor multiplies by
            // it.
            One = new Distance(1);
            Zero = new Distance(0);
            Epsilon = FromRaw(1L);
        }
    }
}
