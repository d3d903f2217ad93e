/*
 * Implements a list of keyed items that also keeps a dictionary from key to item, so that finding
 * an item by key does not scan the list. Each change is made to the base list, and the dictionary
 * is updated only when that change succeeds; objects that are not TItem can enter the list but
 * never enter the dictionary. Add rejects a duplicate key by throwing before the list changes,
 * while Insert overwrites the dictionary entry for a repeated key. The generic and the
 * object-typed IKeyedCollection members both read and update this same dictionary.
 */
using Data2;

namespace Containers
{
    #region XML容器实现

    /// <summary>
    /// 匹配XML属性的容器。
    /// </summary>
    /// <typeparam name="TKey">健值类型。</typeparam>
    /// <typeparam name="TItem">保存的数据类型。</typeparam>
    public class KeyedList<TKey, TItem> : ItemCollection<TItem>, ICopyable, IContainer, IKeyedCollection
        where TKey : System.IComparable<TKey>
        where TItem : class, IKeyed<TKey>
    {
        /// <summary>
        /// Maps each TItem's Key to the item. The key must stay the same while the item is held,
        /// because removal looks it up again through the item's current Key.
        /// </summary>
        protected System.Collections.Generic.Dictionary<TKey, TItem> itemsByKey;

        public KeyedList(string parentFileName)
            : base(parentFileName)
        {
            itemsByKey = new System.Collections.Generic.Dictionary<TKey, TItem>();
        }

        public override void Dispose()
        {
            base.Dispose();

            itemsByKey.Clear();
        }

        public override ICopyable Clone()
        {
            return new KeyedList<TKey, TItem>(TypeName).Copy(this);
        }

        public override bool Add(ICopyable obj)
        {
            TItem item = obj as TItem;

            // A duplicate key throws before the base list is changed, so both stay in step.
            if (item != null && itemsByKey.ContainsKey(item.Key))
                throw new System.ArgumentException("An item with the same key has already been added.");

            // If the base list refuses the object, the dictionary is left untouched and false is
            // returned.
            if (!base.Add(obj))
                return false;

            if (item != null)
                itemsByKey.Add(item.Key, item);

            return true;
        }

        public override bool Remove(ICopyable obj)
        {
            if (!base.Remove(obj))
                return false;

            TItem item = obj as TItem;

            if (item != null)
                itemsByKey.Remove(item.Key);

            return true;
        }

        public override void Clear()
        {
            base.Clear();

            itemsByKey.Clear();
        }

        public override bool Insert(int nIndex, ICopyable obj)
        {
            if (!base.Insert(nIndex, obj))
                return false;

            TItem item = obj as TItem;
            // This uses indexer assignment rather than Add, so inserting an item whose key is
            // already present replaces the dictionary entry while both items remain in the list.
            if (item != null)
                itemsByKey[item.Key] = item;

            return true;
        }

        public override bool RemoveAt(int nIndex)
        {
            // The item is read before removal, because its key is needed after base.RemoveAt has
            // taken it out of Items.
            TItem item = Items[nIndex];

            if (!base.RemoveAt(nIndex))
                return false;

            if (item != null)
                itemsByKey.Remove(item.Key);
            
            return true;
        }

        public virtual bool ContainsKey(TKey theKey)
        {
            return itemsByKey.ContainsKey(theKey);
        }

        public virtual bool RemoveKey(TKey theKey)
        {
            TItem obj = default(TItem);

            // A key that is missing from the dictionary returns false without touching the list.
            // If the list removal then fails, the dictionary keeps its entry.
            if (!itemsByKey.TryGetValue(theKey, out obj))
                return false;

            if (!base.Remove((ICopyable)obj))
                return false;

            itemsByKey.Remove(theKey);

            return true;
        }

        public virtual TItem Find(TKey theKey)
        {
            TItem obj = default(TItem);
            itemsByKey.TryGetValue(theKey, out obj);
            return obj;
        }

        public virtual bool IsValidKey(TKey theKey)
        {
            return true;
        }

        /// <summary>
        /// The index of the key attribute of the held items, read from the first item; 0 when empty.
        /// </summary>
        public virtual int GetKeyIndex()
        {
            return Items.Count > 0 ? Items[0].KeyIndex : 0;
        }

        System.Type IKeyedCollection.GetKeyType()
        {
            return typeof(TKey);
        }

        bool IKeyedCollection.IsValidKey(object theKey)
        {
            // The object is cast to TKey, so a key of any other type fails the cast with an
            // exception.
            return IsValidKey((TKey)theKey);
        }

        bool IKeyedCollection.ContainsKey(object theKey)
        {
            return itemsByKey.ContainsKey((TKey)theKey);
        }

        bool IKeyedCollection.RemoveKey(object theKey)
        {
            TItem obj = default(TItem);

            if (!itemsByKey.TryGetValue((TKey)theKey, out obj))
                return false;

            if (!base.Remove((ICopyable)obj))
                return false;

            // Removes the entry under the found item's Key.
            itemsByKey.Remove(obj.Key);

            return true;
        }

        ICopyable IKeyedCollection.Find(object theKey)
        {
            TItem item = null;

            itemsByKey.TryGetValue((TKey)theKey, out item);

            return (ICopyable)item;
        }

        public bool TryGetItem(TKey theKey, out TItem value)
        {
            return itemsByKey.TryGetValue(theKey, out value);
        }

        public int IndexOfKey(TKey theKey)
        {
            TItem item = null;
            if (!itemsByKey.TryGetValue(theKey, out item))
                return -1;

            // Finds the item through the dictionary and then its position with IndexOf, returning
            // -1 when the key is absent.
            return IndexOf((ICopyable)item);
        }
    };

    #endregion
}
