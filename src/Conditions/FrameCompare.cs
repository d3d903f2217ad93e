namespace Conditions
{
	/// <summary>
	/// How FrameCondition compares the linked object's frame with its Frame; Equal is the default.
	/// </summary>
	public enum FrameCompare
	{
		Equal,
		NotEqual,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual,
	}

	/// <summary>
	/// FrameCondition's own attributes, after the link's index 0.
	/// </summary>
	public enum FrameAttribute
	{
		Frame = 1,
		Comparison,
	}
}
