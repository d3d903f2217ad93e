/*
 * Shows a fixed picture of another page. LoadDocument renders a PageModule into an offscreen
 * Presentation element sized to this form, and OnDraw draws that picture through the Surface clip
 * region. ApplyDirtyFlags runs on every state update and keeps Buffer and Surface matched to the
 * form's bounds, position, presentation and color as its dirty bits demand. Attribute handling
 * follows the CurtainForm pattern, with its own single name at index 16.
 */
using Core;
using Core2;
using Data2;
using Geometry;
using Geometry2;
using Serialization;

namespace App.Widgets
{
    using Geometry = global::Geometry;
    public class ImpressForm : CurtainForm
    {
        public ImpressForm()
        {
            this.Layout = Rect2.Empty;
            this.Buffer = new ClipRegion();
            this.Surface = new ClipRegion();
        }

        public override string GetFormSubtype()
        {
            return db.StringTable.Decode(1918);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Releases the previous picture; LoadDocument does the same before replacing it.
            if (this.Presentation != null)
            {
                this.Presentation.Dispose();
            }
        }

        public override ICopyable Copy(ICopyable a)
        {
            return base.Copy(a);
        }

        public override ICopyable Clone()
        {
            return new ImpressForm().Copy(this);
        }

        protected override void OnDraw(ShapeRenderer a)
        {
            // Nothing is drawn until a LoadDocument call has bound a viewport to Surface and a
            // state update has filled it.
            if (!this.Surface.IsEmpty() && this.Surface.GetViewport() != null)
            {
                a.SetFill(BlendState.Default);
                a.SetStroke(DrawMode.Default);
                a.DrawItem(this.Surface);
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            this.ApplyDirtyFlags();
        }

        public override int GetAttributeIndex(string a)
        {
            int num = ImpressForm.AttributeNames.IndexOf(a);
            if (num >= 0)
            {
                return num + 16;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // Index 16 resolves to this class's own name before CurtainForm's check is reached, so
            // CurtainForm's name for that index is never returned through this override.
            if (a >= 16 && a < 17)
            {
                return ImpressForm.AttributeNames.GetName(a - 16);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 17;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            ImpressAttribute attribute = (ImpressAttribute)a;
            if (attribute == ImpressAttribute.TransitionIn)
            {
                return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            ImpressAttribute attribute = (ImpressAttribute)a;
            if (attribute == ImpressAttribute.TransitionIn)
            {
                return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            ImpressAttribute attribute = (ImpressAttribute)a;
            if (attribute == ImpressAttribute.TransitionIn)
            {
                return true;
            }
            return base.IsDefaultAttribute(a);
        }

        /// <summary>
        /// The steps run in a fixed order: Buffer gets its corners and viewport first, then Surface
        /// is copied from Buffer, shifted to the absolute position and clipped to the content
        /// bounds. The mask 20353 is 16384 + 2048 + 1024 + 512 + 256 + 128 + 1, so it contains both
        /// bits handled above along with others.
        /// </summary>
        protected void ApplyDirtyFlags()
        {
            if (base.IsDirty(256u))
            {
                this.Buffer.SetCorners(base.LocalBounds());
            }
            if (base.IsDirty(16384u))
            {
                this.Buffer.SetViewport(this.Presentation);
                this.Surface.SetViewport(this.Presentation);
                this.Buffer.SetBox(Geometry.Bounds.Empty);
                this.Surface.SetBox(Geometry.Bounds.Empty);
            }
            if (base.IsDirty(20353u))
            {
                this.Surface.CopyFrom(this.Buffer);
                this.Surface.Offset(base.AbsolutePosition());
                this.Surface.ClipTo(base.ContentBounds());
            }
            if (base.IsDirty(4u))
            {
                this.Buffer.SetBlendMode(this.wireColor);
                this.Surface.SetBlendMode(this.wireColor);
            }
        }

        /// <summary>
        /// Returns false and leaves Presentation null when the surface cannot be created. By then
        /// the bounds and click-through from the source form have already been applied.
        /// </summary>
        public bool LoadDocument(PageModule a)
        {
            a.Flush();
            if (this.Presentation != null)
            {
                this.Presentation.Dispose();
            }
            base.SetBounds(a.Form.Bounds());
            base.SetClickThrough(a.Form.IsClickThrough());
            // The surface is sized to this form's width and height as they stand after SetBounds
            // above.
            this.Presentation = SurfaceManager.Instance.LoadAt(base.Width(), base.Height());
            if (this.Presentation == null || !this.Presentation.IsValid)
            {
                this.Presentation = null;
                return false;
            }
            ShapeRenderer renderer = ApplicationManager.Instance.GetRenderer();
            // The page is drawn shifted by minus its position: for a form at (120, 40) the draw is
            // offset by (-120, -40). The opposite translation and the saved UseTransform flag are
            // applied afterwards to the shared renderer.
            bool flag = renderer.IsUseTransform();
            renderer.SetUseTransform(true);
            renderer.GetTransform().Translate((Vector22)(-a.Form.Position()));
            if (renderer.ApplySurface(this.Presentation as ContextBase))
            {
                a.Draw(renderer);
                renderer.OnBeginDraw();
            }
            renderer.GetTransform().Translate((Vector22)a.Form.Position());
            renderer.SetUseTransform(flag);
            // Marking bit 16384 makes the next ApplyDirtyFlags bind the new presentation to Buffer
            // and Surface.
            base.MarkDirty(16384u);
            return true;
        }

        public const string ImpressFormName = "ImpressForm";

        protected Rect2 Layout;

        protected Element Presentation;

        protected ClipRegion Buffer;

        protected ClipRegion Surface;

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            db.StringTable.Decode(1944)
        });
    }
}
