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
	}
}
