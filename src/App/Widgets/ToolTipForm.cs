/*
 * A dialog form that copies its source's caption text into the first rich text child it receives
 * and resizes itself to fit that text. WireChildEvents captures the child, and OnStateUpdate calls
 * SyncContent before the base update. SyncContent copies the caption, sets the form's extent from
 * the child's preferred size, then applies the form's local bounds to each widget it visits.
 * GetPreferredSize reports the child's extent once a child is captured. One extra attribute name
 * is added after the base class's attributes.
 */
using System;
using Data2;
using Geometry;
using Serialization;
using db;

namespace App.Widgets
{
    /// <summary>
    /// Tooltip form that takes its text from its source and sizes itself to it.
    /// </summary>
    public class ToolTipForm : DialogForm
    {
        public const string TypeName = "FlexToolTipForm";

        protected RichTextBlock TipContent;

        /// <summary>
        /// Passed as the argument to TipContent.GetPreferredSize in SyncContent; it starts at 1000
        /// here and in Expose, and OnAttached replaces it with the form's Width().
        /// </summary>
        protected int DelayMs;

        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.Get(39862) });

        public ToolTipForm()
        {
            DelayMs = 1000;
        }

        public override string GetTypeName()
        {
            return StringTable.Get(39828);
        }

        public override ICopyable Copy(ICopyable a)
        {
            return base.Copy(a);
        }

        public override void Dispose()
        {
            base.Dispose();
            TipContent = null;
        }

        public override void Expose()
        {
            base.Expose();
            DelayMs = 1000;
        }

        public override ICopyable Clone()
        {
            return new ToolTipForm().Copy(this);
        }

        protected override void WireChildEvents(Widget child)
        {
            base.WireChildEvents(child);
            // Only the first RichTextBlock child is kept; later ones leave TipContent unchanged.
            if (TipContent == null && child is RichTextBlock)
            {
                TipContent = child as RichTextBlock;
            }
        }

        public override void OnAttached()
        {
            base.OnAttached();
            DelayMs = Width();
        }

        protected override void OnStateUpdate()
        {
            // The base update runs after the new text and extent have been applied.
            SyncContent();
            base.OnStateUpdate();
        }

        public override Size GetPreferredSize()
        {
            if (TipContent != null)
            {
                return TipContent.Extent();
            }
            // Without a captured child the size comes from placement2.
            return placement2.GetSize();
        }

        public override int GetAttributeIndex(string name)
        {
            // The name table's entries come after the base class's attributes: a match at position
            // 0 maps to index 18, GetAttributeName(18) maps back to position 0, and a count of 19
            // covers indices 0 to 18.
            int index = attributeNames.IndexOf(name);
            if (index >= 0)
            {
                return index + 18;
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 18 && index < 19)
            {
                return attributeNames.GetName(index - 18);
            }
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 19;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            ToolTipFormAttribute attribute = (ToolTipFormAttribute)a;
            if (attribute == ToolTipFormAttribute.Content)
            {
                return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            ToolTipFormAttribute attribute = (ToolTipFormAttribute)a;
            if (attribute == ToolTipFormAttribute.Content)
            {
                return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            ToolTipFormAttribute attribute = (ToolTipFormAttribute)a;
            if (attribute == ToolTipFormAttribute.Content)
            {
                return true;
            }
            return base.IsDefaultAttribute(a);
        }

        protected void SyncContent()
        {
            // Runs only when flag 32768 is dirty, both the child and Source exist, and the caption
            // differs from the current text, so unchanged text causes no resize.
            if (IsDirty(32768u) && TipContent != null && Source != null && TipContent.Text != Source.GetCaption().Text)
            {
                TipContent.Text = Source.GetCaption().Text;
                TipContent.UpdateState();
                // The extent comes from the child laid out with DelayMs as its argument.
                SetExtent(TipContent.GetPreferredSize(DelayMs));
                // Visits the widget tree in preorder and gives each visited widget the form's new
                // local bounds through ApplyLocalBounds.
                this.ForEachNodePreorder<Widget>(ApplyLocalBounds);
            }
        }

        private void ApplyLocalBounds(Widget child)
        {
            child.SetBounds(LocalBounds());
        }
    }
}
