using System.Collections.Generic;

namespace Components
{
	/// <summary>
	/// How a scheduled task ended.
	/// </summary>
	public enum UpdateResult
	{
		Completed = 0,
		Cancelled = 1,

		Success = Completed,
	}

	/// <summary>
	/// One step of a scheduled task; returns true to keep running and false when done.
	/// </summary>
	public delegate bool UpdateHandler( ScheduledTask task , float deltaTime );

	/// <summary>
	/// Raised once when a scheduled task ends.
	/// </summary>
	public delegate void CompletionHandler( ScheduledTask task , UpdateResult result );

	/// <summary>
	/// A step function that TaskScheduler calls every update from Start until it returns false or
	/// the task is cancelled. The tag carries the task's own state.
	/// </summary>
	public class ScheduledTask
	{
		protected UpdateHandler step;
		protected object tag;
		protected bool isRunning;
		protected CompletionHandler finishedHandler;

		public ScheduledTask( UpdateHandler a , object b )
		{
			step = a;
			tag = b;
		}

		public object GetTag()
		{
			return tag;
		}

		public bool IsRunning()
		{
			return isRunning;
		}

		/// <summary>
		/// The first step runs on the scheduler's next update.
		/// </summary>
		public void Start()
		{
			isRunning = true;
		}

		public event CompletionHandler Finished
		{
			add
			{
				finishedHandler -= value;
				finishedHandler += value;
			}
			remove
			{
				finishedHandler -= value;
			}
		}

		public bool Step( float deltaTime )
		{
			return step( this , deltaTime );
		}

		public void Finish( UpdateResult result )
		{
			isRunning = false;
			if( finishedHandler != null )
			{
				finishedHandler( this , result );
			}
		}
	}

	/// <summary>
	/// Runs the started tasks once per update and drops each one when it is done.
	/// </summary>
	public class TaskScheduler
	{
		public static readonly TaskScheduler Instance = new TaskScheduler();

		protected readonly List<ScheduledTask> tasks = new List<ScheduledTask>();

		protected TaskScheduler()
		{
		}

		/// <summary>
		/// The task waits until its Start is called. Without a step function nothing is scheduled
		/// and null is returned.
		/// </summary>
		public ScheduledTask Schedule( UpdateHandler a , object tag )
		{
			if( a == null )
			{
				return null;
			}
			ScheduledTask task = new ScheduledTask( a , tag );
			tasks.Add( task );
			return task;
		}

		/// <summary>
		/// Finished is raised with Cancelled; a task that already ended is left alone.
		/// </summary>
		public bool Cancel( ScheduledTask task )
		{
			if( task == null || !tasks.Remove( task ) )
			{
				return false;
			}
			task.Finish( UpdateResult.Cancelled );
			return true;
		}

		/// <summary>
		/// A task scheduled during an update waits for the next one; a task cancelled during it is
		/// not stepped again.
		/// </summary>
		public void Update( float deltaTime )
		{
			ScheduledTask[] current = tasks.ToArray();
			for( int i = 0; i < current.Length; i++ )
			{
				ScheduledTask task = current[i];
				if( !task.IsRunning() || !tasks.Contains( task ) )
				{
					continue;
				}
				if( !task.Step( deltaTime ) && tasks.Remove( task ) )
				{
					task.Finish( UpdateResult.Completed );
				}
			}
		}
	}
}
