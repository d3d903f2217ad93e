/*
 * Keeps named log writers in one shared instance and routes messages to them by name. The static
 * Write helpers look the writer up on each call and drop the message silently when no writer is
 * registered under that name. The default helpers use a fixed name taken from the string table.
 */
using System.Collections.Generic;
using db;

namespace App.Logging2
{
	public class LogSinkRegistry
	{
		protected Dictionary<string, ILogWriter> writers;

		public static readonly LogSinkRegistry Instance;

		protected LogSinkRegistry()
		{
			this.writers = new Dictionary<string, ILogWriter>();
		}

		public void DisposeWriters()
		{
			foreach (ILogWriter current in this.writers.Values)
			{
				current.Dispose();
			}
			this.writers.Clear();
		}

		public bool AddWriter(string name, ILogWriter writer)
		{
			// The existing writer is kept; the new one is rejected and is not disposed.
			if (this.writers.ContainsKey(name))
			{
				return false;
			}
			this.writers.Add(name, writer);
			return true;
		}

		public ILogWriter GetWriter(string name)
		{
			ILogWriter result = null;
			if (!this.writers.TryGetValue(name, out result))
			{
				return null;
			}
			return result;
		}

		public bool RemoveWriter(string name)
		{
			return this.writers.Remove(name);
		}

		public static void Write(string name, object message)
		{
			ILogWriter writer = LogSinkRegistry.Instance.GetWriter(name);
			if (writer == null)
			{
				return;
			}
			writer.Write(message);
		}

		public static void WriteFormat(string name, string format, params object[] theArgs)
		{
			// The message is formatted before the lookup, even when no writer exists.
			LogSinkRegistry.Write(name, string.Format(format, theArgs));
		}

		public static void WriteToDefault(object message)
		{
			LogSinkRegistry.Write(StringTable.Get(44420), message);
		}

		public static void WriteFormatToDefault(string format, params object[] theArgs)
		{
			LogSinkRegistry.WriteFormat(StringTable.Get(44438), format, theArgs);
		}

		static LogSinkRegistry()
		{
			LogSinkRegistry.Instance = new LogSinkRegistry();
		}
	}
}
