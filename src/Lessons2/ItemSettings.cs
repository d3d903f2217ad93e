/*
 * Stores five settings for an item, four strings and a SceneKind, and maps them to five indexed
 * attributes for reading, writing and default checks. The strings start empty. ToString labels
 * them with the first four attribute names. Copy takes all five fields from another ItemSettings
 * and then defers to the base copy, and Clone builds on Copy.
 */
namespace Lessons2 {
    using System;
    using Serialization;
    using Data2;
    using Guidance;
    
    public class ItemSettings : TypedObject {
        
        public const string ItemTag = "item";
        
        protected string Title;
        
        protected string Summary;
        
        protected string SceneLabel;
        
        protected string Hint;
        
        protected SceneKind Kind;
        
        private static readonly AttributeNameTable AttributeNames;
        
        /// <summary>
        /// The strings start empty rather than null. Kind is left at its enum default.
        /// </summary>
        public ItemSettings() {
            this.Title = String.Empty;
            this.Summary = String.Empty;
            this.SceneLabel = String.Empty;
            this.Hint = String.Empty;
        }
        
        public string GetTitle() {
            return this.Title;
        }
        
        public void SetTitle(string value) {
            this.Title = value;
        }
        
        public string GetSummary() {
            return this.Summary;
        }
        
        public void SetSummary(string value) {
            this.Summary = value;
        }
        
        /// <summary>
        /// This is the only setting exposed as a property instead of a Get/Set pair. It reads and
        /// writes the same SceneLabel field that the attribute methods use.
        /// </summary>
        public string SceneName {
            get {
                return this.SceneLabel;
            }
            set {
                this.SceneLabel = value;
            }
        }
        
        public string GetHint() {
            return this.Hint;
        }
        
        public void SetHint(string value) {
            this.Hint = value;
        }
        
        public SceneKind GetKind() {
            return this.Kind;
        }
        
        public void SetKind(SceneKind value) {
            this.Kind = value;
        }
        
        /// <summary>
        /// The labels match the first four serialized attribute names, not the field names. Kind is
        /// not printed.
        /// </summary>
        public override string ToString() {
            return string.Format("[item: ItemType=\"{0}\" AccessRight=\"{1}\" Scene=\"{2}\" Classification=\"{3}\"]", this.Title, this.Summary, this.SceneLabel, this.Hint);
        }
        
        public override string GetTypeName() {
            return "item";
        }
        
        /// <summary>
        /// Copies the four strings and Kind from the source. A
        /// non-ItemSettings source changes no fields here and still goes to the base.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            ItemSettings other = source as ItemSettings;
            if ((other != null)) {
                this.Title = other.Title;
                this.Summary = other.Summary;
                this.SceneLabel = other.SceneLabel;
                this.Hint = other.Hint;
                this.Kind = other.Kind;
            }
            return base.Copy(source);
        }
        
        /// <summary>
        /// A clone copies from this into a fresh instance, so it follows the Copy rules above,
        /// including Kind.
        /// </summary>
        public override ICopyable Clone() {
            return new ItemSettings().Copy(this);
        }
        
        /// <summary>
        /// Indices 0 to 4 use the local name table; other indices fall back to the base class.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (((index >= 0) 
                        && (index < 5))) {
                return AttributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }
        
        /// <summary>
        /// Local names are matched first, so a base attribute with the same name is never reached
        /// through this method.
        /// </summary>
        public override int GetAttributeIndex(string name) {
            int index = AttributeNames.IndexOf(name);
            if ((index >= 0)) {
                return index;
            }
            return base.GetAttributeIndex(name);
        }
        
        /// <summary>
        /// Kind is read as a 32-bit integer and cast to SceneKind. The cast does not check that the
        /// value is a defined member, so any integer is stored as it is. Unlike the name methods,
        /// an unknown index returns false instead of deferring to the base.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
                case ((int)(ItemSettingsAttribute.Title)):
                    this.Title = ReaderExtensions.ReadString(reader);
                    return true;
                case ((int)(ItemSettingsAttribute.Summary)):
                    this.Summary = ReaderExtensions.ReadString(reader);
                    return true;
                case ((int)(ItemSettingsAttribute.SceneLabel)):
                    this.SceneLabel = ReaderExtensions.ReadString(reader);
                    return true;
                case ((int)(ItemSettingsAttribute.Hint)):
                    this.Hint = ReaderExtensions.ReadString(reader);
                    return true;
                case ((int)(ItemSettingsAttribute.Kind)):
                    this.Kind = ((SceneKind)(ReaderExtensions.ReadInt32(reader)));
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Kind is written as its integer value, which matches the Int32 read in SetAttribute, so a
        /// round trip restores it.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
                case ((int)(ItemSettingsAttribute.Title)):
                    writer.Write(this.Title);
                    return true;
                case ((int)(ItemSettingsAttribute.Summary)):
                    writer.Write(this.Summary);
                    return true;
                case ((int)(ItemSettingsAttribute.SceneLabel)):
                    writer.Write(this.SceneLabel);
                    return true;
                case ((int)(ItemSettingsAttribute.Hint)):
                    writer.Write(this.Hint);
                    return true;
                case ((int)(ItemSettingsAttribute.Kind)):
                    writer.Write(((int)(this.Kind)));
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Null or empty strings and SceneKind.None count as default. An unknown index reports not
        /// default.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
                case ((int)(ItemSettingsAttribute.Title)):
                    return string.IsNullOrEmpty(this.Title);
                case ((int)(ItemSettingsAttribute.Summary)):
                    return string.IsNullOrEmpty(this.Summary);
                case ((int)(ItemSettingsAttribute.SceneLabel)):
                    return string.IsNullOrEmpty(this.SceneLabel);
                case ((int)(ItemSettingsAttribute.Hint)):
                    return string.IsNullOrEmpty(this.Hint);
                case ((int)(ItemSettingsAttribute.Kind)):
                    return (this.Kind == SceneKind.None);
            }
            return false;
        }
        
        /// <summary>
        /// Matches the five names in the attribute table.
        /// </summary>
        public override int GetAttributeCount() {
            return 5;
        }
        
        static ItemSettings() {
            ItemSettings.AttributeNames = new AttributeNameTable(new string[] {
                        "ItemType",
                        "AccessRight",
                        "Scene",
                        "Classification",
                        "Locking"});
        }
    }
}
