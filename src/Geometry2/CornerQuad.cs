/*
 * Holds small mutable state objects for drawing and UI, plus a manager that opens and closes forms
 * behind a curtain window. CornerQuad owns four Placement corners that, within the class, are
 * created once and then only updated in place, so references from its getters and ToArray stay
 * live. It moves Quads of positions, sizes, origins and tints in and out of those corners and
 * copies, transforms and interpolates them corner by corner. AffineTransform stores three points
 * and a Color2 weight and treats its first point as its position; ItemRecord, TokenCursor and
 * ViewState are plain state holders with reset helpers. FormManager is a singleton that pairs each
 * form it opens or closes with a CurtainForm whose Tag points back at the form, and it reacts to
 * curtain events to hide, show, close and detach that form.
 */
namespace Geometry2
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    public class CornerQuad : System.IDisposable, global::Components.IResettable
    {
        /// <summary>
        /// The four corners are allocated in the constructor and are never reassigned in this
        /// class: setters, CopyFrom, Reset, Transform and Lerp all write into these same Placement
        /// instances, so a reference from a getter keeps reflecting later changes.
        /// </summary>
        protected Placement TopLeft;
        protected Placement TopRight;
        protected Placement BottomLeft;
        protected Placement BottomRight;
        /// <summary>
        /// Primary and Secondary are held by reference: CopyFrom and Transform copy the reference,
        /// Dispose and Reset set it to null, and nothing here disposes the Element itself.
        /// </summary>
        protected global::Core2.Element Primary;
        protected global::Core2.Element Secondary;

        /// <summary>
        /// Each corner gets its own Placement so the in-place CopyFrom calls in the setters always
        /// have a target; without these allocations every setter would throw.
        /// </summary>
        public CornerQuad()
        {
            TopLeft = new Placement();
            TopRight = new Placement();
            BottomLeft = new Placement();
            BottomRight = new Placement();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Placement GetTopLeft()
        {
            return TopLeft;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetTopLeft(Placement value)
        {
            TopLeft.CopyFrom(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Placement GetTopRight()
        {
            return TopRight;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetTopRight(Placement value)
        {
            TopRight.CopyFrom(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Placement GetBottomLeft()
        {
            return BottomLeft;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetBottomLeft(Placement value)
        {
            BottomLeft.CopyFrom(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Placement GetBottomRight()
        {
            return BottomRight;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetBottomRight(Placement value)
        {
            BottomRight.CopyFrom(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Placement GetCorner(int index)
        {
            var corner = index;
            switch (corner)
            {
                case 0:
                    return TopLeft;
                case 1:
                    return TopRight;
                case 2:
                    return BottomLeft;
                case 3:
                    return BottomRight;
                default:
                    return TopLeft;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCorner(int index, Placement value)
        {
            var corner = index;
            switch (corner)
            {
                default:
                    return;
                case 0:
                    TopLeft.CopyFrom(value);
                    return;
                case 1:
                    TopRight.CopyFrom(value);
                    return;
                case 2:
                    BottomLeft.CopyFrom(value);
                    return;
                case 3:
                    BottomRight.CopyFrom(value);
                    return;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int CornerCount()
        {
            return 4;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Quad ToPointQuad()
        {
            return new Geometry.Quad((Geometry.Vector22)TopLeft, (Geometry.Vector22)TopRight, (Geometry.Vector22)BottomLeft, (Geometry.Vector22)BottomRight);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetFromPointQuad(Geometry.Quad quad)
        {
            TopLeft.Position = quad.corner0;
            TopRight.Position = quad.corner1;
            BottomLeft.Position = quad.corner2;
            BottomRight.Position = quad.corner3;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetFromQuadAccess(Geometry.Bounds bounds)
        {
            TopLeft.Position = bounds.GetTopLeft();
            TopRight.Position = bounds.GetTopRight();
            BottomLeft.Position = bounds.GetMax();
            BottomRight.Position = bounds.GetBottomLeft();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Quad GetCornerOffsets()
        {
            return new Geometry.Quad(TopLeft.Size, TopRight.Size, BottomLeft.Size, BottomRight.Size);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ApplyCornerOffsets(Geometry.Quad quad)
        {
            TopLeft.Size = quad.corner0;
            TopRight.Size = quad.corner1;
            BottomLeft.Size = quad.corner2;
            BottomRight.Size = quad.corner3;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ApplyQuadAccessOffsets(Geometry.Bounds bounds)
        {
            TopLeft.Size = bounds.GetTopLeft();
            TopRight.Size = bounds.GetTopRight();
            BottomLeft.Size = bounds.GetMax();
            BottomRight.Size = bounds.GetBottomLeft();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Quad GetCornerScales()
        {
            return new Geometry.Quad(TopLeft.Origin, TopRight.Origin, BottomLeft.Origin, BottomRight.Origin);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ApplyCornerScales(Geometry.Quad quad)
        {
            TopLeft.Origin = quad.corner0;
            TopRight.Origin = quad.corner1;
            BottomLeft.Origin = quad.corner2;
            BottomRight.Origin = quad.corner3;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ApplyQuadAccessScales(Geometry.Bounds bounds)
        {
            TopLeft.Origin = bounds.GetTopLeft();
            TopRight.Origin = bounds.GetTopRight();
            BottomLeft.Origin = bounds.GetMax();
            BottomRight.Origin = bounds.GetBottomLeft();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Element GetPrimary()
        {
            return Primary;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetPrimary(Core2.Element value)
        {
            Primary = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Element GetSecondary()
        {
            return Secondary;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetSecondary(Core2.Element value)
        {
            Secondary = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Color2 GetAverageTint()
        {
            return (TopLeft.Tint + TopRight.Tint + BottomLeft.Tint + BottomRight.Tint) * 0.25f;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetAllTints(Core2.Color2 tint)
        {
            TopLeft.Tint = tint;
            TopRight.Tint = tint;
            BottomLeft.Tint = tint;
            BottomRight.Tint = tint;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool AllCornersEqual()
        {
            return TopLeft == TopRight
                && TopRight == BottomLeft
                && BottomLeft == BottomRight;
        }

        public override string ToString()
        {
            return string.Format(db.StringTable.Get(24336), new object[] { TopLeft, TopRight, BottomLeft, BottomRight });
        }

        public override bool Equals(object other)
        {
            var quad = other as CornerQuad;
            return quad != null
                && quad == this;
        }

        public override int GetHashCode()
        {
            return (TopLeft.GetHashCode() & 0xFF) << 24 |
                (BottomRight.GetHashCode() & 0xFF) << 16 |
                (BottomLeft.GetHashCode() & 0xFF) << 8 |
                TopRight.GetHashCode() & 0xFF;
        }

        public void Dispose()
        {
            Primary = null;
            Secondary = null;
        }

        public void ResetCorners()
        {
            TopLeft.Reset();
            TopRight.Reset();
            BottomLeft.Reset();
            BottomRight.Reset();
        }

        public void Reset()
        {
            Dispose();
            ResetCorners();
        }

        public CornerQuad CopyFrom(CornerQuad source)
        {
            TopLeft.CopyFrom(source.TopLeft);
            TopRight.CopyFrom(source.TopRight);
            BottomLeft.CopyFrom(source.BottomLeft);
            BottomRight.CopyFrom(source.BottomRight);
            Primary = source.Primary;
            Secondary = source.Secondary;
            return this;
        }

        public CornerQuad Clone()
        {
            return new CornerQuad().CopyFrom(this);
        }

        public void SetSize(int width, int height)
        {
            TopLeft.PositionX = 0;
            TopLeft.PositionY = 0;
            TopRight.PositionX = width;
            // Some coordinates are copied from corners set a few lines earlier, so reordering
            // these assignments would copy stale values.
            TopRight.PositionY = TopLeft.PositionY;
            BottomLeft.PositionX = TopRight.PositionX;
            BottomLeft.PositionY = height;
            BottomRight.PositionX = TopLeft.PositionX;
            BottomRight.PositionY = BottomLeft.PositionY;
            Translate(-width >> 1, -height >> 1);
        }

        public string ToFormattedString(System.IFormatProvider format)
        {
            return string.Format(format, db.StringTable.Get(24370),
                TopLeft.ToString(format), TopRight.ToString(format), BottomLeft.ToString(format), BottomRight.ToString(format));
        }

        public void Translate(Geometry.Vector22 offset)
        {
            TopLeft.Translate(offset);
            TopRight.Translate(offset);
            BottomLeft.Translate(offset);
            BottomRight.Translate(offset);
        }

        public void Translate(float x, float y)
        {
            TopLeft.Translate(x, y);
            TopRight.Translate(x, y);
            BottomLeft.Translate(x, y);
            BottomRight.Translate(x, y);
        }

        public Placement[] ToArray()
        {
            var corners = new Placement[] { TopLeft, TopRight, BottomLeft, BottomRight };
            return corners;
        }

        public static implicit operator Geometry.Quad (CornerQuad quad)
        {
            return quad.ToPointQuad();
        }

        public static bool operator == (CornerQuad left, CornerQuad right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }
            if (object.ReferenceEquals(left, null)
                || object.ReferenceEquals(right, null))
            {
                return false;
            }
            return left.TopLeft == right.TopLeft
                && left.BottomLeft == right.BottomLeft
                && left.TopRight == right.TopRight
                && left.BottomRight == right.BottomRight;
        }

        public static bool operator != (CornerQuad left, CornerQuad right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return false;
            }
            if (object.ReferenceEquals(left, null)
                || object.ReferenceEquals(right, null))
            {
                return true;
            }
            return left.TopLeft != right.TopLeft
                || left.BottomLeft != right.BottomLeft
                || left.TopRight != right.TopRight
                || left.BottomRight != right.BottomRight;
        }

        public static void Transform(CornerQuad target, Geometry.Matrix2 matrix, CornerQuad source)
        {
            Placement.TransformInto(target.TopLeft, matrix, source.TopLeft);
            Placement.TransformInto(target.TopRight, matrix, source.TopRight);
            Placement.TransformInto(target.BottomLeft, matrix, source.BottomLeft);
            Placement.TransformInto(target.BottomRight, matrix, source.BottomRight);
            target.Primary = source.Primary;
            target.Secondary = source.Secondary;
        }

        public static void Lerp(CornerQuad target, CornerQuad from, CornerQuad to, float amount)
        {
            Placement.Lerp(target.TopLeft, from.TopLeft, to.TopLeft, amount);
            Placement.Lerp(target.TopRight, from.TopRight, to.TopRight, amount);
            Placement.Lerp(target.BottomLeft, from.BottomLeft, to.BottomLeft, amount);
            Placement.Lerp(target.BottomRight, from.BottomRight, to.BottomRight, amount);
        }
    }
}
namespace Rendering
{
    /// <summary>
    /// Stores three points as separate float fields plus a Color2 weight. The first point (X0, Y0)
    /// acts as the position: the Vector22 conversion, Offset, MoveTo and the matrix step in
    /// Transform work on it alone. The other two points change only through constructors, their
    /// setters, Lerp, and the copy Transform takes from its source.
    /// </summary>
    public class AffineTransform
    {
        public float X0;
        public float Y0;
        public float X1;
        public float Y1;
        public float X2;
        public float Y2;
        /// <summary>
        /// Every constructor starts it at White; those that take a weight assign it afterwards and
        /// overwrite that default.
        /// </summary>
        public Core2.Color2 Weight;

        public AffineTransform()
        {
            this.Weight = Core2.Color2.White;
        }

        /// <summary>
        /// Copies all six coordinates and the weight; a null source throws.
        /// </summary>
        public AffineTransform(AffineTransform source)
        {
            this.Weight = Core2.Color2.White;
            this.X0 = source.X0;
            this.Y0 = source.Y0;
            this.X1 = source.X1;
            this.Y1 = source.Y1;
            this.X2 = source.X2;
            this.Y2 = source.Y2;
            this.Weight = source.Weight;
        }

        /// <summary>
        /// Sets only the first point; the second and third stay at 0,0 and the weight stays White.
        /// </summary>
        public AffineTransform(Geometry.Point point)
        {
            this.Weight = Core2.Color2.White;
            this.X0 = point.X;
            this.Y0 = point.Y;
        }

        /// <summary>
        /// This overload leaves the weight at White.
        /// </summary>
        public AffineTransform(Geometry.Vector22 first, Geometry.Vector22 second, Geometry.Vector22 third)
        {
            this.Weight = Core2.Color2.White;
            this.X0 = first.X;
            this.Y0 = first.Y;
            this.X1 = second.X;
            this.Y1 = second.Y;
            this.X2 = third.X;
            this.Y2 = third.Y;
        }

        public AffineTransform(Geometry.Vector22 first, Geometry.Vector22 second, Geometry.Vector22 third, Core2.Color2 weight)
        {
            this.Weight = Core2.Color2.White;
            this.X0 = first.X;
            this.Y0 = first.Y;
            this.X1 = second.X;
            this.Y1 = second.Y;
            this.X2 = third.X;
            this.Y2 = third.Y;
            this.Weight = weight;
        }

        public AffineTransform(float x0, float y0, float x1, float y1, float x2, float y2, Core2.Color2 weight)
        {
            this.Weight = Core2.Color2.White;
            this.X0 = x0;
            this.Y0 = y0;
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
            this.Weight = weight;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Vector22 ToVector2()
        {
            return (Geometry.Vector22)this;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetFirstPoint(Geometry.Vector22 point)
        {
            this.X0 = point.X;
            this.Y0 = point.Y;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Vector22 GetSecondPoint()
        {
            return new Geometry.Vector22(this.X1, this.Y1);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetSecondPoint(Geometry.Vector22 point)
        {
            this.X1 = point.X;
            this.Y1 = point.Y;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Vector22 GetThirdPoint()
        {
            return new Geometry.Vector22(this.X2, Y2);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetThirdPoint(Geometry.Vector22 point)
        {
            this.X2 = point.X;
            this.Y2 = point.Y;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Color2 GetWeight()
        {
            return this.Weight;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetWeight(Core2.Color2 weight)
        {
            this.Weight = weight;
        }

        public override bool Equals(object other)
        {
            var transform = other as AffineTransform;
            return transform != null
                && transform == this;
        }

        public override int GetHashCode()
        {
            return (this.X0.GetHashCode() & 0xFF) << 24 |
                (this.Y0.GetHashCode() & 0xFF) << 16 |
                (this.X1.GetHashCode() & 0xFF) << 8 |
                this.X1.GetHashCode() & 0xFF;
        }

        public override string ToString()
        {
            return ToFormattedString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string ToFormattedString(System.IFormatProvider format)
        {
            return string.Format(format, db.StringTable.Get(24410),
                X0, Y0, X1, Y1, X2,
                Y2, Weight);
        }

        public void Offset(float x, float y)
        {
            X0 += x;
            Y0 += y;
        }

        public void Offset(Geometry.Vector22 offset)
        {
            X0 += offset.X;
            Y0 += offset.Y;
        }

        public void MoveTo(Geometry.Vector22 point)
        {
            X0 = point.X;
            Y0 = point.Y;
        }

        public static implicit operator Geometry.Vector22 (AffineTransform transform)
        {
            return new Geometry.Vector22(transform.X0, transform.Y0);
        }

        public static implicit operator Core2.Color2 (AffineTransform transform)
        {
            return transform.Weight;
        }

        public static bool operator == (AffineTransform left, AffineTransform right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }
            if (object.ReferenceEquals(left, null)
                || object.ReferenceEquals(right, null))
            {
                return false;
            }
            return left.X0 == right.X0
                && left.Y0 == right.Y0
                && left.X1 == right.X1
                && left.Y1 == right.Y1
                && left.X2 == right.X2
                && left.Y2 == right.Y2
                && left.Weight == right.Weight;
        }

        public static bool operator != (AffineTransform left, AffineTransform right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return false;
            }
            if (object.ReferenceEquals(left, null)
                || object.ReferenceEquals(right, null))
            {
                return true;
            }
            return left.X0 != right.X0
                || left.Y0 != right.Y0
                || left.X1 != right.X1
                || left.Y1 != right.Y1
                || left.X2 != right.X2
                || left.Y2 != right.Y2
                || left.Weight != right.Weight;
        }

        public static AffineTransform Transform(AffineTransform target, Geometry.Matrix2 matrix, AffineTransform source)
        {
            target.X0 = matrix.M11 * source.X0 + matrix.M12 * source.Y0
                + matrix.M13;
            target.Y0 = matrix.M21 * source.X0 + matrix.M22 * source.Y0
                + matrix.M23;
            target.X1 = source.X1;
            target.Y1 = source.Y1;
            target.X2 = source.X2;
            target.Y2 = source.Y2;
            target.Weight = source.Weight;
            return target;
        }

        public static AffineTransform Lerp(AffineTransform target, AffineTransform from, AffineTransform to, float amount)
        {
            target.X0 = from.X0 + (to.X0 - from.X0) * amount;
            target.Y0 = from.Y0 + (to.Y0 - from.Y0) * amount;
            target.X1 = from.X1 + (to.X1 - from.X1) * amount;
            target.Y1 = from.Y1 + (to.Y1 - from.Y1) * amount;
            target.X2 = from.X2 + (to.X2 - from.X2) * amount;
            target.Y2 = from.Y2 + (to.Y2 - from.Y2) * amount;
            target.Weight = from.Weight + (to.Weight - from.Weight) * amount;
            return target;
        }
    }
}
namespace Data
{
    /// <summary>
    /// Mutable struct holding a name, a FontAsset, a Color2, two alignment values, an index and a
    /// visibility flag. As a value type, its setters change only the copy they are called on, so a
    /// record read from a field or a collection must be written back for a change to stick.
    /// </summary>
    public struct ItemRecord
    {
        private string name;
        private Core2.FontAsset frame;
        private Core2.Color2 weight;
        private Core2.Alignment mode;
        private Core2.VerticalAlignment flags;
        private int index;
        private bool visible;

        /// <summary>
        /// Assigns every field as given; the struct's default value instead has a null name and
        /// frame, index 0 and visible false.
        /// </summary>
        public ItemRecord(string name, Core2.FontAsset frame, Core2.Color2 weight, Core2.Alignment mode, Core2.VerticalAlignment flags, int index, bool visible)
        {
            this.name = name;
            this.frame = frame;
            this.weight = weight;
            this.mode = mode;
            this.flags = flags;
            this.index = index;
            this.visible = visible;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetName()
        {
            return name;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetName(string value)
        {
            this.name = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.FontAsset GetFrame()
        {
            return frame;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetFrame(Core2.FontAsset value)
        {
            this.frame = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Color2 GetWeight()
        {
            return weight;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetWeight(Core2.Color2 value)
        {
            this.weight = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Alignment GetMode()
        {
            return mode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetMode(Core2.Alignment value)
        {
            this.mode = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.VerticalAlignment GetFlags()
        {
            return flags;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlags(Core2.VerticalAlignment value)
        {
            this.flags = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetIndex()
        {
            return index;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetIndex(int value)
        {
            this.index = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetVisible()
        {
            return visible;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetVisible(bool value)
        {
            this.visible = value;
        }
    }

    /// <summary>
    /// Holds a ClipRegion, a Size, a current char and an int position, all of which ResetState
    /// returns to reset or zero values.
    /// </summary>
    internal class TokenCursor
    {
        private Geometry2.ClipRegion buffer;
        private Geometry.Size kind;
        private char current;
        private int position;

        /// <summary>
        /// Creates and resets its own region and starts with a zero kind, char 0 and position 0.
        /// </summary>
        public TokenCursor()
        {
            this.buffer = new Geometry2.ClipRegion();
            this.buffer.Reset();
            this.kind = Geometry.Size.Zero;
            this.current = (char)0;
            this.position = 0;
        }

        /// <summary>
        /// Fills a newly created region through CopyFrom instead of keeping the caller's instance,
        /// stores kind as given, and starts char and position at 0.
        /// </summary>
        public TokenCursor(Geometry2.ClipRegion buffer, Geometry.Size kind)
        {
            this.buffer = new Geometry2.ClipRegion();
            this.buffer.CopyFrom(buffer);
            this.kind = kind;
            this.current = (char)0;
            this.position = 0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry2.ClipRegion GetBuffer()
        {
            return (this.buffer);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetBuffer(Geometry2.ClipRegion value)
        {
            this.buffer = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Size GetKind()
        {
            return (this.kind);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetKind(Geometry.Size value)
        {
            this.kind = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public char GetCurrent()
        {
            return this.current;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCurrent(char value)
        {
            this.current = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetPosition()
        {
            return (this.position);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetPosition(int value)
        {
            this.position = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsKindValid()
        {
            return kind.IsZero();
        }

        public void ResetState()
        {
            this.buffer.Reset();
            this.kind = Geometry.Size.Zero;
            this.current = (char)0;
            this.position = 0;
        }
    }
}
namespace Presentation
{
    /// <summary>
    /// Holds the current IDragTarget, the IDragHost, a view extent and a ready flag; the setters
    /// store values without any checks.
    /// </summary>
    public class ViewState
    {
        protected IDragTarget CurrentPage;
        protected IDragHost Navigator;
        protected Geometry.Point ViewExtent;
        protected bool IsReady;

        /// <summary>
        /// ResetState assigns every field, ViewExtent included, so a new instance starts with null
        /// references, a zero extent and IsReady false.
        /// </summary>
        public ViewState()
        {
            this.ViewExtent = Geometry.Point.Zero;
            ResetState();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IDragTarget GetCurrentPage()
        {
            return (this.CurrentPage);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCurrentPage(IDragTarget value)
        {
            this.CurrentPage = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IDragHost GetNavigator()
        {
            return (this.Navigator);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetNavigator(IDragHost value)
        {
            this.Navigator = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Point GetViewExtent()
        {
            return (this.ViewExtent);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetViewExtent(Geometry.Point value)
        {
            this.ViewExtent = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetIsReady()
        {
            return (this.IsReady);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetIsReady(bool value)
        {
            this.IsReady = value;
        }

        public void ResetState()
        {
            this.CurrentPage = null;
            this.Navigator = null;
            this.ViewExtent = Geometry.Point.Zero;
            this.IsReady = false;
        }
    }
}
namespace Core2
{
    /// <summary>
    /// Abstract Element base tying Color2 values to extents and points; subclasses supply how a
    /// value is computed from an extent or a point and how one is stored for an extent.
    /// </summary>
    public abstract class Interpolator : Element
    {
        public abstract Color2 ComputeFromExtent(Geometry.Point extent);

        public abstract void StoreForExtent(Geometry.Point extent, Color2 value);

        public abstract Color2 ComputeFromPoint(Geometry.Vector22 point);

        protected Interpolator()
        {
        }
    }

    /// <summary>
    /// Abstract Element base with no members of its own.
    /// </summary>
    public abstract class ContextBase : Element
    {
        protected ContextBase()
        {
        }
    }
}
namespace App.Widgets
{
    using Geometry = global::Geometry;
    /// <summary>
    /// Shows and closes forms behind a CurtainForm window. Each curtain's Tag holds the PageModule
    /// it covers, OpenForms lists the curtains in play, and FindOpenForm uses the Tag to map a page
    /// back to its curtain. Curtain events then drive the owner: covered events hide or close it,
    /// and finished events unsubscribe and schedule the curtain's removal.
    /// </summary>
    public class FormManager
    {
        protected const string StampFormName = "StampForm";
        /// <summary>
        /// Gains a curtain in OpenForm or CloseForm and loses it in RestoreOwnerForm or
        /// DetachOwnerForm; a curtain whose finish event never arrives stays listed.
        /// </summary>
        protected global::System.Collections.Generic.LinkedList<PageModule> OpenForms;
        /// <summary>
        /// Created once at type initialisation; the protected constructor means other instances can
        /// only come from subclasses.
        /// </summary>
        public static readonly FormManager Instance = new FormManager();

        protected FormManager()
        {
            OpenForms = new System.Collections.Generic.LinkedList<PageModule>();
        }

        public PageModule OpenForm(string formName)
        {
            return OpenForm<FormWidget>(formName, true, false, null);
        }

        public PageModule OpenForm<TForm>(string formName, System.Action<TForm> theAction)
            where TForm : FormWidget
        {
            return OpenForm(formName, true, false, theAction);
        }

        public PageModule OpenForm<TForm>(string formName, bool primaryFlag, bool sharedFlag, System.Action<TForm> theAction)
            where TForm : FormWidget
        {
            PageModule  page;
            page = WindowManager.Instance.OpenWindow<TForm>(formName, false, primaryFlag, sharedFlag, true);
            if (page == null)
            {
                return null;
            }
            PageModule curtain;
            curtain = WindowManager.Instance.OpenWindow<CurtainForm>(db.StringTable.Get(24468), true, false, sharedFlag, false);
            if (curtain == null)
            {
                return page;
            }
            if (theAction != null)
            {
                // The cast expects page.Form to be a TForm; any other form type throws
                // InvalidCastException here.
                theAction((TForm)page.Form);
            }
            curtain.SetTag(page);
            var curtainForm = (CurtainForm)curtain.Form;
            // Delegate.Combine appends this manager's handler to any handler already set rather
            // than replacing it.
            curtainForm.SetStateHandler((CurtainEvent)global::System.Delegate.Combine(curtainForm.GetStateHandler(), new CurtainEvent(HandleCurtainEvent)));
            curtainForm.TryOpenCurtain();
            OpenForms.AddLast(curtain);
            return page;
        }

        public bool CloseForm(string formName)
        {
            var page = WindowManager.Instance.FindWindow(formName);
            if (page == null)
            {
                return false;
            }
            return CloseForm(page);
        }

        public bool CloseForm(PageModule page)
        {
            if (!WindowManager.Instance.ContainsWindow(page))
            {
                return false;
            }
            CurtainForm curtainForm;
            PageModule curtain;
            curtain = FindOpenForm(page);
            if (curtain != null)
            {
                curtainForm = curtain.Form as CurtainForm;
                if (curtainForm != null && curtainForm.GetState() == CurtainState.Opened)
                {
                    curtainForm.TryPauseCurtain();
                    return true;
                }
                return false;
            }
            curtain = WindowManager.Instance.OpenWindow<CurtainForm>(db.StringTable.Get(24490), true, false, true, false);
            if (curtain == null)
            {
                // When no curtain can be opened, the page is closed at once, yet the method still
                // reports false.
                WindowManager.Instance.CloseWindow(page);
                return false;
            }
            curtain.SetTag(page);
            curtainForm = (CurtainForm)curtain.Form;
            curtainForm.SetStateHandler((CurtainEvent)global::System.Delegate.Combine(curtainForm.GetStateHandler(), new CurtainEvent(HandleCurtainEvent)));
            curtainForm.TryPauseCurtain();
            OpenForms.AddLast(curtain);
            return true;
        }

        protected void HandleCurtainEvent(CurtainForm curtainForm, CurtainEventKind kind)
        {
            switch (kind)
            {
                default:
                    return;
                case CurtainEventKind.OpenCovered:
                    HideOwnerForm(curtainForm);
                    return;
                case CurtainEventKind.OpenFinished:
                    curtainForm.SetStateHandler((CurtainEvent)global::System.Delegate.Remove(curtainForm.GetStateHandler(),
                        new CurtainEvent(HandleCurtainEvent)));
                    Components.ActionScheduler.Instance.Schedule(() => RestoreOwnerForm(curtainForm));
                    return;
                case CurtainEventKind.CloseCovered:
                    CloseOwnerForm(curtainForm);
                    return;
                case CurtainEventKind.CloseFinished:
                    curtainForm.SetStateHandler((CurtainEvent)global::System.Delegate.Remove(curtainForm.GetStateHandler(),
                        new CurtainEvent(HandleCurtainEvent)));
                    Components.ActionScheduler.Instance.Schedule(() => DetachOwnerForm(curtainForm));
                    return;
            }
        }

        protected void HideOwnerForm(CurtainForm curtainForm)
        {
            var curtain = curtainForm.Module as PageModule;
            if (curtain == null)
            {
                return;
            }
            var owner = curtain.GetTag() as PageModule;
            if (owner != null
                && owner.Form != null)
            {
                owner.Form.Visible = false;
                owner.Flush();
            }
        }

        protected void RestoreOwnerForm(CurtainForm curtainForm)
        {
            var curtain = curtainForm.Module as PageModule;
            if (curtain == null)
            {
                return;
            }
            var owner = curtain.GetTag() as PageModule;
            WindowManager.Instance.CloseWindow(curtain);
            OpenForms.Remove(curtain);
            if (owner != null
                && owner.Form != null)
            {
                owner.Form.Visible = true;
                owner.RaiseUpdateEvent();
            }
        }

        protected void CloseOwnerForm(CurtainForm curtainForm)
        {
            var curtain = curtainForm.Module as PageModule;
            if (curtain == null)
            {
                return;
            }
            var owner = curtain.GetTag() as PageModule;
            if (owner != null)
            {
                WindowManager.Instance.CloseWindow(owner);
            }
        }

        protected void DetachOwnerForm(CurtainForm curtainForm)
        {
            var curtain = curtainForm.Module as PageModule;
            if (curtain == null)
            {
                return;
            }
            WindowManager.Instance.CloseWindow(curtain);
            OpenForms.Remove(curtain);
            curtain.SetTag(null);
        }

        protected PageModule FindOpenForm(PageModule page)
        {
            foreach (var curtain in OpenForms)
            {
                if (object.ReferenceEquals(curtain.GetTag(), page))
                {
                    return curtain;
                }
            }
            return null;
        }
    }
}
