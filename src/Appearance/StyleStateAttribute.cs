namespace Appearance
{
	/// <summary>StyleState's attribute.</summary>
	public enum StyleStateAttribute { Value = 6 }
}
