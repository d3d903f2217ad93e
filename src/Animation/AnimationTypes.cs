namespace Animation
{
	/// <summary>
	/// Raised by a SequencePlayer; the sender is the player whose state changed.
	/// </summary>
	public delegate void HostEventHandler(SequencePlayer sender);

	/// <summary>
	/// What a track does when playback reaches one of its ends. Stored as its number. The other
	/// names tell which key a player stands on when it reaches the end: a loop goes back to the
	/// first key, a single run stays on the last.
	/// </summary>
	public enum TrackMode
	{
		Loop = 0,
		Once = 1,
		PingPong = 2,

		First = Loop,
		ClampToStart = Loop,
		Last = Once,
		ClampToEnd = Once,
	}

	/// <summary>
	/// How a keyframe blends towards the next one. Step holds the value; the parameter kinds are
	/// Bézier curves from 0 to 1 with that many control values. Stored as its number.
	/// </summary>
	public enum EaseKind
	{
		Step = 0,
		Linear = 1,
		OneParameter = 2,
		TwoParameters = 3,
		ThreeParameters = 4,
		FourParameters = 5,
	}
}
