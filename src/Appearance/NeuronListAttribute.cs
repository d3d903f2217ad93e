namespace Appearance
{
	/// <summary>
	/// NeuronList's attribute follows EntityLink's one; Last is the count.
	/// </summary>
	public enum NeuronListAttribute
	{
		ClickHandler = 1,
		Last,
	}
}
