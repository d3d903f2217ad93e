namespace Containers
{
    using Data2;

    /// <summary>
    /// A keyed list that holds one item type, allocated by that type's name, and looks its items up
    /// by their key.
    /// </summary>
    public class NamedItemCollection<TKey, TItem> : KeyedList<TKey, TItem>
        where TKey : System.IComparable<TKey>
        where TItem : class, IKeyed<TKey>, new()
    {
        public static readonly string ItemTypeName;

        public NamedItemCollection(string typeName)
            : base(typeName)
        {
        }

        static NamedItemCollection()
        {
            // One TItem is built once per closed generic type, only to read its type name.
            ItemTypeName = new TItem().GetTypeName();
        }

        public override ICopyable Clone()
        {
            return new NamedItemCollection<TKey, TItem>(TypeName).Copy(this);
        }

        /// <summary>
        /// A null or empty type name also allocates the item type.
        /// </summary>
        public override ICopyable Allocate(string typeName)
        {
            if (typeName == ItemTypeName || string.IsNullOrEmpty(typeName))
            {
                return new TItem();
            }
            return null;
        }

        public override string[] GetItemTypeNames()
        {
            return new string[] { ItemTypeName };
        }

        public override bool CanContain(string typeName)
        {
            return typeName == ItemTypeName;
        }
    }
}
