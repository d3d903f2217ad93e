/*
 * Keeps one registry of serializers keyed by name and routes load and save calls to the right one.
 * The constructor registers a binary serializer and a text tree serializer. Path-based calls pick
 * a handler from the path's extension, or from the default name when the path has none, then give
 * such a path that default as its extension and open it through FileOperations. Stream-based calls
 * take the handler name directly. Each entry point returns false when no handler is found or a
 * stream cannot be opened, and otherwise returns the handler's result.
 */
namespace Serialization2
{
	using System.Collections.Generic;
	using System.IO;
	using App.FileSystem;
	using App.Logging2;
	using Data2;
	using db;

	public class FormatRegistry
	{
		/// <summary>
		/// Keyed by each handler's GetName value, which path lookups compare with a file extension
		/// stripped of its leading dot.
		/// </summary>
		protected Dictionary<string, SerializerBase> handlers;
		/// <summary>
		/// Serves two roles: the handler name used for paths without an extension, and the
		/// extension those paths get before they are opened.
		/// </summary>
		protected string defaultPath;
		public static readonly FormatRegistry Instance = new FormatRegistry();

		protected FormatRegistry()
		{
			this.handlers = new Dictionary<string, SerializerBase>();
			this.defaultPath = StringTable.Get(47152);
			this.Register(new BinarySerializer(BinarySerializer.FileExtension));
			this.Register(new TextTreeFormat(TextTreeFormat.FileExtension));
		}
		public string DefaultPath
		{
			get {
				return this.defaultPath;
			}
		}

		public void SetDefaultPath(string value)
		{
			this.defaultPath = value;
		}
		/// <summary>
		/// Returns false for a null handler or a name already taken, so the first handler
		/// registered under a name keeps it until Unregister removes it.
		/// </summary>
		public bool Register(SerializerBase handler)
		{
			if (handler == null) {
				return false;
			}
			if (this.handlers.ContainsKey(handler.GetName())) {
				return false;
			}
			this.handlers.Add(handler.GetName(), handler);
			return true;
		}
		public bool Unregister(string name)
		{
			return this.handlers.Remove(name);
		}
		public SerializerBase GetHandler(string name)
		{
			SerializerBase handler = null;
			if (!this.handlers.TryGetValue(name, out handler)) {
				return null;
			}
			return handler;
		}
		/// <summary>
		/// Returns the extension without a leading dot: ".json" and "json" both yield "json", and
		/// an empty or null extension yields defaultPath.
		/// </summary>
		public string ResolvePath(string path)
		{
			string extension = PathUtil.GetExtension(path);
			if (string.IsNullOrEmpty(extension)) {
				return this.defaultPath;
			}
			if (extension[0] == '.') {
				extension = extension.Substring(1);
			}
			return extension;
		}
		/// <summary>
		/// Unlike GetHandler, a miss here is logged with the path before null is returned, so every
		/// path-based Load and Save reports an unknown format.
		/// </summary>
		public SerializerBase GetHandlerForPath(string path)
		{
			string typename = this.ResolvePath(path);
			SerializerBase rv = this.GetHandler(typename);
			if (rv == null) {
				LogSinkRegistry.WriteFormatToDefault(StringTable.Get(47162), new object[] { path });
				return null;
			}
			return rv;
		}
		/// <summary>
		/// A path with an extension comes back unchanged; one without gets defaultPath through
		/// PathUtil.ReplaceExtension, which matches the handler ResolvePath chose for it.
		/// </summary>
		public string ResolveFullPath(string path)
		{
			string text = PathUtil.GetExtension(path);
			if (!string.IsNullOrEmpty(text)) {
				return path;
			}
			return PathUtil.ReplaceExtension(path, this.defaultPath);
		}
		/// <summary>
		/// The handler is chosen from the original path before ResolveFullPath rewrites it, so for
		/// an extension-less path both steps rely on the same defaultPath.
		/// </summary>
		public static bool Load(string path, ICopyable parent, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandlerForPath(path);
			if (rv == null) {
				return false;
			}
			path = FormatRegistry.Instance.ResolveFullPath(path);
			Stream stream = FileOperations.OpenRead(path);
			if (stream == null) {
				return false;
			}
			return rv.Load(stream, parent, target, beforeFilter, afterFilter);
		}
		public static bool Load(string path, ICopyable target)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandlerForPath(path);
			if (rv == null) {
				return false;
			}
			path = FormatRegistry.Instance.ResolveFullPath(path);
			Stream stream = FileOperations.OpenRead(path);
			if (stream == null) {
				return false;
			}
			return rv.Load(stream, null, target, null, null);
		}
		public static bool Load(Stream stream, string typeName, ICopyable parent, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.Load(stream, parent, target, beforeFilter, afterFilter);
		}
		public static bool Load(Stream stream, string typeName, bool flag, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.Load(stream, null, target, beforeFilter, afterFilter);
		}
		public static bool Load(Stream stream, string typeName, ICopyable target)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.Load(stream, null, target, null, null);
		}
		/// <summary>
		/// Unlike Load, this reads the file's nodes as children of target through the handler's
		/// LoadChildren rather than into target itself.
		/// </summary>
		public static bool LoadInto(string path, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandlerForPath(path);
			if (rv == null) {
				return false;
			}
			path = FormatRegistry.Instance.ResolveFullPath(path);
			Stream stream = FileOperations.OpenRead(path);
			if (stream == null) {
				return false;
			}
			return rv.LoadChildren(stream, target, beforeFilter, afterFilter);
		}
		public static bool LoadInto(Stream stream, string typeName, ICopyable target, ElementFilter beforeFilter, ElementFilter afterFilter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.LoadChildren(stream, target, beforeFilter, afterFilter);
		}
		/// <summary>
		/// Stream-based Save overloads look up the handler by the given typeName, with no extension
		/// resolution or logging, and pass the stream straight to SaveElement.
		/// </summary>
		public static bool Save(Stream stream, string typeName, ICopyable parent, ICopyable target, ElementFilter filter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.SaveElement(stream, parent, target, filter);
		}
		public static bool Save(Stream stream, string typeName, ICopyable target, ElementFilter filter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.SaveElement(stream, null, target, filter);
		}
		public static bool Save(Stream stream, string typeName, ICopyable target)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.SaveElement(stream, null, target, null);
		}
		/// <summary>
		/// Opens the resolved path through FileOperations.OpenWrite and hands the stream to the
		/// handler; parent is typed IContainer here but is passed on as the ICopyable parent
		/// argument.
		/// </summary>
		public static bool Save(string path, IContainer parent, ICopyable target, ElementFilter filter)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandlerForPath(path);
			if (rv == null) {
				return false;
			}
			path = FormatRegistry.Instance.ResolveFullPath(path);
			Stream stream = FileOperations.OpenWrite(path);
			if (stream == null) {
				return false;
			}
			return rv.SaveElement(stream, parent, target, filter);
		}
		public static bool Save(string path, ICopyable target)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandlerForPath(path);
			if (rv == null) {
				return false;
			}
			path = FormatRegistry.Instance.ResolveFullPath(path);
			Stream stream = FileOperations.OpenWrite(path);
			if (stream == null) {
				return false;
			}
			return rv.SaveElement(stream, null, target, null);
		}
		/// <summary>
		/// Writes several top-level children into one stream; TextTreeFormat skips null entries in
		/// theChildren.
		/// </summary>
		public static bool SaveChildren(Stream stream, string typeName, ICopyable parent, ElementFilter filter, params ICopyable[] theChildren)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandler(typeName);
			if (rv == null) {
				return false;
			}
			return rv.SaveElements(stream, parent, filter, theChildren);
		}
		public static bool SaveChildren(string path, ICopyable parent, ElementFilter filter, params ICopyable[] theChildren)
		{
			SerializerBase rv = FormatRegistry.Instance.GetHandlerForPath(path);
			if (rv == null) {
				return false;
			}
			path = FormatRegistry.Instance.ResolveFullPath(path);
			Stream stream = FileOperations.OpenWrite(path);
			if (stream == null) {
				return false;
			}
			return rv.SaveElements(stream, parent, filter, theChildren);
		}
	}
}
