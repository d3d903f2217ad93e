namespace App.Connections
{
	/// <summary>
	/// CaseBranch's attributes, indexes 0 to 6 in the order of its name table.
	/// </summary>
	public enum CaseAttribute
	{
		SourceKey,
		SourceKind,
		SourceIndex,
		TargetKey,
		TargetKind,
		TargetIndex,
		Weight,
	}

	/// <summary>
	/// Which value of an element a branch reads or writes; None reads 0 and writes nothing.
	/// </summary>
	public enum AnchorKind
	{
		None,
		OriginX,
		OriginY,
		ScaleX,
		ScaleY,
		Angle,
		CornerX,
		CornerY,
	}
}
