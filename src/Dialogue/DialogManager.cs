/*
 * Combines two sources of dialog state: Models, a tree of dialog definitions, and Dialogs, a store
 * of per-dialog overrides such as node enabled flags and titles. Reads check the override store
 * first and fall back to the model. Writes go only to the override store, which creates entries as
 * needed and seeds a new dialog's display name from the model's speaker. RunDialog shows a dialog
 * form for a model record, and DisposeAll disposes both stores.
 */
namespace Dialogue {
    using App.Windows;
    using App.DialogTree;
    using DialogData;
    
    public class DialogManager {
        
        protected App.DialogTree.DialogCollection Models;
        
        protected DialogData.DialogCollection Dialogs;
        
        public DialogManager() {
            this.Models = new App.DialogTree.DialogCollection();
            this.Dialogs = new DialogData.DialogCollection();
        }
        
        public App.DialogTree.DialogCollection GetModels() {
            return this.Models;
        }
        
        public DialogData.DialogCollection GetDialogs() {
            return this.Dialogs;
        }
        
        /// <summary>
        /// An override node wins over the model's value. When neither the override store nor the
        /// model has the node, it counts as disabled.
        /// </summary>
        public bool IsNodeEnabled(string dialogKey, string nodeKey) {
            DialogData.DialogNode node = null;
            if (this.Dialogs.TryGetNode(dialogKey, nodeKey, out node)) {
                return node.GetEnabled();
            }
            App.DialogTree.DialogNode model = this.Models.FindNode(dialogKey, nodeKey);
            if ((model == null)) {
                return false;
            }
            return model.GetEnabled();
        }
        
        /// <summary>
        /// When the dialog is new to the override store, its display name is seeded from the
        /// model's speaker, so GetDialogTitle returns the same title after the override exists. If
        /// the model has no record, the name stays empty.
        /// </summary>
        public void SetNodeEnabled(string dialogKey, string nodeKey, bool enabled) {
            Dialog dialog = null;
            DialogData.DialogNode node = null;
            if ((this.Dialogs.TryGetDialog(dialogKey, out dialog) == false)) {
                dialog = this.Dialogs.GetOrCreateDialog(dialogKey);
                DialogRecord record = this.Models.Find(dialogKey);
                if ((record != null)) {
                    dialog.SetDisplayName(record.GetSpeaker());
                }
            }
            node = dialog.GetOrCreateNode(nodeKey);
            if ((node != null)) {
                node.SetEnabled(enabled);
            }
        }
        
        /// <summary>
        /// Falls back to the model's speaker, and to an empty string when the key is unknown to
        /// both stores.
        /// </summary>
        public string GetDialogTitle(string dialogKey) {
            Dialog dialog = null;
            if (this.Dialogs.TryGetDialog(dialogKey, out dialog)) {
                return dialog.GetDisplayName();
            }
            DialogRecord record = this.Models.Find(dialogKey);
            if ((record == null)) {
                return string.Empty;
            }
            return record.GetSpeaker();
        }
        
        /// <summary>
        /// The title is stored only when Models.ContainsNode reports it for this dialog key;
        /// otherwise nothing changes and the method returns false.
        /// </summary>
        public bool SetDialogTitle(string dialogKey, string title) {
            if (this.Models.ContainsNode(dialogKey, title) == false) {
                return false;
            }
            Dialog dialog = this.Dialogs.GetOrCreateDialog(dialogKey);
            dialog.SetDisplayName(title);
            return true;
        }
        
        /// <summary>
        /// The form is shown only when a model record exists and the current title is a key in that
        /// record's Nodes. Example: with the title "intro", record.Nodes must contain "intro".
        /// </summary>
        public bool RunDialog(string dialogKey) {
            DialogRecord record = this.Models.Find(dialogKey);
            if ((record == null)) {
                return false;
            }
            string title = this.GetDialogTitle(dialogKey);
            if ((record.Nodes.ContainsKey(title) == false)) {
                return false;
            }
            CoreDialogForm.Show(this, record);
            return true;
        }
        
        public void ExitDialog() {
            CoreDialogForm.HideDialog();
        }
        
        public bool ContainsDialog(string dialogKey) {
            return this.Models.IsResolved(dialogKey);
        }
        
        public bool RemoveDialog(string dialogKey) {
            return this.Models.IsPending(dialogKey);
        }
        
        /// <summary>
        /// Both path methods forward to the override store's load and save helpers.
        /// </summary>
        public bool IsDialogKeyFree(string path) {
            return this.Dialogs.IsKeyFree(path);
        }
        
        public bool IsDialogKeyUsed(string path) {
            return this.Dialogs.IsKeyUsed(path);
        }
        
        public void DisposeAll() {
            this.Models.Dispose();
            this.Dialogs.Dispose();
        }
    }
}
