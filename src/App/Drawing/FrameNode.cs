/*
 * Draws one cell of an image over this node's four-cornered shape in one of three layouts:
 * stretched whole; cut by margins into four corners, four edges and a centre; or, when Flipped is
 * set, the same cut with the edges repeated as tiles. The property setters only raise dirty flags,
 * and the work happens in RebuildGeometry, which OnStateUpdate runs. RebuildGeometry loads the
 * image from the resource name, rebuilds the local-space quads in RenderItems, then refreshes
 * their world-space copies in WireItems with the world matrix and world tint. OnDraw fills those
 * world-space quads, and the attribute methods read and write the four frame properties under
 * indices 9 to 12.
 */
using System;

namespace App.Drawing
{
    using Geometry = global::Geometry;
    /// <summary>
    /// A quad that draws a region of an image as a frame made of corners, edges and a centre.
    /// </summary>
    public class FrameNode : Quad, Elements.IClothAnchor
    {
        /// <summary>
        /// A unique name of the game object type.
        /// </summary>
        public const string FrameTag = "frame";

        /// <summary>
        /// Attribute indices for the frame's own properties, placed after the indices the base
        /// class answers. GetAttributeCount returns 13, one past the last of these, and
        /// GetAttributeName maps 9 to 12 onto entries 0 to 3 of AttributeNames, so this order must
        /// match the name table built in the static constructor.
        /// </summary>
        private const int ResourceNameAttribute = 9;
        private const int ItemIndexAttribute = 10;
        private const int MarginsAttribute = 11;
        private const int FlippedAttribute = 12;

        #region [Fields]

        /// <summary>
        /// The source image.
        /// </summary>
        protected Core2.Texture2 target;

        /// <summary>
        /// Name of the image resource.
        /// </summary>
        // The name starts empty rather than null, so the != test in the ResourceName setter
        // and string.IsNullOrEmpty in IsDefaultAttribute both see a plain string.
        protected string resourceName = string.Empty;

        /// <summary>
        /// Index of the region within the image.
        /// </summary>
        protected uint itemIndex;

        /// <summary>
        /// Frame margins.
        /// </summary>
        protected Geometry.Alignment margins = (Geometry.Alignment)Geometry.Defaults.Empty;

        /// <summary>
        /// Whether the edges are tiled instead of stretched.
        /// </summary>
        protected bool flipped;

        /// <summary>
        /// The frame quads in local space.
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.Quad> RenderItems = new Enumerators.ReusableList<Geometry2.Quad>();

        /// <summary>
        /// The frame quads in world space.
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.Quad> WireItems = new Enumerators.ReusableList<Geometry2.Quad>();

        /// <summary>
        /// Names of the frame's own attributes.
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames;

        #endregion

        #region [Constructors]

        /// <summary>
        /// Frame Class Constructor
        /// </summary>
        public FrameNode()
        {
        }

        #endregion

        #region [Properties]
        /// <summary>
        /// The name of the image resource with which a frame is being drawn.
        /// </summary>
        public string ResourceName
        {
            get
            {
                return this.resourceName;
            }
            set
            {
                // The comparison stops an unchanged name from raising flag 1024. RebuildGeometry's
                // 1026 test (1024 + 2) uses that flag to load the image, so any real change calls
                // LoadImage again on the next state update.
                if (this.resourceName != value)
                {
                    this.resourceName = value;
                    this.MarkDirty(1024u);
                }
            }
        }
        /// <summary>
        /// The source image.
        /// </summary>
        public Core2.Texture2 Target
        {
            get
            {
                return this.target;
            }
            set
            {
                // The test compares references, not contents: assigning the same texture object
                // does nothing, while a different object raises 512. That flag lies inside the
                // 2816 mask that rebuilds the frame quads. RebuildGeometry assigns this property
                // after loading, so a load that returns a different texture raises the flag
                // checked just after it.
                if (!object.ReferenceEquals(this.target, value))
                {
                    this.target = value;
                    this.MarkDirty(512u);
                }
            }
        }
        /// <summary>
        /// The index of the region within the image.
        /// </summary>
        public uint ItemIndex
        {
            get
            {
                return this.itemIndex;
            }
            set
            {
                // A new cell index raises the same 512 flag as Target, so the quads and UVs are
                // rebuilt. The image is not loaded again, because 512 is not part of the 1026 load
                // mask.
                if (this.itemIndex != value)
                {
                    this.itemIndex = value;
                    this.MarkDirty(512u);
                }
            }
        }
        /// <summary>
        /// Frame margins.
        /// </summary>
        public Geometry.Alignment Margins
        {
            get
            {
                return this.margins;
            }
            set
            {
                // The test uses Geometry.Alignment's != operator. When it reports a change, flag
                // 2048 is raised, and both the 2816 rebuild mask and the 3009 world-transform mask
                // contain that flag.
                if (this.margins != value)
                {
                    this.margins = value;
                    this.MarkDirty(2048u);
                }
            }
        }
        /// <summary>
        /// Whether the edges are tiled instead of stretched.
        /// </summary>
        public bool Flipped
        {
            get
            {
                return this.flipped;
            }
            set
            {
                // Flipped shares flag 2048 with Margins, since these two values together pick
                // which layout RebuildGeometry builds.
                if (this.flipped != value)
                {
                    this.flipped = value;
                    this.MarkDirty(2048u);
                }
            }
        }
        #endregion

        #region [Methods]

        public override string GetTypeName()
        {
            // The type name is read from the shared string table by a numeric key, not taken from
            // FrameTag.
            return db.StringTable.pae(45926);
        }

        public override void Dispose()
        {
            // The two quad lists are released before base.Dispose runs. target is set to null
            // rather than disposed.
            this.RenderItems.Dispose();
            this.WireItems.Dispose();
            this.target = null;
            base.Dispose();
        }

        public override void Expose()
        {
            // Resets the node after the base reset. A capacity of 9 fits the stretched layouts
            // exactly: one quad with no margins, or four corners, four edges and a centre. The
            // tiled layout adds one quad per tile on top of the corners and centre. The properties
            // go through their setters, so only values that differ from these defaults raise dirty
            // flags.
            base.Expose();
            this.RenderItems.SetCapacity(9);
            this.WireItems.SetCapacity(9);
            this.ResourceName = string.Empty;
            this.ItemIndex = 0u;
            this.Margins = Geometry.Alignment.Empty;
            this.Flipped = false;
        }

        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // Each property is copied through its setter, so every value that differs raises its
            // own dirty flag. Target is assigned first, but a different ResourceName still raises
            // 1024, so the next update loads the image from the copied name. A source of another
            // type skips this block, and only the base state is copied.
            FrameNode other = source as FrameNode;
            if (other != null)
            {
                this.Target = other.Target;
                this.ResourceName = other.ResourceName;
                this.ItemIndex = other.ItemIndex;
                this.Margins = other.Margins;
                this.Flipped = other.flipped;
            }
            return base.Copy(source);
        }

        public override Data2.ICopyable Clone()
        {
            // A fresh FrameNode is filled by Copy, so Clone returns whatever base.Copy returns for
            // that new node.
            return new FrameNode().Copy(this);
        }

        protected override void OnDraw(Core2.ShapeRenderer renderer)
        {
            // Fills the world-space quads in WireItems with the layer fill and no stroke. The
            // local RenderItems are used only as input to the transform step in RebuildGeometry.
            renderer.SetFill(this.Layer);
            renderer.SetStroke(Core2.DrawMode.None);
            renderer.DrawList(this.WireItems);
        }

        protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
        {
            // The loop count comes from RenderItems, and the 3009 step in RebuildGeometry trims
            // WireItems to that same count. Each world-space quad is outlined through its first
            // points in the given colour.
            int num = this.RenderItems.GetCount();
            for (int i = 0; i < num; i++)
            {
                renderer.DrawQuadOutline(this.WireItems.GetAt(i).GetFirstPoints(), color);
            }
        }

        protected override void OnStateUpdate()
        {
            // The base update runs first, then the frame geometry is rebuilt from whatever dirty
            // flags are set.
            base.OnStateUpdate();
            this.RebuildGeometry();
        }

        public override int GetAttributeIndex(string name)
        {
            // Names found in AttributeNames are offset by 9, so table entry 0 becomes
            // ResourceNameAttribute and entry 2 becomes MarginsAttribute. One further name,
            // compared as a plain string, also resolves to 11, so either name reaches the margins.
            // Unknown names go to the base.
            int num = FrameNode.AttributeNames.IndexOf(name);
            if (num >= 0)
            {
                return num + 9;
            }
            if (name == db.StringTable.pae(45940))
            {
                return 11;
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            // Indices 9 to 12 are answered from the name table by subtracting 9, so index 11
            // always gives the table's margins name, never the extra name that GetAttributeIndex
            // also accepts.
            if (index >= 9 && index < 13)
            {
                return FrameNode.AttributeNames.GetName(index - 9);
            }
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            // Thirteen is one past FlippedAttribute, the highest index this class handles itself.
            return 13;
        }

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            // Each case reads its value and applies it through the property setter, so loaded
            // values raise the same dirty flags as edits. Returning true marks the index as
            // handled here, and every other index goes to the base.
            switch (index)
            {
                case ResourceNameAttribute:
                    this.ResourceName = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
                case ItemIndexAttribute:
                    this.ItemIndex = Serialization.ReaderExtensions.ReadUInt32(reader);
                    return true;
                case MarginsAttribute:
                    this.Margins = Geometry.Alignment.Read(reader);
                    return true;
                case FlippedAttribute:
                    this.Flipped = Serialization.ReaderExtensions.ReadBool(reader);
                    return true;
                default:
                    return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            // Writing reads the backing fields directly and raises no flags. For each index, the
            // value type written here (string, uint, Alignment or bool) matches what SetAttribute
            // reads back.
            switch (index)
            {
                case ResourceNameAttribute:
                    writer.Write(this.resourceName);
                    return true;
                case ItemIndexAttribute:
                    writer.Write(this.itemIndex);
                    return true;
                case MarginsAttribute:
                    Geometry.Alignment.Write(writer, this.margins);
                    return true;
                case FlippedAttribute:
                    writer.Write(this.flipped);
                    return true;
                default:
                    return base.GetAttribute(index, writer);
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            // The tests mirror the values Expose assigns: an empty name, with null also counted as
            // default, index 0, empty margins, and Flipped false.
            switch (index)
            {
                case ResourceNameAttribute:
                    return string.IsNullOrEmpty(this.resourceName);
                case ItemIndexAttribute:
                    return this.itemIndex == 0u;
                case MarginsAttribute:
                    return this.margins.IsEmpty();
                case FlippedAttribute:
                    return !this.flipped;
                default:
                    return base.IsDefaultAttribute(index);
            }
        }

        protected override void OnResourceRename(Resources.ResourceKind kind, string newName, string oldName)
        {
            // Renames of other resource kinds, and renames of images this node does not use, are
            // ignored. A match goes through the setter and raises 1024, so the image is loaded
            // again under the new name on the next update.
            base.OnResourceRename(kind, newName, oldName);
            if (kind != Resources.ResourceKind.Image)
            {
                return;
            }
            if (this.resourceName != oldName)
            {
                return;
            }
            this.ResourceName = newName;
        }

        /// <summary>
        /// Returns the size of the shape.
        /// </summary>
        public Geometry.Size2 GetSize()
        {
            // The size is read from the bounds of the current shape.
            return this.Shape.GetBounds().GetSize();
        }

        /// <summary>
        /// Sets the shape to the given size.
        /// </summary>
        public void SetSize(Geometry.Size2 size)
        {
            // The whole shape is replaced by a new quad built from the width and height, so any
            // earlier corner positions are discarded.
            this.SetShape(new Geometry.Quad(size.GetX(), size.GetY()));
        }

        /// <summary>
        /// Returns the size of the first image region, or the size of the shape when there is no image.
        /// </summary>
        public Geometry.Size2 GetNaturalSize()
        {
            // UpdateState runs before target is read, since target is only reassigned inside
            // RebuildGeometry. With no image the result falls back to the shape's bounds. With an
            // image it uses cell 0, not ItemIndex, so the natural size does not depend on which
            // cell is drawn.
            this.UpdateState();
            if (this.target == null)
            {
                return this.Shape.GetBounds().GetSize();
            }
            return (Geometry.Size2)this.target.CellPixelBounds(0u).GetSize();
        }

        /// <summary>
        /// Rebuilds the frame quads when the state has changed.
        /// </summary>
        protected void RebuildGeometry()
        {
            // Load step. Mask 1026 contains the 1024 flag raised by the ResourceName setter. When
            // there is no ResourceManager instance, the current target is kept. The loaded texture
            // goes through the Target setter, so a different texture raises 512 for the rebuild
            // test below.
            if (this.IsDirty(1026u))
            {
                Resources.ResourceManager manager = Resources.ResourceManager.Instance;
                if (manager != null)
                {
                    this.Target = manager.LoadImage(this.resourceName);
                }
            }
            // Rebuild step. Mask 2816 holds 512 (Target, ItemIndex), 2048 (Margins, Flipped) and
            // 256. The list is cleared first, so when there is no image the node ends with no
            // quads at all.
            if (this.IsDirty(2816u))
            {
                this.RenderItems.Clear();
                if (this.target != null)
                {
                    // With no margins and no tiling, a single quad covers the whole shape and
                    // samples the whole cell.
                    if (!this.Flipped && this.margins.IsEmpty())
                    {
                        Geometry2.Quad quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetFirstPoints(this.Shape);
                        quad.SetStyle(this.Tint);
                        quad.SetSecondPointsFromRect((this.target != null) ? this.target.CellBounds(this.itemIndex) : Geometry.Bounds.Unit);
                    }
                    else if (!this.Flipped)
                    {
                        // Stretched layout. Margins are fractions of the cell: GetLeft and GetTop
                        // give the left and top, GetWidth and GetHeight give the right and bottom.
                        // Scaling them by the cell's pixel size turns them into distances on the
                        // shape, so each corner piece spans as many shape units as it has pixels
                        // in the cell.
                        Geometry.Bounds region = this.target.CellBounds(this.itemIndex);
                        Geometry.Rect2 rect = this.target.ToPixels(region);
                        Geometry.Bounds uv = region;
                        // Unit directions along each side of the shape, from corner 0 to 1, 1 to
                        // 2, 2 to 3 and 3 to 0. The inset lines below are built by stepping from
                        // the corners along these directions.
                        Geometry.Vector22 dir01 = this.Shape.GetCorner1() - this.Shape.GetCorner0();
                        dir01 /= dir01.Length();
                        Geometry.Vector22 dir12 = this.Shape.GetCorner2() - this.Shape.GetCorner1();
                        dir12 /= dir12.Length();
                        Geometry.Vector22 dir23 = this.Shape.GetCorner3() - this.Shape.GetCorner2();
                        dir23 /= dir23.Length();
                        Geometry.Vector22 dir30 = this.Shape.GetCorner0() - this.Shape.GetCorner3();
                        dir30 /= dir30.Length();
                        // For example, a 64 by 32 pixel cell with left 0.25 and top 0.5 gives
                        // leftMargin 16 and topMargin 16 in shape units.
                        float leftMargin = this.margins.GetLeft() * rect.GetWidth();
                        float rightMargin = this.margins.GetWidth() * rect.GetWidth();
                        float topMargin = this.margins.GetTop() * rect.GetHeight();
                        float bottomMargin = this.margins.GetHeight() * rect.GetHeight();
                        // Each guide line runs between the two sides next to one shape edge, inset
                        // from that edge by its margin. topLine goes from corner0 stepped toward
                        // corner3 to corner1 stepped toward corner2, both by topMargin. The ends
                        // of these lines are where the frame cuts the outer sides.
                        Geometry.LineSegment topLine = new Geometry.LineSegment(this.Shape.GetCorner0() - dir30 * topMargin, this.Shape.GetCorner1() + dir12 * topMargin);
                        Geometry.LineSegment rightLine = new Geometry.LineSegment(this.Shape.GetCorner1() - dir01 * rightMargin, this.Shape.GetCorner2() + dir23 * rightMargin);
                        Geometry.LineSegment bottomLine = new Geometry.LineSegment(this.Shape.GetCorner2() - dir12 * bottomMargin, this.Shape.GetCorner3() + dir30 * bottomMargin);
                        Geometry.LineSegment leftLine = new Geometry.LineSegment(this.Shape.GetCorner3() - dir23 * leftMargin, this.Shape.GetCorner0() + dir01 * leftMargin);
                        Geometry.Quad inner = Geometry.Quad.Empty;
                        // The inner corners are where the guide lines cross. For a 100 by 50
                        // rectangle with every margin 10, inner.corner0 lies 10 in and 10 down
                        // from corner0.
                        leftLine.IntersectWith(out inner.corner0, topLine);
                        rightLine.IntersectWith(out inner.corner1, topLine);
                        leftLine.IntersectWith(out inner.corner3, bottomLine);
                        rightLine.IntersectWith(out inner.corner2, bottomLine);
                        Geometry2.Quad quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // Corner quad 0 uses corner0, the point where leftLine meets the top side,
                        // inner.corner0, and the point where topLine meets the left side.
                        quad.GetVertex0().SetPosition(this.Shape.GetCorner0());
                        quad.GetVertex1().SetPosition(leftLine.End);
                        quad.GetVertex2().SetPosition(inner.corner0);
                        quad.GetVertex3().SetPosition(topLine.Start);
                        // The UV box starts as a zero-size box at region.Min and grows by the left
                        // and top fractions of the cell. With region (0,0) to (1,1) and left = top
                        // = 0.25, it becomes (0,0) to (0.25,0.25).
                        uv.Min = (uv.Max = region.Min);
                        uv.Max.X = uv.Max.X + this.margins.Left * region.GetWidth();
                        uv.Max.Y = uv.Max.Y + this.margins.Top * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // Corner quad 1 sits at corner1. Its UV box starts at the point
                        // GetBottomLeft returns, pulled back in X by the right fraction and
                        // extended in Y by the top fraction.
                        quad.GetVertex0().SetPosition(rightLine.Start);
                        quad.GetVertex1().SetPosition(this.Shape.GetCorner1());
                        quad.GetVertex2().SetPosition(topLine.End);
                        quad.GetVertex3().SetPosition(inner.corner1);
                        uv.Max = (uv.Min = region.GetBottomLeft());
                        uv.Min.X = uv.Min.X - this.margins.Width * region.GetWidth();
                        uv.Max.Y = uv.Max.Y + this.margins.Top * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // Corner quad 2 sits at corner2. Its UV box starts at region.Max, the cell
                        // corner opposite quad 0's, and is pulled back by the right and bottom
                        // fractions.
                        quad.GetVertex0().SetPosition(inner.corner2);
                        quad.GetVertex1().SetPosition(bottomLine.Start);
                        quad.GetVertex2().SetPosition(this.Shape.GetCorner2());
                        quad.GetVertex3().SetPosition(rightLine.End);
                        uv.Max = (uv.Min = region.Max);
                        uv.Min.X = uv.Min.X - this.margins.Width * region.GetWidth();
                        uv.Min.Y = uv.Min.Y - this.margins.Height * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // Corner quad 3 sits at corner3. Its UV box starts at the point
                        // GetTopRight returns, extended in X by the left fraction and pulled back
                        // in Y by the bottom fraction.
                        quad.GetVertex0().SetPosition(bottomLine.End);
                        quad.GetVertex1().SetPosition(inner.corner3);
                        quad.GetVertex2().SetPosition(leftLine.Start);
                        quad.GetVertex3().SetPosition(this.Shape.GetCorner3());
                        uv.Max = (uv.Min = region.GetTopRight());
                        uv.Max.X = uv.Max.X + this.margins.Left * region.GetWidth();
                        uv.Min.Y = uv.Min.Y - this.margins.Height * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // The edge and centre quads are built from vertices of the corner quads
                        // already in the list, so they meet the corners exactly and take their UVs
                        // from the corners' extents. This depends on the corners sitting at
                        // indices 0 to 3. This edge quad lies between corners 0 and 1.
                        quad.SetVertex0(this.RenderItems.GetAt(0).GetVertex1());
                        quad.SetVertex1(this.RenderItems.GetAt(1).GetVertex0());
                        quad.SetVertex2(this.RenderItems.GetAt(1).GetVertex3());
                        quad.SetVertex3(this.RenderItems.GetAt(0).GetVertex2());
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // This edge quad joins corners 0 and 3 down the left side.
                        quad.SetVertex0(this.RenderItems.GetAt(0).GetVertex3());
                        quad.SetVertex1(this.RenderItems.GetAt(0).GetVertex2());
                        quad.SetVertex2(this.RenderItems.GetAt(3).GetVertex1());
                        quad.SetVertex3(this.RenderItems.GetAt(3).GetVertex0());
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // This edge quad joins corners 1 and 2 down the right side.
                        quad.SetVertex0(this.RenderItems.GetAt(1).GetVertex3());
                        quad.SetVertex1(this.RenderItems.GetAt(1).GetVertex2());
                        quad.SetVertex2(this.RenderItems.GetAt(2).GetVertex1());
                        quad.SetVertex3(this.RenderItems.GetAt(2).GetVertex0());
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // This edge quad joins corners 3 and 2 along the bottom.
                        quad.SetVertex0(this.RenderItems.GetAt(3).GetVertex1());
                        quad.SetVertex1(this.RenderItems.GetAt(2).GetVertex0());
                        quad.SetVertex2(this.RenderItems.GetAt(2).GetVertex3());
                        quad.SetVertex3(this.RenderItems.GetAt(3).GetVertex2());
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        // The centre quad is spanned by the four inner corners, one taken from
                        // each corner quad, which makes nine quads in all.
                        quad.SetVertex0(this.RenderItems.GetAt(0).GetVertex2());
                        quad.SetVertex1(this.RenderItems.GetAt(1).GetVertex3());
                        quad.SetVertex2(this.RenderItems.GetAt(2).GetVertex0());
                        quad.SetVertex3(this.RenderItems.GetAt(3).GetVertex1());
                    }
                    else
                    {
                        // Tiled layout. The corners are built exactly as in the stretched case.
                        // The difference is the edges, which are laid as repeated copies of the
                        // cell's middle strip instead of one stretched quad.
                        Geometry.Bounds region = this.target.CellBounds(this.itemIndex);
                        Geometry.Rect2 rect = this.target.ToPixels(region);
                        Geometry.Bounds uv = region;
                        Geometry.Vector22 dir01 = Geometry.Vector22.Normalized(this.Shape.GetCorner1() - this.Shape.GetCorner0());
                        Geometry.Vector22 dir12 = Geometry.Vector22.Normalized(this.Shape.GetCorner2() - this.Shape.GetCorner1());
                        Geometry.Vector22 dir23 = Geometry.Vector22.Normalized(this.Shape.GetCorner3() - this.Shape.GetCorner2());
                        Geometry.Vector22 dir30 = Geometry.Vector22.Normalized(this.Shape.GetCorner0() - this.Shape.GetCorner3());
                        float leftMargin = this.margins.GetLeft() * rect.GetWidth();
                        float rightMargin = this.margins.GetWidth() * rect.GetWidth();
                        float topMargin = this.margins.GetTop() * rect.GetHeight();
                        float bottomMargin = this.margins.GetHeight() * rect.GetHeight();
                        Geometry.LineSegment topLine = new Geometry.LineSegment(this.Shape.GetCorner0() - dir30 * topMargin, this.Shape.GetCorner1() + dir12 * topMargin);
                        Geometry.LineSegment rightLine = new Geometry.LineSegment(this.Shape.GetCorner1() - dir01 * rightMargin, this.Shape.GetCorner2() + dir23 * rightMargin);
                        Geometry.LineSegment bottomLine = new Geometry.LineSegment(this.Shape.GetCorner2() - dir12 * bottomMargin, this.Shape.GetCorner3() + dir30 * bottomMargin);
                        Geometry.LineSegment leftLine = new Geometry.LineSegment(this.Shape.GetCorner3() - dir23 * leftMargin, this.Shape.GetCorner0() + dir01 * leftMargin);
                        Geometry.Quad inner = Geometry.Quad.Empty;
                        leftLine.IntersectWith(out inner.corner0, topLine);
                        rightLine.IntersectWith(out inner.corner1, topLine);
                        leftLine.IntersectWith(out inner.corner3, bottomLine);
                        rightLine.IntersectWith(out inner.corner2, bottomLine);
                        // Unit directions along the inner quad's sides. Each tile steps along the
                        // outer side and the inner line at the same time, so its inner edge
                        // follows the inner quad rather than the shape.
                        Geometry.Vector22 innerDir01 = Geometry.Vector22.Normalized(inner.GetCorner1() - inner.GetCorner0());
                        Geometry.Vector22 innerDir12 = Geometry.Vector22.Normalized(inner.GetCorner2() - inner.GetCorner1());
                        Geometry.Vector22 innerDir23 = Geometry.Vector22.Normalized(inner.GetCorner3() - inner.GetCorner2());
                        Geometry.Vector22 innerDir30 = Geometry.Vector22.Normalized(inner.GetCorner0() - inner.GetCorner3());
                        Geometry2.Quad quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        quad.GetVertex0().SetPosition(this.Shape.GetCorner0());
                        quad.GetVertex1().SetPosition(leftLine.End);
                        quad.GetVertex2().SetPosition(inner.corner0);
                        quad.GetVertex3().SetPosition(topLine.Start);
                        uv.Min = (uv.Max = region.Min);
                        uv.Max.X = uv.Max.X + this.margins.Left * region.GetWidth();
                        uv.Max.Y = uv.Max.Y + this.margins.Top * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        quad.GetVertex0().SetPosition(rightLine.Start);
                        quad.GetVertex1().SetPosition(this.Shape.GetCorner1());
                        quad.GetVertex2().SetPosition(topLine.End);
                        quad.GetVertex3().SetPosition(inner.corner1);
                        uv.Max = (uv.Min = region.GetBottomLeft());
                        uv.Min.X = uv.Min.X - this.margins.Width * region.GetWidth();
                        uv.Max.Y = uv.Max.Y + this.margins.Top * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        quad.GetVertex0().SetPosition(inner.corner2);
                        quad.GetVertex1().SetPosition(bottomLine.Start);
                        quad.GetVertex2().SetPosition(this.Shape.GetCorner2());
                        quad.GetVertex3().SetPosition(rightLine.End);
                        uv.Max = (uv.Min = region.Max);
                        uv.Min.X = uv.Min.X - this.margins.Width * region.GetWidth();
                        uv.Min.Y = uv.Min.Y - this.margins.Height * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        quad.GetVertex0().SetPosition(bottomLine.End);
                        quad.GetVertex1().SetPosition(inner.corner3);
                        quad.GetVertex2().SetPosition(leftLine.Start);
                        quad.GetVertex3().SetPosition(this.Shape.GetCorner3());
                        uv.Max = (uv.Min = region.GetTopRight());
                        uv.Max.X = uv.Max.X + this.margins.Left * region.GetWidth();
                        uv.Min.Y = uv.Min.Y - this.margins.Height * region.GetHeight();
                        quad.SetSecondPointsFromRect(uv);

                        // Top edge. span is the pixel width of the cell's middle strip and
                        // tileSize is its UV width. For example, a 64-pixel cell with left and
                        // right 0.25 gives span 32 and, for a region width of 1, tileSize 0.5.
                        float span = rect.GetWidth() - leftMargin - rightMargin;
                        float tileSize = region.GetWidth() * (1f - this.margins.Left - this.margins.Width);
                        // On a non-rectangular shape the two sides of an edge can differ in
                        // length, so both are measured: lengthA along the outer side and lengthB
                        // along the inner line. ratio scales each step so the longer side advances
                        // exactly span per tile and the shorter side advances the same fraction.
                        float lengthA = (this.RenderItems.GetAt(0).GetVertex1().AsPoint() - this.RenderItems.GetAt(1).GetVertex0().AsPoint()).Length();
                        float lengthB = (this.RenderItems.GetAt(0).GetVertex2().AsPoint() - this.RenderItems.GetAt(1).GetVertex3().AsPoint()).Length();
                        float longest = Math.Max(lengthA, lengthB);
                        float ratio = span / longest;
                        Geometry.Vector22 pointA = (Geometry.Vector22)this.RenderItems.GetAt(0).GetVertex1();
                        Geometry.Vector22 pointB = (Geometry.Vector22)this.RenderItems.GetAt(0).GetVertex2();
                        // The tile UVs start at corner 0's two vertices that touch this edge, so
                        // every tile begins sampling where the corner ends. uv1 and uv2 add
                        // tileSize in X.
                        Geometry.Vector22 uv0 = this.RenderItems.GetAt(0).GetVertex1().GetExtent();
                        Geometry.Vector22 uv3 = this.RenderItems.GetAt(0).GetVertex2().GetExtent();
                        Geometry.Vector22 uv1 = uv0 + new Geometry.Vector22(tileSize, 0f);
                        Geometry.Vector22 uv2 = uv3 + new Geometry.Vector22(tileSize, 0f);
                        // count is the number of whole tiles that fit on the longer side. With
                        // longest 100 and span 32 it is 3, covering 96 and leaving 4 for a partial
                        // tile. A side shorter than span gives 0 whole tiles, so the whole edge
                        // becomes one partial tile.
                        int count = (int)(longest / span);
                        for (int i = 0; i < count; i++)
                        {
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            // Every whole tile reuses the same four UVs, so each one samples the
                            // full middle strip from its start.
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex3().SetPosition(pointB);
                            pointA += dir01 * lengthA * ratio;
                            pointB += innerDir01 * lengthB * ratio;
                            quad.GetVertex1().SetPosition(pointA);
                            quad.GetVertex2().SetPosition(pointB);
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }
                        // This reads as a squared length. Its square root is taken below,
                        // and the partial tile's UV is cut down in proportion to the gap that
                        // remains.
                        lengthA = (this.RenderItems.GetAt(1).GetVertex0().AsPoint() - pointA).LengthSquared();
                        lengthB = (this.RenderItems.GetAt(1).GetVertex3().AsPoint() - pointB).LengthSquared();
                        longest = Math.Max(lengthA, lengthB);
                        // The larger squared gap of the two sides decides whether a partial tile
                        // is added, and a value within 1E-05 of zero adds nothing. For example, a
                        // gap of 4 with span 32 keeps 4/32 of tileSize. The tile's far vertices
                        // snap to corner quad 1, so the edge closes exactly.
                        if (!Components.MathUtil.Approximately(longest, 0f, 1E-05f))
                        {
                            longest = Components.MathUtil.SqrtFast(longest);
                            tileSize = longest * tileSize / span;
                            uv1 = uv0 + new Geometry.Vector22(tileSize, 0f);
                            uv2 = uv3 + new Geometry.Vector22(tileSize, 0f);
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex3().SetPosition(pointB);
                            quad.GetVertex1().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(1).GetVertex0());
                            quad.GetVertex2().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(1).GetVertex3());
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }

                        // tileSize is set again because the top edge's partial tile may have
                        // scaled it. span is still the horizontal strip width, so the bottom edge
                        // reuses it.
                        tileSize = region.GetWidth() * (1f - this.margins.Left - this.margins.Width);
                        // The bottom edge runs from corner quad 3 toward corner quad 2, stepping
                        // against dir23 and innerDir23. pointA lies on the inner line and moves by
                        // the inner length lengthB. pointB lies on the outer side and moves by
                        // lengthA.
                        lengthA = (this.RenderItems.GetAt(2).GetVertex3().AsPoint() - this.RenderItems.GetAt(3).GetVertex2().AsPoint()).Length();
                        lengthB = (this.RenderItems.GetAt(2).GetVertex0().AsPoint() - this.RenderItems.GetAt(3).GetVertex1().AsPoint()).Length();
                        longest = Math.Max(lengthA, lengthB);
                        ratio = span / longest;
                        pointA = (Geometry.Vector22)this.RenderItems.GetAt(3).GetVertex1();
                        pointB = (Geometry.Vector22)this.RenderItems.GetAt(3).GetVertex2();
                        // The UVs start at corner 3's vertices next to the edge, so bottom tiles
                        // begin sampling where that corner's UV ends.
                        uv0 = this.RenderItems.GetAt(3).GetVertex1().GetExtent();
                        uv3 = this.RenderItems.GetAt(3).GetVertex2().GetExtent();
                        uv1 = uv0 + new Geometry.Vector22(tileSize, 0f);
                        uv2 = uv3 + new Geometry.Vector22(tileSize, 0f);
                        count = (int)(longest / span);
                        for (int i = 0; i < count; i++)
                        {
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex3().SetPosition(pointB);
                            pointA -= innerDir23 * lengthB * ratio;
                            pointB -= dir23 * lengthA * ratio;
                            quad.GetVertex1().SetPosition(pointA);
                            quad.GetVertex2().SetPosition(pointB);
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }
                        // The gap to corner quad 2 is measured on both sides, pairing pointB with
                        // the outer vertex and pointA with the inner one.
                        lengthA = (this.RenderItems.GetAt(2).GetVertex3().AsPoint() - pointB).LengthSquared();
                        lengthB = (this.RenderItems.GetAt(2).GetVertex0().AsPoint() - pointA).LengthSquared();
                        longest = Math.Max(lengthA, lengthB);
                        if (!Components.MathUtil.Approximately(longest, 0f, 1E-05f))
                        {
                            longest = Components.MathUtil.SqrtFast(longest);
                            tileSize = longest * tileSize / span;
                            uv1 = uv0 + new Geometry.Vector22(tileSize, 0f);
                            uv2 = uv3 + new Geometry.Vector22(tileSize, 0f);
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex3().SetPosition(pointB);
                            quad.GetVertex1().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(2).GetVertex0());
                            quad.GetVertex2().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(2).GetVertex3());
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }

                        // The vertical edges use the height strip. span is the cell's pixel height
                        // less the top and bottom margins, tileSize is its UV height, and UV
                        // offsets are added in Y instead of X.
                        span = rect.GetHeight() - topMargin - bottomMargin;
                        tileSize = region.GetHeight() * (1f - this.margins.Top - this.margins.Height);
                        // The left edge runs from corner quad 0 toward corner quad 3, stepping
                        // against dir30 and innerDir30. pointA lies on the outer side and pointC
                        // on the inner line. Each tile grows from vertices 0 and 1, so the
                        // advanced points become vertices 3 and 2.
                        lengthA = (this.RenderItems.GetAt(3).GetVertex0().AsPoint() - this.RenderItems.GetAt(0).GetVertex3().AsPoint()).Length();
                        lengthB = (this.RenderItems.GetAt(3).GetVertex1().AsPoint() - this.RenderItems.GetAt(0).GetVertex2().AsPoint()).Length();
                        longest = Math.Max(lengthA, lengthB);
                        ratio = span / longest;
                        pointA = (Geometry.Vector22)this.RenderItems.GetAt(0).GetVertex3();
                        Geometry.Vector22 pointC = (Geometry.Vector22)this.RenderItems.GetAt(0).GetVertex2();
                        uv0 = this.RenderItems.GetAt(0).GetVertex3().GetExtent();
                        uv1 = this.RenderItems.GetAt(0).GetVertex2().GetExtent();
                        uv3 = uv0 + new Geometry.Vector22(0f, tileSize);
                        uv2 = uv1 + new Geometry.Vector22(0f, tileSize);
                        count = (int)(longest / span);
                        for (int i = 0; i < count; i++)
                        {
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex1().SetPosition(pointC);
                            pointA -= dir30 * lengthA * ratio;
                            pointC -= innerDir30 * lengthB * ratio;
                            quad.GetVertex3().SetPosition(pointA);
                            quad.GetVertex2().SetPosition(pointC);
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }
                        // The gap to corner quad 3 is measured on both sides, and any remainder is
                        // closed onto that corner's vertices 0 and 1.
                        lengthA = (this.RenderItems.GetAt(3).GetVertex0().AsPoint() - pointA).LengthSquared();
                        lengthB = (this.RenderItems.GetAt(3).GetVertex1().AsPoint() - pointC).LengthSquared();
                        longest = Math.Max(lengthA, lengthB);
                        if (!Components.MathUtil.Approximately(longest, 0f, 1E-05f))
                        {
                            longest = Components.MathUtil.SqrtFast(longest);
                            tileSize = longest * tileSize / span;
                            uv3 = uv0 + new Geometry.Vector22(0f, tileSize);
                            uv2 = uv1 + new Geometry.Vector22(0f, tileSize);
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex1().SetPosition(pointC);
                            quad.GetVertex3().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(3).GetVertex0());
                            quad.GetVertex2().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(3).GetVertex1());
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }

                        // The right edge runs from corner quad 1 toward corner quad 2, moving
                        // forward along innerDir12 and dir12. pointA lies on the inner line and
                        // pointC on the outer side. tileSize is reset for the same reason as
                        // before the bottom edge.
                        tileSize = region.GetHeight() * (1f - this.margins.Top - this.margins.Height);
                        lengthA = (this.RenderItems.GetAt(2).GetVertex1().AsPoint() - this.RenderItems.GetAt(1).GetVertex2().AsPoint()).Length();
                        lengthB = (this.RenderItems.GetAt(2).GetVertex0().AsPoint() - this.RenderItems.GetAt(1).GetVertex3().AsPoint()).Length();
                        longest = Math.Max(lengthA, lengthB);
                        ratio = span / longest;
                        pointA = (Geometry.Vector22)this.RenderItems.GetAt(1).GetVertex3();
                        pointC = (Geometry.Vector22)this.RenderItems.GetAt(1).GetVertex2();
                        uv0 = this.RenderItems.GetAt(1).GetVertex3().GetExtent();
                        uv1 = this.RenderItems.GetAt(1).GetVertex2().GetExtent();
                        uv3 = uv0 + new Geometry.Vector22(0f, tileSize);
                        uv2 = uv1 + new Geometry.Vector22(0f, tileSize);
                        count = (int)(longest / span);
                        for (int i = 0; i < count; i++)
                        {
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex1().SetPosition(pointC);
                            pointA += innerDir12 * lengthB * ratio;
                            pointC += dir12 * lengthA * ratio;
                            quad.GetVertex3().SetPosition(pointA);
                            quad.GetVertex2().SetPosition(pointC);
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }
                        // The gap to corner quad 2 is measured on both sides, pairing pointC with
                        // the outer vertex 1 and pointA with the inner vertex 0.
                        lengthA = (this.RenderItems.GetAt(2).GetVertex1().AsPoint() - pointC).LengthSquared();
                        lengthB = (this.RenderItems.GetAt(2).GetVertex0().AsPoint() - pointA).LengthSquared();
                        longest = Math.Max(lengthA, lengthB);
                        if (!Components.MathUtil.Approximately(longest, 0f, 1E-05f))
                        {
                            longest = Components.MathUtil.SqrtFast(longest);
                            tileSize = longest * tileSize / span;
                            uv3 = uv0 + new Geometry.Vector22(0f, tileSize);
                            uv2 = uv1 + new Geometry.Vector22(0f, tileSize);
                            quad = this.RenderItems.AddNew();
                            quad.SetContext((Core2.Element)this.target);
                            quad.SetStyle(this.Tint);
                            quad.GetVertex0().SetPosition(pointA);
                            quad.GetVertex1().SetPosition(pointC);
                            quad.GetVertex3().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(2).GetVertex0());
                            quad.GetVertex2().SetPosition((Geometry.Vector22)this.RenderItems.GetAt(2).GetVertex1());
                            quad.GetVertex0().SetExtent(uv0);
                            quad.GetVertex3().SetExtent(uv3);
                            quad.GetVertex1().SetExtent(uv1);
                            quad.GetVertex2().SetExtent(uv2);
                        }
                        // The centre is one quad stretched across the four inner corners, not
                        // tiled. It is added last, so in this layout it comes after all the edge
                        // tiles rather than at index 8.
                        quad = this.RenderItems.AddNew();
                        quad.SetContext((Core2.Element)this.target);
                        quad.SetStyle(this.Tint);
                        quad.SetVertex0(this.RenderItems.GetAt(0).GetVertex2());
                        quad.SetVertex1(this.RenderItems.GetAt(1).GetVertex3());
                        quad.SetVertex2(this.RenderItems.GetAt(2).GetVertex0());
                        quad.SetVertex3(this.RenderItems.GetAt(3).GetVertex1());
                    }
                }
            }
            // World step. Mask 3009 contains every bit of 2816 plus 128, 64 and 1, so any flag
            // that triggers the rebuild also refreshes the world copies. WireItems is trimmed to
            // RenderItems' count, and each entry receives its local quad transformed by
            // WorldMatrix, so the two lists line up by index.
            if (this.IsDirty(3009u))
            {
                int num17 = this.RenderItems.GetCount();
                this.WireItems.TrimTo(num17);
                for (int m = 0; m < num17; m++)
                {
                    Geometry2.Quad.Transform(this.WireItems.GetAt(m), (Geometry.Matrix2)this.WorldMatrix, this.RenderItems.GetAt(m));
                }
            }
            // Mask 3013 is 3009 plus 4, so the tint is applied again whenever the quads were
            // transformed. The world copies get GetWorldTint, while RenderItems keep the local
            // Tint.
            if (this.IsDirty(3013u))
            {
                foreach (Geometry2.Quad item in this.WireItems)
                {
                    item.SetStyle(this.GetWorldTint());
                }
            }
        }

        #endregion

        #region [Initializations]

        static FrameNode()
        {
            // The entry order is the attribute order: entry n answers index 9 + n, so it must
            // match ResourceNameAttribute through FlippedAttribute. The table is built once and
            // shared by all instances.
            FrameNode.AttributeNames = new Data2.AttributeNameTable(new string[]
            {
                db.StringTable.pae(45960),
                db.StringTable.pae(45974),
                db.StringTable.pae(46000),
                db.StringTable.pae(46016)
            });
        }

        #endregion
    }
}
