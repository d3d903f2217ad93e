/*
 * Exposes Unity's cursor visibility flag through the CursorBase property, for both reading and
 * setting.
 */
namespace Display2
{
	using UnityEngine;

	public class CursorVisibility : App.Animation.CursorBase
	{
		public override bool CursorVisible
		{
			get {
				return Screen.showCursor;
			}
			set {
				Screen.showCursor = value;
			}
		}
	}
}
