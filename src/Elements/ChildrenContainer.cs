/*
 * Holds a scene node's child nodes and keeps the owner informed of changes. Each add or remove
 * override runs the base list operation first. Only when that succeeds does it call
 * OnAddedToParent or OnRemovedFromParent on the child, then OnChildAdded or OnChildRemoved on the
 * owner, so the owner node must be set before children are added or removed. Type allocation and
 * containment questions go to the owner when there is one. Keyed lookups search by name from the
 * owner's root, so they can reach nodes outside this container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Containers;
using Data2;

namespace Elements
{
	public class ChildrenContainer : ItemContainer<SceneNode>, IContainer, IKeyedCollection, IChildNode, ICopyable, IEnumerable, IDisposable, IAttributed
	{
		int IKeyedCollection.GetKeyIndex()
		{
			return 0;
		}

		Type IKeyedCollection.GetKeyType()
		{
			return typeof(string);
		}

		bool IKeyedCollection.IsValidKey(object theKey)
		{
			return theKey != null && !string.IsNullOrEmpty(theKey.ToString());
		}

		bool IKeyedCollection.ContainsKey(object theKey)
		{
			// Null and empty keys are rejected before any search.
			return theKey != null && !string.IsNullOrEmpty(theKey.ToString()) && ((IKeyedCollection)this).Find(theKey) != null;
		}

		ICopyable IKeyedCollection.Find(object theKey)
		{
			if (theKey == null)
			{
				return null;
			}
			// Searches the whole tree under the owner's root rather than just this list, so it
			// needs an owner node.
			return this.OwnerNode.Root.FindDescendantByName<SceneNode>(theKey.ToString());
		}

		bool IKeyedCollection.RemoveKey(object theKey)
		{
			if (theKey == null)
			{
				return false;
			}
			SceneNode node = this.OwnerNode.Root.FindDescendantByName<SceneNode>(theKey.ToString());
			if (node == null)
			{
				return false;
			}
			// The node is removed from whatever parent it has, which need not be this container's
			// owner.
			return node.GetParent().RemoveChild(node);
		}

		ICopyable IChildNode.Parent
		{
			get
			{
				return this.OwnerNode;
			}
			set
			{
				// A value that isn't a SceneNode clears the owner.
				this.OwnerNode = (value as SceneNode);
			}
		}

		public SceneNode GetOwnerNode()
		{
			return this.OwnerNode;
		}

		public void SetOwnerNode(SceneNode theValue)
		{
			this.OwnerNode = theValue;
		}

		public override ICopyable Allocate(string theTypeName)
		{
			// Without an owner nothing can be allocated.
			if (this.OwnerNode == null)
			{
				return null;
			}
			return this.OwnerNode.AllocateChild(theTypeName);
		}

		public override string[] GetItemTypeNames()
		{
			if (this.OwnerNode == null)
			{
				// An unowned container falls back to the single item type of
				// ItemContainer<SceneNode>.
				return base.GetItemTypeNames();
			}
			return this.OwnerNode.GetChildrenTypeNames();
		}

		public override bool CanContain(string theTypeName)
		{
			if (this.OwnerNode == null)
			{
				return base.CanContain(theTypeName);
			}
			return this.OwnerNode.CanContainChildren(theTypeName);
		}

		public override ICopyable Copy(ICopyable theOther)
		{
			ChildrenContainer text = theOther as ChildrenContainer;
			// Clear keeps locked children, so after a copy this holds its own locked children
			// followed by clones of the source's unlocked ones. Locked source children are not
			// copied.
			this.Clear();
			if (text != null)
			{
				for (LinkedListNode<SceneNode> linkedListNode = text.items.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
				{
					if (!linkedListNode.Value.IsLocked())
					{
						// AddLast here is the override, so each clone triggers the add
						// notifications.
						this.AddLast(linkedListNode.Value.Clone() as SceneNode);
					}
				}
			}
			return this;
		}

		public override bool Add(ICopyable theItem)
		{
			if (!base.Add(theItem))
			{
				return false;
			}
			SceneNode node = theItem as SceneNode;
			// A non-SceneNode item yields false with no notifications, although the base add has
			// already taken place.
			if (node == null)
			{
				return false;
			}
			// The child is told first, then the owner.
			node.OnAddedToParent();
			this.OwnerNode.OnChildAdded(node);
			return true;
		}

		public override bool Remove(ICopyable theItem)
		{
			if (!base.Remove(theItem))
			{
				return false;
			}
			SceneNode node = theItem as SceneNode;
			if (node == null)
			{
				return false;
			}
			node.OnRemovedFromParent();
			this.OwnerNode.OnChildRemoved(node);
			return true;
		}

		public override LinkedListNode<SceneNode> AddAfter(LinkedListNode<SceneNode> theAfter, SceneNode theItem)
		{
			LinkedListNode<SceneNode> linkedListNode = base.AddAfter(theAfter, theItem);
			if (linkedListNode == null)
			{
				return null;
			}
			theItem.OnAddedToParent();
			this.OwnerNode.OnChildAdded(theItem);
			return linkedListNode;
		}

		public override LinkedListNode<SceneNode> AddBefore(LinkedListNode<SceneNode> theBefore, SceneNode theItem)
		{
			LinkedListNode<SceneNode> linkedListNode = base.AddBefore(theBefore, theItem);
			if (linkedListNode == null)
			{
				return null;
			}
			theItem.OnAddedToParent();
			this.OwnerNode.OnChildAdded(theItem);
			return linkedListNode;
		}

		public override LinkedListNode<SceneNode> AddLast(SceneNode theItem)
		{
			LinkedListNode<SceneNode> linkedListNode = base.AddLast(theItem);
			if (linkedListNode == null)
			{
				return null;
			}
			theItem.OnAddedToParent();
			this.OwnerNode.OnChildAdded(theItem);
			return linkedListNode;
		}

		public override bool AddLast(LinkedListNode<SceneNode> theNode)
		{
			if (!base.AddLast(theNode))
			{
				return false;
			}
			theNode.Value.OnAddedToParent();
			this.OwnerNode.OnChildAdded(theNode.Value);
			return true;
		}

		public override LinkedListNode<SceneNode> AddFirst(SceneNode theItem)
		{
			LinkedListNode<SceneNode> linkedListNode = base.AddFirst(theItem);
			if (linkedListNode == null)
			{
				return null;
			}
			theItem.OnAddedToParent();
			this.OwnerNode.OnChildAdded(theItem);
			return linkedListNode;
		}

		public override bool AddFirst(LinkedListNode<SceneNode> theNode)
		{
			if (!base.AddFirst(theNode))
			{
				return false;
			}
			theNode.Value.OnAddedToParent();
			this.OwnerNode.OnChildAdded(theNode.Value);
			return true;
		}

		public override bool Remove(SceneNode theItem)
		{
			if (!base.Remove(theItem))
			{
				return false;
			}
			theItem.OnRemovedFromParent();
			this.OwnerNode.OnChildRemoved(theItem);
			return true;
		}

		public override bool Remove(LinkedListNode<SceneNode> theNode)
		{
			if (!base.Remove(theNode))
			{
				return false;
			}
			theNode.Value.OnRemovedFromParent();
			this.OwnerNode.OnChildRemoved(theNode.Value);
			return true;
		}

		public override void Clear()
		{
			// Clear bypasses the Remove overrides, so no removal notifications are sent. Each
			// unlocked child is detached, disposed and dropped, and locked children remain.
			LinkedListNode<SceneNode> linkedListNode = this.items.First;
			while (linkedListNode != null)
			{
				// Next is read before the node is removed, because a removed LinkedListNode no
				// longer links to its neighbours.
				LinkedListNode<SceneNode> next = linkedListNode.Next;
				if (!linkedListNode.Value.IsLocked())
				{
					((IChildNode)linkedListNode.Value).Parent = null;
					linkedListNode.Value.Dispose();
					this.items.Remove(linkedListNode);
				}
				linkedListNode = next;
			}
		}

		public const string ChildrenKey = "children";

		/// <summary>
		/// The container's name is the ChildrenKey constant.
		/// </summary>
		public ChildrenContainer() : base(ChildrenKey)
		{
		}

		protected SceneNode OwnerNode;
	}
}
