/*
 * Defines a widget whose type name can be set per instance and whose preferred size may come from
 * saved window placement. Both constructors ask the window manager to save state for the new
 * widget. When that succeeds, the preferred size is taken from the placement and the widget's
 * descendants are locked. The widget adds one attribute slot after the base class's range and
 * answers name, index, get, set and default queries for it before the base sees them.
 */
namespace App.Widgets
{
    using Geometry = global::Geometry;
    /// <summary>
    /// 自定义窗口控件
    /// </summary>
    public class CustomWidget : AnchoredWidget
    {
        public const string CustomKey = "custom";

        /// <summary>
        /// Empty by default; when it is null or empty, GetTypeName returns a fixed string-table
        /// name instead.
        /// </summary>
        protected string customName;
        /// <summary>
        /// Returned as the preferred size; it stays zero unless SaveWindowState returned true
        /// during construction.
        /// </summary>
        protected Geometry.Size margin2;
        static readonly Data2.AttributeNameTable HASH_ALL_ATTRIBUTE_NAMES = new Data2.AttributeNameTable(new string[]{
            db.StringTable.pae(40090)
            });

        public CustomWidget()
        {
            this.customName = string.Empty;
            margin2 = Geometry.Size.Zero;
            // Only on success is the placement size adopted and the subtree locked; otherwise the
            // preferred size stays zero and children stay unlocked.
            if (WindowManager.Instance.SaveWindowState(this))
            {
                margin2 = placement2.GetSize();
                MarkChildren(this);
            }
        }

        public CustomWidget(string typeName)
        {
            this.customName = string.Empty;
            margin2 = Geometry.Size.Zero;
            this.customName = typeName;
            if (WindowManager.Instance.SaveWindowState(this))
            {
                margin2 = placement2.GetSize();
                MarkChildren(this);
            }
        }

        #region properties

        public string CustomTypeName { get { return customName; } }

        #endregion properties

        public override string GetTypeName()
        {
            if (string.IsNullOrEmpty(this.customName)) return db.StringTable.pae(40074);
            return customName;
        }

        /// <summary>
        /// Building the copy runs the constructor again, including its window-state save, before
        /// Copy brings over this widget's state.
        /// </summary>
        public override Data2.ICopyable Clone() { return new CustomWidget(customName).Copy(this); }

        /// <summary>
        /// Skips the widget itself, so MarkChildren locks only the nodes below it.
        /// </summary>
        protected virtual void FlagChild(Widget a) { if(!object.ReferenceEquals(a, this))a.SetLocked(true); }

        public override Geometry.Size GetPreferredSize() { return margin2; }

        public override int GetAttributeIndex(string a)
        {
            int subIndex = HASH_ALL_ATTRIBUTE_NAMES.IndexOf(a);
            // The table's position 0 maps to index 14, the single slot after the base range;
            // unknown names fall through to the base class.
            if (subIndex >= 0) return subIndex + 14;
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 14 && a < 15)
                return HASH_ALL_ATTRIBUTE_NAMES.GetName(a - 14);
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 15;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            CustomAttribute attribute = (CustomAttribute)a;
            switch (attribute)
            {
                case CustomAttribute.ATTRIBUTE_MARGIN_OR_PADDING:
                    return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            CustomAttribute attribute = (CustomAttribute)a;
            switch (attribute)
            {
                case CustomAttribute.ATTRIBUTE_MARGIN_OR_PADDING:
                    return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            CustomAttribute attribute = (CustomAttribute)a;
            switch (attribute)
            {
                case CustomAttribute.ATTRIBUTE_MARGIN_OR_PADDING:
                    return true;
            }
            return base.IsDefaultAttribute(a);
        }

        /// <summary>
        /// Walks this widget's own tree in preorder and applies FlagChild to each node.
        /// </summary>
        public void MarkChildren(Widget parent) { this.ForEachNodePreorder<Widget>(FlagChild); }
    }
}
