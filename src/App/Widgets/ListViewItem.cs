/*
 * Models a list item on top of CustomWidget that keeps a selected flag and derives an itemState
 * from it. The Selected setter and the edit start and end callbacks raise dirty bit 8192.
 * OnStateUpdate runs the base update first and then UpdateItemState, which calls ComputeState only
 * when that bit is set. One attribute name is added at index 22 and is accepted without being
 * stored. The draw, update and opacity overrides only forward to the base class.
 */
namespace App.Widgets
{
    /// <summary>
    /// 列表视图子项窗口控件
    /// </summary>
    public class ListViewItem : CustomWidget
    {
        public const string ListViewItemKey = "list_view_item";

        /// <summary>
        /// Recomputed only in UpdateItemState. Expose resets it to NONE.
        /// </summary>
        protected ItemState itemState;
        protected bool selected;
        static readonly Data2.AttributeNameTable HASH_ALL_ATTRIBUTE_NAMES = new Data2.AttributeNameTable(new string[]{
            db.StringTable.pae(40256)
            });

        /// <summary>
        /// The implicit base call runs the parameterless CustomWidget constructor, so
        /// SaveWindowState sees this item while customName is still empty.
        /// </summary>
        public ListViewItem()
        {
        }

        #region properties

        /// <summary>
        /// 子项选中状态
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    // Bit 8192 is the only trigger for recomputing itemState; the edit callbacks
                    // set it as well.
                    MarkDirty(8192u);
                }
            }
        }

        #endregion properties


        public override string GetTypeName() { return db.StringTable.pae(40224); }

        public override void Expose()
        {
            base.Expose();
            // clickThrough is reset to false here because IsDefaultAttribute counts the
            // CLICK_THROUGH slot as default only when clickThrough is false.
            clickThrough = false;
            itemState = ItemState.NONE;
            selected = false;
        }

        /// <summary>
        /// Builds through the parameterless constructor, whereas CustomWidget.Clone passes
        /// customName to its constructor.
        /// </summary>
        public override Data2.ICopyable Clone() { return new ListViewItem().Copy(this); }

        protected override void OnDraw(Core2.ShapeRenderer a)
        {
            base.OnDraw(a);
        }

        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
        }

        protected override void OnStateUpdate()
        {
            // The base update runs first, then the item state is derived from the selected and
            // editing flags.
            base.OnStateUpdate();
            UpdateItemState();
        }

        public override void OnEditStarted(Widget childWidget)
        {
            base.OnEditStarted(childWidget);
            // Raising bit 8192 makes the next state update read textEditing again through
            // ComputeState.
            MarkDirty(8192u);
        }

        public override void OnEditEnded(Widget childWidget)
        {
            base.OnEditEnded(childWidget);
            MarkDirty(8192u);
        }

        public override void OnOpacityChanged(float a)
        {
            base.OnOpacityChanged(a);
        }

        public override int GetAttributeIndex(string a)
        {
            int subIndex = HASH_ALL_ATTRIBUTE_NAMES.IndexOf(a);
            // The single name sits at index 22, which assumes the base classes use indices below
            // that.
            if (subIndex >= 0) return subIndex + 22;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 22 && a < 23)
                return HASH_ALL_ATTRIBUTE_NAMES.GetName(a - 22);
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            // 23 is the local index 22 plus the one added name, and it matches the bound in
            // GetAttributeName.
            return 23;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            ListViewItemAttribute attribute = (ListViewItemAttribute)a;
            switch (attribute)
            {
                case ListViewItemAttribute.LISTVIEW_ITEM_CHECKED:
                    return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            ListViewItemAttribute attribute = (ListViewItemAttribute)a;
            switch (attribute)
            {
                case ListViewItemAttribute.LISTVIEW_ITEM_CHECKED:
                    return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            ListViewItemAttribute attribute = (ListViewItemAttribute)a;
            switch (attribute)
            {
                // Always reported as not default, while SetAttribute and GetAttribute handle it
                // without storing anything.
                case ListViewItemAttribute.LISTVIEW_ITEM_CHECKED:
                    return false;
            }
            // The same index is read again as a CommonAttribute so that a base-class attribute can
            // be given a local default rule.
            CommonAttribute commonAttribute = (CommonAttribute)a;
            // The CLICK_THROUGH slot counts as default when the item is not click-through, to match
            // clickThrough = false in Expose.
            if (commonAttribute == CommonAttribute.CLICK_THROUGH)
                return !clickThrough;
            return base.IsDefaultAttribute(a);
        }

        #region Widget Item Status

        protected void UpdateItemState()
        {
            // Without bit 8192, itemState keeps its previous value even if effectiveEnabled has
            // changed.
            if (IsDirty(8192u))
            {
                //更新子项状态
                itemState = ComputeState();
            }
        }

        /// <summary>
        /// The order sets the priority: disabled comes before selected, and selected comes before
        /// editing.
        /// </summary>
        protected ItemState ComputeState()
        {
            // For example, an enabled item that is not selected but is being edited gives NORMAL,
            // and a disabled selected item gives HIDDEN.
            if (!effectiveEnabled) return ItemState.HIDDEN;
            if (selected) return ItemState.CHECKED;
            if (textEditing) return ItemState.NORMAL;
            return ItemState.NONE;
        }
        #endregion Widget Item Status
    }
}
