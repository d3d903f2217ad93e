using Geometry;

namespace Beams
{
	/// <summary>
	/// The unit frame: its origin and the ends of its two unit axes, which a renderer's corners are
	/// solved against to map a point into image space.
	/// </summary>
	public static class AxisVectors
	{
		public static readonly Vector22 Origin = new Vector22(0f, 0f);
		public static readonly Vector22 UnitX = new Vector22(1f, 0f);
		public static readonly Vector22 UnitY = new Vector22(0f, 1f);
	}
}
