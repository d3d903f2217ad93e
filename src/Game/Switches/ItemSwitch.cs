/*
 * A sensor object that accepts dragged item stacks and runs a script when a stack meeting one of
 * its case requirements is dropped on it. OnDragOver and OnDragDropped make the same checks: the
 * world is enabled, the dragged page's type name is "c" and it casts to ItemStack, and
 * CaseList.FindCase returns a case for its id and quantity. A hover only marks the view state
 * ready, while a drop runs the script named by the case's label. Its own attribute names are
 * numbered after the base class's, starting at ItemSwitchAttribute.Last.
 */
using System;
using Data2;
using Presentation;
using Game.Cases;
using App.Drawing;
using Serialization;
using Inventory3;
using db;

namespace Game.Switches
{
    public class ItemSwitch : SensorObject, DropTarget
    {
        public const string ItemSwitchName = "item_switch";
        
        /// <summary>
        /// Added by Expose before the base class exposes its own parts.
        /// </summary>
        protected CaseList cases = new CaseList();
        /// <summary>
        /// Set on drag enter and cleared on drag leave; reported through both IsDragOver members.
        /// </summary>
        protected bool isDragOver;
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] {
            StringTable.GetString(67256)
        });

        public ItemSwitch()
        {
        }

        public CaseList GetCases()
        {
            return cases;
        }
        public bool IsDragOver
        {
            get { return (isDragOver); }
        }

        public override String GetTypeName()
        {
            return (ItemSwitchName);
        }

        public override void Expose()
        {
            Add(cases);

            base.Expose();
        }
        public override ICopyable Copy(ICopyable aSource)
        {
            return base.Copy(aSource);
        }
        public override ICopyable Clone()
        {
            return new ItemSwitch().Copy(this);
        }
        public override int GetAttributeIndex(string aAttributeName)
        {
            int index = ItemSwitch.attributeNames.IndexOf(aAttributeName);
            if (index >= 0)
            {
                // Own names follow the base indices; for example, the first name maps to
                // ItemSwitchAttribute.Last.
                return index + (int)ItemSwitchAttribute.Last;
            }
            return base.GetAttributeIndex(aAttributeName);
        }
        public override string GetAttributeName(int aIndex)
        {
            // Indices from Last up to, but not including, None belong to this class; all others go
            // to the base.
            if (aIndex >= (int)ItemSwitchAttribute.Last && aIndex < (int)ItemSwitchAttribute.None)
            {
                return (ItemSwitch.attributeNames.GetName((int)aIndex - (int)ItemSwitchAttribute.Last));
            }
            return base.GetAttributeName(aIndex);
        }
        public override int GetAttributeCount()
        {
            return (int)ItemSwitchAttribute.None;
        }
        public override bool SetAttribute(int aIndex, AttributeReader aValue)
        {
            ItemSwitchAttribute index = (ItemSwitchAttribute)aIndex;

            switch (index)
            {
                case ItemSwitchAttribute.Last: return true;
                default: return base.SetAttribute(aIndex, aValue);
            }
        }
        public override bool GetAttribute(int aIndex, AttributeWriter aValue)
        {
            ItemSwitchAttribute index = (ItemSwitchAttribute)aIndex;

            switch (index)
            {
                case ItemSwitchAttribute.Last:
                    return true;
                default:
                    return base.GetAttribute(aIndex, aValue);
            }
        }
        public override bool IsDefaultAttribute(int aIndex)
        {
            ItemSwitchAttribute index = (ItemSwitchAttribute)aIndex;

            switch (index)
            {
                case ItemSwitchAttribute.Last:
                    // The attribute counts as default while SensorData's key is null or empty.
                    return (string.IsNullOrEmpty(SensorData.GetKey()));
                default:
                    return base.IsDefaultAttribute(aIndex);
            }
        }
        public virtual void OnDragEnter(ViewState sender)
        {
            isDragOver = true;
        }
        public virtual void OnDragLeave(ViewState sender)
        {
            isDragOver = false;
        }
        public virtual void OnDragOver(ViewState sender)
        {
            if (!WorldEnabled)
            {
                return;
            }

            // Drags of other page types are ignored.
            if (sender.GetCurrentPage().GetTypeName() == "c")
            {
                var item = sender.GetCurrentPage() as ItemStack;
                if (item == null)
                {
                    return;
                }

                // Finds a case for this item id that the held quantity meets.
                CaseRequirement cas = cases.FindCase(item.GetId(), item.GetQuantity());
                if (cas == null)
                {
                    return;
                }

                // Hovering only reports readiness; the script waits for the drop.
                sender.SetIsReady(true);
            }
        }
        public virtual void OnDragDropped(ViewState sender)
        {
            if (!WorldEnabled)
            {
                return;
            }

            if (sender.GetCurrentPage().GetTypeName() == "c")
            {
                var item = sender.GetCurrentPage() as ItemStack;
                if (item == null)
                {
                    return;
                }

                CaseRequirement cas = cases.FindCase(item.GetId(), item.GetQuantity());
                if (cas == null)
                {
                    return;
                }
                // Runs the script named by the case's label, passing this switch and no arguments.
                ScriptModule2.RunScript(this, cas.GetLabel(), new object[0]);
            }
        }
        /// <summary>
        /// True while a drag is over the switch.
        /// </summary>
        bool DropTarget.IsDragOver()
        {
            return (isDragOver);
        }
    }
}
