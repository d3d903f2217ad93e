/*
 * Converts rectangles, colors and 2D vectors between the program's Geometry and Core2 types and
 * their UnityEngine counterparts, copying fields one to one.
 */
namespace Conversions
{
	using UnityEngine;

	public static class TypeConverters
	{
		public static Rect ToUnityRect(Geometry.Bounds bounds)
		{
			return Rect.MinMaxRect(bounds.Min.X, bounds.Min.Y, bounds.Max.X, bounds.Max.Y);
		}
		/// <summary>
		/// Passes the rect's minimum corner and size to the Bounds constructor, so Rect(1, 2, 3, 4)
		/// gives Bounds(1, 2, 3, 4); ToUnityRect instead reads the Min and Max corners.
		/// </summary>
		public static Geometry.Bounds FromUnityRect(Rect rect)
		{
			return new Geometry.Bounds(rect.xMin, rect.yMin, rect.width, rect.height);
		}
		public static Color ToUnityColor(Core2.Color2 color)
		{
			return new UnityEngine.Color(color.RedFraction(), color.GreenFraction(), color.BlueFraction(), color.AlphaFraction());
		}
		public static Core2.Color2 FromUnityColor(UnityEngine.Color color)
		{
			return new Core2.Color2(color.r, color.g, color.b, color.a);
		}
		public static Vector2 ToUnityVector2(Geometry.Vector22 vector)
		{
			return new UnityEngine.Vector2(vector.X, vector.Y);
		}
		public static Geometry.Vector22 FromUnityVector2(UnityEngine.Vector2 vector)
		{
			return new Geometry.Vector22(vector.x, vector.y);
		}
	}
}
