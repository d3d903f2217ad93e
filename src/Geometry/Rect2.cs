/*
 * Integer counterpart of Bounds: an axis-aligned rectangle kept as two Point corners. Width,
 * height, edges, center and the mixed corners are all derived from Min and Max on each call.
 * In-place methods change the struct, operators work on copies, and text parsing and attribute I/O
 * both use left, top, width, height order, with Max rebuilt as Min plus size. Margins use
 * Defaults, with X1 and Y1 applied to Min and X2 and Y2 to Max. Transforms and interpolation cast
 * the corners to Vector22 and so run in float space, and an implicit conversion turns a Rect2 into
 * Bounds.
 */
using System.Runtime.CompilerServices;
using System;
using System.Globalization;
using Components;
using Serialization;
namespace Geometry
{
    // Represents a rectangle with integer coordinates
    public struct Rect2 : ITextParsable, IPersistable
    {
        /// <summary>
        /// Matches the four indexer cases 0 to 3.
        /// </summary>
        public const int CornerCount = 4;
        /// <summary>
        /// Min and Max are the whole state. Nothing keeps Min at or below Max; Normalize restores
        /// that order.
        /// </summary>
        public Point Min;
        public Point Max;
        // Predefined fields
        public static readonly Rect2 Empty;
        public static readonly Rect2 Unit;

        public Rect2(Point min, Point max)
        {
            Min = min;
            Max = max;
        }
        public Rect2(Point min, Size size)
        {
            Min = min;
            Max = min + new Point(size);
        }
        /// <summary>
        /// Position plus extent: (2, 3, 5, 4) gives Min (2,3) and Max (7,7). In an unchecked
        /// context, very large sums wrap around.
        /// </summary>
        public Rect2(int left, int top, int width, int height)
        {
            Min.X = (left);
            Min.Y = (top);
            Max.X = (left + width);
            Max.Y = (top + height);
        }
        public Rect2(Rect2 other)
        {
            Min = other.Min;
            Max = other.Max;
        }
        [SpecialName]
        public Point GetMin()
        {
            return this.Min;
        }
        [SpecialName]
        public void SetMin(Point value)
        {
            this.Min = value;
        }
        [SpecialName]
        public Point GetMax()
        {
            return this.Max;
        }
        [SpecialName]
        public void SetMax(Point value)
        {
            this.Max = value;
        }
        /// <summary>
        /// Pairs Min.X with Max.Y; indexer corner 3.
        /// </summary>
        [SpecialName]
        public Point GetTopRight()
        {
            return new Point(this.Min.X, this.Max.Y);
        }
        /// <summary>
        /// Writes one coordinate of each stored corner, so the size changes.
        /// </summary>
        [SpecialName]
        public void SetTopRight(Point value)
        {
            this.Min.X = value.X;
            this.Max.Y = value.Y;
        }
        /// <summary>
        /// Pairs Max.X with Min.Y; indexer corner 1.
        /// </summary>
        [SpecialName]
        public Point GetBottomLeft()
        {
            return new Point(this.Max.X, this.Min.Y);
        }
        [SpecialName]
        public void SetBottomLeft(Point value)
        {
            this.Max.X = value.X;
            this.Min.Y = value.Y;
        }
        [SpecialName]
        public Point GetTopLeft()
        {
            return new Point(this.Min);
        }
        /// <summary>
        /// Shifts Max by value minus the old Min before Min is replaced, which moves the rectangle
        /// without resizing it.
        /// </summary>
        [SpecialName]
        public void SetTopLeft(Point value)
        {
            this.Max.Translate(value - this.Min);
            this.Min = value;
        }
        [SpecialName]
        public Size GetSize()
        {
            return new Size(this.Max.X - this.Min.X, this.Max.Y - this.Min.Y);
        }
        [SpecialName]
        public void SetSize(Size value)
        {
            this.Max = this.Min + new Point(value);
        }
        /// <summary>
        /// Signed int product, so it is negative for a rectangle inverted on one axis and can wrap
        /// for large extents.
        /// </summary>
        [SpecialName]
        public int GetArea()
        {
            return GetWidth() * GetHeight();
        }
        [SpecialName]
        public int GetLeft()
        {
            return this.Min.X;
        }
        /// <summary>
        /// Moves Max.X by the same delta as Min.X so the width is kept.
        /// </summary>
        [SpecialName]
        public void SetLeft(int value)
        {
            ref Point max = ref this.Max;
            max.X = max.X + (value - this.Min.X);
            this.Min.X = value;
        }
        [SpecialName]
        public int GetTop()
        {
            return this.Min.Y;
        }
        /// <summary>
        /// Same as SetLeft on the Y axis; the height is kept.
        /// </summary>
        [SpecialName]
        public void SetTop(int value)
        {
            ref Point max = ref this.Max;
            max.Y = max.Y + (value - this.Min.Y);
            this.Min.Y = value;
        }
        [SpecialName]
        public int GetWidth()
        {
            return this.Max.X - this.Min.X;
        }
        /// <summary>
        /// Only Max.X moves; Min.X is the anchor.
        /// </summary>
        [SpecialName]
        public void SetWidth(int value)
        {
            this.Max.X = this.Min.X + value;
        }
        [SpecialName]
        public int GetHeight()
        {
            return this.Max.Y - this.Min.Y;
        }
        [SpecialName]
        public void SetHeight(int value)
        {
            this.Max.Y = this.Min.Y + value;
        }
        /// <summary>
        /// Halves width and height with &gt;&gt; 1, which rounds toward negative infinity: width 5
        /// gives an offset of 2 and width -5 gives -3. So (0,0)-(5,4) centers at (2,2).
        /// </summary>
        [SpecialName]
        public Point GetCenter()
        {
            return this.Min + new Point(GetWidth() >> 1, GetHeight() >> 1);
        }
        /// <summary>
        /// Empty only when the corners coincide. A zero-width rectangle of height 3 is not empty,
        /// though it is degenerate.
        /// </summary>
        [SpecialName]
        public bool IsEmpty()
        {
            return this.Min == this.Max;
        }
        /// <summary>
        /// True when either extent is exactly zero.
        /// </summary>
        [SpecialName]
        public bool IsDegenerate()
        {
            if (GetWidth() == 0)
            {
                return true;
            }
            return GetHeight() == 0;
        }
        /// <summary>
        /// Same corner order as Bounds: Min, (Max.X, Min.Y), Max, (Min.X, Max.Y). Out-of-range
        /// reads return Min and out-of-range writes are ignored.
        /// </summary>
        public Point this[int index]
        {
            get
            {
                switch (index)
                {
                case 0:
                    return this.Min;
                case 1:
                    return this.GetBottomLeft();
                case 2:
                    return this.Max;
                case 3:
                    return this.GetTopRight();
                default:
                    return this.Min;
                }
            }
            set
            {
                // Corners 1 and 3 write one coordinate each into both Min and Max.
                switch (index)
                {
                default:
                    return;
                case 0:
                    this.Min = value;
                    return;
                case 1:
                    this.SetBottomLeft(value);
                    return;
                case 2:
                    this.Max = value;
                    return;
                case 3:
                    this.SetTopRight(value);
                    return;
                }
            }
        }
        public override bool Equals(object obj)
        {
            if (obj is Rect2)
            {
                return this == (Rect2)obj;
            }
            return false;
        }
        /// <summary>
        /// Shifts Min's hash into the high 16 bits and keeps only the low 16 bits of Max's hash.
        /// Equal rectangles hash alike; bits dropped from either side do not affect the result.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.Min.GetHashCode() << 16 | this.Max.GetHashCode() & 65535);
        }
        public override string ToString()
        {
            return this.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Arguments are left, top, width and height, the order TryParse and Parse read back, plus
        /// ';' as a separator argument.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            // Passes the fields to a format string fetched by id.
            return String.Format(provider, db.StringTable.GetString(41042), this.Min.X, this.Min.Y, this.GetWidth(), this.GetHeight(), ';');
        }
        /// <summary>
        /// Delegates to the static TryParse with out this. On failure the struct therefore holds
        /// Empty or the values parsed before the bad token, not its old value.
        /// </summary>
        public bool TryParse(string text, IFormatProvider provider)
        {
            return TryParse(text, provider, out this);
        }
        public bool Serialize(AttributeWriter writer)
        {
            return Write(writer, this);
        }
        public bool Deserialize(AttributeReader reader)
        {
            // Overwrites this; any failed read leaves it as default.
            return Read(reader, out this);
        }
        public void Assign(Point min, Size size)
        {
            this.Min = min;
            this.Max = min + new Point(size);
        }
        /// <summary>
        /// Points are stored directly, without the casts Bounds needs for the same overload.
        /// </summary>
        public void Assign(Point min, Point max)
        {
            this.Min = min;
            this.Max = max;
        }
        public void Assign(int left, int top, int width, int height)
        {
            this.Min.X = left;
            this.Min.Y = top;
            this.Max.X = left + width;
            this.Max.Y = top + height;
        }
        /// <summary>
        /// Grows each side by dx or dy: (0,0)-(10,10) with Inflate(2,1) becomes (-2,-1)-(12,11).
        /// </summary>
        public void Inflate(int dx, int dy)
        {
            this.Min.Translate(-dx, -dy);
            this.Max.Translate(dx, dy);
        }
        /// <summary>
        /// X1 and Y1 push Min outward and X2 and Y2 push Max outward, so each side can differ.
        /// </summary>
        public void Inflate(Defaults margin)
        {
            this.Min.Translate((-margin.X1), (-margin.Y1));
            this.Max.Translate(margin.X2, margin.Y2);
        }
        /// <summary>
        /// Reverse of Inflate. Values above half the extent leave Min past Max on that axis.
        /// </summary>
        public void Deflate(int dx, int dy)
        {
            this.Min.Translate(dx, dy);
            this.Max.Translate(-dx, -dy);
        }
        public void Deflate(Defaults margin)
        {
            this.Min.Translate(margin.X1, margin.Y1);
            this.Max.Translate((-margin.X2), (-margin.Y2));
        }
        /// <summary>
        /// Swaps the coordinates of each axis where Max is below Min, giving non-negative width and
        /// height.
        /// </summary>
        public void Normalize()
        {
            if (this.Max.X < this.Min.X)
            {
                int x = this.Min.X;
                this.Min.X = this.Max.X;
                this.Max.X = x;
            }
            if (this.Max.Y < this.Min.Y)
            {
                int y = this.Min.Y;
                this.Min.Y = this.Max.Y;
                this.Max.Y = y;
            }
        }
        /// <summary>
        /// Both corners move equally, so the size is kept.
        /// </summary>
        public void Offset(int dx, int dy)
        {
            this.Min.Translate(dx, dy);
            this.Max.Translate(dx, dy);
        }
        public void Offset(Point delta)
        {
            this.Min.Translate(delta);
            this.Max.Translate(delta);
        }
        public void Offset(Size delta)
        {
            this.Min.Translate(delta.GetX(), delta.GetY());
            this.Max.Translate(delta.GetX(), delta.GetY());
        }
        /// <summary>
        /// Widens each axis separately just enough to cover the point. Seeding with Empty keeps the
        /// origin inside.
        /// </summary>
        public void Include(Point point)
        {
            if (this.Min.X > point.X)
            {
                this.Min.X = point.X;
            }
            if (this.Min.Y > point.Y)
            {
                this.Min.Y = point.Y;
            }
            if (this.Max.X < point.X)
            {
                this.Max.X = point.X;
            }
            if (this.Max.Y < point.Y)
            {
                this.Max.Y = point.Y;
            }
        }
        /// <summary>
        /// Covers every corner of rect through the point overload.
        /// </summary>
        public void Include(Rect2 rect)
        {
            this.Include(rect.Min);
            this.Include(rect.Max);
            this.Include(rect.GetTopRight());
            this.Include(rect.GetBottomLeft());
        }
        /// <summary>
        /// Requires strictly positive overlap on all four sides, so touching edges do not count:
        /// (0,0)-(4,4) and (4,0)-(8,4) give left = 0 and return false.
        /// </summary>
        public bool Intersects(Rect2 other)
        {
            int right = other.Max.X - this.Min.X;
            int bottom = other.Max.Y - this.Min.Y;
            int left = this.Max.X - other.Min.X;
            int top = this.Max.Y - other.Min.Y;
            if (right > 0 && bottom > 0 && left > 0 && top > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns Empty when there is no overlap. Otherwise it clamps a struct copy of this to
        /// other: (0,0)-(10,10) with (5,-5)-(15,5) gives (5,0)-(10,5).
        /// </summary>
        public Rect2 Intersect(Rect2 other)
        {
            if (!this.Intersects(other))
            {
                return Rect2.Empty;
            }
            Rect2 result = this;
            if (other.Min.X > result.Min.X)
            {
                result.Min.X = other.Min.X;
            }
            if (other.Min.Y > result.Min.Y)
            {
                result.Min.Y = other.Min.Y;
            }
            if (other.Max.X < result.Max.X)
            {
                result.Max.X = other.Max.X;
            }
            if (other.Max.Y < result.Max.Y)
            {
                result.Max.Y = other.Max.Y;
            }
            return result;
        }
        /// <summary>
        /// Signed differences, this minus other, per side. X1 and Y1 come from Min and X2 and Y2
        /// from Max. For example, this (2,3)-(8,9) against (0,0)-(10,10) gives X1 2, Y1 3, X2 -2
        /// and Y2 -1.
        /// </summary>
        public Defaults GetMargin(Rect2 other)
        {
            Defaults margin = Defaults.Empty;
            margin.X1 = this.Min.X - other.Min.X;
            margin.X2 = this.Max.X - other.Max.X;
            margin.Y1 = this.Min.Y - other.Min.Y;
            margin.Y2 = this.Max.Y - other.Max.Y;
            return margin;
        }
        /// <summary>
        /// Closed test; for ints, !(a &gt; b) is the same as a &lt;= b, so the Max edges count as
        /// inside.
        /// </summary>
        public bool Contains(Point point)
        {
            if (point.X >= this.Min.X && point.X <= this.Max.X && point.Y >= this.Min.Y)
            {
                return !(point.Y > this.Max.Y);
            }
            return false;
        }
        /// <summary>
        /// Max edges are excluded: in (0,0)-(2,2), coordinates 0 and 1 pass and 2 fails on each
        /// axis.
        /// </summary>
        public bool ContainsHalfOpen(Point point)
        {
            if (point.X >= this.Min.X && point.X < this.Max.X && point.Y >= this.Min.Y)
            {
                return point.Y < this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Min edges are excluded and Max edges included.
        /// </summary>
        public bool ContainsExcludingMin(Point point)
        {
            if (point.X > this.Min.X && point.X <= this.Max.X && point.Y > this.Min.Y)
            {
                return !(point.Y > this.Max.Y);
            }
            return false;
        }
        /// <summary>
        /// Every edge is excluded: (0,0)-(2,2) contains only (1,1).
        /// </summary>
        public bool ContainsStrict(Point point)
        {
            if (point.X > this.Min.X && point.X < this.Max.X && point.Y > this.Min.Y)
            {
                return point.Y < this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Closed containment on all four sides, so a rectangle contains itself.
        /// </summary>
        public bool Contains(Rect2 rect)
        {
            if (rect.Min.X >= this.Min.X && rect.Min.Y >= this.Min.Y && rect.Max.X <= this.Max.X)
            {
                return !(rect.Max.Y > this.Max.Y);
            }
            return false;
        }
        public object Clone()
        {
            return new Rect2(this);
        }
        public static bool operator==(Rect2 left, Rect2 right)
        {
            if (left.Min == right.Min)
            {
                return left.Max == right.Max;
            }
            return false;
        }
        public static bool operator!=(Rect2 left, Rect2 right)
        {
            if (left.Min != right.Min)
            {
                return true;
            }
            return left.Max != right.Max;
        }
        /// <summary>
        /// Casts each Point corner to Vector22.
        /// </summary>
        public static implicit operator Bounds(Rect2 rect)
        {
            return new Bounds((Vector22)rect.Min, (Vector22)rect.Max);
        }
        /// <summary>
        /// Inflates a copy, leaving the operand unchanged.
        /// </summary>
        public static Rect2 operator+(Rect2 rect, Defaults margin)
        {
            Rect2 result = new Rect2(rect);
            result.Inflate(margin);
            return result;
        }
        public static Rect2 operator-(Rect2 rect, Defaults margin)
        {
            Rect2 result = new Rect2(rect);
            result.Deflate(margin);
            return result;
        }
        public static Defaults operator-(Rect2 left, Rect2 right)
        {
            return left.GetMargin(right);
        }
        /// <summary>
        /// Casts the corners to Vector22 before applying the matrix, so the quad is in float space.
        /// Corners follow the indexer order.
        /// </summary>
        public static Quad operator*(Matrix2 matrix, Rect2 rect)
        {
            Quad quad = Quad.Empty;
            quad.corner0 = matrix * (Vector22)rect.Min;
            quad.corner1 = matrix * (Vector22)rect.GetBottomLeft();
            quad.corner2 = matrix * (Vector22)rect.Max;
            quad.corner3 = matrix * (Vector22)rect.GetTopRight();
            return quad;
        }
        /// <summary>
        /// rect is taken by reference, but each corner is cast to a Vector22 value before the
        /// transform.
        /// </summary>
        public static void Transform(out Quad quad, Matrix2 matrix, ref Rect2 rect)
        {
            Vector22.Transform(out quad.corner0, matrix, (Vector22)rect.Min);
            Vector22.Transform(out quad.corner1, matrix, (Vector22)rect.GetBottomLeft());
            Vector22.Transform(out quad.corner2, matrix, (Vector22)rect.Max);
            Vector22.Transform(out quad.corner3, matrix, (Vector22)rect.GetTopRight());
        }
        /// <summary>
        /// Interpolates in float space, then casts back to Point; that cast decides how fractional
        /// results end up.
        /// </summary>
        public static Rect2 Lerp(Rect2 from, Rect2 to, float amount)
        {
            Rect2 result = Empty;
            result.Min = (Point)Point.Lerp((Vector22)from.Min, (Vector22)to.Min, amount);
            result.Max = (Point)Point.Lerp((Vector22)from.Max, (Vector22)to.Max, amount);
            return result;
        }
        /// <summary>
        /// result starts as Empty and Min is parsed in place. NumberStyles.Integer allows a sign
        /// and surrounding white space but no decimal point. On failure result keeps the values
        /// parsed before the bad token.
        /// </summary>
        public static bool TryParse(string text, IFormatProvider provider, out Rect2 result)
        {
            result = Empty;
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                return false;
            }
            if (!Int32.TryParse(parts[0], NumberStyles.Integer, provider, out result.Min.X))
            {
                return false;
            }
            if (!Int32.TryParse(parts[1], NumberStyles.Integer, provider, out result.Min.Y))
            {
                return false;
            }
            int width;
            if (!Int32.TryParse(parts[2], NumberStyles.Integer, provider, out width))
            {
                return false;
            }
            int height;
            if (!Int32.TryParse(parts[3], NumberStyles.Integer, provider, out height))
            {
                return false;
            }
            // Width and height are added to the Min already parsed, so they must come last.
            result.SetWidth(width);
            result.SetHeight(height);
            return true;
        }
        /// <summary>
        /// Fewer than four tokens throws InvalidCastException; malformed numbers throw from
        /// Int32.Parse.
        /// </summary>
        public static Rect2 Parse(string text, IFormatProvider provider)
        {
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                throw new InvalidCastException(String.Format(db.StringTable.GetString(41088), text, typeof(Rect2)));
            }
            return new Rect2(Int32.Parse(parts[0], provider), Int32.Parse(parts[1], provider), Int32.Parse(parts[2], provider), Int32.Parse(parts[3], provider));
        }
        /// <summary>
        /// Writes left, top, width and height in the order Read expects, returning false at the
        /// first failed write.
        /// </summary>
        public static bool Write(AttributeWriter writer, Rect2 rect)
        {
            if (!writer.Write(rect.Min.X))
            {
                return false;
            }
            if (!writer.Write(rect.Min.Y))
            {
                return false;
            }
            if (!writer.Write(rect.GetWidth()))
            {
                return false;
            }
            if (!writer.Write(rect.GetHeight()))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the four values in Write's order and rebuilds Max as Min plus size. Any
        /// failed read resets rect to default.
        /// </summary>
        public static bool Read(AttributeReader reader, out Rect2 rect)
        {
            if (!reader.Read(out rect.Min.X))
            {
                rect = default(Rect2);
                return false;
            }
            if (!reader.Read(out rect.Min.Y))
            {
                rect = default(Rect2);
                return false;
            }
            int width;
            if (!reader.Read(out width))
            {
                rect = default(Rect2);
                return false;
            }
            int height;
            if (!reader.Read(out height))
            {
                rect = default(Rect2);
                return false;
            }
            // Max is rebuilt as Min plus size: left 3 and width 4 give Max.X 7.
            rect.Max.X = rect.Min.X + width;
            rect.Max.Y = rect.Min.Y + height;
            return true;
        }
        /// <summary>
        /// Drops the success flag, so a failed read returns default, which looks the same as a
        /// stored zero rectangle.
        /// </summary>
        public static Rect2 Read(AttributeReader reader)
        {
            Rect2 rect;
            Read(reader, out rect);
            return rect;
        }
        /// <summary>
        /// Builds Empty and Unit once, before first use of the type.
        /// </summary>
        static Rect2()
        {
            Empty = new Rect2(0, 0, 0, 0);
            Unit = new Rect2(0, 0, 1, 1);
        }
    }
}
