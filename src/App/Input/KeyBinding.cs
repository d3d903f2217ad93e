/*
 * Pairs a Unity key code with a PointerEvent target and keeps a float elapsed counter. The counter
 * starts at 0 and changes only through SetElapsed. The class itself never reads the counter or
 * fires the event.
 */
using UnityEngine;

namespace App.Input {
	public class KeyBinding
	{
		#region

		private UnityEngine.KeyCode
		key;

		private global::Input.PointerEvent
		target;

		private float
		elapsed;

		#endregion

		#region

		public KeyBinding( global::Input.PointerEvent task,UnityEngine.KeyCode code ) {
			key=code;
			target=task;
			elapsed=0.0f;
		}

		#endregion

		#region

		//----------------------

		public UnityEngine.KeyCode Key( ) {
			return key;
		}

		//----------------

		public global::Input.PointerEvent Target( ) {
			return target;
		}

		//---------------

		public float Elapsed( ) {
			return elapsed;
		}

		//------------------------

		public void SetElapsed( float v ) {
			elapsed=v;
		}

		#endregion
	}
}
