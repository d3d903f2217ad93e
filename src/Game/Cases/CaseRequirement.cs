/*
 * Holds one case of a drop switch: an item id, the least count a stack must have, and a label.
 * CaseList.FindCase reads the id and count through the getters to pick the first case whose id
 * matches and whose count the stack reaches. The serialization hooks address the three fields by
 * index 0 to 2 in table order, and any other index is passed to the base class. Clone builds a
 * fresh case and copies these fields before the base copy runs.
 */
using Data2;
using Serialization;
using Game.Items;
using db;

namespace Game.Cases
{
    /// <summary>
    /// One case of a drop switch: an item id, the least count needed, and the label raised when it
    /// matches.
    /// </summary>
    public class CaseRequirement : TypedObject, IChildNode
    {
        public const string CaseElementName = "case";

        /// <summary>
        /// Set only through the explicit IChildNode.Parent property; nothing else in this class
        /// reads it.
        /// </summary>
        protected ICopyable parent;
        protected uint itemId;
        /// <summary>
        /// Left at 0 by the constructor, so a fresh case accepts any stack with the right id in
        /// FindCase: for 0, !(itemCount &lt; 0) is always true for a uint.
        /// </summary>
        protected uint itemCount;
        protected string label;
        /// <summary>
        /// Attribute names come from the string table; their order must match cases 0 to 2 below.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] {
            StringTable.GetString(67134), StringTable.GetString(67146), StringTable.GetString(67170)
        });

        public CaseRequirement()
        {
            // MaxValue marks "no item" and is what IsDefaultAttribute treats as default.
            itemId = uint.MaxValue;
            label = string.Empty;
        }

        ICopyable IChildNode.Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        public uint GetItemId()
        {
            return this.itemId;
        }
        public void SetItemId(uint value)
        {
            this.itemId = value;
        }
        public uint GetItemCount()
        {
            return this.itemCount;
        }
        public void SetItemCount(uint value)
        {
            this.itemCount = value;
        }
        public string GetLabel()
        {
            return this.label;
        }
        public void SetLabel(string value)
        {
            this.label = value;
        }
        public override string ToString()
        {
            // Falls back to the numeric id when the item is not in the default table.
            string iName = this.itemId.ToString();
            ItemEntry owner = null;
            if (ItemTable.Default.TryGetItem(this.itemId, out owner))
            {
                iName = owner.GetLocalizedTitle();
            }
            return (string.Format("Item '{0}' x {1} = '{2}'", iName, itemCount, label));
        }
        public override string GetTypeName()
        {
            return CaseElementName;
        }
        public override ICopyable Copy(ICopyable aSource)
        {
            // For a source of another type the cast yields null, so only the base part is copied.
            var that = aSource as CaseRequirement;
            if (that != null)
            {
                this.itemId = that.itemId;
                this.itemCount = that.itemCount;
                this.label = that.label;
            }

            // Runs after the own fields so the base class copies its state as well.
            return base.Copy(aSource);
        }
        public override ICopyable Clone()
        {
            // The new case has the constructor defaults until Copy overwrites them.
            return new CaseRequirement().Copy(this);
        }
        public override int GetAttributeIndex(string aAttributeName)
        {
            // Names outside the three-entry table fall through to the base lookup.
            var index = attributeNames.IndexOf(aAttributeName);
            if (index >= 0)
            {
                return index;
            }
            return base.GetAttributeIndex(aAttributeName);

        }
        public override string GetAttributeName(int aIndex)
        {
            // The bound 3 matches the table length and GetAttributeCount.
            if (aIndex >= 0 && aIndex < 3)
            {
                return attributeNames.GetName(aIndex);
            }
            return base.GetAttributeName(aIndex);
        }
        public override int GetAttributeCount()
        {
            // Counts only the three own attributes.
            return 3;
        }
        public override bool SetAttribute(int aIndex, AttributeReader aValue)
        {
            switch (aIndex)
            {
                // Index order matches the name table: 0 is the id, 1 the count, 2 the label.
                case 0: this.itemId = ReaderExtensions.ReadUInt32(aValue); return true;
                case 1: this.itemCount = ReaderExtensions.ReadUInt32(aValue); return true;
                case 2: this.label = ReaderExtensions.ReadString(aValue); return true;
                default: return base.SetAttribute(aIndex, aValue);
            }
        }
        public override bool GetAttribute(int aIndex, AttributeWriter aValue)
		{
			switch (aIndex)
			{
				// Writes the same fields SetAttribute reads, so an id written here reads back
				// unchanged.
				case 0: aValue.Write(this.itemId); return true;
				case 1: aValue.Write(this.itemCount); return true;
				case 2: aValue.Write(this.label); return true;
				default: return base.GetAttribute(aIndex, aValue);
			}
		}
        public override bool IsDefaultAttribute(int aIndex)
        {
            switch (aIndex)
            {
                // A freshly built case reports all three as default: id MaxValue, count 0, empty
                // label.
                case 0: return (this.itemId == uint.MaxValue);
                case 1: return (this.itemCount == 0);
                case 2: return (string.IsNullOrEmpty(this.label));
                default: return base.IsDefaultAttribute(aIndex);
            }
        }
    }
}
