/*
 * Resource that owns a TextureAtlas. Load builds one and loads it from the resource's group,
 * IsLoaded checks whether an atlas is held, and Unload disposes it and drops the reference.
 * UnloadByTags frees the atlas only when it is loaded, the tags intersect the resource's own, the
 * atlas matches them and reports no active uses. A list of tag strings is serialized as the single
 * attribute at index 3. HasAtlasTag searches that list by binary search, so each path in this
 * class that fills the list sorts it afterwards.
 */
using System.Collections.Generic;

using Components;
using Core2;
using Data2;
using Serialization;

namespace Resources
{
    public class AtlasResource : Resource
    {
        public const string AtlasTag = "atlas";
        public const string DefaultAtlasKey = "ATLAS_DEFAULT";

        protected TextureAtlas AtlasValue;
        /// <summary>
        /// Must stay sorted by the default string comparer for HasAtlasTag. The Tags getter hands
        /// out this same list, so anything added through it must keep that order.
        /// </summary>
        protected List<string> TagsValue;

        private static readonly AttributeNameTable sm_AttributeNames;

        public AtlasResource()
        {
            // Created here so Copy, SetAttribute and TagsText never see a null list.
            TagsValue = new List<string>();

            resourceType = ResourceKind.Atlas;
        }

        public TextureAtlas Atlas()
        {
            return AtlasValue;
        }

        public string TagsText
        {
            get
            {
                // Joins the tags through Separators.ToText, in the list's stored order.
                return Separators.ToText<string>(TagsValue);
            }
        }

        public List<string> Tags
        {
            get
            {
                return TagsValue;
            }
        }

        public override bool Load()
        {
            // An already loaded resource returns true without reloading, so repeated calls keep
            // the same atlas instance.
            if (IsLoaded())
            {
                return true;
            }

            TextureAtlas aAtlas = new TextureAtlas();
            // On failure the partly loaded atlas is disposed and AtlasValue stays null, so
            // IsLoaded stays false and a later Load can try again.
            if (!aAtlas.Load(group))
            {
                aAtlas.Dispose();
                return false;
            }

            // The atlas is stored and given this resource's key as its path only after a
            // successful load.
            AtlasValue = aAtlas;
            aAtlas.SetPath(key);

            return true;
        }

        public override bool IsLoaded()
        {
            return AtlasValue != null;
        }

        public override bool Unload()
        {
            // A second Unload finds nothing to dispose and still returns true.
            if (AtlasValue != null)
            {
                AtlasValue.Dispose();
                AtlasValue = null;
            }

            return true;
        }

        public override bool UnloadByTags(params string[] theTags)
        {
            // Returns false and keeps the atlas unless it is loaded, the tags pass both
            // IsTagIntersection and the atlas's MatchesTags check, and GetActiveCount is zero.
            if (!IsLoaded() || !IsTagIntersection(theTags))
            {
                return false;
            }

            if (!AtlasValue.MatchesTags(theTags) || AtlasValue.GetActiveCount() != 0)
            {
                return false;
            }

            Unload();
            return true;
        }

        public override object GetAsset()
        {
            return AtlasValue;
        }

        public override string GetTypeName()
        {
            return "manual_dependency_resource";
        }

        #region Clone & Copy

        /// <summary>
        /// Tags are replaced, not merged, and then sorted again because HasAtlasTag relies on binary
        /// search.
        /// </summary>
        public override ICopyable Copy(ICopyable theIInstance)
        {
            AtlasResource anInstance = theIInstance as AtlasResource;

            if (anInstance != null)
            {
                TagsValue.Clear();
                TagsValue.AddRange(anInstance.TagsValue);
                TagsValue.Sort();
            }

            return base.Copy(theIInstance);
        }

        public override ICopyable Clone()
        {
            return new AtlasResource().Copy(this);
        }

        #endregion

        #region Attribute %

        public override int GetAttributeIndex(string theName)
        {
            int index = sm_AttributeNames.IndexOf(theName);
            if (index >= 0)
            {
                // The one name "Atlas" maps to index 3; any other name goes to the base.
                return index + 3;
            }

            return base.GetAttributeIndex(theName);
        }

        public override string GetAttributeName(int theIndex)
        {
            if (theIndex >= 3 && theIndex < 4)
            {
                return sm_AttributeNames.GetName(theIndex - 3);
            }

            return base.GetAttributeName(theIndex);
        }

        public override int GetAttributeCount()
        {
            // The offset of 3 plus this class's one name.
            return 4;
        }

        public override bool SetAttribute(int theIndex, AttributeReader theValue)
        {
            AtlasAttribute aAttr = (AtlasAttribute)theIndex;
            switch (aAttr)
            {
                case AtlasAttribute.Atlas:
                    // The tags are sorted after reading so binary search in HasAtlasTag stays valid.
                    theValue.ReadCollection(TagsValue);
                    TagsValue.Sort();
                    return true;
            }

            return base.SetAttribute(theIndex, theValue);
        }

        public override bool GetAttribute(int theIndex, AttributeWriter theValue)
        {
            AtlasAttribute aAttr = (AtlasAttribute)theIndex;
            switch (aAttr)
            {
                case AtlasAttribute.Atlas:
                    // Written in the list's stored, sorted order.
                    theValue.WriteCollection(TagsValue);
                    return true;
            }

            return base.GetAttribute(theIndex, theValue);
        }

        public override bool IsDefaultAttribute(int theIndex)
        {
            AtlasAttribute aAttr = (AtlasAttribute)theIndex;
            switch (aAttr)
            {
                case AtlasAttribute.Atlas:
                    // An empty tag list counts as default.
                    return TagsValue.Count == 0;
            }

            return base.IsDefaultAttribute(theIndex);
        }

        #endregion

        #region Atlas

        /// <summary>
        /// Determine whether to contain the tag of atlas
        /// </summary>
        /// <param name="theAtlasTag">Atlas tag</param>
        /// <returns>If contains atlas tag, then true; Otherwise, false</returns>
        public bool HasAtlasTag(string theAtlasTag)
        {
            // Correct only while TagsValue is sorted. Example: with ["hud", "menu"], "menu" gives
            // 1, and "map" gives a negative value, meaning it is absent.
            return TagsValue.BinarySearch(theAtlasTag) >= 0;
        }

        #endregion

        static AtlasResource()
        {
            sm_AttributeNames = new AttributeNameTable(new string[] { "Atlas" });
        }
    }
}
