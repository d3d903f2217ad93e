namespace Components
{
	/// <summary>
	/// The platform the game runs on. Any is Unknown (0), the default: a setting for Any applies
	/// to every platform.
	/// </summary>
	public enum PlatformType
	{
		Unknown = 0,
		Windows = 1,
		MacOS = 2,
		Linux = 3,
		IOS = 4,
		Android = 5,
		Web = 6,
		Any = Unknown,

		// The names ValueKindConverter reads and writes, in the same order; unknown text is Any.
		Frozen = Windows, Value = MacOS, Weak = Linux, Strong = IOS, Max = Android, Zero = Web, Dev = Any,
	}
}
