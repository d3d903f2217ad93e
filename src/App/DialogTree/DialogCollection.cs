/*
 * Stores dialog records keyed by string and offers two-level lookups that find a dialog by its key
 * and then a node in that dialog's Nodes collection. Loading from and saving to a path are
 * forwarded to FormatRegistry, with the collection itself as the target.
 */
using Containers;
using Serialization;
using Serialization2;
using Data2;

namespace App.DialogTree
{
    public class DialogCollection : NamedItemCollection<string, DialogRecord>, IChildNode
    {
        public const string ElementName = "dialogs";

        public DialogCollection() : base(ElementName)
        {
        }
        
        protected ICopyable ParentRef;
        
        public ICopyable Parent
        {
            get { return ParentRef; }
            set { ParentRef = value; }
        }

        public override string ToString()
        {
            return GetTypeName();
        }

        public override ICopyable Clone()
        {
            return new DialogCollection().Copy(this);
        }

        public override int GetKeyIndex()
        {
            return 0;
        }

        public override bool IsValidKey(string key)
        {
            // Any non-null key is accepted, including the empty string.
            return null != key;
        }

        public bool ContainsNode(string dialogKey, string nodeKey)
        {
            // A missing dialog ends the lookup with false before Nodes is touched; FindNode below
            // does the same but returns null.
            DialogRecord dialog = Find(dialogKey);
            if (null == dialog)
                return false;
            return dialog.Nodes.ContainsKey(nodeKey);
        }

        public DialogNode FindNode(string dialogKey, string nodeKey)
        {
            DialogRecord dialog = Find(dialogKey);
            if (null == dialog)
                return null;
            return dialog.Nodes.Find(nodeKey);
        }

        public bool IsResolved(string path)
        {
            // Returns the result of FormatRegistry.Load filling this collection from path;
            // IsPending does the same with Save.
            return FormatRegistry.Load(path, (ICopyable)this);
        }

        public bool IsPending(string path)
        {
            return FormatRegistry.Save(path, (ICopyable)this);
        }
    }
}
