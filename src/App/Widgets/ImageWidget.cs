/*
 * Draws one frame of a texture as an anchored widget. Assigning a path loads the texture at once,
 * and each change to path, texture or frame marks a dirty bit. On the next state update, after the
 * base update, RefreshState rebuilds two clip regions in a fixed order. layoutState takes corners,
 * texture viewport and frame box in local coordinates. drawState is then copied from it, moved to
 * the absolute position and clipped to the content bounds. OnDraw renders drawState and skips it
 * while it is empty.
 */
namespace App.Widgets
{
    using Geometry = global::Geometry;
    /// <summary>
    /// 位图窗口控件
    /// anchor尺寸默认为图片的尺寸
    /// </summary>
    public class ImageWidget : AnchoredWidget
    {
        public const string ImageKey = "image";
        /// <summary>
        /// This is a special value; FrameIndex itself defaults to 0.
        /// </summary>
        public const uint NoFrame = uint.MaxValue;

        protected string imagePath;
        protected Core2.Texture2 imageSource;
        protected uint frameIndex;
        /// <summary>
        /// Local-space region that RefreshState fills step by step; it is the source later copied
        /// into drawState.
        /// </summary>
        protected Geometry2.ClipRegion layoutState;
        /// <summary>
        /// Screen-space region that OnDraw renders; it is rebuilt from layoutState whenever any bit
        /// in 53121 is dirty.
        /// </summary>
        protected Geometry2.ClipRegion drawState;
        /// <summary>
        /// The two names map to attribute indices 14 and 15 through GetAttributeIndex and
        /// GetAttributeName.
        /// </summary>
        static readonly Data2.AttributeNameTable HASH_ALL_ATTRIBUTE_NAMES = new Data2.AttributeNameTable(new string[]{
            db.StringTable.pae(40124),db.StringTable.pae(40138)
            });

        public ImageWidget()
        {
            imagePath = string.Empty;
            layoutState = new Geometry2.ClipRegion();
            drawState = new Geometry2.ClipRegion();
        }

        #region properties

        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                // Assigning the same path again does not reload, which is why RefreshState empties
                // the field before reassigning it.
                if (imagePath != value)
                {
                    imagePath = value;
                    // Assigning the path loads the texture straight away and replaces any texture
                    // set through ImageSource.
                    imageSource = Resources.ResourceManager.Instance.LoadImage(imagePath);
                    MarkDirty(16384u);
                }
            }
        }

        public Core2.Texture2 ImageSource
        {
            get { return imageSource; }
            set
            {
                // The comparison is by reference, so only a different texture object raises the
                // texture bit.
                if (!object.ReferenceEquals(imageSource, value))
                {
                    imageSource = value;
                    MarkDirty(16384u);
                }
            }
        }

        public uint FrameIndex
        {
            get { return frameIndex; }
            set
            {
                if (frameIndex != value)
                {
                    frameIndex = value;
                    // A frame change sets only bit 32768. The frame-box step listens for 49152,
                    // which covers both this bit and the texture bit 16384.
                    MarkDirty(32768u);
                }
            }
        }

        #endregion properties

        public override string GetTypeName() { return db.StringTable.pae(40110); }

        public override void Dispose()
        {
            // The base cleanup runs first. The texture reference is then dropped and both regions
            // are reset.
            base.Dispose();
            imageSource = null;
            layoutState.Reset();
            drawState.Reset();
        }

        public override void Expose()
        {
            base.Expose();
            // The fields are written directly, not through the setters, so no dirty bit is raised
            // and imageSource is left as it was.
            imagePath = string.Empty;
            frameIndex = 0;
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            ImageWidget other = a as ImageWidget;
            if (other != null)
            {
                // The path is copied before the texture, so that a texture set directly on the
                // source object still wins over the one loaded from the path.
                this.ImagePath = other.imagePath;
                this.ImageSource = other.imageSource;
                this.FrameIndex = other.frameIndex;
            }
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone() { return new ImageWidget().Copy(this); }

        protected override void OnDraw(Core2.ShapeRenderer a)
        {
            if (!drawState.IsEmpty())
            {
                a.SetFill(Core2.BlendState.uDefault);
                a.SetStroke(Core2.DrawMode.uDefault);
                a.DrawItem(drawState);
            }
        }

        protected override void OnStateUpdate()
        {
            // RefreshState runs after the base update, so the bounds it reads are those the base
            // update produced.
            base.OnStateUpdate();
            RefreshState();
        }

        public override Geometry.Size GetPreferredSize()
        {
            // State is updated first, so a texture reloaded by RefreshState is the one that gets
            // measured.
            UpdateState();
            // Uses the size of frame 0, not of FrameIndex. Without a usable texture it falls back
            // to placement2.
            return imageSource != null && imageSource.HasImage() ? imageSource.CellPixelBounds(0).GetSize() : placement2.GetSize();
        }

        public override int GetAttributeIndex(string a)
        {
            int subIndex = HASH_ALL_ATTRIBUTE_NAMES.IndexOf(a);
            // For example, the second name has table index 1 and returns 1 + 14 = 15.
            if (subIndex >= 0) return subIndex + 14;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 14 && a < 16)
                return HASH_ALL_ATTRIBUTE_NAMES.GetName(a - 14);
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 16;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((ImageAttribute)a)
            {
                case ImageAttribute.TEXTURE:
                    // The texture is stored as a path, so reading it loads the texture through the
                    // ImagePath setter and marks bit 16384.
                    this.ImagePath = Serialization.ReaderExtensions.ReadString(b);
                    return true;
                case ImageAttribute.FRAME:
                    // Going through the setter marks bit 32768, so the frame box is rebuilt on the
                    // next update.
                    this.FrameIndex = Serialization.ReaderExtensions.ReadUInt32(b);
                    return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((ImageAttribute)a)
            {
                case ImageAttribute.TEXTURE:
                    b.Write(imagePath);
                    return true;
                case ImageAttribute.FRAME:
                    b.Write(frameIndex);
                    return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch ((ImageAttribute)a)
            {
                case ImageAttribute.TEXTURE:
                    // These defaults match Expose: an empty path and frame 0.
                    return imagePath == string.Empty;
                case ImageAttribute.FRAME:
                    return frameIndex == 0;
            }
            return base.IsDefaultAttribute(a);
        }

        protected void RefreshState()
        {
            //检查纹理是否重载
            if (IsDirty(2u))
            {
                // The setter ignores an equal value, so the field is emptied first to force a
                // fresh load. An empty path is skipped, which keeps any texture set through
                // ImageSource.
                if (!string.IsNullOrEmpty(imagePath))
                {
                    string name = imagePath;
                    imagePath = string.Empty;
                    ImagePath = name;
                }
            }

            //更新背景组件几何信息
            if (IsDirty(256u))
            {
                layoutState.SetCorners(LocalBounds());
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
                // Without a texture that has an image, the box becomes empty. drawState takes the
                // same box so that both regions agree.
                layoutState.SetBox(imageSource != null && imageSource.HasImage() ? imageSource.CellBounds(frameIndex) : Geometry.Bounds.Empty);
                drawState.SetBox(layoutState.GetBox());
            }

            //更新裁剪组件渲染参数
            if (IsDirty(53121u))
            {
                // 53121 is 32768 + 16384 + 2048 + 1024 + 512 + 256 + 128 + 1, so every change
                // handled above, and bits 1, 512, 1024 and 2048, rebuild the drawn region. The
                // copy replaces the viewport and box set on drawState earlier.
                drawState.CopyFrom(layoutState);
                // layoutState stays in local coordinates; only drawState is moved to screen space
                // and clipped.
                drawState.Offset(AbsolutePosition());
                drawState.ClipTo(ContentBounds());
            }

            //更新渲染顺序
            if (IsDirty(4u))
            {
                // The blend mode is set on both regions after the copy step, so drawState gets it
                // even when the copy did not run.
                layoutState.SetBlendMode(wireColor);
                drawState.SetBlendMode(wireColor);
            }
        }
    }
}
