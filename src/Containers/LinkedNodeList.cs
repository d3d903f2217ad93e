/*
 * Keeps items of type TItem in a LinkedList<TItem> and sends each insertion and removal through
 * the NodeContainer base, so items that are IChildNode get their Parent set or cleared. The typed
 * public methods work on items and LinkedListNode objects directly. The ICopyable overrides and
 * the explicit ILinkedNodes members cast with as TItem and return false or null when an item has
 * another type. Lookups by item use the first equal match from the front of the list. Enumeration,
 * Dispose and Clear all use the same list, and the base Dispose and Clear walk it before it is
 * emptied.
 */
using System.Collections;
using System.Collections.Generic;
using Data2;

namespace Containers
{
    /// <summary>
    /// Double Linked List Group base
    /// </summary>
    public class LinkedNodeList<TItem> : Data2.NodeContainer, Data2.ICopyable, Data2.IContainer, ILinkedNodes, Data2.IAttributed, System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<TItem>, System.IDisposable
        where TItem : class, Data2.ICopyable
    {
        /// <summary>
        /// Returns the name of this type of interface.
        /// </summary>
        protected string typeName;

        /// <summary>
        /// Item list
        /// </summary>
        protected System.Collections.Generic.LinkedList<TItem> items;

        /// <summary>
        /// The group's type name ends up as groupTypeName, and the item list starts empty.
        /// </summary>
        public LinkedNodeList(string groupTypeName)
        {
            this.typeName = "GenericGroup";
            this.items = new LinkedList<TItem>();

            // fixed name only
            this.typeName = groupTypeName;
        }

        /// <summary>
        /// Gets the child count.
        /// </summary>
        public override int Count
        {
            // Count reads the wrapped list, so it reflects every add and remove made through this
            // class.
            get { return this.items.Count; }
        }

        Data2.ICopyable ILinkedNodes.First
        {
            get
            {
                // On an empty list both ends return null instead of throwing.
                TItem first = (this.items.First != null ? this.items.First.Value : default(TItem));
                return (Data2.ICopyable)first;
            }
        }

        Data2.ICopyable ILinkedNodes.Last
        {
            get
            {
                TItem last = (this.items.Last != null ? this.items.Last.Value : default(TItem));
                return (Data2.ICopyable)last;
            }
        }

        /// <summary>
        /// Returns the raw end nodes, or null when the list is empty; callers can walk Next and
        /// Previous from them or pass them to AddAfter, AddBefore and Remove(node).
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.LinkedListNode<TItem> GetFirstNode()
        {
            return this.items.First;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.LinkedListNode<TItem> GetLastNode()
        {
            return this.items.Last;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Example: type name Group with three items gives "Group, count: 3 " with a trailing
            // space.
            return string.Format("{0}, count: {1} ", this.typeName, this.items.Count);
        }

        /// <summary>
        /// Returns a type name.
        /// </summary>
        public override string GetTypeName()
        {
            return this.typeName;
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public override void Dispose()
        {
            // The base Dispose walks this list through GetEnumerator to clear each child's Parent
            // and dispose it, so it has to run before the list is emptied.
            base.Dispose();
            this.items.Clear();
        }

        public override Data2.ICopyable Copy(Data2.ICopyable from)
        {
            // The base clears this group and then re-adds one allocated copy for each source
            // child.
            return (base.Copy(from));
        }

        public override Data2.ICopyable Clone()
        {
            // The clone keeps the type name; its items come only from the base copy, so they
            // depend on what Allocate returns.
            return new LinkedNodeList<TItem>(this.typeName).Copy(this);
        }

        /// <summary>
        /// Create an object type for writing and reading; the generic list knows no item type.
        /// </summary>
        public override Data2.ICopyable Allocate(string themTypeName)
        {
            // Returning null makes NodeContainer.Copy skip each source child, even after its retry
            // with an empty type name, so copies made at this level carry no items.
            return (null);
        }

        public override string[] GetItemTypeNames()
        {
            return (new string[0]);
        }

        /// <summary>
        /// Contains
        /// </summary>
        public override bool Contains(Data2.ICopyable theItem)
        {
            // An item that is not a TItem cannot be in the list, so a failed cast answers false;
            // the match uses the item's Equals, not reference identity as the base Contains does.
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;

            return(this.items.Contains(itemWithType));
        }

        public override bool Add(Data2.ICopyable theItem)
        {
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;

            // The item is appended before the base sets its Parent; the method returns whatever
            // the base reports.
            this.items.AddLast(itemWithType);
            return base.Add(theItem);
        }

        /// <summary>
        /// Removes an element
        /// </summary>
        public override bool Remove(Data2.ICopyable theItem)
        {
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;

            // LinkedList.Remove drops the first equal item from the front; the base unparents the
            // item only after that removal succeeded.
            if (this.items.Remove(itemWithType) == false) return false;
            return base.Remove(theItem);
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            // The list's enumerator throws if the list changes during the loop; ForEachItem is the
            // walk that allows the current item to be removed.
            return (System.Collections.IEnumerator)(this.items.GetEnumerator());
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public override void Clear()
        {
            // Order matters: the base disposes and unparents each child while it enumerates the
            // list, and only then is the list emptied.
            base.Clear();
            this.items.Clear();
        }

        /// <summary>
        /// Adds theItem after theAfter.
        /// </summary>
        public virtual System.Collections.Generic.LinkedListNode<TItem> AddAfter(System.Collections.Generic.LinkedListNode<TItem> theAfter, TItem theItem)
        {
            if (theItem == null) return (null);
            // LinkedList.AddAfter throws when theAfter is null or belongs to another list; the
            // caller gets the new node, and the base Add result is not passed on.
            LinkedListNode<TItem> theResultNode = this.items.AddAfter(theAfter, theItem);
            base.Add(theItem);
            return (theResultNode);
        }

        /// <summary>
        /// Adds theItem before theBefore.
        /// </summary>
        public virtual System.Collections.Generic.LinkedListNode<TItem> AddBefore(System.Collections.Generic.LinkedListNode<TItem> theBefore, TItem theItem)
        {
            if (theItem == null) return (null);

            // Same contract as AddAfter, but the item is inserted ahead of theBefore.
            LinkedListNode<TItem> theResultNode = this.items.AddBefore(theBefore, theItem);
            base.Add(theItem);
            return (theResultNode);
        }

        /// <summary>
        /// Adds theItem to the end.
        /// </summary>
        public virtual System.Collections.Generic.LinkedListNode<TItem> AddLast(TItem theItem)
        {
            if (theItem == null) return (null);
            LinkedListNode<TItem> theResultNode = this.items.AddLast(theItem);
            base.Add(theItem);
            return (theResultNode);
        }

        /// <summary>
        /// Adds theItem to the end.
        /// </summary>
        public virtual bool AddLast(System.Collections.Generic.LinkedListNode<TItem> theNode)
        {
            // Inserting a whole node throws if theNode already belongs to a list; a null node or a
            // node with a null Value is refused before that.
            if (theNode == null || theNode.Value == null) return (false);
            this.items.AddLast(theNode);
            return base.Add(theNode.Value);
        }

        /// <summary>
        /// Adds theItem at the beginning.
        /// </summary>
        public virtual System.Collections.Generic.LinkedListNode<TItem> AddFirst(TItem theItem)
        {
            if (theItem == null) return (null);
            LinkedListNode<TItem> theResultNode = this.items.AddFirst(theItem);
            base.Add(theItem);
            return (theResultNode);
        }

        /// <summary>
        /// Adds theItem at the beginning.
        /// </summary>
        public virtual bool AddFirst(System.Collections.Generic.LinkedListNode<TItem> theNode)
        {
            if (theNode == null || theNode.Value == null) return (false);
            this.items.AddFirst(theNode);
            return base.Add(theNode.Value);
        }

        public virtual bool Remove(TItem theItem)
        {
            // No type check is needed here, because the parameter is already a TItem.
            if (this.items.Remove(theItem) == false) return (false);
            return base.Remove(theItem);
        }

        /// <summary>
        /// Removes the specified node from System.Collections.Generic.LinkedList.
        /// </summary>
        public virtual bool Remove(System.Collections.Generic.LinkedListNode<TItem> theNode)
        {
            if (theNode == null) return (false);
            TItem theItem = theNode.Value;

            // LinkedList.Remove(node) throws if theNode is not in this list; the base then clears
            // the removed item's Parent.
            this.items.Remove(theNode);
            return base.Remove(theItem);
        }

		System.Collections.Generic.IEnumerator<TItem> System.Collections.Generic.IEnumerable<TItem>.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        bool ILinkedNodes.AddLast(Data2.ICopyable theItem)
        {
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;
            // The typed overload returns a node or null, which becomes true or false here.
            return (this.AddLast(itemWithType) != null);
        }

        bool ILinkedNodes.AddFirst(Data2.ICopyable theItem)
        {
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;
            return (this.AddFirst(itemWithType) != null);
        }

        bool ILinkedNodes.AddAfter(Data2.ICopyable theAfter, Data2.ICopyable theItem)
        {
            TItem itemAfterWithType = theAfter as TItem;
            if (itemAfterWithType == null) return false;
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;
            // The anchor is found by value, as the first equal item from the front; an anchor that
            // is not in the list gives false rather than an exception.
            LinkedListNode<TItem> theAfterNode = this.FindItemNode(itemAfterWithType);
            if (theAfterNode == null) return (false);
            return (this.AddAfter(theAfterNode, itemWithType) != null);
        }

        bool ILinkedNodes.AddBefore(Data2.ICopyable theBefore, Data2.ICopyable theItem)
        {
            TItem itemBeforeWithType = theBefore as TItem;
            if (itemBeforeWithType == null) return false;
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return false;
            LinkedListNode<TItem> theBeforeNode = this.FindItemNode(itemBeforeWithType);
            if (theBeforeNode == null) return (false);
            return (this.AddBefore(theBeforeNode, itemWithType) != null);
        }

        /// <summary>
        /// Neighbours come from GetNextItem and GetPreviousItem; an item of another type gives
        /// null.
        /// </summary>
        Data2.ICopyable ILinkedNodes.NextNode(Data2.ICopyable theItem)
        {
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return (null);
            return (Data2.ICopyable)(this.GetNextItem(itemWithType));
        }

        Data2.ICopyable ILinkedNodes.PreviousNode(Data2.ICopyable theItem)
        {
            TItem itemWithType = theItem as TItem;
            if (itemWithType == null) return (null);
            return (Data2.ICopyable)(this.GetPreviousItem(itemWithType));
        }

        public TItem GetNextItem(TItem theItem)
        {
            // Find locates the first equal item, so with duplicates the neighbour of that first
            // copy is returned; a missing item or the last item gives null.
            LinkedListNode<TItem> theNode = this.items.Find(theItem);
            if (theNode == null || theNode.Next == null) return (default(TItem));
            else return (theNode.Next.Value);
        }

        public TItem GetPreviousItem(TItem theItem)
        {
            // Mirrors GetNextItem: a missing item or the first item gives null.
            LinkedListNode<TItem> theNode = this.items.Find(theItem);
            if (theNode == null || theNode.Previous == null) return (default(TItem));
            else return (theNode.Previous.Value);
        }

        /// <summary>
        /// Checks membership by value, without the ICopyable cast that Contains uses.
        /// </summary>
        public bool ContainsItem(TItem theItem)
        {
            return (this.items.Contains(theItem));
        }

        public System.Collections.Generic.LinkedListNode<TItem> FindItemNode(TItem theItem)
        {
            return (this.items.Find(theItem));
        }

        /// <summary>
        /// Removes the last element.
        /// </summary>
        public bool RemoveLast()
        {
            // Goes through Remove(node) so the removed item's Parent is cleared too; an empty list
            // gives false.
            if (this.items.Last == null) return (false);
            return (this.Remove(this.items.Last));
        }

        /// <summary>
        /// Removes the first element.
        /// </summary>
        public bool RemoveFirst()
        {
            if (this.items.First == null) return (false);
            return (this.Remove(this.items.First));
        }

        /// <summary>
        /// Finds the first node to meet the pred condition.
        /// </summary>
        public System.Collections.Generic.LinkedListNode<TItem> FindItemNodeWhere(System.Predicate<TItem> thePredicate)
        {
            // Scans linearly from the front and returns the first node whose value passes, or null
            // if none passes or the list is empty.
            LinkedListNode<TItem> theItem = this.items.First;
            while (theItem != null)
            {
                if (thePredicate(theItem.Value)) return (theItem);
                theItem = theItem.Next;
            }

            return (null);
        }

        public void ForEachItem(System.Action<TItem> theAction)
        {
            // starting at first
            LinkedListNode<TItem> theNode = this.items.First;
            while (theNode != null)
            {
                // Next is read before the action runs, so the action may remove the current item,
                // which clears that node's Next, without ending the walk early.
                TItem thisItem = theNode.Value;
                // walk forward
                theNode = theNode.Next;
                theAction(thisItem);
            }
        }
    }
}
