using Core2;

namespace Effects2
{
	/// <summary>
	/// What a particle emitter receives from its particles, and the tint it lends them.
	/// </summary>
	public interface IEmitterHost
	{
		Color2 GetWorldTint();

		void HandleParticleEvent(Projectile particle, EmitterEvent kind);
	}

	/// <summary>
	/// A particle's timeline started (the particle is alive) or stopped (it expired).
	/// </summary>
	public enum EmitterEvent
	{
		Started,
		Stopped,

		Spawned = Started,
		Expired = Stopped,
	}

	/// <summary>
	/// Direction a line, circle or polygon emitter gives its particles; Default keeps the
	/// emitter's own velocity. App/Drawing's emitters store the mode as the same numbers: 0 spawns
	/// inside the circle's disk (Area) or the polygon (INSIDE), 1 and 2 along the polygon's edges
	/// one way or the other, 3 both ways at random.
	/// </summary>
	public enum EmitterMode
	{
		Default,
		Inward,
		Outward,
		Both,

		Forward = Inward,
		Backward = Outward,
		Area = Default,
		INSIDE = Default,
		PERIMETER = Inward,
		PERIMETER2 = Outward,
		CORNERS = Both,
	}

	/// <summary>
	/// The emission command a Trajectory key carries: Start and Stop switch emission on and off.
	/// </summary>
	public enum BlendMode
	{
		Normal,
		Start,
		Stop,
	}

	/// <summary>
	/// ParticleEmitter's notifications; Finished is raised once the last particle has expired
	/// after the timeline stopped, and is what its listeners read as Stopped.
	/// </summary>
	public enum NotifyKind
	{
		Started,
		Stopped,

		Finished = Stopped,
	}

	/// <summary>
	/// Effect's notifications; Stopped means every node and emitter has finished.
	/// </summary>
	public enum ActionState
	{
		Started,
		Stopped,

		Finished = Stopped,
	}

	public delegate void StateHandler(SceneNode node);

	public delegate void NotifyHandler(ParticleEmitter emitter, NotifyKind kind);

	public delegate void ActionCallback(Effect effect, ActionState state);
}
