namespace Calls
{
	// Attribute indexes of the statement nodes. Index 0 is the statement label, so a
	// statement's own attributes start at 1; the reference and case nodes start at 0.

	public enum StatementAttribute
	{
		Label = 0,
	}

	public enum BreakAttribute
	{
		Level = 1,
	}

	public enum ExecuteAttribute
	{
		Procedure = 1,
	}

	public enum ForeachAttribute
	{
		Variable = 1,
	}

	public enum CallAttribute
	{
		Target = 1,
		MethodName = 2,
	}

	public enum ForAttribute
	{
		Var = 1,
		Type = 2,
	}

	public enum WhileAttribute
	{
		Condition = 1,
	}

	public enum SwitchAttribute
	{
		Expression = 1,
	}

	public enum ReferenceAttribute
	{
		Name = 0,
	}

	public enum CaseNodeAttribute
	{
		Value = 0,
	}

	public enum CallStatementAttribute
	{
		Function = 1,
	}
}
