/*
 * Shared front for one ResourceLoader: until a loader is set, each load call returns null instead
 * of forwarding.
 */
using System.IO;
using UnityEngine;

namespace Core2
{
	public class SurfaceManager
	{
		protected ResourceLoader loader;
		public static SurfaceManager Instance;

		protected SurfaceManager()
		{
		}

		public void SetLoader(ResourceLoader newLoader)
		{
			// Only the first non-null loader is kept; later calls are ignored once a loader
			// exists.
			if(this.loader != null)
			{
				return;
			}
			this.loader = newLoader;
		}

		public Interpolator Load(string path)
		{
			if(this.loader == null)
			{
				return null;
			}
			return this.loader.Load(path);
		}

		public Interpolator Load(System.IO.Stream stream)
		{
			if(this.loader == null)
			{
				return null;
			}
			return this.loader.Load(stream);
		}

		public ContextBase LoadAt(int first, int second)
		{
			if(this.loader == null)
			{
				return null;
			}
			return this.loader.LoadAt(first, second);
		}

		static SurfaceManager()
		{
			SurfaceManager.Instance = new SurfaceManager();
		}
	}
}
