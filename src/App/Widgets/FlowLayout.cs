/*
 * Lays out child widgets in lines, starting from the corner chosen by the flow direction. In one
 * mode it fills rows across and stacks them; in the other it fills columns down and stacks them.
 * Six settings are held as fields: property setters mark the layout dirty only on a real change,
 * and the serialized attributes, Copy and Expose read or reset those same fields. A redraw request
 * runs ArrangeWidgets to place every child and rebuild the binding rectangle, then hands a cached
 * delegate to the host that adds a pending flag to the page.
 */
using System;
using System.Collections.Generic;

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Alignment = Core2.Alignment;

    public class FlowLayout : PanelElement
    {
        public const string FlowLayoutKey = "flow_layout";

        protected Alignment horizontalAlign;

        protected FlowDirection flowDirection;

        protected bool wrap = false;

        protected bool center = false;

        protected bool centerLastLine = false;

        protected Geometry.Size spacing;

        /// <summary>
        /// Six attribute names, exposed at indices 17 through 22.
        /// </summary>
        static readonly Data2.AttributeNameTable HASH_ALL_ATTRIBUTE_NAMES = new Data2.AttributeNameTable(new string[]{
            db.StringTable.pae(39908),db.StringTable.pae(39940),db.StringTable.pae(39966),
            db.StringTable.pae(39994),db.StringTable.pae(40016),db.StringTable.pae(40042)
            });

        /// <summary>
        /// Created on the first redraw and reused afterwards, so each redraw passes the same
        /// delegate instead of converting the method group anew.
        /// </summary>
        static Action<PageModule> pageFlushHandler;

        public FlowLayout()
        {
            spacing = Geometry.Size.Zero;
        }

        #region properties

        /// <summary>
        /// 排列方式
        /// </summary>
        public Alignment HorizontalAlign
        {
            get { return horizontalAlign; }
            set
            {
                if (horizontalAlign != value)
                {
                    horizontalAlign = value;
                    // Marked only when the value actually changes, so reassigning the same
                    // alignment raises no dirty flag.
                    MarkDirty(4096u);
                }
            }
        }

        public FlowDirection Direction
        {
            get { return flowDirection; }
            set
            {
                if (flowDirection != value)
                {
                    flowDirection = value;
                    MarkDirty(4096u);
                }
            }
        }

        /// <summary>
        /// 自动换行或自动换列
        /// </summary>
        public bool Wrap
        {
            get { return wrap; }
            set
            {
                if (wrap != value)
                {
                    wrap = value;
                    MarkDirty(4096u);
                }
            }
        }

        /// <summary>
        /// 主轴方向居中
        /// </summary>
        public bool Center
        {
            get { return center; }
            set
            {
                if (center != value)
                {
                    center = value;
                    MarkDirty(4096u);
                }
            }
        }

        /// <summary>
        /// 副轴方向居中
        /// </summary>
        public bool CenterLastLine
        {
            get { return centerLastLine; }
            set
            {
                if (centerLastLine != value)
                {
                    centerLastLine = value;
                    MarkDirty(4096u);
                }
            }
        }

        /// <summary>
        /// 子项间距
        /// </summary>
        public Geometry.Size Spacing
        {
            get { return spacing; }
            set
            {
                if (spacing != value)
                {
                    spacing = value;
                    MarkDirty(4096u);
                }
            }
        }

        #endregion properties

        public override string GetTypeName() { return db.StringTable.pae(39882); }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            // Values go through the property setters, so each one that differs from the current
            // value marks the layout dirty; a source of another type goes straight to the base
            // copy.
            FlowLayout other = a as FlowLayout;
            if (other != null)
            {
                this.HorizontalAlign = other.horizontalAlign;
                this.Direction = other.flowDirection;
                this.Spacing = other.spacing;
                this.Wrap = other.wrap;
                this.Center = other.center;
                this.CenterLastLine = other.centerLastLine;
            }
            return base.Copy(a);
        }

        public override void Expose()
        {
            base.Expose();
            // These are exactly the values IsDefaultAttribute treats as default; the fields are
            // set directly, so no dirty flag is raised here.
            horizontalAlign = Alignment.LeftToRightThenTopToBottom;
            flowDirection = FlowDirection.TopLeft;
            spacing = Geometry.Size.Zero;
            wrap = false;
            center = false;
            centerLastLine = false;
        }

        public override Data2.ICopyable Clone() { return new FlowLayout().Copy(this); }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            // A change carrying flag 256 also raises flag 4096, the flag the property setters use.
            if (IsDirty(256u))
            {
                MarkDirty(4096u);
            }
        }

        /// <summary>
        /// Children are arranged synchronously before the cached page handler is passed to
        /// TryInvokeOnHost.
        /// </summary>
        protected override void RequestRedraw() { ArrangeWidgets(); if (pageFlushHandler == null) { pageFlushHandler = MarkPageDirty; } TryInvokeOnHost(pageFlushHandler); }

        public override int GetAttributeIndex(string a)
        {
            int subIndex = HASH_ALL_ATTRIBUTE_NAMES.IndexOf(a);
            // Table position 0 maps to index 17 and position 5 to 22; unknown names fall through
            // to the base class.
            if (subIndex >= 0) return subIndex + 17;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if(a >= 17 && a < 23)
                return HASH_ALL_ATTRIBUTE_NAMES.GetName(a - 17);
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            // The six local indices 17 to 22 close the range.
            return 23;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((FlowLayoutAttribute)a)
            {
                case FlowLayoutAttribute.RANK_TYPE:
                    // Values go through the properties so that a changed value marks the layout
                    // dirty; both enums are read as plain 32-bit integers.
                    this.HorizontalAlign = (Alignment)Serialization.ReaderExtensions.ReadInt32(b);
                    return true;
                case FlowLayoutAttribute.MAJOR_ALIGN:
                    this.Direction = (FlowDirection)Serialization.ReaderExtensions.ReadInt32(b);
                    return true;
                case FlowLayoutAttribute.ATTRIBUTE_MARGIN_OR_PADDING:
                    this.Spacing = Geometry.Size.ReadCoords(b);
                    return true;
                case FlowLayoutAttribute.MULTILINE:
                    this.Wrap = Serialization.ReaderExtensions.ReadBool(b);
                    return true;
                case FlowLayoutAttribute.ADJUST_TO_CHILDREN_IN_MAJOR_AXIS:
                    this.Center = Serialization.ReaderExtensions.ReadBool(b);
                    return true;
                case FlowLayoutAttribute.ADJUST_TO_CHILDREN_IN_MINOR_AXIS:
                    this.CenterLastLine = Serialization.ReaderExtensions.ReadBool(b);
                    return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((FlowLayoutAttribute)a)
            {
                case FlowLayoutAttribute.RANK_TYPE:
                    // Writes mirror SetAttribute: enums as integers, spacing through WriteCoords,
                    // flags as booleans.
                    b.Write((int)horizontalAlign);
                    return true;
                case FlowLayoutAttribute.MAJOR_ALIGN:
                    b.Write((int)flowDirection);
                    return true;
                case FlowLayoutAttribute.ATTRIBUTE_MARGIN_OR_PADDING:
                    Geometry.Size.WriteCoords(b, spacing);
                    return true;
                case FlowLayoutAttribute.MULTILINE:
                    b.Write(wrap);
                    return true;
                case FlowLayoutAttribute.ADJUST_TO_CHILDREN_IN_MAJOR_AXIS:
                    b.Write(center);
                    return true;
                case FlowLayoutAttribute.ADJUST_TO_CHILDREN_IN_MINOR_AXIS:
                    b.Write(centerLastLine);
                    return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch ((FlowLayoutAttribute)a)
            {
                case FlowLayoutAttribute.RANK_TYPE:
                    // Each case compares against the value Expose assigns.
                    return horizontalAlign == Alignment.LeftToRightThenTopToBottom;
                case FlowLayoutAttribute.MAJOR_ALIGN:
                    return flowDirection == FlowDirection.TopLeft;
                case FlowLayoutAttribute.ATTRIBUTE_MARGIN_OR_PADDING:
                    // Spacing is default only when IsZero() holds for it, matching Geometry.Size.Zero
                    // set in Expose.
                    return spacing.IsZero();
                case FlowLayoutAttribute.MULTILINE:
                    return !wrap;
                case FlowLayoutAttribute.ADJUST_TO_CHILDREN_IN_MAJOR_AXIS:
                    return !center;
                case FlowLayoutAttribute.ADJUST_TO_CHILDREN_IN_MINOR_AXIS:
                    return !centerLastLine;
            }
            return base.IsDefaultAttribute(a);
        }

        #region Layout

        protected void ArrangeWidgets()
        {
            mBindingAnchors = Geometry.Rect2.Empty;
            // With no children, mBindingAnchors stays at Empty and nothing is moved.
            if (children2.Count == 0) return;
            List<Widget> rowWidgets = new List<Widget>();
            //总区域
            mBindingAnchors = Geometry.Rect2.Empty;
            Geometry.Rect2 chilrenBox = Geometry.Rect2.Empty;
            // Children are placed inside the local bounds shrunk by the margin.
            Geometry.Rect2 insetsArea = LocalBounds() - Margin2;
            // Maps a corner index to its pair partner (0 with 1, 2 with 3). The two modes use this
            // and "3 minus the direction value" for opposite purposes: one picks where the next
            // child goes, the other where a new line begins.
            int[] constraints = new int[4] { 1, 0, 3, 2 };

            switch (horizontalAlign)
            {
                case Alignment.LeftToRightThenTopToBottom:
                    // The running line box starts as a zero-size rectangle on the inner area's
                    // corner indexed by the direction value.
                    chilrenBox.Min = insetsArea[(int)flowDirection];
                    chilrenBox.Max = chilrenBox.Min;
                    for (LinkedListNode<Elements.SceneNode> node = children2.GetFirstNode(); node != null; node = node.Next)
                    {
                        Widget child = node.Value as Widget;
                        if (child == null) continue;
                        //是否需要换行
                        if (wrap && chilrenBox.GetWidth() > 0)
                        {
                            // Breaks the line when the box so far, the child's margin width and
                            // one more gap exceed the inner width: with inner width 100, a box of
                            // 60, a child 40 wide and spacing 10, 60 + 40 + 10 = 110 wraps. A
                            // zero-width box never breaks, so the first child of each line is
                            // placed even if it is too wide.
                            if (chilrenBox.GetWidth() + child.GetMarginBounds().GetWidth() + spacing.X > insetsArea.GetWidth())
                            {
                                if (center)
                                {
                                    // Centers the finished line by half the leftover width using
                                    // integer division: inner width 100 and line box 70 give 15.
                                    // The offset is negated for right-side directions, whose
                                    // children extend leftward from their anchor.
                                    int offset = (insetsArea.GetWidth() - chilrenBox.GetWidth()) / 2;
                                    if (flowDirection == FlowDirection.TopRight || flowDirection == FlowDirection.BottomRight) offset = -offset;
                                    rowWidgets.ForEach(delegate (Widget theWidget) { theWidget.SetX(theWidget.X() + offset); });
                                }
                                // The next line starts at the line box's corner indexed 3 minus
                                // the direction value, then adds spacing.Y for top directions or
                                // subtracts it for bottom ones.
                                chilrenBox.Min = chilrenBox[3 - (int)flowDirection];
                                chilrenBox.Min.Y += flowDirection == FlowDirection.TopLeft || flowDirection == FlowDirection.TopRight ? spacing.Y : -spacing.Y;
                                chilrenBox.Max = chilrenBox.Min;
                                rowWidgets.Clear();
                            }
                        }

                        // Puts the child's margin corner on the box's anchor corner, then for
                        // right or bottom directions pulls it back by its own width or height so
                        // it extends away from that corner.
                        child.SetPosition(chilrenBox[constraints[(int)flowDirection]] - child.Margin().GetCorner((int)flowDirection));
                        if (flowDirection == FlowDirection.TopRight || flowDirection == FlowDirection.BottomRight) child.SetX(child.X() - child.Bounds().GetWidth());
                        if (flowDirection == FlowDirection.BottomLeft || flowDirection == FlowDirection.BottomRight) child.SetY(child.Y() - child.Bounds().GetHeight());

                        rowWidgets.Add(child);
                        // The line box grows to cover the child; mBindingAnchors gathers the
                        // children here but is rebuilt after centering at the end.
                        chilrenBox.Include(child.GetMarginBounds());
                        if (mBindingAnchors.IsDegenerate()) mBindingAnchors = child.GetMarginBounds();
                        else mBindingAnchors.Include(child.GetMarginBounds());

                        //默认为从左往右排版
                        if (flowDirection == FlowDirection.TopLeft || flowDirection == FlowDirection.BottomLeft) chilrenBox.Max.X += spacing.X;
                        else chilrenBox.Min.X -= spacing.X;
                    }
                    //调整主轴方向尺寸
                    if (center && rowWidgets.Count > 0)
                    {
                        // The last line never meets a break, so it is centered here with the same
                        // half-leftover rule.
                        int offset = (insetsArea.GetWidth() - chilrenBox.GetWidth()) / 2;
                        if (flowDirection == FlowDirection.TopRight || flowDirection == FlowDirection.BottomRight) offset = -offset;
                        rowWidgets.ForEach(delegate (Widget theWidget) { theWidget.SetX(theWidget.X() + offset); });
                    }
                    rowWidgets.Clear();
                    if (centerLastLine)
                    {
                        // Shifts every child, not only the last line, by half the unused inner
                        // height measured against the union of all children; the shift is negated
                        // for bottom directions.
                        int fcoffset = (insetsArea.GetHeight() - mBindingAnchors.GetHeight()) / 2;
                        if (flowDirection == FlowDirection.BottomLeft || flowDirection == FlowDirection.BottomRight) fcoffset = -fcoffset;
                        this.ForEachChild<Widget>(delegate (Widget theWidget) { theWidget.SetY(theWidget.Y() + fcoffset); });
                    }
                    break;
                case Alignment.TopToBottomThenLeftToRight:
                    // Column mode mirrors row mode with the axes swapped: heights decide breaks
                    // and main-axis centering, and widths decide the cross-axis shift.
                    chilrenBox.Min = insetsArea[(int)flowDirection];
                    chilrenBox.Max = chilrenBox.Min;
                    for (LinkedListNode<Elements.SceneNode> node = children2.GetFirstNode(); node != null; node = node.Next)
                    {
                        Widget child = node.Value as Widget;
                        if (child == null) continue;
                        //是否需要换列
                        if (wrap && chilrenBox.GetHeight() > 0)
                        {
                            // Same break rule on heights: inner height 80, a column of 50, a child
                            // of 30 and spacing 10 give 90, which starts a new column.
                            if (chilrenBox.GetHeight() + child.GetMarginBounds().GetHeight() + spacing.Y > insetsArea.GetHeight())
                            {
                                if (center)
                                {
                                    int offset = (insetsArea.GetHeight() - chilrenBox.GetHeight()) / 2;
                                    if (flowDirection == FlowDirection.BottomLeft || flowDirection == FlowDirection.BottomRight) offset = -offset;
                                    rowWidgets.ForEach(delegate (Widget theWidget) { theWidget.SetY(theWidget.Y() + offset); });
                                }
                                // Here the pair-swapped corner starts the new column, and one
                                // horizontal gap is added for left directions or subtracted for
                                // right ones.
                                chilrenBox.Min = chilrenBox[constraints[(int)flowDirection]];
                                chilrenBox.Min.X += flowDirection == FlowDirection.TopLeft || flowDirection == FlowDirection.BottomLeft ? spacing.X : -spacing.X;
                                chilrenBox.Max = chilrenBox.Min;
                                rowWidgets.Clear();
                            }
                        }
                        // Here the anchor corner is the one indexed 3 minus the direction value,
                        // the reverse of row mode.
                        child.SetPosition(chilrenBox[3 - (int)flowDirection] - child.Margin().GetCorner((int)flowDirection));
                        if (flowDirection == FlowDirection.TopRight || flowDirection == FlowDirection.BottomRight) child.SetX(child.X() - child.Width());
                        if (flowDirection == FlowDirection.BottomLeft || flowDirection == FlowDirection.BottomRight) child.SetY(child.Y() - child.Height());

                        rowWidgets.Add(child);
                        chilrenBox.Include(child.GetMarginBounds());
                        if (mBindingAnchors.IsDegenerate()) mBindingAnchors = child.GetMarginBounds();
                        else mBindingAnchors.Include(child.GetMarginBounds());

                        //默认为从上往下排版
                        if (flowDirection == FlowDirection.TopLeft || flowDirection == FlowDirection.TopRight) chilrenBox.Max.Y += spacing.Y;
                        else chilrenBox.Min.Y -= spacing.Y;
                    }
                    //调整主轴方向尺寸
                    if (center && rowWidgets.Count > 0)
                    {
                        // Centers the final column by half its leftover height.
                        int offset = (insetsArea.GetHeight() - chilrenBox.GetHeight()) / 2;
                        if (flowDirection == FlowDirection.BottomLeft || flowDirection == FlowDirection.BottomRight) offset = -offset;
                        rowWidgets.ForEach(delegate (Widget theWidget) { theWidget.SetY(theWidget.Y() + offset); });
                    }
                    rowWidgets.Clear();
                    if (centerLastLine)
                    {
                        // Cross-axis centering for columns moves every child horizontally by half
                        // the unused inner width.
                        int fcoffset = (insetsArea.GetWidth() - mBindingAnchors.GetWidth()) / 2;
                        if (flowDirection == FlowDirection.TopRight || flowDirection == FlowDirection.BottomRight) fcoffset = -fcoffset;
                        this.ForEachChild<Widget>(delegate (Widget theWidget) { theWidget.SetX(theWidget.X() + fcoffset); });
                    }
                    break;
            }
            //设置绑定锚点
            Widget first = FindChild<Widget>();
            // Rebuilt from the children's final positions because the centering passes moved them
            // after the loop's accumulation; with no Widget child it becomes the empty bounds.
            if (first != null) mBindingAnchors = first.GetMarginBounds();
            else mBindingAnchors = (Geometry.Rect2)Geometry.Bounds.Empty;
            this.ForEachChild<Widget>(delegate (Widget theWidget) { mBindingAnchors.Include(theWidget.GetMarginBounds()); });
        }

        #endregion Layout

        /// <summary>
        /// Adds flag 4 to the page's pending flags; RequestRedraw passes this handler through the
        /// host.
        /// </summary>
        static void MarkPageDirty(PageModule a) { a.AddPendingFlags(4u); }
    }
}
