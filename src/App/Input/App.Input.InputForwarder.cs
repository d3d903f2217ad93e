/*
 * Forwards Unity keyboard, mouse and text input to a ModuleHost target once per Update call. Each
 * call first sends the pointer position (flipped to a top-left origin and mapped to canvas space),
 * but only when it moved. Then it sends any scroll, then mouse-button events, then keyboard
 * events, then typed characters. Mouse presses are grouped into multi-press counts, which are
 * reported after a short quiet interval. Keyboard keys get down and up events, plus auto-repeat
 * while held. All timing and count state lives in the static binding tables, so every instance
 * shares it.
 */
using UnityEngine;
using Input;
using Geometry;
using Viewport2;
using db;
namespace App.Input {
	public class InputForwarder : InputComponentBase
	{
		protected const float InitialRepeatDelay = 0.50f;
		/// <summary>
		/// Length of the quiet window after a mouse-button release. Another press of the same
		/// button before it runs out adds to the press count instead of starting over.
		/// </summary>
		protected const float KeyRepeatInterval = 0.10f;
		/// <summary>
		/// Auto-repeat period for keyboard keys. Each time a held key's timer passes it, one repeat
		/// event fires and this amount is subtracted.
		/// </summary>
		protected const float ReleaseHoldTime = 0.10f;
		
		/// <summary>
		/// Receiver of every forwarded event. While it is null, Update returns before reading any
		/// input or advancing any timer.
		/// </summary>
		protected ModuleHost Target;
		/// <summary>
		/// Last mouse position seen, in raw screen coordinates, so the target is told about the
		/// pointer only when it actually moves.
		/// </summary>
		protected Vector22 PointerPosition;
		
		/// <summary>
		/// Keyboard bindings. They are static, so their repeat timers are shared across instances
		/// and persist between calls.
		/// </summary>
		protected static readonly KeyBinding[] KeyBindings;
		/// <summary>
		/// Mouse-button bindings; their press counts, held flags and timers are likewise static and
		/// shared.
		/// </summary>
		protected static readonly HeldKeyBinding[] HeldKeyBindings;
		
		public InputForwarder() {
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public ModuleHost GetTarget()
		{
			return Target;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetTarget(ModuleHost target)
		{
			Target = target;
		}
		
		/// <summary>
		/// deltaTime drives only the mouse-button countdown. The keyboard repeat timer below
		/// advances by UnityEngine.Time.deltaTime instead.
		/// </summary>
		public void Update(float deltaTime)
		{
			if (Target == null)
			{
				return;
			}
			Point pointerPoint;
			// Compares by float equality with the cached values, so any sub-pixel change triggers
			// an update and a still pointer sends nothing.
			if (!PointerPosition.X.Equals(UnityEngine.Input.mousePosition.x)
				|| !PointerPosition.Y.Equals(UnityEngine.Input.mousePosition.y))
			{
				PointerPosition.X = UnityEngine.Input.mousePosition.x;
				PointerPosition.Y = UnityEngine.Input.mousePosition.y;
				pointerPoint = GetPointerCanvasPosition();
				Target.SetCurrentState(pointerPoint);
			}
			// The axis name comes from the string table. A zero reading is not forwarded, so the
			// target hears only about frames that have scroll.
			float scroll = UnityEngine.Input.GetAxis(StringTable.Get(50618));
			if (!scroll.Equals(0f))
			{
				Target.RaiseUpdated(scroll);
			}
			int count = HeldKeyBindings.Length;
			int i;
			HeldKeyBinding held;
			Point pressPoint;
			// For each button, exactly one branch runs per frame: press, release, or, when neither
			// happened, the countdown of the quiet window.
			for (i = 0; i < count; i++)
			{
				held = HeldKeyBindings[i];
				if (UnityEngine.Input.GetKeyDown(held.Key()))
				{
					pressPoint = GetPointerCanvasPosition();
					// The press event goes out immediately, before the count is updated.
					Target.RaiseObjectEntered(held.Target(), pressPoint);
					// A timer at or below zero means no recent release is pending, so this press
					// starts a new sequence at 1. A positive timer means the previous release's
					// window is still open, and the press is added to it.
					if (held.Elapsed() <= 0f)
					{
						held.SetPressCount(1);
					}
					else
					{
						held.SetPressCount(held.GetPressCount() + 1);
					}
					held.SetHeld(true);
				}
				else if (UnityEngine.Input.GetKeyUp(held.Key()))
				{
					Point releasePoint = GetPointerCanvasPosition();
					// Each release restarts the window at 0.10 s, so a quick run of presses keeps
					// extending it.
					held.SetElapsed(KeyRepeatInterval);
					held.SetHeld(false);
					Target.RaiseObjectExited(held.Target(), releasePoint);
				}
				else if (held.Elapsed() > 0f && !held.IsHeld())
				{
					held.SetElapsed(held.Elapsed() - deltaTime);
					// Example: press, release, then press again 0.05 s later, giving a count of 2.
					// After the second release plus 0.10 s with no press, the timer drops to zero
					// or below and count 2 is reported once. The count is not cleared here; the
					// next press after expiry resets it to 1.
					if (held.Elapsed() <= 0f && held.GetPressCount() > 0)
					{
						Point clickPoint = GetPointerCanvasPosition();
						Target.RaiseObjectMoved(held.Target(), clickPoint, held.GetPressCount());
					}
				}
			}
			count = KeyBindings.Length;
			int j;
			KeyBinding binding;
			UnityEngine.KeyCode key;
			// Down and up events are sent as they happen, and a key that stays down repeats.
			for (j = 0; j < count; j++)
			{
				binding = KeyBindings[j];
				key = binding.Key();
				if (UnityEngine.Input.GetKeyDown(key))
				{
					Target.RaiseObjectSelected(binding.Target());
					// The timer starts at -0.4, so the first repeat fires once it passes 0.10,
					// which is after just over 0.5 s held. Later repeats come every 0.10 s.
					binding.SetElapsed(-0.4f);
				}
				else if (UnityEngine.Input.GetKeyUp(key))
				{
					Target.RaiseObjectDeselected(binding.Target());
				}
				else if (UnityEngine.Input.GetKey(key))
				{
					// Accumulates Unity's frame time rather than the deltaTime argument.
					binding.SetElapsed(binding.Elapsed() + UnityEngine.Time.deltaTime);
					if (binding.Elapsed() > ReleaseHoldTime)
					{
						Target.RaiseObjectHidden(binding.Target());
						// Subtracting instead of zeroing keeps the overshoot, so repeats do not
						// drift with uneven frame times. For example, a timer of 0.13 becomes
						// 0.03.
						binding.SetElapsed(binding.Elapsed() - ReleaseHoldTime);
					}
				}
			}
			// Holds the characters typed this frame, which may be several.
			string typed = UnityEngine.Input.inputString;
			if (typed.Length != 0)
			{
				count = typed.Length;
				for (int k = 0; k < count; k++)
				{
					// Control characters such as backspace and newline are dropped here. Backspace
					// and Return reach the target through the keyboard bindings instead.
					if (!char.IsControl(typed[k]))
					{
						Target.RaiseCharacterTyped(typed[k]);
					}
				}
			}
		}
		
		/// <summary>
		/// Always reports false, whatever the text or keyboard kind.
		/// </summary>
		public bool ShouldOpenKeyboard(string text, KeyboardKind kind)
		{
			return false;
		}
		
		/// <summary>
		/// Always reports false.
		/// </summary>
		public bool IsCaptureActive()
		{
			return false;
		}
		
		/// <summary>
		/// Maps the keyboard kind onto Unity's on-screen keyboard type one to one. Any value
		/// without a case falls back to Default.
		/// </summary>
		protected UnityEngine.TouchScreenKeyboardType ToTouchKeyboardType(KeyboardKind kind)
		{
			KeyboardKind selected = kind;
			switch (selected)
			{
				case KeyboardKind.Default:
					return UnityEngine.TouchScreenKeyboardType.Default;
				case KeyboardKind.AsciiCapable:
					return UnityEngine.TouchScreenKeyboardType.ASCIICapable;
				case KeyboardKind.NumbersAndPunctuation:
					return UnityEngine.TouchScreenKeyboardType.NumbersAndPunctuation;
				case KeyboardKind.Url:
					return UnityEngine.TouchScreenKeyboardType.URL;
				case KeyboardKind.NumberPad:
					return UnityEngine.TouchScreenKeyboardType.NumberPad;
				case KeyboardKind.PhonePad:
					return UnityEngine.TouchScreenKeyboardType.PhonePad;
				case KeyboardKind.NamePhonePad:
					return UnityEngine.TouchScreenKeyboardType.NamePhonePad;
				case KeyboardKind.EmailAddress:
					return UnityEngine.TouchScreenKeyboardType.EmailAddress;
				default:
					return UnityEngine.TouchScreenKeyboardType.Default;
			}
		}
		
		private static Point GetPointerCanvasPosition()
		{
			// Unity reports the mouse with y growing upward from the bottom edge, so subtracting
			// from Screen.height flips it to a top-left origin. For example, height 768 and mouse
			// y 700 give 68. Both coordinates are truncated to int before the viewport maps them
			// to canvas space.
			Point screenPoint = new Point((int) UnityEngine.Input.mousePosition.x, (int) (UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y));
			return DisplayViewport.Instance.ToCanvasPoint(screenPoint);
		}
		
		static InputForwarder() {
			// Each keyboard binding pairs a PointerEvent with the KeyCode of the same name, except
			// EqualsSign, which uses KeyCode.Equals. The table starts with KeyCode.None and is
			// walked in this order every frame.
			KeyBindings = new KeyBinding[] { new KeyBinding(PointerEvent.None, UnityEngine.KeyCode.None), new KeyBinding(PointerEvent.Backspace, UnityEngine.KeyCode.Backspace), new KeyBinding(PointerEvent.Tab, UnityEngine.KeyCode.Tab), new KeyBinding(PointerEvent.Clear, UnityEngine.KeyCode.Clear), new KeyBinding(PointerEvent.Return, UnityEngine.KeyCode.Return), new KeyBinding(PointerEvent.Pause, UnityEngine.KeyCode.Pause), new KeyBinding(PointerEvent.Escape, UnityEngine.KeyCode.Escape), new KeyBinding(PointerEvent.Space, UnityEngine.KeyCode.Space), new KeyBinding(PointerEvent.Exclaim, UnityEngine.KeyCode.Exclaim), new KeyBinding(PointerEvent.DoubleQuote, UnityEngine.KeyCode.DoubleQuote), new KeyBinding(PointerEvent.Hash, UnityEngine.KeyCode.Hash), new KeyBinding(PointerEvent.Dollar, UnityEngine.KeyCode.Dollar), new KeyBinding(PointerEvent.Ampersand, UnityEngine.KeyCode.Ampersand), new KeyBinding(PointerEvent.Quote, UnityEngine.KeyCode.Quote), new KeyBinding(PointerEvent.LeftParen, UnityEngine.KeyCode.LeftParen), new KeyBinding(PointerEvent.RightParen, UnityEngine.KeyCode.RightParen), new KeyBinding(PointerEvent.Asterisk, UnityEngine.KeyCode.Asterisk), new KeyBinding(PointerEvent.Plus, UnityEngine.KeyCode.Plus), new KeyBinding(PointerEvent.Comma, UnityEngine.KeyCode.Comma), new KeyBinding(PointerEvent.Minus, UnityEngine.KeyCode.Minus), new KeyBinding(PointerEvent.Period, UnityEngine.KeyCode.Period), new KeyBinding(PointerEvent.Slash, UnityEngine.KeyCode.Slash), new KeyBinding(PointerEvent.Alpha0, UnityEngine.KeyCode.Alpha0), new KeyBinding(PointerEvent.Alpha1, UnityEngine.KeyCode.Alpha1), new KeyBinding(PointerEvent.Alpha2, UnityEngine.KeyCode.Alpha2), new KeyBinding(PointerEvent.Alpha3, UnityEngine.KeyCode.Alpha3), new KeyBinding(PointerEvent.Alpha4, UnityEngine.KeyCode.Alpha4), new KeyBinding(PointerEvent.Alpha5, UnityEngine.KeyCode.Alpha5), new KeyBinding(PointerEvent.Alpha6, UnityEngine.KeyCode.Alpha6), new KeyBinding(PointerEvent.Alpha7, UnityEngine.KeyCode.Alpha7), new KeyBinding(PointerEvent.Alpha8, UnityEngine.KeyCode.Alpha8), new KeyBinding(PointerEvent.Alpha9, UnityEngine.KeyCode.Alpha9), new KeyBinding(PointerEvent.Colon, UnityEngine.KeyCode.Colon), new KeyBinding(PointerEvent.Semicolon, UnityEngine.KeyCode.Semicolon), new KeyBinding(PointerEvent.Less, UnityEngine.KeyCode.Less), new KeyBinding(PointerEvent.EqualsSign, UnityEngine.KeyCode.Equals), new KeyBinding(PointerEvent.Greater, UnityEngine.KeyCode.Greater), new KeyBinding(PointerEvent.Question, UnityEngine.KeyCode.Question), new KeyBinding(PointerEvent.At, UnityEngine.KeyCode.At), new KeyBinding(PointerEvent.LeftBracket, UnityEngine.KeyCode.LeftBracket), new KeyBinding(PointerEvent.Backslash, UnityEngine.KeyCode.Backslash), new KeyBinding(PointerEvent.RightBracket, UnityEngine.KeyCode.RightBracket), new KeyBinding(PointerEvent.Caret, UnityEngine.KeyCode.Caret), new KeyBinding(PointerEvent.Underscore, UnityEngine.KeyCode.Underscore), new KeyBinding(PointerEvent.BackQuote, UnityEngine.KeyCode.BackQuote), new KeyBinding(PointerEvent.A, UnityEngine.KeyCode.A), new KeyBinding(PointerEvent.B, UnityEngine.KeyCode.B), new KeyBinding(PointerEvent.C, UnityEngine.KeyCode.C), new KeyBinding(PointerEvent.D, UnityEngine.KeyCode.D), new KeyBinding(PointerEvent.E, UnityEngine.KeyCode.E), new KeyBinding(PointerEvent.F, UnityEngine.KeyCode.F), new KeyBinding(PointerEvent.G, UnityEngine.KeyCode.G), new KeyBinding(PointerEvent.H, UnityEngine.KeyCode.H), new KeyBinding(PointerEvent.I, UnityEngine.KeyCode.I), new KeyBinding(PointerEvent.J, UnityEngine.KeyCode.J), new KeyBinding(PointerEvent.K, UnityEngine.KeyCode.K), new KeyBinding(PointerEvent.L, UnityEngine.KeyCode.L), new KeyBinding(PointerEvent.M, UnityEngine.KeyCode.M), new KeyBinding(PointerEvent.N, UnityEngine.KeyCode.N), new KeyBinding(PointerEvent.O, UnityEngine.KeyCode.O), new KeyBinding(PointerEvent.P, UnityEngine.KeyCode.P), new KeyBinding(PointerEvent.Q, UnityEngine.KeyCode.Q), new KeyBinding(PointerEvent.R, UnityEngine.KeyCode.R), new KeyBinding(PointerEvent.S, UnityEngine.KeyCode.S), new KeyBinding(PointerEvent.T, UnityEngine.KeyCode.T), new KeyBinding(PointerEvent.U, UnityEngine.KeyCode.U), new KeyBinding(PointerEvent.V, UnityEngine.KeyCode.V), new KeyBinding(PointerEvent.W, UnityEngine.KeyCode.W), new KeyBinding(PointerEvent.X, UnityEngine.KeyCode.X), new KeyBinding(PointerEvent.Y, UnityEngine.KeyCode.Y), new KeyBinding(PointerEvent.Z, UnityEngine.KeyCode.Z), new KeyBinding(PointerEvent.Delete, UnityEngine.KeyCode.Delete), new KeyBinding(PointerEvent.Keypad0, UnityEngine.KeyCode.Keypad0), new KeyBinding(PointerEvent.Keypad1, UnityEngine.KeyCode.Keypad1), new KeyBinding(PointerEvent.Keypad2, UnityEngine.KeyCode.Keypad2), new KeyBinding(PointerEvent.Keypad3, UnityEngine.KeyCode.Keypad3), new KeyBinding(PointerEvent.Keypad4, UnityEngine.KeyCode.Keypad4), new KeyBinding(PointerEvent.Keypad5, UnityEngine.KeyCode.Keypad5), new KeyBinding(PointerEvent.Keypad6, UnityEngine.KeyCode.Keypad6), new KeyBinding(PointerEvent.Keypad7, UnityEngine.KeyCode.Keypad7), new KeyBinding(PointerEvent.Keypad8, UnityEngine.KeyCode.Keypad8), new KeyBinding(PointerEvent.Keypad9, UnityEngine.KeyCode.Keypad9), new KeyBinding(PointerEvent.KeypadPeriod, UnityEngine.KeyCode.KeypadPeriod), new KeyBinding(PointerEvent.KeypadDivide, UnityEngine.KeyCode.KeypadDivide), new KeyBinding(PointerEvent.KeypadMultiply, UnityEngine.KeyCode.KeypadMultiply), new KeyBinding(PointerEvent.KeypadMinus, UnityEngine.KeyCode.KeypadMinus), new KeyBinding(PointerEvent.KeypadPlus, UnityEngine.KeyCode.KeypadPlus), new KeyBinding(PointerEvent.KeypadEnter, UnityEngine.KeyCode.KeypadEnter), new KeyBinding(PointerEvent.KeypadEquals, UnityEngine.KeyCode.KeypadEquals), new KeyBinding(PointerEvent.UpArrow, UnityEngine.KeyCode.UpArrow), new KeyBinding(PointerEvent.DownArrow, UnityEngine.KeyCode.DownArrow), new KeyBinding(PointerEvent.RightArrow, UnityEngine.KeyCode.RightArrow), new KeyBinding(PointerEvent.LeftArrow, UnityEngine.KeyCode.LeftArrow), new KeyBinding(PointerEvent.Insert, UnityEngine.KeyCode.Insert), new KeyBinding(PointerEvent.Home, UnityEngine.KeyCode.Home), new KeyBinding(PointerEvent.End, UnityEngine.KeyCode.End), new KeyBinding(PointerEvent.PageUp, UnityEngine.KeyCode.PageUp), new KeyBinding(PointerEvent.PageDown, UnityEngine.KeyCode.PageDown), new KeyBinding(PointerEvent.F1, UnityEngine.KeyCode.F1), new KeyBinding(PointerEvent.F2, UnityEngine.KeyCode.F2), new KeyBinding(PointerEvent.F3, UnityEngine.KeyCode.F3), new KeyBinding(PointerEvent.F4, UnityEngine.KeyCode.F4), new KeyBinding(PointerEvent.F5, UnityEngine.KeyCode.F5), new KeyBinding(PointerEvent.F6, UnityEngine.KeyCode.F6), new KeyBinding(PointerEvent.F7, UnityEngine.KeyCode.F7), new KeyBinding(PointerEvent.F8, UnityEngine.KeyCode.F8), new KeyBinding(PointerEvent.F9, UnityEngine.KeyCode.F9), new KeyBinding(PointerEvent.F10, UnityEngine.KeyCode.F10), new KeyBinding(PointerEvent.F11, UnityEngine.KeyCode.F11), new KeyBinding(PointerEvent.F12, UnityEngine.KeyCode.F12), new KeyBinding(PointerEvent.F13, UnityEngine.KeyCode.F13), new KeyBinding(PointerEvent.F14, UnityEngine.KeyCode.F14), new KeyBinding(PointerEvent.F15, UnityEngine.KeyCode.F15), new KeyBinding(PointerEvent.Numlock, UnityEngine.KeyCode.Numlock), new KeyBinding(PointerEvent.CapsLock, UnityEngine.KeyCode.CapsLock), new KeyBinding(PointerEvent.ScrollLock, UnityEngine.KeyCode.ScrollLock), new KeyBinding(PointerEvent.RightShift, UnityEngine.KeyCode.RightShift), new KeyBinding(PointerEvent.LeftShift, UnityEngine.KeyCode.LeftShift), new KeyBinding(PointerEvent.RightControl, UnityEngine.KeyCode.RightControl), new KeyBinding(PointerEvent.LeftControl, UnityEngine.KeyCode.LeftControl), new KeyBinding(PointerEvent.RightAlt, UnityEngine.KeyCode.RightAlt), new KeyBinding(PointerEvent.LeftAlt, UnityEngine.KeyCode.LeftAlt), new KeyBinding(PointerEvent.RightApple, UnityEngine.KeyCode.RightApple), new KeyBinding(PointerEvent.LeftApple, UnityEngine.KeyCode.LeftApple), new KeyBinding(PointerEvent.LeftWindows, UnityEngine.KeyCode.LeftWindows), new KeyBinding(PointerEvent.RightWindows, UnityEngine.KeyCode.RightWindows), new KeyBinding(PointerEvent.AltGr, UnityEngine.KeyCode.AltGr), new KeyBinding(PointerEvent.Help, UnityEngine.KeyCode.Help), new KeyBinding(PointerEvent.Print, UnityEngine.KeyCode.Print), new KeyBinding(PointerEvent.SysReq, UnityEngine.KeyCode.SysReq), new KeyBinding(PointerEvent.Break, UnityEngine.KeyCode.Break), new KeyBinding(PointerEvent.Menu, UnityEngine.KeyCode.Menu) };
			// Mouse buttons 0 through 6, handled by the press-count logic rather than the keyboard
			// repeat logic.
			HeldKeyBindings = new HeldKeyBinding[] { new HeldKeyBinding(PointerEvent.Mouse0, UnityEngine.KeyCode.Mouse0), new HeldKeyBinding(PointerEvent.Mouse1, UnityEngine.KeyCode.Mouse1), new HeldKeyBinding(PointerEvent.Mouse2, UnityEngine.KeyCode.Mouse2), new HeldKeyBinding(PointerEvent.Mouse3, UnityEngine.KeyCode.Mouse3), new HeldKeyBinding(PointerEvent.Mouse4, UnityEngine.KeyCode.Mouse4), new HeldKeyBinding(PointerEvent.Mouse5, UnityEngine.KeyCode.Mouse5), new HeldKeyBinding(PointerEvent.Mouse6, UnityEngine.KeyCode.Mouse6) };
		}
	}
}
