namespace App.Cases
{
	/// <summary>
	/// ConditionCase's attributes, indexes 0 and 1.
	/// </summary>
	public enum CaseAttribute
	{
		Label,
		CallbackName,
	}
}
