namespace Guidance
{
	/// <summary>
	/// The pointer action a tutorial region waits for; None is the default.
	/// </summary>
	public enum SceneKind
	{
		None,
		Enter,
		Leave,
		Press,
		Release,
		Hover,
	}
}
