using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Components;
using Data2;
using Serialization;
using Serialization2;
using VariableTree;
using Xunit;

namespace Game.Tests
{
	// A variable tree (root collection, variables and a folder of variables) goes through the
	// program's serializers and must come back with the same nodes and the same attribute values.
	public class SerializationTests
	{
		static VariableCollection BuildTree()
		{
			var root = new VariableCollection();
			root.Add(MakeVariable("speed", new DataValue(42)));
			root.Add(MakeVariable("title", new DataValue("hello world")));
			var folder = new VariableFolder();
			folder.SetName("audio");
			folder.Add(MakeVariable("muted", new DataValue(true)));
			folder.Add(MakeVariable("volume", new DataValue(0.5f)));
			root.Add(folder);
			return root;
		}

		static Variable MakeVariable(string name, DataValue value)
		{
			var variable = new Variable();
			variable.SetName(name);
			variable.SetData(value);
			return variable;
		}

		// Same type names, same attributes written the same way, same children in the same order.
		static void AssertSameTree(ICopyable expected, ICopyable actual)
		{
			Assert.Equal(expected.GetTypeName(), actual.GetTypeName());
			Assert.Equal(expected.GetAttributeCount(), actual.GetAttributeCount());
			for (int i = 0; i < expected.GetAttributeCount(); i++)
			{
				Assert.Equal(expected.IsDefaultAttribute(i), actual.IsDefaultAttribute(i));
				var a = new DelimitedRecord();
				var b = new DelimitedRecord();
				Assert.Equal(expected.GetAttribute(i, a), actual.GetAttribute(i, b));
				Assert.Equal(a.ToString(), b.ToString());
			}
			var expectedList = expected as IContainer;
			var actualList = actual as IContainer;
			Assert.Equal(expectedList == null, actualList == null);
			if (expectedList == null)
				return;
			Assert.Equal(expectedList.Count, actualList.Count);
			IEnumerator e = expectedList.GetEnumerator();
			IEnumerator f = actualList.GetEnumerator();
			while (e.MoveNext() && f.MoveNext())
				AssertSameTree((ICopyable)e.Current, (ICopyable)f.Current);
		}

		static byte[] Save(string format, ICopyable root)
		{
			var stream = new MemoryStream();
			Assert.True(FormatRegistry.Save(stream, format, root));
			return stream.ToArray();
		}

		[Fact]
		public void BinaryRoundTripKeepsEveryNodeAndAttribute()
		{
			VariableCollection original = BuildTree();
			byte[] data = Save(BinarySerializer.FileExtension, original);

			var loaded = new VariableCollection();
			Assert.True(FormatRegistry.Load(new MemoryStream(data), BinarySerializer.FileExtension, loaded));
			AssertSameTree(original, loaded);
			// The root indexes variables at any depth, including those read inside the folder.
			Assert.Equal(42, loaded.FindVariable("speed").GetData().AsInt());
			Assert.NotNull(loaded.FindVariable("volume"));
		}

		// A match-3 piece keeps its layer index, which GetAttribute writes as a ushort, through a
		// binary save, also above 255.
		[Fact]
		public void ABoardPieceKeepsItsLayerIndexThroughABinarySave()
		{
			var piece = new CellGrid.BoardElement();
			piece.SetKind(CellGrid.ElementKind.Onion);
			piece.SetLayerIndex(300);
			piece.SetElementId(7);

			var loaded = new CellGrid.BoardElement();
			Assert.True(FormatRegistry.Load(new MemoryStream(Save(BinarySerializer.FileExtension, piece)), BinarySerializer.FileExtension, loaded));
			Assert.Equal(300, loaded.GetLayerIndex());
			Assert.Equal(CellGrid.ElementKind.Onion, loaded.GetKind());
			Assert.Equal(7U, loaded.GetElementId());
		}

		[Fact]
		public void TextTreeRoundTripKeepsEveryNodeAndAttribute()
		{
			VariableCollection original = BuildTree();
			string text = Encoding.UTF8.GetString(Save(TextTreeFormat.FileExtension, original));
			Assert.Contains("hello world", text);
			// The stand-in StringTable gives every string id its own text, so the type-name key the
			// writer uses (id 47132) differs from the keys the reader looks up (46988 to allocate a
			// child, 47028 to match a node); in the product all three are the same word.
			text = Regex.Replace(text, "\"47132\"\\s*:\\s*(\"[^\"]*\")", "\"46988\":$1,\"47028\":$1");

			var loaded = new VariableCollection();
			Assert.True(FormatRegistry.Load(new MemoryStream(Encoding.UTF8.GetBytes(text)), TextTreeFormat.FileExtension, loaded));
			AssertSameTree(original, loaded);
		}

		// An array that holds an empty array and then a number is written as valid JSON.
		[Fact]
		public void TheJsonWriterSeparatesTheElementAfterANestedEmptyArray()
		{
			var stream = new MemoryStream();
			var writer = new App.FileSystem.JsonWriter(stream);
			writer.BeginArray();
			writer.BeginElement();
			writer.BeginArray();
			writer.EndArray();
			writer.BeginElement();
			writer.Write(1);
			writer.EndArray();
			((StreamWriter)writer).Flush();
			var parsed = System.Text.Json.JsonDocument.Parse(new MemoryStream(stream.ToArray()));
			Assert.Equal(2, parsed.RootElement.GetArrayLength());
		}

		[Fact]
		public void AVariableUnderATakenNameIsRefusedAndTheTreeStillRoundTrips()
		{
			VariableCollection root = BuildTree();
			Assert.Throws<System.ArgumentException>(() => root.Add(MakeVariable("speed", new DataValue(7))));
			Assert.Equal(3, root.Count);

			var loaded = new VariableCollection();
			Assert.True(FormatRegistry.Load(new MemoryStream(Save(BinarySerializer.FileExtension, root)), BinarySerializer.FileExtension, loaded));
			AssertSameTree(root, loaded);
			Assert.Equal(42, loaded.FindVariable("speed").GetData().AsInt());
		}

		[Fact]
		public void TheRegistryPicksTheSerializerByExtension()
		{
			FormatRegistry registry = FormatRegistry.Instance;
			Assert.IsType<BinarySerializer>(registry.GetHandlerForPath("scenes/level.bytes"));
			Assert.IsType<TextTreeFormat>(registry.GetHandlerForPath("scenes/level.json"));
			Assert.Null(registry.GetHandlerForPath("scenes/level.xyz"));
			// A path without an extension uses the default format name, and gets it appended.
			Assert.Equal(registry.DefaultPath, registry.ResolvePath("scenes/level"));
			Assert.Equal("scenes/level.json", registry.ResolveFullPath("scenes/level.json"));
			// Names are unique: a second serializer under a taken name is refused.
			Assert.False(registry.Register(new BinarySerializer(BinarySerializer.FileExtension)));
			Assert.False(registry.Register(null));
		}

		[Fact]
		public void BadInputIsRefusedOrSkipped()
		{
			var serializer = new BinarySerializer(BinarySerializer.FileExtension);
			var target = new VariableCollection();
			Assert.False(serializer.Load(null, null, target, null, null));
			Assert.False(serializer.Load(new MemoryStream(new byte[] { 1, 2, 3, 4 }), null, target, null, null));
			Assert.False(new TextTreeFormat(TextTreeFormat.FileExtension).Load(new MemoryStream(), null, null, null, null));

			// An entry whose type name differs from the target's is not read into it.
			var other = new VariableCollection();
			Assert.True(FormatRegistry.Load(new MemoryStream(Save(BinarySerializer.FileExtension, MakeVariable("x", new DataValue(1)))), BinarySerializer.FileExtension, other));
			Assert.Equal(0, other.Count);

			// A node that the filter refuses is dropped.
			var filtered = new VariableCollection();
			ElementFilter noTitle = (parent, child) => !(child is Variable && ((Variable)child).GetName() == "title");
			Assert.True(FormatRegistry.Load(new MemoryStream(Save(BinarySerializer.FileExtension, BuildTree())), BinarySerializer.FileExtension, null, filtered, noTitle, null));
			Assert.Equal(2, filtered.Count);
			Assert.Null(filtered.FindVariable("title"));
		}

		[Fact]
		public void TheResourceRegistryResolvesASchemeToItsFileSystem()
		{
			// AppStartup registers the persistent folder under the scheme "save".
			string root = Path.Combine(Path.GetTempPath(), "registry-" + Path.GetRandomFileName());
			Directory.CreateDirectory(root);
			UnityEngine.Application.persistentDataPath = root;
			App.FileSystem.ResourceRegistry.Instance.RemoveHandlers("save");
			new global::Startup.AppStartup().RegisterHandlers(App.Modules.ModuleCollection.Instance);

			Assert.Equal("save", App.FileSystem.ResourceRegistry.Instance.GetScheme("save://a/b"));
			Assert.True(App.FileSystem.FileSystemHelper.CreateDirectory("save://a/b"));
			Assert.True(Directory.Exists(Path.Combine(root, "a", "b")));
			Assert.True(App.FileSystem.FileSystemHelper.DirectoryExists("save://a/b"));
			// A scheme that nothing registers has no file system.
			Assert.Null(App.FileSystem.ResourceRegistry.Instance.FindHandlersForUri("nowhere://a"));
			Assert.False(App.FileSystem.FileSystemHelper.CreateDirectory("nowhere://a"));
		}

		// A folder's file system keeps every path inside its folder: a leading slash names a path
		// in the folder, and ".." that leads out of it is refused.
		[Fact]
		public void AFolderFileSystemKeepsPathsInsideItsFolder()
		{
			string parent = Path.Combine(Path.GetTempPath(), "folder-" + Path.GetRandomFileName());
			string root = Path.Combine(parent, "root");
			Directory.CreateDirectory(root);
			File.WriteAllText(Path.Combine(parent, "outside.txt"), "x");
			File.WriteAllText(Path.Combine(root, "inside.txt"), "x");
			var files = new App.FileSystem.SubDirectoryFileSystem(new Storage.LocalFileSystem(), root);

			Assert.False(files.FileExists(Path.Combine(parent, "outside.txt")));
			Assert.False(files.FileExists("../outside.txt"));
			Assert.True(files.FileExists("inside.txt"));
			Assert.True(files.FileExists("/inside.txt"));
			Assert.Null(files.OpenRead("../outside.txt"));
			Assert.True(files.CreateDirectory("/a/b"));
			Assert.True(Directory.Exists(Path.Combine(root, "a", "b")));
			Assert.True(files.DirectoryExists("a/../a/b"));
			Directory.Delete(parent, true);
		}

		// Loading children with a filter: an entry the filter refuses is skipped with its own
		// children, and the entries after it are still read. A load that never ends fails here
		// instead of stopping the run.
		[Fact]
		public async System.Threading.Tasks.Task LoadingChildrenSkipsARefusedEntryAndItsChildren()
		{
			var folder = new VariableFolder();
			folder.SetName("audio");
			folder.Add(MakeVariable("muted", new DataValue(true)));
			var stream = new MemoryStream();
			Assert.True(FormatRegistry.SaveChildren(stream, BinarySerializer.FileExtension, null, null,
				MakeVariable("speed", new DataValue(42)), folder, MakeVariable("title", new DataValue("hello world"))));

			var loaded = new VariableCollection();
			ElementFilter noFolder = (parent, child) => !(child is VariableFolder);
			var load = System.Threading.Tasks.Task.Run(() => FormatRegistry.LoadInto(new MemoryStream(stream.ToArray()), BinarySerializer.FileExtension, loaded, noFolder, null));
			Assert.Same(load, await System.Threading.Tasks.Task.WhenAny(load, System.Threading.Tasks.Task.Delay(10000)));
			Assert.True(await load);
			Assert.Equal(2, loaded.Count);
			Assert.NotNull(loaded.FindVariable("title"));
			Assert.Null(loaded.FindVariable("muted"));
		}

		// The resource catalogue finds a renamed resource by its new name only, and removes it
		// under that name.
		[Fact]
		public void ARenamedResourceIsFoundByItsNewNameOnly()
		{
			var manager = new Resources.ResourceManager();
			var sound = manager.CreateResource<Resources.SoundResource>("click", "sounds", "sounds/click.wav");
			Assert.True(manager.RenameResource("click", "tap"));
			Assert.Same(sound, manager.FindResource("tap"));
			Assert.Null(manager.FindResource("click"));
			Assert.True(manager.RemoveResource("tap"));
			Assert.Null(manager.FindResource("tap"));
		}

		// A text whose font is renamed names the font by its new name.
		[Fact]
		public void ATextFollowsItsRenamedFont()
		{
			var text = new App.Drawing.TextElement();
			text.SetResourceKey("serif");
			text.RenameResource(Resources.ResourceKind.Font, "sans", "serif");
			Assert.Equal("sans", text.GetResourceKey());
		}
	}
}
