/*
 * Plays an Assets.Sound through a pooled AudioSource. The constructor rents a GameObject from
 * AudioObjectPool, resets its AudioSource and assigns the clip, and DisposeRaw gives the object
 * back. The base player calls the OnStarted, OnPaused, OnResumed and OnStopped hooks, while the
 * paused field keeps pause state apart from the source's own isPlaying.
 */
namespace Audio2
{
	using UnityEngine;

	// 包含平台音频接口的音频播发器
	public class AudioSourcePlayer : Assets.AudioPlayer
	{
		protected GameObject sourceObject;
		protected AudioSource audioSource;
		/// <summary>
		/// Set by OnPaused and cleared by OnResumed; IsPaused reports it even when the player is no
		/// longer valid.
		/// </summary>
		protected bool paused;

		public AudioSourcePlayer(Assets.Sound audio) : base(audio)
		{
			this.sourceObject = AudioObjectPool.Instance.Rent();
			this.sourceObject.transform.position = Vector4.zero;
			this.audioSource = this.sourceObject.audio;
			this.audioSource.ignoreListenerVolume = true;
			this.audioSource.playOnAwake = false;
			this.audioSource.priority = 0;
			this.audioSource.pitch = 1f;
			// A sound that is not an AudioClipHandle gives null from the cast, and the implicit
			// conversion turns that null into a null clip.
			this.audioSource.clip = (audio as AudioClipHandle);
			this.audioSource.volume = audio.Volume;
			this.audioSource.loop = false;
		}

		public override bool IsValid {
			get {
				return this.sourceObject != null && this.audioSource != null && base.IsValid;
			}
		}
		/// <summary>
		/// A paused player still counts as playing; NeedsStopBeforeRelease reports only the source's real
		/// state.
		/// </summary>
		public override bool IsPlaying()
		{
			return this.IsValid && (this.audioSource.isPlaying || this.paused);
		}
		public override bool NeedsStopBeforeRelease()
		{
			return this.IsValid && this.audioSource.isPlaying;
		}
		public override bool IsPaused()
		{
			return this.paused;
		}
		public override bool IsLooping()
		{
			return this.IsValid && this.audioSource.loop;
		}
		protected override bool OnStarted(bool loop)
		{
			ApplyPendingChanges();
			this.audioSource.loop = loop;
			this.audioSource.Play();
			return base.OnStarted(loop);
		}
		protected override bool OnStopped()
		{
			this.audioSource.Stop();
			return base.OnStopped();
		}
		protected override bool OnPaused()
		{
			this.paused = true;
			if (this.audioSource.isPlaying) {
				this.audioSource.Pause();
			}
			return base.OnPaused();
		}
		protected override bool OnResumed()
		{
			this.paused = false;
			ApplyPendingChanges();
			// Play is called only when the source is not already playing, so resuming a player
			// whose source kept running does not restart it.
			if (!this.audioSource.isPlaying) {
				this.audioSource.Play();
			}
			return base.OnResumed();
		}
		protected override void DisposeRaw()
		{
			base.DisposeRaw();
			if (this.sourceObject != null) {
				// The pooled object is returned as it is; each new AudioSourcePlayer constructor
				// resets pitch, volume, loop and clip on whatever object Rent hands it.
				AudioObjectPool.Instance.Return(this.sourceObject);
				this.sourceObject = null;
				Resources.UnloadUnusedAssets();
			}
		}
		public override void SetSpeed(float speed)
		{
			if (this.IsValid) {
				this.audioSource.pitch = speed;
			}
		}
		protected override void ApplyVolume(float volume)
		{
			if (this.IsValid) {
				this.audioSource.volume = volume;
			}
		}
		/// <summary>
		/// With no valid source, the neutral values are reported: 1 for volume scale here and 0 for
		/// pan offset below.
		/// </summary>
		protected override float GetVolumeScale()
		{
			if (this.IsValid) {
				return this.audioSource.volume;
			}
			return 1f;
		}
		protected override void ApplyPan(float pan)
		{
			if (this.IsValid) {
				this.audioSource.pan = pan;
			}
		}
		protected override float GetPanOffset()
		{
			if (this.IsValid) {
				return this.audioSource.pan;
			}
			return 0f;
		}
	}
}
