/*
 * Shows a help text panel for a set time. Display opens the window, places it below a SkipPanel
 * when one is open, sets the text and starts the Fader; when the Fader raises Stopped, the panel
 * closes its own window. The text lives in a RichTextBlock child found by key in WireChildEvents.
 * Setting text marks a dirty bit, and the next OnStateUpdate resizes that child, the panel and
 * every child to the text's preferred height. OnUpdate drives the Fader each frame, and Expose
 * wires Stopped to OnFadeComplete.
 */
using App.Drawing;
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
    public class HelpPanel : FormWidget
    {
        public const string ElementName = "HelpPanel";

        /// <summary>
        /// Null until WireChildEvents finds the matching child, and also null if that child is not
        /// a RichTextBlock; every use checks for null first.
        /// </summary>
        protected RichTextBlock Content;
        
        protected Fader Fader = new Fader();
        
        private static readonly AttributeNameTable AttributeNames;

        public HelpPanel()
        {
        }
        
        public override string GetFormSubtype()
        {
            return StringTable.pae(73548);
        }

        public override void Dispose()
        {
            base.Dispose();
            Content = null;
            #region
            Fader.Dispose();
            #endregion
        }

        public override void Expose()
        {
            base.Expose();
            #region
            Fader.Expose();

            // Subscribed after Fader.Expose; without this handler the fade would end without the
            // window closing.
            Fader.Stopped += OnFadeComplete;
            #endregion
        }

        public override ICopyable Clone()
        {
            return new HelpPanel().Copy(this);
        }

        protected override void WireChildEvents(Widget child)
        {
            string controlName;
            base.WireChildEvents(child);
            #region
            controlName = child.GetKey();
            if (null != controlName)
            {
                if (controlName == StringTable.pae(73570))
                {
                    // The as cast leaves Content null when the child with this key is of another
                    // type.
                    Content = child as RichTextBlock;
                }
            }
            #endregion
        }
        
        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);
            #region
            // The fader advances only here, so a panel that gets no updates never reaches Stopped.
            Fader.Update(dt);
            #endregion
        }
        
        protected override void OnStateUpdate()
        {
            #region
            // ApplyState runs before the base update so that heights are set first.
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
        
        public override string GetAttributeName(int index)
        {
            // Only index 16 is local; it maps to entry 0 of the table, and GetAttributeCount
            // reports 17 in total.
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
            var type = (HelpPanelAttribute)index;
            #region
            // The reserved attribute is accepted without reading anything; GetAttribute reports it
            // handled without writing, and IsDefaultAttribute calls it default.
            if (type == HelpPanelAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            var type = (HelpPanelAttribute)index;
            #region
            if (type == HelpPanelAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var type = (HelpPanelAttribute)index;
            #region
            if (type == HelpPanelAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.IsDefaultAttribute(index);
        }

        protected void ApplyState()
        {
            // Resizing needs both the dirty bit set by SetTextAndFade and a Content child.
            if (IsDirty(16384u) && null != Content)
            {
                // The text block's height becomes its preferred Y, the panel copies that height,
                // and then each child gets the panel height; for a preferred Y of 48, all of them
                // end at 48.
                Content.SetHeight(Content.GetPreferredSize().GetY());
                SetHeight(Content.Height());
                this.ForEachChild((Widget child) => { child.SetHeight(Height()); });
            }
        }
        
        public void SetTextAndFade(string text, float duration)
        {
            if (null != Content)
            {
                Content.SetTextFormat(text);
                MarkDirty(16384u);
            }
            // The fade starts even when there is no Content, so the window still closes after the
            // duration.
            Fader.Play(duration);
        }
        
        protected void OnFadeComplete(Fader fader)
        {
            WindowManager.Instance.CloseWindow(StringTable.pae(73582));
        }

        public static HelpPanel Display(string text, float duration)
        {
            PageModule tag = WindowManager.Instance.OpenWindow<HelpPanel>(StringTable.pae(73604));
            if (null == tag)
            {
                return null;
            }
            // Returns null when the opened form is not a HelpPanel, just as it does when the
            // window could not be opened.
            var instance = tag.Form as HelpPanel;
            if (null == instance)
            {
                return null;
            }

            // When a SkipPanel is open, the help panel is stacked under it: Y = anchor Y + that
            // panel's bottom margin + this panel's top margin, for example 100 + 8 + 4 = 112.
            var parentObj = WindowManager.Instance.FindForm<SkipPanel>();
            if (null != parentObj)
            {
                var parentOS = parentObj.GetAnchorPosition();
                instance.SetY(parentOS.GetY() + parentObj.Margin().Y2 + instance.Margin().Y1);
            }
            
            instance.SetTextAndFade(text, duration);
            return instance;
        }

        public static void Hide()
        {
            WindowManager.Instance.CloseWindow(StringTable.pae(73626));
        }

        static HelpPanel()
        {
            AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(73648) });
        }
    }
}
