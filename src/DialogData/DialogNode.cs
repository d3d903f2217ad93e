/*
 * Holds one node's override inside a Dialog: a string key and an enabled flag that starts true.
 * Dialog indexes its nodes by key, so while the node is owned, a key change goes through the
 * owner, which removes the node and adds it again. Copy fills in the local fields and then defers
 * to the base class. Clone runs Copy on a fresh node. Attribute indices 0 and 1 are handled here
 * and every other index goes to the base class.
 */
namespace DialogData {
    using System;
    using Serialization;
    using Hierarchy;
    using Data2;
    
    /// <summary>
    /// A per-dialog override of one node's visibility, keyed by node key.
    /// </summary>
    public class DialogNode : TypedObject, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable {
        
        public const string NodeTag = "node";
        
        /// <summary>
        /// Set only through Parent. A parent that is not a Dialog leaves this null, so SetKeyValue
        /// and Copy then treat the node as unowned.
        /// </summary>
        protected Dialog Owner;
        
        protected string KeyValue;
        
        protected bool Enabled;

        private static readonly AttributeNameTable AttributeNames;

        /// <summary>
        /// Nodes start enabled, which IsDefaultAttribute also treats as the default.
        /// </summary>
        public DialogNode() {
            this.KeyValue = string.Empty;
            this.Enabled = true;
        }
        
        string IKeyed<string>.Key {
            get {
                return this.KeyValue;
            }
            set {
                // Routing through SetKeyValue applies the same sibling check as a direct call.
                this.SetKeyValue(value);
            }
        }
        
        int IKeyed<string>.KeyIndex {
            get {
                // Matches NodeAttribute.Key, the index this key is read and written under.
                return 0;
            }
        }
        
        public bool HasKeyValue() {
            return string.IsNullOrEmpty(this.KeyValue) == false;
        }
        
        public ICopyable Parent {
            get {
                return this.Owner;
            }
            set {
                this.Owner = (value as Dialog);
            }
        }
        
        public string GetKeyValue() {
            return this.KeyValue;
        }
        
        /// <summary>
        /// While owned by a Dialog, the node is re-added under the new key only if that key is
        /// free. Otherwise the old key stays.
        /// </summary>
        public void SetKeyValue(string key) {
            // An equal key returns at once, with no removal or re-adding.
            if ((this.KeyValue != key)) {
                if ((this.Owner != null)) {
                    // If a sibling already holds the key, nothing changes and nothing reports it.
                    // Example: the owner holds "a" and "b", and setting node "a" to "b" leaves it
                    // as "a". Compare GetKeyValue afterwards to tell.
                    if ((false == this.Owner.ContainsKey(key))) {
                        Dialog owner = this.Owner;
                        // Removing before the key changes and adding after it keeps the owner from
                        // holding this node under the old key.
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
        
        public bool GetEnabled() {
            return this.Enabled;
        }
        
        public void SetEnabled(bool value) {
            this.Enabled = value;
        }
        
        public override string GetTypeName() {
            return "node";
        }
        
        /// <summary>
        /// An owned node keeps its key. Enabled is always copied.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            DialogNode other = source as DialogNode;
            if ((other != null)) {
                if ((this.Owner == null)) {
                    this.KeyValue = other.KeyValue;
                }
                this.Enabled = other.Enabled;
            }
            // The local fields are set first, then the base class copies its own state from the
            // same source.
            return base.Copy(source);
        }
        
        public override ICopyable Clone() {
            // A new node has no owner, so Copy also takes the source's key.
            return new DialogNode().Copy(this);
        }
        
        public override int GetAttributeIndex(string name) {
            // "Key" and "Visible" map to 0 and 1. Any other name is looked up by the base class.
            int index = AttributeNames.IndexOf(name);
            if ((index >= 0)) {
                return index;
            }
            return base.GetAttributeIndex(name);
        }
        
        public override string GetAttributeName(int index) {
            if (((index >= 0) 
                        && (index < 2))) {
                return AttributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }
        
        public override int GetAttributeCount() {
            // Reports only the two local attributes, even though other indices still reach the
            // base class.
            return 2;
        }
        
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
                case ((int)(NodeAttribute.Key)):
                    // This writes the field directly rather than calling SetKeyValue, so an
                    // owner's index is not updated and the sibling check does not run.
                    this.KeyValue = ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(NodeAttribute.Enabled)):
                    // Enabled is read as a bool under the name "Visible".
                    this.Enabled = ReaderExtensions.ReadBool(reader);
                    return true;
            }
            return base.SetAttribute(index, reader);
        }
        
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
                case ((int)(NodeAttribute.Key)):
                    writer.Write(this.KeyValue);
                    return true;
                    case ((int)(NodeAttribute.Enabled)):
                    writer.Write(this.Enabled);
                    return true;
            }
            return base.GetAttribute(index, writer);
        }
        
        /// <summary>
        /// Enabled counts as default when true, so only disabled nodes differ from the default.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
                case ((int)(NodeAttribute.Key)):
                    return string.IsNullOrEmpty(this.KeyValue);
                    case ((int)(NodeAttribute.Enabled)):
                    return this.Enabled;
            }
            return base.IsDefaultAttribute(index);
        }
        
        /// <summary>
        /// Index 0 is the key and index 1 is the enabled flag, stored as "Visible".
        /// </summary>
        static DialogNode() {
            DialogNode.AttributeNames = new AttributeNameTable(new string[] {
                        "Key",
                        "Visible"});
        }
    }
}
