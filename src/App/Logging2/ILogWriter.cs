using System;

namespace App.Logging2
{
	/// <summary>
	/// A log target that LogSinkRegistry holds under a name.
	/// </summary>
	public interface ILogWriter : IDisposable
	{
		void Write(object message);
	}
}
