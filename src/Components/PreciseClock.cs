namespace Components
{
	/// <summary>
	/// 时钟分析器
	/// </summary>
	public class PreciseClock
	{
		/// <summary>
		/// 秒表
		/// </summary>
		private readonly System.Diagnostics.Stopwatch stopwatch;
		/// <summary>
		/// 开始时刻
		/// </summary>
		private long startOffset;
		/// <summary>
		/// 是否暂停
		/// </summary>
		private bool isPaused;
		/// <summary>
		/// 累计暂停时间
		/// </summary>
		private long pausedTicks;
		/// <summary>
		/// 暂停开始时刻
		/// </summary>
		private long pauseStart;
		
		/// <summary>
		/// 构造
		/// </summary>
		public PreciseClock()
		{
			stopwatch = new System.Diagnostics.Stopwatch();
			isPaused = false;
			pausedTicks = 0;
			startOffset = 0;
		}

		/// <summary>
		/// 获取时钟频率
		/// </summary>
		public long Frequency
		{
			get
			{
				return System.Diagnostics.Stopwatch.Frequency;
			}
		}
		
		/// <summary>
		/// 获取持续时间
		/// </summary>
		public long ElapsedTicks
		{
			get
			{
				if( isPaused )
				{
					// While paused, the time is frozen at the moment of the pause, less any
					// earlier paused spans.
					return pauseStart - pausedTicks - startOffset;
				}
				return stopwatch.ElapsedTicks - pausedTicks - startOffset;
			}
		}
		
		/// <summary>
		/// 获取持续时间（秒）
		/// </summary>
		public float ElapsedSeconds
		{
			get
			{
				return (float)ElapsedTicks / (float)System.Diagnostics.Stopwatch.Frequency;
			}
		}
		
		/// <summary>
		/// 获取持续时间（毫秒）
		/// </summary>
		public long ElapsedMilliseconds
		{
			get
			{
				// Multiplying before dividing keeps sub-second precision, though very long runs
				// could overflow the long.
				return ElapsedTicks * 1000L / System.Diagnostics.Stopwatch.Frequency;
			}
		}

		/// <summary>
		/// 启动
		/// </summary>
		public void Restart()
		{
			stopwatch.Reset();
			stopwatch.Start();
			// The stopwatch reading just after the restart is subtracted, so elapsed time begins
			// near zero.
			startOffset = stopwatch.ElapsedTicks;
			isPaused = false;
			pausedTicks = 0;
			return;
		}
		
		/// <summary>
		/// 暂停
		/// </summary>
		public void Pause()
		{
			if( !isPaused )
			{
				isPaused = true;
				pauseStart = stopwatch.ElapsedTicks;
				stopwatch.Stop();
			}
			return;
		}
		
		/// <summary>
		/// 继续
		/// </summary>
		public void Resume()
		{
			if( isPaused )
			{
				isPaused = false;
				// The length of this pause is added to the total, so paused time is never counted
				// as elapsed time.
				pausedTicks +=  stopwatch.ElapsedTicks - pauseStart;
				stopwatch.Start();
			}
			return;
		}
	}
}
