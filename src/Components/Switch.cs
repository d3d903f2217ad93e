using System;

namespace Components
{
	/// <summary>
	/// 开关
	/// </summary>
	public partial class Switch : IResettable, System.IDisposable
	{
		/// <summary>
		/// 改变
		/// </summary>
		/// <param name="theSwitch">开关</param>
		public delegate void SwitchHandler( Switch theSwitch );
		
		/// <summary>
		/// 活动内部
		/// </summary>
		protected Fader driver;
		/// <summary>
		/// 当前值
		/// </summary>
		protected float currentValue;
		/// <summary>
		/// 流动态
		/// </summary>
		protected TimelineState state;
		/// <summary>
		/// 接通
		/// </summary>
		protected SwitchHandler turnedOnHandler;
		/// <summary>
		/// 结束
		/// </summary>
		protected SwitchHandler finishedHandler;
		/// <summary>
		/// 值改变
		/// </summary>
		protected SwitchHandler valueChangedHandler;
		
		/// <summary>
		/// 构造
		/// </summary>
		public Switch()
		{
			driver = new Fader();
			Initialize();
		}

		/// <summary>
		/// 获取数值
		/// </summary>
		public float Value
		{
			get
			{
				return currentValue;
			}
		}
		
		/// <summary>
		/// 获取开关状态
		/// </summary>
		public TimelineState State
		{
			get
			{
				return state;
			}
		}
		
		/// <summary>
		/// 获取或设置持续时间
		/// </summary>
		public float Position
		{
			get
			{
				return driver.GetDuration();
			}
			set
			{
				driver.SetDuration( value );
			}
		}
		
		/// <summary>
		/// 接通事件
		/// </summary>
		public event SwitchHandler TurnedOn
		{
			add
			{
				turnedOnHandler -= value;
				turnedOnHandler += value;
			}
			remove
			{
				turnedOnHandler -= value;
				return;
			}
		}
		
		/// <summary>
		/// 结束事件
		/// </summary>
		public event SwitchHandler Finished
		{
			add
			{
				finishedHandler -= value;
				finishedHandler += value;
			}
			remove
			{
				finishedHandler -= value;
				return;
			}
		}
		
		/// <summary>
		/// 值改变事件
		/// </summary>
		public event SwitchHandler ValueChanged
		{
			add
			{
				valueChangedHandler -= value;
				valueChangedHandler += value;
			}
			remove
			{
				valueChangedHandler -= value;
				return;
			}
		}
		
		/// <summary>
		/// 重置
		/// </summary>
		/// <returns>无</returns>
		public void Reset()
		{
			Dispose();
			Initialize();
		}
		
		/// <summary>
		/// 销毁
		/// </summary>
		/// <returns>无</returns>
		public void Dispose()
		{
			driver.Dispose();
			turnedOnHandler = null;
			finishedHandler = null;
			valueChangedHandler = null;
			return;
		}
		
		/// <summary>
		/// 初始化
		/// </summary>
		/// <returns>无</returns>
		public void Initialize()
		{
			driver.Expose();
			driver.Began += OnDriverStarted;
			driver.TimeChanged += OnDriverChanged;
			driver.Ended += OnDriverFinished;
			currentValue = 0f;
			state = TimelineState.Off;
		}

		/// <summary>
		/// 更新时间
		/// </summary>
		/// <param name="a">时间增量</param>
		/// <returns>无</returns>
		public void Advance( float a )
		{
			driver.Update( a );
		}
		
		/// <summary>
		/// 打开开关
		/// </summary>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool TurnOn()
		{
			// With no argument, the current driver position is reused as the duration.
			return TurnOn( Position );
		}
		
		/// <summary>
		/// 打开开关
		/// </summary>
		/// <param name="a">持续时间</param>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool TurnOn( float a )
		{
			Position = a;
			//处于打开的状态
			if( state == TimelineState.On )
			{
				return false;
			}
			//计算偏差
			float b = 0f;
			if( driver.IsActive() )
			{
				//正在断开
				if( state == TimelineState.TurningOff )
				{
					driver.Stop();
					// Reversing in the middle of a fade passes the elapsed-versus-total offset, so
					// the new fade continues from the current level instead of jumping.
					b = driver.GetDuration() - driver.GetElapsed();
				}
				else
				{
					// Any other state with the driver active is treated as busy, and the request
					// is refused.
					return false;
				}
			}
			state = TimelineState.TurningOn;
			// If the driver will not start, the switch is put straight into its end state, but
			// false is still returned.
			if( !driver.PlayFrom( driver.GetDuration(), b ) )
			{
				state = TimelineState.On;
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// 关闭开关
		/// </summary>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool TurnOff()
		{
			return TurnOff( Position );
		}
		
		/// <summary>
		/// 关闭开关
		/// </summary>
		/// <param name="a">持续时间</param>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool TurnOff( float a )
		{
			Position = a;
			//处于关闭的状态
			if( state == TimelineState.Off )
			{
				return false;
			}
			//计算偏差
			float b = 0f;
			if( driver.IsActive() )
			{
				//正在接通
				if( state == TimelineState.TurningOn )
				{
					driver.Stop();
					b = driver.GetDuration() - driver.GetElapsed();
				}
				else
				{
					return false;
				}
			}
			state = TimelineState.TurningOff;
			if( !driver.PlayFrom( driver.GetDuration(), b ) )
			{
				state = TimelineState.Off;
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// 启动
		/// </summary>
		/// <param name="a">引擎器</param>
		/// <returns>无</returns>
		protected void OnDriverStarted( Fader a )
		{
			if( turnedOnHandler != null )
			{
				turnedOnHandler( this );
			}
		}
		
		/// <summary>
		/// 值改变
		/// </summary>
		/// <param name="a">引擎器</param>
		/// <returns>无</returns>
		protected void OnDriverChanged( Fader a )
		{
			float b = currentValue;
			switch( state )
			{
			case TimelineState.TurningOn:
				b = a.GetProgress();
				break;
			case TimelineState.TurningOff:
				// While turning off, the value runs from 1 down to 0 as the driver's ratio rises.
				b = 1f - a.GetProgress();
				break;
			case TimelineState.On:
				b = 1f;
				break;
			case TimelineState.Off:
				b = 0f;
				break;
			}
			if( !b.Equals( currentValue ) )
			{
				currentValue = b;
				if( valueChangedHandler != null )
				{
					valueChangedHandler( this );
				}
			}
		}
		
		/// <summary>
		/// 停止
		/// </summary>
		/// <param name="a">引擎器</param>
		/// <returns>无</returns>
		protected void OnDriverFinished( Fader a )
		{
			switch( state )
			{
			case TimelineState.TurningOn:
				state = TimelineState.On;
				// At the finish the value is forced to exactly 1 or 0 without raising
				// ValueChanged; Finished is still raised.
				currentValue = 1f;
				break;
			case TimelineState.TurningOff:
				state = TimelineState.Off;
				currentValue = 0f;
				break;
			}
			if( finishedHandler != null )
			{
				finishedHandler( this );
			}
			return;
		}
		
		/// <summary>
		/// 直接设为接通
		/// </summary>
		/// <returns>无</returns>
		public void SnapOn()
		{
			state = TimelineState.On;
			// Snapping changes only the state and the driver; currentValue keeps its old value
			// until the driver next reports a change.
			driver.Complete();
		}
		
		/// <summary>
		/// 直接设为断开
		/// </summary>
		/// <returns>无</returns>
		public void SnapOff()
		{
			state = TimelineState.Off;
			driver.Rewind();
		}
	}
}
