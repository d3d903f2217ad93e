/*
 * Represents a named tutorial: a typed collection of Lesson items that also carries its own key
 * and a content string. It serializes the key and content as two indexed attributes. The key stays
 * consistent with an owning TutorialCollection, which must report the new key as both free and
 * valid before a rename. ToString shows the key together with the content passed through the
 * localization catalog.
 */
namespace Lessons2 {
    using System;
    using Containers;
    using Serialization;
    using Hierarchy;
    using Data2;
    
    public class Tutorial : TypedItemCollection<Lesson>, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable {
        
        public const string TutorialTag = "tutorial";

        public Tutorial() : base(TutorialTag) {
        }
        
        /// <summary>
        /// Set only through Parent; a parent that is not a TutorialCollection sets this to null.
        /// </summary>
        protected TutorialCollection Collection;
        
        protected string KeyValue;
        
        protected string Content;
        
        private static readonly AttributeNameTable AttributeNames;
        
        string IKeyed<string>.Key {
            get {
                return this.KeyValue;
            }
            set {
                this.SetKeyValue(value);
            }
        }
        
        int IKeyed<string>.KeyIndex {
            get {
                return 0;
            }
        }
        
        public ICopyable Parent {
            get {
                return this.Collection;
            }
            set {
                this.Collection = (value as TutorialCollection);
            }
        }
        
        public string GetKeyValue() {
            return this.KeyValue;
        }
        
        /// <summary>
        /// A rename proceeds only if the owner does not hold the new key and IsValidKey accepts it.
        /// The entry is then removed by its old key, rekeyed and added again. If either check
        /// fails, the key stays unchanged and nothing signals it. Example: renaming "a" to "b"
        /// while the owner holds "b" keeps "a".
        /// </summary>
        public void SetKeyValue(string key) {
            if ((this.KeyValue != key)) {
                if ((this.Collection != null)) {
                    if (((this.Collection.ContainsKey(key) == false) 
                                && this.Collection.IsValidKey(key))) {
                        TutorialCollection owner = this.Collection;
                        owner.RemoveKey(this.KeyValue);
                        this.KeyValue = key;
                        owner.Add(this);
                        return;
                    }
                }
                else {
                    this.KeyValue = key;
                }
            }
        }
        
        public string GetContent() {
            return this.Content;
        }
        
        public void SetContent(string value) {
            this.Content = value;
        }
        
        public bool HasKeyValue() {
            return string.IsNullOrEmpty(this.KeyValue) == false;
        }
        
        /// <summary>
        /// Content is passed through LocalizationCatalog, so the printed Brief is the catalog's
        /// text for that value, not the raw value.
        /// </summary>
        public override string ToString() {
            return string.Format("[tutorial: Name=\"{0}\" Brief=\"{1}\"]", this.KeyValue, LocalizationCatalog.Instance.LookupText(this.Content));
        }
        
        public override string GetTypeName() {
            return "tutorial";
        }
        
        /// <summary>
        /// The key is copied only when this tutorial has no owner, so an owned tutorial keeps the
        /// key its collection indexes it under. Content is copied whenever the source is a
        /// Tutorial, and the base collection copy then runs.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            Tutorial other = source as Tutorial;
            if ((other != null)) {
                if ((this.Collection == null)) {
                    this.KeyValue = other.KeyValue;
                }
                this.Content = other.Content;
            }
            return base.Copy(source);
        }
        
        public override ICopyable Clone() {
            return new Tutorial().Copy(this);
        }
        
        /// <summary>
        /// Indices 0 and 1 name Key and Brief. Any other index gives an empty string without
        /// consulting the base.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (((index >= 0) 
                        && (index < 2))) {
                return AttributeNames.GetName(index);
            }
            return string.Empty;
        }
        
        public override int GetAttributeIndex(string name) {
            int index = AttributeNames.IndexOf(name);
            if ((index >= 0)) {
                return index;
            }
            return -1;
        }
        
        /// <summary>
        /// The key is assigned directly, which skips the owner re-indexing that SetKeyValue does.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
                case ((int)(TutorialAttribute.Key)):
                    this.KeyValue = ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(TutorialAttribute.Content)):
                    this.Content = ReaderExtensions.ReadString(reader);
                    return true;
            }
            return false;
        }
        
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
                case ((int)(TutorialAttribute.Key)):
                    writer.Write(this.KeyValue);
                    return true;
                    case ((int)(TutorialAttribute.Content)):
                    writer.Write(this.Content);
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// A null or empty string counts as the default.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
                case ((int)(TutorialAttribute.Key)):
                    return string.IsNullOrEmpty(this.KeyValue);
                    case ((int)(TutorialAttribute.Content)):
                    return string.IsNullOrEmpty(this.Content);
            }
            return false;
        }
        
        public override int GetAttributeCount() {
            return 2;
        }
        
        static Tutorial() {
            Tutorial.AttributeNames = new AttributeNameTable(new string[] {
                        "Key",
                        "Brief"});
        }
    }
}
