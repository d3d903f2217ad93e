/*
 * Holds one item definition keyed by a uint and owned by an ItemTable. SetKey keeps the table's
 * index in step by removing the entry under its old key and adding it back under the new one, and
 * only when the new key is free. Title and icon each keep a raw form and a localized form; setting
 * the raw form looks up the localized form in LocalizationCatalog, so serialization stores only
 * raw values and derives the rest on reading. Attributes are addressed by ItemAttribute values in
 * the name table's order. Dispose puts back the constructor values, and Copy copies every field
 * except the key when the entry already has a table.
 */
using System;
using Data2;
using Serialization;
using Hierarchy;
using Geometry;

namespace Game.Items
{
    /// <summary>
    /// Item definition keyed by uint and held in an ItemTable; it keeps both raw and localized
    /// title and icon.
    /// </summary>
    public class ItemEntry : TypedObject, ICopyable, IKeyed<uint>, IAttributed, IChildNode, IDisposable
    {
        /// <summary>
        /// Equals uint.MaxValue, the value the constructor and Dispose assign, so a new or disposed
        /// entry reports HasKey false.
        /// </summary>
        public const uint NoKey = 0xFFFFFFFF;
        public const string ItemName = "item";//TAG
        #region Fields
        /// <summary>
        /// Typed as ItemTable; the Parent setter casts with as, so a parent of any other type is
        /// stored as null and the entry then behaves as an orphan in SetKey and Copy.
        /// </summary>
        protected ItemTable parent;
        protected uint key;
        protected string name;
        protected string title;
        /// <summary>
        /// Derived from title in SetTitle and never written by GetAttribute; only the raw title is
        /// stored.
        /// </summary>
        protected string localizedTitle;
        protected string icon;
        /// <summary>
        /// Like localizedTitle, this is derived from icon and never written by GetAttribute.
        /// </summary>
        protected string localizedIcon;
        protected int quantity;
        /// <summary>
        /// Point.Zero is the default value that both the constructor and IsDefaultAttribute use.
        /// </summary>
        protected Point kind;
        protected string notes;


        /// <summary>
        /// Order must match the ItemAttribute enum used by the switch cases; "ItemName" holds the
        /// title and "BaseItemName" holds the name.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] {
            "Id", "ItemName", "BaseItemName", "ItemIcon", "StackSize", "ItemType", "Description"
        });

        #endregion

        public ItemEntry()
        {
            // MaxValue equals NoKey, so a new entry has no key.
            key = uint.MaxValue;
            name = string.Empty;
            title = string.Empty;
            localizedTitle = string.Empty;
            icon = string.Empty;
            localizedIcon = string.Empty;
            // A stack size of 1 is the default that IsDefaultAttribute checks for.
            quantity = 1;
            kind = Point.Zero;
            notes = string.Empty;
        }

        #region Properties
        #region Handling of 0-Fields
        ICopyable IChildNode.Parent
        {
            get { return parent; }
            // Any parent that is not an ItemTable becomes null here.
            set { parent = value as ItemTable; }
        }
        uint IKeyed<uint>.Key
        {
            get { return key; }
            // Goes through SetKey, so a key set through the interface also re-indexes the owning
            // table.
            set { SetKey(value); }
        }
        int IKeyed<uint>.KeyIndex
        {
            get
            {
                // Always 0, the same position "Id" has in the attribute name table.
                return (0);
            }
        }
        #endregion

        public uint GetKey()
        {
            return (key);
        }

        /// <summary>
        /// Under an owner the key changes only when no other entry uses it, otherwise the call does
        /// nothing. The entry is re-added so the table indexes the new key.
        /// </summary>
        public void SetKey(uint aValue)
        {
            // An equal key returns at once, so the entry is not removed and re-added.
            if (key != aValue)
            {
                if (parent != null)
                {
                    if (!parent.ContainsKey(aValue))
                    {
                        // The parent is held in a local; RemoveKey runs while key still holds the
                        // old value, then Add indexes the new one. For example, going from 5 to 9
                        // calls RemoveKey(5), assigns 9, then Add.
                        ItemTable aMap = parent;
                        aMap.RemoveKey(key);
                        key = aValue;
                        aMap.Add(this);
                    }
                }
                else
                {//Orphan
                    // Without a table there is nothing to check against, so any value is accepted,
                    // NoKey included.
                    key = aValue;
                }
            }
        }
        public String GetName()
        {
            return (name);
        }
        public void SetName(String aValue)
        {
            name = aValue;
        }
        public String GetTitle()
        {
            return (title);
        }
        /// <summary>
        /// Also refreshes the localized title, so setting the title overwrites any value given
        /// through SetLocalizedTitle.
        /// </summary>
        public void SetTitle(String aValue)
        {
            title = aValue;
            // The lookup runs on each call, so the localized text follows the catalog as it is at
            // that moment.
            localizedTitle = LocalizationCatalog.Instance.GetText(this.title);
        }
        public String GetLocalizedTitle()
        {
            return (localizedTitle);
        }
        public void SetLocalizedTitle(String aValue)
        {
            // Holds only until the next SetTitle, which derives the value again.
            localizedTitle = aValue;
        }
        public String GetIcon()
        {
            return (icon);
        }
        /// <summary>
        /// As with the title, the localized icon is recomputed from the new icon.
        /// </summary>
        public void SetIcon(String aValue)
        {
            icon = aValue;
            localizedIcon = LocalizationCatalog.Instance.GetText(this.icon);
        }
        public String GetLocalizedIcon()
        {
            return (localizedIcon);
        }
        public void SetLocalizedIcon(String aValue)
        {
            localizedIcon = aValue;
        }
        public int GetQuantity()
        {
            return (quantity);
        }
        public void SetQuantity(int aValue)
        {
            quantity = aValue;
        }
        public Point GetKind()
        {
            return (kind);
        }
        public void SetKind(Point aValue)
        {
            kind = aValue;
        }
        public string GetNotes()
        {
            return (notes);
        }
        public void SetNotes(string aValue)
        {
            notes = aValue;
        }
        public bool HasKey()
        {
            // Compares against NoKey, the value the constructor and Dispose set.
            return (key != ItemEntry.NoKey);
        }
        #endregion
        #region Operations
        /// <summary>
        /// GetTypeName
        /// </summary>
        /// <returns></returns>
        public override String GetTypeName()
        {
            return (ItemName);
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // Restores the same values the constructor sets; parent is left unchanged.
            key = uint.MaxValue;
            name = String.Empty;
            title = String.Empty;
            localizedTitle = String.Empty;
            icon = String.Empty;
            localizedIcon = String.Empty;
            quantity = 1;
            kind = Point.Zero;
            notes = string.Empty;
        }
        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="aSource"></param>
        /// <returns></returns>
        public override ICopyable Copy(ICopyable aSource)
        {
            var source = aSource as ItemEntry;

            if (source != null)
            {
                // Entries owned by a table keep their own key to avoid duplicates in that table.
                if (parent == null)
                {
                    key = source.key;
                }
                name = source.name;
                title = source.title;
                // The localized fields are copied as they are rather than looked up again, so an
                // override made with SetLocalizedTitle or SetLocalizedIcon carries over to the
                // copy.
                localizedTitle = source.localizedTitle;
                icon = source.icon;
                localizedIcon = source.localizedIcon;
                quantity = source.quantity;
                kind = source.kind;
                notes = source.notes;
            }
            // Returns this without calling base Copy, so only the fields listed here are copied.
            return this;
        }
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public override ICopyable Clone()
        {
            // The new entry has no parent, so Copy takes the source key as well.
            return (new ItemEntry().Copy(this));
        }
        #endregion

        #region XmlSupport Operations
        public override string GetAttributeName(int aIndex)
        {
            // ItemAttribute.None serves as the count, so valid indices run from 0 to None minus 1;
            // anything else returns an empty string and the base class is not consulted.
            if (aIndex >= 0 && aIndex < (int)ItemAttribute.None)
            {
                return (attributeNames.GetName(aIndex));
            }
            return (string.Empty);
        }

        public override int GetAttributeIndex(string aAttributeName)
        {
            int index = attributeNames.IndexOf(aAttributeName);
            if (index >= 0)
            {
                return (index);
            }
            // Unknown names give -1; the base lookup is not consulted.
            return -1;
        }

        public override bool SetAttribute(int aIndex, AttributeReader aValue)
        {
            // Any int casts to the enum; values that match no case reach the default and return
            // false.
            ItemAttribute index = (ItemAttribute)aIndex;

            switch (index)
            {
                case ItemAttribute.Id:
                    // Written directly, bypassing SetKey, so reading never re-indexes the table.
                    key = ReaderExtensions.ReadUInt32(aValue);
                    return true;
                case ItemAttribute.ItemName:
                    // Goes through SetTitle so the localized title is derived while reading.
                    SetTitle(ReaderExtensions.ReadString(aValue));
                    return true;
                case ItemAttribute.BaseItemName:
                    // The name is assigned directly and has no localized form.
                    name = ReaderExtensions.ReadString(aValue);
                    return (true);
                case ItemAttribute.ItemIcon:
                    // Goes through SetIcon so the localized icon is derived while reading.
                    SetIcon(ReaderExtensions.ReadString(aValue));
                    return true;
                case ItemAttribute.StackSize:
                    // Read as a signed 32-bit value to match the int field.
                    quantity = ReaderExtensions.ReadInt32(aValue);
                    return true;
                case ItemAttribute.ItemType:
                    kind = Point.Read(aValue);
                    return true;
                case ItemAttribute.Description:
                    SetNotes(ReaderExtensions.ReadString(aValue));
                    return true;
                default:
                    return false;
            }
        }

        public override bool GetAttribute(int aIndex, AttributeWriter aValue)
        {
            ItemAttribute index = (ItemAttribute)aIndex;

            switch (index)
            {
                case ItemAttribute.Id:
                    aValue.Write(key);
                    return true;
                case ItemAttribute.ItemName:
                    // Writes the raw title; on reading, SetTitle derives the localized form again.
                    aValue.Write(title);
                    return true;
                case ItemAttribute.BaseItemName:
                    aValue.Write(name);
                    return true;
                case ItemAttribute.ItemIcon:
                    // Writes the raw icon, which SetIcon localizes again on reading.
                    aValue.Write(icon);
                    return true;
                case ItemAttribute.StackSize:
                    aValue.Write(quantity);
                    return true;
                case ItemAttribute.ItemType:
                    // Uses the Point writer, matching Point.Read in SetAttribute.
                    Point.Write(aValue, kind);
                    return true;
                case ItemAttribute.Description:
                    aValue.Write(notes);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Each default here matches the value the constructor sets, so every listed case is true
        /// for a new entry.
        /// </summary>
        public override bool IsDefaultAttribute(int aIndex)
        {
            ItemAttribute index = (ItemAttribute)aIndex;

            switch (index)
            {
                case ItemAttribute.Id:
                    return (key == uint.MaxValue);
                case ItemAttribute.ItemName:
                    return (string.IsNullOrEmpty(title));
                case ItemAttribute.BaseItemName:
                    return (string.IsNullOrEmpty(name));
                case ItemAttribute.ItemIcon:
                    return (string.IsNullOrEmpty(icon));
                case ItemAttribute.StackSize:
                    return (quantity == 1);
                case ItemAttribute.ItemType:
                    // Compares against Point.Zero, the value the constructor and Dispose assign.
                    return (kind == Point.Zero);
                case ItemAttribute.Description:
                    return (string.IsNullOrEmpty(notes));
            }
            // Indices with no case are reported as not default.
            return (false);
        }

        public override int GetAttributeCount()
        {
            // Uses the None enum value as the number of attributes, the same bound
            // GetAttributeName checks.
            return ((int)ItemAttribute.None);
        }
        #endregion
    }
}
