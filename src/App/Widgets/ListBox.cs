/*
 * Implements a list widget: a FlowLayout whose ListItem children share one style held on the list,
 * covering font, item image, alignments, padding, text color, item size, enabled state and layout.
 * Each style setter stores its value and raises dirty bit 0x8000. On the next state update,
 * RefreshItemStyles pushes every style value onto every child, while AddItem and AddTextItem copy
 * the style onto each new item directly. The list subscribes to each ListItem child's
 * StateChanged, turns pointer events into SelectionChanged notifications, and tracks one selected
 * item through SetSelectedItem. Attributes 23 to 31 are read, written and checked for defaults by
 * index, and lower indices go to FlowLayout.
 */
using System;
using Alignment = Core2.Alignment;
using ResourceManager = Resources.ResourceManager;
using Core2;
using Data2;
using Elements;
using Geometry;
using Resources;
using Serialization;
using db;

namespace App.Widgets
{
    using Geometry = global::Geometry;
    /// <summary>
    /// Stores the item style and the selection state. The style fields below are what each ListItem
    /// child is given, so they must stay in step with RefreshItemStyles, AddItem and AddTextItem.
    /// </summary>
    public class ListBox : FlowLayout
    {
        /// <summary>
        /// list类型控件
        /// </summary>
        public const string ListTypeName = "list";

        /// <summary>
        /// Name the font is loaded from. SetFontName keeps the name and the font in step, but
        /// SetFont can replace the font without changing the name.
        /// </summary>
        protected string fontName;

        protected FontAsset font;

        protected Core2.Alignment alignment;

        protected VerticalAlignment verticalAlignment;

        protected Color2 textColor;

        protected Defaults padding;

        protected bool enabled2;

        /// <summary>
        /// Path itemImage is loaded from through SetImagePath. Assigning ItemImage directly leaves
        /// this path unchanged.
        /// </summary>
        protected string imagePath;

        /// <summary>
        /// 项目背景图片
        /// </summary>
        protected Texture2 itemImage;

        /// <summary>
        /// 项目尺寸
        /// </summary>
        protected Size itemSize;

        /// <summary>
        /// 文字对齐
        /// </summary>
        protected Geometry.Alignment layout;

        /// <summary>
        /// 选中项目
        /// </summary>
        protected ListItem selectedItem;

        /// <summary>
        /// When false, SetSelectedItem returns before changing the selection or raising any event.
        /// Changing it marks nothing dirty.
        /// </summary>
        protected bool allowSelection;

        /// <summary>
        /// 事件
        /// </summary>
        protected ListSelectHandler selectionChanged;

        /// <summary>
        /// 属性名称
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(43624),
            StringTable.pae(43636),
            StringTable.pae(43670),
            StringTable.pae(43704),
            StringTable.pae(43728),
            StringTable.pae(43756),
            StringTable.pae(43776),
            StringTable.pae(43800),
            StringTable.pae(43822)
        });

        /// <summary>
        /// 列表控件
        /// </summary>
        public ListBox()
        {
            // Most of these values are the ones IsDefaultAttribute treats as default, so a new
            // list reports those attributes as default.
            fontName = string.Empty;
            alignment = Core2.Alignment.iup;
            textColor = Color2.White;
            padding = Defaults.Empty;
            enabled2 = true;
            imagePath = string.Empty;
            itemSize = Size.Zero;
            layout = Geometry.Alignment.Empty;
            allowSelection = true;
        }

        public string GetFontName() { return fontName; }

        /// <summary>
        /// Does nothing when the name is unchanged, so an equal name never triggers a reload.
        /// Otherwise it loads the font by name. Like every style setter here, it raises dirty bit
        /// 32768 (0x8000), which RefreshItemStyles tests before copying the style onto all items.
        /// </summary>
        public void SetFontName(string name)
        {
            if (fontName != name)
            {
                fontName = name;
                font = ResourceManager.Instance.LoadSprite(fontName);
                MarkDirty(32768u);
            }
        }

        public FontAsset GetFont() { return font; }

        /// <summary>
        /// Replaces the font object without touching fontName, so GetFontName can afterwards name a
        /// font other than the one in use.
        /// </summary>
        public void SetFont(FontAsset value)
        {
            if (font != value)
            {
                font = value;
                MarkDirty(32768u);
            }
        }

        public Color2 GetTextColor() { return textColor; }

        public void SetTextColor(Color2 value)
        {
            if (textColor != value)
            {
                textColor = value;
                MarkDirty(32768u);
            }
        }

        public Core2.Alignment GetAlignment() { return alignment; }

        public void SetAlignment(Core2.Alignment value)
        {
            if (alignment != value)
            {
                alignment = value;
                MarkDirty(32768u);
            }
        }

        public VerticalAlignment GetVerticalAlignment() { return verticalAlignment; }

        public void SetVerticalAlignment(VerticalAlignment value)
        {
            if (verticalAlignment != value)
            {
                verticalAlignment = value;
                MarkDirty(32768u);
            }
        }

        public Defaults GetPadding() { return padding; }

        public void SetPadding(Defaults value)
        {
            if (padding != value)
            {
                padding = value;
                MarkDirty(32768u);
            }
        }

        public bool GetEnabled() { return enabled2; }

        public void SetEnabled(bool value)
        {
            if (enabled2 != value)
            {
                enabled2 = value;
                MarkDirty(32768u);
            }
        }

        public Size GetItemSize() { return itemSize; }

        public void SetItemSizeValue(Size value)
        {
            if (itemSize != value)
            {
                itemSize = value;
                MarkDirty(32768u);
            }
        }

        public Geometry.Alignment GetLayout() { return layout; }

        public void SetLayout(Geometry.Alignment value)
        {
            if (layout != value)
            {
                layout = value;
                MarkDirty(32768u);
            }
        }

        public string GetImagePath() { return imagePath; }

        /// <summary>
        /// Reloads itemImage only when the path differs, then marks the style dirty.
        /// </summary>
        public void SetImagePath(string path)
        {
            if (imagePath != path)
            {
                imagePath = path;
                itemImage = ResourceManager.Instance.LoadImage(imagePath);
                MarkDirty(32768u);
            }
        }

        public Texture2 ItemImage
        {
            get { return itemImage; }
            set
            {
                if (itemImage != value)
                {
                    itemImage = value;
                    MarkDirty(32768u);
                }
            }
        }

        public ListItem GetSelectedItem() { return selectedItem; }

        /// <summary>
        /// Goes through SetSelectedItem, so the child check, the allowSelection check and the
        /// select_en event all apply.
        /// </summary>
        public void SetSelectedItemValue(ListItem item) { SetSelectedItem(item); }

        public bool GetAllowSelection() { return allowSelection; }

        public void SetAllowSelection(bool value) { allowSelection = value; }

        /// <summary>
        /// Removing before adding means a handler added twice is stored only once, so it is called
        /// once per event.
        /// </summary>
        public event ListSelectHandler SelectionChanged
        {
            add
            {
                selectionChanged -= value;
                selectionChanged += value;
            }
            remove
            {
                selectionChanged -= value;
            }
        }

        public override string GetTypeName() { return StringTable.pae(43612); }

        /// <summary>
        /// Drops the font and image references after base cleanup. The name and path strings are
        /// kept.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            font = null;
            itemImage = null;
        }

        /// <summary>
        /// Resets the list to the same defaults the constructor sets, plus the base flags: solid,
        /// not click-through and izm alignment. IsDefaultAttribute compares against these same values,
        /// so both places must change together.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            solid = true;
            clickThrough = false;
            horizontalAlign = Alignment.izm;
            fontName = string.Empty;
            alignment = Core2.Alignment.iup;
            verticalAlignment = VerticalAlignment.iut;
            textColor = Color2.White;
            padding = Defaults.Empty;
            enabled2 = true;
            imagePath = string.Empty;
            itemSize = Size.Zero;
            layout = Geometry.Alignment.Empty;
            allowSelection = true;
        }

        /// <summary>
        /// Copies the style through the setters so each change raises the dirty flag. SetFontName
        /// loads a font by name, and SetFont then replaces it with the source's font object;
        /// SetImagePath and ItemImage do the same for the item image. The selected item,
        /// allowSelection and event handlers are not copied. base.Copy copies the FlowLayout state
        /// last.
        /// </summary>
        public override ICopyable Copy(ICopyable source)
        {
            var other = source as ListBox;
            if (other != null)
            {
                SetFontName(other.GetFontName());
                SetFont(other.GetFont());
                SetTextColor(other.GetTextColor());
                SetAlignment(other.GetAlignment());
                SetVerticalAlignment(other.GetVerticalAlignment());
                SetPadding(other.GetPadding());
                SetEnabled(other.GetEnabled());
                SetImagePath(other.GetImagePath());
                ItemImage = other.ItemImage;
                SetItemSizeValue(other.GetItemSize());
                SetLayout(other.GetLayout());
            }
            return base.Copy(source);
        }

        /// <summary>
        /// Builds a list with constructor defaults, then copies this list's style and base state
        /// into it.
        /// </summary>
        public override ICopyable Clone() { return new ListBox().Copy(this); }

        /// <summary>
        /// After the base update, style changes recorded since the last update are pushed onto the
        /// items.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            RefreshItemStyles();
        }

        /// <summary>
        /// Subscribes to each ListItem child so its pointer events reach OnItemStateChanged. Other
        /// child types are not subscribed.
        /// </summary>
        public override void OnChildAdded(SceneNode child)
        {
            base.OnChildAdded(child);
            var item = child as ListItem;
            if (item != null) item.StateChanged += new PointerEventHandler(OnItemStateChanged);
        }

        /// <summary>
        /// A new delegate over the same method and target compares equal, so this removes the
        /// handler added in OnChildAdded.
        /// </summary>
        public override void OnChildRemoved(SceneNode child)
        {
            base.OnChildRemoved(child);
            var item = child as ListItem;
            if (item != null) item.StateChanged -= new PointerEventHandler(OnItemStateChanged);
        }

        /// <summary>
        /// The nine names map to indices 23 to 31 in table order. For example, the first name gives
        /// 23 and the last gives 31. Names not in the table go to FlowLayout.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            var index = attributeNames.IndexOf(name);
            if (index >= 0) return index + 23;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            // Inverse of GetAttributeIndex: index 23 reads table entry 0 and index 31 reads entry
            // 8. Anything outside 23 to 31 falls to the base.
            if (index >= 23 && index < 32)
                return attributeNames.GetName(index - 23);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Indices below 23 belong to the base classes, and this list adds nine more, making 32.
        /// </summary>
        public override int GetAttributeCount() { return 32; }

        /// <summary>
        /// Each case reads the value GetAttribute writes for the same index. The font name,
        /// padding, item size and image path cases go through setters, which can load resources and
        /// mark the style dirty. The alignment, vertical alignment, text color, enabled and layout
        /// cases assign their fields directly.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch ((ListBoxAttribute)index)
            {
                case ListBoxAttribute.items_set: SetFontName(ReaderExtensions.ReadString(reader)); return true;
                case ListBoxAttribute.layout_set: alignment = (Core2.Alignment)ReaderExtensions.ReadInt32(reader); return true;
                case ListBoxAttribute.align_set: verticalAlignment = (VerticalAlignment)ReaderExtensions.ReadInt32(reader); return true;
                case ListBoxAttribute.select_set: textColor = ReaderExtensions.ReadAkvValue(reader); return true;
                case ListBoxAttribute.item_layout_set: SetPadding(Defaults.ReadCorners(reader)); return true;
                case ListBoxAttribute.is_descend_set: enabled2 = ReaderExtensions.ReadBool(reader); return true;
                case ListBoxAttribute.item_size_set: SetItemSizeValue(Size.ReadCoords(reader)); return true;
                case ListBoxAttribute.item_font_set: SetImagePath(ReaderExtensions.ReadString(reader)); return true;
                case ListBoxAttribute.item_align_set: layout = Geometry.Alignment.Read(reader); return true;
                default: return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch ((ListBoxAttribute)index)
            {
                case ListBoxAttribute.items_set: writer.Write(fontName); return true;
                case ListBoxAttribute.layout_set: writer.Write((int)alignment); return true;
                case ListBoxAttribute.align_set: writer.Write((int)verticalAlignment); return true;
                case ListBoxAttribute.select_set: writer.Write(textColor); return true;
                case ListBoxAttribute.item_layout_set: Defaults.WriteCorners(writer, padding); return true;
                case ListBoxAttribute.is_descend_set: writer.Write(enabled2); return true;
                case ListBoxAttribute.item_size_set: Size.WriteCoords(writer, itemSize); return true;
                case ListBoxAttribute.item_font_set: writer.Write(imagePath); return true;
                case ListBoxAttribute.item_align_set: Geometry.Alignment.Write(writer, layout); return true;
                default: return base.GetAttribute(index, writer);
            }
        }

        /// <summary>
        /// Checks this list's own attributes first. If the index is not one of them, the same index
        /// is read as a common attribute and then as a flow layout attribute. This way the
        /// click-through, solid and horizontal alignment defaults that Expose sets are checked here
        /// rather than in the base. Padding counts as default when IsZero is true, and enabled
        /// counts as default when it is true.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            var kind = (ListBoxAttribute)index;
            switch (kind)
            {
                case ListBoxAttribute.items_set: return fontName == string.Empty;
                case ListBoxAttribute.layout_set: return alignment == Core2.Alignment.iup;
                case ListBoxAttribute.align_set: return verticalAlignment == VerticalAlignment.iut;
                case ListBoxAttribute.select_set: return textColor == Color2.White;
                case ListBoxAttribute.item_layout_set: return padding.IsZero();
                case ListBoxAttribute.is_descend_set: return enabled2;
                case ListBoxAttribute.item_size_set: return itemSize == Size.Zero;
                case ListBoxAttribute.item_font_set: return imagePath == string.Empty;
            }
            var common = (CommonAttribute)index;
            switch (common)
            {
                case CommonAttribute.private_set: return !clickThrough;
                case CommonAttribute.enabled_set: return solid;
            }
            var flow = (FlowLayoutAttribute)index;
            if (flow == FlowLayoutAttribute.size_set) return horizontalAlign == Alignment.izm;
            return base.IsDefaultAttribute(index);
        }

        /// <summary>
        /// Maps each child pointer event to the matching ListEventKind and raises SelectionChanged
        /// with the item. The item is null when the sender is not a ListItem, and unlisted event
        /// kinds are ignored.
        /// </summary>
        public virtual void OnItemStateChanged(Widget sender, PointerEventKind kind, ShapeState state)
        {
            var item = sender as ListItem;
            switch (kind)
            {
                case PointerEventKind.click_en: if (selectionChanged != null) selectionChanged(this, ListEventKind.click_en, item); break;
                case PointerEventKind.e2down_en: if (selectionChanged != null) selectionChanged(this, ListEventKind.down_en, item); break;
                case PointerEventKind.e2up_en: if (selectionChanged != null) selectionChanged(this, ListEventKind.up_en, item); break;
                case PointerEventKind.e2right_en: if (selectionChanged != null) selectionChanged(this, ListEventKind.right_en, item); break;
                // Only draw_en changes the selection, and only while the list is effectively
                // enabled. SetSelectedItem runs first, so handlers can receive select_en before
                // draw_en.
                case PointerEventKind.draw_en:
                    if (effectiveEnabled) SetSelectedItem(item); if (selectionChanged != null) selectionChanged(this, ListEventKind.draw_en, item); break;
                case PointerEventKind.draw_finish_en: if (selectionChanged != null) selectionChanged(this, ListEventKind.draw_finish_en, item); break;
                case PointerEventKind.dropout_en: if (selectionChanged != null) selectionChanged(this, ListEventKind.dropout_en, item); break;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshItemStyles()
        {
            Action<ListItem> apply = null;
            // Runs only after a style setter has raised bit 0x8000. It then applies all nine style
            // values to every child, so changing one style field rewrites every field on every
            // item.
            if ((dirtyFlags & 0x8000u) != 0)
            {
                if (apply == null)
                    apply = (item) =>
                    {
                        item.SetFont(font);
                        item.SetResource(itemImage);
                        item.SetHorizontalAlign(alignment);
                        item.SetVerticalAlign(verticalAlignment);
                        item.SetMargin(padding);
                        item.SetColor(textColor);
                        item.SetExtent(itemSize);
                        item.SetEnabled(enabled2);
                        item.SetAlignment(layout);
                    };
                ForEachChild(apply);
            }
        }

        /// <summary>
        /// 获取项目数量
        /// </summary>
        public int CountItems()
        {
            // Counts by incrementing once for each ListItem visited.
            var count = 0;
            ForEachChild<ListItem>(item =>
            {
                count++;
            });
            return count;
        }

        /// <summary>
        /// 创建项目
        /// </summary>
        public ListItem AddItem(string text) { return AddItem(text, false, false, false); }

        /// <summary>
        /// 创建项目
        /// </summary>
        public ListItem AddItem(string text, bool update) { return AddItem(text, update, false, false); }

        /// <summary>
        /// 创建项目
        /// </summary>
        public ListItem AddItem(string text, bool update, bool fitWidth, bool fitHeight)
        {
            // Copies the list's current style onto the new item the same way RefreshItemStyles
            // does and sets Text, so the item is styled before any refresh.
            ListItem item;
            var created = new ListItem();
            created.SetFont(font);
            created.SetResource(itemImage);
            created.Text = text;
            created.SetHorizontalAlign(alignment);
            created.SetVerticalAlign(verticalAlignment);
            created.SetMargin(padding);
            created.SetColor(textColor);
            created.SetExtent(itemSize);
            created.SetEnabled(enabled2);
            created.SetAlignment(layout);
            item = created;
            AddChild(item);
            // The preferred size is read after AddChild, and fitWidth or fitHeight resize the item
            // to it. The update flag runs UpdateState now instead of waiting for the next state
            // update.
            var size = item.GetPreferredSize();
            if (fitWidth) item.SetWidth(size.GetX());
            if (fitHeight) item.SetHeight(size.GetY());
            if (update) UpdateState();
            return item;
        }

        /// <summary>
        /// 创建项目
        /// </summary>
        public ListItem AddTextItem(string text) { return AddTextItem(text, false, false, false); }

        /// <summary>
        /// 创建项目
        /// </summary>
        public ListItem AddTextItem(string text, bool update) { return AddTextItem(text, update, false, false); }

        /// <summary>
        /// 创建项目
        /// </summary>
        public ListItem AddTextItem(string text, bool update, bool fitWidth, bool fitHeight)
        {
            // Same steps as AddItem, except the text is passed to SetSubtitle rather than assigned
            // to Text.
            ListItem item;
            var created = new ListItem();
            created.SetFont(font);
            created.SetResource(itemImage);
            created.SetSubtitle(text);
            created.SetHorizontalAlign(alignment);
            created.SetVerticalAlign(verticalAlignment);
            created.SetMargin(padding);
            created.SetColor(textColor);
            created.SetExtent(itemSize);
            created.SetEnabled(enabled2);
            created.SetAlignment(layout);
            item = created;
            AddChild(item);
            var size = item.GetPreferredSize();
            if (fitWidth) item.SetWidth(size.GetX());
            if (fitHeight) item.SetHeight(size.GetY());
            if (update) UpdateState();
            return item;
        }

        /// <summary>
        /// 移除数据
        /// </summary>
        public bool RemoveItem(string text)
        {
            // Looks the item up by its Text through FindItem and returns false when nothing
            // matches.
            var aItem = FindItem(text);
            if (aItem == null)
                return false;

            return RemoveItem(aItem);
        }

        /// <summary>
        /// 移除数据
        /// </summary>
        public bool RemoveItem(ListItem item)
        {
            // A null item returns false. Clearing the selection before removal keeps selectedItem
            // from pointing at a detached child.
            if (item == null) return false;
            if (item == selectedItem) SetSelectedItem(null);
            RemoveChild(item);
            return true;
        }

        /// <summary>
        /// 移除所有数据
        /// </summary>
        public void ClearItems()
        {
            // Removes each ListItem child, then clears the selection, which raises select_en with
            // null if an item was selected and selection is allowed.
            ForEachChild<ListItem>((item) =>
            {
                RemoveChild(item);
            });
            SetSelectedItem(null);
        }

        /// <summary>
        /// 获取项目
        /// </summary>
        public ListItem FindItem(string text) { return FindChild(new Predicate<ListItem>(it => it.Text == text)); }

        /// <summary>
        /// 选择项目
        /// </summary>
        public bool SelectItem(string name) { return SetSelectedItem(FindDescendantByName<ListItem>(name)); }

        /// <summary>
        /// 选择项目
        /// </summary>
        public bool SetSelectedItem(ListItem item)
        {
            // An item that is not a child is treated as null, so passing an unrelated item clears
            // the selection. The method returns true in every case, including when nothing changes
            // or allowSelection is false, in which case no event fires. Otherwise the old item is
            // unmarked, the new one is marked and passed to NudgeToFit, and select_en is raised
            // with the new item, which may be null.
            if (FindChildNode(item) == null)
                item = null;

            if (selectedItem == item || !allowSelection) return true;
            if (selectedItem != null) selectedItem.IsSelected = false;
            selectedItem = item;
            if (selectedItem != null)
            {
                selectedItem.IsSelected = true;
                NudgeToFit(item);
            }
            if (selectionChanged != null) selectionChanged(this, ListEventKind.select_en, item);
            return true;
        }

        /// <summary>
        /// 自动调整项目宽度
        /// </summary>
        public void FitItemWidths()
        {
            // Widens every item to the largest of the list's own width and each item's width. For
            // example, a list 100 wide with items 80 and 140 wide leaves every item 140 wide.
            if (children2.Count == 0)
                return;

            var aMaxWidth = Width();
            ForEachChild<ListItem>((theWidget) =>
            {
                if (aMaxWidth < theWidget.Width())
                    aMaxWidth = theWidget.Width();
            });
            ForEachChild<ListItem>((theWidget) =>
            {
                theWidget.SetWidth(aMaxWidth);
            });
        }

        /// <summary>
        /// Sets the extent of each current item without storing the size in itemSize. A later style
        /// refresh therefore reapplies the stored itemSize, and items added afterward use the
        /// stored value too.
        /// </summary>
        public void SetItemSize(Size size)
        {
            if (children2.Count == 0)
                return;

            var theItemSize = size;
            ForEachChild<ListItem>((theWidget) =>
            {
                theWidget.SetExtent(theItemSize);
            });
        }

    }
}
