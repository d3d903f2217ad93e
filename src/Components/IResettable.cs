namespace Components
{
	/// <summary>
	/// An object that can be brought back to its first state, so that pools and lists can
	/// reuse it.
	/// </summary>
	public interface IResettable
	{
		void Reset();
	}

	/// <summary>
	/// Decides whether a value of one type can be used where another type is expected.
	/// </summary>
	public interface ITypeCompatibilityChecker
	{
		bool IsCompatible(System.Type theSource, System.Type theTarget);
	}
}
