/*
 * Keeps a group of Resource items keyed by name and, while attached to a ResourceManager through
 * IChildNode.Parent, mirrors membership into that manager. Add and Remove register or unregister
 * an item only after the base list accepts the change, and Clear unregisters every item before
 * emptying the list. Renaming through ItemKey removes the group from the manager under its old key
 * and adds it back under the new one. There is one indexed attribute, Name, plus a free-form
 * string dictionary for any name the base class does not take. LoadAll, UnloadAll, CountByKind and
 * ForEachResource walk Items directly.
 */
using System;
using System.Collections.Generic;

using Containers;
using Data2;
using Serialization;
using db;

namespace Resources
{
    /// <summary>
    /// Named collection of resources. While it has a parent manager, every resource added or
    /// removed is registered with or unregistered from that manager.
    /// </summary>
    public class ResourceGroup : NamedItemCollection<string, Resource>, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable
    {
        public const string ResourcesTag = "resources";

        protected string KeyValue;
        protected ResourceManager ParentMapValue;
        /// <summary>
        /// Holds values for attribute names the base handling rejects; values are stored and
        /// written back as strings.
        /// </summary>
        protected Dictionary<string, string> AttributeStore;
        private static readonly AttributeNameTable sm_AttributeNames;

        public ResourceGroup()
            : base(ResourcesTag)
        {
            AttributeStore = new Dictionary<string, string>();
        }

        #region Parent

        ICopyable IChildNode.Parent
        {
            get
            {
                return ParentMapValue;
            }
            set
            {
                // Assigning null or anything that is not a ResourceManager detaches the group;
                // items already held are neither registered nor unregistered by this assignment.
                ParentMapValue = value as ResourceManager;
            }
        }

        #endregion

        #region Key

        string IKeyed<string>.Key
        {
            get
            {
                return KeyValue;
            }
            set
            {
                // Setting the key through the interface goes through ItemKey, so the same
                // validation and re-indexing apply.
                ItemKey(value);
            }
        }

        int IKeyed<string>.KeyIndex
        {
            get
            {
                // The key sits at attribute index 0, the index of Name.
                return 0;
            }
        }

        #endregion

        public string ItemKey()
        {
            return KeyValue;
        }

        // With a parent, the group is renamed only when the new key is free and valid. It is
        // then removed under the old key and added again under the new one so the manager's
        // index stays correct. A rejected key is silently ignored.
        public void ItemKey(string value)
        {
            {
                // An unchanged key returns at once, so the manager is not touched.
                if (KeyValue != value)
                {
                    if (ParentMapValue != null)
                    {
                        // Both checks are the manager's: a key it already holds or rejects leaves
                        // KeyValue unchanged.
                        if (!ParentMapValue.ContainsKey(value) && ParentMapValue.IsValidKey(value))
                        {
                            ResourceManager aCollection = ParentMapValue;
                            // The old key must be removed before KeyValue changes, since RemoveKey
                            // is given that key; Add then indexes the group under the new one.
                            aCollection.RemoveKey(KeyValue);
                            KeyValue = value;
                            aCollection.Add(this);
                        }
                    }
                    else
                    {
                        // Without a parent no validation runs, so null or characters IsValidKey
                        // forbids are accepted.
                        KeyValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, so a caller's changes alter what GetAttribute writes.
        /// </summary>
        public Dictionary<string, string> AttributeValues
        {
            get
            {
                return AttributeStore;
            }
        }

        public ResourceManager ParentMap
        {
            get
            {
                return ParentMapValue;
            }
        }

        public override string ToString()
        {
            // Formats the key and the item count through a string-table pattern.
            return string.Format(StringTable.Get(33976), KeyValue, Count);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        #region Clone & Copy %

        public override ICopyable Clone()
        {
            return new ResourceGroup().Copy(this);
        }

        #endregion
        /// <summary>
        /// The manager registration happens only after the base add succeeds, so a duplicate or
        /// rejected item is never registered.
        /// </summary>
        public override bool Add(ICopyable theIInstance)
        {
            if (!base.Add(theIInstance))
            {
                return false;
            }

            Resource aResource = theIInstance as Resource;
            // Without a parent the item is only added to the list; attaching a parent later does
            // not register it through this method.
            if (aResource != null && ParentMapValue != null)
            {
                ParentMapValue.RegisterResource(aResource);
            }

            return true;
        }

        public override bool Remove(ICopyable theIInstance)
        {
            // Unregistration happens only after a successful base removal, mirroring Add.
            if (!base.Remove(theIInstance))
            {
                return false;
            }

            Resource aResource = theIInstance as Resource;
            if (aResource != null && ParentMapValue != null)
            {
                ParentMapValue.UnregisterResource(aResource);
            }

            return true;
        }

        /// <summary>
        /// Resources are unregistered before the list is emptied, because afterwards Items no
        /// longer lists them.
        /// </summary>
        public override void Clear()
        {
            if (ParentMapValue != null)
            {
                foreach (Resource aElement in Items)
                {
                    ParentMapValue.UnregisterResource(aElement);
                }
            }

            base.Clear();
        }

        #region Key %

        /// <summary>
        /// Keys may not be null or contain @ . , ! &gt; &lt;, and under a parent they must not
        /// already name a resource there.
        /// </summary>
        public override bool IsValidKey(string theKey)
        {
            if (theKey == null || theKey.IndexOfAny(new char[] { '@', '.', ',', '!', '>', '<' }) >= 0)
            {
                return false;
            }

            // Without a parent only the character rule applies; with one, the key is checked
            // against the manager's resources, not just this group's. Example: "a.b" fails on '.'
            // before the parent is consulted.
            return ParentMapValue == null || (ParentMapValue != null && !ParentMapValue.ContainsResource(theKey));
        }

        #endregion

        #region Alloc & Capable %

        /// <summary>
        /// Type names are matched without regard to case; an unknown name falls back to a plain
        /// Resource rather than null.
        /// </summary>
        public override ICopyable Allocate(string theItemTypeName)
        {
            // Equals is called on theItemTypeName, so a null name throws rather than falling
            // through; names are compared in order and the first match wins.
            if (theItemTypeName.Equals(StringTable.Get(33996), StringComparison.OrdinalIgnoreCase))
            {
                return new ImageResource();
            }
            else if (theItemTypeName.Equals(StringTable.Get(34010), StringComparison.OrdinalIgnoreCase))
            {
                return new FontResource();
            }
            else if (theItemTypeName.Equals(StringTable.Get(34022), StringComparison.OrdinalIgnoreCase))
            {
                return new CursorResource();
            }
            else if (theItemTypeName.Equals(StringTable.Get(34038), StringComparison.OrdinalIgnoreCase))
            {
                return new AtlasResource();
            }
            else if (theItemTypeName.Equals(StringTable.Get(34052), StringComparison.OrdinalIgnoreCase))
            {
                return new SoundResource();
            }
            else if (theItemTypeName.Equals(StringTable.Get(34066), StringComparison.OrdinalIgnoreCase))
            {
                return new Movie();
            }

            return new Resource();
        }

        public override string[] GetItemTypeNames()
        {
            // A new array is built on each call.
            return new string[]
            {
                StringTable.Get(34080),
                StringTable.Get(34094),
                StringTable.Get(34106),
                StringTable.Get(34122),
                StringTable.Get(34136),
                StringTable.Get(34150),
            };
        }

        public override bool CanContain(string theItemTypeName)
        {
            // These literals are compared case-sensitively, unlike the ignore-case comparison in
            // Allocate; other names go to the base class.
            switch (theItemTypeName)
            {
                case "movie":
                case "gopher_assets":
                case "audio":
                case "manual_dependency_resource":
                case "unity_assets":
                case "file":
                    return true;
            }
            return base.CanContain(theItemTypeName);
        }

        #endregion

        /// <summary>
        /// Names the base class does not handle are kept as free-form strings in AttributeStore.
        /// </summary>
        public override bool SetAttribute(string theName, AttributeReader theAttributeValue)
        {
            if (base.SetAttribute(theName, theAttributeValue))
            {
                return true;
            }

            string aValue;
            // If the reader cannot produce a string, nothing is stored and false is returned; a
            // name stored twice keeps the last value.
            if (theAttributeValue.Read(out aValue))
            {
                AttributeStore[theName] = aValue;
                return true;
            }

            return false;
        }

        public override bool GetAttribute(string theName, AttributeWriter theAttributeValue)
        {
            if (base.GetAttribute(theName, theAttributeValue))
            {
                return true;
            }

            string aValue;
            // A name neither the base nor the store knows writes nothing and returns false.
            if (AttributeStore.TryGetValue(theName, out aValue))
            {
                theAttributeValue.Write(aValue);
                return true;
            }

            return false;
        }

        #region Attribute

        public override int GetAttributeIndex(string theName)
        {
            // No offset is added: Name is index 0.
            int anIndex = sm_AttributeNames.IndexOf(theName);
            if (anIndex >= 0)
            {
                return anIndex;
            }

            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            if (theIndex >= 0 && theIndex < 1)
            {
                return sm_AttributeNames.GetName(theIndex);
            }

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttributeCount()
        {
            // Only Name is counted; names kept in AttributeStore have no index.
            return 1;
        }

        public override bool SetAttribute(int theIndex, AttributeReader theValue)
        {
            ResourceGroupAttribute aAttr = (ResourceGroupAttribute)theIndex;
            switch (aAttr)
            {
                case ResourceGroupAttribute.Name:
                    // Writes the field directly rather than through ItemKey, so the parent manager
                    // is not re-indexed here.
                    KeyValue = theValue.ReadString();
                    return true;
            }

            return base.SetAttribute(theIndex, theValue);
        }

        public override bool GetAttribute(int theIndex, AttributeWriter theValue)
        {
            ResourceGroupAttribute aAttr = (ResourceGroupAttribute)theIndex;
            switch (aAttr)
            {
                case ResourceGroupAttribute.Name:
                    theValue.Write(KeyValue);
                    return true;
            }

            return base.GetAttribute(theIndex, theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            ResourceGroupAttribute aAttr = (ResourceGroupAttribute)theIndex;
            switch (aAttr)
            {
                case ResourceGroupAttribute.Name:
                    // Name is never treated as default, so it is always written.
                    return false;
            }

            return base.IsDefaultAttribute(theIndex);
        }

        #endregion

        public void LoadAll()
        {
            // Load results are ignored, so one failing resource does not stop the rest and no
            // failure is reported.
            foreach (Resource aResource in Items)
            {
                aResource.Load();
            }
        }

        public void UnloadAll()
        {
            // Unload results are ignored in the same way.
            foreach (Resource aResource in Items)
            {
                aResource.Unload();
            }
        }

        /// <summary>
        /// Compares only the group's own key with each tag; null or empty input gives false.
        /// </summary>
        public bool MatchesTag(params string[] theTags)
        {
            if (theTags == null || theTags.Length == 0)
            {
                return false;
            }

            foreach (string aTag in theTags)
            {
                // string == is an ordinal, case-sensitive comparison, so "UI" does not match the
                // key "ui"; with key "ui" and tags "a" and "ui", the loop returns true on the
                // second tag.
                if (KeyValue == aTag)
                {
                    return true;
                }
            }

            return false;
        }

        public int CountByKind(ResourceKind theKind)
        {
            int aCount = 0;
            foreach (Resource aResource in Items)
            {
                // Example: three items, two of them of theKind, give 2; an empty group gives 0.
                aCount += aResource.GetResourceType() == theKind ? 1 : 0;
            }

            return aCount;
        }

        /// <summary>
        /// Calls theAction only for items of type TResource; others are skipped.
        /// </summary>
        public void ForEachResource<TResource>(Action<TResource> theAction) where TResource : Resource
        {
            TResource aResource;
            foreach (Resource aElement in Items)
            {
                // Subtypes of TResource also match, because the as-cast succeeds for derived
                // types; theAction runs once per matching item.
                aResource = aElement as TResource;
                if (aResource != null)
                {
                    theAction(aResource);
                }
            }
        }

        static ResourceGroup()
        {
            // Name is the only local attribute, at index 0.
            sm_AttributeNames = new AttributeNameTable(new string[] { "Name" });
        }
    }
}
