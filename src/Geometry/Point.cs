/*
 * Integer 2D point value type with component-wise arithmetic, bit shifts, dot and cross products,
 * and affine transforms by Matrix2. It also supports text and binary round trips that mirror the
 * float Vector22. Converting from Vector22 truncates toward zero, which is how One is built in the
 * static constructor and how matrix results are stored. Parsing and persistence always handle X,
 * then Y, and the instance interface members forward to the static TryParse, Write and Read.
 */
using System.Runtime.CompilerServices;

namespace Geometry {
    public struct Point : Components.ITextParsable,Serialization.IPersistable
    {
        /// <summary>
        /// Zero and One are assigned in the static constructor; One comes from converting Vector22
        /// (1, 1), which gives (1, 1).
        /// </summary>
        public static readonly Point Zero;
        public static readonly Point One;

        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Copies through the GetX and GetY accessors of Size.
        /// </summary>
        public Point(Size size)
        {
            X = size.GetX();
            Y = size.GetY();
        }

        public Point(Point other)
        {
            X = other.X;
            Y = other.Y;
        }

        /// <summary>
        /// Truncates each component toward zero, so (2.7, -2.7) becomes (2, -2).
        /// </summary>
        public Point(Vector22 vector)
        {
            X = (int) vector.X;
            Y = (int) vector.Y;
        }

        [SpecialName]
        public int GetX()
        {
            return X;
        }

        [SpecialName]
        public void SetX(int value)
        {
            X = value;
        }

        [SpecialName]
        public int GetY()
        {
            return Y;
        }

        [SpecialName]
        public void SetY(int value)
        {
            Y = value;
        }

        public override bool Equals(object obj)
        {
            return obj is Point && this == (Point) obj;
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes, so (1, 2) and (2, 1) share a hash.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Passes X, the ';' character and Y as three arguments to a format string from
        /// db.StringTable, formatted with the given provider.
        /// </summary>
        public string ToString(System.IFormatProvider provider)
        {
            return
                string.Format(
                    provider,
                    db.StringTable.Get(41594),
                    X,
                    ';',
                    Y
                );
        }

        /// <summary>
        /// Overwrites this instance with the parse result, even when parsing fails.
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

        public void SetXY(int x, int y)
        {
            X = x;
            Y = y;
        }

        public void Translate(int dx, int dy)
        {
            X += dx;
            Y += dy;
        }

        public void Translate(Point offset)
        {
            X += offset.X;
            Y += offset.Y;
        }

        public object Clone()
        {
            return new Point(this);
        }

        /// <summary>
        /// Squares and sums in int, then takes a double square root; for example, (3, 4) gives 25
        /// and then 5.
        /// </summary>
        public float Length()
        {
            return (float)System.Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Converts the same int squared length to float and hands it to
        /// Components.MathUtil.SqrtFast.
        /// </summary>
        public float FastLength()
        {
            return Components.MathUtil.SqrtFast(X * X + Y * Y);
        }

        public int LengthSquared()
        {
            return X * X + Y * Y;
        }

        public static Point operator -(Point value)
        {
            return new Point(-value.X, -value.Y);
        }

        /// <summary>
        /// Operands arrive as copies, so the binary operators change left or point in place and
        /// return it without touching the caller's values.
        /// </summary>
        public static Point operator -(Point left, Point right)
        {
            left.X = left.X - right.X;
            left.Y = left.Y - right.Y;
            return left;
        }

        public static Point operator *(int scalar, Point point)
        {
            point.X = point.X * scalar;
            point.Y = point.Y * scalar;
            return point;
        }

        public static Point operator *(Point point, int scalar)
        {
            point.X = point.X * scalar;
            point.Y = point.Y * scalar;
            return point;
        }

        public static Point operator *(Point point, Size size)
        {
            point.X = point.X * size.X;
            point.Y = point.Y * size.Y;
            return point;
        }

        public static Point operator *(Point left, Point right)
        {
            left.X = left.X * right.X;
            left.Y = left.Y * right.Y;
            return left;
        }

        /// <summary>
        /// Integer division truncates toward zero, so (7, -7) / 2 gives (3, -3), and a zero divisor
        /// throws DivideByZeroException. The Size, Point and dividend overloads below follow the
        /// same rules.
        /// </summary>
        public static Point operator /(Point point, int divisor)
        {
            point.X = point.X / divisor;
            point.Y = point.Y / divisor;
            return point;
        }

        public static Point operator /(Point point, Size size)
        {
            point.X = point.X / size.X;
            point.Y = point.Y / size.Y;
            return point;
        }

        public static Point operator /(Point left, Point right)
        {
            left.X = left.X / right.X;
            left.Y = left.Y / right.Y;
            return left;
        }

        /// <summary>
        /// Divides the scalar by each component, e.g. 12 / (3, 4) gives (4, 3).
        /// </summary>
        public static Point operator /(int dividend, Point point)
        {
            point.X = dividend / point.X;
            point.Y = dividend / point.Y;
            return point;
        }

        /// <summary>
        /// Shifting an int keeps the sign, so (-5, 5) &gt;&gt; 1 gives (-3, 2). C# masks the shift
        /// count to its low five bits.
        /// </summary>
        public static Point operator >>(Point point, int shift)
        {
            point.X = point.X >> shift;
            point.Y = point.Y >> shift;
            return point;
        }

        public static Point operator <<(Point point, int shift)
        {
            point.X = point.X << shift;
            point.Y = point.Y << shift;
            return point;
        }

        public static Point operator +(Point left, Point right)
        {
            left.X = left.X + right.X;
            left.Y = left.Y + right.Y;
            return left;
        }

        public static bool operator ==(Point left, Point right)
        {
            return left.X == right.X &&
                   left.Y == right.Y;
        }

        public static bool operator !=(Point left, Point right)
        {
            return left.X != right.X ||
                   left.Y != right.Y;
        }

        public static implicit operator Vector22(Point point)
        {
            return new Vector22(point.X, point.Y);
        }

        public static implicit operator Size(Point point)
        {
            return new Size(point.X, point.Y);
        }

        /// <summary>
        /// Dot product, e.g. (1, 2) and (3, 4) give 3 + 8 = 11.
        /// </summary>
        public static int Dot(Point left, Point right)
        {
            return left.X * right.X + left.Y * right.Y;
        }

        /// <summary>
        /// Z component of the 3D cross product. Its sign gives the turn direction: (1, 0) with (0,
        /// 1) gives 1, and the reverse order gives -1.
        /// </summary>
        public static int Cross(Point left, Point right)
        {
            return left.X * right.Y - left.Y * right.X;
        }

        /// <summary>
        /// Interpolates Vector22 values. from is a copy, so its components are replaced with
        /// EasingMath.Lerp results and returned.
        /// </summary>
        public static Vector22 Lerp(Vector22 from, Vector22 to, float amount)
        {
            from.X = Components.EasingMath.Lerp(from.X, to.X, amount);
            from.Y = Components.EasingMath.Lerp(from.Y, to.Y, amount);
            return from;
        }

        /// <summary>
        /// Out-parameter form that writes into result and takes the inputs by ref, so they are not
        /// copied.
        /// </summary>
        public static void Lerp(out Vector22 result, ref Vector22 from, ref Vector22 to, float amount)
        {
            result.X = Components.EasingMath.Lerp(from.X, to.X, amount);
            result.Y = Components.EasingMath.Lerp(from.Y, to.Y, amount);
        }

        /// <summary>
        /// Applies x' = M11*x + M12*y + M13 and y' = M21*x + M22*y + M23, then truncates to int.
        /// For example, with M11 = M22 = 1, M13 = 5, M23 = -3 and zeros elsewhere, (2, 2) maps to
        /// (7, -1).
        /// </summary>
        public static Point operator *(Matrix2 matrix, Point point)
        {
            Point result;
            result = new Point();
            result.X = (int) (matrix.M11 * point.X + matrix.M12 * point.Y + matrix.M13);
            result.Y = (int) (matrix.M21 * point.X + matrix.M22 * point.Y + matrix.M23);
            return result;
        }

        /// <summary>
        /// Same map as the * operator; the ref overload takes the point without copying it.
        /// </summary>
        public static void Transform(out Point result, Matrix2 matrix, ref Point point)
        {
            result.X = (int) (matrix.M11 * point.X + matrix.M12 * point.Y + matrix.M13);
            result.Y = (int) (matrix.M21 * point.X + matrix.M22 * point.Y + matrix.M23);
        }

        public static void Transform(out Point result, Matrix2 matrix, Point point)
        {
            result.X = (int) (matrix.M11 * point.X + matrix.M12 * point.Y + matrix.M13);
            result.Y = (int) (matrix.M21 * point.X + matrix.M22 * point.Y + matrix.M23);
        }

        /// <summary>
        /// Stays in int with no square root, so distances can be compared without the cost of a
        /// root.
        /// </summary>
        public static int DistanceSquared(Point from, Point to)
        {
            return (to - from).LengthSquared();
        }

        /// <summary>
        /// Works on Vector22 arguments and uses FastLength from Vector22 on their difference.
        /// </summary>
        public static float FastDistance(Vector22 from, Vector22 to)
        {
            return (to - from).FastLength();
        }

        /// <summary>
        /// Subtracts and then takes Length, so (0, 0) to (3, 4) gives 5.
        /// </summary>
        public static float Distance(Point from, Point to)
        {
            return (to - from).Length();
        }

        /// <summary>
        /// Splits the text on Components.Separators.Separators2 without empty pieces and parses the
        /// first two pieces with NumberStyles.Integer. Fractional text such as 1.5 therefore fails.
        /// Extra pieces are ignored, and a failure on Y leaves X already set.
        /// </summary>
        public static bool TryParse(string text, System.IFormatProvider provider, out Point result)
        {
            result = Zero;
            var parts = text.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return false;
            }

            if (!int.TryParse(parts[0], System.Globalization.NumberStyles.Integer, provider, out result.X))
            {
                return false;
            }

            if (!int.TryParse(parts[1], System.Globalization.NumberStyles.Integer, provider, out result.Y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws InvalidCastException with a string-table message when fewer than two pieces
        /// remain. A malformed number makes int.Parse throw instead.
        /// </summary>
        public static Point Parse(string text, System.IFormatProvider provider)
        {
            var parts = text.Split(Components.Separators.Separators2, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                throw new System.InvalidCastException(
                    string.Format(db.StringTable.Get(41616), text, typeof(Point)));
            }

            var result = new Point();
            result.X = int.Parse(parts[0], System.Globalization.NumberStyles.Integer, provider);
            result.Y = int.Parse(parts[1], System.Globalization.NumberStyles.Integer, provider);
            return result;
        }

        /// <summary>
        /// Writes X, then Y, and returns false at the first failed write.
        /// </summary>
        public static bool Write(Serialization.AttributeWriter writer, Point point)
        {
            if (!writer.Write(point.X))
            {
                return false;
            }

            if (!writer.Write(point.Y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any failed read resets the whole point to default before returning false.
        /// </summary>
        public static bool Read(Serialization.AttributeReader reader, out Point point)
        {
            if (!reader.Read(out point.X))
            {
                point = default(Point);
                return false;
            }

            if (!reader.Read(out point.Y))
            {
                point = default(Point);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ignores the success flag, so a failed read returns (0, 0).
        /// </summary>
        public static Point Read(Serialization.AttributeReader reader)
        {
            Point point;
            Read(reader, out point);
            return point;
        }

        static Point()
        {
            Zero = new Point(0, 0);
            One = (Point) new Vector22(1f, 1f);
        }
    }
}
