/*
 * Converts between text and PlatformType values in both directions, with every text taken from a
 * localized string table by numeric key. ParseKind compares against one set of table entries and
 * FormatKind returns another set, so formatting a kind and parsing the result gives back the same
 * kind only where those entries' texts agree.
 */
using System;

namespace Components
{
	public static class ValueKindConverter
	{
		/// <summary>
		/// Matching ignores case; any text not recognized maps to Dev, and null throws.
		/// </summary>
		public static PlatformType ParseKind(string value)
		{
			// Checks run in order and the first match wins, so if two entries held the same text
			// the earlier kind would be returned. Each check fetches its text from the table
			// again.
			if (value.Equals(db.LocalizedStrings.pae(5074), StringComparison.InvariantCultureIgnoreCase))
			{
				return PlatformType.Frozen;
			}
			if (value.Equals(db.LocalizedStrings.pae(5082), StringComparison.InvariantCultureIgnoreCase))
			{
				return PlatformType.Value;
			}
			if (value.Equals(db.LocalizedStrings.pae(5092), StringComparison.InvariantCultureIgnoreCase))
			{
				return PlatformType.Weak;
			}
			if (value.Equals(db.LocalizedStrings.pae(5106), StringComparison.InvariantCultureIgnoreCase))
			{
				return PlatformType.Strong;
			}
			if (value.Equals(db.LocalizedStrings.pae(5116), StringComparison.InvariantCultureIgnoreCase))
			{
				return PlatformType.Max;
			}
			if (value.Equals(db.LocalizedStrings.pae(5134), StringComparison.InvariantCultureIgnoreCase))
			{
				return PlatformType.Zero;
			}
			return PlatformType.Dev;
		}

		/// <summary>
		/// Kinds not listed, Dev among them, share the default text.
		/// </summary>
		public static string FormatKind(PlatformType caching)
		{
			switch (caching)
			{
			case PlatformType.Frozen:
				return db.LocalizedStrings.pae(5144);
			case PlatformType.Value:
				return db.LocalizedStrings.pae(5152);
			case PlatformType.Weak:
				return db.LocalizedStrings.pae(5162);
			case PlatformType.Strong:
				return db.LocalizedStrings.pae(5176);
			case PlatformType.Max:
				return db.LocalizedStrings.pae(5186);
			case PlatformType.Zero:
				return db.LocalizedStrings.pae(5204);
			default:
				return db.LocalizedStrings.pae(5214);
			}
		}
	}
}
