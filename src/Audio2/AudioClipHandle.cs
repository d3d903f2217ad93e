/*
 * Wraps a Unity AudioClip as an Assets.Sound so that the asset layer can read its length, create
 * players and release it. CreatePlayerRaw passes the handle itself to a new AudioSourcePlayer,
 * which gets the clip back through the implicit AudioClip conversion. DisposeRaw frees the clip
 * and clears the field; after that, IsValid is false and no more players are created.
 */
namespace Audio2
{
	using UnityEngine;

	// 音频剪辑
	public class AudioClipHandle : Assets.Sound
	{
		protected AudioClip clip;
		public AudioClipHandle(AudioClip audioClip)
		{
			clip = audioClip;
		}
		public override float Length {
			get {
				return this.clip.length;
			}
		}
		public override bool IsValid {
			get {
				return this.clip != null;
			}
		}
		public AudioClip Clip {
			get {
				return clip;
			}
		}
		public static implicit operator AudioClip(AudioClipHandle handle)
		{
			if (handle == null) {
				return null;
			}
			return handle.clip;
		}

		/// <summary>
		/// 创建一个音频播放器
		/// 初始设置音量为 Volume 属性返回值
		/// 初始设置播放位置为 0
		/// 初始设置为不循环
		/// </summary>
		/// <returns>新创建的音频播放器</returns>
		protected override Assets.AudioPlayer CreatePlayerRaw()
		{
			if (!this.IsValid) {
				return null;
			}
			return new AudioSourcePlayer(this);
		}
		protected override void DisposeRaw()
		{
			base.DisposeRaw();
			if (this.clip != null) {
				if (string.IsNullOrEmpty(this.clip.name)) {
					UnityEngine.Object.Destroy(this.clip);
				} else {
					Resources.UnloadAsset(this.clip);
				}
				// Clearing the field makes IsValid false, so a second dispose skips this block and
				// CreatePlayerRaw returns null.
				this.clip = null;
				Resources.UnloadUnusedAssets();
			}
		}
	}
}
