namespace Components
{
	/// <summary>
	/// How two values are compared. ForStatement keeps its loop variable type in the same field,
	/// so the type names follow the comparisons.
	/// </summary>
	public enum CompareMode
	{
		Equal = 0,
		NotEqual = 1,
		Greater = 2,
		GreaterOrEqual = 3,
		Less = 4,
		LessOrEqual = 5,

		Boolean = 6,
		Int32 = 7,
		Single = 8,
		Double = 9,
		String = 10,
		Dynamic = 11,

		GreaterEqual = GreaterOrEqual,
		LessEqual = LessOrEqual,
	}

	/// <summary>
	/// The arithmetic that DataValue.ApplyArithmetic performs.
	/// </summary>
	public enum ArithmeticOp
	{
		Add = 0,
		Subtract = 1,
		Multiply = 2,
		Divide = 3,
		Modulo = 4,
		Negate = 5,
	}
}
