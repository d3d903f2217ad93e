namespace Components
{
	/// <summary>
	/// Raised by a Tween; the sender is the tween whose state changed.
	/// </summary>
	public delegate void TweenEventHandler( Tween sender );

	/// <summary>
	/// Raised by a Fader; the sender is the fader whose state changed.
	/// </summary>
	public delegate void FaderHandler( Fader sender );

	/// <summary>
	/// Raised by a FixedTimer with the time in seconds that the step or update covers.
	/// </summary>
	public delegate void TimerStepHandler( float seconds );
}
