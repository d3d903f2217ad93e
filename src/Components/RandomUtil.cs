using System;

namespace Components
{
	/// <summary>
	/// Random numbers from one shared generator.
	/// </summary>
	public static class RandomUtil
	{
		private static readonly Random generator = new Random();

		/// <summary>
		/// Both bounds are included, so NextIntBetween(0, count - 1) gives a valid index and
		/// NextIntBetween(0, 1) a coin toss. Bounds given the wrong way round are swapped.
		/// </summary>
		public static int NextIntBetween(int min, int max)
		{
			if (max < min)
			{
				int swap = min;
				min = max;
				max = swap;
			}
			return (int)(min + (long)Math.Floor(generator.NextDouble() * ((long)max - min + 1)));
		}

		/// <summary>
		/// A value from min up to max.
		/// </summary>
		public static float NextFloatBetween(float min, float max)
		{
			return min + (max - min) * (float)generator.NextDouble();
		}

		/// <summary>
		/// A value within spread on either side of center: NextFloatSpread(a, w * 0.5f) draws from
		/// a band w wide around a.
		/// </summary>
		public static float NextFloatSpread(float center, float spread)
		{
			return NextFloatBetween(center - spread, center + spread);
		}
	}
}
