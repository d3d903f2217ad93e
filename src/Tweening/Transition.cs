using System;

namespace Tweening
{
	/// <summary>
	/// 控制流
	/// </summary>
	public class Transition : Components.IResettable, System.IDisposable
	{
		/// <summary>
		/// Instances serve as both handle and payload for their events, so handlers can read
		/// CurrentValue and EndValue from the argument.
		/// </summary>
		public delegate void TransitionHandler( Transition theFlow );
		protected float endValue;
		//结束值
		
		protected float currentValue;
		//当前值
		protected float duration;
		//持续时间
		protected float stepRate;
		//持续时间的倒数（优化用变量）
		protected bool isRunning;
		//是否启动
		protected bool isForward;
		//是否正向
		protected TransitionHandler startHandler;
		protected TransitionHandler stopHandler;
		//结束
		protected TransitionHandler changeHandler;
		//值改变

		/// <summary>
		/// 获取或设置持续时间
		/// </summary>
		public float Duration
		{
			get
			{
				return duration;
			}
			set
			{
				duration = value;
				// Zero duration falls back to a rate of 1, so Advance moves by the raw delta
				// instead of dividing by zero.
				if( !duration.Equals( 0f ) )
				{
					stepRate = 1f / duration;
				}
				else
				{
					stepRate = 1f;
				}
			}
		}

		/// <summary>
		/// 获取或设置流值
		/// </summary>
		public float CurrentValue
		{
			get
			{
				return currentValue;
			}
			set
			{
				SetCurrentValue( value );
			}
		}
		
		/// <summary>
		/// 获取或设置流的结束值
		/// </summary>
		public float EndValue
		{
			get
			{
				return endValue;
			}
			set
			{
				SetEndValue( value );
			}
		}

		/// <summary>
		/// 流启动事件
		/// </summary>
		public event TransitionHandler Started
		{
			add
			{
				// Removing before adding keeps each handler subscribed at most once, however many
				// times it is added.
				startHandler -= value;
				startHandler += value;
			}
			remove
			{
				startHandler -= value;
			}
		}
		
		/// <summary>
		/// 流值改变事件
		/// </summary>
		public event TransitionHandler Changed
		{
			add
			{
				changeHandler -= value;
				changeHandler += value;
			}
			remove
			{
				changeHandler -= value;
			}
		}
		
		/// <summary>
		/// 流结束事件
		/// </summary>
		public event TransitionHandler Stopped
		{
			add
			{
				stopHandler -= value;
				stopHandler += value;
			}
			remove
			{
				stopHandler -= value;
			}
		}
		
		/// <summary>
		/// 流启动
		/// </summary>
		/// <returns>无</returns>
		protected virtual void OnStart()
		{
			isRunning = true;
			if( startHandler != null )
			{
				startHandler( this );
			}
			return;
		}
		
		/// <summary>
		/// 流值改变
		/// </summary>
		/// <returns>无</returns>
		protected virtual void OnChange()
		{
			if( changeHandler != null )
			{
				changeHandler( this );
			}
			return;
		}
		
		/// <summary>
		/// 流结束
		/// </summary>
		/// <returns>无</returns>
		protected virtual void OnStop()
		{
			isRunning = false;
			if( stopHandler != null )
			{
				stopHandler( this );
			}
			return;
		}
		
		/// <summary>
		/// 销毁
		/// </summary>
		/// <returns>无</returns>
		public void Dispose()
		{
			startHandler = null;
			stopHandler = null;
			changeHandler = null;
			return;
		}

		/// <summary>
		/// 初始化
		/// </summary>
		/// <returns>无</returns>
		public void Initialize()
		{
			currentValue = 0f;
			endValue = 0f;
			// Initialize writes the fields directly, keeping stepRate at 1 to match duration 1.
			stepRate = 1f;
			duration = 1f;
			isRunning = false;
			isForward = true;
		}
		
		/// <summary>
		/// 重置
		/// </summary>
		/// <returns>无</returns>
		public void Reset()
		{
			// Handlers are dropped before the values reset, so Reset raises no events.
			Dispose();
			Initialize();
		}
		
		/// <summary>
		/// 使用持续时间，开始数值渐变到结束数值
		/// </summary>
		/// <param name="a">数值</param>
		/// <returns>无</returns>
		public void SetEndValue( float a )
		{
			if( !endValue.Equals( a ) )
			{
				endValue = a;
				if( !endValue.Equals( currentValue ) )
				{
					// The direction is fixed when the target changes; Advance then only moves
					// toward the target and never turns back.
					isForward = endValue > currentValue;
					OnStart();
				}
				else if( isRunning )
				{
					// A target equal to the current value ends a running transition without any
					// further change events.
					OnStop();
				}
			}
			return;
		}
		
		/// <summary>
		/// 设置变量值
		/// </summary>
		/// <param name="a">数值</param>
		/// <returns>无</returns>
		public void SetCurrentValue( float a )
		{
			if( !currentValue.Equals( a ) )
			{
				currentValue = a;
				OnChange();
				// Setting the value by hand cancels any running transition, after Changed has
				// fired.
				if( isRunning )
				{
					OnStop();
				}
			}
			return;
		}
		
		/// <summary>
		/// 刷新到结束值
		/// </summary>
		/// <returns>无</returns>
		public void SnapToTarget()
		{
			SetCurrentValue( endValue );
		}
		
		/// <summary>
		/// 刷新到0
		/// </summary>
		/// <returns>无</returns>
		public void SnapToZero()
		{
			SetCurrentValue( 0f );
		}
		
		/// <summary>
		/// 刷新到1
		/// </summary>
		/// <returns>无</returns>
		public void SnapToOne()
		{
			SetCurrentValue( 1f );
		}
		
		/// <summary>
		/// 更新时间
		/// </summary>
		/// <param name="a">时间增量</param>
		/// <returns>无</returns>
		public void Advance( float a )
		{
			if( !isRunning )
			{
				return;
			}
			
			//增量
			if( isForward )
			{
				// The step can overshoot the target by up to one step; the value is clamped only
				// on the following call, which also raises Stopped. Example: rate 0.5, value 0.9
				// toward 1, delta 1 gives 1.4, then the next call snaps it to 1.
				if( currentValue < endValue )
				{
					currentValue += a * stepRate;
					OnChange();
				}
				else
				{
					currentValue = endValue;
					OnChange();
					OnStop();
				}
			}
			else
			{
				if( currentValue > endValue )
				{
					currentValue -= a * stepRate;
					OnChange();
				}
				else
				{
					currentValue = endValue;
					OnChange();
					OnStop();
				}
			}
		}
	}
}
