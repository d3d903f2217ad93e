/*
 * Named item with display text that can belong to one TreeContainer at a time.
 */
namespace Hierarchy
{
    public class TreeItem
    {
        protected string Name;
        protected string DisplayText;
        protected TreeContainer Parent;

        public TreeItem(TreeContainer container, string name, string text)
        {
            this.Name = string.Empty;
            this.DisplayText = string.Empty;
            if (container != null)
            {
                // The item joins the container before Name and DisplayText are assigned, so during
                // AddItem both are still empty strings.
                container.AddItem(this);
            }
            this.Name = name;
            this.DisplayText = text;
        }

        public override string ToString()
        {
            return this.DisplayText;
        }

        public TreeContainer GetParent() =>
            this.Parent;

        /// <summary>
        /// Only stores the link. TreeContainer calls this from AddItem, RemoveItem and Clear, which
        /// also update the container's list.
        /// </summary>
        public void SetParent(TreeContainer parent)
        {
            this.Parent = parent;
        }

        public string GetName() =>
            this.Name;

        public string Text
        {
            get
            {
                return this.DisplayText;
            }
            set
            {
                this.DisplayText = value;
            }
        }
    }
}
