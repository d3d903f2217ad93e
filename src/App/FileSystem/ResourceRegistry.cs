/*
 * Maps URI schemes to lists of file-system handlers through one shared instance. Several handlers
 * can be registered per scheme and are kept in registration order. Lookups by URI first extract
 * the scheme with GetScheme. DisposeAll disposes every registered handler but leaves the entries
 * in the map.
 */
using System;
using System.Collections.Generic;
using db;

namespace App.FileSystem
{
	public class ResourceRegistry
	{
		protected Dictionary<string, List<IFileSystem>> handlers;

		public static readonly ResourceRegistry Instance;

		protected ResourceRegistry()
		{
			this.handlers = new Dictionary<string, List<IFileSystem>>();
		}

		public bool RegisterHandler(string scheme, IFileSystem handler)
		{
			if (handler == null)
			{
				return false;
			}
			List<IFileSystem> list = null;
			if (!this.handlers.TryGetValue(scheme, out list))
			{
				list = new List<IFileSystem>();
				this.handlers.Add(scheme, list);
			}
			// Duplicates are not checked, so the same handler can appear twice in a list.
			list.Add(handler);
			return true;
		}

		public bool RemoveHandlers(string scheme)
		{
			return this.handlers.Remove(scheme);
		}

		public List<IFileSystem> FindHandlers(string scheme)
		{
			List<IFileSystem> result = null;
			if (!this.handlers.TryGetValue(scheme, out result))
			{
				return null;
			}
			return result;
		}

		public string GetScheme(string uri)
		{
			if (string.IsNullOrEmpty(uri))
			{
				return string.Empty;
			}
			// For example, "data:file" has its colon at index 4 and yields "data". A one-letter
			// prefix such as "c:\x" is treated as a drive path and maps to a fixed table string,
			// and so does a URI with no colon or one that starts with a colon.
			int index = uri.IndexOf(':');
			if (index > 0)
			{
				if (index == 1 && char.IsLetter(uri[0]))
				{
					return StringTable.Get(44390);
				}
				return uri.Substring(0, index);
			}
			else
			{
				return StringTable.Get(44402);
			}
		}

		public List<IFileSystem> FindHandlersForUri(string uri)
		{
			if (string.IsNullOrEmpty(uri))
			{
				return null;
			}
			string text = this.GetScheme(uri);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			return this.FindHandlers(text);
		}

		public void DisposeAll()
		{
			foreach (KeyValuePair<string, List<IFileSystem>> current in this.handlers)
			{
				foreach (IFileSystem handler in current.Value)
				{
					handler.Dispose();
				}
			}
		}

		static ResourceRegistry()
		{
			ResourceRegistry.Instance = new ResourceRegistry();
		}
	}
}
