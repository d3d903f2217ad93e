namespace App.Drawing
{
	/// <summary>
	/// A scene object that gives its bounds as a rectangle.
	/// </summary>
	public interface IBoundsProvider
	{
		global::Geometry.Rect2 GetBounds();
	}
}
