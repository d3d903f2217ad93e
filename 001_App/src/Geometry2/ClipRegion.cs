namespace Geometry2
{
    using TexturedPoint = PositionState;

    public class ClipRegion :
        Components.IResettable
    {
        protected TexturedPoint StartCorner;
        protected TexturedPoint EndCorner;
        protected Core2.Element Viewport;
        protected Core2.Color2 BlendMode;
        public ClipRegion()
        {
            StartCorner = new TexturedPoint();
            EndCorner = new TexturedPoint();
            BlendMode = Core2.Color2.Default;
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
            StartCorner.X = a.Min.X;
            StartCorner.Y = a.Min.Y;
            EndCorner.X = a.Max.X;
            EndCorner.Y = a.Max.Y;
        }
        public Geometry.Bounds GetBox()
        {
            // Texture box is built as origin plus extent, whereas SetBox reads Min and Max.
            return new Geometry.Bounds(StartCorner.U, StartCorner.V, EndCorner.U - StartCorner.U, EndCorner.V - StartCorner.V);
        }
        public void SetBox(Geometry.Bounds a)
        {
            StartCorner.U = a.Min.X;
            StartCorner.V = a.Min.Y;
            EndCorner.U = a.Max.X;
            EndCorner.V = a.Max.Y;
        }
        public Geometry.Point GetStartCorner()
        {
            return (Geometry.Point)StartCorner;
        }
        public void SetStartCorner(Geometry.Point a)
        {
            // Moves the end corner by the same delta first so the size is kept; reading
            // StartCorner after SetPosition would give a zero delta.
            EndCorner.Offset(a - (Geometry.Point)StartCorner);
            StartCorner.SetPosition(a);
        }
        public Geometry.Size GetSize()
        {
            return new Geometry.Size(EndCorner.X - StartCorner.X, EndCorner.Y - StartCorner.Y);
        }
        public void SetSize(Geometry.Size a)
        {
            EndCorner.SetPosition((Geometry.Point)StartCorner + new Geometry.Point(a));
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
        /// <summary>
        /// Copies X and U to the end corner but Y and V to the start corner, the top-right pairing
        /// used by GetTopRight and SetTopRight.
        /// </summary>
        public void CopyStatesMixedA(TexturedPoint a)
        {
            EndCorner.X = a.X;
            StartCorner.Y = a.Y;
            EndCorner.U = a.U;
            StartCorner.V = a.V;
        }
        /// <summary>
        /// Mirror of CopyStatesMixedA, matching the bottom-left pairing.
        /// </summary>
        public void CopyStatesMixedB(TexturedPoint a)
        {
            StartCorner.X = a.X;
            EndCorner.Y = a.Y;
            StartCorner.U = a.U;
            EndCorner.V = a.V;
        }
        public Geometry.Point GetTopRight()
        {
            return new Geometry.Point(EndCorner.X, StartCorner.Y);
        }
        public void SetTopRight(Geometry.Point a)
        {
            EndCorner.X = a.X;
            StartCorner.Y = a.Y;
        }
        public Geometry.Point GetBottomLeft()
        {
            return new Geometry.Point(StartCorner.X, EndCorner.Y);
        }
        public void SetBottomLeft(Geometry.Point a)
        {
            StartCorner.X = a.X;
            EndCorner.Y = a.Y;
        }
        public int GetWidth()
        {
            return EndCorner.X - StartCorner.X;
        }
        public void SetWidth(int a)
        {
            EndCorner.X = StartCorner.X + a;
        }
        public int GetHeight()
        {
            return EndCorner.Y - StartCorner.Y;
        }
        public void SetHeight(int a)
        {
            EndCorner.Y = StartCorner.Y + a;
        }
        public float GetFloatWidth()
        {
            return EndCorner.U - StartCorner.U;
        }
        public void SetFloatWidth(float a)
        {
            EndCorner.U = StartCorner.U + a;
        }
        public float GetFloatHeight()
        {
            return EndCorner.V - StartCorner.V;
        }
        public void SetFloatHeight(float a)
        {
            EndCorner.V = StartCorner.V + a;
        }
        /// <summary>
        /// Empty when either pixel dimension is zero; negative sizes do not count as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return GetWidth() == 0 || GetHeight() == 0;
        }
        public override string ToString()
        {
            return string.Format(db.StringTable.Get(42210), StartCorner.X, StartCorner.Y, GetWidth(), GetHeight(), StartCorner.U, StartCorner.V, GetFloatWidth(), GetFloatHeight());
        }
        public override bool Equals(object a)
        {
            ClipRegion b = a as ClipRegion;
            // Equality compares only the corners; viewport and blend mode are ignored.
            return b != null && b == this;
        }
        public override int GetHashCode()
        {
            // Only the start corner feeds the hash; regions equal under == have equal start
            // corners, so equal regions hash alike.
            return StartCorner.GetHashCode() >> 16 | StartCorner.GetHashCode() << 16;
        }
        public void Reset()
        {
            StartCorner.Reset();
            EndCorner.Reset();
            Viewport = null;
            BlendMode = Core2.Color2.Default;
        }
        /// <summary>
        /// Viewport is shared by reference, not duplicated.
        /// </summary>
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
            int b = a.Max.X - StartCorner.X;
            int g;
            int o = a.Max.Y - StartCorner.Y;
            g = EndCorner.X - a.Min.X;
            int r = EndCorner.Y - a.Min.Y;
            // Strict comparisons, so rectangles that only touch along an edge do not count as
            // intersecting.
            return b > 0 && o > 0 && g > 0 && r > 0;
        }
        public bool ClipTo(Geometry.Rect2 a)
        {
            // A region that does not overlap collapses both corners to their reset state and
            // reports false.
            if (!Intersects(a))
            {
                StartCorner.Reset();
                EndCorner.Reset();
                return false;
            }
            float b = 0.0f;
            if (a.Min.X > StartCorner.X)
            {
                // The clip ratio is the share of the pixel span being cut away; U moves by the
                // same share so texture stays aligned. Example: X 0..100, U 0..1, clip Min.X 25
                // gives b 0.25, U 0.25.
                b = (float)(a.Min.X - StartCorner.X) / (float)(EndCorner.X - StartCorner.X);
                StartCorner.U = StartCorner.U + (EndCorner.U - StartCorner.U) * b;
                StartCorner.X = a.Min.X;
            }
            if (a.Min.Y > StartCorner.Y)
            {
                b = (float)(a.Min.Y - StartCorner.Y) / (float)(EndCorner.Y - StartCorner.Y);
                StartCorner.V = StartCorner.V + (EndCorner.V - StartCorner.V) * b;
                StartCorner.Y = a.Min.Y;
            }
            if (a.Max.X < EndCorner.X)
            {
                // The ratio is taken against the span after any left clip above, so the left and
                // top edges must be clipped before the right and bottom ones.
                b = (float)(a.Max.X - StartCorner.X) / (float)(EndCorner.X - StartCorner.X);
                EndCorner.U = StartCorner.U + (EndCorner.U - StartCorner.U) * b;
                EndCorner.X = a.Max.X;
            }
            if (a.Max.Y < EndCorner.Y)
            {
                b = (float)(a.Max.Y - StartCorner.Y) / (float)(EndCorner.Y - StartCorner.Y);
                EndCorner.V = StartCorner.V + (EndCorner.V - StartCorner.V) * b;
                EndCorner.Y = a.Max.Y;
            }
            return true;
        }
        public bool Normalize()
        {
            if (Viewport == null)
            {
                return false;
            }
            // Divides texture coordinates by the viewport's dimensions; without a viewport nothing
            // changes and false is returned.
            StartCorner.U /= Viewport.GetWidth();
            StartCorner.V /= Viewport.GetHeight();
            EndCorner.U /= Viewport.GetWidth();
            EndCorner.V /= Viewport.GetHeight();
            return true;
        }
        public void Offset(int a, int b)
        {
            StartCorner.Offset(a, b);
            EndCorner.Offset(a, b);
        }
        public void Offset(Geometry.Point a)
        {
            StartCorner.Offset(a);
            EndCorner.Offset(a);
        }
        public void Offset(Geometry.Size a)
        {
            StartCorner.Offset(a.GetX(), a.GetY());
            EndCorner.Offset(a.GetX(), a.GetY());
        }
        public static implicit operator Geometry.Rect2(ClipRegion a)
        {
            return new Geometry.Rect2((Geometry.Point)a.GetStartState(), (Geometry.Point)a.GetEndState());
        }
        public static bool operator ==(ClipRegion a, ClipRegion b)
        {
            if ((object)a == (object)b)
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            // Corner comparison uses TexturedPoint's operator, so it covers whatever that type
            // compares.
            return a.StartCorner == b.StartCorner && a.EndCorner == b.EndCorner;
        }
        public static bool operator !=(ClipRegion a, ClipRegion b)
        {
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
        /// <summary>
        /// Writes vertices clockwise from the start corner: start, top-right, end, bottom-left,
        /// each passed through the matrix; texture box is copied untransformed.
        /// </summary>
        public static void ExportTo(Quad a, Geometry.Matrix2 b, ClipRegion g)
        {
            // The quad is reset first so no state from an earlier export survives.
            a.Reset();
            Geometry.Vector22 o;
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.StartCorner.GetPosition());
            a.GetVertex0().SetPosition(o);
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.GetTopRight());
            a.GetVertex1().SetPosition(o);
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.EndCorner.GetPosition());
            a.GetVertex2().SetPosition(o);
            Geometry.Vector22.Transform(out o, b, (Geometry.Vector22)g.GetBottomLeft());
            a.GetVertex3().SetPosition(o);
            a.SetStyle(g.BlendMode);
            a.SetContext(g.Viewport);
            a.SetSecondPointsFromRect(g.GetBox());
        }
    }
}
