namespace Assets
{
	/// <summary>
	/// What an AudioPlayer reports to its StateChanged listeners. Listeners read some of them under
	/// a second name: Playing is Play, Completed is End and Disposed is Recall.
	/// </summary>
	public enum PlayerState { Play, End, Pause, Resume, Recall, Playing = Play, Completed = End, Disposed = Recall }

	public delegate void PlayerStateHandler(AudioPlayer sender, PlayerState state);

	/// <summary>
	/// What a Sound reports to its PlayerChanged listeners.
	/// </summary>
	public enum PlayerEventArgs { Released }

	public delegate void PlayerEventHandler(Sound sender, PlayerEventArgs e);

	/// <summary>
	/// The fade an AudioPlayer is running.
	/// </summary>
	public enum VoiceState { None, FadeIn, FadeOut }
}
