/*
 * Runs delayed callbacks through one shared instance. The Schedule overloads take a pooled
 * ScheduledAction, set the callback, up to three arguments and an optional delay, and append it to
 * the queue. Update subtracts the elapsed time from each queued action; once the time reaches zero
 * or less it invokes the action, removes it, disposes it and returns it to the pool. Overloads
 * without a delay set no time, and a new action starts at zero while a recycled one holds zero or
 * less, so these run on the next Update.
 */
using System;
using System.Collections.Generic;
using Enumerators;

namespace Components
{
	public class ActionScheduler
	{
		protected readonly LinkedList<ScheduledAction> actions;

		protected ObjectPool<ScheduledAction> actionPool;

		public static readonly ActionScheduler Instance;

		protected ActionScheduler()
		{
			this.actions = new LinkedList<ScheduledAction>();
			this.actionPool = new ObjectPool<ScheduledAction>(2);
		}

		public void Clear()
		{
			// Queued actions are reset and dropped, not returned to the pool.
			this.actionPool.Dispose();
			foreach (ScheduledAction current in this.actions)
			{
				current.Reset();
			}
			this.actions.Clear();
		}

		public void Update(float deltaTime)
		{
			LinkedListNode<ScheduledAction> node = this.actions.First;
			// Only actions already queued when Update starts are visited, because the walk stops
			// after the node that was last; actions scheduled by callbacks wait for the next
			// Update.
			LinkedListNode<ScheduledAction> last = this.actions.Last;
			while (node != null)
			{
				if (node == last.Next)
				{
					return;
				}
				ScheduledAction value = node.Value;
				// The next node is read before the callback runs, so removing the current node
				// does not break the walk.
				node = node.Next;
				// Example: an action with delay 0.5 updated with 0.2 each call reaches 0.1 after
				// two calls and fires on the third, at -0.1.
				value.SetRemainingTime(value.GetRemainingTime() - deltaTime);
				if (value.GetRemainingTime() <= 0f)
				{
					value.Invoke();
					this.actions.Remove(value);
					value.Dispose();
					this.actionPool.Return(value);
				}
			}
		}

		public void Schedule(ScheduledAction scheduled)
		{
			// A caller-built action is appended as it is, without the pool, but once it fires it
			// is still returned to the pool.
			this.actions.AddLast(scheduled);
		}

		public ScheduledAction Schedule(float delay, object arg1, object arg2, object arg3, Action<object, object, object> action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetThreeArgAction(action);
			scheduled.SetArg1(arg1);
			scheduled.SetArg2(arg2);
			scheduled.SetArg3(arg3);
			scheduled.SetRemainingTime(delay);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(object arg1, object arg2, object arg3, Action<object, object, object> action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetThreeArgAction(action);
			scheduled.SetArg1(arg1);
			scheduled.SetArg2(arg2);
			scheduled.SetArg3(arg3);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(float delay, object arg1, object arg2, Action<object, object> action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetTwoArgAction(action);
			scheduled.SetArg1(arg1);
			scheduled.SetArg2(arg2);
			scheduled.SetRemainingTime(delay);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(object arg1, object arg2, Action<object, object> action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetTwoArgAction(action);
			scheduled.SetArg1(arg1);
			scheduled.SetArg2(arg2);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(float delay, object arg1, Action<object> action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetOneArgAction(action);
			scheduled.SetArg1(arg1);
			scheduled.SetRemainingTime(delay);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(object arg1, Action<object> action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetOneArgAction(action);
			scheduled.SetArg1(arg1);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(float delay, Action action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetNoArgAction(action);
			scheduled.SetRemainingTime(delay);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		public ScheduledAction Schedule(Action action)
		{
			ScheduledAction scheduled = this.actionPool.Take();
			scheduled.SetNoArgAction(action);
			this.actions.AddLast(scheduled);
			return scheduled;
		}

		static ActionScheduler()
		{
			ActionScheduler.Instance = new ActionScheduler();
		}
	}
}
