/*
 * Holds procedures and folders in a keyed list and mirrors every procedure, at any folder depth,
 * in a dictionary keyed by the procedure's key. Each mutating override calls the base list first
 * and updates the dictionary only when that call succeeds. Folders are walked recursively by
 * RegisterGroup and UnregisterGroup. FindScript, HasScript and RunScript read only the dictionary,
 * never the list, so a procedure is reachable by name wherever it sits. RunScript passes the found
 * procedure, the host object and the arguments to StandardEvaluator.Instance.
 */
using System.Collections.Generic;

using Containers;
using Data2;
using Execution;
using db;

namespace Model
{
    /// <summary>
    /// Keyed list of procedures and folders that also keeps a flat map from key to procedure,
    /// including procedures nested in folders.
    /// </summary>
    public class ScriptContainer : KeyedList<string, IKeyed<string>>, IChildNode
    {
        public const string ScriptTag = "script";

        /// <summary>
        /// Flat map from key to procedure; folders never appear in it, only the procedures they
        /// hold.
        /// </summary>
        protected Dictionary<string, Procedure> ScriptMapValue;
        /// <summary>
        /// Set only through IChildNode.Parent; OwnerElement exposes it read-only.
        /// </summary>
        protected ICopyable OwnerElementValue;

        public ScriptContainer() : base(ScriptTag)
        {
            ScriptMapValue = new Dictionary<string, Procedure>();
        }

        #region Parent

        ICopyable IChildNode.Parent
        {
            get
            {
                return OwnerElementValue;
            }
            set
            {
                OwnerElementValue = value;
            }
        }

        #endregion


        public ICopyable OwnerElement
        {
            get
            {
                return OwnerElementValue;
            }
        }

        public int ScriptCount
        {
            get
            {
                // Counts map entries, which include nested procedures, exclude folders and count a
                // repeated key once, so it can differ from the Items.Count used by ToString.
                return ScriptMapValue.Count;
            }
        }

        public override string ToString()
        {
            return string.Format(StringTable.Get(34382), GetTypeName(), Items.Count);
        }

        /// <summary>
        /// The map is cleared as well, because base disposal does not touch it.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ScriptMapValue.Clear();
        }

        #region Clone & Copy 

        public override ICopyable Clone()
        {
            return new ScriptContainer().Copy(this);
        }

        #endregion

        /// <summary>
        /// "script" creates a folder, while "item" or an empty name creates a procedure; any other
        /// name gives null.
        /// </summary>
        public override ICopyable Allocate(string theItemTypeName)
        {
            switch (theItemTypeName)
            {
                case "script":
                    return new FolderNode();
                case "item":
                    return new Procedure();
            }
            // The empty name is handled after the switch; null matches neither case and yields
            // null.
            if (theItemTypeName == string.Empty)
            {
                return new Procedure();
            }
            return null;
        }

        /// <summary>
        /// Every successful insertion path registers the new item in the map, and folders are
        /// registered recursively.
        /// </summary>
        public override bool Add(ICopyable theIInstance)
        {
            // A base rejection returns false before the map is touched, so a rejected item is
            // never registered.
            if (!base.Add(theIInstance))
            {
                return false;
            }

            Procedure aProcedure = theIInstance as Procedure;
            if (aProcedure != null)
            {
                RegisterScript(aProcedure);
            }

            // The item is tested for both types independently; an item that is neither stays in
            // the list but is not mapped.
            FolderNode aFolder = theIInstance as FolderNode;
            if (aFolder != null)
            {
                RegisterGroup(aFolder);
            }

            return true;
        }

        public override bool Remove(ICopyable theIInstance)
        {
            // Mirrors Add: unregistration only follows a successful base removal.
            if (!base.Remove(theIInstance))
            {
                return false;
            }

            Procedure aProcedure = theIInstance as Procedure;
            if (aProcedure != null)
            {
                UnregisterScript(aProcedure);
            }

            FolderNode aFolder = theIInstance as FolderNode;
            if (aFolder != null)
            {
                // Removing a folder drops the key of every procedure under it, whatever procedure
                // is currently mapped under that key.
                UnregisterGroup(aFolder);
            }

            return true;
        }

        public override bool Insert(int theIndex, ICopyable theIInstance)
        {
            // Same registration steps as Add; the position affects only list order, not the map.
            if (!base.Insert(theIndex, theIInstance))
            {
                return false;
            }

            Procedure aProcedure = theIInstance as Procedure;
            if (aProcedure != null)
            {
                RegisterScript(aProcedure);
            }

            FolderNode aFolder = theIInstance as FolderNode;
            if (aFolder != null)
            {
                RegisterGroup(aFolder);
            }

            return true;
        }

        /// <summary>
        /// The item is read before removal, because after removal the index points to a different
        /// item.
        /// </summary>
        public override bool RemoveAt(int theIndex)
        {
            IKeyed<string> anIKeyedInstance = Items[theIndex];
            if (!base.RemoveAt(theIndex))
            {
                return false;
            }

            Procedure aProcedure = anIKeyedInstance as Procedure;
            if (aProcedure != null)
            {
                UnregisterScript(aProcedure);
            }

            FolderNode aFolder = anIKeyedInstance as FolderNode;
            if (aFolder != null)
            {
                UnregisterGroup(aFolder);
            }

            return true;
        }

        /// <summary>
        /// The item is looked up first so it can still be unregistered after the base removes it.
        /// </summary>
        public override bool RemoveKey(string theKey)
        {
            IKeyed<string> anIKeyedInstance;
            // An unknown key returns false before the base is called, so nothing changes.
            if (!itemsByKey.TryGetValue(theKey, out anIKeyedInstance))
            {
                return false;
            }
            if (!base.RemoveKey(theKey))
            {
                return false;
            }

            Procedure aProcedure = anIKeyedInstance as Procedure;
            if (aProcedure != null)
            {
                UnregisterScript(aProcedure);
            }

            FolderNode aFolder = anIKeyedInstance as FolderNode;
            if (aFolder != null)
            {
                UnregisterGroup(aFolder);
            }

            return true;
        }

        public override string[] GetItemTypeNames()
        {
            // Folders are not listed here, although Allocate creates one for "script".
            return new string[] { string.Empty, "item" };
        }

        public override bool CanContain(string theItemTypeName)
        {
            // Empty and "item" are accepted directly; every other name, including "script", is
            // left to the base class.
            switch (theItemTypeName)
            {
                case "":
                case "item":
                    return true;
            }
            return base.CanContain(theItemTypeName);
        }

        public override void Clear()
        {
            // The map is cleared after the base list so that procedures nested in folders are
            // dropped too.
            base.Clear();
            ScriptMapValue.Clear();
        }

        #region Key %


        public override int GetKeyIndex()
        {
            // The key is the attribute at index 0.
            return 0;
        }

        /// <summary>
        /// The character rule excludes @ ! &gt; &lt;, and a key already used by any procedure is
        /// rejected, including one inside a folder.
        /// </summary>
        public override bool IsValidKey(string theKey)
        {
            if (theKey == null || theKey.IndexOfAny(new char[] { '@', '!', '>', '<' }) >= 0)
            {
                return false;
            }

            // HasScript reads the map, which holds only procedures, so a key used only by a folder
            // is not rejected here.
            return !HasScript(theKey);
        }

        #endregion
        #region Reference Collection

        public IEnumerator<string> EnumerateKeys()
        {
            // Enumerates the live dictionary keys; registering or unregistering while enumerating
            // invalidates the enumerator.
            return ScriptMapValue.Keys.GetEnumerator();
        }

        public Procedure FindScript(string theLocalName)
        {
            Procedure aProcedure = null;
            // On a miss TryGetValue leaves aProcedure null, and null is returned.
            ScriptMapValue.TryGetValue(theLocalName, out aProcedure);
            return aProcedure;
        }

        public bool HasScript(string theLocalName)
        {
            return ScriptMapValue.ContainsKey(theLocalName);
        }

        /// <summary>
        /// Null, empty or unknown names give false without calling the evaluator.
        /// </summary>
        public bool RunScript(object theHostObject, string theLocalName, params object[] theArgs)
        {
            if (string.IsNullOrEmpty(theLocalName))
            {
                return false;
            }

            Procedure aProcedure = FindScript(theLocalName);
            if (aProcedure == null)
            {
                return false;
            }

            // Returns whatever CallMethod returns for this host, procedure and arguments.
            return StandardEvaluator.Instance.CallMethod(theHostObject, aProcedure, theArgs);
        }

        /// <summary>
        /// The key is overwritten, so a later procedure with the same key replaces the earlier one
        /// in the map.
        /// </summary>
        public bool RegisterScript(Procedure theProcedure)
        {
            ScriptMapValue[theProcedure.GetKey()] = theProcedure;
            return true;
        }

        public bool UnregisterScript(Procedure theProcedure)
        {
            // Removal is by key only and returns true even when the key was absent; if two
            // procedures share a key, removing either one drops the single mapped entry.
            ScriptMapValue.Remove(theProcedure.GetKey());
            return true;
        }

        public void RegisterGroup(FolderNode theFolder)
        {
            Procedure aProcedure;
            FolderNode aFolder;
            // Recursion depth follows folder nesting depth.
            foreach (IKeyed<string> aKeyedInstance in theFolder)
            {
                aProcedure = aKeyedInstance as Procedure;
                if (aProcedure != null)
                {
                    RegisterScript(aProcedure);
                }

                aFolder = aKeyedInstance as FolderNode;
                if (aFolder != null)
                {
                    RegisterGroup(aFolder);
                }
            }
        }

        public void UnregisterGroup(FolderNode theFolder)
        {
            Procedure aProcedure;
            FolderNode aFolder;
            // Same walk as RegisterGroup, removing each nested procedure's key.
            foreach (IKeyed<string> aKeyedInstance in theFolder)
            {
                aProcedure = aKeyedInstance as Procedure;
                if (aProcedure != null)
                {
                    UnregisterScript(aProcedure);
                }

                aFolder = aKeyedInstance as FolderNode;
                if (aFolder != null)
                {
                    UnregisterGroup(aFolder);
                }
            }
        }

        #endregion
    }
}
