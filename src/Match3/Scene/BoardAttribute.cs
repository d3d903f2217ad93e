namespace Match3.Scene
{
	/// <summary>BoardScene's attributes.</summary>
	public enum BoardAttribute { Position = 10, Scale, Rotation, Field }
}
