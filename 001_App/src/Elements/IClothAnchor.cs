using Geometry;

namespace Elements
{
	/// <summary>
	/// A scene object with a size that can be read, set, and measured from its content (its
	/// natural size). The implementers name each of the three under one of several names; each name
	/// forwards to the next one of its ring, so whichever name a class implements answers them all.
	/// </summary>
	public interface IClothAnchor
	{
		Size2 __neb27a691a7b90b4f820052ca() => GetSize();
		Size2 GetSize() => CreateSelection();
		Size2 CreateSelection() => GetDefaultSize();
		Size2 GetDefaultSize() => GetPosition();
		Size2 GetPosition() => GetOutline();
		Size2 GetOutline() => __neb27a691a7b90b4f820052ca();

		void __nfabab01d2314a20b61e9161c(Size2 size) => SetSize(size);
		void SetSize(Size2 size) => ApplySize(size);
		void ApplySize(Size2 size) => SetPosition(size);
		void SetPosition(Size2 size) => SetAnchorSize(size);
		void SetAnchorSize(Size2 size) => SetOutline(size);
		void SetOutline(Size2 size) => __nfabab01d2314a20b61e9161c(size);

		Size2 __n87ceffb378d522c09723e168() => GetPreferredSize();
		Size2 GetPreferredSize() => GetNativeSize();
		Size2 GetNativeSize() => GetTextureSize();
		Size2 GetTextureSize() => GetNaturalSize();
		Size2 GetNaturalSize() => MeasureSize();
		Size2 MeasureSize() => __n87ceffb378d522c09723e168();
	}
}
