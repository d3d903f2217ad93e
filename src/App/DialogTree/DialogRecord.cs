/*
 * Holds one dialog entry: a string key, four text fields, and two fixed children (a script
 * container and a node collection) that the constructor creates and adds. The key is tied to an
 * optional owning DialogCollection that indexes records by key, so SetKeyValue and Copy check
 * whether the record is owned before they touch it. Attribute access is by index 0 to 4 through a
 * static name table. Names and indices outside that table go to the EntityGroup base.
 */
namespace App.DialogTree {
    using System;
    using Containers;
    using Model;
    using Data2;
    using Execution;
    
    /// <summary>
    /// A model dialog with script, nodes and five string attributes. DialogManager uses Speaker as
    /// the fallback title and the node keys to validate titles.
    /// </summary>
    public class DialogRecord : EntityGroup, IKeyed<string>, IChildNode, IScriptable, IDisposable, IAttributed, ICopyable {
        
        public const string DialogTag = "dialog";
        
        /// <summary>
        /// Set only through Parent. Null means unowned, which lets SetKeyValue and Copy assign the
        /// key freely.
        /// </summary>
        protected DialogCollection Owner;
        
        /// <summary>
        /// Created once in the constructor and added as a child. ScriptModule returns this same
        /// instance.
        /// </summary>
        protected ScriptContainer Script;
        
        protected NodeCollection NodeList;
        
        /// <summary>
        /// Serves as the record's key in the owner's index. Empty means no key, as HasKeyValue
        /// reports.
        /// </summary>
        protected string KeyValue;
        
        protected string Description;
        
        protected string Speaker;
        
        protected string Portrait;
        
        protected string Sound;
        
        /// <summary>
        /// Filled once by the static constructor. A name's position in the table is its attribute
        /// index.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames;

        /// <summary>
        /// The script and the node list are the record's two children.
        /// </summary>
        public DialogRecord() : base(DialogTag) {
            // All strings start empty, not null, so a new record reports every local attribute as
            // default and HasKeyValue returns false.
            this.KeyValue = string.Empty;
            this.Description = string.Empty;
            this.Speaker = string.Empty;
            this.Portrait = string.Empty;
            this.Sound = string.Empty;
            this.Script = new ScriptContainer();
            this.NodeList = new NodeCollection();
            // The script is added before the node list, so it comes first among the children.
            this.Add(this.Script);
            this.Add(this.NodeList);
        }
        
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
        
        /// <summary>
        /// Both null and empty count as no key.
        /// </summary>
        public bool HasKeyValue() {
            return string.IsNullOrEmpty(this.KeyValue) == false;
        }
        
        /// <summary>
        /// A parent that is not an App.DialogTree DialogCollection is stored as null.
        /// </summary>
        public ICopyable Parent {
            get {
                return this.Owner;
            }
            set {
                this.Owner = (value as DialogCollection);
            }
        }
        
        public ScriptContainer ScriptModule {
            get {
                return this.Script;
            }
        }
        
        public NodeCollection Nodes {
            get {
                return this.NodeList;
            }
        }
        
        public string GetKeyValue() {
            return this.KeyValue;
        }
        
        /// <summary>
        /// While owned, the key changes only if it is unused and valid. The record is removed and
        /// re-added so the collection's index follows the new key.
        /// </summary>
        public void SetKeyValue(string key) {
            // Assigning the same key does nothing, so the owner is not touched.
            if ((this.KeyValue != key)) {
                // An owned record with a taken or invalid key keeps its old key and gives no
                // error. For example, renaming "a" to "b" fails when the owner already holds "b".
                if ((this.Owner != null)) {
                    if (((this.Owner.ContainsKey(key) == false) 
                                && this.Owner.IsValidKey(key))) {
                        DialogCollection owner = this.Owner;
                        // The entry is removed under the old key before KeyValue changes, because
                        // after the change the old key is no longer available to name it.
                        owner.RemoveKey(this.KeyValue);
                        this.KeyValue = key;
                        owner.Add(this);
                        return;
                    }
                }
                else {
                    // An unowned record accepts any value, including null or an empty string.
                    this.KeyValue = key;
                }
            }
        }
        
        public string GetDescription() {
            return this.Description;
        }
        
        public void SetDescription(string value) {
            this.Description = value;
        }
        
        public string GetSpeaker() {
            return this.Speaker;
        }
        
        public void SetSpeaker(string value) {
            this.Speaker = value;
        }
        
        public string GetPortrait() {
            return this.Portrait;
        }
        
        public void SetPortrait(string value) {
            this.Portrait = value;
        }
        
        public string GetSound() {
            return this.Sound;
        }
        
        public void SetSound(string value) {
            this.Sound = value;
        }
        
        public override string ToString() {
            // Description goes through the localization catalog, so the output depends on the
            // current language.
            return string.Format("[dialog: Id=\"{0}\" Title=\"{1}\"]", this.KeyValue, Hierarchy.LocalizationCatalog.Instance.LookupText(this.Description));
        }
        
        /// <summary>
        /// The key is copied only while the record is unowned. The four text fields are always
        /// copied before the base copies the rest.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            DialogRecord other = source as DialogRecord;
            if ((other != null)) {
                // An owned record keeps its own key, because assigning it here would bypass the
                // owner's index update in SetKeyValue.
                if ((this.Owner == null)) {
                    this.KeyValue = other.KeyValue;
                }
                this.Description = other.Description;
                this.Speaker = other.Speaker;
                this.Portrait = other.Portrait;
                this.Sound = other.Sound;
            }
            // The base copy runs even when source is not a DialogRecord, in which case no local
            // field changes.
            return base.Copy(source);
        }
        
        public override ICopyable Clone() {
            // The new record has no owner, so Copy also takes the key. The clone therefore carries
            // the same key as this record.
            return new DialogRecord().Copy(this);
        }
        
        public override int GetAttributeIndex(string name) {
            // The local table is checked first. For example, "Title" resolves to 1 without asking
            // the base class.
            int index = AttributeNames.IndexOf(name);
            if ((index >= 0)) {
                return index;
            }
            return base.GetAttributeIndex(name);
        }
        
        /// <summary>
        /// Indices 0 to 4 map to the local table. Other indices go to the base class.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (((index >= 0) 
                        && (index < 5))) {
                return AttributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }
        
        /// <summary>
        /// Counts only the five local attributes. This matches the 0 to 4 range in GetAttributeName
        /// and the size of the static table.
        /// </summary>
        public override int GetAttributeCount() {
            return 5;
        }
        
        /// <summary>
        /// Strings are read without conversion. An index not handled here goes to the base class.
        /// </summary>
        public override bool SetAttribute(int index, Serialization.AttributeReader reader) {
            switch (index) {
                case ((int)(DialogRecordAttribute.Key)):
                    // The field is assigned directly, not through SetKeyValue, so reading a key
                    // into an owned record skips the owner's checks and re-indexing.
                    this.KeyValue = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(DialogRecordAttribute.Description)):
                    this.Description = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(DialogRecordAttribute.Speaker)):
                    this.Speaker = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(DialogRecordAttribute.Portrait)):
                    this.Portrait = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(DialogRecordAttribute.Sound)):
                    this.Sound = Serialization.ReaderExtensions.ReadString(reader);
                    return true;
            }
            return base.SetAttribute(index, reader);
        }
        
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer) {
            switch (index) {
                case ((int)(DialogRecordAttribute.Key)):
                    // Each case writes the raw field, the same representation SetAttribute reads
                    // back.
                    writer.Write(this.KeyValue);
                    return true;
                    case ((int)(DialogRecordAttribute.Description)):
                    writer.Write(this.Description);
                    return true;
                    case ((int)(DialogRecordAttribute.Speaker)):
                    writer.Write(this.Speaker);
                    return true;
                    case ((int)(DialogRecordAttribute.Portrait)):
                    writer.Write(this.Portrait);
                    return true;
                    case ((int)(DialogRecordAttribute.Sound)):
                    writer.Write(this.Sound);
                    return true;
            }
            return base.GetAttribute(index, writer);
        }
        
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
                case ((int)(DialogRecordAttribute.Key)):
                    // An attribute is default when its string is null or empty, as in a newly
                    // constructed record.
                    return string.IsNullOrEmpty(this.KeyValue);
                    case ((int)(DialogRecordAttribute.Description)):
                    return string.IsNullOrEmpty(this.Description);
                    case ((int)(DialogRecordAttribute.Speaker)):
                    return string.IsNullOrEmpty(this.Speaker);
                    case ((int)(DialogRecordAttribute.Portrait)):
                    return string.IsNullOrEmpty(this.Portrait);
                    case ((int)(DialogRecordAttribute.Sound)):
                    return string.IsNullOrEmpty(this.Sound);
            }
            return base.IsDefaultAttribute(index);
        }
        
        /// <summary>
        /// In order: key, description, speaker, portrait and sound, stored as "Id", "Title",
        /// "From", "To" and "Next".
        /// </summary>
        static DialogRecord() {
            // The table holds five names, which must stay in step with GetAttributeCount and the
            // range check in GetAttributeName.
            DialogRecord.AttributeNames = new AttributeNameTable(new string[] {
                        "Id",
                        "Title",
                        "From",
                        "To",
                        "Next"});
        }
    }
}
