namespace App.Rendering
{
	/// <summary>
	/// The GL primitive that the vertices of the current batch form.
	/// </summary>
	public enum PrimitiveKind { Quads, Triangles, Lines }
}
