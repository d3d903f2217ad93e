/*
 * A mutable record of a pointer target, an index, a point and an opacity, which ResetValues
 * returns to none and zero values.
 */
using Geometry;
using Input;

namespace App.Widgets
{
	public class ShapeState
	{
		public PointerEvent target;

		public int index;

		public Point bounds;

		public float opacity;

		public ShapeState()
		{
			this.bounds = Point.Zero;
		}

		public void ResetValues()
		{
			this.target = PointerEvent.None;
			this.index = 0;
			this.bounds = Point.Zero;
			this.opacity = 0f;
		}
	}
}
