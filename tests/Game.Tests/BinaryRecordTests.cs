using System.IO;
using App.FileSystem;
using Json.Model;
using Xunit;

// The game's registries and managers are process-wide singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// The binary scene format: a signed header, then length-prefixed entries that a reader can skip.
	public class BinaryRecordTests
	{
		[Fact]
		public void EntriesRoundTripAndAPartlyReadEntryIsSkipped()
		{
			var stream = new MemoryStream();
			var writer = new BinaryRecordWriter(stream);
			Assert.True(writer.WriteHeader());
			writer.IncrementEntryType();
			writer.BeginEntry("first");
			writer.WriteValue(300U);
			writer.WriteValue(-2);
			writer.EndEntry();
			writer.BeginEntry("second");
			writer.WriteValue((short)7);
			writer.EndEntry();

			stream.Position = 0;
			var reader = new BinaryRecordReader(stream);
			Assert.True(reader.IsHeaderValid());
			Assert.True(reader.ReadEntryHeader());
			Assert.Equal("first", reader.GetEntryName());
			Assert.Equal(0, reader.GetEntryType());
			Assert.Equal(300U, reader.ReadUInt());
			// The rest of "first" is left unread: the next header is found by the stored length.
			Assert.True(reader.ReadEntryHeader());
			Assert.Equal("second", reader.GetEntryName());
			Assert.Equal((short)7, reader.ReadShort());
			Assert.True(reader.IsEndOfStream());
			Assert.False(reader.ReadEntryHeader());
		}

		// A JSON tree's clone is a deep copy: each entry keeps its value, in nested arrays too.
		[Fact]
		public void AClonedJsonTreeKeepsTheValuesOfItsEntries()
		{
			JsonNode root = JsonFile.Parse("{\"a\": 1, \"b\": [{\"c\": \"x\"}]}");
			var copy = (JsonNode)root.Clone();
			Assert.Equal(1, ((JsonInt)copy["a"]).GetValue());
			Assert.Equal("x", copy["b"][0]["c"].ToString());
			Assert.NotSame(root["b"], copy["b"]);
		}
	}
}
