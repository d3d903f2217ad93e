/*
 * Generic list containers that keep their items in a typed List alongside the NodeContainer base.
 * ItemCollection accepts only items of its element type: adds, inserts and removals update the
 * list and the base container together, and return false for other objects. TypedItemCollection
 * adds an item type name, read once from a new instance. Allocate and CanContain use that name to
 * create or accept items.
 */
namespace Containers
{
    using System;
    using System.Reflection;
    using System.Collections;
    using System.Collections.Generic;
    using Data2;

    // A list of items with unspecified type
    [DefaultMember("Item")]
    public class ItemCollection<TItem> : NodeContainer, ICopyable, IContainer, IIndexedNodes, IAttributed, IEnumerable, IEnumerable<TItem>, IDisposable
        where TItem : class, ICopyable
    {
        protected string TypeName = string.Empty;
        /// <summary>
        /// Count, indexing and enumeration all read this list, not the base container.
        /// </summary>
        protected List<TItem> Items = new List<TItem>();

        public ItemCollection(string typeName)
        {
            TypeName = typeName;
        }

        #region GuiObject.List<TItem> members

        public override int Count
        {
            get { return Items.Count; }
        }

        public TItem GetItem(int index)
        {
            return Items[index];
        }

        #endregion

        #region GuiObject.List members

        ICopyable IIndexedNodes.this[int index]
        {
            get { return Items[index]; }
        }

        #endregion

        #region GuiObject.BaseAttribute Members

        public override string ToString()
        {
            return "" + TypeName + ": (Count: " + Items.Count + ")";
        }

        public override string GetTypeName()
        {
            return TypeName;
        }

        /// <summary>
        /// Clears the list after the base disposal without disposing the items; only RemoveAt
        /// disposes an item.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Items.Clear();
        }

        public override ICopyable Clone()
        {
            return new ItemCollection<TItem>(TypeName).Copy(this);
        }

        #endregion

        #region GuiObject.List Members

        public override bool Contains(ICopyable item)
        {
            TItem tItem = item as TItem;
            if (null == tItem)
            {
                return false;
            }
            return Items.Contains(tItem);
        }

        /// <summary>
        /// An object of another type returns false and touches neither store. An accepted item is
        /// appended to the list and then passed to the base container, whose result is returned.
        /// </summary>
        public override bool Add(ICopyable item)
        {
            TItem tItem = item as TItem;
            if (null == tItem)
            {
                return false;
            }
            Items.Add(tItem);
            return base.Add(item);
        }

        /// <summary>
        /// The base container is told only when the item was actually in the list; a missing item
        /// returns false.
        /// </summary>
        public override bool Remove(ICopyable item)
        {
            TItem tItem = item as TItem;
            if (null == tItem)
            {
                return false;
            }
            if(false == Items.Remove(tItem))
            {
                return false;
            }
            return base.Remove(item);
        }

        public override IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator() as IEnumerator;
        }

        public override void Clear()
        {
            base.Clear();
            Items.Clear();
        }
        /// <summary>
        /// The list insert throws ArgumentOutOfRangeException for an index outside 0 to Count; the
        /// item is then registered through base.Add.
        /// </summary>
        public virtual bool Insert(int index, ICopyable item)
        {
            TItem tItem = item as TItem;
            if (tItem == null)
            {
                return false;
            }
            Items.Insert(index, tItem);
            return base.Add(item);
        }

        public virtual int IndexOf(ICopyable item)
        {
            TItem tItem = item as TItem;
            if (tItem == null)
            {
                return -1;
            }
            return Items.IndexOf(tItem);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an invalid index. Otherwise it removes the item
        /// from the base container and the list, then disposes it, so callers must not use the item
        /// afterwards; the result is always true.
        /// </summary>
        public virtual bool RemoveAt(int index)
        {
            TItem tItem = Items[index];
            base.Remove(tItem);
            Items.RemoveAt(index);
            if (null != tItem)
            {
                tItem.Dispose();
            }
            return true;
        }

        #endregion

        #region GuiObject.IEnumerable<TItem> Members

        IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        #endregion

        #region GuiObject.List frequently used methods

        public bool ContainsItem(TItem theItem)
        {
            return Items.Contains(theItem);
        }

        public TItem FindItem(Predicate<TItem> thePredicate)
        {
            return Items.Find(thePredicate);
        }

        /// <summary>
        /// A null action throws ArgumentNullException. The action must not add or remove items,
        /// because the list enumerator then throws InvalidOperationException.
        /// </summary>
        public void ForEachItem(Action<TItem> theAction)
        {
            if (null == theAction)
            {
                throw new ArgumentNullException();
            }

            foreach (TItem item in Items)
            {
                theAction.Invoke(item);
            }
        }

        #endregion
    }

    // List with only one type to contain
    public class TypedItemCollection<TItem> : ItemCollection<TItem> where TItem : class, ICopyable, new()
    {
        public static readonly string ItemTypeName;

        public TypedItemCollection(string typeName)
            : base(typeName)
        {
        }

        public override ICopyable Clone()
        {
            return new TypedItemCollection<TItem>(TypeName).Copy(this);
        }

        /// <summary>
        /// Runs once per item type and creates one TItem only to read its type name; for
        /// ViewCollection this gives ViewItem's "item".
        /// </summary>
        static TypedItemCollection()
        {
            TItem tItem = new TItem();
            ItemTypeName = tItem.GetTypeName();
        }

        /// <summary>
        /// Returns a new item when typeName is the element type's name or is null or empty; any
        /// other name gives null.
        /// </summary>
        public override ICopyable Allocate(string typeName)
        {
            if (typeName == TypedItemCollection<TItem>.ItemTypeName || string.IsNullOrEmpty(typeName))
            {
                return new TItem();
            }
            return null;

        }
        public override string[] GetItemTypeNames()
        {
            return new string[] { TypedItemCollection<TItem>.ItemTypeName };
        }

        /// <summary>
        /// Ordinal, case-sensitive match against the element type name. Unlike Allocate, an empty
        /// name is not accepted, and a null typeName throws NullReferenceException.
        /// </summary>
        public override bool CanContain(string typeName)
        {
            return typeName.Equals(TypedItemCollection<TItem>.ItemTypeName);
        }
    }
}
