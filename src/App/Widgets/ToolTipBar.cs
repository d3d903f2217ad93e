/*
 * Lays a dialog bar across the display width and sizes it to a caption shown in its first rich
 * text child. WireChildEvents records that child, and each state update calls SyncContentText
 * before UpdateWorldState. When the dirty mask matches and both a module and a source exist, the
 * bar moves to the origin and takes the display-mode width. It then copies the source caption into
 * the child, sets its height to the laid-out text and gives the resulting extent to every widget
 * in its tree.
 */
namespace App.Widgets
{
    using System;
    using kn = ToolTipBarAttribute;
    using Data2;
    using global::Geometry;
    using Serialization;

    // 客户端提示栏控件
    public class ToolTipBar : DialogForm
    {
        public const string ToolTipBarName = "ToolTipBar";

        /// <summary>
        /// The first RichTextBlock child wired in; it is null before that and after Dispose.
        /// </summary>
        protected RichTextBlock Content;
        /// <summary>
        /// Compared and stored by the Text setter, which raises bit 32768. SyncContentText takes
        /// the shown text from Source's caption.
        /// </summary>
        protected String TextValue;

        private static readonly AttributeNameTable TypeAttributeSignature;

        public ToolTipBar()
        {
            TextValue = String.Empty;
        }

        public String Text
        {
            get
            {
                return TextValue;
            }
            set
            {
                if (TextValue != value)
                {
                    TextValue = value;
                    MarkDirty(32768u);
                }
            }
        }

        public override string GetTypeName()
        {
            return ToolTipBarName;
        }

        public override ICopyable Copy(ICopyable other)
        {
            return base.Copy(other);
        }

        public override void Dispose()
        {
            base.Dispose();
            Content = null;
        }

        public override void Expose()
        {
            base.Expose();
            TextValue = String.Empty;
        }

        public override ICopyable Clone()
        {
            return new ToolTipBar().Copy(this);
        }

        /// <summary>
        /// Only the first RichTextBlock child is kept; later ones are ignored while Content is set.
        /// </summary>
        protected override void WireChildEvents(Widget module)
        {
            base.WireChildEvents(module);
            if (null == Content && module is RichTextBlock)
            {
                Content = module as RichTextBlock;
            }
        }

        public override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnStateUpdate()
        {
            // The source text is synced before UpdateWorldState so that update already sees the new
            // size and extent.
            SyncContentText();
            UpdateWorldState();
        }

        /// <summary>
        /// Returns the extent that SyncContentText gave the child, or the placement size while no
        /// child exists.
        /// </summary>
        public override Size GetPreferredSize()
        {
            if (Content != null)
            {
                return Content.Extent();
            }
            return placement2.GetSize();
        }

        public override bool CanHitAt(Point point)
        {
            return base.CanHitAt(point);
        }

        public override int GetAttributeIndex(string key)
        {
            int index = TypeAttributeSignature.IndexOf(key);
            if (index >= 0)
            {
                return index + (int)kn.BeginResource;
            }
            return base.GetAttributeIndex(key);
        }

        public override string GetAttributeName(int key)
        {
            if ((int)kn.BeginResource <= key && key < (int)kn.Length)
            {
                return TypeAttributeSignature.GetName(key - (int)kn.BeginResource);
            }
            return base.GetAttributeName(key);
        }

        public override int GetAttributeCount()
        {
            return (int)kn.Length;
        }

        /// <summary>
        /// The text attribute is reported as handled without reading its value, GetAttribute writes
        /// nothing for it, and IsDefaultAttribute always reports it as default.
        /// </summary>
        public override bool SetAttribute(int key, AttributeReader value)
        {
            kn eKey = (kn)key;
            switch (eKey)
            {
                case kn.Text:
                    return true;

                default:
                    return base.SetAttribute(key, value);
            }
        }

        public override bool GetAttribute(int key, AttributeWriter value)
        {
            kn eKey = (kn)key;
            switch (eKey)
            {
                case kn.Text:
                    return true;

                default:
                    return base.GetAttribute(key, value);
            }
        }

        public override bool IsDefaultAttribute(int key)
        {
            kn eKey = (kn)key;
            switch (eKey)
            {
                case kn.Text:
                    return true;

                default:
                    return base.IsDefaultAttribute(key);
            }
        }

        protected void SyncContentText()
        {
            Elements.Element element = Module;
            // The mask 36737 is 32768 + 2048 + 1024 + 512 + 256 + 128 + 1, so it contains the Text
            // setter's bit and bit 256. With no module or no source the bar keeps its previous
            // geometry.
            if (IsDirty(36737u) && element != null && Source != null)
            {
                SetPosition(Point.Zero);
                SetWidth(element.GetDisplayMode().GetX());
                // The text is re-measured on every such update, not only when it differs, since a
                // new width (a display-mode change) changes its height and the children's extent.
                if (Content != null)
                {
                    Content.Text = Source.GetCaption().Text;
                    Content.UpdateState();
                    // The height is the text's preferred height at the width just set, so the
                    // width must be set first; afterwards the width is set again from the display
                    // mode.
                    SetHeight(Content.GetPreferredSize(Width()).GetY());
                    SetWidth(element.GetDisplayMode().GetX());
                    ForEachNodePreorder<Widget>(ApplyExtent);
                }
            }
        }

        /// <summary>
        /// Gives each visited widget the bar's full extent.
        /// </summary>
        private void ApplyExtent(Widget child)
        {
            child.SetExtent(Extent());
        }

        static ToolTipBar()
        {
            TypeAttributeSignature = new AttributeNameTable(new string[] { db.StringTable.pae(6598) });
        }
    }
}
