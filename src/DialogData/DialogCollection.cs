/*
 * Keyed container of Dialog objects that also links to a parent node. It offers lookup by dialog
 * key, creation on demand, and a two-level lookup of a node inside a dialog. Its two path methods
 * pass the whole collection to FormatRegistry for loading or saving.
 */
namespace DialogData {
    using Containers;
    using Serialization2;
    using Data2;
    
    public class DialogCollection : EntryCollection<string, Dialog>, IChildNode {
        
        public const string CollectionName = "dialogs";

        public DialogCollection() : base(CollectionName) {
        }
        
        protected ICopyable ParentNode;
        
        public ICopyable Parent {
            get {
                return this.ParentNode;
            }
            set {
                this.ParentNode = value;
            }
        }
        
        public override string ToString() {
            return this.GetTypeName();
        }
        
        public override ICopyable Clone() {
            return new DialogCollection().Copy(this);
        }
        
        public bool TryGetDialog(string key, out Dialog dialog) {
            return base.TryGetItem(key, out dialog);
        }
        
        /// <summary>
        /// Follows the same pattern as Dialog.GetOrCreateNode. The key is set before AddItem, so
        /// the new dialog is stored under it; a failed cast returns null and adds nothing.
        /// </summary>
        public Dialog GetOrCreateDialog(string key) {
            Dialog dialog = null;
            if (base.TryGetItem(key, out dialog)) {
                return dialog;
            }
            dialog = (base.Allocate(string.Empty) as Dialog);
            if ((dialog != null)) {
                dialog.SetKeyValue(key);
                base.AddItem(dialog);
            }
            return dialog;
        }
        
        public bool TryGetNode(string dialogKey, string nodeKey, out DialogNode node) {
            node = null;
            Dialog dialog = null;
            // The && short-circuits, so dialog.TryGetNode runs only when the dialog exists;
            // otherwise node stays null.
            return (base.TryGetItem(dialogKey, out dialog) && dialog.TryGetNode(nodeKey, out node));
        }
        
        /// <summary>
        /// Loads the file at path into this collection and returns FormatRegistry.Load's result.
        /// </summary>
        public bool IsKeyFree(string path) {
            return FormatRegistry.Load(path, this);
        }
        
        /// <summary>
        /// Saves this collection to path and returns FormatRegistry.Save's result.
        /// </summary>
        public bool IsKeyUsed(string path) {
            return FormatRegistry.Save(path, this);
        }
    }
}
