/*
 * Groups variables and nested folders under one name inside a variable tree whose root is a
 * VariableCollection. Each folder keeps a reference to that root, set through the Parent property
 * and pushed down to subfolders by SetContainer. Every add, insert or removal in the folder passes
 * the affected variable, or the whole contents of an affected subfolder, to the root's flat index.
 * Renames use the same remove-then-reinsert path as Variable, so the parent's keyed lookup stays
 * current. The name is the folder's only serialized attribute. GetPath walks up the tree and
 * ForEachVariable walks down it.
 */
using Containers;
using Data2;
using Serialization;
using db;

namespace VariableTree
{
    /// <summary>
    /// A folder of variables and subfolders; folder names need only be unique among siblings, while
    /// variables inside report to the root collection.
    /// </summary>
    public class VariableFolder : KeyedList<string, IKeyed<string>>, IKeyed<string>, IChildNode, ICopyable, System.IDisposable, IAttributed
    {
        public const string FolderName = "folder";
        public VariableFolder() : base(FolderName) { }
        /// <summary>
        /// The list this folder sits in, either the root collection or another folder, cast from
        /// whatever is assigned to Parent.
        /// </summary>
        protected KeyedList<string, IKeyed<string>> parentCollection;
        protected string name;
        /// <summary>
        /// The tree's root, used for variable indexing. It is null while the folder is not under a
        /// root and is kept in step by SetContainer.
        /// </summary>
        protected VariableCollection container;
        static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(79748) });

        #region HashMap

        ICopyable IChildNode.Parent
        {
            get { return parentCollection; }
            set
            {
                // Whenever a folder is attached, the root collection is propagated down so
                // variables added later get indexed.
                parentCollection = value as KeyedList<string, IKeyed<string>>;
                if (value != null)
                {
                    VariableCollection variables = value as VariableCollection;
                    if (variables != null)
                    {
                        SetContainer(variables);
                    }
                    VariableFolder folder = value as VariableFolder;
                    if (folder != null)
                    {
                        // Nested under another folder, it inherits that folder's root, which is
                        // null if that folder is not attached yet.
                        SetContainer(folder.Container);
                    }
                }
                else
                {
                    // Detaching clears the root here and in all subfolders; this setter does not
                    // remove the contained variables from the root's index.
                    SetContainer(null);
                }
            }
        }

        string IKeyed<string>.Key
        {
            get { return name; }
            set { SetName(value); }
        }

        int IKeyed<string>.KeyIndex { get { return 0; } }

        #endregion

        #region Swap

        public KeyedList<string, IKeyed<string>> GetParentCollection()
        {
            return parentCollection;
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Unlike Variable.SetName, this only checks the new name for a clash with siblings; the
        /// parent's IsValidKey is not called here.
        /// </summary>
        public void SetName(string key)
        {
            if (name != key)
            {
                if (parentCollection != null)
                {
                    // The rename does nothing when a sibling already uses the new name.
                    if (!parentCollection.ContainsKey(key))
                    {
                        KeyedList<string, IKeyed<string>> thisParent = parentCollection;
                        // The position is captured so the folder returns to the same slot after
                        // being re-keyed.
                        int index = parentCollection.IndexOf(this);
                        // When the parent is a VariableCollection or an attached folder, removing
                        // under the old name also unindexes this folder's variables from the root,
                        // and the Insert below indexes them again.
                        thisParent.RemoveKey(name);
                        name = key;
                        thisParent.Insert(index, this);
                    }
                }
                else
                {
                    // A detached folder accepts any name, including null.
                    name = key;
                }
            }
        }

        public VariableCollection Container { get { return container; } }

        #endregion

        public override string ToString()
        {
            return name;
        }

        public override ICopyable Clone()
        {
            return new VariableFolder().Copy(this);
        }

        /// <summary>
        /// SetName applies the sibling check, so a folder already in a parent keeps its own name
        /// when the source's name is taken there.
        /// </summary>
        public override ICopyable Copy(ICopyable arg)
        {
            VariableFolder v = arg as VariableFolder;
            if (null != v)
            {
                SetName(v.GetName());
            }
            // The name is set first, then the base copies the children.
            return base.Copy(arg);
        }

        /// <summary>
        /// Maps a serialized node name to a new empty child: "folder" and "variable" give their
        /// types, an empty name gives a Variable, and any other name gives null.
        /// </summary>
        public override ICopyable Allocate(string nodeName)
        {
            switch (nodeName)
            {
                case VariableFolder.FolderName:
                    return new VariableFolder();
                case Variable.VariableKindName:
                    return new Variable();
            }
            if (nodeName == string.Empty)
            {
                return new Variable();
            }
            return null;
        }

        #region HashContainer & List

        /// <summary>
        /// Example: when this folder has a root, adding a subfolder that holds variables x and y
        /// and a nested folder with z indexes x, y and z in the root.
        /// </summary>
        public override bool Add(ICopyable item)
        {
            if (!base.Add(item))
            {
                return false;
            }

            // With no root attached, items are only listed; indexing happens when the folder is
            // later attached and its contents are indexed.
            if (container != null)
            {
                Variable variable = item as Variable;
                if (variable != null)
                {
                    container.IndexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    container.IndexFolder(folder);
                }
            }
            return true;
        }

        /// <summary>
        /// Unindexing runs only after the base list confirms the removal, so removing an item that
        /// is not here touches no index.
        /// </summary>
        public override bool Remove(ICopyable item)
        {
            if (!base.Remove(item))
            {
                return false;
            }

            if (container != null)
            {
                Variable variable = item as Variable;
                if (variable != null)
                {
                    container.UnindexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    container.UnindexFolder(folder);
                }
            }
            return true;
        }

        /// <summary>
        /// Same index handling as Add, after the base has placed the item at the given position.
        /// </summary>
        public override bool Insert(int index, ICopyable item)
        {
            if (!base.Insert(index, item))
            {
                return false;
            }

            if (container != null)
            {
                Variable variable = item as Variable;
                if (variable != null)
                {
                    container.IndexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    container.IndexFolder(folder);
                }
            }
            return true;
        }

        public override bool RemoveAt(int index)
        {
            // The item is read first so a reference is still held for unindexing after its slot is
            // removed.
            IKeyed<string> item = Items[index];
            if (!base.RemoveAt(index))
            {
                return false;
            }

            if (container != null)
            {
                Variable variable = item as Variable;
                if (variable != null)
                {
                    container.UnindexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    container.UnindexFolder(folder);
                }
            }
            return true;
        }

        public override bool RemoveKey(string key)
        {
            IKeyed<string> item;
            // The lookup uses this folder's own key map first, so a key that names no direct child
            // returns false without calling the base.
            if (itemsByKey.TryGetValue(key, out item))
            {
                if (!base.RemoveKey(key))
                {
                    return false;
                }

                if (container != null)
                {
                    Variable variable = item as Variable;
                    if (variable != null)
                    {
                        container.UnindexVariable(variable);
                    }
                    VariableFolder folder = item as VariableFolder;
                    if (folder != null)
                    {
                        container.UnindexFolder(folder);
                    }
                }
                return true;
            }
            return false;
        }

        public override string[] GetItemTypeNames()
        {
            return new[] { Variable.VariableKindName, VariableFolder.FolderName };
        }

        public override bool CanContain(string nodeName)
        {
            switch (nodeName)
            {
                case Variable.VariableKindName:
                case VariableFolder.FolderName:
                    return true;
            }
            return base.CanContain(nodeName);
        }

        public override int GetKeyIndex()
        {
            return 0;
        }

        /// <summary>
        /// Example: "a&lt;b" fails on a reserved character. "speed" passes while the folder is
        /// detached, and once attached it passes only if no variable anywhere in the tree is named
        /// "speed".
        /// </summary>
        public override bool IsValidKey(string key)
        {
            if (key == null || key.IndexOfAny(new[] { '@', '!', '>', '<' }) >= 0)
            {
                return false;
            }
            // Detached folders check only reserved characters; attached ones also reject names
            // already used by any variable in the tree.
            return container == null || (container != null && !container.ContainsVariableKey(key));
        }

        #endregion

        #region IObtainable

        public override string GetAttributeName(int attributeIndex)
        {
            if (attributeIndex >= 0 && attributeIndex < 1)
            {
                return attributeNames.GetName(attributeIndex);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName)
        {
            int index = attributeNames.IndexOf(attributeName);
            if (index >= 0)
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Loading the key goes through SetName instead of writing the field, so a folder that
        /// already has a parent is subject to the sibling clash check.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader content)
        {
            switch ((FolderAttribute)index)
            {
                case FolderAttribute.Key:
                    SetName(ReaderExtensions.ReadString(content));
                    return true;
            }
            return false;
        }

        public override bool GetAttribute(int index, AttributeWriter writeTo)
        {
            switch ((FolderAttribute)index)
            {
                case FolderAttribute.Key:
                    writeTo.Write(name);
                    return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int index)
        {
            // Only the key attribute exists; any other index is never default.
            return (FolderAttribute)index == FolderAttribute.Key && string.IsNullOrEmpty(name);
        }

        public override int GetAttributeCount()
        {
            return 1;
        }

        /// <summary>
        /// Recurses through every nested level, so one call on a top folder updates the whole
        /// subtree. It changes no index entries itself.
        /// </summary>
        public void SetContainer(VariableCollection value)
        {
            container = value;
            // Only subfolders need the root; variables hold no reference to it.
            foreach (IKeyed<string> item in this)
            {
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    folder.SetContainer(value);
                }
            }
        }

        /// <summary>
        /// A folder with no parent returns just its own name, so a root-level folder named "a"
        /// gives "a".
        /// </summary>
        public string GetPath()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Walks up while parents are folders and stops at the root collection, so the path
            // excludes it; for example, "a/b" for folder b inside a.
            for (IChildNode node = this; node != null; node = node.Parent as IChildNode)
            {
                VariableFolder folder = node as VariableFolder;
                if (folder == null)
                {
                    break;
                }
                if (sb.Length != 0)
                {
                    // The separator is added in front only when a deeper name is already present,
                    // so the path never starts or ends with "/".
                    sb.Insert(0, '/');
                }
                sb.Insert(0, folder.GetName());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Goes depth first and in reverse order at each level. For items [v1, f holding v2, v3]
        /// the action sees v3, then v2, then v1.
        /// </summary>
        public void ForEachVariable(System.Action<Variable> theAction)
        {
            // Iterates backwards so the action may remove the current item without skipping
            // others.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                IKeyed<string> item = Items[i];
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    folder.ForEachVariable(theAction);
                }
                Variable variable = item as Variable;
                if (variable != null)
                {
                    theAction.Invoke(variable);
                }
            }
        }

        #endregion
    }
}
