/*
 * Covers the form with a solid color whose alpha a Fader animates. TryOpenCurtain sets alpha to 0
 * and schedules the fade, and HandleShadowProgress raises alpha with progress while Opening. When
 * the fade completes, HandleShadowFinished sets the color opaque and calls CloseCurtain.
 * TryPauseCurtain starts from full alpha, the fade lowers it while Closing, and completion clears
 * it and calls ResetCurtain. OnUpdate drives the fader and OnDraw paints the color.
 */
namespace App.Widgets
{
    /// <summary>
    /// 投影表单。在表单区域绘制一个通过透明度淡入淡出的颜色层。
    /// </summary>
    public class ShadowForm : CurtainForm
    {
        public const string ShadowFormName = "ShadowForm";

        /// <summary>
        /// 投影淡化处理器。
        /// </summary>
        protected Components.Fader ShadowEffect = new Components.Fader();

        /// <summary>
        /// Passed to Fader.Play for both fades. It is the only serialized attribute here, with a
        /// default of 1.0.
        /// </summary>
        protected float ShadowOpacity;

        /// <summary>
        /// 投影的颜色。采用alpha值来控制淡化进度。
        /// </summary>
        protected Core2.Color2 ShadowColor;

        private readonly static Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.Get(25182) });

        /// <summary>
        /// The color starts black, and afterwards only its alpha is changed.
        /// </summary>
        public ShadowForm()
        {
            this.ShadowOpacity = 1.0f;
            this.ShadowColor = Core2.Color2.Black;
        }

        public float GetShadowOpacity()
        {
            return this.ShadowOpacity;
        }

        public void SetShadowOpacity(float a)
        {
            this.ShadowOpacity = a;
        }

        public override string GetFormSubtype()
        {
            return db.StringTable.Get(25158);
        }

        public override void Dispose()
        {
            base.Dispose();
            this.ShadowEffect.Dispose();
        }

        /// <summary>
        /// The fader handlers are attached here, so HandleShadowProgress and HandleShadowFinished
        /// run only after Expose.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            this.ShadowOpacity = 1.0f;
            this.ShadowEffect.Updated += this.HandleShadowProgress;
            this.ShadowEffect.Stopped += this.HandleShadowFinished;
        }

        /// <summary>
        /// Only the opacity is copied from another ShadowForm; base.Copy runs for every source.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            ShadowForm b = a as ShadowForm;
            if (b != null)
            {
                this.ShadowOpacity = b.ShadowOpacity;
            }

            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new ShadowForm().Copy(this);
        }

        /// <summary>
        /// The rectangle is filled after the base drawing, over the absolute bounds, so at alpha
        /// 255 it covers what the base drew.
        /// </summary>
        protected override void OnDraw(Core2.ShapeRenderer a)
        {
            base.OnDraw(a);
            a.SetFill(Core2.BlendState.Default);
            a.SetStroke(Core2.DrawMode.Default);
            a.DrawFilledRect(this.AbsoluteBounds(), this.ShadowColor);
        }

        /// <summary>
        /// The frame delta is forwarded so the fader advances with the form's updates.
        /// </summary>
        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
            this.ShadowEffect.Update(a);
        }

        public override int GetAttributeIndex(string a)
        {
            int index = ShadowForm.AttributeNames.IndexOf(a);
            if (index >= 0)
            {
                return index + (int)ShadowFormAttribute.value_count;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= (int)ShadowFormAttribute.value_count && a < (int)ShadowFormAttribute.count)
            {
                return ShadowForm.AttributeNames.GetName(a - (int)ShadowFormAttribute.value_count);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int)ShadowFormAttribute.count;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            ShadowFormAttribute at = (ShadowFormAttribute)a;
            switch (at)
            {
                case ShadowFormAttribute.value_strength: this.ShadowOpacity = Serialization.ReaderExtensions.ReadSingle(b); return true;
                default: return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            ShadowFormAttribute at = (ShadowFormAttribute)a;
            switch (at)
            {
                case ShadowFormAttribute.value_strength: b.Write(this.ShadowOpacity); return true;
                default: return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            ShadowFormAttribute at = (ShadowFormAttribute)a;
            switch (at)
            {
                // Default means exactly 1.0f, the value the constructor and Expose set.
                case ShadowFormAttribute.value_strength: return this.ShadowOpacity.Equals(1.0f);
                default: return base.IsDefaultAttribute(a);
            }
        }

        /// <summary>
        /// Alpha is set to 0 so the layer is transparent until progress events arrive. The fade
        /// itself is started through the scheduler.
        /// </summary>
        public override bool TryOpenCurtain()
        {
            this.ShadowColor.AlphaByte = 0;
            Components.ActionScheduler.Instance.Schedule(new System.Action(this.StartFadeIn));
            return base.TryOpenCurtain();
        }

        public override bool TryPauseCurtain()
        {
            this.ShadowColor.AlphaByte = 255;
            Components.ActionScheduler.Instance.Schedule(new System.Action(this.StartFadeOut));
            return base.TryPauseCurtain();
        }

        /// <summary>
        /// The final alpha is set explicitly, so the layer ends fully opaque after opening and
        /// fully clear after closing, whatever the last progress value was.
        /// </summary>
        protected void HandleShadowFinished(Components.Fader a)
        {
            switch (this.GetState())
            {
                case CurtainState.Opening:
                    this.ShadowColor.AlphaByte = 255;
                    this.CloseCurtain();
                    break;

                case CurtainState.Closing:
                    this.ShadowColor.AlphaByte = 0;
                    this.ResetCurtain();
                    break;
            }
        }

        /// <summary>
        /// Example: progress 0.25 gives an alpha fraction of 0.25 while Opening and 0.75 while
        /// Closing. Any other state leaves the color unchanged.
        /// </summary>
        protected void HandleShadowProgress(Components.Fader a)
        {
            switch (this.GetState())
            {
                case CurtainState.Opening:
                    this.ShadowColor.AlphaFraction(a.GetProgress());
                    break;

                case CurtainState.Closing:
                    this.ShadowColor.AlphaFraction(1.0f - a.GetProgress());
                    break;
            }
        }

        /// <summary>
        /// Both fades call Play the same way; the direction comes only from the state that
        /// HandleShadowProgress reads.
        /// </summary>
        private void StartFadeIn()
        {
            this.ShadowEffect.Play(this.ShadowOpacity);
        }

        private void StartFadeOut()
        {
            this.ShadowEffect.Play(this.ShadowOpacity);
        }
    }
}
