/*
 * Holds one callback taking zero to three object arguments, its arguments and a remaining time,
 * for ActionScheduler to invoke. Each typed setter records an argument count, and Invoke calls
 * only the delegate that matches that count. Dispose clears the delegates and arguments,
 * ResetState clears the time and count, and Reset does both.
 */
using System;

namespace Components
{
	public class ScheduledAction : IResettable, IDisposable
	{
		protected Action noArgAction;

		protected Action<object> oneArgAction;

		protected Action<object, object> twoArgAction;

		protected Action<object, object, object> threeArgAction;

		protected object arg1;

		protected object arg2;

		protected object arg3;

		protected float remainingTime;

		/// <summary>
		/// Chooses which delegate Invoke calls; the most recent action setter sets it, so setting a
		/// second kind of action changes which one runs.
		/// </summary>
		protected int argCount;

		public ScheduledAction()
		{
			// Time and count start at zero, so a new action with no-arg semantics fires on the
			// first scheduler update.
			this.ResetState();
		}

		public Action GetNoArgAction()
		{
			return this.noArgAction;
		}

		public void SetNoArgAction(Action value)
		{
			this.noArgAction = value;
			this.argCount = 0;
		}

		public Action<object> GetOneArgAction()
		{
			return this.oneArgAction;
		}

		public void SetOneArgAction(Action<object> value)
		{
			this.oneArgAction = value;
			this.argCount = 1;
		}

		public Action<object, object> GetTwoArgAction()
		{
			return this.twoArgAction;
		}

		public void SetTwoArgAction(Action<object, object> value)
		{
			this.twoArgAction = value;
			this.argCount = 2;
		}

		public Action<object, object, object> GetThreeArgAction()
		{
			return this.threeArgAction;
		}

		public void SetThreeArgAction(Action<object, object, object> value)
		{
			this.threeArgAction = value;
			this.argCount = 3;
		}

		public object GetArg1()
		{
			return this.arg1;
		}

		public void SetArg1(object value)
		{
			this.arg1 = value;
		}

		public object GetArg2()
		{
			return this.arg2;
		}

		public void SetArg2(object value)
		{
			this.arg2 = value;
		}

		public object GetArg3()
		{
			return this.arg3;
		}

		public void SetArg3(object value)
		{
			this.arg3 = value;
		}

		public float GetRemainingTime()
		{
			return this.remainingTime;
		}

		public void SetRemainingTime(float value)
		{
			this.remainingTime = value;
		}

		public void Reset()
		{
			// Dispose leaves the time and count alone, so ResetState is needed to clear them as
			// well.
			this.Dispose();
			this.ResetState();
		}

		public void Dispose()
		{
			this.noArgAction = null;
			this.oneArgAction = null;
			this.twoArgAction = null;
			this.threeArgAction = null;
			this.arg1 = null;
			this.arg2 = null;
			this.arg3 = null;
		}

		public void ResetState()
		{
			this.remainingTime = 0f;
			this.argCount = 0;
		}

		public void Invoke()
		{
			switch (this.argCount)
			{
			// Counts outside 0 to 3 do nothing, and invoking a count whose delegate is null
			// throws.
			default:
				return;
			case 0:
				this.noArgAction();
				return;
			case 1:
				this.oneArgAction(this.arg1);
				return;
			case 2:
				this.twoArgAction(this.arg1, this.arg2);
				return;
			case 3:
				this.threeArgAction(this.arg1, this.arg2, this.arg3);
				return;
			}
		}
	}
}
