/*
 * A closable message box whose text lives in a child RichTextBlock that is found by key while
 * children are wired. The Text property and GetText/SetText reach that block; until it is wired
 * they return an empty string or drop the value. A Click from the child button with a matching key
 * closes the window through WindowManager. The class adds one reserved attribute at index 16,
 * which is accepted without touching any data, and every other index is passed to FormWidget.
 */
using Components;
using Containers;
using Geometry;
using Serialization;
using App.Widgets;
using Serialization2;
using Data2;
using db;

namespace App.Windows
{
    /// <summary>
    /// Closable message box that shows formatted text.
    /// </summary>
    public class MessageDialog : FormWidget
    {
        public const string ElementName = "MessageDialog";

        /// <summary>
        /// This field is set in WireChildEvents only when the child with the matching key is a
        /// RichTextBlock, and Dispose clears it, so every accessor checks it for null.
        /// </summary>
        protected RichTextBlock Content;
        
        /// <summary>
        /// The static constructor fills this table once, and its single entry is reached as overall
        /// attribute index 16.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames;

        public MessageDialog()
        {
        }

        public string Text
        {
            // Returns an empty string instead of null while no text block is wired.
            get { return null == Content ? string.Empty : Content.Text; }
            // The setter writes Content.Text, while SetText writes the text format, so the two
            // setters are not interchangeable.
            set { if (null != Content) Content.Text = value; }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetText()
        {
            // Text returns the block's text, while GetText returns its text format.
            return null == Content ? string.Empty : Content.GetTextFormat();
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetText(string value)
        {
            // Without a text block the value is dropped.
            if (null != Content)
                Content.SetTextFormat(value);
        }
        
        public override string GetFormSubtype()
        {
            return StringTable.pae(73868);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The reference is cleared after the base dispose, so Text and GetText return an empty
            // string from then on.
            Content = null;
        }

        /// <summary>
        /// This class copies no fields of its own, so Content is not carried over to the target by
        /// this override.
        /// </summary>
        public override ICopyable Copy(ICopyable source)
        {
            return base.Copy(source);
        }

        public override ICopyable Clone()
        {
            // The clone's Content stays null until its own children are wired, because Copy here
            // does not set it.
            return new MessageDialog().Copy(this);
        }

        protected override void WireChildEvents(Widget child)
        {
            string controlName;
            // The base wiring runs first, and a child without a key is then skipped.
            base.WireChildEvents(child);
            #region
            controlName = child.GetKey();
            if (null != controlName)
            {
                if (controlName == StringTable.pae(73898))
                {
                    // If the keyed child is not a RichTextBlock, the cast yields null and the text
                    // accessors behave as though no block exists.
                    Content = child as RichTextBlock;
                }
            }
            #endregion
        }

        protected override void OnChildClicked(ButtonControl button, ButtonEventKind kind, DragArgs args)
        {
            ButtonEventKind type;
            // The base handler sees every event kind, but only a Click from the button with the
            // matching key closes the window.
            base.OnChildClicked(button, kind, args);
            #region
            type = kind;
            if (type == ButtonEventKind.Click)
            {
                string name = button.GetKey();
                if (name == StringTable.pae(73910))
                {
                    // 关闭
                    WindowManager.Instance.CloseWindow(StringTable.pae(73930));
                }
            }
            #endregion
        }
      
        /// <summary>
        /// This override only forwards to the base handler.
        /// </summary>
        protected override void OnChildTimeline(CheckBox checkBox, ControlEventKind kind)
        {
            base.OnChildTimeline(checkBox, kind);
        }

        /// <summary>
        /// This override only forwards to the base handler.
        /// </summary>
        protected override void OnChildEnter(Slider slider, PropertyEventKind kind)
        {
            base.OnChildEnter(slider, kind);
        }
      
        public override string GetAttributeName(int index)
        {
            // Index 16 is this class's only attribute; lower indices belong to the base form.
            if (index >= 16 && index < 17)
                return AttributeNames.GetName(index - 16);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            // A count of 17 covers indices 0 to 16, and the last of them is this class's reserved
            // entry.
            return 17;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            var type = (MessageDialogAttribute)index;
            #region
            // The reserved attribute is accepted and ignored, so stored data containing it still
            // loads.
            if (type == MessageDialogAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            var type = (MessageDialogAttribute)index;
            #region
            if (type == MessageDialogAttribute.Reserved)
            {
                // No value is written for the reserved attribute, yet it is still reported as
                // handled.
                return true;
            }
            #endregion
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var type = (MessageDialogAttribute)index;
            #region
            if (type == MessageDialogAttribute.Reserved)
            {
                // The reserved attribute always counts as default, which matches GetAttribute
                // writing nothing for it.
                return true;
            }
            #endregion
            return base.IsDefaultAttribute(index);
        }

        static MessageDialog()
        {
            // The single name sits at local index 0, and GetAttributeName maps index 16 to it.
            AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(73960) });
        }
    }
}
