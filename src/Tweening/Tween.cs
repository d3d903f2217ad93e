using System;

namespace Tweening
{
	/// <summary>
	/// 控制流
	/// </summary>
	/// <param name="TValue">值类型参数</param>
	public class Tween<TValue> : Components.IResettable, System.IDisposable
		where TValue : struct, System.IEquatable<TValue>
	{
		/// <summary>
		/// 内插函数
		/// </summary>
		/// <param name="theBegin">开始值</param>
		/// <param name="theEnd">结束值</param>
		/// <param name="theRatio">时间比率</param>
		public delegate TValue InterpolationFunction( TValue theBegin, TValue theEnd, float theRatio );
		
		/// <summary>
		/// 活动回调
		/// </summary>
		/// <param name="theMover">流对象</param>
		public delegate void TweenHandler( Tween<TValue> theMover );
		
		/// <summary>
		/// 活动内部
		/// </summary>
		protected Components.Fader driver;
		/// <summary>
		/// 开始值
		/// </summary>
		protected TValue beginValue;
		/// <summary>
		/// 结束值
		/// </summary>
		protected TValue endValue;
		/// <summary>
		/// 当前值
		/// </summary>
		protected TValue currentValue;
		/// <summary>
		/// 内插函数
		/// </summary>
		protected InterpolationFunction interpolator;
		/// <summary>
		/// 开始
		/// </summary>
		protected TweenHandler startHandler;
		/// <summary>
		/// 停止
		/// </summary>
		protected TweenHandler stopHandler;
		/// <summary>
		/// 值改变
		/// </summary>
		protected TweenHandler changeHandler;
		/// <summary>
		/// 用户数据
		/// </summary>
		protected object tag;
		
		/// <summary>
		/// 构造
		/// </summary>
		public Tween()
		{
			driver = new Components.Fader();
			Expose();
		}
		
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="theInterpFunc">内插函数</param>
		public Tween( InterpolationFunction theInterpFunc )
		{
			driver = new Components.Fader();
			Expose();
			interpolator = theInterpFunc;
		}

		/// <summary>
		/// 获取流值
		/// </summary>
		public TValue CurrentValue
		{
			get
			{
				return currentValue;
			}
		}

		/// <summary>
		/// 获取流的起始值
		/// </summary>
		public TValue BeginValue
		{
			get
			{
				return beginValue;
			}
		}
		
		/// <summary>
		/// 获取流的结束值
		/// </summary>
		public TValue EndValue
		{
			get
			{
				return endValue;
			}
		}
		
		/// <summary>
		/// 获取流是否活动
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return driver.GetIsPlaying();
			}
		}

		/// <summary>
		/// 获取流的进度
		/// </summary>
		public float Progress
		{
			get
			{
				return driver.GetDuration();
			}
		}
		
		/// <summary>
		/// 获取或设置流的内插函数
		/// </summary>
		public InterpolationFunction Interpolator
		{
			get
			{
				return interpolator;
			}
			set
			{
				interpolator = value;
			}
		}

		/// <summary>
		/// 开始事件
		/// </summary>
		public event TweenHandler StartEvent
		{
			add
			{
				startHandler -= value;
				startHandler += value;
			}
			remove
			{
				startHandler -= value;
				return;
			}
		}
		
		/// <summary>
		/// 停止事件
		/// </summary>
		public event TweenHandler StopEvent
		{
			add
			{
				stopHandler -= value;
				stopHandler += value;
			}
			remove
			{
				stopHandler -= value;
				return;
			}
		}
		
		/// <summary>
		/// 值改变事件
		/// </summary>
		public event TweenHandler ChangeValueEvent
		{
			add
			{
				changeHandler -= value;
				changeHandler += value;
			}
			remove
			{
				changeHandler -= value;
				return;
			}
		}
		
		/// <summary>
		/// 获取或设置用户数据
		/// </summary>
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}
		
		/// <summary>
		/// 重置
		/// </summary>
		/// <returns>无</returns>
		public virtual void Reset()
		{
			Dispose();
			Expose();
		}
		
		/// <summary>
		/// 销毁
		/// </summary>
		/// <returns>无</returns>
		public virtual void Dispose()
		{
			driver.Dispose();
			startHandler = null;
			stopHandler = null;
			changeHandler = null;
			interpolator = null;
			tag = null;
			return;
		}
		
		/// <summary>
		/// 初始化
		/// </summary>
		/// <returns>无</returns>
		public virtual void Expose()
		{
			driver.Expose();
			// Expose subscribes again after Reset; it relies on Dispose having cleared the
			// driver's handlers, otherwise each Reset would stack duplicates.
			driver.Started += OnDriverStarted;
			driver.TimeChanged += OnDriverChanged;
			driver.Stopped += OnDriverFinished;
			beginValue = default( TValue );
			endValue = default( TValue );
			currentValue = default( TValue );
		}

		/// <summary>
		/// 更新时间
		/// </summary>
		/// <param name="a">时间增量</param>
		/// <returns>无</returns>
		public void Tick( float a )
		{
			driver.Update( a );
		}
		
		/// <summary>
		/// 开始
		/// </summary>
		/// <param name="a">引擎器</param>
		/// <returns>无</returns>
		private void OnDriverStarted( Components.Fader a )
		{
			if( startHandler != null )
			{
				startHandler( this );
			}
			return;
		}
		
		/// <summary>
		/// 值改变
		/// </summary>
		/// <param name="a">引擎器</param>
		/// <returns>无</returns>
		private void OnDriverChanged( Components.Fader a )
		{
			// Without an interpolator the value jumps from the begin value to the end value only
			// once the ratio reaches 1.
			float b = a.GetProgress();
			TValue c;
			if( interpolator != null )
			{
				c = interpolator( beginValue, endValue, driver.GetProgress() );
			}
			else if( b < 1f )
			{
				c = beginValue;
			}
			else
			{
				c = endValue;
			}
			// Change events fire only when the interpolated value actually differs, using the
			// TValue equality that the constraint requires.
			if( !c.Equals( currentValue ) )
			{
				currentValue = c;
				if( changeHandler != null )
				{
					changeHandler( this );
				}
			}
			return;
		}
		
		/// <summary>
		/// 结束
		/// </summary>
		/// <param name="a">引擎器</param>
		/// <returns>无</returns>
		private void OnDriverFinished( Components.Fader a )
		{
			if( stopHandler != null )
			{
				stopHandler( this );
			}
			return;
		}

		/// <summary>
		/// 使用内插函数，从指定值过渡到指定值
		/// </summary>
		/// <param name="theBegin">开始值</param>
		/// <param name="theEnd">结束值</param>
		/// <param name="a">持续时间</param>
		/// <returns>如果操作成功返回值为真，否则为假</returns>
		public bool Play( TValue theBegin, TValue theEnd, float a )
		{
			// Play refuses to start without an interpolator, although OnDriverChanged has a
			// fallback for that case.
			if( interpolator == null )
			{
				return false;
			}
			beginValue = theBegin;
			endValue = theEnd;
			if( !driver.Play( a ) )
			{
				return false;
			}
			// The begin value is published right after the driver starts, so listeners see the
			// starting point before the first tick.
			currentValue = beginValue;
			if( changeHandler != null )
			{
				changeHandler( this );
			}
			return true;
		}
		
		/// <summary>
		/// 暂停流
		/// </summary>
		/// <returns>无</returns>
		public void Pause()
		{
			driver.Stop();
		}
		
		/// <summary>
		/// 继续流
		/// </summary>
		/// <returns>无</returns>
		public void Resume()
		{
			driver.Complete();
		}
		
		/// <summary>
		/// 停止流
		/// </summary>
		/// <returns>无</returns>
		public void Stop()
		{
			driver.Rewind();
		}
	}
}
