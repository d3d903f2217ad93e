/*
 * Extends KeyBinding with a press counter and a held flag, plain state that InputForwarder updates
 * each frame for mouse buttons.
 */
using Input;
namespace App.Input {
	public class HeldKeyBinding : KeyBinding
	{
		/// <summary>
		/// Number of presses in the current multi-press sequence; InputForwarder sets it to 1 or
		/// increments it.
		/// </summary>
		private int pressCount;
		private bool held;
		
		public HeldKeyBinding(PointerEvent pointerEvent, UnityEngine.KeyCode key) : base(pointerEvent, key)
		{
			pressCount = 0;
			held = false;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int GetPressCount()
		{
			return pressCount;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetPressCount(int count)
		{
			pressCount = count;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsHeld()
		{
			return held;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetHeld(bool value)
		{
			held = value;
		}
	}
}
