namespace Appearance
{
	/// <summary>StyleState's attribute.</summary>
	public enum bhf { Value = 6 }
}
