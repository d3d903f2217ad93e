namespace Components
{
	/// <summary>
	/// The base of a value that is kept in a pool: the pool resets it through its own Reset as it
	/// hands it out again. Its layout is sequential with no fields, so a class with an explicit
	/// layout can derive from it.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public abstract class BaseObject : IResettable
	{
		public abstract void Reset();
	}
}
