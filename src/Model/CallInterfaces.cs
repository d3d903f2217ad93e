namespace Model
{
	/// <summary>
	/// A node that names a library function: a target library and a method in it.
	/// </summary>
	public interface ICallTarget
	{
	}

	/// <summary>
	/// A node that hands a list of argument expressions to what it calls.
	/// </summary>
	public interface ICallSource
	{
	}

	/// <summary>
	/// A node that names a procedure of the script module.
	/// </summary>
	public interface ICallable
	{
	}

	/// <summary>
	/// A node that names a variable of the current frame.
	/// </summary>
	public interface IReferencable
	{
	}
}
