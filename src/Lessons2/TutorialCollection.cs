/*
 * Named collection of Tutorial entries keyed by string. It provides lookups, a shared Default
 * instance created once in the static constructor, and path methods that load into or save this
 * collection through FormatRegistry.
 */
namespace Lessons2 {
    using Containers;
    using Serialization;
    using Serialization2;
    using Data2;
    
    public class TutorialCollection : NamedItemCollection<string, Tutorial> {
        
        public const string CollectionName = "tutorials";

        public TutorialCollection() : base(CollectionName) {
        }
        
        public static readonly TutorialCollection Default;
        
        /// <summary>
        /// Key index 0 matches the single key that each Tutorial reports through IKeyed.KeyIndex.
        /// </summary>
        public override int GetKeyIndex() {
            return 0;
        }
        
        public override ICopyable Clone() {
            return new TutorialCollection().Copy(this);
        }
        
        public bool TryGetTutorial(string key, out Tutorial tutorial) {
            return base.TryGetItem(key, out tutorial);
        }
        
        /// <summary>
        /// The result of TryGetItem is ignored, so the method returns null when the key is missing.
        /// </summary>
        public Tutorial GetTutorial(string key) {
            Tutorial tutorial = null;
            base.TryGetItem(key, out tutorial);
            return tutorial;
        }
        
        /// <summary>
        /// Loads from path into this collection and reports FormatRegistry.Load's result. IsKeyUsed
        /// does the same for saving, through FormatRegistry.Save.
        /// </summary>
        public bool IsKeyFree(string path) {
            bool result = FormatRegistry.Load(path, this);
            return result;
        }
        
        public bool IsKeyUsed(string path) {
            bool result = FormatRegistry.Save(path, this);
            return result;
        }
        
        static TutorialCollection() {
            TutorialCollection.Default = new TutorialCollection();
        }
    }
}
