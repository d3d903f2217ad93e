namespace App.Logic
{
	// Attribute indexes of the expression nodes. Index 0 belongs to ExpressionNode, so each
	// node's own attributes start at 1.

	public enum ExpressionAttribute
	{
		Expression = 0,
	}

	public enum ConstantAttribute
	{
		Value = 1,
	}

	public enum InvokeAttribute
	{
		Target = 1,
		Method = 2,
	}

	public enum FunctionRefAttribute
	{
		Module = 1,
		Function = 2,
	}

	public enum ProcedureRefAttribute
	{
		Procedure = 1,
	}

	public enum ExecuteRefAttribute
	{
		ExecuteRef = 1,
	}

	public enum CompareAttribute
	{
		Condition = 1,
	}

	public enum CastAttribute
	{
		Type = 1,
	}

	public enum ArrayAttribute
	{
		Elements = 1,
	}

	public enum ArithmeticAttribute
	{
		Operator = 1,
	}

	public enum LogicNodeAttribute
	{
		type = 1,
	}

	public enum ReferenceAttribute
	{
		Name = 1,
	}

	public enum CallNodeAttribute
	{
		Function = 1,
	}

	/// <summary>
	/// How LogicNode combines its inputs. And and Or fold all inputs into one bool; Not inverts
	/// each input. The numbers are saved in files. LogicNode names the same modes none (the
	/// default, And), and (Or) and test (the one-input form, Not).
	/// </summary>
	public enum LogicMode
	{
		And = 0,
		Or = 1,
		Not = 2,

		none = And,
		and = Or,
		test = Not,
	}
}
