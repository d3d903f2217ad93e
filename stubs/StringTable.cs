// Stand-in for the hidden-string table that the obfuscator builds into the shipped game.
// The encoded strings are not part of this source, and none is decoded here: each id stands
// for its own decimal digits (Get(60830) returns "60830"). The obfuscator's start-up calls,
// which set that table up, have empty bodies.
namespace db
{
	public static class StringTable
	{
		public static string Get(int id) { return id.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static string pae(int id) { return Get(id); }
		public static string SearchString(int id) { return Get(id); }
		public static string Lookup(int id) { return Get(id); }
		public static string GetString(int id) { return Get(id); }
		public static string Decode(int id) { return Get(id); }
	}

	public static class LocalizedStrings
	{
		public static string pae(int id) { return StringTable.Get(id); }
	}
}

namespace Bootstrap
{
	public static class Bootstrap
	{
		public static void EnsureInitialized() { }
		public static void Initialize() { }
		public static void pbr() { }
		public static void Ensure() { }
	}
}

namespace bq
{
	public static class Bootstrap
	{
		public static void pbr() { }
	}
}
