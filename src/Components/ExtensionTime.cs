/*
 * Two timers and a set of interpolation helpers. Tween counts Distance values and Fader counts
 * plain floats, but both run the same cycle. Play or PlayFrom arms the timer and fires Started,
 * Began and TimeChanged. The caller then feeds elapsed time through Update, which raises Updated
 * and TimeChanged until the duration is reached, and then either wraps to a new pass or fires
 * Ended and Stopped. Pause, Continue, Stop, Complete and Rewind change the same isPlaying,
 * isPaused, elapsed and overflow fields that Update reads. EasingMath holds linear interpolation
 * and Bernstein curve polynomials that run from 0 at t = 0 to 1 at t = 1.
 */
using System;

namespace Components
{
	/// <summary>
	/// Timer over Distance values; progress is elapsed divided by duration as a float, so it runs
	/// from 0 to 1 during a pass.
	/// </summary>
	public class Tween : IDisposable , IResettable
	{
		protected Distance elapsed;
		protected Distance duration;
		/// <summary>
		/// Part of elapsed past duration at the end of a pass; it is carried into the next pass
		/// when looping, left set after a non-looping finish so GetOverflow can read it, and
		/// cleared by OnStart, Complete and Rewind.
		/// </summary>
		protected Distance overflow;
		protected float progress;
		protected bool isPlaying;
		protected bool isPaused;
		protected bool loop;

		protected TweenEventHandler startedHandler;
		protected TweenEventHandler stoppedHandler;
		protected TweenEventHandler beganHandler;
		protected TweenEventHandler endedHandler;
		protected TweenEventHandler updatedHandler;
		protected TweenEventHandler timeHandler;
		protected TweenEventHandler pausedHandler;
		protected TweenEventHandler resumedHandler;

		/// <summary>
		/// Expose is virtual and called here, so a subclass override runs before the subclass
		/// constructor body.
		/// </summary>
		public Tween()
		{
			Expose();
		}

		public Distance GetElapsed()
		{
			return elapsed;
		}

		public Distance GetDuration()
		{
			return duration;
		}

		public void SetDuration( Distance a )
		{
			duration = a;
		}

		public bool GetIsPlaying()
		{
			return isPlaying;
		}

		public bool GetIsPaused()
		{
			return isPaused;
		}

		/// <summary>
		/// Pause sets isPaused only on a playing timer, and Stop resumes before stopping.
		/// </summary>
		public bool IsActive()
		{
			return isPlaying || isPaused;
		}

		public bool GetLoop()
		{
			return loop;
		}

		public void SetLoop( bool a )
		{
			loop = a;
		}

		public event TweenEventHandler Started
		{
			add
			{
				// Removing before adding keeps each handler subscribed at most once, so
				// subscribing twice still gives one call per event; every event below uses the
				// same pattern.
				startedHandler -= value;
				startedHandler += value;
			}
			remove
			{
				startedHandler -= value;
			}
		}

		public event TweenEventHandler Stopped
		{
			add
			{
				stoppedHandler -= value;
				stoppedHandler += value;
			}
			remove
			{
				stoppedHandler -= value;
			}
		}

		public event TweenEventHandler Began
		{
			add
			{
				beganHandler -= value;
				beganHandler += value;
			}
			remove
			{
				beganHandler -= value;
			}
		}

		public event TweenEventHandler Ended
		{
			add
			{
				endedHandler -= value;
				endedHandler += value;
			}
			remove
			{
				endedHandler -= value;
			}
		}

		public event TweenEventHandler Updated
		{
			add
			{
				updatedHandler -= value;
				updatedHandler += value;
			}
			remove
			{
				updatedHandler -= value;
			}
		}

		public event TweenEventHandler TimeChanged
		{
			add
			{
				timeHandler -= value;
				timeHandler += value;
			}
			remove
			{
				timeHandler -= value;
			}
		}

		public event TweenEventHandler Paused
		{
			add
			{
				pausedHandler -= value;
				pausedHandler += value;
			}
			remove
			{
				pausedHandler -= value;
			}
		}

		public event TweenEventHandler Resumed
		{
			add
			{
				resumedHandler -= value;
				resumedHandler += value;
			}
			remove
			{
				resumedHandler -= value;
			}
		}

		public float GetProgress()
		{
			return progress;
		}

		public Distance GetOverflow()
		{
			return overflow;
		}

		/// <summary>
		/// Restores the idle state: not playing, not looping, and zero duration, elapsed, overflow
		/// and progress. Handlers stay in place; Reset clears them first through Dispose.
		/// </summary>
		public virtual void Expose()
		{
			isPlaying = false;
			isPaused = false;
			loop = false;
			duration = Distance.Zero;
			elapsed = Distance.Zero;
			overflow = Distance.Zero;
			progress = 0.0f;
		}

		/// <summary>
		/// Example with duration 1, elapsed 0.8 and a 0.5: elapsed becomes 1.3, overflow 0.3, and
		/// elapsed is clamped to 1. When looping, Ended fires at 1 and Began at 0, then elapsed
		/// becomes 0.3 and Updated reports progress 0.3. Otherwise Updated reports progress 1, then
		/// Ended and Stopped fire.
		/// </summary>
		public virtual void Update( Distance a )
		{
			if( !isPlaying || isPaused )
			{
				return;
			}
			elapsed += a;
			if( elapsed < duration )
			{
				OnUpdate();
				OnTime();
				return;
			}
			else
			{
				overflow = elapsed - duration;
				elapsed = duration;
			}
			// elapsed is zeroed before OnBegin so Began handlers see the start of the new pass.
			// The overflow then moves into elapsed in one step, so an overflow longer than the
			// duration ends the following pass on the next Update.
			if( loop )
			{
				OnEnd();
				elapsed = Distance.Zero;
				OnBegin();
				elapsed = overflow;
				overflow = Distance.Zero;
				OnUpdate();
				OnTime();
			}
			else
			{
				// Progress is reported as exactly 1 before Ended because elapsed was clamped to
				// duration.
				OnUpdate();
				OnTime();
				OnEnd();
				OnStop();
			}
		}

		public virtual void OnUpdate()
		{
			// Play and PlayFrom only start with a duration above zero, which keeps this division
			// defined while playing.
			progress = ( elapsed / duration ).ToSingle();
			if( updatedHandler != null )
			{
				updatedHandler( this );
			}
		}

		public virtual void OnTime()
		{
			if( timeHandler != null )
			{
				timeHandler( this );
			}
		}

		/// <summary>
		/// Derives the starting progress from elapsed, so callers set elapsed first; PlayFrom
		/// relies on this to start part-way through.
		/// </summary>
		public virtual void OnStart()
		{
			isPlaying = true;
			isPaused = false;
			overflow = Distance.Zero;
			progress = ( float ) ( elapsed / duration );
			if( startedHandler != null )
			{
				startedHandler( this );
			}
		}

		public virtual void OnStop()
		{
			isPlaying = false;
			if( stoppedHandler != null )
			{
				stoppedHandler( this );
			}
		}

		public virtual void OnBegin()
		{
			progress = 0.0f;
			if( beganHandler != null )
			{
				beganHandler( this );
			}
		}

		public virtual void OnEnd()
		{
			progress = 1.0f;
			if( endedHandler != null )
			{
				endedHandler( this );
			}
		}

		public void UpdateBySeconds( float a )
		{
			Update( ( Distance ) a );
		}

		public void Dispose()
		{
			startedHandler = null;
			stoppedHandler = null;
			beganHandler = null;
			endedHandler = null;
			updatedHandler = null;
			pausedHandler = null;
			resumedHandler = null;
			timeHandler = null;
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		/// <summary>
		/// Refuses to start without a positive duration and leaves state untouched in that case. It
		/// always starts at zero and fires Started, Began and TimeChanged in that order.
		/// </summary>
		public bool Play()
		{
			if( duration <= Distance.Zero )
			{
				return false;
			}
			elapsed = Distance.Zero;
			OnStart();
			OnBegin();
			OnTime();
			return true;
		}

		/// <summary>
		/// A non-positive a keeps the current duration instead of replacing it, so
		/// Play(Distance.Zero) behaves like Play().
		/// </summary>
		public bool Play( Distance a )
		{
			if( a > Distance.Zero )
			{
				duration = a;
			}
			if( duration <= Distance.Zero )
			{
				return false;
			}
			elapsed = Distance.Zero;
			OnStart();
			OnBegin();
			OnTime();
			return true;
		}

		/// <summary>
		/// a is the duration, ignored when not positive, and b is the starting elapsed time, which
		/// must be below the duration. Began fires only when b is exactly zero. Example: duration 2
		/// and b 0.5 start at progress 0.25 with Started and TimeChanged only.
		/// </summary>
		public bool PlayFrom( Distance a , Distance b )
		{
			if( a > Distance.Zero )
			{
				duration = a;
			}
			if( duration <= Distance.Zero || b >= duration )
			{
				return false;
			}
			elapsed = b;
			OnStart();
			if( b == Distance.Zero )
			{
				OnBegin();
			}
			OnTime();
			return true;
		}

		public void Stop()
		{
			if( !isPlaying )
			{
				return;
			}
			// A paused timer is resumed first, so Resumed fires before Stopped and isPaused is
			// cleared.
			if( isPaused )
			{
				Continue();
			}
			OnStop();
		}

		public void Pause()
		{
			if( isPaused || !isPlaying )
			{
				return;
			}
			isPaused = true;
			if( pausedHandler != null )
			{
				pausedHandler( this );
			}
		}

		public virtual void Continue()
		{
			if( !isPlaying || !isPaused )
			{
				return;
			}
			isPaused = false;
			if( resumedHandler != null )
			{
				resumedHandler( this );
			}
		}

		/// <summary>
		/// Moves elapsed without the playing check or the end-of-pass handling in Update, and
		/// without recomputing progress; only TimeChanged fires.
		/// </summary>
		public void Advance( Distance a )
		{
			elapsed += a;
			OnTime();
		}

		/// <summary>
		/// Stops first when active, so Stopped fires before elapsed jumps to the duration. Ended
		/// does not fire and progress is not recomputed.
		/// </summary>
		public void Complete()
		{
			if( IsActive() )
			{
				Stop();
			}
			elapsed = duration;
			overflow = Distance.Zero;
			OnTime();
		}

		/// <summary>
		/// Same as Complete but jumps to zero; Began does not fire.
		/// </summary>
		public void Rewind()
		{
			if( IsActive() )
			{
				Stop();
			}
			elapsed = Distance.Zero;
			overflow = Distance.Zero;
			OnTime();
		}
	}

	/// <summary>
	/// Same cycle as Tween over floats, with 1/duration cached so that progress is a
	/// multiplication.
	/// </summary>
	public class Fader : IDisposable , IResettable
	{
		/// <summary>
		/// Equals the threshold PlayFrom uses to treat a start time as zero.
		/// </summary>
		public const float Epsilon = 0.001f;

		protected float elapsed;
		protected float duration;
		protected float overflow;
		protected float progress;
		/// <summary>
		/// Stays 1 while duration is zero, so progress is then elapsed itself.
		/// </summary>
		protected float inverseDuration = 1f;
		protected bool isPlaying;
		protected bool isPaused;
		protected bool loop;

		protected FaderHandler startedHandler;
		protected FaderHandler stoppedHandler;
		protected FaderHandler beganHandler;
		protected FaderHandler endedHandler;
		protected FaderHandler updatedHandler;
		protected FaderHandler timeHandler;
		protected FaderHandler pausedHandler;
		protected FaderHandler resumedHandler;

		public Fader()
		{
			Expose();
		}

		public float GetElapsed()
		{
			return elapsed;
		}

		public float GetDuration()
		{
			return duration;
		}

		/// <summary>
		/// Recomputes the cached inverse only when the value changes. Example: duration 4 gives an
		/// inverse of 0.25, so elapsed 1 yields progress 0.25.
		/// </summary>
		public void SetDuration( float a )
		{
			if( !duration.Equals( a ) )
			{
				duration = a;
				if( !duration.Equals( 0f ) )
				{
					inverseDuration = 1f / duration;
				}
				else
				{
					inverseDuration = 1f;
				}
			}
		}

		public bool GetIsPlaying()
		{
			return isPlaying;
		}

		public bool GetIsPaused()
		{
			return isPaused;
		}

		public bool IsActive()
		{
			return isPlaying || isPaused;
		}

		public bool GetLoop()
		{
			return loop;
		}

		public void SetLoop( bool a )
		{
			loop = a;
		}

		public event FaderHandler Started
		{
			add
			{
				startedHandler -= value;
				startedHandler += value;
			}
			remove
			{
				startedHandler -= value;
			}
		}

		public event FaderHandler Stopped
		{
			add
			{
				stoppedHandler -= value;
				stoppedHandler += value;
			}
			remove
			{
				stoppedHandler -= value;
			}
		}

		public event FaderHandler Began
		{
			add
			{
				beganHandler -= value;
				beganHandler += value;
			}
			remove
			{
				beganHandler -= value;
			}
		}

		public event FaderHandler Ended
		{
			add
			{
				endedHandler -= value;
				endedHandler += value;
			}
			remove
			{
				endedHandler -= value;
			}
		}

		public event FaderHandler Updated
		{
			add
			{
				updatedHandler -= value;
				updatedHandler += value;
			}
			remove
			{
				updatedHandler -= value;
			}
		}

		public event FaderHandler TimeChanged
		{
			add
			{
				timeHandler -= value;
				timeHandler += value;
			}
			remove
			{
				timeHandler -= value;
			}
		}

		public event FaderHandler Paused
		{
			add
			{
				pausedHandler -= value;
				pausedHandler += value;
			}
			remove
			{
				pausedHandler -= value;
			}
		}

		public event FaderHandler Resumed
		{
			add
			{
				resumedHandler -= value;
				resumedHandler += value;
			}
			remove
			{
				resumedHandler -= value;
			}
		}

		public float GetProgress()
		{
			return progress;
		}

		public float GetOverflow()
		{
			return overflow;
		}

		public virtual void Expose()
		{
			isPlaying = false;
			isPaused = false;
			loop = false;
			duration = 0.0f;
			elapsed = 0.0f;
			overflow = 0.0f;
			progress = 0.0f;
			inverseDuration = 1.0f;
		}

		public virtual void Update( float a )
		{
			if( !isPlaying || isPaused )
			{
				return;
			}
			elapsed += a;
			if( elapsed < duration )
			{
				OnUpdate();
				OnTime();
				return;
			}
			else
			{
				overflow = elapsed - duration;
				elapsed = duration;
			}
			if( loop )
			{
				progress = 1f;
				OnEnd();
				elapsed = 0f;
				progress = 0f;
				OnBegin();
				elapsed = overflow;
				overflow = 0f;
				OnUpdate();
				OnTime();
			}
			else
			{
				OnUpdate();
				OnTime();
				progress = 1f;
				OnEnd();
				OnStop();
			}
		}

		public virtual void OnUpdate()
		{
			progress = elapsed * inverseDuration;
			if( updatedHandler != null )
			{
				updatedHandler( this );
			}
		}

		public virtual void OnTime()
		{
			if( timeHandler != null )
			{
				timeHandler( this );
			}
		}

		public virtual void OnStart()
		{
			isPlaying = true;
			isPaused = false;
			overflow = 0.0f;
			progress = elapsed * inverseDuration;
			if( startedHandler != null )
			{
				startedHandler( this );
			}
		}

		public virtual void OnStop()
		{
			isPlaying = false;
			if( stoppedHandler != null )
			{
				stoppedHandler( this );
			}
		}

		public virtual void OnBegin()
		{
			progress = 0.0f;
			if( beganHandler != null )
			{
				beganHandler( this );
			}
		}

		public virtual void OnEnd()
		{
			progress = 1.0f;
			if( endedHandler != null )
			{
				endedHandler( this );
			}
		}

		public void Dispose()
		{
			startedHandler = null;
			stoppedHandler = null;
			beganHandler = null;
			endedHandler = null;
			updatedHandler = null;
			pausedHandler = null;
			resumedHandler = null;
			timeHandler = null;
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		public bool Play()
		{
			if( duration <= 0f )
			{
				return false;
			}
			elapsed = 0f;
			OnStart();
			OnBegin();
			OnTime();
			return true;
		}

		/// <summary>
		/// Goes through SetDuration rather than the field so the cached inverse stays in step with
		/// the new duration.
		/// </summary>
		public bool Play( float a )
		{
			if( a > 0f )
			{
				SetDuration( a );
			}
			if( duration <= 0f )
			{
				return false;
			}
			elapsed = 0f;
			OnStart();
			OnBegin();
			OnTime();
			return true;
		}

		/// <summary>
		/// Unlike Tween, any start below 0.001 counts as the beginning and fires Began, so a tiny
		/// float remainder still raises it.
		/// </summary>
		public bool PlayFrom( float a , float b )
		{
			if( a > 0f )
			{
				SetDuration( a );
			}
			if( duration <= 0f || b >= duration )
			{
				return false;
			}
			elapsed = b;
			OnStart();
			if( b < 0.001f )
			{
				OnBegin();
			}
			OnTime();
			return true;
		}

		public void Stop()
		{
			if( !isPlaying )
			{
				return;
			}
			if( isPaused )
			{
				Continue();
			}
			OnStop();
		}

		public void Pause()
		{
			if( isPaused || !isPlaying )
			{
				return;
			}
			isPaused = true;
			if( pausedHandler != null )
			{
				pausedHandler( this );
			}
		}

		public virtual void Continue()
		{
			if( !isPlaying || !isPaused )
			{
				return;
			}
			isPaused = false;
			if( resumedHandler != null )
			{
				resumedHandler( this );
			}
		}

		/// <summary>
		/// Only moves elapsed: no event fires, and neither progress nor the playing state changes.
		/// </summary>
		public void Advance( float a )
		{
			elapsed += a;
		}

		public void Complete()
		{
			if( IsActive() )
			{
				Stop();
			}
			elapsed = duration;
			overflow = 0.0f;
			OnTime();
		}

		public void Rewind()
		{
			if( IsActive() )
			{
				Stop();
			}
			elapsed = 0f;
			overflow = 0f;
			OnTime();
		}

		/// <summary>
		/// Starts over from zero and plays even before a duration is set, so the duration may
		/// follow; Play refuses that case.
		/// </summary>
		public void Restart()
		{
			elapsed = 0f;
			OnStart();
			OnBegin();
			OnTime();
		}
	}

	public class EasingMath
	{
		/// <summary>
		/// Truncates toward zero after scaling, so Lerp(0, 10, 0.55) gives 5 and Lerp(10, 0, 0.55)
		/// also gives 5.
		/// </summary>
		public static int Lerp( int a , int b , float g )
		{
			return a + ( int ) ( ( ( b - a ) * g ) + float.Epsilon );
		}

		/// <summary>
		/// The difference is taken as a signed int so that b below a moves downward, and the sum
		/// wraps back into uint. Example: a 10, b 4 and g 0.5 give 10 + (-3) = 7.
		/// </summary>
		public static uint Lerp( uint a , uint b , float g )
		{
			return ( uint ) ( a + ( uint ) ( int ) ( ( int ) ( b - a ) * g + float.Epsilon ) );
		}

		public static float Lerp( float a , float b , float g )
		{
			return a + ( ( b - a ) * g );
		}

		/// <summary>
		/// Quadratic curve 2b·t(1−t) + t² with a as t and b as the middle control. Example: t 0.5
		/// and b 1 give 0.75.
		/// </summary>
		public static float QuadraticCurve( float a , float b )
		{
			return a * ( ( 2f * b * ( 1f - a ) ) + a );
		}

		/// <summary>
		/// Cubic form: 3b·t(1−t)² + 3g·t²(1−t) + t³, with a as t.
		/// </summary>
		public static float CubicCurve( float a , float b , float g )
		{
			float omt = 1f - a;
			return a * ( ( 3f * omt * ( ( omt * b ) + ( a * g ) ) ) + ( a * a ) );
		}

		/// <summary>
		/// Quartic form with a as t, where omt2 holds t² and t2omt holds t(1−t): 4b·t(1−t)³ +
		/// 6g·t²(1−t)² + 4o·t³(1−t) + t⁴.
		/// </summary>
		public static float QuarticCurve( float a , float b , float g , float o )
		{
			float omt = 1f - a;
			float omt2 = a * a;
			float t2omt = a * omt;
			return 2f * t2omt * ( ( 2f * omt * omt * b ) + ( 3f * t2omt * g ) + ( 2f * omt2 * o ) ) + ( omt2 * omt2 );
		}

		/// <summary>
		/// Quintic form: 5b·t(1−t)⁴ + 10g·t²(1−t)³ + 10o·t³(1−t)² + 5r·t⁴(1−t) + t⁵.
		/// </summary>
		public static float QuinticCurve( float a , float b , float g , float o , float r )
		{
			float omt = 1f - a;
			float t2 = a * a;
			float omt2 = omt * omt;
			return a * ( ( 5f * omt ) * ( ( omt2 * omt * b ) + ( 2f * a * omt2 * g ) + ( 2f * t2 * omt * o ) + ( t2 * a * r ) ) + ( t2 * t2 ) );
		}
	}
}
