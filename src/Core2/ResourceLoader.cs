/*
 * Abstract loader contract that SurfaceManager forwards to: it loads interpolators from a path or
 * a stream, and contexts from two integers.
 */
using System.IO;
using UnityEngine;

namespace Core2
{
	public abstract class ResourceLoader
	{
		public abstract Interpolator Load(string path);
		public abstract Interpolator Load(System.IO.Stream stream);
		public abstract ContextBase LoadAt(int first, int second);

		protected ResourceLoader()
		{
		}
	}
}
