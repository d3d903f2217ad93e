/*
 * Reads and writes object trees as JSON for FormatRegistry. Each node is an object whose first
 * member holds its type name, followed by its attributes and an optional array of list children or
 * named children. Reading walks a JsonTokenReader by depth: list children are allocated from their
 * container and named children are looked up in their map. Writing recurses through WriteNode.
 * Filters can reject nodes on either side, and exceptions from the reader or writer are caught,
 * logged and turned into a false result.
 */
namespace Serialization2
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using App.FileSystem;
	using App.Logging2;
	using Data2;
	using db;

	public class TextTreeFormat : SerializerBase
	{
		public const string FileExtension = "json";

		public TextTreeFormat(string name) : base(name)
		{
		}

		/// <summary>
		/// Each top-level token the reader yields is offered to ReadNode with the same target, and
		/// ReadNode's result is not checked. Load therefore returns true even when no object's type
		/// name matched target.
		/// </summary>
		public override bool Load(Stream stream, ICopyable parent, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (stream == null || target == null) {
				return false;
			}
			JsonTokenReader reader = null;
			try {
				reader = new JsonTokenReader(stream);
				while (reader.ReadNext()) {
					ReadNode(reader, parent, target, beforeFilter, afterFilter);
				}
			} catch (Exception ex) {
				LogSinkRegistry.WriteFormatToDefault(StringTable.Get(46802), new object[] { ex.Message, ex.StackTrace });
				return false;
			} finally {
				if (reader != null) {
					reader.Close();
				}
			}
			return true;
		}
		/// <summary>
		/// Both passes share one reader: nodes are first read into target as an IContainer, then
		/// the map pass continues from wherever the container pass stopped. When target is not an
		/// IContainer, the first call returns false without reading, which leaves the whole stream
		/// to the map pass.
		/// </summary>
		public override bool LoadChildren(Stream stream, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (stream == null) {
				return false;
			}
			JsonTokenReader reader = null;
			try {
				reader = new JsonTokenReader(stream);
				ReadNodes(reader, target as IContainer, beforeFilter, afterFilter);
				ReadNodes(reader, target as IElementMap, beforeFilter, afterFilter);
			} catch (Exception ex) {
				LogSinkRegistry.WriteFormatToDefault(StringTable.Get(46838), new object[] { ex.Message, ex.StackTrace });
				return false;
			} finally {
				if (reader != null) {
					reader.Close();
				}
			}
			return true;
		}
		public override bool SaveElement(Stream stream, ICopyable parent, ICopyable target, ElementFilter filter)
		{
			if (stream == null) {
				return false;
			}
			JsonWriter writer = null;
			try {
				writer = new JsonWriter(stream);
				WriteNode(writer, parent, target, filter);
			} catch (Exception ex) {
				LogSinkRegistry.WriteFormatToDefault(StringTable.Get(46874), new object[] { ex.Message, ex.StackTrace });
				return false;
			} finally {
				if (writer != null) {
					writer.Close();
				}
			}
			return true;
		}
		/// <summary>
		/// Wraps the children in an object with a single array member. Each child must pass the
		/// filter with a null parent, and then WritesContent with the given parent, before an
		/// element is begun for it.
		/// </summary>
		public override bool SaveElements(Stream stream, ICopyable parent, ElementFilter filter, params ICopyable[] theChildren)
		{
			if (stream == null) {
				return false;
			}
			JsonWriter writer = null;
			try {
				writer = new JsonWriter(stream);
				writer.BeginObject();
				writer.BeginMember(StringTable.Get(46910));
				writer.BeginArray();
				foreach (ICopyable child in theChildren) {
					if (child == null) {
						continue;
					}
					if (filter != null && !filter(null, child)) {
						continue;
					}
					if (!WritesContent(parent, child, filter)) {
						continue;
					}
					writer.BeginElement();
					WriteNode(writer, parent, child, filter);
				}
				writer.EndArray();
				writer.EndObject();
			} catch (Exception ex) {
				LogSinkRegistry.WriteFormatToDefault(StringTable.Get(46932), new object[] { ex.Message, ex.StackTrace });
				return false;
			} finally {
				if (writer != null) {
					writer.Close();
				}
			}
			return true;
		}

		/// <summary>
		/// Attributes known to the target are parsed into fields and set by index; unknown keys are
		/// kept as user attributes only when the target is an IUserAttributeHolder, and are dropped
		/// otherwise.
		/// </summary>
		public static bool ReadAttributes(JsonTokenReader reader, IAttributed target)
		{
			IUserAttributeHolder holder = target as IUserAttributeHolder;
			// One buffer parses every known attribute into a field list for SetAttribute, and its
			// fields are released once after the loop.
			Serialization.TextBuffer buffer = new Serialization.TextBuffer();
			foreach (KeyValuePair<string, string> tuple in reader.GetProperties()) {
				string key = tuple.Key;
				if (key == StringTable.Get(46968)) {
					continue;
				}
				string primitiveValue = tuple.Value;
				int index = target.GetAttributeIndex(key);
				if (index >= 0) {
					target.SetAttribute(index, buffer.ParseSeparated(primitiveValue));
				} else if (holder != null) {
					holder.SetUserAttribute(key, primitiveValue);
				}
			}
			buffer.DisposeFields();
			return true;
		}
		/// <summary>
		/// Replaces a container's contents from the array the reader is on. The container is
		/// cleared, then each object at or below the starting depth that names a type is allocated,
		/// read by ReadNode and added. The loop ends when the reader rises above that depth or runs
		/// out of tokens.
		/// </summary>
		public static bool ReadChildList(JsonTokenReader reader, IContainer container, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (container == null || reader.GetContainerType() != JsonContainerType.Array) {
				return false;
			}
			container.Clear();
			int depth = reader.GetDepth();
			// A continue inside this do-while jumps to the ReadNext condition, so skipped tokens
			// still advance the reader.
			do {
				if (depth > reader.GetDepth()) {
					break;
				}
				if (reader.GetContainerType() != JsonContainerType.Object) {
					continue;
				}
				string htypename = reader.GetProperty(StringTable.Get(46988));
				if (string.IsNullOrEmpty(htypename)) {
					continue;
				}
				ICopyable node = container.Allocate(htypename);
				if (node == null) {
					continue;
				}
				if (!ReadNode(reader, container, node, beforeFilter, afterFilter)) {
					continue;
				}
				container.Add(node);
			} while (reader.ReadNext());
			return true;
		}
		/// <summary>
		/// Same walk as ReadChildList, but nodes are looked up by name in an existing map and
		/// filled in place. Nothing is cleared or added, so map entries missing from the stream
		/// keep their current values.
		/// </summary>
		public static bool ReadNamedChildren(JsonTokenReader reader, IElementMap map, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (map == null || reader.GetContainerType() != JsonContainerType.Array) {
				return false;
			}
			int depth = reader.GetDepth();
			do {
				if (depth > reader.GetDepth()) {
					break;
				}
				if (reader.GetContainerType() != JsonContainerType.Object) {
					continue;
				}
				string htypename = reader.GetProperty(StringTable.Get(47008));
				if (string.IsNullOrEmpty(htypename)) {
					continue;
				}
				ICopyable node = map.Get(htypename);
				if (node == null) {
					continue;
				}
				if (!ReadNode(reader, map, node, beforeFilter, afterFilter)) {
					continue;
				}
			} while (reader.ReadNext());
			return true;
		}
		/// <summary>
		/// Applies one object to node only when the object's type name equals node.GetTypeName()
		/// ignoring case, so "item" matches "Item". Attributes are read first, then tokens are
		/// consumed until the reader rises above the starting depth. Further objects at the same
		/// depth add attributes, and anything else is offered to both child readers, each of which
		/// declines tokens that are not arrays or nodes that lack its interface.
		/// </summary>
		public static bool ReadNode(JsonTokenReader reader, ICopyable parent, ICopyable node, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (node == null || reader.GetContainerType() != JsonContainerType.Object) {
				return false;
			}
			string htypeNameInContext = reader.GetProperty(StringTable.Get(47028));
			if (!string.Equals(htypeNameInContext, node.GetTypeName(), StringComparison.InvariantCultureIgnoreCase)) {
				return false;
			}
			int depth = reader.GetDepth();
			ReadAttributes(reader, node);
			// The before filter sees the node with its attributes already applied; on rejection
			// the node is disposed unless its parent map holds it, and false is returned.
			if (beforeFilter != null && !beforeFilter(parent, node)) {
				DisposeUnlessMapped(parent, node);
				return false;
			}
			while (reader.ReadNext()) {
				if (depth > reader.GetDepth()) {
					break;
				}
				if (reader.GetDepth() == depth && reader.GetContainerType() == JsonContainerType.Object) {
					ReadAttributes(reader, node);
					continue;
				}
				ReadChildList(reader, node as IContainer, beforeFilter, afterFilter);
				ReadNamedChildren(reader, node as IElementMap, beforeFilter, afterFilter);
			}
			if (afterFilter != null && !afterFilter(parent, node)) {
				DisposeUnlessMapped(parent, node);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Reads top-level nodes into container without clearing it. depth starts at -1, so the
		/// first object is accepted at any depth. Once a node is accepted, the reader's depth at
		/// that moment becomes the fixed level: deeper tokens are then skipped and a shallower one
		/// ends the loop. Rejected nodes are disposed here.
		/// </summary>
		public static bool ReadNodes(JsonTokenReader reader, IContainer container, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (container == null) {
				return false;
			}
			int depth = -1;
			while (reader.ReadNext()) {
				if (depth >= 0) {
					if (depth > reader.GetDepth()) {
						break;
					}
					if (depth < reader.GetDepth()) {
						continue;
					}
				}
				if (reader.GetContainerType() != JsonContainerType.Object) {
					continue;
				}
				string httypeName = reader.GetProperty(StringTable.Get(47048));
				if (string.IsNullOrEmpty(httypeName)) {
					continue;
				}
				ICopyable node = container.Allocate(httypeName);
				if (node == null) {
					continue;
				}
				if (!ReadNode(reader, container, node, beforeFilter, afterFilter)) {
					node.Dispose();
					continue;
				}
				if (depth < 0) {
					depth = reader.GetDepth();
				}
				container.Add(node);
			}
			return true;
		}
		/// <summary>
		/// Uses the same depth handling as the container overload, but nodes come from map.Get and
		/// are filled in place. A rejected node is neither disposed nor removed here.
		/// </summary>
		public static bool ReadNodes(JsonTokenReader reader, IElementMap map, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			if (map == null) {
				return false;
			}
			int depth = -1;
			while (reader.ReadNext()) {
				if (depth >= 0) {
					if (depth > reader.GetDepth()) {
						break;
					}
					if (depth < reader.GetDepth()) {
						continue;
					}
				}
				if (reader.GetContainerType() != JsonContainerType.Object) {
					continue;
				}
				string httypeName = reader.GetProperty(StringTable.Get(47068));
				if (string.IsNullOrEmpty(httypeName)) {
					continue;
				}
				ICopyable node = map.Get(httypeName);
				if (node == null) {
					continue;
				}
				if (!ReadNode(reader, map, node, beforeFilter, afterFilter)) {
					continue;
				}
				if (depth < 0) {
					depth = reader.GetDepth();
				}
			}
			return true;
		}
		/// <summary>
		/// Writes only the non-default attributes whose value puts at least one field in the
		/// buffer. A single field is written as a typed JSON value by its kind, so an Int attribute
		/// becomes a number rather than text, while several fields are written as the buffer's
		/// combined text. User attributes follow all indexed attributes, each as a string member.
		/// </summary>
		public static bool WriteAttributes(JsonWriter writer, IAttributed target)
		{
			if (target == null) {
				return false;
			}			
			Serialization.TextBuffer buffer = new Serialization.TextBuffer();
			int count = target.GetAttributeCount();
			for (int index = 0; index < count; index++) {
				// The buffer is emptied at the start of each pass, before the default check, so no
				// field from an earlier attribute carries into the next one.
				buffer.Empty();
				if (target.IsDefaultAttribute(index)) {
					continue;
				}
				if (!target.GetAttribute(index, buffer)) {
					continue;
				}
				if (buffer.GetCount() <= 0) {
					continue;
				}
				writer.BeginMember(target.GetAttributeName(index));
				if (buffer.GetCount() == 1) {
					Components.DataValue value = buffer.GetField(0);
					switch (value.GetKind()) {
					case Components.ValueKind.Bool:
						writer.Write(value.AsBool());
						continue;
					case Components.ValueKind.Int:
						writer.Write(value.AsInt());
						continue;
					case Components.ValueKind.Float:
						writer.Write(value.AsFloat());
						continue;
					case Components.ValueKind.String:
						writer.Write(value.ToString());
						continue;
					}
				} else {
					writer.Write(buffer.ToString());
				}
			}
			IUserAttributeHolder holder = target as IUserAttributeHolder;
			if (holder != null) {
				System.Collections.Generic.IEnumerator<string> keys = holder.GetUserAttributeEnumerator();
				while (keys.MoveNext()) {
					string userValue;
					holder.TryGetUserAttribute(keys.Current, out userValue);
					writer.BeginMember(keys.Current);
					writer.Write(userValue);
				}
			}
			buffer.DisposeFields();
			return true;
		}
		/// <summary>
		/// An empty container writes nothing and still returns true; only a null container returns
		/// false, which WriteNode uses to decide whether to try named children.
		/// </summary>
		public static bool WriteChildList(JsonWriter writer, IContainer container, ElementFilter filter)
		{
			if (container == null) {
				return false;
			}
			if (container.Count <= 0) {
				return true;
			}
			writer.BeginMember(StringTable.Get(47088));
			writer.BeginArray();
			foreach (ICopyable child in container) {
				if (!WritesContent(container, child, filter)) {
					continue;
				}
				writer.BeginElement();
				WriteNode(writer, container, child, filter);
			}
			writer.EndArray();
			return true;
		}
		/// <summary>
		/// Mirrors WriteChildList for an IElementMap, under its own member name.
		/// </summary>
		public static bool WriteNamedChildren(JsonWriter writer, IElementMap map, ElementFilter filter)
		{
			if (map == null) {
				return false;
			}
			if (map.Count <= 0) {
				return true;
			}
			writer.BeginMember(StringTable.Get(47110));
			writer.BeginArray();
			foreach (ICopyable child in map) {
				if (!WritesContent(map, child, filter)) {
					continue;
				}
				writer.BeginElement();
				WriteNode(writer, map, child, filter);
			}
			writer.EndArray();
			return true;
		}
		/// <summary>
		/// Decides whether a child gets an array element. It must be non-null, pass the filter
		/// against its parent, and have at least one indexed attribute, user attribute, list child
		/// or map entry. This is the same test WriteNode applies, so no element is begun for a node
		/// that WriteNode would leave empty.
		/// </summary>
		private static bool WritesContent(ICopyable parent, ICopyable node, ElementFilter filter)
		{
			if (node == null || (filter != null && !filter(parent, node))) {
				return false;
			}
			IUserAttributeHolder holder = node as IUserAttributeHolder;
			IContainer container = node as IContainer;
			IElementMap map = node as IElementMap;
			int total = node.GetAttributeCount();
			total += holder != null ? holder.GetUserAttributeCount() : 0;
			total += container != null ? container.Count : 0;
			total += map != null ? map.Count : 0;
			return total > 0;
		}
		/// <summary>
		/// A node whose GetAttributeCount is 0, with no user attributes and empty children,
		/// produces no output yet returns true. Otherwise one object is written: the type name
		/// first, then attributes, then list children. Named children are written only when the
		/// node is not an IContainer, because WriteChildList returns false only for a null
		/// container.
		/// </summary>
		public static bool WriteNode(JsonWriter writer, ICopyable parent, ICopyable node, ElementFilter filter)
		{
			if (node == null) {
				return false;
			}
			if (filter != null && !filter(parent, node)) {
				return false;
			}
			IUserAttributeHolder holder = node as IUserAttributeHolder;
			IContainer container = node as IContainer;
			int total = node.GetAttributeCount();
			total += holder != null ? holder.GetUserAttributeCount() : 0;
			total += container != null ? container.Count : 0;
			IElementMap elementMap = node as IElementMap;
			total += elementMap != null ? elementMap.Count : 0;
			if (total <= 0) {
				return true;
			}
			writer.BeginObject();
			writer.BeginMember(StringTable.Get(47132));
			writer.Write(node.GetTypeName());
			WriteAttributes(writer, node);
			if (!WriteChildList(writer, container, filter)) {
				WriteNamedChildren(writer, node as IElementMap, filter);
			}
			writer.EndObject();
			return true;
		}
	}
}
