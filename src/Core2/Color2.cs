/*
 * Holds a color as four public bytes (alpha, red, green, blue) and offers float views scaled to
 * 0..1, a 32-bit ARGB packing, hex text parsing and per-channel arithmetic. The arithmetic
 * operators route every channel through the fraction setters, which clamp to 0..1 and truncate
 * back to a byte, so sums saturate at 255 and differences at 0. ToPacked produces an ARGB layout
 * with alpha in the top byte, and the uint constructor and the hex parsers read the same layout.
 * That packed value also drives hashing and the implicit int conversion. The text and persistence
 * interfaces forward to TryParseHex and to the attribute reader and writer.
 */
using System;
using System.Globalization;

using Components;
using db;
using Serialization;

namespace Core2
{
    public struct Color2 : IEquatable<Color2>, Components.ITextParsable, Serialization.IPersistable
    {
        /// <summary>
        /// Multiplying a byte by this maps 0..255 onto 0..1, so 255 becomes 1 and 51 becomes about
        /// 0.2.
        /// </summary>
        const float ByteToUnit = 1.0f / 255.0f;

        /// <summary>
        /// The four channel bytes are public fields and can be set directly, bypassing the clamping
        /// done by the fraction setters.
        /// </summary>
        public byte AlphaByte;

        public byte RedByte;

        public byte GreenByte;

        public byte BlueByte;

        /// <summary>
        /// These named colors are readonly and are filled in by the static constructor at the end
        /// of the struct.
        /// </summary>
        public static readonly Color2 White;
        public static readonly Color2 Black;
        public static readonly Color2 Gray;
        public static readonly Color2 Red;
        public static readonly Color2 Green;
        public static readonly Color2 Blue;
        public static readonly Color2 Transparent;

        // Another name a caller uses for AlphaFraction below.
        public float Magnitude() => AlphaFraction();

        /// <summary>
        /// The three-channel form leaves the color fully opaque by fixing alpha at 255.
        /// </summary>
        public Color2(byte red, byte green, byte blue)
        {
            RedByte = red;
            GreenByte = green;
            BlueByte = blue;
            AlphaByte = 255;
        }

        public Color2(byte red, byte green, byte blue, byte alpha)
        {
            RedByte = red;
            GreenByte = green;
            BlueByte = blue;
            AlphaByte = alpha;
        }

        /// <summary>
        /// In an unchecked context the casts keep only the low byte, so 256 becomes 0 and -1
        /// becomes 255; no clamping happens here.
        /// </summary>
        public Color2(int red, int green, int blue, int alpha)
        {
            RedByte = (byte)red;
            GreenByte = (byte)green;
            BlueByte = (byte)blue;
            AlphaByte = (byte)alpha;
        }

        /// <summary>
        /// Floats are scaled by 255 and truncated without clamping, so 0.5 gives 127 rather than
        /// 128; callers must pass values in 0..1.
        /// </summary>
        public Color2(float red, float green, float blue, float alpha)
        {
            RedByte = (byte)(red * 255);
            GreenByte = (byte)(green * 255);
            BlueByte = (byte)(blue * 255);
            AlphaByte = (byte)(alpha * 255);
        }
        /// <summary>
        /// Unpacks ARGB: bits 24-31 are alpha, 16-23 red, 8-15 green and 0-7 blue, so 0x80FF0000
        /// gives red 255 with alpha 128. This is the inverse of ToPacked.
        /// </summary>
        public Color2(uint packed)
        {
            AlphaByte = (byte)(packed >> 24);
            RedByte = (byte)((packed >> 16) & 255u);
            GreenByte = (byte)((packed >> 8) & 255u);
            BlueByte = (byte)(packed & 255u);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public float RedFraction()
        {
            return (float)RedByte * ByteToUnit;
        }

        /// <summary>
        /// Clamps the input to 0..1 before scaling, so 1.7 stores 255 and -0.2 stores 0; because
        /// the cast truncates, 0.5 stores 127.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void RedFraction(float value)
        {
            RedByte = (byte)(Math.Max(Math.Min(value, 1f), 0f) * 255f);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public float GreenFraction()
        {
            return (float)GreenByte * ByteToUnit;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void GreenFraction(float value)
        {
            GreenByte = (byte)(Math.Max(Math.Min(value, 1f), 0f) * 255f);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public float BlueFraction()
        {
            return (float)BlueByte * ByteToUnit;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void BlueFraction(float value)
        {
            BlueByte = (byte)(Math.Max(Math.Min(value, 1f), 0f) * 255f);
        }

        /// <summary>
        /// Returns the alpha byte as a value in 0..1; Magnitude forwards here.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public float AlphaFraction()
        {
            return (float)AlphaByte * ByteToUnit;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AlphaFraction(float value)
        {
            AlphaByte = (byte)(Math.Max(Math.Min(value, 1f), 0f) * 255f);
        }

        /// <summary>
        /// The Channel accessors read and write the raw bytes with no scaling, unlike the Fraction
        /// accessors above.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public byte RedChannel()
        {
            return RedByte;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RedChannel(byte value)
        {
            RedByte = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte GreenChannel()
        {
            return GreenByte;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void GreenChannel(byte value)
        {
            GreenByte = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte BlueChannel()
        {
            return BlueByte;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void BlueChannel(byte value)
        {
            BlueByte = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte AlphaChannel()
        {
            return AlphaByte;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AlphaChannel(byte value)
        {
            AlphaByte = value;
        }

        /// <summary>
        /// Boxed comparison defers to the == operator, so equality is always decided by all four
        /// bytes.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Color2 && (Color2)obj == this;
        }

        /// <summary>
        /// Reuses the packed ARGB value, which is unique per color, so equal colors always hash
        /// alike and distinct colors never collide.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)ToPacked();
        }

        public override string ToString()
        {
            // Uses the invariant culture so the text does not change with the current thread
            // culture.
            return ToString(CultureInfo.InvariantCulture);
        }

        public bool Equals(Color2 other)
        {
            return this == other;
        }

        /// <summary>
        /// Builds the RGB part in the low 24 bits first. Alpha is added to the top byte, and a
        /// different StringTable format string is chosen, only when the color is not fully opaque.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            uint packed = (uint)BlueByte;
            packed |= (uint)((uint)GreenByte << 8);
            packed |= (uint)((uint)RedByte << 16);
            if (AlphaByte != byte.MaxValue)
            {
                packed |= (uint)((uint)AlphaByte << 24);
                return string.Format(provider, StringTable.pae(41892), packed);
            }
            return string.Format(provider, StringTable.pae(41908), packed);
        }

        /// <summary>
        /// Overwrites this instance through the out parameter; on a parse failure the color becomes
        /// White, not its earlier value.
        /// </summary>
        public bool TryParse(string text, IFormatProvider provider)
        {
            return TryParseHex(text, provider, out this);
        }

        public bool Serialize(AttributeWriter writer)
        {
            return writer.Write(this);
        }

        public bool Deserialize(AttributeReader reader)
        {
            return reader.Read(out this);
        }

        /// <summary>
        /// Like the int constructor, each uint is truncated to its low byte, so 300 becomes 44.
        /// </summary>
        public void SetChannels(uint red, uint green, uint blue, uint alpha)
        {
            RedByte = (byte)red;
            GreenByte = (byte)green;
            BlueByte = (byte)blue;
            AlphaByte = (byte)alpha;
        }

        /// <summary>
        /// Packs alpha into the top byte, then red, green and blue; opaque red (255, 0, 0, 255)
        /// yields 0xFFFF0000.
        /// </summary>
        public uint ToPacked()
        {
            return ((uint)AlphaByte << 24) | ((uint)RedByte << 16) | ((uint)GreenByte << 8) | BlueByte;
        }

        public static Color2 FromChannels(int red, int green, int blue, int alpha)
        {
            return new Color2(red, green, blue, alpha);
        }
        public static Color2 FromPacked(uint packed)
        {
            return new Color2(packed);
        }

        public static bool operator ==(Color2 a, Color2 b)
        {
            return a.AlphaByte.Equals(b.AlphaByte) && a.RedByte.Equals(b.RedByte) && a.GreenByte.Equals(b.GreenByte) && a.BlueByte.Equals(b.BlueByte);
        }

        public static bool operator !=(Color2 a, Color2 b)
        {
            // Logical inverse of ==: any single differing byte makes two colors unequal.
            return !a.AlphaByte.Equals(b.AlphaByte) || !a.RedByte.Equals(b.RedByte) || !a.GreenByte.Equals(b.GreenByte) || !a.BlueByte.Equals(b.BlueByte);
        }

        /// <summary>
        /// The parameter a is a copy of the caller's value, so mutating it here leaves the caller's
        /// color untouched. Each channel is clamped, so red 100 minus red 200 gives a negative
        /// fraction that is stored as 0.
        /// </summary>
        public static Color2 operator -(Color2 a, Color2 b)
        {
            a.RedFraction(a.RedFraction() - b.RedFraction());
            a.GreenFraction(a.GreenFraction() - b.GreenFraction());
            a.BlueFraction(a.BlueFraction() - b.BlueFraction());
            a.AlphaFraction(a.AlphaFraction() - b.AlphaFraction());
            return a;
        }

        /// <summary>
        /// Sums saturate: red 200 plus red 100 exceeds 1 as a fraction and is clamped to 255.
        /// </summary>
        public static Color2 operator +(Color2 a, Color2 b)
        {
            a.RedFraction(a.RedFraction() + b.RedFraction());
            a.GreenFraction(a.GreenFraction() + b.GreenFraction());
            a.BlueFraction(a.BlueFraction() + b.BlueFraction());
            a.AlphaFraction(a.AlphaFraction() + b.AlphaFraction());
            return a;
        }

        /// <summary>
        /// Component-wise product of 0..1 fractions: multiplying by White leaves the other color
        /// unchanged, and multiplying by Transparent zeroes it.
        /// </summary>
        public static Color2 operator *(Color2 a, Color2 b)
        {
            a.RedFraction(a.RedFraction() * b.RedFraction());
            a.GreenFraction(a.GreenFraction() * b.GreenFraction());
            a.BlueFraction(a.BlueFraction() * b.BlueFraction());
            a.AlphaFraction(a.AlphaFraction() * b.AlphaFraction());
            return a;
        }

        /// <summary>
        /// Scales alpha along with the color channels; a factor of 2 doubles every channel, up to
        /// the 255 clamp.
        /// </summary>
        public static Color2 operator *(float factor, Color2 color)
        {
            color.RedFraction(color.RedFraction() * factor);
            color.GreenFraction(color.GreenFraction() * factor);
            color.BlueFraction(color.BlueFraction() * factor);
            color.AlphaFraction(color.AlphaFraction() * factor);
            return color;
        }

        public static Color2 operator *(Color2 color, float factor)
        {
            color.RedFraction(color.RedFraction() * factor);
            color.GreenFraction(color.GreenFraction() * factor);
            color.BlueFraction(color.BlueFraction() * factor);
            color.AlphaFraction(color.AlphaFraction() * factor);
            return color;
        }

        /// <summary>
        /// Divides the scalar by each channel fraction, not each channel by the scalar; results
        /// above 1 are clamped to 255.
        /// </summary>
        public static Color2 operator /(float value, Color2 color)
        {
            color.RedFraction(value / color.RedFraction());
            color.GreenFraction(value / color.GreenFraction());
            color.BlueFraction(value / color.BlueFraction());
            color.AlphaFraction(value / color.AlphaFraction());
            return color;
        }

        /// <summary>
        /// Divides each channel, alpha included, by the scalar and then clamps the result to 0..1.
        /// </summary>
        public static Color2 operator /(Color2 color, float divisor)
        {
            color.RedFraction(color.RedFraction() / divisor);
            color.GreenFraction(color.GreenFraction() / divisor);
            color.BlueFraction(color.BlueFraction() / divisor);
            color.AlphaFraction(color.AlphaFraction() / divisor);
            return color;
        }

        /// <summary>
        /// The parameter from is a copy, so it is reused as the result; each channel is
        /// interpolated as an int by EasingMath.Lerp and cast back to a byte.
        /// </summary>
        public static Color2 Lerp(Color2 from, Color2 to, float amount)
        {
            from.RedByte = (byte)EasingMath.Lerp((int)from.RedByte, (int)to.RedByte, amount);
            from.GreenByte = (byte)EasingMath.Lerp((int)from.GreenByte, (int)to.GreenByte, amount);
            from.BlueByte = (byte)EasingMath.Lerp((int)from.BlueByte, (int)to.BlueByte, amount);
            from.AlphaByte = (byte)EasingMath.Lerp((int)from.AlphaByte, (int)to.AlphaByte, amount);
            return from;
        }

        /// <summary>
        /// Each channel reads only its own bytes from from and to before writing the same channel
        /// of result, so passing one variable as both result and from still gives the right value.
        /// </summary>
        public static void Lerp(out Color2 result, ref Color2 from, ref Color2 to, float amount)
        {
            result.RedByte = (byte)EasingMath.Lerp((int)from.RedByte, (int)to.RedByte, amount);
            result.GreenByte = (byte)EasingMath.Lerp((int)from.GreenByte, (int)to.GreenByte, amount);
            result.BlueByte = (byte)EasingMath.Lerp((int)from.BlueByte, (int)to.BlueByte, amount);
            result.AlphaByte = (byte)EasingMath.Lerp((int)from.AlphaByte, (int)to.AlphaByte, amount);
        }

        /// <summary>
        /// The packed value is reinterpreted as a signed int, so any color with alpha 128 or more
        /// comes out negative; opaque black, 0xFF000000, becomes -16777216.
        /// </summary>
        public static implicit operator int(Color2 color)
        {
            return (int)color.ToPacked();
        }

        /// <summary>
        /// Starts from White so the out value is defined even when parsing fails.
        /// NumberStyles.HexNumber accepts bare hex digits without a 0x or # prefix, and more than
        /// eight significant digits overflow a uint and fail.
        /// </summary>
        public static bool TryParseHex(string text, IFormatProvider provider, out Color2 color)
        {
            color = White;
            uint packed;
            if (!uint.TryParse(text, NumberStyles.HexNumber, provider, out packed))
            {
                return false;
            }
            // Text longer than six characters is read as AARRGGBB. Otherwise alpha is taken from
            // int.MaxValue, whose low byte is 255, so "FF8000" gives opaque (255, 128, 0) and
            // "80FF0000" gives red with alpha 128.
            color.AlphaByte = (byte)((text.Length > 6) ? ((int)packed >> 24) : int.MaxValue);
            color.BlueByte = (byte)(packed & 255u);
            color.GreenByte = (byte)((packed >> 8) & 255u);
            color.RedByte = (byte)((packed >> 16) & 255u);
            return true;
        }

        /// <summary>
        /// Uses the same decoding as TryParseHex, but uint.Parse throws on empty, malformed or
        /// overflowing text instead of returning false.
        /// </summary>
        public static Color2 ParseHex(string text, IFormatProvider provider)
        {
            uint packed = uint.Parse(text, NumberStyles.HexNumber, provider);
            Color2 color = White;
            color.AlphaByte = (byte)((text.Length > 6) ? ((int)packed >> 24) : int.MaxValue);
            color.BlueByte = (byte)(packed & 255u);
            color.GreenByte = (byte)((packed >> 8) & 255u);
            color.RedByte = (byte)((packed >> 16) & 255u);
            return color;
        }

        /// <summary>
        /// These are built through the float constructor, so Gray truncates to 127 on each color
        /// channel and White is 255 on all four.
        /// </summary>
        static Color2()
        {
            White = new Color2(1f, 1f, 1f, 1f);
            Black = new Color2(0f, 0f, 0f, 1f);
            Gray = new Color2(0.5f, 0.5f, 0.5f, 1f);
            Red = new Color2(1f, 0f, 0f, 1f);
            Green = new Color2(0f, 1f, 0f, 1f);
            Blue = new Color2(0f, 0f, 1f, 1f);
            Transparent = new Color2(0f, 0f, 0f, 0f);
        }
    }
}
