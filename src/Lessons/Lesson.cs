/*
 * Describes one tutorial lesson with a key, an enabled flag and a priority, and exposes them to
 * serialization as three indexed attributes. It keeps its key in step with an owning
 * TutorialCollection by removing itself and re-adding itself on rename. Its attribute methods do
 * not defer to a base class: unknown indices and names yield an empty string, false or -1.
 */
namespace Lessons {
    using System;
    using Serialization;
    using Hierarchy;
    using Data2;
    
    public class Lesson : TypedObject, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable {
        
        public const string LessonTag = "tutorial";
        
        /// <summary>
        /// Assigned only through the explicit IChildNode.Parent setter. A parent that is not a
        /// TutorialCollection leaves this null.
        /// </summary>
        protected TutorialCollection Owner;
        
        protected string KeyValue;
        
        protected bool Enabled;
        
        protected int Priority;
        
        private static readonly AttributeNameTable AttributeNames;
        
        public Lesson() {
            this.KeyValue = string.Empty;
            // Enabled starts as true, which IsDefaultAttribute treats as the default.
            this.Enabled = true;
        }
        
        /// <summary>
        /// The key is stored directly, because a new lesson has no owner to re-index.
        /// </summary>
        public Lesson(string key) {
            this.KeyValue = string.Empty;
            this.Enabled = true;
            this.KeyValue = key;
        }
        
        ICopyable IChildNode.Parent {
            get {
                return this.Owner;
            }
            set {
                this.Owner = (value as TutorialCollection);
            }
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
        
        public string GetKeyValue() {
            return this.KeyValue;
        }
        
        /// <summary>
        /// Follows the same rename rule as Dialog. An owned lesson is removed, rekeyed and
        /// re-added, and a rename to a key the owner already holds is ignored. Without an owner,
        /// the field is simply set.
        /// </summary>
        public void SetKeyValue(string key) {
            if ((this.KeyValue != key)) {
                if ((this.Owner != null)) {
                    if ((false == this.Owner.ContainsKey(key))) {
                        TutorialCollection owner = this.Owner;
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
        
        public int GetPriority() {
            return this.Priority;
        }
        
        public void SetPriority(int value) {
            this.Priority = value;
        }
        
        public bool HasKeyValue() {
            return string.IsNullOrEmpty(this.KeyValue) == false;
        }
        
        public override string GetTypeName() {
            return "tutorial";
        }
        
        /// <summary>
        /// Copies the key only when this lesson has no owner, and always copies Enabled and
        /// Priority. It returns this without calling the base Copy, so no base-class state is
        /// copied.
        /// </summary>
        public override ICopyable Copy(ICopyable source) {
            Lesson other = source as Lesson;
            if ((other != null)) {
                if ((this.Owner == null)) {
                    this.KeyValue = other.GetKeyValue();
                }
                this.Enabled = other.Enabled;
                this.Priority = other.Priority;
            }
            return this;
        }
        
        public override ICopyable Clone() {
            return new Lesson().Copy(this);
        }
        
        /// <summary>
        /// Indices 0 to 2 map to "Key", "AlwaysRun" and "Next"; any other index gives an empty
        /// string.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (((index >= 0) 
                        && (index < 3))) {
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
        /// The key is assigned to the field directly, which skips owner re-indexing. Any index not
        /// handled here returns false.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
                case ((int)(LessonAttribute.Key)):
                    this.KeyValue = ReaderExtensions.ReadString(reader);
                    return true;
                    case ((int)(LessonAttribute.Enabled)):
                    this.Enabled = ReaderExtensions.ReadBool(reader);
                    return true;
                    case ((int)(LessonAttribute.Priority)):
                    this.Priority = ReaderExtensions.ReadInt32(reader);
                    return true;
            }
            return false;
        }
        
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
                case ((int)(LessonAttribute.Key)):
                    writer.Write(this.KeyValue);
                    return true;
                    case ((int)(LessonAttribute.Enabled)):
                    writer.Write(this.Enabled);
                    return true;
                    case ((int)(LessonAttribute.Priority)):
                    writer.Write(this.Priority);
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// The defaults are an empty key, Enabled true and Priority 0. Example: a lesson with
        /// Enabled false and Priority 3 reports neither attribute as default.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
                case ((int)(LessonAttribute.Key)):
                    return string.IsNullOrEmpty(this.KeyValue);
                    case ((int)(LessonAttribute.Enabled)):
                    return this.Enabled;
                    case ((int)(LessonAttribute.Priority)):
                    return (this.Priority == 0);
            }
            return false;
        }
        
        public override int GetAttributeCount() {
            return 3;
        }
        
        static Lesson() {
            Lesson.AttributeNames = new AttributeNameTable(new string[] {
                        "Key",
                        "AlwaysRun",
                        "Next"});
        }
    }
}
