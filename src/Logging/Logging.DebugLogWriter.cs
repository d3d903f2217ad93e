/*
 * Writes each log message to the Unity console with Debug.Log; Dispose does nothing.
 */
using UnityEngine;
using App.Logging2;
namespace Logging {
	public class DebugLogWriter : ILogWriter, System.IDisposable {
		public DebugLogWriter() {
		}
		
		public void Write(object message)
		{
			Debug.Log(message);
		}
		
		public void Dispose()
		{
		}
	}
}
