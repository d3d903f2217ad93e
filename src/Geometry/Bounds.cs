/*
 * Stores an axis-aligned rectangle as two float corners, Min and Max, and derives every other view
 * of it (size, edges, center, the two mixed corners, the four-corner indexer) from those two
 * fields on each call. Nothing is cached, and every setter only writes Min or Max. Methods such as
 * Inflate, Offset, Include and Normalize change the struct in place, while the operators copy
 * first and change the copy. Text parsing and attribute I/O both use the order left, top, width,
 * height, and reading rebuilds Max as Min plus size. Implicit conversions to and from Rect2 let
 * the two types share corner handling and the Empty result of Intersect.
 */
using System.Runtime.CompilerServices;
using System;
using System.Globalization;
using Components;
using Serialization;
namespace Geometry
{
    // Represents a rectangle with single precision floating point coordinates
    public struct Bounds : ITextParsable, IPersistable
    {
        /// <summary>
        /// Matches the four indexer cases 0 to 3.
        /// </summary>
        public const int CornerCount = 4;
        /// <summary>
        /// Min and Max are the whole state. Nothing keeps Min at or below Max; Normalize restores
        /// that order when needed.
        /// </summary>
        public Vector22 Min;
        public Vector22 Max;
        // Predefined fields
        public static readonly Bounds Empty;
        public static readonly Bounds Unit;

        /// <summary>
        /// Stores the corners exactly as given, without reordering them.
        /// </summary>
        public Bounds(Vector22 min, Vector22 max)
        {
            Min = min;
            Max = max;
        }
        /// <summary>
        /// Max is min offset by size, so a negative size leaves Max below Min on that axis.
        /// </summary>
        public Bounds(Vector22 min, Size2 size)
        {
            Min = min;
            Max = min + new Vector22(size);
        }
        /// <summary>
        /// Takes a position plus an extent, not two corners: (10, 20, 30, 40) gives Min (10,20) and
        /// Max (40,60).
        /// </summary>
        public Bounds(float left, float top, float width, float height)
        {
            Min.X = left;
            Min.Y = top;
            Max.X = left + width;
            Max.Y = top + height;
        }
        public Bounds(Bounds other)
        {
            Min = other.Min;
            Max = other.Max;
        }
        [SpecialName]
        public Vector22 GetMin()
        {
            return this.Min;
        }
        [SpecialName]
        public void SetMin(Vector22 value)
        {
            this.Min = value;
        }
        [SpecialName]
        public Vector22 GetMax()
        {
            return this.Max;
        }
        [SpecialName]
        public void SetMax(Vector22 value)
        {
            this.Max = value;
        }
        /// <summary>
        /// Pairs Min.X with Max.Y; the indexer returns this as corner 3.
        /// </summary>
        [SpecialName]
        public Vector22 GetTopRight()
        {
            return new Vector22(this.Min.X, this.Max.Y);
        }
        /// <summary>
        /// Writes one coordinate of each stored corner, so the other two coordinates stay and the
        /// size changes.
        /// </summary>
        [SpecialName]
        public void SetTopRight(Vector22 value)
        {
            this.Min.X = value.X;
            this.Max.Y = value.Y;
        }
        /// <summary>
        /// Pairs Max.X with Min.Y; the indexer returns this as corner 1.
        /// </summary>
        [SpecialName]
        public Vector22 GetBottomLeft()
        {
            return new Vector22(this.Max.X, this.Min.Y);
        }
        [SpecialName]
        public void SetBottomLeft(Vector22 value)
        {
            this.Max.X = value.X;
            this.Min.Y = value.Y;
        }
        [SpecialName]
        public Vector22 GetTopLeft()
        {
            return new Vector22(this.Min);
        }
        /// <summary>
        /// Moves the rectangle without resizing it. Max is shifted by the old delta before Min is
        /// overwritten; doing it the other way round would give a zero delta. Example: Min (1,1),
        /// Max (4,5), value (3,2) gives delta (2,1) and Max (6,6).
        /// </summary>
        [SpecialName]
        public void SetTopLeft(Vector22 value)
        {
            this.Max.Translate(value - this.Min);
            this.Min = value;
        }
        [SpecialName]
        public Size2 GetSize()
        {
            return new Size2(this.Max.X - this.Min.X, this.Max.Y - this.Min.Y);
        }
        /// <summary>
        /// Keeps Min fixed and recomputes Max from it.
        /// </summary>
        [SpecialName]
        public void SetSize(Size2 value)
        {
            this.Max = this.Min + new Vector22(value);
        }
        /// <summary>
        /// Width times height, both signed, so a rectangle inverted along exactly one axis gives a
        /// negative area.
        /// </summary>
        [SpecialName]
        public float GetArea()
        {
            return GetWidth() * GetHeight();
        }
        [SpecialName]
        public float GetLeft()
        {
            return this.Min.X;
        }
        /// <summary>
        /// Shifts Max.X by the same amount as Min.X so the width is kept: Min.X 2, Max.X 7 and
        /// value 5 move Max.X to 10.
        /// </summary>
        [SpecialName]
        public void SetLeft(float value)
        {
            ref Vector22 max = ref this.Max;
            max.X = max.X + (value - this.Min.X);
            this.Min.X = value;
        }
        [SpecialName]
        public float GetTop()
        {
            return this.Min.Y;
        }
        /// <summary>
        /// Same as SetLeft on the Y axis; the height is kept.
        /// </summary>
        [SpecialName]
        public void SetTop(float value)
        {
            ref Vector22 max = ref this.Max;
            max.Y = max.Y + (value - this.Min.Y);
            this.Min.Y = value;
        }
        [SpecialName]
        public float GetWidth()
        {
            return this.Max.X - this.Min.X;
        }
        /// <summary>
        /// Anchors Min.X and moves only Max.X.
        /// </summary>
        [SpecialName]
        public void SetWidth(float value)
        {
            this.Max.X = this.Min.X + value;
        }
        [SpecialName]
        public float GetHeight()
        {
            return this.Max.Y - this.Min.Y;
        }
        [SpecialName]
        public void SetHeight(float value)
        {
            this.Max.Y = this.Min.Y + value;
        }
        /// <summary>
        /// Midpoint of the two stored corners, e.g. (0,0)-(10,4) gives (5,2).
        /// </summary>
        [SpecialName]
        public Vector22 GetCenter()
        {
            return (this.Min + this.Max) * 0.5f;
        }
        /// <summary>
        /// True only when both corners coincide. A rectangle with zero width but some height is not
        /// empty, though IsDegenerate reports it.
        /// </summary>
        [SpecialName]
        public bool IsEmpty()
        {
            return this.Min == this.Max;
        }
        /// <summary>
        /// True when either width or height is exactly zero by float Equals. A tiny non-zero or a
        /// negative extent does not count.
        /// </summary>
        [SpecialName]
        public bool IsDegenerate()
        {
            float width = GetWidth();
            if (!width.Equals(0f))
            {
                return GetHeight().Equals(0f);
            }
            return true;
        }
        /// <summary>
        /// Corners run Min, (Max.X, Min.Y), Max, (Min.X, Max.Y), going around the rectangle. An
        /// index outside 0 to 3 reads Min and ignores writes, without throwing.
        /// </summary>
        public Vector22 this[int index]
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
                // Setting corner 1 or 3 writes one coordinate of both Min and Max, so it reshapes
                // the rectangle rather than moving one independent point.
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
        /// <summary>
        /// Compares the corners exactly through operator ==, so floats that differ only by rounding
        /// are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Bounds)
            {
                return this == (Bounds)obj;
            }
            return false;
        }
        /// <summary>
        /// XOR of the two corner hashes. Equal rectangles hash alike, and swapping Min with Max
        /// gives the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Min.GetHashCode() ^ this.Max.GetHashCode();
        }
        public override string ToString()
        {
            return this.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Passes Min.X, Min.Y, width and height plus ';' to a format string fetched by id. This is
        /// the same left, top, width, height order that TryParse and Parse read.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return String.Format(provider, db.StringTable.GetString(41146), this.Min.X, this.Min.Y, this.GetWidth(), this.GetHeight(), ';');
        }
        /// <summary>
        /// Needs at least four tokens and ignores any extra ones. All four values parse into locals
        /// first and are assigned only after every one succeeds, so a failed parse leaves this
        /// unchanged, unlike the static TryParse.
        /// </summary>
        public bool TryParse(string text, IFormatProvider provider)
        {
            // RemoveEmptyEntries keeps repeated separators from producing empty tokens that would
            // fail to parse.
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                return false;
            }
            float left;
            if (!Single.TryParse(parts[0], NumberStyles.Float, provider, out left))
            {
                return false;
            }
            float top;
            if (!Single.TryParse(parts[1], NumberStyles.Float, provider, out top))
            {
                return false;
            }
            float width;
            if (!Single.TryParse(parts[2], NumberStyles.Float, provider, out width))
            {
                return false;
            }
            float height;
            if (!Single.TryParse(parts[3], NumberStyles.Float, provider, out height))
            {
                return false;
            }
            Assign(left, top, width, height);
            return true;
        }
        public bool Serialize(AttributeWriter writer)
        {
            return Write(writer, this);
        }
        /// <summary>
        /// Overwrites this through out; if any read fails the struct becomes default (all zero).
        /// </summary>
        public bool Deserialize(AttributeReader reader)
        {
            return Read(reader, out this);
        }
        /// <summary>
        /// Same as the (min, size) constructor, but applied to an existing value.
        /// </summary>
        public void Assign(Vector22 min, Size2 size)
        {
            this.Min = min;
            this.Max = min + new Vector22(size);
        }
        /// <summary>
        /// Converts the integer points to Vector22 through explicit casts.
        /// </summary>
        public void Assign(Point min, Point max)
        {
            this.Min = (Vector22)min;
            this.Max = (Vector22)max;
        }
        public void Assign(float left, float top, float width, float height)
        {
            this.Min.X = left;
            this.Min.Y = top;
            this.Max.X = left + width;
            this.Max.Y = top + height;
        }
        /// <summary>
        /// Grows each side by dx or dy, so the width rises by 2*dx: (0,0)-(10,10) with Inflate(2,1)
        /// becomes (-2,-1)-(12,11). Negative values shrink the rectangle.
        /// </summary>
        public void Inflate(float dx, float dy)
        {
            this.Min.Translate(-dx, -dy);
            this.Max.Translate(dx, dy);
        }
        /// <summary>
        /// The margin's Left and Top push Min outward and its Width and Height push Max outward, so
        /// each side can grow by a different amount.
        /// </summary>
        public void Inflate(Alignment margin)
        {
            this.Min.Translate((-margin.Left), (-margin.Top));
            this.Max.Translate(margin.Width, margin.Height);
        }
        /// <summary>
        /// Reverse of Inflate. Deflating by more than half the extent leaves Min past Max on that
        /// axis.
        /// </summary>
        public void Deflate(float dx, float dy)
        {
            this.Min.Translate(dx, dy);
            this.Max.Translate(-dx, -dy);
        }
        public void Deflate(Alignment margin)
        {
            this.Min.Translate(margin.Left, margin.Top);
            this.Max.Translate((-margin.Width), (-margin.Height));
        }
        /// <summary>
        /// Swaps the coordinates of each axis on which Max lies below Min, so afterwards width and
        /// height are non-negative. The Contains tests and Intersects treat Min and Max as lower
        /// and upper limits.
        /// </summary>
        public void Normalize()
        {
            if (this.Max.X < this.Min.X)
            {
                float x = this.Min.X;
                this.Min.X = this.Max.X;
                this.Max.X = x;
            }
            if (this.Max.Y < this.Min.Y)
            {
                float y = this.Min.Y;
                this.Min.Y = this.Max.Y;
                this.Max.Y = y;
            }
        }
        /// <summary>
        /// Moves both corners by the same amount, so the size is kept.
        /// </summary>
        public void Offset(float dx, float dy)
        {
            this.Min.Translate(dx, dy);
            this.Max.Translate(dx, dy);
        }
        public void Offset(Vector22 delta)
        {
            this.Min.Translate(delta);
            this.Max.Translate(delta);
        }
        public void Offset(Size2 delta)
        {
            this.Min.Translate(delta.GetX(), delta.GetY());
            this.Max.Translate(delta.GetX(), delta.GetY());
        }
        /// <summary>
        /// Grows the rectangle just enough to cover the point, checking each axis separately. A
        /// rectangle seeded with Empty therefore always keeps the origin inside.
        /// </summary>
        public void Include(Vector22 point)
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
        /// Grows this to cover every corner of bounds, reusing the per-axis checks of the point
        /// overload.
        /// </summary>
        public void Include(Bounds bounds)
        {
            this.Include(bounds.Min);
            this.Include(bounds.Max);
            this.Include(bounds.GetTopRight());
            this.Include(bounds.GetBottomLeft());
        }
        /// <summary>
        /// All four overlap distances must be strictly positive, so rectangles that only share an
        /// edge or a corner do not intersect. For example, (0,0)-(10,10) and (10,0)-(20,10) give
        /// left = 0 and return false.
        /// </summary>
        public bool Intersects(Bounds other)
        {
            float right = other.Max.X - this.Min.X;
            float bottom = other.Max.Y - this.Min.Y;
            float left = this.Max.X - other.Min.X;
            float top = this.Max.Y - other.Min.Y;
            if (right > 0f && bottom > 0f && left > 0f && top > 0f)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns Empty, converted from Rect2.Empty, when there is no positive overlap. Otherwise
        /// it clamps a copy of this to other on each side: (0,0)-(10,10) with (5,-5)-(15,5) gives
        /// (5,0)-(10,5).
        /// </summary>
        public Bounds Intersect(Bounds other)
        {
            if (!this.Intersects(other))
            {
                return (Bounds)Rect2.Empty;
            }
            Bounds result = new Bounds(this);
            Bounds source = other;
            if (source.Min.X > result.Min.X)
            {
                result.Min.X = source.Min.X;
            }
            if (source.Min.Y > result.Min.Y)
            {
                result.Min.Y = source.Min.Y;
            }
            if (source.Max.X < result.Max.X)
            {
                result.Max.X = source.Max.X;
            }
            if (source.Max.Y < result.Max.Y)
            {
                result.Max.Y = source.Max.Y;
            }
            return result;
        }
        /// <summary>
        /// Signed per-side differences, this minus other. Left and Top come from the Min corners
        /// and Width and Height from the Max corners. For example, this (2,3)-(8,9) against
        /// (0,0)-(10,10) gives Left 2, Top 3, Width -2 and Height -1.
        /// </summary>
        public Alignment GetMargin(Bounds other)
        {
            Alignment margin = Alignment.Empty;
            margin.Left = this.Min.X - other.Min.X;
            margin.Width = this.Max.X - other.Max.X;
            margin.Top = this.Min.Y - other.Min.Y;
            margin.Height = this.Max.Y - other.Max.Y;
            return margin;
        }
        /// <summary>
        /// Closed test: points on any edge, including the Max edges, count as inside.
        /// </summary>
        public bool Contains(Vector22 point)
        {
            if (point.X >= this.Min.X && point.X <= this.Max.X && point.Y >= this.Min.Y)
            {
                return point.Y <= this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Includes the Min edges and excludes the Max edges, so two rectangles that share an edge
        /// never both claim a point on it.
        /// </summary>
        public bool ContainsHalfOpen(Vector22 point)
        {
            if (point.X >= this.Min.X && point.X < this.Max.X && point.Y >= this.Min.Y)
            {
                return point.Y < this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Mirror of ContainsHalfOpen: the Min edges are excluded and the Max edges included.
        /// </summary>
        public bool ContainsExcludingMin(Vector22 point)
        {
            if (point.X > this.Min.X && point.X <= this.Max.X && point.Y > this.Min.Y)
            {
                return point.Y <= this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Open test with every edge excluded, so a rectangle of zero width or height contains no
        /// point.
        /// </summary>
        public bool ContainsStrict(Vector22 point)
        {
            if (point.X > this.Min.X && point.X < this.Max.X && point.Y > this.Min.Y)
            {
                return point.Y < this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Closed test on each side, so a rectangle contains itself.
        /// </summary>
        public bool Contains(Bounds bounds)
        {
            if (bounds.Min.X >= this.Min.X && bounds.Min.Y >= this.Min.Y && bounds.Max.X <= this.Max.X)
            {
                return bounds.Max.Y <= this.Max.Y;
            }
            return false;
        }
        /// <summary>
        /// Applies the closed point test to all four quad corners. Because the rectangle is convex,
        /// straight edges between inside corners stay inside.
        /// </summary>
        public bool Contains(Quad quad)
        {
            if (this.Contains(quad.corner0) && this.Contains(quad.corner2) && this.Contains(quad.corner1))
            {
                return this.Contains(quad.corner3);
            }
            return false;
        }
        /// <summary>
        /// Returns a boxed copy.
        /// </summary>
        public object Clone()
        {
            return new Bounds(this);
        }
        public static bool operator==(Bounds left, Bounds right)
        {
            if (left.Min == right.Min)
            {
                return left.Max == right.Max;
            }
            return false;
        }
        public static bool operator!=(Bounds left, Bounds right)
        {
            if (left.Min != right.Min)
            {
                return true;
            }
            return left.Max != right.Max;
        }
        /// <summary>
        /// Casts each corner to Point; how fractional coordinates end up depends on that cast.
        /// </summary>
        public static implicit operator Rect2(Bounds bounds)
        {
            return new Rect2((Point)bounds.Min, (Point)bounds.Max);
        }
        /// <summary>
        /// Works on a copy, so the operand is left unchanged.
        /// </summary>
        public static Bounds operator+(Bounds bounds, Alignment margin)
        {
            Bounds result = new Bounds(bounds);
            result.Inflate(margin);
            return result;
        }
        public static Bounds operator-(Bounds bounds, Alignment margin)
        {
            Bounds result = new Bounds(bounds);
            result.Deflate(margin);
            return result;
        }
        /// <summary>
        /// Same as left.GetMargin(right).
        /// </summary>
        public static Alignment operator-(Bounds left, Bounds right)
        {
            return left.GetMargin(right);
        }
        /// <summary>
        /// Maps the corners in indexer order 0 to 3 through the matrix. The result is a Quad
        /// because a rotation or skew can leave it no longer axis-aligned.
        /// </summary>
        public static Quad operator*(Matrix2 matrix, Bounds bounds)
        {
            Quad quad = Quad.Empty;
            quad.corner0 = matrix * bounds.Min;
            quad.corner1 = matrix * bounds.GetBottomLeft();
            quad.corner2 = matrix * bounds.Max;
            quad.corner3 = matrix * bounds.GetTopRight();
            return quad;
        }
        /// <summary>
        /// Writes the same corners as operator * straight into quad. Min and Max are passed by
        /// reference; the mixed corners are computed values.
        /// </summary>
        public static void Transform(out Quad quad, Matrix2 matrix, ref Bounds bounds)
        {
            Vector22.Transform(out quad.corner0, matrix, ref bounds.Min);
            Vector22.Transform(out quad.corner1, matrix, bounds.GetBottomLeft());
            Vector22.Transform(out quad.corner2, matrix, ref bounds.Max);
            Vector22.Transform(out quad.corner3, matrix, bounds.GetTopRight());
        }
        /// <summary>
        /// By-value overload: bounds is a local copy, so the ref arguments touch only that copy.
        /// </summary>
        public static void Transform(out Quad quad, Matrix2 matrix, Bounds bounds)
        {
            Vector22.Transform(out quad.corner0, matrix, ref bounds.Min);
            Vector22.Transform(out quad.corner1, matrix, bounds.GetBottomLeft());
            Vector22.Transform(out quad.corner2, matrix, ref bounds.Max);
            Vector22.Transform(out quad.corner3, matrix, bounds.GetTopRight());
        }
        /// <summary>
        /// Interpolates Min and Max separately, so position and size blend together.
        /// </summary>
        public static void Lerp(out Bounds result, ref Bounds from, ref Bounds to, float amount)
        {
            Vector22.Lerp(out result.Min, ref from.Min, ref to.Min, amount);
            Vector22.Lerp(out result.Max, ref from.Max, ref to.Max, amount);
        }
        /// <summary>
        /// Same layout and rules as Rect2.TryParse. On failure result may hold the values parsed
        /// before the bad part.
        /// </summary>
        public static bool TryParse(string text, IFormatProvider provider, out Bounds result)
        {
            // result starts as Empty, so Max is zero until the final step. Min is parsed in place.
            result = Empty;
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                return false;
            }
            if (!Single.TryParse(parts[0], NumberStyles.Float, provider, out result.Min.X))
            {
                return false;
            }
            if (!Single.TryParse(parts[1], NumberStyles.Float, provider, out result.Min.Y))
            {
                return false;
            }
            float width;
            if (!Single.TryParse(parts[2], NumberStyles.Float, provider, out width))
            {
                return false;
            }
            float height;
            if (!Single.TryParse(parts[3], NumberStyles.Float, provider, out height))
            {
                return false;
            }
            // Both setters add to Min, so they must run after Min is filled in. On any earlier
            // failure result keeps what was parsed so far.
            result.SetWidth(width);
            result.SetHeight(height);
            return true;
        }
        /// <summary>
        /// Reads four tokens as left, top, width and height.
        /// </summary>
        public static Bounds Parse(string text, IFormatProvider provider)
        {
            string[] parts = text.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
            {
                // Fewer than four tokens throws InvalidCastException with a message formatted from
                // the text and the type. Malformed numbers throw from Single.Parse instead.
                throw new InvalidCastException(String.Format(db.StringTable.GetString(41192), text, typeof(Bounds)));
            }
            return new Bounds(Single.Parse(parts[0], provider), Single.Parse(parts[1], provider), Single.Parse(parts[2], provider), Single.Parse(parts[3], provider));
        }
        /// <summary>
        /// Writes left, top, width and height, the order Read expects, and returns false at the
        /// first failed write.
        /// </summary>
        public static bool Write(AttributeWriter writer, Bounds bounds)
        {
            if (!writer.Write(bounds.Min.X))
            {
                return false;
            }
            if (!writer.Write(bounds.Min.Y))
            {
                return false;
            }
            if (!writer.Write(bounds.GetWidth()))
            {
                return false;
            }
            if (!writer.Write(bounds.GetHeight()))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads in Write's order; any failed read resets bounds to default.
        /// </summary>
        public static bool Read(AttributeReader reader, out Bounds bounds)
        {
            if (!reader.Read(out bounds.Min.X))
            {
                bounds = default(Bounds);
                return false;
            }
            if (!reader.Read(out bounds.Min.Y))
            {
                bounds = default(Bounds);
                return false;
            }
            // Width and height go into locals because Max can only be rebuilt once Min is known.
            float width;
            if (!reader.Read(out width))
            {
                bounds = default(Bounds);
                return false;
            }
            float height;
            if (!reader.Read(out height))
            {
                bounds = default(Bounds);
                return false;
            }
            // Max is Min plus the stored extents; for example, left 3 and width 4 give Max.X 7.
            bounds.Max.X = bounds.Min.X + width;
            bounds.Max.Y = bounds.Min.Y + height;
            return true;
        }
        /// <summary>
        /// Drops the success flag. On failure the caller gets default, which looks the same as a
        /// stored all-zero rectangle.
        /// </summary>
        public static Bounds Read(AttributeReader reader)
        {
            Bounds bounds;
            Read(reader, out bounds);
            return bounds;
        }
        /// <summary>
        /// Builds the two shared rectangles once, before first use of the type.
        /// </summary>
        static Bounds()
        {
            Empty = new Bounds(0f, 0f, 0f, 0f);
            Unit = new Bounds(0f, 0f, 1f, 1f);
        }
    }
}
