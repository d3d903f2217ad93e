namespace Components
{
	/// <summary>
	/// 时钟
	/// </summary>
	public class FixedTimer
	{
		/// <summary>
		/// 静态时钟
		/// </summary>
		private static readonly FixedTimer defaultTimer;
		
		/// <summary>
		/// 计时器
		/// </summary>
		protected PreciseClock clock;
		/// <summary>
		/// 上一帧时间
		/// </summary>
		protected long lastTick;
		/// <summary>
		/// 每次升级的时间刻度
		/// </summary>
		protected long tickInterval;
		/// <summary>
		/// 每次步进的时间（秒）
		/// </summary>
		protected float stepSize;
		/// <summary>
		/// 更新委托
		/// </summary>
		protected TimerStepHandler updateHandler;
		/// <summary>
		/// 步进委托
		/// </summary>
		protected TimerStepHandler stepHandler;
		
		/// <summary>
		/// 构造
		/// </summary>
		public FixedTimer()
		{
			clock = new PreciseClock();
			stepSize = 0.02f;
			// Converts the step in seconds into clock ticks. Example: a 10,000,000 Hz clock with a
			// 0.02 s step gives 200,000 ticks per step.
			tickInterval = (long)((double)clock.Frequency * (double)stepSize);
		}
		
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="a">步长</param>
		public FixedTimer( float a )
		{
			clock = new PreciseClock();
			stepSize = 0.02f;
			stepSize = a;
			tickInterval = (long)((double)clock.Frequency * (double)stepSize);
		}

		/// <summary>
		/// 获取或设置步长
		/// </summary>
		public float StepSize
		{
			get
			{
				return stepSize;
			}
			set
			{
				stepSize = value;
				tickInterval = (long)( (double)clock.Frequency * (double)stepSize );
			}
		}

		/// <summary>
		/// 更新事件
		/// </summary>
		public event TimerStepHandler Updated
		{
			add
			{
				updateHandler -= value;
				updateHandler += value;
			}
			remove
			{
				updateHandler -= value;
			}
		}
		
		/// <summary>
		/// 步进事件
		/// </summary>
		public event TimerStepHandler Stepped
		{
			add
			{
				stepHandler -= value;
				stepHandler += value;
			}
			remove
			{
				stepHandler -= value;
			}
		}

		/// <summary>
		/// 启动
		/// </summary>
		public void Start()
		{
			clock.Restart();
			lastTick = clock.ElapsedTicks;
		}
		
		/// <summary>
		/// 暂停
		/// </summary>
		public void Pause()
		{
			clock.Pause();
		}
		
		/// <summary>
		/// 继续
		/// </summary>
		public void Resume()
		{
			clock.Resume();
		}
		
		/// <summary>
		/// 触发事件
		/// </summary>
		public void Update()
		{
			//当前时间
			long a = clock.ElapsedTicks;
			//间距
			long b = a - lastTick;
			//如果不够一次更新则返回
			if( b < tickInterval )
			{
				return;
			}
			//触发步进事件
			int g = (int)( b / tickInterval );
			// Several whole steps can fire in one Update when frames are long, each with the fixed
			// step size.
			for( int o = 0; o < g; o++ )
			{
				if( stepHandler != null )
				{
					stepHandler( stepSize );
				}
			}
			//新的时间
			b -= tickInterval * g;
			lastTick = a - b;
			//如果单帧没有处理完，则调整
			if( g > 10 )
			{
				tickInterval = (int)( clock.Frequency * stepSize );
			}
			//触发事件
			if( updateHandler != null )
			{
				// Updated reports the total simulated time for this call, so it is 0 is never
				// sent; when no step is due the method returns before reaching this point.
				updateHandler( (float)( stepSize * g ) );
			}
		}
		
		/// <summary>
		/// 清除委托
		/// </summary>
		public void ClearHandlers()
		{
			stepHandler = null;
			updateHandler = null;
		}

		/// <summary>
		/// 构造
		/// </summary>
		static FixedTimer()
		{
			defaultTimer = new FixedTimer();
		}
	}
}
