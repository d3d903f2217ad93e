using Geometry;

namespace Elements
{
	/// <summary>
	/// A scene object with a size that can be read, set, and measured from its content (its
	/// natural size).
	/// </summary>
	public interface IClothAnchor
	{
		Size2 GetSize();

		void SetSize(Size2 size);

		Size2 GetNaturalSize();
	}
}
