/*
 * A list row whose look follows its state. ComputeState ranks disabled, selected, being edited and
 * normal, and UpdateDrawState turns the result into a drawing index whenever the draw-state flag
 * is set. Selection changes, edit start and end, and drag start and end all mark that flag.
 * OnStateUpdate runs anchoring, world state, draw state, items and content in a fixed order. One
 * extra attribute, Selected, sits at index 25; it is accepted and reported as default but never
 * stored, so selection comes only from IsSelected.
 */
using Core2;
using Data2;
using Geometry;
using Input;
using Serialization;

namespace App.Widgets
{
    public class ListItem : StaticFrame
    {
        public const string ListItemKey = "list.item";

        /// <summary>
        /// Last result of ComputeState; its numeric value is also passed to SetIndex.
        /// </summary>
        protected ListItemState state;
        protected bool isSelected;

        private static readonly AttributeNameTable attributeNames;

        public ListItem()
            : base()
        {
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Setting the current value marks nothing.
                if (isSelected != value)
                {
                    isSelected = value;
                    // This dirty flag makes UpdateDrawState recompute the draw state.
                    MarkDirty(1048576u);
                }
            }
        }

        //--

        public override string GetTypeName()
        {
            return ListItemKey;
        }

        public override void Expose()
        {
            base.Expose();

            // Defaults: not click-through, centred both ways, normal state and unselected.
            clickThrough = false;
            SetHorizontalAlign(Core2.Alignment.H_CENTER);
            SetVerticalAlign(VerticalAlignment.CENTER);
            state = ListItemState.NORMAL;

            isSelected = false;
        }

        public override ICopyable Copy(ICopyable from)
        {
            return base.Copy(from);
        }

        public override ICopyable Clone()
        {
            return new ListItem().Copy(this);
        }

        protected override void OnDraw(ShapeRenderer canvas)
        {
            base.OnDraw(canvas);
        }

        protected override void OnStateUpdate()
        {
            // Replaces base.OnStateUpdate with its own sequence, so the draw state is set before
            // RefreshItems and ApplyContentState run.
            ApplyAnchor();
            UpdateWorldState();

            UpdateDrawState();
            RefreshItems();
            ApplyContentState();
        }

        public override void OnEditStarted(Widget widget)
        {
            base.OnEditStarted(widget);
            // ComputeState reads textEditing, so the draw state is recomputed when editing starts
            // or ends.
            MarkDirty(1048576u);
        }

        public override void OnEditEnded(Widget widget)
        {
            base.OnEditEnded(widget);
            MarkDirty(1048576u);
        }

        public override void OnDragStarted(PointerEvent button, Point vec)
        {
            base.OnDragStarted(button, vec);
            // Drags also mark the draw-state flag so the row recomputes its look.
            MarkDirty(1048576u);
        }

        public override void OnDragEnded(PointerEvent button, Point vec)
        {
            base.OnDragEnded(button, vec);
            MarkDirty(1048576u);
        }

        public override int GetAttributeIndex(string attName)
        {
            int idx = attributeNames.IndexOf(attName);
            // Table position 0 maps to index 25, matching the count of 26.
            if (idx >= 0)
                return idx + 0x19;
            else
                return base.GetAttributeIndex(attName);
        }

        public override string GetAttributeName(int attIdx)
        {
            if (attIdx >= 25 && attIdx < 26)
                // ** Extra attributes' values begin from 25 to 26 **
                return attributeNames.GetName(attIdx - 0x19);
            else
                return base.GetAttributeName(attIdx);
        }

        public override int GetAttributeCount()
        {
            // +1 for Selected
            return 26;
        }

        public override bool SetAttribute(int attIdx, AttributeReader from)
        {
            switch ((ListItemAttribute) attIdx)
            {
                case ListItemAttribute.Selected:
                    // Accepted without storing anything; IsSelected is set only from code.
                    return true;

                default:
                    return base.SetAttribute(attIdx, from);
            }
        }

        public override bool GetAttribute(int attIdx, AttributeWriter to)
        {
            switch ((ListItemAttribute) attIdx)
            {
                case ListItemAttribute.Selected:
                    return true;

                default:
                    return base.GetAttribute(attIdx, to);
            }
        }

        public override bool IsDefaultAttribute(int attIdx)
        {
            var idx = (ListItemAttribute) attIdx;
            switch (idx)
            {
                case ListItemAttribute.Selected:
                    return true;

                default:
                    CommonAttribute common = (CommonAttribute) attIdx;
                    // ClickThrough counts as default when cleared, matching Expose; other indices
                    // go to the base class.
                    if (common != CommonAttribute.ClickThrough)
                        return base.IsDefaultAttribute(attIdx);
                    else
                        return !clickThrough;
            }
        }

        //--
        protected ListItemState ComputeState()
        {
            // Checks run in priority order: a disabled row shows INVALID even when selected, and a
            // selected row shows PUSHED even while editing.
            if (!effectiveEnabled)
                return ListItemState.INVALID;

            if (isSelected)
                return ListItemState.PUSHED;

            if (textEditing)
                return ListItemState.HOVERED;

            return ListItemState.NORMAL;
        }

        protected void UpdateDrawState()
        {
            // Folds the 16 flag into the draw-state flag, so the check below also runs when only
            // 16 was set.
            if (IsDirty(16u))
            {
                MarkDirty(1048576u);
            }

            if (IsDirty(1048576u))
            {
                state = ComputeState();
                // The enum value doubles as the drawing index.
                SetIndex((uint) state);
            }
        }

        static ListItem()
        {
            // extra attributes of owner
            attributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(43592) });
        }
    }
}
