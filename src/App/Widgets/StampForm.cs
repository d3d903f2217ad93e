/*
 * Draws the page module that follows this one in WindowManager onto a texture and shows it as an
 * overlay whose alpha a Switch fades. BindStampForm copies that module's bounds, renders it into
 * StampTexture and marks a dirty bit. ApplyRenderChanges, run from OnStateUpdate, then rebuilds
 * StampSprite and StampDrawable for OnDraw. Switch value changes set a white wire color with that
 * alpha, applied as the blend color. Opening turns the switch on and calls CloseCurtain when it
 * ends visible; pausing turns it off and calls ResetCurtain when it ends invisible.
 */
namespace App.Widgets
{
    using Geometry = global::Geometry;
    /// <summary>
    /// 印章表单。将下一个页面模块绘制到纹理上，并以淡入淡出的方式覆盖在屏幕上。
    /// </summary>
    public class StampForm : CurtainForm
    {
        public const string StampFormName = "StampForm";

        /// <summary>
        /// 控制淡入淡出的开关。
        /// </summary>
        protected Components.Switch StampFader = new Components.Switch();

        /// <summary>
        /// Passed to TurnOn and TurnOff. It is serialized, with a default of 1.0.
        /// </summary>
        protected float StampScale;

        protected Geometry.Rect2 StampBlendMode;

        /// <summary>
        /// 纹章纹理。
        /// </summary>
        protected Core2.Element StampTexture;

        /// <summary>
        /// 原始的纹章层。
        /// </summary>
        protected Geometry2.ClipRegion StampSprite;

        /// <summary>
        /// 最终合成的纹章层。
        /// </summary>
        protected Geometry2.ClipRegion StampDrawable;

        /// <summary>
        /// Single table name. GetAttributeIndex also accepts one extra name for the same slot.
        /// </summary>
        private readonly static Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.Get(24922) });

        public StampForm()
        {
            this.StampScale = 1.0f;
            this.StampBlendMode = Geometry.Rect2.Empty;
            this.StampSprite = new Geometry2.ClipRegion();
            this.StampDrawable = new Geometry2.ClipRegion();
        }

        public float GetStampScale()
        {
            return this.StampScale;
        }

        public void SetStampScale(float a)
        {
            this.StampScale = a;
        }

        public override string GetFormSubtype()
        {
            return db.StringTable.Get(24864);
        }

        /// <summary>
        /// The texture is disposed only if one was created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.StampFader.Dispose();
            if (this.StampTexture != null)
            {
                this.StampTexture.Dispose();
            }
        }

        /// <summary>
        /// The switch is initialized before its handlers are attached.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            this.StampScale = 1.0f;
            this.StampFader.Initialize();
            this.StampFader.ValueChanged += this.HandleFaderStart;
            this.StampFader.Finished += this.HandleFaderEnd;
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            StampForm b = a as StampForm;
            if (b != null)
            {
                this.StampScale = b.StampScale;
            }

            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new StampForm().Copy(this);
        }

        /// <summary>
        /// Nothing is drawn until a texture has been bound and composed into StampDrawable.
        /// </summary>
        protected override void OnDraw(Core2.ShapeRenderer a)
        {

            // 绘制纹章图像
            if (!this.StampDrawable.IsEmpty() && this.StampDrawable.GetViewport() != null)
            {
                a.SetFill(Core2.BlendState.Default);
                a.SetStroke(Core2.DrawMode.Default);
                a.DrawItem(this.StampDrawable);
            }
        }

        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
            this.StampFader.Advance(a);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            this.ApplyRenderChanges();
        }

        public override int GetAttributeIndex(string a)
        {
            int index = StampForm.AttributeNames.IndexOf(a);
            if (index >= 0)
            {
                return index + (int)StampFormAttribute.value_count;
            }

            // This extra name lies outside the table and resolves to value_strength_scale. It is
            // checked after the table and before the base lookup.
            if (a == db.StringTable.Get(24886))
            {
                return (int)StampFormAttribute.value_strength_scale;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= (int)StampFormAttribute.value_count && a < (int)StampFormAttribute.count)
            {
                return StampForm.AttributeNames.GetName(a - (int)StampFormAttribute.value_count);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int)StampFormAttribute.count;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            StampFormAttribute at = (StampFormAttribute)a;
            switch (at)
            {
                case StampFormAttribute.value_strength_scale: this.StampScale = Serialization.ReaderExtensions.ReadSingle(b); return true;
                default: return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            StampFormAttribute at = (StampFormAttribute)a;
            switch (at)
            {
                case StampFormAttribute.value_strength_scale: b.Write(this.StampScale); return true;
                default: return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            StampFormAttribute at = (StampFormAttribute)a;
            switch (at)
            {
                case StampFormAttribute.value_strength_scale: return this.StampScale.Equals(1.0f);
                default: return base.IsDefaultAttribute(a);
            }
        }

        /// <summary>
        /// The stamp source is the window after this form's module. Example: a module at index 2
        /// binds window 3. Without the module, or when it is the last window, this returns false
        /// without calling the base.
        /// </summary>
        public override bool TryOpenCurtain()
        {
            int index = WindowManager.Instance.IndexOfWindow((PageModule)this.Module);
            if (index < 0)
            {
                return false;
            }

            PageModule module = WindowManager.Instance.GetWindowAt(index + 1);
            if (module == null)
            {
                return false;
            }

            this.BindStampForm(module);
            // The stamp starts fully transparent. The switch is then snapped off and turned on
            // toward visible.
            this.SetWireColor(Core2.Color2.Transparent);
            this.UpdateState();

            this.StampFader.SnapOff();
            this.StampFader.TurnOn(this.StampScale);

            return base.TryOpenCurtain();
        }

        public override bool TryPauseCurtain()
        {
            // Pausing while still Opening does not rebind anything; it only asks the switch to
            // turn off.
            if (this.State == CurtainState.Opening)
            {

                // 播放时等待隐藏淡化效果完成。
                if (this.StampFader.TurnOff())
                {
                    return base.TryPauseCurtain();
                }

                // A value of exactly 0 resets the curtain immediately and reports success. Any
                // other value returns false and changes nothing.
                if (this.StampFader.Value.Equals(0f))
                {
                    this.ResetCurtain();
                    return true;
                }

                return false;
            }

            int index = WindowManager.Instance.IndexOfWindow((PageModule)this.Module);
            if (index < 0)
            {
                return false;
            }

            PageModule module = WindowManager.Instance.GetWindowAt(index + 1);
            if (module == null)
            {
                return false;
            }

            // When not Opening, the next window is rebound and shown at full white. The switch is
            // snapped on, then turned off.
            this.BindStampForm(module);
            this.SetWireColor(Core2.Color2.White);
            this.UpdateState();

            this.StampFader.SnapOn();
            this.StampFader.TurnOff(this.StampScale);

            return base.TryPauseCurtain();
        }

        /// <summary>
        /// Each dirty mask drives one step, and the steps run in order so StampSprite has current
        /// corners and viewport before being copied. The mask 0x4F81 includes the 0x100 and 0x4000
        /// bits tested above.
        /// </summary>
        protected void ApplyRenderChanges()
        {
            if (this.IsDirty(0x100u))
            {
                this.StampSprite.SetCorners(this.LocalBounds());
            }

            if (this.IsDirty(0x4000u))
            {
                this.StampSprite.SetViewport(this.StampTexture);
                this.StampDrawable.SetViewport(this.StampTexture);
                this.StampSprite.SetBox(Geometry.Bounds.Unit);
                this.StampDrawable.SetBox(Geometry.Bounds.Unit);
            }

            if (this.IsDirty(0x4F81u))
            {
                // The composed layer is rebuilt from the sprite, then moved to the absolute
                // position and clipped to the content bounds.
                this.StampDrawable.CopyFrom(this.StampSprite);
                this.StampDrawable.Offset(this.AbsolutePosition());
                this.StampDrawable.ClipTo(this.ContentBounds());
            }

            if (this.IsDirty(0x4u))
            {
                // The wire color set by the switch handlers is applied as the blend mode on both
                // layers.
                this.StampSprite.SetBlendMode(this.wireColor);
                this.StampDrawable.SetBlendMode(this.wireColor);
            }
        }

        /// <summary>
        ///  将页面模块绘制到纹章纹理上。
        /// </summary>
        public bool BindStampForm(PageModule a)
        {
            // The module is flushed before drawing, and any previous texture is disposed before a
            // new one is allocated.
            a.Flush();
            if (this.StampTexture != null)
            {
                this.StampTexture.Dispose();
            }

            // Bounds are set before the surface is sized from Width() and Height(), so its size
            // follows the bound form.
            this.SetBounds(a.Form.Bounds());
            this.SetClickThrough(a.Form.IsClickThrough());
            this.StampTexture = Core2.SurfaceManager.Instance.LoadAt(this.Width(), this.Height());
            if (this.StampTexture == null || !this.StampTexture.IsValid)
            {
                // On failure StampTexture is left null and false is returned.
                this.StampTexture = null;
                return false;
            }

            Core2.ShapeRenderer drawer = Core.ApplicationManager.Instance.GetRenderer();
            // The renderer's previous transform flag is kept in hide and restored after drawing.
            bool hide = drawer.IsUseTransform();
            drawer.SetUseTransform(true);
            // Example: a form at (100, 50) gives a translation of (-100, -50), which places its
            // top-left corner at the texture origin.
            drawer.GetTransform().SetTranslation(-a.Form.Position());

            // When ApplySurface returns false nothing is drawn, but the method still returns true.
            if (drawer.ApplySurface(this.StampTexture as Core2.ContextBase))
            {
                a.Draw(drawer);
                drawer.OnBeginDraw();
            }

            drawer.SetUseTransform(hide);
            // Marks the bit ApplyRenderChanges tests to rebind both viewports to the new texture.
            this.MarkDirty(0x4000u);
            return true;
        }

        protected void HandleFaderStart(Components.Switch a)
        {
            // Example: a switch value of 0.5 gives white at half alpha.
            this.SetWireColor(new Core2.Color2(1.0f, 1.0f, 1.0f, a.Value));
        }

        protected void HandleFaderEnd(Components.Switch a)
        {
            // Only the invisible and visible end states act; any other state is ignored.
            switch (a.State)
            {
                case Components.Switch.TimelineState.value_invisible: this.ResetCurtain(); break;
                case Components.Switch.TimelineState.value_visible: this.CloseCurtain(); break;
            }
        }
    }
}
