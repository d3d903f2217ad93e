namespace Components
{
	/// <summary>
	/// How two values are compared. ForStatement keeps its loop variable type in the same field
	/// and runs while the comparison holds, so the type names are names of the comparisons.
	/// </summary>
	public enum CompareMode
	{
		Equal = 0,
		NotEqual = 1,
		Greater = 2,
		GreaterOrEqual = 3,
		Less = 4,
		LessOrEqual = 5,

		Boolean = Equal,
		Int32 = NotEqual,
		Single = Greater,
		Double = GreaterOrEqual,
		String = Less,
		Dynamic = LessOrEqual,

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
