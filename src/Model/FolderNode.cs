/*
 * Implements a named folder in a tree of folders and Procedure objects, stored as a string-keyed
 * list. Each folder remembers its owner list and the ScriptContainer module at the top of its
 * tree. Setting Parent works out the module, and AttachToModule pushes it down to every nested
 * folder. While a module is attached, each successful add, insert or removal also registers or
 * unregisters the affected Procedure or FolderNode with that module. Renaming goes through SetKey,
 * which reinserts the folder in its owner at the same position. IsValidKey refuses names that
 * clash with scripts the module already holds.
 */
using System;
using System.Text;

using Containers;
using Data2;
using Serialization;
using db;

namespace Model
{  
    
    ///<Summary>
    /// Hierarchical Container node.
    /// </Summary> 
    public class FolderNode
        : KeyedList<string, IKeyed<string>>
        , IKeyed<string>
        , IChildNode
    {
        public const string KindName = "folder";
        
        #region Fields
        
        /// <summary>
        /// Null when the parent is not a KeyedList of this shape.
        /// </summary>
        protected KeyedList<string, IKeyed<string>> owner;
        protected string key;
        /// <summary>
        /// Shared by the folders of one tree; set only through AttachToModule.
        /// </summary>
        protected ScriptContainer module;

        public FolderNode() : base(KindName){
        }
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18100) });

        #endregion
        
        #region Properties

        /// <summary>
        /// The owner field is set first. A ScriptContainer parent then becomes the module directly,
        /// a FolderNode parent hands down its own module (which may be null), and a null parent
        /// detaches the whole subtree.
        /// </summary>
        ICopyable IChildNode.Parent{
            set{
                this.owner = value as KeyedList<string, IKeyed<string>>;
                if (value != null){
                    ScriptContainer container = value as ScriptContainer;
                    if (container != null){
                        this.AttachToModule(container);
                    }
                    FolderNode folder = value as FolderNode;
                    if (folder != null){
                        this.AttachToModule(folder.Module);
                    }
                }else{
                    this.AttachToModule(null);
                }
            }
            
            get{
                return this.owner;
            }
        }
        
        String IKeyed<string>.Key{
            set{
                this.SetKey(value);
            }
            
            get{
                return this.key;
            }
        }
        
        Int32 IKeyed<string>.KeyIndex{
            get{
                return 0;
            }
        }

        public KeyedList<string, IKeyed<string>> GetOwner(){
            return this.owner;
        }
        
        public string GetKey(){
            return this.key;
        }

        /// <summary>
        /// Does nothing when the key is unchanged. With an owner, the rename happens only if the
        /// owner has no item under the new key; otherwise it is silently ignored. The folder is
        /// removed under its old key and reinserted at its old index, so its position is kept. When
        /// the owner is a FolderNode, those calls run its overrides, so this folder is unregistered
        /// from the module and registered again. Without an owner, the key is set with no check at
        /// all.
        /// </summary>
        public void SetKey(string value){
            if (this.key != value){
                if (this.owner != null){
                    if (!this.owner.ContainsKey(value)){
                        KeyedList<string, IKeyed<string>> list = this.owner;
                        int index = this.owner.IndexOf(this);
                        list.RemoveKey(this.key);
                        this.key = value;
                        list.Insert(index, this);
                    }
                }else{
                    this.key = value;
                }
            }
        }
        
        public ScriptContainer Module{
            get{
                return this.module;
            }
        }
        #endregion

        #region Methods

        public override string ToString(){
            return this.key;
        }

        public override ICopyable Clone(){
            return new FolderNode().Copy(this);
        }

        /// <summary>
        /// Renames through SetKey, so a copy that already has an owner follows the same collision
        /// rule.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            if (theOriginal is FolderNode){
                FolderNode other = (FolderNode)theOriginal;
                this.SetKey(other.GetKey());
            }
            return base.Copy(theOriginal);
        }

        /// <summary>
        /// Creates a child by type name. An empty type also yields a Procedure, and any other
        /// unmatched name yields null.
        /// </summary>
        public override ICopyable Allocate(string type){
            if (type == StringTable.pae(17980)){
                return new FolderNode();
            }
            if (type == StringTable.pae(17996)){
                return new Procedure();
            }
            if (type == String.Empty) {
                return new Procedure();
            }
            return null;
        }

        /// <summary>
        /// Registers with the module only after the base accepts the item, so a rejected add leaves
        /// the module untouched.
        /// </summary>
        public override Boolean Add(ICopyable a){
            if (!base.Add(a)){
                return false;
            }
            if (this.module != null) {
                Procedure procedure = a as Procedure;
                if (procedure != null){
                    this.module.RegisterScript(procedure);
                }
                FolderNode folder = a as FolderNode;
                if (folder != null){
                    this.module.RegisterGroup(folder);
                }
            }
            return true;
        }

        public override Boolean Remove(ICopyable a){
            if (!base.Remove(a)){
                return false;
            }
            if (this.module != null) {
                Procedure procedure = a as Procedure;
                if (procedure != null){
                    this.module.UnregisterScript(procedure);
                }
                FolderNode folder = a as FolderNode;
                if (folder != null){
                    this.module.UnregisterGroup(folder);
                }
            }
            return true;
        }

        public override Boolean Insert(int atIndex, ICopyable a){
            if (!base.Insert(atIndex, a)){
                return false;
            }
            if (this.module != null){
                Procedure procedure = a as Procedure;
                if (procedure != null){
                    this.module.RegisterScript(procedure);
                }
                FolderNode folder = a as FolderNode;
                if (folder != null){
                    this.module.RegisterGroup(folder);
                }
            }
            return true;
        }

        public override Boolean RemoveAt(int atIndex) {
            // The item is captured before removal, because afterwards the index points to a
            // different item while the module needs the removed one.
            IKeyed<string> item = this.Items[atIndex];
            if (!base.RemoveAt(atIndex)){
                return false;
            }
            if (this.module != null){
                Procedure procedure = item as Procedure;
                if (procedure != null){
                    this.module.UnregisterScript(procedure);
                }
                FolderNode folder = item as FolderNode;
                if (folder != null){
                    this.module.UnregisterGroup(folder);
                }
            }
            return true;
        }
        
        public override bool RemoveKey(string key){
            IKeyed<string> item;
            // Looked up first so the removed item is known for unregistering; a missing key
            // returns false without calling the base.
            if (!this.itemsByKey.TryGetValue(key, out item)){
                return false;
            }
            if (!base.RemoveKey(key)){
                return false;
            }
            if (this.module != null) {
                Procedure procedure = item as Procedure;
                if (procedure != null){
                    this.module.UnregisterScript(procedure);
                }
                FolderNode folder = item as FolderNode;
                if (folder != null){
                    this.module.UnregisterGroup(folder);
                }
            }
            return true;
        }

        public override string[] GetItemTypeNames() {
            return new string[]{
                StringTable.pae(18018), 
                StringTable.pae(18034)
            };
        }
        
        public override Boolean CanContain(string key) {
            if (key == StringTable.pae(18056) || key == StringTable.pae(18072)) {
                return true;
            }
            return base.CanContain(key);
        }

        public override int GetKeyIndex() {
            return 0;
        }

        /// <summary>
        /// Rejects null, any name containing @, !, &gt; or &lt; (so "a&lt;b" fails), and any name
        /// the attached module already holds as a script.
        /// </summary>
        public override Boolean IsValidKey(string value) {
            if (value == null || value.IndexOfAny(new char[]{'@', '!', '>', '<'}) >= 0) {
                return false;
            }
            if (this.module != null && this.module.HasScript(value)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Attribute numbers are 0-based here, and only 0 is named.
        /// </summary>
        public override string GetAttributeName(Int32 attribute) {
            if (attribute >= 0 && attribute < 1) {
                return attributeNames.GetName(attribute);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string name) {
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a) {
            switch ((FolderAttribute)attribute) {
                case FolderAttribute.Key: {
                    // Goes through SetKey, so a key read from a that collides in the owner is
                    // dropped.
                    this.SetKey(ReaderExtensions.ReadString(a));
                    return true;
                }
            }
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a) {
            switch ((FolderAttribute)attribute) {
                case FolderAttribute.Key: {
                    a.Write(this.key);
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute) {
            switch ((FolderAttribute)attribute) {
                case FolderAttribute.Key: {
                    return string.IsNullOrEmpty(this.key);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 1, counting the key attribute only.
        /// </summary>
        public override int GetAttributeCount() {
            return 1;
        }
        #endregion
        
        #region Methods
       
        /// <summary>
        /// Sets the module on this folder and recurses into child folders only; Procedure children
        /// are not visited.
        /// </summary>
        public void AttachToModule(ScriptContainer m){
            this.module = m;
            foreach (IKeyed<string> item in this){
                FolderNode folder = item as FolderNode;
                if (folder != null){
                    folder.AttachToModule(m);
                }
            }
        }
        
        /// <summary>
        /// Walks up through the parents, prepending each folder's key and a separator string, and
        /// stops at the first parent that is not a FolderNode, such as the module. Folder c inside
        /// b inside a gives a, separator, b, separator, c.
        /// </summary>
        public string GetFullPath(){
            StringBuilder stringBuilder = new StringBuilder();
            for (IChildNode node = this; node != null; node = node.Parent as IChildNode){
                FolderNode folder = node as FolderNode;
                if (folder == null){
                    break;
                }
                if (stringBuilder.Length != 0){
                    stringBuilder.Insert(0, StringTable.pae(18094));
                }
                stringBuilder.Insert(0, folder.GetKey());
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Visits items from last to first, depth-first. A nested folder's procedures are handled
        /// when that folder is reached, and items at lower indices keep their positions if the
        /// action removes the current one.
        /// </summary>
        public void ForEachItem(Action<Procedure> theAction){
            for (int i = this.Items.Count - 1; i >= 0; i--){
                IKeyed<string> current = this.Items[i];
                FolderNode folder = current as FolderNode;
                if (folder != null) {
                    folder.ForEachItem(theAction);
                }
                Procedure procedure = current as Procedure;
                if (procedure != null) {
                    theAction.Invoke(procedure);
                }
            }
        }
        #endregion
    }
}
