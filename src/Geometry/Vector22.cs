/*
 * Float 2D vector value type with component-wise arithmetic, dot and cross products, signed
 * angles, normalization, interpolation and affine transforms by Matrix2. It converts to Point and
 * Size2. Equality compares components with float.Equals, while ApproximatelyEqual applies a
 * tolerance through Components.MathUtil and is what Normalized uses to detect a zero vector.
 * Parsing, formatting and binary persistence handle X, then Y, with the instance members
 * forwarding to the static TryParse, Write and Read.
 */
using System;
using System.Runtime.CompilerServices;

namespace Geometry {
    public struct Vector22 : IEquatable<Vector22>, Components.ITextParsable,Serialization.IPersistable
    {
        /// <summary>
        /// Zero and One are assigned in the static constructor, while UnitX uses a field
        /// initializer instead.
        /// </summary>
        public static readonly Vector22 Zero;
        public static readonly Vector22 One;

        public float X;
        public float Y;

        public static readonly Vector22 UnitX = new Vector22(1f, 0f);

        public Vector22(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Reads Size2 through its GetX and GetY accessors.
        /// </summary>
        public Vector22(Size2 size)
        {
            X = size.GetX();
            Y = size.GetY();
        }

        public Vector22(Vector22 other)
        {
            X = other.X;
            Y = other.Y;
        }

        /// <summary>
        /// Converts int to float, which is exact for magnitudes up to 2^24.
        /// </summary>
        public Vector22(Point point)
        {
            X = point.X;
            Y = point.Y;
        }

        [SpecialName]
        public float GetX()
        {
            return X;
        }

        [SpecialName]
        public void SetX(float value)
        {
            X = value;
        }

        [SpecialName]
        public float GetY()
        {
            return Y;
        }

        [SpecialName]
        public void SetY(float value)
        {
            Y = value;
        }

        /// <summary>
        /// Only a boxed Vector22 matches; Point or Size2 values return false even when their
        /// coordinates are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Vector22 && this == (Vector22) obj;
        }

        public override int GetHashCode()
        {
            // XOR of the component hashes, so swapped components such as (1, 2) and (2, 1)
            // collide.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// IEquatable member that avoids boxing and follows the same float.Equals rules as ==.
        /// </summary>
        public bool Equals(Vector22 other)
        {
            return this == other;
        }

        /// <summary>
        /// Formats X, the ';' character and Y with a string-table format and the given provider.
        /// The parameterless ToString passes the invariant culture, so the decimal point is always
        /// '.'.
        /// </summary>
        public string ToString(System.IFormatProvider provider)
        {
            return
                string.Format(
                    provider,
                    db.StringTable.Get(41674),
                    X,
                    ';',
                    Y
                );
        }

        /// <summary>
        /// Assigns the parse result to this instance, even on failure.
        /// </summary>
        public bool TryParse(string text, System.IFormatProvider provider)
        {
            return TryParse(text, provider, out this);
        }

        public bool Serialize(Serialization.AttributeWriter writer)
        {
            return Write(writer, this);
        }

        public bool Deserialize(Serialization.AttributeReader reader)
        {
            return Read(reader, out this);
        }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }

        public void Translate(float dx, float dy)
        {
            X += dx;
            Y += dy;
        }

        public void Translate(Vector22 offset)
        {
            X += offset.X;
            Y += offset.Y;
        }

        public object Clone()
        {
            return new Vector22(this);
        }

        /// <summary>
        /// Squares in float, sums, and takes a double square root; for example, (3, 4) gives 5.
        /// </summary>
        public float Length()
        {
            return (float)System.Math.Sqrt(X * X + Y * Y);
        }

        public float FastLength()
        {
            return Components.MathUtil.SqrtFast(X * X + Y * Y);
        }

        /// <summary>
        /// Skips the root, so magnitudes can be compared more cheaply.
        /// </summary>
        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        public static Vector22 operator -(Vector22 value)
        {
            return new Vector22(-value.X, -value.Y);
        }

        /// <summary>
        /// Operands arrive as copies, so these operators change the parameter in place and return
        /// it without affecting the caller's vectors.
        /// </summary>
        public static Vector22 operator -(Vector22 left, Vector22 right)
        {
            left.X = left.X - right.X;
            left.Y = left.Y - right.Y;
            return left;
        }

        public static Vector22 operator *(float scalar, Vector22 vector)
        {
            vector.X = vector.X * scalar;
            vector.Y = vector.Y * scalar;
            return vector;
        }

        public static Vector22 operator *(Vector22 vector, float scalar)
        {
            vector.X = vector.X * scalar;
            vector.Y = vector.Y * scalar;
            return vector;
        }

        public static Vector22 operator *(Vector22 vector, Size2 size)
        {
            vector.X = vector.X * size.X;
            vector.Y = vector.Y * size.Y;
            return vector;
        }

        /// <summary>
        /// Component-wise product, not a dot product: (2, 3) * (4, 5) gives (8, 15).
        /// </summary>
        public static Vector22 operator *(Vector22 left, Vector22 right)
        {
            left.X = left.X * right.X;
            left.Y = left.Y * right.Y;
            return left;
        }

        /// <summary>
        /// Float division, so a zero divisor gives infinity or NaN instead of throwing.
        /// </summary>
        public static Vector22 operator /(Vector22 vector, float divisor)
        {
            vector.X = vector.X / divisor;
            vector.Y = vector.Y / divisor;
            return vector;
        }

        public static Vector22 operator /(Vector22 left, Vector22 right)
        {
            left.X = left.X / right.X;
            left.Y = left.Y / right.Y;
            return left;
        }

        /// <summary>
        /// Divides the scalar by each component, e.g. 1 / (2, 4) gives (0.5, 0.25).
        /// </summary>
        public static Vector22 operator /(float dividend, Vector22 vector)
        {
            vector.X = dividend / vector.X;
            vector.Y = dividend / vector.Y;
            return vector;
        }

        public static Vector22 operator +(Vector22 left, Vector22 right)
        {
            left.X = left.X + right.X;
            left.Y = left.Y + right.Y;
            return left;
        }

        /// <summary>
        /// Uses float.Equals, so NaN equals NaN here, and 0 equals -0.
        /// </summary>
        public static bool operator ==(Vector22 left, Vector22 right)
        {
            return left.X.Equals(right.X) &&
                   left.Y.Equals(right.Y);
        }

        public static bool operator !=(Vector22 left, Vector22 right)
        {
            return !left.X.Equals(right.X) ||
                   !left.Y.Equals(right.Y);
        }

        /// <summary>
        /// Both components must pass Components.MathUtil.Approximately with the same tolerance.
        /// </summary>
        public static bool ApproximatelyEqual(Vector22 left, Vector22 right, float tolerance)
        {
            return Components.MathUtil.Approximately(left.X, right.X, tolerance) &&
                   Components.MathUtil.Approximately(left.Y, right.Y, tolerance);
        }

        public static float Dot(Vector22 left, Vector22 right)
        {
            return left.X * right.X + left.Y * right.Y;
        }

        /// <summary>
        /// Z component of the 3D cross product, positive when right turns counterclockwise from
        /// left in a y-up frame; for example, (1, 0) and (0, 1) give 1.
        /// </summary>
        public static float Cross(Vector22 left, Vector22 right)
        {
            return left.X * right.Y - left.Y * right.X;
        }

        public static void Lerp(out Vector22 result, ref Vector22 from, ref Vector22 to, float amount)
        {
            result.X = Components.EasingMath.Lerp(from.X, to.X, amount);
            result.Y = Components.EasingMath.Lerp(from.Y, to.Y, amount);
        }

        /// <summary>
        /// from is a copy, so its components are replaced with EasingMath.Lerp results and the
        /// caller's vector keeps its value.
        /// </summary>
        public static Vector22 Lerp(Vector22 from, Vector22 to, float amount)
        {
            from.X = Components.EasingMath.Lerp(from.X, to.X, amount);
            from.Y = Components.EasingMath.Lerp(from.Y, to.Y, amount);
            return from;
        }

        /// <summary>
        /// Applies x' = M11*x + M12*y + M13 and y' = M21*x + M22*y + M23, with M13 and M23 as the
        /// translation. For example, a pure translation by (5, -3) maps (2, 2) to (7, -1).
        /// </summary>
        public static Vector22 operator *(Matrix2 matrix, Vector22 vector)
        {
            Vector22 result;
            result = new Vector22();
            result.X = matrix.M11 * vector.X + matrix.M12 * vector.Y + matrix.M13;
            result.Y = matrix.M21 * vector.X + matrix.M22 * vector.Y + matrix.M23;
            return result;
        }

        public static void Transform(out Vector22 result, Matrix2 matrix, ref Vector22 vector)
        {
            result.X = matrix.M11 * vector.X + matrix.M12 * vector.Y + matrix.M13;
            result.Y = matrix.M21 * vector.X + matrix.M22 * vector.Y + matrix.M23;
        }

        public static void Transform(out Vector22 result, Matrix2 matrix, Vector22 vector)
        {
            result.X = matrix.M11 * vector.X + matrix.M12 * vector.Y + matrix.M13;
            result.Y = matrix.M21 * vector.X + matrix.M22 * vector.Y + matrix.M23;
        }

        /// <summary>
        /// Length of the difference, e.g. (1, 1) to (4, 5) gives 5.
        /// </summary>
        public static float Distance(Vector22 from, Vector22 to)
        {
            return (to - from).Length();
        }

        public static float FastDistance(Vector22 from, Vector22 to)
        {
            return (to - from).FastLength();
        }

        public static float DistanceSquared(Vector22 from, Vector22 to)
        {
            return (to - from).LengthSquared();
        }

        /// <summary>
        /// Returns Zero when ApproximatelyEqual with tolerance float.Epsilon matches Zero, which
        /// avoids dividing by a zero length. Otherwise it multiplies by the reciprocal of the
        /// length: (3, 4) has length 5, so the scale is 0.2 and the result is (0.6, 0.8).
        /// </summary>
        public static Vector22 Normalized(Vector22 vector)
        {
            if (ApproximatelyEqual(vector, Zero, float.Epsilon))
            {
                return Zero;
            }

            var scale = 1 / vector.Length();
            return vector * scale;
        }

        /// <summary>
        /// Angle in radians from the positive X axis, between -π and π as Math.Atan2 gives it; for
        /// example, (0, 1) gives π/2.
        /// </summary>
        public static float Angle(Vector22 vector)
        {
            return (float)System.Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// Signed angle from the first vector to the second, computed as Atan2 of cross and dot, so
        /// neither vector needs normalizing. For example, (1, 0) to (0, 1) gives π/2, and the
        /// reverse gives -π/2.
        /// </summary>
        public static float Angle(Vector22 from, Vector22 to)
        {
            return (float)System.Math.Atan2(Cross(from, to), Dot(from, to));
        }

        /// <summary>
        /// Rotates by 90 degrees, counterclockwise in a y-up frame, so (1, 0) becomes (0, 1).
        /// </summary>
        public static Vector22 Perpendicular(Vector22 vector)
        {
            return new Vector22(-vector.Y, vector.X);
        }

        /// <summary>
        /// An implicit but lossy conversion: each component truncates toward zero, so (1.9, -1.9)
        /// becomes (1, -1).
        /// </summary>
        public static implicit operator Point(Vector22 vector)
        {
            return new Point((int) vector.X, (int) vector.Y);
        }

        public static implicit operator Size2(Vector22 vector)
        {
            return new Size2(vector.X, vector.Y);
        }

        /// <summary>
        /// Starts from Zero and parses the first two pieces left after splitting on
        /// Components.Separators.Separators2 without empty entries. NumberStyles.Float allows
        /// signs, decimals and exponents but not thousands separators. A failure on Y leaves X as
        /// parsed.
        /// </summary>
        public static bool TryParse(string text, System.IFormatProvider provider, out Vector22 result)
        {
            result = Zero;
            var parts = text.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return false;
            }

            if (!float.TryParse(
                parts[0],
                System.Globalization.NumberStyles.Float,
                provider,
                out result.X))
            {
                return false;
            }

            if (!float.TryParse(
                parts[1],
                System.Globalization.NumberStyles.Float,
                provider,
                out result.Y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws InvalidCastException with a string-table message when fewer than two pieces
        /// remain. Malformed numbers make float.Parse throw instead.
        /// </summary>
        public static Vector22 Parse(string text, System.IFormatProvider provider)
        {
            var parts = text.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                throw new System.InvalidCastException(
                    string.Format(db.StringTable.Get(41696), text, typeof(Vector22)));
            }

            var result = new Vector22();
            result.X = float.Parse(parts[0], System.Globalization.NumberStyles.Float, provider);
            result.Y = float.Parse(parts[1], System.Globalization.NumberStyles.Float, provider);
            return result;
        }

        /// <summary>
        /// Writes X, then Y, stopping at the first failed write.
        /// </summary>
        public static bool Write(Serialization.AttributeWriter writer, Vector22 vector)
        {
            if (!writer.Write(vector.X))
            {
                return false;
            }

            if (!writer.Write(vector.Y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any failed read resets the vector to default (0, 0) before returning false.
        /// </summary>
        public static bool Read(Serialization.AttributeReader reader, out Vector22 vector)
        {
            if (!reader.Read(out vector.X))
            {
                vector = default(Vector22);
                return false;
            }

            if (!reader.Read(out vector.Y))
            {
                vector = default(Vector22);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the success flag, so a failed read yields (0, 0).
        /// </summary>
        public static Vector22 Read(Serialization.AttributeReader reader)
        {
            Vector22 vector;
            Read(reader, out vector);
            return vector;
        }

        static Vector22()
        {
            Zero = new Vector22(0f, 0f);
            One = new Vector22(1f, 1f);
        }
    }
}
