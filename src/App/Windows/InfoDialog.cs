/*
 * Shows a text dialog whose height follows its content and which closes when a button with a
 * particular key is clicked. WireChildEvents picks up a header, a RichTextBlock and a FlowLayout
 * by key. SetText puts text into the block and marks a dirty bit, and the next OnStateUpdate sizes
 * the block and the layout to their preferred heights and matches the header to the layout.
 * OpenWithText opens the window and fills in its text in one call.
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
    public class InfoDialog : FormWidget
    {
        public const string ElementName = "InfoDialog";

        /// <summary>
        /// Each of these stays null until a child with the matching key is wired, and Content and
        /// Layout also stay null when that child has a different type.
        /// </summary>
        protected RichTextBlock Content;
        protected FlowLayout Layout;

        protected Widget Header;
        
        private static readonly AttributeNameTable AttributeNames;

        public InfoDialog()
        {
        }
        
        public override string GetFormSubtype()
        {
            return StringTable.pae(73360);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Only Content is dropped here; Header and Layout keep their references.
            Content = null;
        }

        public override ICopyable Clone()
        {
            return new InfoDialog().Copy(this);
        }

        protected override void WireChildEvents(Widget child)
        {
            string controlName;
            base.WireChildEvents(child);
            #region
            controlName = child.GetKey();
            if (null != controlName)
            {
                if (controlName == StringTable.pae(73384))
                {
                    // Header accepts any widget type, while the other two need a specific type.
                    Header = child;
                }
                else if (controlName == StringTable.pae(73396))
                {
                    Content = child as RichTextBlock;
                }
                else if (controlName == StringTable.pae(73408))
                {
                    Layout = child as FlowLayout;
                }
            }
            #endregion
        }

        protected override void OnStateUpdate()
        {
            #region
            // Heights are settled before the base update runs.
            ApplyState();
            base.OnStateUpdate();
            #endregion
        }
        
        public override Size GetPreferredSize()
        {
            if (null != Content)
                return Content.GetPreferredSize();
            return base.GetPreferredSize();
        }

        protected override void OnChildClicked(ButtonControl button, ButtonEventKind kind, DragArgs args)
        {
            ButtonEventKind type;
            base.OnChildClicked(button, kind, args);
            #region
            type = kind;
            // Only Click events act; other event kinds from the same button are ignored.
            if (type == ButtonEventKind.Click)
            {
                string name = button.GetKey();
                if (name == StringTable.pae(73430))
                {
                    // 关闭
                    WindowManager.Instance.CloseWindow(StringTable.pae(73456));
                }
            }
            #endregion
        }
        
        public override string GetAttributeName(int index)
        {
            // Index 16 is the only local attribute and reads entry 0 of the name table.
            if (index >= 16 && index < 17)
                return AttributeNames.GetName(index - 16);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 17;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            var type = (InfoDialogAttribute)index;
            #region
            // The reserved attribute reads nothing, GetAttribute writes nothing for it, and
            // IsDefaultAttribute reports it as default.
            if (type == InfoDialogAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            var type = (InfoDialogAttribute)index;
            #region
            if (type == InfoDialogAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var type = (InfoDialogAttribute)index;
            #region
            if (type == InfoDialogAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.IsDefaultAttribute(index);
        }

        protected void ApplyState()
        {
            // Nothing is resized until SetText has marked the dirty bit.
            if (IsDirty(16384u))
            {
                if (null != Content)
                {
                    Content.SetHeight(Content.GetPreferredSize().GetY());
                }
                if (null != Layout)
                {
                    // The header height is tied to the layout rather than the text block, and is
                    // set only when the layout exists; for example, a preferred Y of 120 gives
                    // both the layout and the header a height of 120.
                    Layout.SetHeight(Layout.GetPreferredSize().GetY());
                    if (null != Header)
                        Header.SetHeight(Layout.Height());
                }
            }
        }

        public void SetText(string text)
        {
            if (null != Content)
            {
                Content.SetTextFormat(text);
                // The dirty bit is marked only when Content exists, so a dialog without a text
                // block never resizes.
                MarkDirty(16384u);
            }
        }

        public static InfoDialog OpenWithText(string text)
        {
            PageModule tag = WindowManager.Instance.OpenWindow<InfoDialog>(StringTable.pae(73480));
            if (null == tag)
            {
                return null;
            }
            // This is a direct cast, so a form of another type throws InvalidCastException, while
            // a failed open returns null above.
            var instance = (InfoDialog)tag.Form;
            instance.SetText(text);
            return instance;
        }

        public static void Show()
        {
            // Closes the window named by this table string through WindowManager.
            WindowManager.Instance.CloseWindow(StringTable.pae(73504));
        }

        static InfoDialog()
        {
            AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(73528) });
        }
    }
}
