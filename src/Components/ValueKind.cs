namespace Components
{
	/// <summary>
	/// The kind of value a DataValue holds. The numbers are written to files as the value's tag,
	/// so they must not change. Some callers name the same kinds otherwise; those names are kept
	/// as aliases of the same numbers.
	/// </summary>
	public enum ValueKind
	{
		Null = 0,
		Bool = 1,
		Int = 2,
		Float = 3,
		String = 4,
		Object = 5,
		Array = 6,

		// Other names for the same kinds.
		None = Null,
		Nil = Null,
		Boolen = Bool,
		Integer = Int,
		Int32 = Int,
		Decimal = Float,
		Scene = Object,
		WVT_BOOLEAN = Bool,
		WVT_INT = Int,
		WVT_FLOAT = Float,
		WVT_STRING = String,
		WVT_OBJECT = Object,
	}
}
