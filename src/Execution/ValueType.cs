namespace Execution
{
	/// <summary>
	/// The declared type of a function argument or result, or of a procedure parameter or
	/// variable. The numbers are those of Components.ValueKind, because Function.Validate and the
	/// frame cast one to the other. Dynamic is never cast: it takes a value of any kind as it is.
	/// </summary>
	public enum ValueType
	{
		Void = 0,
		Boolean = 1,
		Int = 2,
		Float = 3,
		String = 4,
		Object = 5,
		Dynamic = 6,
	}

	/// <summary>
	/// An object that carries its own script module. Commands run the module's procedures with the
	/// object as the frame object.
	/// </summary>
	public interface IScriptable
	{
		Model.ScriptContainer ScriptModule { get; }
	}
}
