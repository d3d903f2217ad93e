/*
 * Builds an in-memory JSON tree and writes JSON text to a stream. JsonWriter turns a sequence of
 * nested Begin, Write and End calls into indented text, and keeps a stack of saved comma counters
 * so each scope places its separators on its own. JsonNode is the base of the tree, with neutral
 * defaults. JsonBool, JsonInt, JsonFloat and JsonString hold single values and convert between
 * number, bool and text. JsonArray keeps an ordered list of nodes, and JsonObject keeps a
 * dictionary of JsonProperty entries, each wrapping one content node under its name. The
 * containers set a child's parent or owner when they add it and clear it when they remove it, and
 * Copy and Clone rebuild the children by type tag through Allocate.
 */
using App.FileSystem;
using Containers;
using Serialization;
using Data2;
using System.IO;
using System.Linq;

namespace App.FileSystem {
    /// <summary>
    /// Writes the tree as indented text. Begin and End calls must be properly nested, because
    /// EndObject and EndArray restore state pushed by BeginObject and BeginArray.
    /// </summary>
    public class JsonWriter {
        /// <summary>
        /// Every writing method returns false, and Close does nothing, when this is null, so no
        /// output is attempted.
        /// </summary>
        protected StreamWriter Writer = null;
        /// <summary>
        /// Current nesting level: each Begin call raises it and each End call lowers it, and
        /// WriteIndent turns it into two spaces per level.
        /// </summary>
        protected int Depth = 0;
        /// <summary>
        /// Each entry holds the enclosing scope's MemberCount in Line and its ValueCount in Column,
        /// so a nested scope can restore them when it ends.
        /// </summary>
        protected System.Collections.Generic.Stack<TextPosition> Scopes;
        /// <summary>
        /// Zero-based index of the last member written in the current object, or -1 before the
        /// first one.
        /// </summary>
        protected int MemberCount;
        /// <summary>
        /// Zero-based index of the last element started in the current array, or -1 before the
        /// first one.
        /// </summary>
        protected int ValueCount;

        public JsonWriter(Stream stream) {
            Scopes = new System.Collections.Generic.Stack<TextPosition>();
            // The counters start at -1 so that the first member or element written at the top
            // level gets no leading comma.
            MemberCount = -1;
            ValueCount = -1;
            // Output goes through a buffered StreamWriter, so text may not reach the stream until
            // Close disposes it.
            this.Writer = new StreamWriter(stream, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Writes two spaces per level of Depth; for example, Depth 3 gives six spaces.
        /// </summary>
        public bool WriteIndent() {
            if (Writer == null) { return false; }
            for (uint i = 0; i < Depth; ++i) {
                Writer.Write("  ");
            }
            return true;
        }

        /// <summary>
        /// At depth 0 no newline is written, so a top-level object starts at the current stream
        /// position. When nested, the brace goes on its own indented line, even right after a
        /// member's colon. For example, BeginObject, BeginMember("a"), BeginObject gives "{", then
        /// a newline and "  \"a\":", then a newline and "  {".
        /// </summary>
        public bool BeginObject() {
            if (Writer == null) { return false; }
            if (Depth > 0) { Writer.Write('\n'); }
            WriteIndent();
            Writer.Write('{');
            ++Depth;
            // Saving the parent's counters and resetting both to -1 lets the new object's first
            // member skip the comma, and EndObject puts the parent's counts back.
            Scopes.Push(new TextPosition(MemberCount, ValueCount));
            MemberCount = -1;
            ValueCount = -1;
            return true;
        }

        public bool EndObject() {
            if (Writer == null) { return false; }
            // Depth drops before the indent, so the closing brace lines up with the level of its
            // opening brace.
            --Depth;
            Writer.Write('\n');
            WriteIndent();
            Writer.Write('}');
            // Pop throws InvalidOperationException if no Begin call is open, so every End must
            // match an earlier Begin.
            TextPosition theDepth = Scopes.Pop();
            MemberCount = theDepth.Line;
            ValueCount = theDepth.Column;
            return true;
        }

        /// <summary>
        /// Writes the separator, a newline, the indent, the quoted name and a colon. The caller
        /// then writes the value with a Write overload or a Begin call.
        /// </summary>
        public bool BeginMember(string member) {
            if (Writer == null) { return false; }
            // A counter of -1 means nothing has been written yet in this scope, so the separator
            // goes only before the second and later members. For example, counts -1, 0, 1 write
            // "", ",", "," before members one to three.
            if (MemberCount >= 0) { Writer.Write(','); }
            ++MemberCount;
            Writer.Write('\n');
            WriteIndent();
            // The name goes through Write(string), so quotes, backslashes and control characters
            // in it are escaped like any string value.
            Write(member);
            Writer.Write(':');
            return true;
        }

        /// <summary>
        /// Wraps the escaped text in double quotes, giving a JSON string literal.
        /// </summary>
        public bool Write(string attr) {
            if (Writer == null) { return false; }
            Writer.Write('"');
            Writer.Write(Escape(attr));
            Writer.Write('"');
            return true;
        }

        public bool Write(float attr) {
            if (Writer == null) { return false; }
            // With the invariant culture the decimal separator is always a period, whatever the
            // thread culture, so 1.5f is written as 1.5.
            Writer.Write(attr.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }

        public bool Write(int attr) {
            if (Writer == null) { return false; }
            Writer.Write(attr);
            return true;
        }

        public bool Write(bool attr) {
            if (Writer == null) { return false; }
            // Writes the lowercase JSON literals, where bool.ToString would give "True" or
            // "False".
            Writer.Write(attr ? "true" : "false");
            return true;
        }

        /// <summary>
        /// Unlike BeginObject, this writes no newline or indent before the bracket, so an array
        /// stays on the line of the member's colon or the preceding comma.
        /// </summary>
        public bool BeginArray() {
            if (Writer == null) { return false; }
            ++Depth;
            Writer.Write('[');
            // Like an object, an array saves the enclosing counters and starts its element
            // counter fresh at -1; EndArray restores them, so a parent array's next element still
            // gets its comma after a nested empty array.
            Scopes.Push(new TextPosition(MemberCount, ValueCount));
            ValueCount = -1;
            return true;
        }

        /// <summary>
        /// Writes only the separator. The element itself is written by the next call and gets no
        /// newline of its own. For example, three int elements give "[1,2,3" and EndArray adds the
        /// newline and the "]".
        /// </summary>
        public bool BeginElement() {
            if (Writer == null) { return false; }
            // This uses the same -1 rule as members: the first element gets no leading comma, and
            // every later element gets one.
            if (ValueCount >= 0) { Writer.Write(','); }
            ++ValueCount;
            return true;
        }

        public bool EndArray() {
            if (Writer == null) { return false; }
            // As in EndObject, Depth drops first, so the closing bracket is indented to the level
            // where the array was opened.
            --Depth;
            Writer.Write('\n');
            WriteIndent();
            Writer.Write(']');
            TextPosition theDepth = Scopes.Pop();
            MemberCount = theDepth.Line;
            ValueCount = theDepth.Column;
            return true;
        }

        /// <summary>
        /// Disposing the StreamWriter flushes its buffer and also closes the stream it wraps.
        /// </summary>
        public void Close() {
            if (Writer == null) { return; }
            Writer.Dispose();
        }

        /// <summary>
        /// Only the quote, the backslash and five control characters become two-character escapes,
        /// and every other character is copied unchanged. For example, a, quote, b, newline becomes
        /// a, backslash, quote, b, backslash, n.
        /// </summary>
        static private string Escape(string str) {
            System.Text.StringBuilder theBuilder = new System.Text.StringBuilder();
            foreach (char theChar in str) {
                switch (theChar) {
                    case '\"':
                        theBuilder.Append("\\\"");
                        break;
                    case '\\':
                        theBuilder.Append("\\\\");
                        break;
                    case '\n':
                        theBuilder.Append("\\n");
                        break;
                    case '\r':
                        theBuilder.Append("\\r");
                        break;
                    case '\t':
                        theBuilder.Append("\\t");
                        break;
                    case '\b':
                        theBuilder.Append("\\b");
                        break;
                    case '\f':
                        theBuilder.Append("\\f");
                        break;
                    default:
                        theBuilder.Append(theChar);
                        break;
                }
            }
            return theBuilder.ToString();
        }

        /// <summary>
        /// Gives callers direct access to the underlying StreamWriter; a null JsonWriter converts
        /// to null.
        /// </summary>
        static public implicit operator StreamWriter(JsonWriter writer) {
            if (writer == null) { return null; }
            return writer.Writer;
        }

        /// <summary>
        /// Returns the stream the writer was built on, or null when either the JsonWriter or its
        /// StreamWriter is null.
        /// </summary>
        static public implicit operator Stream(JsonWriter writer) {
            if (writer == null) { return null; }
            if (writer.Writer == null) { return null; }
            return writer.Writer.BaseStream;
        }
    }
}

namespace Json.Model {
    /// <summary>
    /// Base node of the tree. A missing key or index yields the shared Empty node rather than null,
    /// so chained lookups such as node["a"][0] on an absent path end at Empty, whose conversions
    /// give 0 or false.
    /// </summary>
    public class JsonNode : TypedObject, IChildNode {
        public const string NodeTag = "node";
        public const string AttributeName_Name = "name";
        public const string AttributeName_Value = "value";

        /// <summary>
        /// The holder of this node, typed as ICopyable because it can be a JsonArray or a wrapper
        /// such as a JsonProperty, which is not itself a JsonNode.
        /// </summary>
        protected ICopyable ParentNode;

        /// <summary>
        /// Attribute names for this class. Slot i of the table is attribute index i + 1, so "name"
        /// is index 1.
        /// </summary>
        static private readonly AttributeNameTable attributeSet = new AttributeNameTable(new string[] {
            AttributeName_Name
        });

        /// <summary>
        /// One shared instance, returned by the base indexers for any index or key.
        /// </summary>
        public static readonly JsonNode Empty = new JsonNode();

        public virtual JsonNode this[int index] {
            get {
                return Empty;
            }
        }

        public virtual JsonNode this[string index] {
            get {
                return Empty;
            }
        }

        public ICopyable Parent {
            get { return ParentNode; }
            set { ParentNode = value; }
        }

        /// <summary>
        /// Climbs at most two steps. A direct JsonNode parent, such as a JsonArray, is returned as
        /// is. Otherwise, if the parent is an IChildNode wrapper such as a JsonProperty, that
        /// wrapper's own Parent is returned when it is a JsonNode. Without either, as at the root,
        /// the result is null.
        /// </summary>
        public JsonNode GetContainer() {
            JsonNode parent = this.ParentNode as JsonNode;
            if (parent != null) { return parent; }
            IChildNode container = this.ParentNode as IChildNode;
            if (container != null) {
                parent = container.Parent as JsonNode;
                if (parent != null) { return parent; }
            }
            return null;
        }

        public override string ToString() {
            return "";
        }

        public override string GetTypeName() {
            return NodeTag;
        }

        /// <summary>
        /// The base node has no value of its own to take from the source, so it returns itself;
        /// subclasses copy their own data.
        /// </summary>
        public override ICopyable Copy(ICopyable sourceNode) {
            return this;
        }

        /// <summary>
        /// Clone makes a fresh instance of the same class and fills it through Copy, a pattern each
        /// subclass repeats with its own type.
        /// </summary>
        public override ICopyable Clone() {
            return new JsonNode().Copy(this);
        }

        /// <summary>
        /// Only index 1 passes the range check, and it maps to table slot 0, "name"; any other
        /// index gives an empty string.
        /// </summary>
        public override string GetAttributeName(int attributeIndex) {
            if (attributeIndex >= 1
             && attributeIndex < 2) {
                return attributeSet.GetName(attributeIndex - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Inverse of GetAttributeName: "name" gives 1, and an unknown name gives -1.
        /// </summary>
        public override int GetAttributeIndex(string attributeName) {
            int index = attributeSet.IndexOf(attributeName);
            if (index >= 0) {
                return index + 1;
            }
            return -1;
        }

        /// <summary>
        /// The name attribute is accepted and reported as handled, but nothing is read from the
        /// buffer or stored. Any other index returns false.
        /// </summary>
        public override bool SetAttribute(int attributeIndex, AttributeReader buffer) {
            switch ((NodeAttributeId)attributeIndex) {
                case NodeAttributeId.Name: {
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        /// <summary>
        /// As in SetAttribute, the name attribute is reported as handled without writing anything
        /// to the buffer.
        /// </summary>
        public override bool GetAttribute(int attributeIndex
         , AttributeWriter buffer) {
            switch ((NodeAttributeId)attributeIndex) {
                case NodeAttributeId.Name: {
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        /// <summary>
        /// The name attribute is reported as holding its default, and any other index is reported
        /// as not default.
        /// </summary>
        public override bool IsDefaultAttribute(int attributeIndex) {
            switch ((NodeAttributeId)attributeIndex) {
                case NodeAttributeId.Name: {
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override int GetAttributeCount() {
            return 2;
        }

        /// <summary>
        /// The base conversions give neutral values, so converting Empty, or an untyped node,
        /// yields 0, 0 or false.
        /// </summary>
        public virtual float ToFloat() {
            return 0f;
        }

        public virtual int ToInt() {
            return 0;
        }

        public virtual bool ToBool() {
            return false;
        }
    }
    /// <summary>
    /// Ordered list of nodes. Add and Insert set each child's Parent to this array, Remove clears
    /// it without disposing the child, and Clear, RemoveAt and Dispose dispose the children they
    /// drop.
    /// </summary>
    public class JsonArray : JsonNode, ICopyable, IContainer, IIndexedNodes, IAttributed
        , System.Collections.IEnumerable
        , System.Collections.Generic.IEnumerable<JsonNode>
        , System.IDisposable {
        public const string ArrayTag = "array";

        /// <summary>
        /// Kept in insertion order. Add does not check for duplicates, so the same node can appear
        /// more than once.
        /// </summary>
        protected System.Collections.Generic.List<JsonNode> Items;

        public JsonArray() {
            Items = new System.Collections.Generic.List<JsonNode>();
        }

        /// <summary>
        /// Indexes outside 0 to Count - 1 fall back to the base indexer and return Empty; for
        /// example, index 5 on a three-item array gives Empty.
        /// </summary>
        public override JsonNode this[int index] {
            get {
                if (index >= 0
                 && index < Items.Count) {
                    return Items[index];
                }
                return base[index];
            }
        }

        public int Count {
            get { return Items.Count; }
        }

        /// <summary>
        /// Through the IIndexedNodes interface an out-of-range index gives null rather than Empty,
        /// so generic callers can tell a missing slot from a present node.
        /// </summary>
        ICopyable IIndexedNodes.this[int index] {
            get {
                if (index >= 0
                 && index < Items.Count) {
                    return Items[index];
                }
                return null;
            }
        }

        public override string ToString() {
            return string.Format("{0} Item(s)"
             , ArrayTag
             , Items.Count);
        }

        public override string GetTypeName() {
            return ArrayTag;
        }

        /// <summary>
        /// Each child is detached and disposed before the list is emptied. Dispose is virtual, so
        /// nested arrays and objects release their own children in turn.
        /// </summary>
        public override void Dispose() {
            foreach (JsonNode node in this) {
                node.Parent = null;
                node.Dispose();
            }
            Items.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Deep copy: the current children are cleared and disposed, then each source child gets a
        /// new node made by Allocate from its type tag, is filled by that node's Copy and is
        /// appended. A tag Allocate does not know falls back to Allocate(""), which returns null
        /// here, so that child is skipped. For example, copying [int 1, map] yields a new JsonInt
        /// holding 1 and a new JsonObject copied recursively.
        /// </summary>
        public override ICopyable Copy(ICopyable sourceNode) {
            JsonArray array = sourceNode as JsonArray;
            if (array != null) {
                Clear();
                ICopyable item;
                foreach (ICopyable child in array) {
                    item = Allocate(child.GetTypeName());
                    if (item == null) { item = Allocate(string.Empty); }
                    if (item == null) { continue; }
                    item.Copy(child);
                    Add(item);
                }
            }
            return base.Copy(sourceNode);
        }

        public override ICopyable Clone() {
            return new JsonArray().Copy(this);
        }

        /// <summary>
        /// Factory from type tag to a new empty node. Any tag not listed, including an empty
        /// string, yields null.
        /// </summary>
        public virtual ICopyable Allocate(string nodeType) {
            switch (nodeType) {
                case JsonNode.NodeTag: {
                    return new JsonNode();
                }
                case JsonArray.ArrayTag: {
                    return new JsonArray();
                }
                case JsonBool.BoolTag: {
                    return new JsonBool();
                }
                case JsonFloat.FloatTag: {
                    return new JsonFloat();
                }
                case JsonObject.MapTag: {
                    return new JsonObject();
                }
                case JsonInt.IntTag: {
                    return new JsonInt();
                }
                case JsonString.StringTag: {
                    return new JsonString();
                }
                default: {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Lists the same seven tags that Allocate and CanContain accept; these three members have
        /// to change together when a node type is added.
        /// </summary>
        public virtual string[] GetItemTypeNames() {
            return new string[] {
                JsonNode.NodeTag
              , JsonObject.MapTag
              , JsonArray.ArrayTag
              , JsonFloat.FloatTag
              , JsonInt.IntTag
              , JsonBool.BoolTag
              , JsonString.StringTag
            };
        }

        /// <summary>
        /// Anything that is not a JsonNode is reported as absent. Otherwise the list is searched
        /// with the node's equality.
        /// </summary>
        public virtual bool Contains(ICopyable theChild) {
            JsonNode child = theChild as JsonNode;
            if (child == null) { return false; }
            return Items.Contains(child);
        }

        public virtual bool CanContain(string nodeType) {
            switch (nodeType) {
                case JsonNode.NodeTag:
                case JsonArray.ArrayTag:
                case JsonBool.BoolTag:
                case JsonFloat.FloatTag:
                case JsonObject.MapTag:
                case JsonInt.IntTag:
                case JsonString.StringTag: {
                    return true;
                }
                default: {
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the child and points its Parent at this array. The child is not removed from any
        /// container that held it before.
        /// </summary>
        public virtual bool Add(ICopyable theChild) {
            JsonNode child = theChild as JsonNode;
            if (child == null) { return false; }
            Items.Add(child);
            child.Parent = this;
            return true;
        }

        /// <summary>
        /// Removes the first equal occurrence and clears its Parent. The child is not disposed, so
        /// the caller can reuse it.
        /// </summary>
        public virtual bool Remove(ICopyable theChild) {
            JsonNode child = theChild as JsonNode;
            if (child == null) { return false; }
            if (Items.Remove(child)) {
                child.Parent = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enumerates the live list, so adding or removing items during a foreach throws
        /// InvalidOperationException.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator() {
            return Items.GetEnumerator();
        }

        /// <summary>
        /// Unlike Remove, this disposes every child. Copy calls it to drop the old children before
        /// rebuilding.
        /// </summary>
        public virtual void Clear() {
            foreach (JsonNode node in this) {
                node.Dispose();
                node.Parent = null;
            }
            Items.Clear();
        }

        /// <summary>
        /// List.Insert accepts indexes from 0 to Count, where Count appends. Any other index throws
        /// ArgumentOutOfRangeException instead of returning false.
        /// </summary>
        public bool Insert(int index, ICopyable theChild) {
            JsonNode child = theChild as JsonNode;
            if (child == null) { return false; }
            Items.Insert(index, child);
            child.Parent = this;
            return true;
        }

        /// <summary>
        /// Gives -1 for a non-JsonNode or for a node not in the list.
        /// </summary>
        public int IndexOf(ICopyable theChild) {
            JsonNode child = theChild as JsonNode;
            if (child == null) { return -1; }
            return Items.IndexOf(child);
        }

        System.Collections.Generic.IEnumerator<JsonNode> System.Collections.Generic.IEnumerable<JsonNode>.GetEnumerator() {
            return Items.GetEnumerator();
        }

        /// <summary>
        /// An index outside the list throws ArgumentOutOfRangeException from the list access rather
        /// than returning false. A found child is removed through Remove, which clears its Parent,
        /// and is then disposed.
        /// </summary>
        public bool RemoveAt(int index) {
            JsonNode child = Items[index];
            if (child == null) { return false; }
            if (!Remove(child)) { return false; }
            child.Dispose();
            return true;
        }

        public bool ContainsNode(JsonNode child) {
            return Items.Contains(child);
        }

        /// <summary>
        /// Returns the first node matching the predicate, or null when none matches.
        /// </summary>
        public JsonNode FindNode(System.Predicate<JsonNode> thePredicate) {
            return Items.Find(thePredicate);
        }

        /// <summary>
        /// A null action throws ArgumentNullException. The action runs over the live list, so it
        /// must not add or remove items.
        /// </summary>
        public void ForEachNode(System.Action<JsonNode> theAction) {
            if (theAction == null) { throw new System.ArgumentNullException(); }
            foreach (JsonNode child in Items) {
                theAction(child);
            }
        }
    }
    /// <summary>
    /// Holds a bool, false by default, and converts it to 1 or 0 for the numeric conversions.
    /// </summary>
    public class JsonBool : JsonNode {
        public const string BoolTag = "bool";

        protected bool Value = false;

        /// <summary>
        /// Unlike JsonNode, the value attribute table starts at index 2, so slot 0, "value", is
        /// attribute index 2.
        /// </summary>
        static private readonly AttributeNameTable attributeSet = new AttributeNameTable(new string[] {
            AttributeName_Value
        });

        public JsonBool() {}

        public JsonBool(bool value) {
            this.Value = value;
        }

        public bool GetValue() {
            return Value;
        }

        public void SetValue(bool value) {
            this.Value = value;
        }

        public override string ToString() {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string GetTypeName() {
            return BoolTag;
        }

        public override ICopyable Copy(ICopyable sourceNode) {
            JsonBool node = sourceNode as JsonBool;
            if (node != null) {
                SetValue(node.GetValue());
            }
            return this;
        }

        public override ICopyable Clone() {
            return new JsonBool().Copy(this);
        }

        /// <summary>
        /// Index 2 maps to table slot 0, "value". Indexes outside 2 to 3 give an empty string.
        /// </summary>
        public override string GetAttributeName(int attributeIndex) {
            if (attributeIndex >= 2
             && attributeIndex < 4) {
                return attributeSet.GetName(attributeIndex - 2);
            }
            return string.Empty;
        }

        /// <summary>
        /// "value" maps to 2, and any other name, including "name", gives -1.
        /// </summary>
        public override int GetAttributeIndex(string attributeName) {
            int index = attributeSet.IndexOf(attributeName);
            if (index >= 0) {
                return index + 2;
            }
            return -1;
        }

        /// <summary>
        /// Reads a bool from the buffer and stores it; any other index is reported as not handled.
        /// </summary>
        public override bool SetAttribute(int attributeIndex, AttributeReader buffer) {
            switch ((BoolAttributeId)attributeIndex) {
                case BoolAttributeId.Value: {
                    SetValue(ReaderExtensions.ReadBool(buffer));
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool GetAttribute(int attributeIndex
         , AttributeWriter buffer) {
            switch ((BoolAttributeId)attributeIndex) {
                case BoolAttributeId.Value: {
                    buffer.Write(Value);
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        /// <summary>
        /// The value is never reported as default, so it counts as set even when false.
        /// </summary>
        public override bool IsDefaultAttribute(int attributeIndex) {
            switch ((BoolAttributeId)attributeIndex) {
                case BoolAttributeId.Value: {
                    return false;
                }
                default: {
                    return false;
                }
            }
        }

        public override int GetAttributeCount() {
            return 4;
        }

        /// <summary>
        /// true gives 1 and false gives 0; ToInt below follows the same rule.
        /// </summary>
        public override float ToFloat() {
            if (!Value) { return 0f; }
            return 1f;
        }

        public override int ToInt() {
            if (!Value) { return 0; }
            return 1;
        }

        public override bool ToBool() {
            return Value;
        }
    }
    /// <summary>
    /// Holds text, null by default, and parses it on demand for the numeric and bool conversions.
    /// </summary>
    public class JsonString : JsonNode {
        public const string StringTag = "string";

        /// <summary>
        /// Null until set, so ToString can return null. Every TryParse fails on null, so the
        /// conversions then give 0, 0 or false.
        /// </summary>
        protected string Text = null;

        static private readonly AttributeNameTable attributeSet = new AttributeNameTable(new string[] {
            AttributeName_Value
        });

        public JsonString() {}

        public JsonString(string value) {
            this.Text = value;
        }

        public string GetText() {
            return Text;
        }

        public void SetText(string value) {
            this.Text = value;
        }

        public override string ToString() {
            return this.Text;
        }

        public override string GetTypeName() {
            return StringTag;
        }

        public override ICopyable Copy(ICopyable sourceNode) {
            JsonString node = sourceNode as JsonString;
            if (node != null) {
                SetText(node.GetText());
            }
            return this;
        }

        public override ICopyable Clone() {
            return new JsonString().Copy(this);
        }

        /// <summary>
        /// Same layout as the other value nodes: index 2 is "value".
        /// </summary>
        public override string GetAttributeName(int attributeIndex) {
            if (attributeIndex >= 2
             && attributeIndex < 4) {
                return attributeSet.GetName(attributeIndex - 2);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName) {
            int index = attributeSet.IndexOf(attributeName);
            if (index >= 0) {
                return index + 2;
            }
            return -1;
        }

        public override bool SetAttribute(int attributeIndex, AttributeReader buffer) {
            switch ((StringAttributeId)attributeIndex) {
                case StringAttributeId.Value: {
                    // Reads a string from the buffer and stores it as the text.
                    SetText(ReaderExtensions.ReadString(buffer));
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool GetAttribute(int attributeIndex
         , AttributeWriter buffer) {
            switch ((StringAttributeId)attributeIndex) {
                case StringAttributeId.Value: {
                    buffer.Write(Text);
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool IsDefaultAttribute(int attributeIndex) {
            switch ((StringAttributeId)attributeIndex) {
                case StringAttributeId.Value: {
                    return false;
                }
                default: {
                    return false;
                }
            }
        }

        public override int GetAttributeCount() {
            return 4;
        }

        /// <summary>
        /// Parses with the invariant culture, allowing surrounding whitespace, a sign, a decimal
        /// point and an exponent, but no thousands separator. For example, " -1.5e2 " gives -150,
        /// and "1,000" fails and gives 0.
        /// </summary>
        public override float ToFloat() {
            float result;
            if (float.TryParse(Text
                           , System.Globalization.NumberStyles.AllowLeadingWhite
                           | System.Globalization.NumberStyles.AllowTrailingWhite
                           | System.Globalization.NumberStyles.AllowLeadingSign
                           | System.Globalization.NumberStyles.AllowDecimalPoint
                           | System.Globalization.NumberStyles.AllowExponent
             , System.Globalization.CultureInfo.InvariantCulture
             , out result)) {
                return result;
            }
            return 0f;
        }

        /// <summary>
        /// Only whitespace and a sign are allowed, so "-7" gives -7, while "12.0" and an
        /// out-of-range value such as "3000000000" fail and give 0.
        /// </summary>
        public override int ToInt() {
            int result;
            if (int.TryParse(Text
                           , System.Globalization.NumberStyles.AllowLeadingWhite
                           | System.Globalization.NumberStyles.AllowTrailingWhite
                           | System.Globalization.NumberStyles.AllowLeadingSign
             , System.Globalization.CultureInfo.InvariantCulture
             , out result)) {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// bool.TryParse is tried first; it ignores case and surrounding whitespace, so "TRUE"
        /// gives true. Otherwise any number that parses and is not zero counts as true. For
        /// example, "2" gives true, while "0.0" and "yes" give false.
        /// </summary>
        public override bool ToBool() {
            bool result;
            if (bool.TryParse(Text, out result)) {
                return result;
            }
            float f;
            if (float.TryParse(Text
                           , System.Globalization.NumberStyles.AllowLeadingWhite
                           | System.Globalization.NumberStyles.AllowTrailingWhite
                           | System.Globalization.NumberStyles.AllowLeadingSign
                           | System.Globalization.NumberStyles.AllowDecimalPoint
                           | System.Globalization.NumberStyles.AllowExponent
             , System.Globalization.CultureInfo.InvariantCulture
             , out f)
             && !f.Equals(0f)) {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Holds an int, 0 by default.
    /// </summary>
    public class JsonInt : JsonNode {
        public const string IntTag = "int";

        protected int Value = 0;

        static private readonly AttributeNameTable attributeSet = new AttributeNameTable(new string[] {
            AttributeName_Value
        });

        public JsonInt() {}

        public JsonInt(int value) {
            this.Value = value;
        }

        public int GetValue() {
            return Value;
        }

        public void SetValue(int value) {
            this.Value = value;
        }

        public override string ToString() {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string GetTypeName() {
            return IntTag;
        }

        public override ICopyable Copy(ICopyable sourceNode) {
            JsonInt node = sourceNode as JsonInt;
            if (node != null) {
                SetValue(node.GetValue());
            }
            return this;
        }

        public override ICopyable Clone() {
            return new JsonInt().Copy(this);
        }

        public override string GetAttributeName(int attributeIndex) {
            if (attributeIndex >= 2
             && attributeIndex < 4) {
                return attributeSet.GetName(attributeIndex - 2);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName) {
            int index = attributeSet.IndexOf(attributeName);
            if (index >= 0) {
                return index + 2;
            }
            return -1;
        }

        public override bool SetAttribute(int attributeIndex, AttributeReader buffer) {
            switch ((IntAttributeId)attributeIndex) {
                case IntAttributeId.Value: {
                    // Reads a 32-bit int from the buffer and stores it.
                    SetValue(ReaderExtensions.ReadInt32(buffer));
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool GetAttribute(int attributeIndex
         , AttributeWriter buffer) {
            switch ((IntAttributeId)attributeIndex) {
                case IntAttributeId.Value: {
                    buffer.Write(Value);
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool IsDefaultAttribute(int attributeIndex) {
            switch ((IntAttributeId)attributeIndex) {
                case IntAttributeId.Value: {
                    return false;
                }
                default: {
                    return false;
                }
            }
        }

        public override int GetAttributeCount() {
            return 4;
        }

        /// <summary>
        /// The int widens implicitly to float, which is exact only up to 2^24; for example,
        /// 16777217 becomes 16777216.
        /// </summary>
        public override float ToFloat() {
            return Value;
        }

        public override int ToInt() {
            return Value;
        }

        /// <summary>
        /// Any non-zero value is true; for example, -3 gives true and 0 gives false.
        /// </summary>
        public override bool ToBool() {
            if (Value.Equals(0)) { return false; }
            return true;
        }
    }
    /// <summary>
    /// Holds a float, 0 by default.
    /// </summary>
    public class JsonFloat : JsonNode {
        public const string FloatTag = "float";

        protected float Value = 0;

        static private readonly AttributeNameTable attributeSet = new AttributeNameTable(new string[] {
            AttributeName_Value
        });

        public JsonFloat() {}

        public JsonFloat(float value) {
            this.Value = value;
        }

        public float GetValue() {
            return Value;
        }

        public void SetValue(float value) {
            this.Value = value;
        }

        public override string ToString() {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string GetTypeName() {
            return FloatTag;
        }

        public override ICopyable Copy(ICopyable sourceNode) {
            JsonFloat node = sourceNode as JsonFloat;
            if (node != null) {
                SetValue(node.GetValue());
            }
            return this;
        }

        public override ICopyable Clone() {
            return new JsonFloat().Copy(this);
        }

        public override string GetAttributeName(int attributeIndex) {
            if (attributeIndex >= 2
             && attributeIndex < 4) {
                return attributeSet.GetName(attributeIndex - 2);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName) {
            int index = attributeSet.IndexOf(attributeName);
            if (index >= 0) {
                return index + 2;
            }
            return -1;
        }

        public override bool SetAttribute(int attributeIndex, AttributeReader buffer) {
            switch ((FloatAttributeId)attributeIndex) {
                case FloatAttributeId.Value: {
                    // Reads a single-precision float from the buffer and stores it.
                    SetValue(ReaderExtensions.ReadSingle(buffer));
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool GetAttribute(int attributeIndex
         , AttributeWriter buffer) {
            switch ((FloatAttributeId)attributeIndex) {
                case FloatAttributeId.Value: {
                    buffer.Write(Value);
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool IsDefaultAttribute(int attributeIndex) {
            switch ((FloatAttributeId)attributeIndex) {
                case FloatAttributeId.Value: {
                    return false;
                }
                default: {
                    return false;
                }
            }
        }

        public override int GetAttributeCount() {
            return 4;
        }

        public override float ToFloat() {
            return Value;
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
        /// </summary>
        public override int ToInt() {
            return (int)Value;
        }

        /// <summary>
        /// Only zero is false; -0 also compares equal to 0 and gives false, while 0.5 gives true.
        /// </summary>
        public override bool ToBool() {
            if (Value.Equals(0f)) { return false; }
            return true;
        }
    }
    /// <summary>
    /// Named slot of a JsonObject. Name is the key the owner's dictionary stores it under, and
    /// Content is the single node it wraps.
    /// </summary>
    public class JsonProperty : EntityGroup, ICopyable, IKeyed<string>, IAttributed, IChildNode, System.IDisposable {
        public const string AttributeTag = "attr";
        public const string AttributeName_Key = "key";

        /// <summary>
        /// Set by JsonObject.Add and cleared by JsonObject.Remove through SetOwner. The
        /// IChildNode.Parent setter also writes it, storing null for anything that is not a
        /// JsonObject.
        /// </summary>
        protected JsonObject Owner;
        /// <summary>
        /// Must match the owner's dictionary key. JsonObject.Add rejects null but accepts an empty
        /// name.
        /// </summary>
        protected string Name = null;
        protected JsonNode Content = null;

        static private readonly AttributeNameTable attributeSet = new AttributeNameTable(new string[] {
            AttributeName_Key
        });

        public JsonProperty() : base(AttributeTag) {}

        /// <summary>
        /// A new property has no owner yet, so the name is stored directly, and the content goes
        /// through SetContent so it is added to the group.
        /// </summary>
        public JsonProperty(string name, JsonNode content) : base(AttributeTag) {
            this.Name = name;
            SetContent(content);
        }

        public JsonObject GetOwner() {
            return Owner;
        }

        public void SetOwner(JsonObject parent) {
            this.Owner = parent;
        }

        ICopyable IChildNode.Parent {
            get { return Owner; }
            set { Owner = value as JsonObject; }
        }

        string IKeyed<string>.Key {
            get { return Name; }
            set { SetName(value); }
        }

        /// <summary>
        /// Matches GetAttributeIndex, which maps "key" to 1.
        /// </summary>
        int IKeyed<string>.KeyIndex {
            get { return 1; }
        }

        public string GetName() {
            return Name;
        }

        /// <summary>
        /// An owned entry is renamed by taking it out of the owner under its old name and adding it
        /// back under the new one, which keeps the dictionary key equal to Name. If the owner
        /// already has the new key, nothing changes: with entries "a" and "b", renaming "a" to "b"
        /// is ignored, while renaming "a" to "c" moves the entry.
        /// </summary>
        public void SetName(string key) {
            if (this.Name != key) {
                if (Owner != null) {
                    if (!Owner.HasKey(key)) {
                        // The owner is held in a local because RemoveEntry goes through
                        // JsonObject.Remove, which sets Owner to null before the entry is added
                        // back.
                        JsonObject p = Owner;
                        p.RemoveEntry(this.Name);
                        this.Name = key;
                        p.Add(this);
                    }
                } else {
                    this.Name = key;
                }
            }
        }

        public JsonNode GetContent() {
            return Content;
        }

        /// <summary>
        /// Replaced content is removed from the group and disposed, so a node passed in earlier
        /// must not be used after another one replaces it. Passing null leaves the property empty.
        /// </summary>
        public void SetContent(JsonNode value) {
            if (this.Content != null) {
                Remove(this.Content);
                this.Content.Dispose();
                this.Content = null;
            }
            this.Content = value;
            if (this.Content != null) {
                Add(this.Content);
            }
        }

        public bool HasName() {
            return !(string.IsNullOrEmpty(Name));
        }

        public override string ToString() {
            return string.Format("{0}[{1}]"
             , AttributeTag
             , Name ?? string.Empty);
        }

        public override string GetTypeName() {
            return AttributeTag;
        }

        /// <summary>
        /// The name is taken from the source only when this entry has no owner, because renaming an
        /// owned entry would have to go through the owner's dictionary. The base copy then fills
        /// the content that Get creates for the source content's type.
        /// </summary>
        public override ICopyable Copy(ICopyable sourceNode) {
            JsonProperty entry = sourceNode as JsonProperty;
            if (entry != null) {
                if (Owner == null) { Name = entry.GetName(); }
            }
            return base.Copy(sourceNode);
        }

        public override ICopyable Clone() {
            return new JsonProperty().Copy(this);
        }

        /// <summary>
        /// When content already exists, the lookup goes to the base group. When it is empty, a new
        /// node of the requested type is created and set as content. An unknown type yields null
        /// and leaves the content empty.
        /// </summary>
        public override ICopyable Get(string type) {
            if (Content != null) {
                return base.Get(type);
            }
            switch (type) {
                case JsonNode.NodeTag: {
                    SetContent(new JsonNode());
                    return Content;
                }
                case JsonBool.BoolTag: {
                    SetContent(new JsonBool());
                    return Content;
                }
                case JsonObject.MapTag: {
                    SetContent(new JsonObject());
                    return Content;
                }
                case JsonArray.ArrayTag: {
                    SetContent(new JsonArray());
                    return Content;
                }
                case JsonFloat.FloatTag: {
                    SetContent(new JsonFloat());
                    return Content;
                }
                case JsonInt.IntTag: {
                    SetContent(new JsonInt());
                    return Content;
                }
                case JsonString.StringTag: {
                    SetContent(new JsonString());
                    return Content;
                }
                default: {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Only index 1 maps, to table slot 0, "key".
        /// </summary>
        public override string GetAttributeName(int attributeIndex) {
            if (attributeIndex >= 1
             && attributeIndex < 2) {
                return attributeSet.GetName(attributeIndex - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName) {
            int index = attributeSet.IndexOf(attributeName);
            if (index >= 0) {
                return index + 1;
            }
            return -1;
        }

        /// <summary>
        /// The key is applied through SetName, so reading an attribute into an owned entry follows
        /// the same rename rules, including the silent refusal of a key the owner already uses.
        /// </summary>
        public override bool SetAttribute(int attributeIndex, AttributeReader buffer) {
            switch ((PropertyAttributeId)attributeIndex) {
                case PropertyAttributeId.Key: {
                    SetName(ReaderExtensions.ReadString(buffer));
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool GetAttribute(int attributeIndex
         , AttributeWriter buffer) {
            switch ((PropertyAttributeId)attributeIndex) {
                case PropertyAttributeId.Key: {
                    buffer.Write(Name);
                    return true;
                }
                default: {
                    return false;
                }
            }
        }

        public override bool IsDefaultAttribute(int attributeIndex) {
            switch ((PropertyAttributeId)attributeIndex) {
                case PropertyAttributeId.Key: {
                    // The key counts as default when it is null or empty.
                    return string.IsNullOrEmpty(Name);
                }
                default: {
                    return false;
                }
            }
        }

        public override int GetAttributeCount() {
            return 2;
        }
    }
    /// <summary>
    /// Map from names to JsonProperty entries. The indexers return an entry's content rather than
    /// the entry, and Empty when it is missing.
    /// </summary>
    public class JsonObject : JsonNode, ICopyable, IContainer, IKeyedCollection
        , System.Collections.IEnumerable
        , System.IDisposable
        , IAttributed {
        public const string MapTag = "map";

        /// <summary>
        /// Each key equals its entry's Name; Add and JsonProperty.SetName keep the two in step.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, JsonProperty> Entries;

        public JsonObject() {
            Entries = new System.Collections.Generic.Dictionary<string, JsonProperty>();
        }

        public override JsonNode this[string key] {
            get {
                JsonProperty entry = null;
                if (Entries.TryGetValue(key, out entry)) {
                    return entry.GetContent();
                }
                return base[key];
            }
        }

        /// <summary>
        /// Position follows the dictionary's enumeration order, and ElementAt walks the entries
        /// from the start on every call, so indexing through the whole map takes quadratic time.
        /// </summary>
        public override JsonNode this[int index] {
            get {
                if (index >= 0
                 && index < Entries.Count) {
                    return Entries.ElementAt(index).Value.GetContent();
                }
                return base[index];
            }
        }

        public int Count {
            get { return Entries.Count; }
        }

        public override string ToString() {
            return string.Format("{0} Entry(s)"
             , MapTag
             , Entries.Count);
        }

        public override string GetTypeName() {
            return MapTag;
        }

        public override void Dispose() {
            // Each entry's owner is cleared before it is disposed, then the dictionary is emptied.
            foreach (JsonProperty entry in this) {
                entry.SetOwner(null);
                entry.Dispose();
            }
            Entries.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Copy rebuilds entries from the source. Each child is a JsonProperty, and
        /// JsonProperty.Copy takes the name and then, through the base copy and Get, a copy of the
        /// content.
        /// </summary>
        public override ICopyable Copy(ICopyable sourceNode) {
            JsonObject map = sourceNode as JsonObject;
            if (map != null) {
                Clear();
                ICopyable item;
                foreach (ICopyable child in map) {
                    // Children of a map are JsonProperty entries, the only tag Allocate knows; any
                    // other tag gives null and the child is skipped.
                    item = Allocate(child.GetTypeName());
                    if (item == null) { item = Allocate(string.Empty); }
                    if (item == null) { continue; }
                    // Copy runs before Add while the new entry has no owner, so it takes the
                    // source's name, and Add then files it under that name.
                    item.Copy(child);
                    Add(item);
                }
            }
            return base.Copy(sourceNode);
        }

        public override ICopyable Clone() {
            return new JsonObject().Copy(this);
        }

        /// <summary>
        /// Only the property tag is known; any other tag yields null.
        /// </summary>
        public virtual ICopyable Allocate(string nodeType) {
            if (nodeType == JsonProperty.AttributeTag) {
                return new JsonProperty();
            }
            return null;
        }

        public virtual string[] GetItemTypeNames() {
            return new string[] {
                JsonProperty.AttributeTag
            };
        }

        /// <summary>
        /// Searches the values one by one for this exact entry object.
        /// </summary>
        public virtual bool Contains(ICopyable theChild) {
            JsonProperty child = theChild as JsonProperty;
            if (child == null) { return false; }
            return Entries.ContainsValue(child);
        }

        public virtual bool CanContain(string nodeType) {
            if (nodeType == JsonProperty.AttributeTag) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fails for a non-property, a null name or a name already present; an existing entry is
        /// never replaced. For example, adding a second "x" returns false and the first "x" stays.
        /// </summary>
        public virtual bool Add(ICopyable theChild) {
            JsonProperty child = theChild as JsonProperty;
            if (child == null
             || !IsValidKey(child.GetName())
             || Entries.ContainsKey(child.GetName())) { return false; }
            Entries[child.GetName()] = child;
            child.SetOwner(this);
            return true;
        }

        /// <summary>
        /// Looks the entry up by the child's name, not by identity, then clears the child's owner.
        /// The entry is not disposed.
        /// </summary>
        public virtual bool Remove(ICopyable theChild) {
            JsonProperty child = theChild as JsonProperty;
            if (child == null
             || !(Entries.Remove(child.GetName()))) { return false; }
            child.SetOwner(null);
            return true;
        }

        public virtual System.Collections.IEnumerator GetEnumerator() {
            return Entries.Values.GetEnumerator();
        }

        /// <summary>
        /// Unlike Remove, this disposes every entry. Copy calls it before rebuilding.
        /// </summary>
        public virtual void Clear() {
            foreach (JsonProperty entry in this) {
                entry.Dispose();
                entry.SetOwner(null);
            }
            Entries.Clear();
        }

        /// <summary>
        /// Only null is rejected, so an empty string is an allowed key.
        /// </summary>
        public virtual bool IsValidKey(string keyObject) {
            return !(keyObject == null);
        }

        public virtual int GetKeyIndex() {
            return 0;
        }

        System.Type IKeyedCollection.GetKeyType() {
            return typeof(string);
        }

        /// <summary>
        /// Keys of any type are turned into strings with ToString, so an int 5 matches the entry
        /// named "5"; the same holds for ContainsKey, RemoveKey and Find below.
        /// </summary>
        bool IKeyedCollection.IsValidKey(object keyObject) {
            return IsValidKey(keyObject.ToString());
        }

        bool IKeyedCollection.ContainsKey(object keyObject) {
            return Entries.ContainsKey(keyObject.ToString());
        }

        bool IKeyedCollection.RemoveKey(object keyObject) {
            return RemoveEntry(keyObject.ToString());
        }

        /// <summary>
        /// Returns null when no entry has that key.
        /// </summary>
        ICopyable IKeyedCollection.Find(object keyObject) {
            JsonProperty child = null;
            Entries.TryGetValue(keyObject.ToString(), out child);
            return child;
        }

        /// <summary>
        /// Removes without disposing, which lets JsonProperty.SetName re-add the same entry under
        /// its new name.
        /// </summary>
        public bool RemoveEntry(string keyObject) {
            JsonProperty child = null;
            if (!Entries.TryGetValue(keyObject, out child)) { return false; }
            return Remove(child);
        }

        public bool HasKey(string keyObject) {
            return Entries.ContainsKey(keyObject);
        }

        public bool TryGetEntry(string keyObject, out JsonProperty child) {
            return Entries.TryGetValue(keyObject, out child);
        }
    }
}
