/*
 * Moves the shared pointer in a straight line from its position at construction to a target, one
 * scheduled task step at a time.
 */
using Components;
using Geometry;
using Input;
namespace Camera.Motion {
	public class MoveRoutine
	{
		protected Vector22 start;
		
		protected Vector22 end;
		
		protected float progress;
		protected float inverseDuration;
		
		public MoveRoutine(Vector22 target, float duration) {
			start = target;
			end = (Vector22) ModuleHost.Instance.GetCurrentState();
			inverseDuration = 1f / duration;
		}
		
		public bool Step(float deltaTime)
		{
			bool running = true;
			progress += deltaTime * inverseDuration;
			if (progress >= 1f)
			{
				progress = 1f;
				running = false;
			}
			// start holds the target and end holds the pointer's starting point. For example,
			// duration 0.5 with 0.25 s steps gives progress 0.5 then 1.0, and that second step
			// returns false.
			ModuleHost.Instance.SetCurrentState((Point) Vector22.Lerp(end, start, progress));
			return running;
		}
		
		public static bool StepRoutine(ScheduledTask task, float deltaTime)
		{
			MoveRoutine routine = task.GetTag() as MoveRoutine;
			if (routine == null)
			{
				return false;
			}
			return routine.Step(deltaTime);
		}
		
		public static ScheduledTask Create(Vector22 target, float duration)
		{
			return TaskScheduler.Instance.Schedule(new UpdateHandler(MoveRoutine.StepRoutine), new MoveRoutine(target, duration));
		}
	}
}
