namespace Resources
{
	/// <summary>
	/// Kind of a managed resource; each resource class sets its own in its constructor.
	/// </summary>
	public enum ResourceKind { Image, Sound, Effect, Model, Terrain, Movie, Atlas, Font, Cursor }
}
