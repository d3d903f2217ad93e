namespace Geometry
{
	/// <summary>
	/// An object whose shape is set by a list of corner points that can be read and moved one by
	/// one (emitters, boards, widgets). ElementArrays copies them as a whole.
	/// </summary>
	public interface ICornerPoints
	{
		Vector22 GetElementAt(int index);

		void SetElementAt(int index, Vector22 value);

		int GetCount();

		int __nd2053306e76eb25bfd9847ed() => GetCount();

		Vector22 __n18bba8a00ac97960c3c4c23b(int index) => GetElementAt(index);

		void __nc4153cd004bc57bd8216f506(int index, Vector22 value) => SetElementAt(index, value);
	}
}
