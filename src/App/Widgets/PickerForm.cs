/*
 * A drop-down list form placed against an anchor widget. OpenPicker opens it through
 * WindowManager.OpenUnique, so it lives as a disabled window that WindowManager closes when a
 * non-disabled window opens or closes, and then hands it the anchor. OnChildAdded picks up the
 * list, frame and scroll bar children by key. Each state update runs LayoutContent, which places
 * the form below or above the anchor inside the module's rectangle. Choosing an item stores its
 * key as SelectedIndex and its text, then closes the window.
 */
using System;

namespace App.Widgets
{
    using Geometry = global::Geometry;
    public class PickerForm : FormWidget
    {
        public const string PickerFormName = "ListForm";
        protected Widget ParentWidget;
        protected ListBox ItemList;
        protected Frame FrameView;
        protected ScrollBar Scroller;
        protected string SelectedText;
        /// <summary>
        /// -1 until an item is chosen in OnItemSelected.
        /// </summary>
        protected int SelectedIndex;
        protected Core2.Alignment Align;

        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(
            new string[] { "Listener" }
            );

        public PickerForm()
            : base()
        {
            SelectedText = string.Empty;
            SelectedIndex = -1;
            Align = Core2.Alignment.Left;
        }

        public Widget GetParentWidget()
        {
            return ParentWidget;
        }

        private void SetParentWidget(Widget widget)
        {
            ParentWidget = widget;
            // 16384 and 32768 are both bits of 53121, the mask LayoutContent checks with IsDirty,
            // so changing the anchor, the alignment or the items makes the next state update lay
            // the form out again.
            MarkDirty(16384u);
        }

        public string GetSelectedText()
        {
            return SelectedText;
        }

        public int GetSelectedIndex()
        {
            return SelectedIndex;
        }

        public Core2.Alignment GetAlign()
        {
            return Align;
        }

        public void SetAlign(Core2.Alignment alignment)
        {
            // Only a real change marks the form dirty, so setting the same alignment again does
            // not re-run layout.
            if (Align != alignment)
            {
                Align = alignment;
                MarkDirty(16384u);
            }
        }

        public override string GetTypeName()
        {
            return "ReorderFormList Form Type";
        }

        public override void Dispose()
        {
            base.Dispose();
            ParentWidget = null;
            ItemList = null;
            FrameView = null;
        }

        public override Data2.ICopyable Copy(
            Data2.ICopyable source
            )
        {
            PickerForm other = source as PickerForm;
            return base.Copy(source);
        }

        public override Data2.ICopyable Clone()
        {
            return new PickerForm().Copy(this);
        }

        public override void OnAttached()
        {
            base.OnAttached();
            PageModule module = Module as PageModule;
            // Both steps need children found by OnChildAdded. A missing list or scroll bar skips
            // them.
            if (ItemList != null && module != null)
            {
                module.SetPressedWidget(ItemList);
            }
            if (ItemList != null && Scroller != null)
            {
                ItemList.SetPrimarySourceName(Scroller.GetKey());
                // The list's primary source is tied to the scroll bar's key, and the scroll bar is
                // set to hide on a single value.
                Scroller.HideOnSingleValue = true;
            }
        }

        public override void OnDetached()
        {
            base.OnDetached();
            ParentWidget = null;
        }

        public override void OnChildAdded(Elements.SceneNode child)
        {
            base.OnChildAdded(child);
            // Children are matched by key. A child with a matching key but another type leaves the
            // field null. Only the list gets a SelectionChanged handler.
            if (child.GetKey() == "AutoTipLabel")
            {
                ItemList = child as ListBox;
                if (ItemList != null)
                {
                    ItemList.SelectionChanged += OnItemSelected;
                }
            }
            else if (child.GetKey() == "AutoTipSwitcher")
            {
                FrameView = child as Frame;
            }
            else if (child.GetKey() == "Splitter")
            {
                Scroller = child as ScrollBar;
            }
        }

        protected override void OnStateUpdate()
        {
            // LayoutContent runs ahead of the base update, so the base logic sees bounds already
            // placed in this pass.
            LayoutContent();
            base.OnStateUpdate();
        }

        public override Geometry.Size GetPreferredSize()
        {
            // The form's preferred size is the list's, so the form sizes itself to its items;
            // without a list the base size is used.
            if (ItemList != null)
            {
                return ItemList.GetPreferredSize();
            }
            return base.GetPreferredSize();
        }

        public override int GetAttributeIndex(
            string name
            )
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                // The table's single name, "Listener", maps to PickerAttribute.Align, so that name
                // reads and writes the alignment as an Int32.
                return index + (int)PickerAttribute.Align;
            }
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(
            int index
            )
        {
            if (index >= (int)PickerAttribute.Align && index < (int)PickerAttribute.Count)
            {
                return AttributeNames.GetName(index - (int)PickerAttribute.Align);
            }
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return (int)PickerAttribute.Count;
        }

        public override bool SetAttribute(
            int index,
            Serialization.AttributeReader reader
            )
        {
            PickerAttribute attribute = (PickerAttribute)index;
            if (attribute == PickerAttribute.Align)
            {
                // The integer is cast to Alignment and applied through SetAlign, which marks the
                // form dirty only on a change.
                SetAlign((Core2.Alignment)Serialization.ReaderExtensions.ReadInt32(reader));
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(
            int index,
            Serialization.AttributeWriter writer
            )
        {
            PickerAttribute attribute = (PickerAttribute)index;
            if (attribute == PickerAttribute.Align)
            {
                writer.Write((int)Align);
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(
            int index
            )
        {
            PickerAttribute attribute = (PickerAttribute)index;
            if (attribute == PickerAttribute.Align)
            {
                // Left is the constructor's value, so only Left counts as default.
                return Align == Core2.Alignment.Left;
            }
            return base.IsDefaultAttribute(index);
        }

        protected void OnItemSelected(
            ListBox list,
            ListEventKind kind,
            object item)
        {
            switch (kind)
            {
                // Only Selected events are handled; other kinds are ignored.
                case ListEventKind.Selected:
                    {
                        ListItem listItem = item as ListItem;
                        if (listItem != null)
                        {
                            // The item key must parse as an int, or Convert.ToInt32 throws
                            // FormatException; a null key gives 0.
                            SelectedIndex = System.Convert.ToInt32(listItem.GetKey());
                            SelectedText = listItem.Text;
                        }
                        // The window closes even when the item is not a ListItem, and the earlier
                        // selection then stays.
                        WindowManager.Instance.CloseWindow((PageModule)this.Module);
                    }
                    break;
            }
        }

        protected void LayoutContent()
        {
            // Layout runs only when a bit of the mask is dirty and an anchor is set; otherwise the
            // bounds stay as they are.
            if (IsDirty(53121u) && ParentWidget != null)
            {
                Geometry.Rect2 anchorBounds = ParentWidget.ContentBounds();
                Geometry.Size preferredSize = GetPreferredSize();
                // Starts below the anchor, at its (Min.X, Max.Y) corner, with the list's preferred
                // size, then moves left or right and up from there.
                Geometry.Rect2 bounds = new Geometry.Rect2(anchorBounds.GetTopRight(), preferredSize);
                PageModule module = Module as PageModule;
                if (module != null && Scroller != null)
                {
                    // The scroll bar's width is added only when the list overflows the module's
                    // bottom and would also overflow its top if placed above the anchor. In that
                    // case the list cannot fit either way, so room is made for scrolling.
                    if (bounds.Max.Y > module.GetRectangle().Max.Y &&
                        anchorBounds.Min.Y - bounds.GetHeight() < module.GetRectangle().Min.Y)
                    {
                        bounds.SetWidth(bounds.GetWidth() + Scroller.Width());
                    }
                }

                switch (Align)
                {
                    // Left keeps the anchor's Min.X. Center example: anchor Min.X 100 and width
                    // 200, list width 120 gives left 100 + (80 >> 1) = 140. Right gives 100 + 80 =
                    // 180, so the right edges meet at 300. With a list wider than the anchor, the
                    // shift is negative and the list hangs past both sides.
                    case Core2.Alignment.Center: bounds.SetLeft(anchorBounds.Min.X + ((anchorBounds.GetWidth() - bounds.GetWidth()) >> 1)); break;
                    case Core2.Alignment.Right: bounds.SetLeft(anchorBounds.Min.X + (anchorBounds.GetWidth() - bounds.GetWidth())); break;
                }

                if (module != null)
                {
                    Geometry.Rect2 moduleBounds = module.GetRectangle();
                    // Overflow on the right shifts the form left until the right edges meet. The
                    // left-edge check runs after it, so a form wider than the module ends pinned
                    // to the module's left edge.
                    if (!moduleBounds.Contains(bounds))
                    {
                        if (bounds.Max.X > moduleBounds.GetMax().X)
                        {
                            bounds.SetLeft(moduleBounds.Max.X - bounds.GetWidth());
                        }
                        if (bounds.Min.X < moduleBounds.Min.X)
                        {
                            bounds.SetLeft(moduleBounds.Min.X);
                        }
                        // The form moves above the anchor only when it overflows the bottom and
                        // the anchor's centre lies below the module's centre; an anchor in the
                        // upper half keeps the form below.
                        if (bounds.Max.Y > moduleBounds.Max.Y &&
                            anchorBounds.GetCenter().Y > moduleBounds.GetCenter().Y)
                        {
                            bounds.SetTop(anchorBounds.Min.Y - bounds.GetHeight());
                        }
                    }
                    if (!moduleBounds.Contains(bounds))
                    {
                        // Whatever still sticks out after the moves is clipped to the module's
                        // rectangle.
                        bounds = moduleBounds.Intersect(bounds);
                    }
                }

                SetBounds(bounds);

                if (FrameView != null)
                {
                    FrameView.SetExtent(Extent());
                }
                if (ItemList != null)
                {
                    // The list keeps its preferred size even when the form was widened, which
                    // leaves the extra width at the right for the scroll bar.
                    ItemList.SetWidth(preferredSize.GetX());
                    ItemList.SetHeight(preferredSize.GetY());
                }
                if (Scroller != null)
                {
                    // The scroll bar sits flush with the form's right edge and spans its full
                    // height.
                    Scroller.SetX(Width() - Scroller.Width());
                    Scroller.SetHeight(Height());
                }
            }
        }

        public void SetItemText(
            string value,
            string text
            )
        {
            // With no list yet, the item is dropped without notice.
            if (ItemList == null)
            {
                return;
            }
            // Adds an item with the text and sets its key, which is read back as the selected
            // index.
            ListItem item = ItemList.AddItem(text, false);
            item.SetKey(value);
            MarkDirty(32768u);
        }

        public void SetItemValue(
            string value,
            string text
            )
        {
            if (ItemList == null)
            {
                return;
            }
            // Same as SetItemText, but the item is created with AddTextItem instead of AddItem.
            ListItem item = ItemList.AddTextItem(text, false);
            item.SetKey(value);
            MarkDirty(32768u);
        }

        public static PageModule OpenPicker(
            Widget anchor,
            string formName
            )
        {
            // The anchor must sit in a form that has a Module; otherwise nothing opens and null is
            // returned.
            FormWidget rootForm = anchor.Root as FormWidget;
            if (rootForm == null || rootForm.Module == null)
            {
                return null;
            }
            // An empty or null form name falls back to "ListForm". OpenUnique returns an already
            // open window of that name rather than a second one.
            PageModule module = WindowManager.Instance.OpenUnique<PickerForm>(string.IsNullOrEmpty(formName) ? "ListForm" : formName);
            if (module == null)
            {
                return null;
            }
            PickerForm picker = module.Form as PickerForm;
            if (picker != null)
            {
                // SetParentWidget is private, so this is the only shown way the anchor gets set.
                picker.SetParentWidget(anchor);
            }
            return module;
        }
    }
}
