/*
 * Models a rectangle as two corner states, each holding an integer pixel position and a float
 * exact position, plus an element reference and a Color2 blend value. The integer accessors and
 * Intersects read the pixel pair, while the float accessors and GetBox read the exact pair. ClipTo
 * keeps the two pairs in step by moving the exact coordinates in proportion to how far a pixel
 * edge is clipped. Equality compares only the corner states. ExportTo turns a region into a
 * four-vertex Quad under a matrix, which is how ShapeRenderer draws transformed regions, and Reset
 * and CopyFrom let instances be reused.
 */
namespace Geometry2
{
    using TexturedPoint = PositionState;

    public class ClipRegion :
        Components.IResettable
    {
        /// <summary>
        /// Top-left corner; GetStartState returns this live object, so changes made through it
        /// alter the region.
        /// </summary>
        protected TexturedPoint StartCorner;
        /// <summary>
        /// Bottom-right corner; widths and heights are End minus Start and come out negative if the
        /// corners are reversed, because nothing here keeps them in order.
        /// </summary>
        protected TexturedPoint EndCorner;
        protected Core2.Element Viewport;
        protected Core2.Color2 BlendMode;
        public ClipRegion()
        {
            StartCorner = new TexturedPoint();
            EndCorner = new TexturedPoint();
            // White is the default blend value, and Reset restores it.
            BlendMode = Core2.Color2.White;
        }
        public Core2.Element GetViewport()
        {
            return Viewport;
        }
        public void SetViewport(Core2.Element a)
        {
            Viewport = a;
        }
        public Geometry.Rect2 GetCorners()
        {
            return new Geometry.Rect2((Geometry.Point)StartCorner, (Geometry.Point)EndCorner);
        }
        public void SetCorners(Geometry.Rect2 a)
        {
            StartCorner.PixelX = a.Min.X;
            StartCorner.PixelY = a.Min.Y;
            EndCorner.PixelX = a.Max.X;
            EndCorner.PixelY = a.Max.Y;
        }
        public Geometry.Bounds GetBox()
        {
            // Bounds is built from x, y, width and height taken from the exact coordinates, while
            // SetBox reads Min and Max.
            return new Geometry.Bounds(StartCorner.ExactX, StartCorner.ExactY, EndCorner.ExactX - StartCorner.ExactX, EndCorner.ExactY - StartCorner.ExactY);
        }
        public void SetBox(Geometry.Bounds a)
        {
            StartCorner.ExactX = a.Min.X;
            StartCorner.ExactY = a.Min.Y;
            EndCorner.ExactX = a.Max.X;
            EndCorner.ExactY = a.Max.Y;
        }
        public Geometry.Point GetStartCorner()
        {
            return (Geometry.Point)StartCorner;
        }
        public void SetStartCorner(Geometry.Point a)
        {
            // Moves the region without resizing it: the delta is measured from the old start, so
            // EndCorner must be translated before StartCorner is overwritten.
            EndCorner.Translate(a - (Geometry.Point)StartCorner);
            StartCorner.SetPixelPosition(a);
        }
        public Geometry.Size GetSize()
        {
            return new Geometry.Size(EndCorner.PixelX - StartCorner.PixelX, EndCorner.PixelY - StartCorner.PixelY);
        }
        public void SetSize(Geometry.Size a)
        {
            // Keeps the start and places the end at start plus size.
            EndCorner.SetPixelPosition((Geometry.Point)StartCorner + new Geometry.Point(a));
        }
        public Core2.Color2 GetBlendMode()
        {
            return BlendMode;
        }
        public void SetBlendMode(Core2.Color2 a)
        {
            BlendMode = a;
        }
        public TexturedPoint GetStartState()
        {
            return StartCorner;
        }
        public void SetStartState(TexturedPoint a)
        {
            // Copies into the existing corner object rather than replacing it, so references
            // returned earlier by GetStartState stay tied to this region.
            StartCorner.CopyFrom(a);
        }
        public TexturedPoint GetEndState()
        {
            return EndCorner;
        }
        public void SetEndState(TexturedPoint a)
        {
            EndCorner.CopyFrom(a);
        }
        public void CopyStatesMixedA(TexturedPoint a)
        {
            // Takes X into the end corner and Y into the start corner, which is the top-right
            // corner as GetTopRight reads it; CopyStatesMixedB does the same for bottom-left.
            EndCorner.PixelX = a.PixelX;
            StartCorner.PixelY = a.PixelY;
            EndCorner.ExactX = a.ExactX;
            StartCorner.ExactY = a.ExactY;
        }
        public void CopyStatesMixedB(TexturedPoint a)
        {
            StartCorner.PixelX = a.PixelX;
            EndCorner.PixelY = a.PixelY;
            StartCorner.ExactX = a.ExactX;
            EndCorner.ExactY = a.ExactY;
        }
        public Geometry.Point GetTopRight()
        {
            return new Geometry.Point(EndCorner.PixelX, StartCorner.PixelY);
        }
        public void SetTopRight(Geometry.Point a)
        {
            EndCorner.PixelX = a.X;
            StartCorner.PixelY = a.Y;
        }
        public Geometry.Point GetBottomLeft()
        {
            return new Geometry.Point(StartCorner.PixelX, EndCorner.PixelY);
        }
        public void SetBottomLeft(Geometry.Point a)
        {
            StartCorner.PixelX = a.X;
            EndCorner.PixelY = a.Y;
        }
        public int GetWidth()
        {
            return EndCorner.PixelX - StartCorner.PixelX;
        }
        public void SetWidth(int a)
        {
            EndCorner.PixelX = StartCorner.PixelX + a;
        }
        public int GetHeight()
        {
            return EndCorner.PixelY - StartCorner.PixelY;
        }
        public void SetHeight(int a)
        {
            EndCorner.PixelY = StartCorner.PixelY + a;
        }
        public float GetFloatWidth()
        {
            return EndCorner.ExactX - StartCorner.ExactX;
        }
        public void SetFloatWidth(float a)
        {
            EndCorner.ExactX = StartCorner.ExactX + a;
        }
        public float GetFloatHeight()
        {
            return EndCorner.ExactY - StartCorner.ExactY;
        }
        public void SetFloatHeight(float a)
        {
            EndCorner.ExactY = StartCorner.ExactY + a;
        }
        public bool IsEmpty()
        {
            // Only a width or height of exactly zero counts as empty; a reversed region with a
            // negative size does not.
            return GetWidth() == 0 || GetHeight() == 0;
        }
        public override string ToString()
        {
            // Formats eight values: pixel start and size, then exact start and size.
            return string.Format(db.StringTable.Get(42210), StartCorner.PixelX, StartCorner.PixelY, GetWidth(), GetHeight(), StartCorner.ExactX, StartCorner.ExactY, GetFloatWidth(), GetFloatHeight());
        }
        public override bool Equals(object a)
        {
            ClipRegion b = a as ClipRegion;
            // Delegates to the == operator, which compares corners only, so Viewport and BlendMode
            // do not affect equality.
            return b != null && b == this;
        }
        public override int GetHashCode()
        {
            // The hash comes from StartCorner alone, with its halves swapped by the two shifts;
            // EndCorner, Viewport and BlendMode are ignored.
            return StartCorner.GetHashCode() >> 16 | StartCorner.GetHashCode() << 16;
        }
        public void Reset()
        {
            // Puts the instance back in its constructed state so it can be reused through
            // IResettable.
            StartCorner.Reset();
            EndCorner.Reset();
            Viewport = null;
            BlendMode = Core2.Color2.White;
        }
        public ClipRegion CopyFrom(ClipRegion a)
        {
            StartCorner.CopyFrom(a.StartCorner);
            EndCorner.CopyFrom(a.EndCorner);
            Viewport = a.Viewport;
            BlendMode = a.BlendMode;
            return this;
        }
        public ClipRegion Clone()
        {
            return new ClipRegion().CopyFrom(this);
        }
        public bool Intersects(Geometry.Rect2 a)
        {
            // Overlap test on pixel coordinates using strict inequalities, so regions that only
            // touch do not intersect: a region with x from 0 to 10 against a rect with x from 10
            // to 20 gives g = 10 - 10 = 0, hence false.
            int b = a.Max.X - StartCorner.PixelX;
            int g;
            int o = a.Max.Y - StartCorner.PixelY;
            g = EndCorner.PixelX - a.Min.X;
            int r = EndCorner.PixelY - a.Min.Y;
            return b > 0 && o > 0 && g > 0 && r > 0;
        }
        public bool ClipTo(Geometry.Rect2 a)
        {
            if (!Intersects(a))
            {
                // With no overlap, both corners are reset and false is returned.
                StartCorner.Reset();
                EndCorner.Reset();
                return false;
            }
            // Each clipped edge moves its exact coordinate by the same fraction its pixel edge
            // moved. Example: pixel x 0..100 and exact x 0..1 clipped to 25..75 gives b = 25/100 =
            // 0.25 and exact start 0.25 for the left edge; the right edge then gives b = 50/75, so
            // exact end = 0.25 + 0.75 * 2/3 = 0.75. The Intersects check makes every divisor
            // positive.
            float b = 0.0f;
            if (a.Min.X > StartCorner.PixelX)
            {
                b = (float)(a.Min.X - StartCorner.PixelX) / (float)(EndCorner.PixelX - StartCorner.PixelX);
                StartCorner.ExactX = StartCorner.ExactX + (EndCorner.ExactX - StartCorner.ExactX) * b;
                StartCorner.PixelX = a.Min.X;
            }
            if (a.Min.Y > StartCorner.PixelY)
            {
                b = (float)(a.Min.Y - StartCorner.PixelY) / (float)(EndCorner.PixelY - StartCorner.PixelY);
                StartCorner.ExactY = StartCorner.ExactY + (EndCorner.ExactY - StartCorner.ExactY) * b;
                StartCorner.PixelY = a.Min.Y;
            }
            // The right and bottom edges must run after the left and top ones, because their
            // fractions are measured from the start values already clipped.
            if (a.Max.X < EndCorner.PixelX)
            {
                b = (float)(a.Max.X - StartCorner.PixelX) / (float)(EndCorner.PixelX - StartCorner.PixelX);
                EndCorner.ExactX = StartCorner.ExactX + (EndCorner.ExactX - StartCorner.ExactX) * b;
                EndCorner.PixelX = a.Max.X;
            }
            if (a.Max.Y < EndCorner.PixelY)
            {
                b = (float)(a.Max.Y - StartCorner.PixelY) / (float)(EndCorner.PixelY - StartCorner.PixelY);
                EndCorner.ExactY = StartCorner.ExactY + (EndCorner.ExactY - StartCorner.ExactY) * b;
                EndCorner.PixelY = a.Max.Y;
            }
            return true;
        }
        public bool Normalize()
        {
            // Turns exact coordinates into fractions of the element's width and height. Each call
            // divides again, and without an element the method changes nothing and returns false.
            if (Viewport == null)
            {
                return false;
            }
            StartCorner.ExactX /= Viewport.Width();
            StartCorner.ExactY /= Viewport.Height();
            EndCorner.ExactX /= Viewport.Width();
            EndCorner.ExactY /= Viewport.Height();
            return true;
        }
        public void Offset(int a, int b)
        {
            // All three Offset overloads translate both corners by the same amount, so the size is
            // kept.
            StartCorner.Translate(a, b);
            EndCorner.Translate(a, b);
        }
        public void Offset(Geometry.Point a)
        {
            StartCorner.Translate(a);
            EndCorner.Translate(a);
        }
        public void Offset(Geometry.Size a)
        {
            StartCorner.Translate(a.GetX(), a.GetY());
            EndCorner.Translate(a.GetX(), a.GetY());
        }
        public static implicit operator Geometry.Rect2(ClipRegion a)
        {
            // Gives the same pixel rectangle as GetCorners.
            return new Geometry.Rect2((Geometry.Point)a.GetStartState(), (Geometry.Point)a.GetEndState());
        }
        public static bool operator ==(ClipRegion a, ClipRegion b)
        {
            // The reference check comes first, so two nulls compare equal and a single null
            // compares unequal without reading any fields.
            if ((object)a == (object)b)
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.StartCorner == b.StartCorner && a.EndCorner == b.EndCorner;
        }
        public static bool operator !=(ClipRegion a, ClipRegion b)
        {
            // Exact negation of ==, with the same null handling.
            if ((object)a == (object)b)
            {
                return false;
            }
            if ((object)a == null || (object)b == null)
            {
                return true;
            }
            return a.StartCorner != b.StartCorner || a.EndCorner != b.EndCorner;
        }
        public static void ExportTo(Quad a, Geometry.Matrix2 b, ClipRegion g)
        {
            // Fills the caller's Quad instead of allocating one: after Reset, vertices 0 to 3
            // receive the start, top-right, end and bottom-left pixel corners mapped by b,
            // followed by the blend value, the element and the exact box as the second points.
            a.Reset();
            Geometry.Vector22 o;
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.StartCorner.GetPixelPosition());
            a.GetVertex0().SetPosition(o);
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.GetTopRight());
            a.GetVertex1().SetPosition(o);
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.EndCorner.GetPixelPosition());
            a.GetVertex2().SetPosition(o);
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.GetBottomLeft());
            a.GetVertex3().SetPosition(o);
            a.SetStyle(g.BlendMode);
            a.SetContext(g.Viewport);
            a.SetSecondPointsFromRect(g.GetBox());
        }
    }
}
