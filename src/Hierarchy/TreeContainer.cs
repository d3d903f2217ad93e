/*
 * Named list of TreeItem objects that keeps each item's parent link in step with membership.
 * AddItem accepts only items without a parent, RemoveItem only items whose parent is this
 * container, and Clear detaches every item before emptying the list.
 */
namespace Hierarchy
{
    using System.Collections.Generic;

    public class TreeContainer
    {
        protected string Name;
        protected List<TreeItem> ItemList;

        public TreeContainer(string name)
        {
            this.Name = string.Empty;
            this.ItemList = new List<TreeItem>();
            this.Name = name;
        }

        public string GetName() =>
            this.Name;

        public bool AddItem(TreeItem item)
        {
            if ((item == null) || (item.GetParent() != null))
            {
                return false;
            }
            item.SetParent(this);
            this.ItemList.Add(item);
            return true;
        }

        public bool RemoveItem(TreeItem item)
        {
            if ((item == null) || (item.GetParent() != this))
            {
                return false;
            }
            item.SetParent(null);
            this.ItemList.Remove(item);
            return true;
        }

        public void Clear()
        {
            using (List<TreeItem>.Enumerator enumerator = this.ItemList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    enumerator.Current.SetParent(null);
                }
            }
            this.ItemList.Clear();
        }

        /// <summary>
        /// Returning the struct enumerator lets foreach walk the items without boxing it.
        /// </summary>
        public List<TreeItem>.Enumerator GetEnumerator() =>
            this.ItemList.GetEnumerator();

        public override string ToString() =>
            this.Name;

        /// <summary>
        /// Exposes the live list itself, not a copy. Parent links are kept in step only by AddItem,
        /// RemoveItem and Clear.
        /// </summary>
        public List<TreeItem> Items =>
            this.ItemList;
    }
}
