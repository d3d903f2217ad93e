/*
 * Holds variables and variable folders as a keyed list, and keeps a second, flat dictionary of
 * every Variable by name, including those nested at any depth in added folders. Each add, insert
 * or remove override runs the base operation first and updates the flat index only when it
 * succeeds, and folders are indexed or unindexed recursively. IsValidKey checks against this flat
 * index, so a new key must differ from every indexed variable name in the tree. The two path
 * methods pass the path and the collection to FormatRegistry.Load and FormatRegistry.Save and
 * return their results.
 */
using System.Collections.Generic;
using Containers;
using Data2;
using Serialization2;

namespace VariableTree
{
    public class VariableCollection : KeyedList<string, IKeyed<string>>, IChildNode
    {
        public const string VariablesName = "variables";
        public VariableCollection() : base(VariablesName) { }
        /// <summary>
        /// Keyed by Variable.GetName() rather than the list key, and folders themselves are never
        /// entered, only the variables inside them.
        /// </summary>
        protected Dictionary<string, Variable> itemsByKey2 = new Dictionary<string, Variable>();
        protected ICopyable parentNode;

        ICopyable IChildNode.Parent { get { return parentNode; } set { parentNode = value; } }

        #region Swap

        public ICopyable GetParentNode()
        {
            return parentNode;
        }

        public int GetCount()
        {
            // Counts the flat index, not the list: one top-level variable plus a folder holding
            // two gives 3, while ToString's Items.Count shows 2.
            return itemsByKey2.Count;
        }

        #endregion

        public override string ToString()
        {
            return string.Format("[{0}]<{1}>", GetTypeName(), Items.Count);
        }

        public override void Dispose()
        {
            base.Dispose();
            itemsByKey2.Clear();
        }

        public override ICopyable Clone()
        {
            return new VariableCollection().Copy(this);
        }

        public override ICopyable Allocate(string nodeName)
        {
            // An empty node name is treated as a plain Variable, and any other unknown name
            // returns null.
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

        public override bool Add(ICopyable Item)
        {
            // If the base list refuses the item, the flat index is left as it was.
            if (!base.Add(Item))
            {
                return false;
            }

            Variable variable = Item as Variable;
            if (variable != null)
            {
                IndexVariable(variable);
            }
            VariableFolder folder = Item as VariableFolder;
            if (folder != null)
            {
                IndexFolder(folder);
            }
            return true;
        }

        public override bool Remove(ICopyable item)
        {
            if (!base.Remove(item))
            {
                return false;
            }

            Variable variable = item as Variable;
            if (variable != null)
            {
                UnindexVariable(variable);
            }
            VariableFolder folder = item as VariableFolder;
            if (folder != null)
            {
                UnindexFolder(folder);
            }
            return true;
        }

        public override bool Insert(int index, ICopyable item)
        {
            if (!base.Insert(index, item))
            {
                return false;
            }

            Variable variable = item as Variable;
            if (variable != null)
            {
                IndexVariable(variable);
            }
            VariableFolder folder = item as VariableFolder;
            if (folder != null)
            {
                IndexFolder(folder);
            }
            return true;
        }

        public override bool RemoveAt(int index)
        {
            // The item is read before the base removal, because afterwards that index holds a
            // different item or is out of range.
            IKeyed<string> item = Items[index];
            if (!base.RemoveAt(index))
            {
                return false;
            }

            Variable variable = item as Variable;
            if (variable != null)
            {
                UnindexVariable(variable);
            }
            VariableFolder folder = item as VariableFolder;
            if (folder != null)
            {
                UnindexFolder(folder);
            }
            return true;
        }

        public override bool RemoveKey(string key)
        {
            IKeyed<string> item;
            // The item is looked up in the base key map first so it can be unindexed afterwards,
            // and a missing key returns false without calling the base.
            if (itemsByKey.TryGetValue(key, out item))
            {
                if (!base.RemoveKey(key))
                {
                    return false;
                }

                Variable variable = item as Variable;
                if (variable != null)
                {
                    UnindexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    UnindexFolder(folder);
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

        public override void Clear()
        {
            base.Clear();
            // Clear and Dispose empty the flat index after the base call so no stale names keep
            // IsValidKey rejecting keys.
            itemsByKey2.Clear();
        }

        public override int GetKeyIndex()
        {
            return 0;
        }

        public override bool IsValidKey(string key)
        {
            // Keys containing @, !, > or <, such as "a>b", are rejected, as is null, and the
            // remaining check looks at variable names in the flat index, not at folder keys in the
            // list.
            if (key == null || key.IndexOfAny(new[] { '@', '!', '>', '<' }) >= 0)
            {
                return false;
            }
            return !ContainsVariableKey(key);
        }

        #endregion

        #region Variable

        public IEnumerator<string> GetKeys()
        {
            return itemsByKey2.Keys.GetEnumerator();
        }

        public Variable FindVariable(string key)
        {
            Variable variable = null;
            itemsByKey2.TryGetValue(key, out variable);
            return variable;
        }

        public bool TryFindVariable(string key, out Variable variable)
        {
            return itemsByKey2.TryGetValue(key, out variable);
        }

        public bool ContainsVariableKey(string key)
        {
            return itemsByKey2.ContainsKey(key);
        }

        public bool IndexVariable(Variable variable)
        {
            // The indexer overwrites, so a second variable with the same name replaces the first
            // entry, and later unindexing either one removes whichever entry holds that name.
            itemsByKey2[variable.GetName()] = variable;
            return true;
        }

        public bool UnindexVariable(Variable variable)
        {
            itemsByKey2.Remove(variable.GetName());
            return true;
        }

        public void IndexFolder(VariableFolder container)
        {
            // Recurses through nested folders so variables at any depth are indexed, and
            // UnindexFolder below walks the same tree to remove them.
            foreach (IKeyed<string> item in container)
            {
                Variable variable = item as Variable;
                if (variable != null)
                {
                    IndexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    IndexFolder(folder);
                }
            }
        }

        public void UnindexFolder(VariableFolder container)
        {
            foreach (IKeyed<string> item in container)
            {
                Variable variable = item as Variable;
                if (variable != null)
                {
                    UnindexVariable(variable);
                }
                VariableFolder folder = item as VariableFolder;
                if (folder != null)
                {
                    UnindexFolder(folder);
                }
            }
        }

        public bool HasPathFromRoot(string path)
        {
            // Passes path and this collection to FormatRegistry.Load and returns its result, and
            // HasPathBelow does the same with FormatRegistry.Save.
            return FormatRegistry.Load(path, this);
        }

        public bool HasPathBelow(string path)
        {
            return FormatRegistry.Save(path, this);
        }

        #endregion
    }
}
