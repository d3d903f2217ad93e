/*
 * Holds one dialog's keyed set of DialogNode entries, plus the dialog's own key and display name,
 * and exposes those two values to serialization as indexed attributes. The key is kept in step
 * with the owning DialogCollection: SetKeyValue removes the dialog and re-adds it, so the owner's
 * lookup stays consistent. Copy and Clone carry the key and display name across, then hand the
 * rest to the base collection copy. GetOrCreateNode creates missing nodes through the base class
 * and registers each one under the requested key.
 */
namespace DialogData {
    using System;
    using Containers;
    using Serialization;
    using Hierarchy;
    using Data2;
    
    public class Dialog : EntryCollection<string, DialogNode>, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable {
        
        public const string DialogTag = "dialog";
        
        /// <summary>
        /// Assigned through Parent. A parent that is not a DialogCollection leaves this null, and
        /// then key changes are applied directly with no re-indexing.
        /// </summary>
        protected DialogCollection Owner;
        
        protected string KeyValue;
        
        protected string DisplayName;
        
        private static readonly AttributeNameTable AttributeNames;

        public Dialog() : base(DialogTag) {
            this.KeyValue = string.Empty;
            this.DisplayName = string.Empty;
        }
        
        string IKeyed<string>.Key {
            get {
                return this.KeyValue;
            }
            set {
                this.SetKeyValue(value);
            }
        }
        
        /// <summary>
        /// A dialog has a single key, so its index is always 0.
        /// </summary>
        int IKeyed<string>.KeyIndex {
            get {
                return 0;
            }
        }
        
        public ICopyable Parent {
            get {
                return this.Owner;
            }
            set {
                this.Owner = (value as DialogCollection);
            }
        }
        
        public bool HasKeyValue() {
            return string.IsNullOrEmpty(this.KeyValue) == false;
        }
        
        public string GetKeyValue() {
            return this.KeyValue;
        }
        
        /// <summary>
        /// An owned dialog is removed under its old key, rekeyed, and added again under the new
        /// key. If the owner already holds the new key, the call returns and changes nothing.
        /// Example: the owner holds "a" and "b"; renaming "a" to "b" leaves the dialog keyed "a".
        /// </summary>
        public void SetKeyValue(string key) {
            if ((this.KeyValue != key)) {
                if ((this.Owner != null)) {
                    if ((false == this.Owner.ContainsKey(key))) {
                        DialogCollection owner = this.Owner;
                        owner.Remove(this);
                        this.KeyValue = key;
                        owner.AddItem(this);
                        return;
                    }
                }
                else {
                    this.KeyValue = key;
                }
            }
        }
        
        public string GetDisplayName() {
            return this.DisplayName;
        }
        
        public void SetDisplayName(string value) {
            this.DisplayName = value;
        }
        
        public override string ToString() {
            return "[dialog]";
        }
        
        /// <summary>
        /// The key is copied only when this dialog has no owner, so an owned dialog keeps the key
        /// its owner indexes it under. The display name is copied whenever the source is a Dialog.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            Dialog other = source as Dialog;
            if ((other != null)) {
                if ((this.Owner == null)) {
                    this.KeyValue = other.KeyValue;
                }
                this.DisplayName = other.DisplayName;
            }
            return base.Copy(source);
        }
        
        public override ICopyable Clone() {
            return new Dialog().Copy(this);
        }
        
        /// <summary>
        /// Names in the local table are matched first; unknown names fall through to the base
        /// collection's attributes.
        /// </summary>
        public override int GetAttributeIndex(string name) {
            int index = AttributeNames.IndexOf(name);
            if ((index >= 0)) {
                return index;
            }
            return base.GetAttributeIndex(name);
        }
        
        /// <summary>
        /// Indices 0 and 1 map to the local names "Key" and "Brief"; any other index is resolved by
        /// the base class.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (((index >= 0) 
                        && (index < 2))) {
                return AttributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }
        
        public override int GetAttributeCount() {
            return 2;
        }
        
        /// <summary>
        /// The key is assigned to the field directly rather than through SetKeyValue, so the owner
        /// is not re-indexed.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
                case ((int)(DialogAttribute.Key)):
                    this.KeyValue = ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(DialogAttribute.DisplayName)):
                    this.DisplayName = ReaderExtensions.ReadString(reader);
                    return true;
            }
            return base.SetAttribute(index, reader);
        }
        
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
                case ((int)(DialogAttribute.Key)):
                    writer.Write(this.KeyValue);
                    return true;
                    case ((int)(DialogAttribute.DisplayName)):
                    writer.Write(this.DisplayName);
                    return true;
            }
            return base.GetAttribute(index, writer);
        }
        
        /// <summary>
        /// A null or empty string counts as the default value.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
                case ((int)(DialogAttribute.Key)):
                    return string.IsNullOrEmpty(this.KeyValue);
                    case ((int)(DialogAttribute.DisplayName)):
                    return string.IsNullOrEmpty(this.DisplayName);
            }
            return base.IsDefaultAttribute(index);
        }
        
        public bool TryGetNode(string key, out DialogNode node) {
            return base.TryGetItem(key, out node);
        }
        
        /// <summary>
        /// Returns the existing node when there is one. Otherwise it allocates a node with an empty
        /// key, sets the key, and then adds the node, so it is stored under the requested key. If
        /// Allocate returns something that is not a DialogNode, the method returns null and adds
        /// nothing.
        /// </summary>
        public DialogNode GetOrCreateNode(string key) {
            DialogNode node = null;
            if (base.TryGetItem(key, out node)) {
                return node;
            }
            node = (base.Allocate(string.Empty) as DialogNode);
            if ((node != null)) {
                node.SetKeyValue(key);
                base.AddItem(node);
            }
            return node;
        }
        
        static Dialog() {
            Dialog.AttributeNames = new AttributeNameTable(new string[] {
                        "Key",
                        "Brief"});
        }
    }
}
