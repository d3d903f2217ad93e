/*
 * A drop-down selector that keeps a pooled list of labelled items and a selected index, and copies
 * the selected item's text into the button's Text. A drag on the enabled widget opens a PickerForm
 * named by targetName and fills it with the items by index. When that window closes,
 * OnTargetFormEvent applies the picker's choice. A hovered, enabled widget also steps the
 * selection one item at a time through OnOpacityChanged. Selection changes, popup opening and
 * popup closing are all reported through SelectionChanged with one reused SlotState, and two extra
 * serialized attributes sit at indices 30 and 31 above the base attributes.
 */
using System;
using Alignment = Core2.Alignment;
using System.Collections.Generic;
using Core2;
using Data2;
using Enumerators;
using Geometry;
using Hierarchy;
using Input;
using Serialization;

namespace App.Widgets
{
    public class ComboBox : ButtonControl
    {
        public const string ComboKey = "combobox";

        /// <summary>
        /// Name passed to PickerForm.OpenPicker to choose which picker opens; empty is the default
        /// that IsDefaultAttribute checks.
        /// </summary>
        protected string targetName = string.Empty;
        protected Alignment horizontalAlign = Core2.Alignment.H_UNDEFINED;
        /// <summary>
        /// Entries in display order, each taken from itemPool and handed back to it by RemoveItem
        /// and ClearItems; positions here are the indices used by selectedIndex and sent to the
        /// picker.
        /// </summary>
        protected List<LabelData> items = new List<LabelData>();
        protected ObjectPool<LabelData> itemPool = new ObjectPool<LabelData>(8);
        /// <summary>
        /// -1 means nothing is selected; otherwise a position in items, kept in step by RemoveItem.
        /// </summary>
        protected int selectedIndex = -1;
        /// <summary>
        /// One instance reused for every SelectionChanged raise; it is Reset and refilled each
        /// time, so its contents only hold during the handler call.
        /// </summary>
        protected SlotState changeArgs;
        protected ComboSelectedHandler selectionChanged;
        /// <summary>
        /// Blocks OnDragStarted while true. It starts true, OnUpdate clears it and closing the
        /// picker sets it again, so a popup opens only after at least one update since construction
        /// or the last close.
        /// </summary>
        protected bool isReady;

        private static readonly AttributeNameTable attributeNames;

        public ComboBox() : base()
        {
            changeArgs = new SlotState();
            isReady = true;
        }

        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        public Alignment HorizontalAlign
        {
            get { return horizontalAlign; }
            set { horizontalAlign = value; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            // Routed through SelectItem, so assigning the current value does nothing and a new
            // value updates Text and raises Changed.
            set { SelectItem(value); }
        }

        public LabelData GetSelectedItem()
        {
            // Returns null when nothing is selected, because GetItem range-checks -1.
            return GetItem(selectedIndex);
        }

        public event ComboSelectedHandler SelectionChanged
        {
            add
            {
                // Removing first means adding the same handler twice leaves a single registration.
                selectionChanged -= value;
                selectionChanged += value;
            }

            remove { selectionChanged -= value; }
        }

        //--

        public override string GetTypeName()
        {
            return ComboKey;
        }

        public override void Dispose()
        {
            base.Dispose();

            selectionChanged = null;
            itemPool.Dispose();
        }

        /// <summary>
        /// Restores the defaults that IsDefaultAttribute compares against: empty target name, no
        /// selection and undefined alignment.
        /// </summary>
        public override void Expose()
        {
            base.Expose();

            // attributes
            solid = true;
            clickThrough = false;
            targetName = string.Empty;
            selectedIndex = -1;
            horizontalAlign = Core2.Alignment.H_UNDEFINED;
        }

        public override ICopyable Copy(ICopyable from)
        {
            ComboBox tmp = from as ComboBox;
            if (tmp != null)
            {
                // Only these two attributes are copied here; everything else comes from base.Copy.
                TargetName = tmp.targetName;
                HorizontalAlign = tmp.horizontalAlign;
            }

            return base.Copy(from);
        }

        public override ICopyable Clone()
        {
            return new ComboBox().Copy(this);
        }

        protected override void OnDraw(ShapeRenderer canvas)
        {
            base.OnDraw(canvas);
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // Re-arms popups, so a drag after this update may open the picker.
            isReady = false;
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();

            // Keyed items are re-translated here when the 2 flag is dirty.
            RefreshItemTexts();
        }

        public override void OnDragStarted(PointerEvent button, Point vec)
        {
            base.OnDragStarted(button, vec);
            // Ignored until an update has run since construction or the last popup close, and
            // while the widget is not effectively enabled.
            if (isReady
                || !effectiveEnabled
            ) {
                return;
            }

            // OpenPicker may return null. A window whose form is not a PickerForm is closed at
            // once, before anything subscribes to it.
            var window = PickerForm.OpenPicker(this, targetName);
            if (window == null) {
                return;
            }

            var win = window.Form as PickerForm;
            if (win == null) {
                WindowManager.Instance.CloseWindow(window);
                return;
            }

            Pressed = true;
            // OnTargetFormEvent waits for this window's Closed event, then unsubscribes itself,
            // releases Pressed and applies the pick.
            window.Activated += OnTargetFormEvent;
            win.SetAlign(horizontalAlign);

            // Each item is keyed by its index as a string, so the picker's selected index maps
            // straight back to items; keyed items send their resource key, the rest their display
            // text.
            var cnt = items.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (string.IsNullOrEmpty(items[i].GetKey()))
                    win.SetItemText(i.ToString(), items[i].Text);
                else
                    win.SetItemValue(i.ToString(), items[i].GetKey());
            }

            // BeforePopup handlers get the picker as Target and can change it before UpdateState
            // runs.
            if (selectionChanged != null)
            {
                changeArgs.Reset();
                changeArgs.Target = win;
                selectionChanged(this, ComboEventKind.BeforePopup, changeArgs);
            }

            win.UpdateState();
        }

        public override void OnOpacityChanged(float delta)
        {
            base.OnOpacityChanged(delta);

            if (!hovered || !effectiveEnabled)
                return;

            // A negative delta moves to the next item and a positive one to the previous, clamped
            // to the ends; with no items either direction yields -1.
            int dst = selectedIndex;
            // With 5 items and index 2, a negative delta gives 3; at index 4 it stays 4 and
            // SelectItem does nothing. From -1 a positive delta gives -2, then 0. A delta of
            // exactly 0 takes the previous-item branch.
            if (delta < 0) {
                dst++;
                if (dst >= items.Count)
                    dst = items.Count - 1;
            } else {
                dst--;
                if (dst < 0)
                    dst = items.Count > 0 ? 0 : -1;
            }

            SelectItem(dst);
        }

        public override bool SetAttribute(string attName, AttributeReader from)
        {
            // Names such as item0 or item12 each add one entry whose text is the localized lookup
            // of the value read; the name is still passed on to the base class afterwards.
            if (attName.StartsWith("item")) {
                // Check item index number.
                if (char.IsNumber(attName[4])) {
                    AddItem(LocalizationCatalog.Instance.LookupText(ReaderExtensions.ReadString(from)));
                }
            }

            return base.SetAttribute(attName, from);
        }

        public override int GetAttributeIndex(string attName)
        {
            // Table positions 0 and 1 become indices 30 and 31, matching GetAttributeName and the
            // count of 32.
            int idx = attributeNames.IndexOf(attName);
            if (idx >= 0)
                return idx + 0x1E;
            else
                return base.GetAttributeIndex(attName);
        }

        public override string GetAttributeName(int attIdx)
        {
            if (attIdx >= 30 && attIdx < 32)
                // ** Extra attributes' values begin from 30 to 32 **
                return attributeNames.GetName(attIdx - 30);
            else
                return base.GetAttributeName(attIdx);
        }

        public override int GetAttributeCount()
        {
            // +2 for target name & horizontal alignment
            return 32;
        }

        public override bool SetAttribute(int attIdx, AttributeReader from)
        {
            // ListName and ItemHeight are the two extra indices; ItemHeight carries
            // horizontalAlign as an int.
            switch ((ComboAttribute) attIdx) {
                case ComboAttribute.ListName:
                    targetName = ReaderExtensions.ReadString(from);
                    return true;

                case ComboAttribute.ItemHeight:
                    horizontalAlign = (Alignment) ReaderExtensions.ReadInt32(from);
                    return true;

                default:
                    return base.SetAttribute(attIdx, from);
            }
        }

        public override bool GetAttribute(int attIdx, AttributeWriter to)
        {
            switch ((ComboAttribute) attIdx) {
                case ComboAttribute.ListName:
                    to.Write(targetName);
                    return true;

                case ComboAttribute.ItemHeight:
                    to.Write((int) horizontalAlign);
                    return true;

                default:
                    return base.GetAttribute(attIdx, to);
            }
        }

        public override bool IsDefaultAttribute(int attIdx)
        {
            switch ((ComboAttribute) attIdx) {
                case ComboAttribute.ListName:
                    return targetName == string.Empty;

                case ComboAttribute.ItemHeight:
                    return horizontalAlign == Core2.Alignment.H_UNDEFINED;

                default:
                    return base.IsDefaultAttribute(attIdx);
            }
        }

        //--
        protected void OnTargetFormEvent(PageModule w, FormEventKind kind)
        {
            // Only the close matters; other window events are ignored and the subscription stays
            // in place.
            if (kind != FormEventKind.Closed)
                return;

            Pressed = false;
            w.Activated -= OnTargetFormEvent;

            var wnd = w.Form as PickerForm;
            MarkDirty(1048576u);

            // -1 from the picker means nothing was chosen, so the current selection is kept. A
            // choice is applied first, then OnConfirmSelection runs on the host to make this combo
            // its pressed widget.
            if (wnd != null && wnd.GetSelectedIndex() != -1) {
                SelectItem(wnd.GetSelectedIndex());
                TryInvokeOnHost(new Action<PageModule>(OnConfirmSelection));
            }

            // AfterClosePopup fires whether or not something was picked; Target is null when the
            // form is not a PickerForm.
            if (selectionChanged != null) {
                changeArgs.Reset();
                changeArgs.Target = wnd;
                selectionChanged(this, ComboEventKind.AfterClosePopup, changeArgs);
            }

            isReady = true;   // skip the next popup until the next update.
        }

        protected void RefreshItemTexts()
        {
            // Only keyed items are re-translated; plain-text items keep the text they were given.
            if (IsDirty(2u)) {
                var cnt = items.Count;
                for (int i = 0; i < cnt; i++) {
                    if (!string.IsNullOrEmpty(items[i].GetKey())) {
                        items[i].Text = LocalizationCatalog.Instance.TranslateText(items[i].GetKey());
                    }
                }
            }
        }

        public int AddItem(string text)
        {
            var item = itemPool.Take();
            item.Text = text;
            items.Add(item);
            // The item was just appended, so this is its last position, Count - 1.
            return items.LastIndexOf(item);
        }

        public int AddItemWithValue(string text, object itemData)
        {
            var item = itemPool.Take();
            item.Text = text;
            item.SetValue(itemData);
            items.Add(item);
            return items.LastIndexOf(item);
        }

        public int AddKeyedItem(string resKey)
        {
            var item = itemPool.Take();
            item.SetKey(resKey);
            item.Text = LocalizationCatalog.Instance.TranslateText(resKey);
            items.Add(item);
            return items.LastIndexOf(item);
        }

        public int AddKeyedItemWithValue(string resKey, object itemData)
        {
            var item = itemPool.Take();
            item.SetKey(resKey);
            item.Text = LocalizationCatalog.Instance.TranslateText(resKey);
            item.SetValue(itemData);
            items.Add(item);
            return items.LastIndexOf(item);
        }

        public int IndexOfText(string text)
        {
            int cnt = items.Count;
            for (int i = 0; i < cnt; i++) {
                // The first exact, case-sensitive match wins; -1 when none matches.
                if (items[i].Text.Equals(text))
                    return i;
            }

            return -1;
        }

        public int IndexOfValue(string resKey)
        {
            int cnt = items.Count;
            for (int i = 0; i < cnt; i++) {
                // Compares resource keys, not the values set by SetValue; -1 when no key matches.
                if (items[i].GetKey().Equals(resKey))
                    return i;
            }

            return -1;
        }

        public void RemoveItem(int index)
        {
            if (index < 0 || index >= items.Count)
                return;

            // With selection 3, removing index 1 shifts it to 2, removing 3 clears it, and
            // removing 5 leaves it at 3.
            var item = items[index];
            items.RemoveAt(index);
            // The selection follows its item, and none is left when that item goes.
            if (index < selectedIndex)
                selectedIndex--;
            else if (index == selectedIndex)
                selectedIndex = -1;

            // The item is cleared before it goes back to the pool.
            item.Reset();
            itemPool.Return(item);
        }

        public LabelData GetItem(int index)
        {
            if (index < 0 || index >= items.Count)
                return null;

            return items[index];
        }

        public string GetItemText(int index)
        {
            // Unlike GetItem there is no range check, so a bad index makes the list indexer throw.
            return items[index].Text;
        }

        public string GetItemValue(int index)
        {
            return items[index].GetKey();
        }

        public string GetItemKey(int index)
        {
            return items[index].GetKey();
        }

        public void ClearItems()
        {
            // Unlike RemoveItem, these items go back to the pool without Reset. No item is left to
            // be selected.
            foreach (var item in items)
                itemPool.Return(item);

            items.Clear();
            selectedIndex = -1;
        }

        public void SelectItemByText(string text)
        {
            var id = IndexOfText(text);
            SelectItem(id);
        }

        public void SelectItemByValue(string resKey)
        {
            var id = IndexOfValue(resKey);
            SelectItem(id);
        }

        public void SelectItem(int index)
        {
            // Reselecting the current index raises nothing.
            if (selectedIndex == index)
                return;

            // Any index other than -1 must be a valid position, because GetItemText does not check
            // it.
            if (index != -1) {
                Text = GetItemText(index);
            } else {
                Text = string.Empty;
            }

            selectedIndex = index;

            if (selectionChanged != null) {
                changeArgs.Reset();
                changeArgs.Index = selectedIndex;
                selectionChanged(this, ComboEventKind.Changed, changeArgs);
            }
        }

        private void OnConfirmSelection(PageModule w)
        {
            // Runs on the host page module and marks this combo as its pressed widget.
            w.SetPressedWidget(this);
        }

        /// <summary>
        /// Two extra names, at table positions 0 and 1, back attribute indices 30 and 31.
        /// </summary>
        static ComboBox()
        {
            // extra attributes of owner
            attributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(43322), db.StringTable.pae(43344) });
        }
    }
}
