/*
 * Keeps keyed items in a dictionary alongside the base NodeContainer, so each add or remove
 * touches both, the dictionary first and then the base call. KeyedStore answers lookups by key and
 * the untyped IKeyedCollection calls, which cast object keys to TKey. EntryCollection adds a
 * factory that creates TItem instances for names matching an item type name, which it reads once
 * per closed generic type. Removing by key also disposes the removed item.
 */
namespace Containers
{
    using Data2;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class KeyedStore<TKey, TItem> : NodeContainer, IAttributed, IContainer, IKeyedCollection, IEnumerable, IDisposable where TKey: IComparable<TKey> where TItem: class, IKeyed<TKey>
    {
        protected string Name;
        protected Dictionary<TKey, TItem> Entries;

        public KeyedStore(string name)
        {
            this.Name = "AbstractMap";
            this.Entries = new Dictionary<TKey, TItem>();
            this.Name = name;
        }

        public override int Count
        {
            get
            {
                return this.Entries.Count;
            }
        }

        /// <summary>
        /// A missing key yields null, because TItem is a reference type and TryGetValue leaves the
        /// default in place.
        /// </summary>
        public TItem this[TKey theKey]
        {
            get
            {
                TItem item = default(TItem);
                this.Entries.TryGetValue(theKey, out item);
                return item;
            }
        }

        public override string ToString()
        {
            // The braces are doubled so they print literally: a store named "atlas" with 3 entries
            // prints atlas{3}.
            return string.Format("{0}{{{1}}}", this.Name, this.Entries.Count);
        }

        public override string GetTypeName()
        {
            return this.Name;
        }

        public override void Dispose()
        {
            base.Dispose();
            this.Entries.Clear();
        }

        public override ICopyable Clone()
        {
            return new KeyedStore<TKey, TItem>(this.Name).Copy(this);
        }

        public override bool Contains(ICopyable value)
        {
            TItem item = value as TItem;
            if (item == null)
            {
                return false;
            }
            // ContainsValue scans every value with the default equality comparer, so this check is
            // linear in Count, unlike the key lookups.
            return this.Entries.ContainsValue(item);
        }

        public override bool Add(ICopyable value)
        {
            TItem item = value as TItem;
            if (item == null)
            {
                return false;
            }
            // Dictionary.Add throws ArgumentException on a duplicate key, so the base Add is
            // reached only for new keys and the two collections stay in step.
            this.Entries.Add(item.Key, item);
            return base.Add(value);
        }

        public override bool Remove(ICopyable value)
        {
            TItem item = value as TItem;
            if (item == null)
            {
                return false;
            }
            // The match is by item.Key alone. The base removal runs only when that key was
            // present, so a failed dictionary removal leaves the base collection untouched.
            if (!(this.Entries.Remove(item.Key)))
            {
                return false;
            }
            return base.Remove(value);
        }

        public override IEnumerator GetEnumerator()
        {
            return this.Entries.Values.GetEnumerator();
        }

        public override void Clear()
        {
            base.Clear();
            this.Entries.Clear();
        }

        public virtual bool IsValidKey(TKey theKey)
        {
            return true;
        }

        int IKeyedCollection.GetKeyIndex()
        {
            // Returns the KeyIndex of whichever item the dictionary enumerates first, or 0 for an
            // empty store.
            foreach (TItem item in this.Entries.Values)
                return item.KeyIndex;
            return 0;
        }

        Type IKeyedCollection.GetKeyType()
        {
            return typeof(TKey);
        }

        bool IKeyedCollection.IsValidKey(object key)
        {
            // The cast throws InvalidCastException for a key of another type. The call is virtual,
            // so subclass overrides such as the one in TextureAtlas apply here too.
            return this.IsValidKey((TKey) key);
        }

        bool IKeyedCollection.ContainsKey(object key)
        {
            return this.Entries.ContainsKey((TKey) key);
        }

        bool IKeyedCollection.RemoveKey(object key)
        {
            return this.RemoveKey((TKey) key);
        }

        ICopyable IKeyedCollection.Find(object key)
        {
            TItem item = default(TItem);
            this.Entries.TryGetValue((TKey) key, out item);
            return item;
        }

        public bool AddItem(TItem theItem)
        {
            if (theItem == null)
            {
                return false;
            }
            this.Entries.Add(theItem.Key, theItem);
            return base.Add(theItem);
        }

        public bool RemoveKey(TKey theKey)
        {
            TItem item = default(TItem);
            if (!(this.Entries.TryGetValue(theKey, out item)))
            {
                return false;
            }
            // Removal goes through the virtual Remove so that both collections are updated. The
            // item is disposed only after both removals succeed.
            if (!(this.Remove(item)))
            {
                return false;
            }
            item.Dispose();
            return true;
        }

        public bool ContainsKey(TKey theKey)
        {
            return this.Entries.ContainsKey(theKey);
        }

        public bool TryGetItem(TKey theKey, out TItem item)
        {
            return this.Entries.TryGetValue(theKey, out item);
        }
    }

    public class EntryCollection<TKey, TItem> : KeyedStore<TKey, TItem>, IAttributed, IContainer, IKeyedCollection, IEnumerable, IDisposable where TKey: IComparable<TKey> where TItem: class, IKeyed<TKey>, new()
    {
        public static readonly string ItemTypeName;
        public static readonly int ItemKeyIndex;

        public EntryCollection(string name) : base(name)
        {
        }

        public override ICopyable Clone()
        {
            return new EntryCollection<TKey, TItem>(this.Name).Copy(this);
        }

        public override ICopyable Allocate(string typeName)
        {
            // A null or empty name counts as a request for the default item type.
            if ((typeName == ItemTypeName) || ((typeName == null) || (typeName.Length == 0)))
            {
                return Activator.CreateInstance<TItem>();
            }
            return null;
        }

        public override string[] GetItemTypeNames()
        {
            return new string[] { ItemTypeName };
        }

        public override bool CanContain(string typeName)
        {
            // A null typeName throws NullReferenceException here rather than returning false.
            return typeName.Equals(ItemTypeName);
        }

        public virtual int GetKeyIndex()
        {
            return ItemKeyIndex;
        }

        /// <summary>
        /// Runs once per closed generic type, before its first use. Two fresh TItem instances
        /// supply the type name and the key index that Allocate, GetItemTypeNames, CanContain and
        /// GetKeyIndex use.
        /// </summary>
        static EntryCollection()
        {
            TItem typeSample = Activator.CreateInstance<TItem>();
            ItemTypeName = typeSample.GetTypeName();
            TItem keySample = Activator.CreateInstance<TItem>();
            ItemKeyIndex = keySample.KeyIndex;
        }
    }
}
