using System;

namespace Components
{
	public static class ValueKindConverter
	{
		/// <summary>
		/// Matching ignores case; any text not recognized maps to Dev, and null throws.
		/// </summary>
		public static ValueKind ParseKind(string value)
		{
			if (value.Equals(db.LocalizedStrings.pae(5074), StringComparison.InvariantCultureIgnoreCase))
			{
				return ValueKind.Frozen;
			}
			if (value.Equals(db.LocalizedStrings.pae(5082), StringComparison.InvariantCultureIgnoreCase))
			{
				return ValueKind.Value;
			}
			if (value.Equals(db.LocalizedStrings.pae(5092), StringComparison.InvariantCultureIgnoreCase))
			{
				return ValueKind.Weak;
			}
			if (value.Equals(db.LocalizedStrings.pae(5106), StringComparison.InvariantCultureIgnoreCase))
			{
				return ValueKind.Strong;
			}
			if (value.Equals(db.LocalizedStrings.pae(5116), StringComparison.InvariantCultureIgnoreCase))
			{
				return ValueKind.Max;
			}
			if (value.Equals(db.LocalizedStrings.pae(5134), StringComparison.InvariantCultureIgnoreCase))
			{
				return ValueKind.Zero;
			}
			return ValueKind.Dev;
		}

		/// <summary>
		/// Kinds not listed, Dev among them, share the default text.
		/// </summary>
		public static string FormatKind(ValueKind caching)
		{
			switch (caching)
			{
			case ValueKind.Frozen:
				return db.LocalizedStrings.pae(5144);
			case ValueKind.Value:
				return db.LocalizedStrings.pae(5152);
			case ValueKind.Weak:
				return db.LocalizedStrings.pae(5162);
			case ValueKind.Strong:
				return db.LocalizedStrings.pae(5176);
			case ValueKind.Max:
				return db.LocalizedStrings.pae(5186);
			case ValueKind.Zero:
				return db.LocalizedStrings.pae(5204);
			default:
				return db.LocalizedStrings.pae(5214);
			}
		}
	}
}
