/*
 * Base class for groups of ICopyable children that keeps IChildNode parent links consistent: Add
 * attaches only items that have no parent, Remove detaches only items that have one, and Dispose
 * and Clear detach and dispose each child. Subclasses supply the storage through GetEnumerator and
 * Count. Copy rebuilds a group by allocating one new child per source child by its type name.
 */
using System.Collections;

namespace Data2
{
    public abstract class NodeContainer : TypedObject, ICopyable, IContainer, IAttributed, System.Collections.IEnumerable, System.IDisposable
    {
        /// <summary>
        /// Gets the child count.
        /// </summary>
        public virtual int Count
        {
            get { return 0; }
        }

        public override void Dispose()
        {
            // Children are detached and disposed but not removed; emptying the storage is left to
            // the subclass.
            foreach (ICopyable theChild in this)
            {
                IChildNode theParented = theChild as IChildNode;
                if (theParented != null) theParented.Parent = null;
                theChild.Dispose();
            }
        }

        public override ICopyable Copy(ICopyable from)
        {
            // A source that is not an IContainer leaves this group unchanged.
            IContainer fromGroup = from as IContainer;
            if (fromGroup != null)
            {
                this.Clear();

                foreach(ICopyable theChildFrom in (System.Collections.IEnumerable)fromGroup)
                {
                    ICopyable theChild = this.Allocate(theChildFrom.GetTypeName());
                    if (theChild == null)
                    {
                        // Fallback for an unknown type name; a child that is still null after it
                        // is skipped and not copied.
                        theChild = Allocate(string.Empty);
                        if (theChild == null) continue;
                    }

                    theChild.Copy(theChildFrom);
                    // Add is virtual, so the subclass stores the copy and the base links its
                    // Parent.
                    this.Add(theChild);
                }
            }

            return(this);
        }

        /// <summary>
        /// Contains
        /// </summary>
        public virtual bool Contains(ICopyable theItem)
        {
            foreach (ICopyable item in this)
            {
                // Membership is decided by identity, not equality.
                if (object.ReferenceEquals(item, theItem)) return(true);
            }

            return(false);
        }

        /// <summary>
        /// Can contain only items of the type names returned from the GetItemTypeNames method
        /// </summary>
        public virtual bool CanContain(string theItemTypeName)
        {
            return(true);
        }

        /// <summary>
        /// Add item
        /// </summary>
        public virtual bool Add(ICopyable theItem)
        {
            // Items that do not implement IChildNode are always accepted; a child that already has
            // a parent is refused, so no child sits in two groups.
            IChildNode theParented = theItem as IChildNode;
            if (theParented != null)
            {
                // accept only if not parented
                if (theParented.Parent != null) return(false);
                theParented.Parent = this;
            }

            return(true);
        }

        /// <summary>
        /// Permanently removes the specified item from the group.
        /// </summary>
        public virtual bool Remove(ICopyable theItem)
        {
            // un-parent theItem only if it is parentable
            IChildNode theParented = theItem as IChildNode;
            // Items that do not implement IChildNode always report success.
            if (theParented != null)
            {
                // remove only if it was added
                if (theParented.Parent == null) return(false);
                theParented.Parent = null;
            }

            return(true);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public virtual void Clear()
        {
            // Children are disposed but stay in storage; subclasses empty it after this runs.
            foreach (ICopyable theChild in this)
            {
                IChildNode theParented = theChild as IChildNode;
                if (theParented != null) theParented.Parent = null;
                theChild.Dispose();
            }
        }

        public virtual ICopyable Allocate(string themTypeName) { return null; }
        public virtual string[] GetItemTypeNames() { return new string[0]; }
        public abstract System.Collections.IEnumerator GetEnumerator();
    }
}
