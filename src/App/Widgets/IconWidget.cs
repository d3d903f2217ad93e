/*
 * Places the current frame of an image inside the widget's local bounds at its own pixel size,
 * aligned by a horizontal and a vertical placement value. OnStateUpdate applies the anchor,
 * updates the world state, then runs LayoutIcon. LayoutIcon goes through dirty-bit groups in turn:
 * it reloads the texture, sizes and aligns layoutState, sets viewports and frame boxes, then
 * copies layoutState into drawState with the absolute offset and clip. The two placement values
 * are serialized as attribute indices 16 and 17, after those of ImageWidget.
 */
namespace App.Widgets
{
    using Geometry = global::Geometry;
    /// <summary>
    /// Icon窗口控件
    /// anchor尺寸默认为图片的尺寸，并不影响贴图原始尺寸
    /// </summary>
    public class IconWidget : ImageWidget
    {
        public const string IconKey = "icon";

        /// <summary>
        /// LayoutIcon reads these fields. Expose resets them to Center and Middle, the values
        /// IsDefaultAttribute treats as default.
        /// </summary>
        protected Core2.Alignment horizontalPlacement;
        protected Core2.VerticalAlignment verticalPlacement;
        

        /// <summary>
        /// GetAttributeIndex maps these names to 16 and 17 by their position in the array, and
        /// SetAttribute casts that index to IconAttribute. The array order must therefore match
        /// HALIGN and VALIGN.
        /// </summary>
        static readonly Data2.AttributeNameTable HASH_ALL_ATTRIBUTE_NAMES = new Data2.AttributeNameTable(new string[]{
            db.StringTable.pae(40176),db.StringTable.pae(40200)
            });

        /// <summary>
        /// Both placements keep their default enum values until Expose or Copy assigns them.
        /// </summary>
        public IconWidget()
        {

        }

        #region properties

        /// <summary>
        /// 图片在水平方向上的对齐模式
        /// </summary>
        public Core2.Alignment HorizontalPlacement
        {
            get { return horizontalPlacement; }
            set
            {
                if (horizontalPlacement != value)
                {
                    horizontalPlacement = value;
                    // The geometry mask 82176 and the draw mask both include bit 65536, so a
                    // placement change re-aligns layoutState and copies it into drawState again.
                    MarkDirty(65536u);
                }
            }
        }

        /// <summary>
        /// 图片在垂直方向上的对齐模式
        /// </summary>
        public Core2.VerticalAlignment VerticalPlacement
        {
            get { return verticalPlacement; }
            set
            {
                if (verticalPlacement != value)
                {
                    verticalPlacement = value;
                    MarkDirty(65536u);
                }
            }
        }

        #endregion properties

        public override string GetTypeName() { return db.StringTable.pae(40164); }

        /// <summary>
        /// These defaults must stay in step with IsDefaultAttribute. Otherwise a freshly exposed
        /// icon would write its placements as non-default.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            horizontalPlacement = Core2.Alignment.Center;
            verticalPlacement = Core2.VerticalAlignment.Middle;
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            IconWidget other = a as IconWidget;
            if (other != null)
            {
                // The fields are assigned directly, so copying does not set dirty bit 65536 the
                // way the setters do.
                this.horizontalPlacement = other.HorizontalPlacement;
                this.verticalPlacement = other.VerticalPlacement;
            }
            return base.Copy(a);
        }

        /// <summary>
        /// The clone gets its placements through Copy, which writes the fields directly, so the
        /// clone is not marked dirty for placement.
        /// </summary>
        public override Data2.ICopyable Clone() { return new IconWidget().Copy(this); }

        /// <summary>
        /// Does not call base.OnStateUpdate, so ImageWidget.RefreshState never runs here;
        /// LayoutIcon repeats its steps.
        /// </summary>
        protected override void OnStateUpdate()
        {
            //更新锚点
            ApplyAnchor();
            UpdateWorldState();
            //布局图标
            LayoutIcon();
        }

        public override int GetAttributeIndex(string a)
        {
            int subIndex = HASH_ALL_ATTRIBUTE_NAMES.IndexOf(a);
            // The two local names take indices 16 and 17. GetAttributeCount returns 18, which is
            // 16 plus the two names.
            if (subIndex >= 0) return subIndex + 16;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // The upper bound 18 equals GetAttributeCount, so a new name requires both numbers to
            // change.
            if (a >= 16 && a < 18)
                return HASH_ALL_ATTRIBUTE_NAMES.GetName(a - 16);
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 18;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((IconAttribute)a)
            {
                case IconAttribute.HALIGN:
                    // Writing the field directly skips the dirty bit, so a loaded alignment takes
                    // effect only when another bit triggers layout.
                    this.horizontalPlacement = (Core2.Alignment)Serialization.ReaderExtensions.ReadInt32(b);
                    return true;
                case IconAttribute.VALIGN:
                    this.verticalPlacement = (Core2.VerticalAlignment)Serialization.ReaderExtensions.ReadInt32(b);
                    return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((IconAttribute)a)
            {
                case IconAttribute.HALIGN:
                    b.Write((int)horizontalPlacement);
                    return true;
                case IconAttribute.VALIGN:
                    b.Write((int)verticalPlacement);
                    return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch ((IconAttribute)a)
            {
                case IconAttribute.HALIGN:
                    return horizontalPlacement == Core2.Alignment.Center;
                case IconAttribute.VALIGN:
                    return verticalPlacement == Core2.VerticalAlignment.Middle;
            }
            return base.IsDefaultAttribute(a);
        }

        /// <summary>
        /// Each block runs only under its own IsDirty mask. layoutState is completely built before
        /// the later block copies it into drawState, so the blocks must stay in this order for
        /// drawState to reflect the current frame and placement.
        /// </summary>
        protected void LayoutIcon()
        {
            //检查纹理是否重载
            if (IsDirty(2u))
            {
                if (!string.IsNullOrEmpty(imagePath))
                {
                    string name = imagePath;
                    // imagePath is cleared before the saved name is assigned back through
                    // ImagePath, so the setter gets the name as a new value rather than an
                    // unchanged one.
                    imagePath = string.Empty;
                    ImagePath = name;
                }
            }

            //更新背景组件几何信息
            if (IsDirty(82176u))
            {
                // With no texture, or a texture with no image, layoutState is reset instead of
                // aligned.
                if (imageSource != null && imageSource.HasImage())
                {
                    // The icon is sized to the current frame. The widget's own bounds are used
                    // only for alignment.
                    Geometry.Rect2 orgLayout = imageSource.CellPixelBounds(frameIndex);
                    // layoutState starts at the origin with the frame's size, and Offset then
                    // moves it. For example, a 40 by 20 frame gives a rectangle from (0,0) to
                    // (40,20).
                    layoutState.SetCorners(new Geometry.Rect2(Geometry.Point.Zero, orgLayout.GetSize()));
                    Geometry.Point pos = Geometry.Point.Zero;
                    Geometry.Rect2 parentLayout = LocalBounds();
                    // Any alignment value other than Left, Center or Right leaves pos.X at 0,
                    // which is not relative to parentLayout.Min.X.
                    switch (horizontalPlacement)
                    {
                        case Core2.Alignment.Left:
                            pos.X = parentLayout.Min.X;
                            break;
                        case Core2.Alignment.Center:
                            // For example, with bounds 100 wide and an icon 40 wide, the icon
                            // starts 30 in from the left edge. It can be negative when the icon is
                            // larger than the bounds.
                            pos.X = parentLayout.Min.X + (parentLayout.GetWidth() - layoutState.GetWidth()) / 2;
                            break;
                        case Core2.Alignment.Right:
                            // For example, with Max.X at 100 and an icon 40 wide, the icon starts
                            // at 60.
                            pos.X = parentLayout.Max.X - layoutState.GetWidth();
                            break;
                    }
                    // Any vertical value other than Top, Middle or Bottom leaves pos.Y at 0.
                    switch (verticalPlacement)
                    {
                        case Core2.VerticalAlignment.Top:
                            pos.Y = parentLayout.Min.Y;
                            break;
                        case Core2.VerticalAlignment.Middle:
                            // The shift by one binds after the subtraction, so this is half of the
                            // leftover height, like the horizontal case.
                            pos.Y = parentLayout.Min.Y + (parentLayout.GetHeight() - layoutState.GetHeight() >> 1);
                            break;
                        case Core2.VerticalAlignment.Bottom:
                            pos.Y = parentLayout.Max.Y - layoutState.GetHeight();
                            break;
                    }

                    // Moves the origin-based rectangle to the aligned position computed above.
                    layoutState.Offset(pos);
                }
                else layoutState.Reset();
            }

            //更新背景组件RenderSet
            if (IsDirty(16384u))
            {
                layoutState.SetViewport(imageSource);
                drawState.SetViewport(imageSource);
            }

            //更新纹理帧数据
            if (IsDirty(49152u))
            {
                // Unlike ImageWidget, this test does not check HasImage(), so CellBounds is called on any
                // texture that is not null.
                layoutState.SetBox(imageSource != null ? imageSource.CellBounds(frameIndex) : Geometry.Bounds.Empty);
                // drawState takes the frame box from layoutState, so the two boxes stay equal.
                drawState.SetBox(layoutState.GetBox());
            }

            //更新裁剪组件渲染参数
            if (IsDirty(53121u | 65536u))
            {
                // drawState is copied from layoutState and then offset to the absolute position
                // before clipping. The clip therefore applies to the moved rectangle.
                drawState.CopyFrom(layoutState);
                drawState.Offset(AbsolutePosition());
                drawState.ClipTo(ContentBounds());
            }

            //更新渲染顺序
            if (IsDirty(4u))
            {
                layoutState.SetBlendMode(wireColor);
                drawState.SetBlendMode(wireColor);
            }
        }
    }
}
