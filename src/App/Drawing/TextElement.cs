/*
 * Rectangle-based drawing elements that turn a local rectangle into world-space geometry and, for
 * text, into laid-out glyphs and drawable quads. RectElement keeps Rect in local space. On each
 * state update it transforms Rect by WorldMatrix into the Offset quad and Bounds, and it uses
 * Offset for hit tests and the wire outline. TextElement's setters raise dirty bit 512, or 768
 * when the rectangle changes. UpdateText then works in stages, each gated by its own mask: it
 * reloads the font and catalog text, rebuilds Glyphs through TextLayoutEngine, turns Glyphs into
 * Sprites, and restyles the sprites. RichTextElement expands tokens in Content into RenderedText
 * before that pipeline and lays out the expanded string instead.
 */
namespace App.Drawing
{ 
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    /// <summary>
    /// 区域图元
    /// </summary>
    public class RectElement : SchematicElement, Geometry.ICornerPoints
    {
        /// <summary>
        /// 树根名称
        /// </summary>
        public const string RectKind = "rect"; 

        /// <summary>
        /// 区域
        /// </summary>
        protected Geometry.Rect2 Rect; 

        /// <summary>
        /// 渲染区域
        /// </summary>
        protected Geometry.Quad Offset; 

        /// <summary>
        /// 预制构造函数
        /// </summary>
        public RectElement()
        {
            // Both fields start empty. Expose, not the constructor, later assigns (-16, -16, 32,
            // 32) to Rect.
            Rect = Geometry.Rect2.Empty; 
            Offset = Geometry.Quad.Empty; 
        }

        /// <summary>
        /// 区域
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual Geometry.Rect2 GetRect()
        {
            return Rect;
        }

        /// <summary>
        /// 区域
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetRect(Geometry.Rect2 a)
        {
            // The equality check stops setting the same rectangle again from raising bit 256, so
            // UpdateBounds is not forced to recompute for nothing.
            if (Rect != a)
            {
                Rect = a;
                MarkDirty(256u);
            }
        }

        /// <summary>
        /// 获取区域尺寸
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual Geometry.Size GetPosition()
        {
            // Position, Left and Top read and write Rect's size, width and height, as the calls
            // show. Each setter raises bit 256 only when the value actually changes.
            return Rect.GetSize(); 
        }

        /// <summary>
        /// 设置区域尺寸
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetPosition(Geometry.Size a)
        {
            if (Rect.GetSize() != a)
            {
                Rect.SetSize(a); 
                MarkDirty(256u);
            }
        }

        /// <summary>
        /// 获取区域的宽度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int GetLeft()
        {
            return Rect.GetWidth(); 
        }

        /// <summary>
        /// 设置区域的宽度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetLeft(int a)
        {
            if (Rect.GetWidth() != a)
            {
                Rect.SetWidth(a); 
                MarkDirty(256u);
            }
        }

        /// <summary>
        /// 获取区域的高度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int GetTop()
        {
            return Rect.GetHeight(); 
        }

        /// <summary>
        /// 设置区域的高度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetTop(int a)
        {
            if (Rect.GetHeight() != a)
            {
                Rect.SetHeight(a); 
                MarkDirty(256u);
            }
        }

        /// <summary>
        /// 获取渲染区域
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Quad GetOffset()
        {
            // Offset is written only by UpdateBounds, so after a setter it can lag behind Rect
            // until the next state update.
            return Offset; 
        }

        public override string GetTypeName()
        {
            return db.StringTable.pae(37852);
        }

        public override void Expose()
        {
            base.Expose();
            Rect.Assign(-16, -16, 32, 32); 
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            RectElement b = a as RectElement;
            if (b != null)
            {
                // Copying goes through SetRect, so the dirty bit is raised only when the source
                // rectangle differs.
                SetRect(b.Rect); 
            }
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new RectElement().Copy(this);
        }

        public override Animation.AnimationTrack CreateState()
        {
            // Keyframes for this element are CenteredSprite instances. ApplyState and WriteState
            // skip the rectangle when a keyframe is of another type.
            return new Animation.TypedAnimationTrack<CenteredSprite>();
        }

        public override void ApplyState(Animation.Keyframe a)
        {
            CenteredSprite b = a as CenteredSprite;
            if (b != null)
            {
                // The keyframe's matrix value is applied as the rectangle, and WriteState stores
                // Rect back through SetMatrix, so writing and then applying a keyframe restores
                // Rect.
                SetRect(b.GetMatrix()); 
            }
            base.ApplyState(a);
        }

        public override void WriteState(Animation.Keyframe a)
        {
            CenteredSprite b = a as CenteredSprite;
            if (b != null)
            {
                b.SetMatrix(Rect); 
            }
            base.WriteState(a);
        }

        /// <summary>
        /// Draws nothing itself. The rectangle only appears through OnDrawWire, as the outline of
        /// Offset in the given color.
        /// </summary>
        protected override void OnDraw(Core2.ShapeRenderer a)
        {
        }

        protected override void OnDrawWire(Core2.ShapeRenderer a, Core2.Color2 b)
        {
            a.DrawQuadOutline(Offset, b); 
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            UpdateBounds();
        }

        public override bool AcceptsPoint(Geometry.Vector22 a)
        {
            // Hit testing uses the world-space quad Offset rather than the local Rect.
            return Offset.Contains(a); 
        }

        Geometry.Vector22 Geometry.ICornerPoints.GetElementAt(int a)
        {
            // Corner access indexes Rect directly, and GetCount reports 4 corners. The setter
            // converts the vector to a Point and raises bit 256 only when the converted corner
            // differs from the stored one.
            return (Geometry.Vector22)Rect[a]; 
        }

        void Geometry.ICornerPoints.SetElementAt(int a, Geometry.Vector22 b)
        {
            if (Rect[a] != (Geometry.Point)b)
            {
                Rect[a] = (Geometry.Point)b;
                MarkDirty(256u);
            } 
        }

        int Geometry.ICornerPoints.GetCount()
        {
            return 4; 
        }

        /// <summary>
        /// 更新位置
        /// </summary>
        public void UpdateBounds()
        {
            // Mask 449 combines bits 1, 64, 128 and 256. A Rect change (256) or bit 64, which
            // RootElement sets on children when its world matrix changes, recomputes Offset, and
            // then Bounds as the box around that quad.
            if (IsDirty(449u))
            { 
                Geometry.Rect2.Transform(out Offset, WorldMatrix, ref Rect);
                Bounds = Offset.GetBounds(); 
            }
        }
    }

    /// <summary>
    /// 文本图元
    /// </summary>
    public class TextElement : RectElement, Elements.IClothAnchor
    {
        /// <summary>
        /// 树根名称
        /// </summary>
        public const string TextKind = "text"; 

        /// <summary>
        /// 字体
        /// </summary>
        protected string ResourceKey;

        /// <summary>
        /// 原始字体
        /// </summary>
        protected Core2.FontAsset Font;

        /// <summary>
        /// 文本ID
        /// </summary>
        protected string Format;

        /// <summary>
        /// 文本
        /// </summary>
        protected string Content;

        /// <summary>
        /// 颜色
        /// </summary>
        protected Core2.Color2 Alignment;

        /// <summary>
        /// 扩展模式
        /// </summary>
        protected Core2.Alignment Overflow;

        /// <summary>
        /// 对齐方式
        /// </summary>
        protected Core2.VerticalAlignment VerticalAlignment;

        /// <summary>
        /// 页边距
        /// </summary>
        protected Geometry.Defaults Insets;

        /// <summary>
        /// 自动换行
        /// </summary>
        protected bool Shrink;

        /// <summary>
        /// 大小
        /// </summary>
        protected int LineSpacing;

        /// <summary>
        /// 非均匀缩放
        /// </summary>
        protected bool AutoSize;

        /// <summary>
        /// 文本是否需要重建
        /// </summary>
        protected bool LayoutDirty;

        /// <summary>
        /// 渲染数据缓冲区
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.ClipRegion> Glyphs;

        /// <summary>
        /// 渲染数据缓冲区
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.Quad> Sprites;

        private static readonly Data2.AttributeNameTable AttributeNames;

        /// <summary>
        /// 预制构造函数
        /// </summary>
        public TextElement()
        {
            ResourceKey = string.Empty; 
            Format = string.Empty; 
            Content = string.Empty; 
            // Alignment holds a color and starts as white, while Overflow and VerticalAlignment
            // hold the two alignment enums. IsDefaultAttribute compares against exactly these
            // starting values.
            Alignment = Core2.Color2.White; 
            Overflow = Core2.Alignment.his; 
            VerticalAlignment = Core2.VerticalAlignment.him; 
            Insets = Geometry.Defaults.Empty; 
            // AutoSize starts true, so its attribute counts as default when true. Shrink starts
            // false and counts as default when false.
            AutoSize = true; 
            // Both buffers are created once here. UpdateText clears and refills them instead of
            // creating new ones.
            Glyphs = new Enumerators.ReusableList<Geometry2.ClipRegion>(); 
            Sprites = new Enumerators.ReusableList<Geometry2.Quad>(); 
        }

        /// <summary>
        /// 区域
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override Geometry.Rect2 GetRect()
        {
            return Rect;
        }

        /// <summary>
        /// 区域
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override void SetRect(Geometry.Rect2 a)
        {
            if (Rect != a)
            {
                Rect = a;
                // Text overrides mark bit 512 with 256 so a rectangle change also forces text
                // layout, not only a bounds update.
                MarkDirty(768u);
            }
        }

        /// <summary>
        /// 获取区域尺寸
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override Geometry.Size GetPosition()
        {
            return Rect.GetSize(); 
        }

        /// <summary>
        /// 设置区域尺寸
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override void SetPosition(Geometry.Size a)
        {
            if (Rect.GetSize() != a)
            {
                Rect.SetSize(a); 
                MarkDirty(768u);
            }
        }

        /// <summary>
        /// 获取区域的宽度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override int GetLeft()
        {
            return Rect.GetWidth(); 
        }

        /// <summary>
        /// 设置区域的宽度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override void SetLeft(int a)
        {
            if (Rect.GetWidth() != a)
            {
                Rect.SetWidth(a); 
                MarkDirty(768u);
            }
        }

        /// <summary>
        /// 获取区域的高度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override int GetTop()
        {
            return Rect.GetHeight(); 
        }

        /// <summary>
        /// 设置区域的高度
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override void SetTop(int a)
        {
            if (Rect.GetHeight() != a)
            {
                Rect.SetHeight(a); 
                MarkDirty(768u);
            }
        }

        /// <summary>
        /// 字体
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Core2.FontAsset GetFont()
        {
            return Font;
        }

        /// <summary>
        /// 字体
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFont(Core2.FontAsset a)
        {
            // This is a reference comparison, so a different FontAsset object raises bit 512 even
            // if it holds the same font. SetFont leaves ResourceKey unchanged.
            if (!object.ReferenceEquals(Font, a))
            {
                Font = a;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 字体
        /// 字体必须通过字体资源管理器加载
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string GetResourceKey()
        {
            return ResourceKey;
        }

        /// <summary>
        /// 字体
        /// 字体必须通过字体资源管理器加载
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetResourceKey(string a)
        {
            if (ResourceKey != a)
            {
                ResourceKey = a;
                // The font is loaded through the resource manager on every key change, including a
                // change to an empty key.
                Font = Resources.ResourceManager.Instance.LoadSprite(ResourceKey);
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get { return Content; }
            set
            {
                // Text replaces Content directly and leaves Format as it is. IsFormatSynced then
                // reports false until SetFormat or SyncFormat brings the catalog text back.
                if (Content != value)
                {
                    Content = value; 
                    MarkDirty(512u);
                }
            }
        }

        /// <summary>
        /// 文本ID
        /// 文本必须通过文本管理器加载
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string GetFormat()
        {
            return Format;
        }

        /// <summary>
        /// 文本ID
        /// 文本必须通过文本管理器加载
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFormat(string a)
        {
            // A new key replaces Content with the catalog text for that key. Calling it with the
            // current key still re-reads the catalog and updates Content when the text differs, so
            // it also refreshes a translation.
            if (Format != a)
            {
                Format = a;
                Content = Hierarchy.LocalizationCatalog.Instance.GetText(Format);
                MarkDirty(512u);
                return;
            }
            string h = Hierarchy.LocalizationCatalog.Instance.GetText(Format);
            if (h != Content)
            {
                Content = h;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 文本ID重建结果
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsFormatSynced()
        {
            // True when the catalog text for Format equals Content, including when a manual Text
            // assignment happens to match it.
            return Hierarchy.LocalizationCatalog.Instance.GetText(Format) == Content; 
        }

        /// <summary>
        /// 文本ID重建
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SyncFormat(bool a)
        {
            // The same refresh as the same-key branch of SetFormat: Content changes, and bit 512
            // is raised, only when the catalog text differs.
            string h = Hierarchy.LocalizationCatalog.Instance.GetText(Format);
            if (h != Content)
            {
                Content = h;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Color2 GetAlignment()
        {
            return Alignment;
        }
        /// <summary>
        /// 颜色
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetAlignment(Core2.Color2 a)
        {
            if (Alignment != a)
            {
                Alignment = a;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 扩展模式
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Alignment GetOverflow()
        {
            return Overflow;
        }

        /// <summary>
        /// 扩展模式
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetOverflow(Core2.Alignment a)
        {
            if (Overflow != a)
            {
                Overflow = a; 
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Core2.VerticalAlignment GetVerticalAlignment()
        {
            return VerticalAlignment;
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetVerticalAlignment(Core2.VerticalAlignment a)
        {
            if (VerticalAlignment != a)
            {
                VerticalAlignment = a;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 页边距
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Defaults GetInsets()
        {
            return Insets;
        }

        /// <summary>
        /// 页边距
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetInsets(Geometry.Defaults a)
        {
            if (Insets != a)
            {
                Insets = a;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 自动换行
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool GetShrink()
        {
            return Shrink;
        }

        /// <summary>
        /// 自动换行
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetShrink(bool a)
        {
            if (Shrink != a)
            {
                Shrink = a;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 大小
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int GetLineSpacing()
        {
            return LineSpacing;
        }

        /// <summary>
        /// 大小
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetLineSpacing(int a)
        {
            if (LineSpacing != a)
            {
                LineSpacing = a;
                MarkDirty(512u);
            }
        }

        /// <summary>
        /// 非均匀缩放
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool GetAutoSize()
        {
            return AutoSize;
        }

        /// <summary>
        /// 非均匀缩放
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetAutoSize(bool a)
        {
            if (AutoSize != a)
            {
                AutoSize = a;
                MarkDirty(512u);
            }
        }

        public override string GetTypeName()
        {
            return db.StringTable.pae(37864);
        }

        public override void Dispose()
        {
            // After the base dispose, the font reference is dropped and both buffers are emptied.
            base.Dispose();
            Font = null; 
            Glyphs.Clear();
            Sprites.Clear();
        }

        public override void Expose()
        {
            base.Expose();
            // The resets go through the setters, so each field that actually changes raises its
            // dirty bit. Text is cleared after SetFormat because SetFormat fills Content from the
            // catalog for the empty key.
            SetResourceKey(string.Empty);
            SetFormat(string.Empty); 
            Text = string.Empty; 
            SetAlignment(Core2.Color2.White); 
            SetOverflow(Core2.Alignment.his); 
            SetVerticalAlignment(Core2.VerticalAlignment.him); 
            SetInsets(Geometry.Defaults.Empty); 
            SetShrink(false);
            SetLineSpacing(0); 
            SetAutoSize(true); 
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            TextElement b = a as TextElement;
            if (b != null)
            {
                // The key comes before the font because SetResourceKey loads a font, which SetFont
                // then replaces with the source's own font object. In the same way, SetFormat
                // fills Content from the catalog and the Text assignment after it overwrites that
                // with the source's content, so text set by hand survives the copy.
                SetResourceKey(b.GetResourceKey());
                SetFont(b.GetFont());
                SetFormat(b.GetFormat());
                Text = b.Text; 
                SetAlignment(b.GetAlignment());
                SetOverflow(b.GetOverflow());
                SetVerticalAlignment(b.GetVerticalAlignment());
                SetInsets(b.GetInsets());
                SetShrink(b.GetShrink());
                SetLineSpacing(b.GetLineSpacing());
                SetAutoSize(b.GetAutoSize());
            }
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new TextElement().Copy(this);
        }

        protected override void OnDraw(Core2.ShapeRenderer a)
        {
            int b = Sprites.GetCount();
            // Draws only when Sprites holds quads, which UpdateText fills. An empty buffer draws
            // nothing.
            if (b > 0)
            {
                a.SetFill(Layer); 
                a.SetStroke(default(Core2.DrawMode));
                a.DrawList(Sprites);
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            UpdateText();
        }

        /// <summary>
        /// Table entries map to indices 10 through 18. One extra name outside the table also
        /// resolves to 15, the insets index, before the lookup falls back to the base.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int b = AttributeNames.IndexOf(a);
            if (b >= 0)
            {
                return b + 10;
            }
            if (a == db.StringTable.pae(37876)) return 15;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // The range 10 to 18 covers the nine table entries.
            if (a >= 10 && a < 19)
            {
                return AttributeNames.GetName(a - 10);
            }
            return base.GetAttributeName(a);
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            // The case order in the switch has no effect. The mapping is 10 resource key, 11
            // format, 12 overflow, 13 vertical alignment, 14 the Alignment color, 15 insets, 16
            // line spacing, 17 auto size and 18 shrink, the same as in GetAttribute. The enums are
            // stored as Int32.
            switch (a)
            {
                case 10:
                    // Reading through the setters means a read key loads its font, and a read
                    // format fills Content from the catalog.
                    SetResourceKey(Serialization.ReaderExtensions.ReadString(b));
                    return true;
                case 11:
                    SetFormat(Serialization.ReaderExtensions.ReadString(b));
                    return true;
                case 12:
                    SetOverflow((Core2.Alignment)(Serialization.ReaderExtensions.ReadInt32(b)));
                    return true;
                case 13:
                    SetVerticalAlignment((Core2.VerticalAlignment)(Serialization.ReaderExtensions.ReadInt32(b)));
                    return true;
                case 14:
                    SetAlignment(Serialization.ReaderExtensions.ReadAkvValue(b));
                    return true;
                case 15:
                    SetInsets(Geometry.Defaults.ReadCorners(b));
                    return true;
                case 18:
                    SetShrink(Serialization.ReaderExtensions.ReadBool(b));
                    return true;
                case 16:
                    SetLineSpacing(Serialization.ReaderExtensions.ReadInt32(b));
                    return true;
                case 17:
                    SetAutoSize(Serialization.ReaderExtensions.ReadBool(b));
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch (a)
            {
                case 10:
                    b.Write(ResourceKey);
                    return true;
                case 11:
                    b.Write(Format);
                    return true;
                case 12:
                    b.Write((int)Overflow);
                    return true;
                case 13:
                    b.Write((int)VerticalAlignment);
                    return true;
                case 14:
                    b.Write(Alignment);
                    return true;
                case 15:
                    Geometry.Defaults.WriteCorners(b, Insets);
                    return true;
                case 18:
                    b.Write(Shrink);
                    return true;
                case 16:
                    b.Write(LineSpacing);
                    return true;
                case 17:
                    b.Write(AutoSize);
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch (a)
            {
                // The defaults match the constructor: empty strings, the two starting enum values,
                // white, zero insets, no shrink, zero spacing and AutoSize on.
                case 10:
                    return ResourceKey == string.Empty;
                case 11:
                    return Format == string.Empty;
                case 12:
                    return Overflow == Core2.Alignment.his; 
                case 13:
                    return VerticalAlignment == Core2.VerticalAlignment.him;
                case 14:
                    return Alignment == Core2.Color2.White;
                case 15:
                    return Insets.IsZero(); 
                case 18:
                    return !Shrink;
                case 16:
                    return LineSpacing == 0;
                case 17:
                    return AutoSize; 
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        public override int GetAttributeCount()
        {
            // One past the highest index, 18. RichTextElement continues at 19.
            return 19; 
        }

        protected override void OnResourceRename(Resources.ResourceKind a, string g, string b)
        {
            // g is the new name and b the old one, in the order the caller passes them.
            base.OnResourceRename(a, g, b);
            // Only font renames matter here. When the stored key equals the old name,
            // SetResourceKey switches to the new name, which reloads the font and raises bit 512.
            switch (a)
            {
                case Resources.ResourceKind.Font:
                    if (ResourceKey == b)
                    {
                        SetResourceKey(g);
                    }
                    break;
            }
        }

        /// <summary>
        /// 文本渲染方法
        /// </summary>
        protected virtual void BuildLayout()
        {
            // Glyph capacity is raised to the content length before layout. It is only ever grown
            // here, never reduced.
            if (!string.IsNullOrEmpty(Content) && Content.Length > Glyphs.GetCapacity())
            {
                Glyphs.SetCapacity(Content.Length);
            }
            // Layout runs inside Rect minus Insets, so the margins shrink the area the text is
            // placed in. With Shrink set, every glyph is then clipped to the full Rect, margins
            // included.
            Data.TextLayoutEngine.LayoutWrappedText(Glyphs, Rect - Insets, Content, Font, Alignment, Overflow, VerticalAlignment, LineSpacing, AutoSize); 
            if (Shrink)
            {
                Data.TextLayoutEngine.ClipAll(Glyphs, Rect); 
            }
        }

        /// <summary>
        /// 计算确定宽度下所需要的高度
        /// </summary>
        public virtual Geometry.Size GetPointAt(int a)
        {
            // Calls UpdateState before measuring. The width a is passed as it is, with no insets
            // subtracted, unlike MeasureSize.
            UpdateState();
            return Data.TextLayoutEngine.MeasureText(Content, Font, LineSpacing, a, AutoSize); 
        }

        /// <summary>
        /// 计算确定宽度下所需要的尺寸
        /// 由于页边距的存在，此尺寸不一定能够完整显示文本
        /// </summary>
        public virtual Geometry.Size MeasureSize(int a)
        {
            UpdateState();
            // The insets come off the width before measuring and are added back on both axes.
            // Example: a = 200 with X1 = X2 = 10 measures at 180, and a result of 170 by 40 with
            // Y1 = Y2 = 5 becomes 190 by 50.
            Geometry.Size b = Data.TextLayoutEngine.MeasureText(Content, Font, LineSpacing, a - Insets.X1 - Insets.X2, AutoSize); 
            b.X += Insets.X1 + Insets.X2; 
            b.Y += Insets.Y1 + Insets.Y2; 
            return b;
        }

        Geometry.Size2 Elements.IClothAnchor.GetSize()
        {
            // The anchor interface reads and writes the rectangle size through conversions between
            // Size and Size2, so SetSize raises bit 768 when the size changes.
            return (Geometry.Size2)GetPosition(); 
        }

        void Elements.IClothAnchor.SetSize(Geometry.Size2 a)
        {
            SetPosition((Geometry.Size)a); 
        }

        Geometry.Size2 Elements.IClothAnchor.GetNaturalSize()
        {
            UpdateState();
            // With no font or no content, the natural size is simply the current rectangle size.
            if (Font == null || string.IsNullOrEmpty(Content))
            {
                return (Geometry.Size2)GetPosition(); 
            }
            // Measures at the current width minus the horizontal insets, then adds the insets back
            // on both axes. This is MeasureSize with GetLeft() as the width, using the Sum
            // helpers.
            Geometry.Size a = Data.TextLayoutEngine.MeasureText(Content, Font, LineSpacing, GetLeft() - Insets.SumX(), AutoSize); 
            a.X += Insets.SumX(); 
            a.Y += Insets.SumY(); 
            return (Geometry.Size2)a;
        }

        /// <summary>
        /// 属性更新
        /// </summary>
        protected void UpdateText()
        {
            string a;
            // When bit 2 is set, the key and the format are cleared and then set again, so their
            // setters see a change. This reloads the font, re-reads the catalog text and raises
            // bit 512, which makes the layout stage below run as well.
            if (IsDirty(2u))
            {
                a = string.Empty;
                if (!string.IsNullOrEmpty(ResourceKey))
                {
                    a = ResourceKey; 
                    ResourceKey = string.Empty;
                    SetResourceKey(a); 
                }
                if (!string.IsNullOrEmpty(Format))
                {
                    a = Format; 
                    Format = string.Empty;
                    SetFormat(a); 
                }
            }
            // Mask 768 is bits 256 and 512, so a rectangle change or a text setting change
            // rebuilds the glyphs from scratch.
            if (IsDirty(768u))
            {
                LayoutDirty = false;
                Glyphs.Clear();
                BuildLayout(); 
            }
            // Mask 961 adds bits 1, 64 and 128, the transform bits from UpdateBounds' mask. These
            // rebuild the world-space quads from the existing Glyphs without redoing layout.
            if (IsDirty(961u))
            {
                Sprites.Clear();
                Data.TextLayoutEngine.AppendAsBlocks(Sprites, (Geometry.Matrix2)WorldMatrix, Glyphs, false); 
            }
            // Mask 965 adds bit 4 on top of that, so a change under bit 4 alone restyles the
            // existing quads. Quad g takes the blend value of glyph g multiplied by WorldTint.
            if (IsDirty(965u))
            {
                int b = Sprites.GetCount();
                for (int g = 0; g < b; ++g)
                {
                    Sprites.GetAt(g).SetStyle(Glyphs.GetAt(g).GetBlendMode() * WorldTint);
                } 
            }
        }

        /// <summary>
        /// 参数化填充文本
        /// </summary>
        public void FormatText(params object[] theArgs)
        {
            // Fills the format's translated template with the arguments and assigns the result
            // through Text, so bit 512 is raised only if the result differs. Format itself does
            // not change.
            Text = Hierarchy.LocalizationCatalog.Instance.TranslateText(Format, theArgs); 
        }

        static TextElement()
        {
            // Nine names, in index order 10 through 18.
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(37892), db.StringTable.pae(37904), db.StringTable.pae(37916), db.StringTable.pae(37940), db.StringTable.pae(37964), db.StringTable.pae(37978), db.StringTable.pae(37996), db.StringTable.pae(38024), db.StringTable.pae(38044) }); 
        }
    }

    /// <summary>
    /// 文本图元
    /// </summary>
    public class RichTextElement : TextElement
    {
        /// <summary>
        /// 树根名称
        /// </summary>
        public const string RichTextKind = "richtext"; 

        /// <summary>
        /// 富文格式
        /// </summary>
        protected string RenderedText;

        /// <summary>
        /// 定义
        /// </summary>
        protected Hierarchy.FormatSpec Document;

        private static readonly Data2.AttributeNameTable AttributeNames;

        /// <summary>
        /// 预制构造函数
        /// </summary>
        public RichTextElement()
        {
            // Holds Content with its tokens expanded. It starts empty and is rebuilt only when bit
            // 512 is set.
            RenderedText = string.Empty; 
        }

        /// <summary>
        /// 定义
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Hierarchy.FormatSpec GetDocument()
        {
            return Document;
        }

        /// <summary>
        /// 定义
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetDocument(Hierarchy.FormatSpec a)
        {
            // A reference comparison, as with the font. A new document raises 512 so that
            // RenderedText is expanded again.
            if (!object.ReferenceEquals(Document, a))
            {
                Document = a; 
                MarkDirty(512u);
            }
        }

        public override string GetTypeName()
        {
            return db.StringTable.pae(38056);
        }

        public override void Dispose()
        {
            base.Dispose();
            Document = null; 
        }

        public override void Expose()
        {
            base.Expose();
            // The base Expose clears Content through Text, and clearing RenderedText here keeps it
            // from holding the old expansion until the next update.
            RenderedText = string.Empty; 
        }

        public override Data2.ICopyable Clone()
        {
            return new RichTextElement().Copy(this);
        }

        protected override void OnStateUpdate()
        {
            // Expansion must run before the base update, because the base calls UpdateText, whose
            // BuildLayout reads RenderedText. In the reverse order, layout would use the previous
            // expansion.
            UpdateRenderedText();
            base.OnStateUpdate();
        }

        /// <summary>
        /// 文本渲染方法
        /// </summary>
        protected override void BuildLayout()
        {
            // Capacity follows RenderedText rather than Content, since layout here runs on the
            // expanded string. Unlike the plain version, this layout does no Shrink clipping.
            if (RenderedText.Length > Glyphs.GetCapacity())
            {
                Glyphs.SetCapacity(RenderedText.Length);
            }
            Data.TextLayoutEngine.LayoutRichText(Glyphs, Rect - Insets, RenderedText, Font, Alignment, Overflow, VerticalAlignment, LineSpacing, AutoSize);
        }

        public override int GetAttributeIndex(string a)
        {
            int b = AttributeNames.IndexOf(a);
            if (b >= 0)
            {
                // The single entry maps to 19, directly above TextElement's indices.
                return b + 19;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 19 && a < 20)
            {
                return AttributeNames.GetName(a - 19);
            }
            return base.GetAttributeName(a);
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch (a)
            {
                // Index 19 is handled without reading or writing anything, while
                // IsDefaultAttribute reports it as never default.
                case 19:
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch (a)
            {
                case 19:
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            switch (a)
            {
                case 19:
                    return false;
                default:
                    return base.IsDefaultAttribute(a);
            }
        }

        public override int GetAttributeCount()
        {
            // One past index 19.
            return 20;
        }

        /// <summary>
        /// 计算确定宽度下所需要的高度
        /// </summary>
        public override Geometry.Size GetPointAt(int a)
        {
            UpdateState();
            // Measurement uses the expanded text that is laid out, which the state update has just
            // rebuilt, not the raw content with its tokens.
            return Data.TextLayoutEngine.MeasureRichText(RenderedText, Font, LineSpacing, a, AutoSize); 
        }

        /// <summary>
        /// 计算确定宽度下所需要的尺寸
        /// 由于页边距的存在，此尺寸不一定能够完整显示文本
        /// </summary>
        public override Geometry.Size MeasureSize(int a)
        {
            UpdateState();
            // The same inset arithmetic as TextElement.MeasureSize, with the rich-text measurement
            // in place of the plain one.
            Geometry.Size b = Data.TextLayoutEngine.MeasureRichText(RenderedText, Font, LineSpacing, a - Insets.X1 - Insets.X2, AutoSize);
            b.X += Insets.X1 + Insets.X2;
            b.Y += Insets.Y1 + Insets.Y2;
            return b; 
        }

        /// <summary>
        /// 属性更新
        /// </summary>
        protected void UpdateRenderedText()
        {
            if (IsDirty(512u))
            { 
                // Each expansion gets a new stack seeded with Format. Document is passed as well
                // and can still be null if SetDocument has not been called or after Dispose.
                System.Collections.Generic.Stack<string> a = new System.Collections.Generic.Stack<string>();
                a.Push(Format);
                RenderedText = Hierarchy.LocalizationCatalog.Instance.ExpandTokens(Content, a, Document); 
            }
        }

        static RichTextElement()
        {
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(38076) }); 
        }
    }
}
