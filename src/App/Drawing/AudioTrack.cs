/*
 * Scene component that drives one sound from a track of MotionKeyframe keys; each key reached
 * during playback carries a command that loads, restarts, plays, stops, pauses, fades or adjusts
 * the sound. The sound name and the loaded Sound are tracked with dirty marks, and ApplyResource,
 * run on each state update, reloads the Sound and replays the current player when those marks are
 * set. At most one AudioPlayer is held at a time. It is created through the CreatePlayerFactory
 * hook and subscribed to StateChanged, so its completion clears it. It is released with a fade on
 * sequence stop, on removal or on dispose when the matching flag is set. Five settings are exposed
 * as attributes 9 to 13.
 */
using System;

using db;
using Serialization;
using Data2;
using Assets;
using Resources;
using Animation;

namespace App.Drawing
{
	/// <summary>
	/// 声音实例，表示游戏对象中的一个可调整声音属性的声音片段，是一个组件。
	/// </summary>
	public class AudioTrack : SceneObject
	{
		/// <summary>
		/// 声音。
		/// </summary>
		public const string SoundTypeName = "sound";

		#region Instances

		/// <summary>
		/// 声音实例。
		/// </summary>
		protected Sound Resource;

		/// <summary>
		/// 声音通道。
		/// </summary>
		protected AudioPlayer ActivePlayer;

		#endregion Instances

		#region Fields

		/// <summary>
		/// 声音文件名。
		/// </summary>
		protected string SoundName;

		/// <summary>
		/// 是否循环播放。
		/// </summary>
		protected bool Looping;

		/// <summary>
		/// 序列停止时是否释放声音通道。
		/// </summary>
		protected bool StopOnEnd;

		/// <summary>
		/// 释放或移除时是否释放声音通道。
		/// </summary>
		protected bool StopOnDispose;

		/// <summary>
		/// 释放声音通道时的淡出时间。
		/// </summary>
		protected float Volume;

		/// <summary>
		/// 属性名称表。
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		#endregion Fields

		/// <summary>
		/// 初始化属性名称表。
		/// </summary>
		static AudioTrack()
		{
			// Five names at local positions 0 to 4, exposed as attribute indices 9 to 13 by
			// GetAttributeIndex and GetAttributeName.
			AttributeNames = new AttributeNameTable(new string[] { StringTable.Get(8016), StringTable.Get(8030), StringTable.Get(8042), StringTable.Get(8064), StringTable.Get(8092) });
		}

		/// <summary>
		/// 初始化声音实例。
		/// </summary>
		public AudioTrack()
			: base()
		{
			SoundName = string.Empty;
			// Volume starts at 3, the value IsDefaultAttribute treats as default; ReleasePlayer
			// passes it to FadeOut.
			Volume = 3f;
		}

		/// <summary>
		/// 获取声音文件名。
		/// </summary>
		public string GetSoundName()
		{
			return SoundName;
		}

		/// <summary>
		/// 设置声音文件名。
		/// </summary>
		public void SetSoundName(string value)
		{
			// Marks 256 only on a real change; ApplyResource checks a mask that includes this bit
			// to decide whether to reload the Sound.
			if (SoundName != value) { SoundName = value; MarkDirty(256u); }
		}

		/// <summary>
		/// 获取声音资源引用。
		/// </summary>
		public Sound GetResource()
		{
			return Resource;
		}

		/// <summary>
		/// 设置声音资源引用。
		/// </summary>
		public void SetResource(Sound value)
		{
			// Marks 128 only on a real change; ApplyResource uses that bit to call Play on the
			// current player.
			if (Resource != value) { Resource = value; MarkDirty(128u); }
		}

		/// <summary>
		/// 获取是否循环播放。
		/// </summary>
		public bool GetLooping()
		{
			return Looping;
		}

		/// <summary>
		/// 设置是否循环播放。
		/// </summary>
		public void SetLooping(bool value)
		{
			Looping = value;
		}

		/// <summary>
		/// 获取序列停止时是否释放声音通道。
		/// </summary>
		public bool GetStopOnEnd()
		{
			return StopOnEnd;
		}

		/// <summary>
		/// 设置序列停止时是否释放声音通道。
		/// </summary>
		public void SetStopOnEnd(bool value)
		{
			StopOnEnd = value;
		}

		/// <summary>
		/// 获取释放或移除时是否释放声音通道。
		/// </summary>
		public bool GetStopOnDispose()
		{
			return StopOnDispose;
		}

		/// <summary>
		/// 设置释放或移除时是否释放声音通道。
		/// </summary>
		public void SetStopOnDispose(bool value)
		{
			StopOnDispose = value;
		}

		/// <summary>
		/// 获取释放声音通道时的淡出时间。
		/// </summary>
		public float GetVolume()
		{
			return Volume;
		}

		/// <summary>
		/// 设置释放声音通道时的淡出时间。
		/// </summary>
		public void SetVolume(float value)
		{
			Volume = value;
		}

		/// <summary>
		/// 获取是否正在播放。
		/// </summary>
		public bool IsPlaying()
		{
			// Returns false when no player is held.
			return ActivePlayer != null && ActivePlayer.IsPlaying();
		}

		/// <summary>
		/// 获取类型名称。
		/// </summary>
		/// <returns>类型名称。</returns>
		public override string GetTypeName()
		{
			return StringTable.Get(8002);
		}

		/// <summary>
		/// 释放资源。
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// The Sound reference is dropped on every dispose, but the player is released only
			// when StopOnDispose is set; otherwise ActivePlayer keeps its reference.
			Resource = null;

			if (StopOnDispose)
			{
				ReleasePlayer();
			}
		}

		/// <summary>
		/// 重置参数。
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			SoundName = string.Empty;
			Looping = false;
			StopOnEnd = false;
			StopOnDispose = false;
			Volume = 3f;
		}

		/// <summary>
		/// 复制。
		/// </summary>
		/// <param name="Source">复制源。</param>
		/// <returns>返回自身。</returns>
		public override ICopyable Copy(ICopyable Source)
		{
			var Value = Source as AudioTrack;
			if (Value != null)
			{
				// SoundName goes through its setter, so a different name marks the Sound for
				// reload; this override copies neither Resource nor ActivePlayer.
				SetSoundName(Value.SoundName);
				SetLooping(Value.Looping);
				SetStopOnEnd(Value.StopOnEnd);
				SetStopOnDispose(Value.StopOnDispose);
				SetVolume(Value.Volume);
			}

			return base.Copy(Source);
		}

		/// <summary>
		/// 克隆。
		/// </summary>
		/// <returns>克隆后的实例。</returns>
		public override ICopyable Clone()
		{
			return (new AudioTrack()).Copy(this);
		}

		/// <summary>
		/// 创建帧序列。
		/// </summary>
		public override AnimationTrack CreateState()
		{
			// Keys are MotionKeyframe instances, the type OnHostFinished expects from CurrentKey;
			// keys of any other type are ignored there.
			return new TypedAnimationTrack<MotionKeyframe>();
		}

		#region Override

		/// <summary>
		/// 获取声音资源。
		/// </summary>
		/// <returns></returns>
		protected virtual HintPanel CreatePlayerFactory()
		{
			// Returns null in this class, so PlayAt, PlayWithPitch, StartAfterDelay and
			// PrepareSound all return false unless a derived class overrides this method.
			return null;
		}

		/// <summary>
		/// 从父节点移除时触发。
		/// </summary>
		public override void OnRemovedFromParent()
		{
			base.OnRemovedFromParent();

			// Removal from the parent follows the same StopOnDispose rule as Dispose.
			if (StopOnDispose)
			{
				ReleasePlayer();
			}
		}

		/// <summary>
		/// 状态更新时触发。
		/// </summary>
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();

			// Each state update gives ApplyResource a chance to act on the dirty marks set by
			// SetSoundName and SetResource.
			this.ApplyResource();
		}

		/// <summary>
		/// 定位到帧时触发。
		/// </summary>
		/// <param name="Player">序列播放器。</param>
		protected override void OnHostFinished(SequencePlayer Player)
		{
			// Commands run only while the director is in play mode; outside it, reaching a key
			// does not affect the sound.
			if (Director.IsPlay)
			{
				var data = Player.CurrentKey() as MotionKeyframe;
				if (data != null)
				{
					switch (data.GetKind())
					{
						// None and any kind not listed return without acting.
						default:
							return;
						case CommandKind.Load:
							// Load reads the key's Opacity as the playback speed and its Offset as
							// the volume, matching PlayAt's parameters.
							PlayAt(data.GetOpacity(), data.GetOffset());
							break;
						case CommandKind.Reload:
							// Releasing first makes PlayAt create a new player instead of
							// adjusting the current one.
							ReleasePlayer();
							PlayAt(data.GetOpacity(), data.GetOffset());
							break;
						case CommandKind.Play:
							StartPlayback();
							break;
						case CommandKind.Stop:
							StopPlayback();
							break;
						case CommandKind.Pause:
							PausePlayback();
							break;
						case CommandKind.Pitch:
							// Scale is the single command argument: FadeIn's length here, the
							// fade-out length for FadeOut and the delay for Delay.
							PlayWithPitch(data.GetScale());
							break;
						case CommandKind.FadeOut:
							FadeOut(data.GetScale());
							break;
						case CommandKind.Speed:
							if (ActivePlayer != null)
							{
								// Speed and Volume adjust an existing player only; with no player
								// held they do nothing.
								ActivePlayer.SetSpeed(data.GetOpacity());
							}
							break;
						case CommandKind.Volume:
							if (ActivePlayer != null)
							{
								ActivePlayer.SetVolume(data.GetOffset());
							}
							break;
						case CommandKind.Delay:
							StartAfterDelay(data.GetScale());
							break;
						case CommandKind.Prepare:
							// Prepare asks the factory to stop all its sounds; the held player
							// reference is kept.
							PrepareSound();
							break;
					}
				}
			}
		}

		/// <summary>
		/// 序列停止时触发。
		/// </summary>
		/// <param name="Player">序列播放器。</param>
		protected override void OnHostStopped(SequencePlayer Player)
		{
			base.OnHostStopped(Player);

			// Stopping the sequence releases the player only when StopOnEnd is set.
			if (StopOnEnd)
			{
				ReleasePlayer();
			}
		}

		/// <summary>
		/// 序列暂停时触发。
		/// </summary>
		/// <param name="Player">序列播放器。</param>
		protected override void OnHostPaused(SequencePlayer Player)
		{
			base.OnHostPaused(Player);

			// Pausing the sequence stops the sound but keeps the player, so a later Play
			// command can reuse it.
			StopPlayback();
		}

		/// <summary>
		/// 序列恢复时触发。
		/// </summary>
		/// <param name="Player">序列播放器。</param>
		protected override void OnHostResumed(SequencePlayer Player)
		{
			base.OnHostResumed(Player);

			// Resuming the sequence pauses the sound; the sound is not started again here.
			PausePlayback();
		}

		#endregion Override

		#region Attributes

		/// <summary>
		/// 获取是否存在指定的属性。
		/// </summary>
		/// <param name="Name">属性名称。</param>
		/// <returns>返回属性索引号。</returns>
		public override int GetAttributeIndex(string Name)
		{
			int Index = AttributeNames.IndexOf(Name);
			if (Index >= 0)
			{
				// Local table index i maps to attribute index i + 9, so the third name, i = 2, is
				// index 11.
				return Index + 9;
			}

			return base.GetAttributeIndex(Name);
		}

		/// <summary>
		/// 获取属性名称。
		/// </summary>
		/// <param name="Index">属性索引号。</param>
		/// <returns></returns>
		public override string GetAttributeName(int Index)
		{
			if (Index >= 9 && Index < 14)
			{
				return AttributeNames.GetName(Index - 9);
			}
			return base.GetAttributeName(Index);
		}

		/// <summary>
		/// 获取属性数量。
		/// </summary>
		/// <returns></returns>
		public override int GetAttributeCount()
		{
			// A fixed total of 14: the base indices below 9 plus these five.
			return 14;
		}

		/// <summary>
		/// 设置属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool SetAttribute(int Index, AttributeReader Value)
		{
			switch ((AudioAttribute)Index)
			{
				case AudioAttribute.SoundName:
					// Setters are used, so a loaded sound name marks the Sound for reload.
					SetSoundName(ReaderExtensions.ReadString(Value));
					return true;
				case AudioAttribute.Looping:
					SetLooping(ReaderExtensions.ReadBool(Value));
					return true;
				case AudioAttribute.StopOnEnd:
					SetStopOnEnd(ReaderExtensions.ReadBool(Value));
					return true;
				case AudioAttribute.StopOnDispose:
					SetStopOnDispose(ReaderExtensions.ReadBool(Value));
					return true;
				case AudioAttribute.Volume:
					SetVolume(ReaderExtensions.ReadSingle(Value));
					return true;
			}

			return base.SetAttribute(Index, Value);
		}

		/// <summary>
		/// 获取属性。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <param name="Value">属性值。</param>
		/// <returns></returns>
		public override bool GetAttribute(int Index, AttributeWriter Value)
		{
			switch ((AudioAttribute)Index)
			{
				case AudioAttribute.SoundName:
					Value.Write(SoundName);
					return true;
				case AudioAttribute.Looping:
					Value.Write(Looping);
					return true;
				case AudioAttribute.StopOnEnd:
					Value.Write(StopOnEnd);
					return true;
				case AudioAttribute.StopOnDispose:
					Value.Write(StopOnDispose);
					return true;
				case AudioAttribute.Volume:
					Value.Write(Volume);
					return true;
			}

			return base.GetAttribute(Index, Value);
		}

		/// <summary>
		/// 属性是否为默认值。
		/// </summary>
		/// <param name="Index">索引号。</param>
		/// <returns>返回Value是否为默认值。</returns>
		public override bool IsDefaultAttribute(int Index)
		{
			switch ((AudioAttribute)Index)
			{
				case AudioAttribute.SoundName:
					return string.IsNullOrEmpty(SoundName);
				case AudioAttribute.Looping:
					return !Looping;
				case AudioAttribute.StopOnEnd:
					return !StopOnEnd;
				case AudioAttribute.StopOnDispose:
					return !StopOnDispose;
				case AudioAttribute.Volume:
					// Uses the same 3 that the constructor and Expose set.
					return Volume.Equals(3f);
			}

			return base.IsDefaultAttribute(Index);
		}

		#endregion Attributes

		#region Sound

		/// <summary>
		/// 资源被重命名时触发。
		/// </summary>
		/// <param name="Kind">类型。</param>
		/// <param name="NewName">新名字。</param>
		/// <param name="OldName">旧名字。</param>
		protected override void OnResourceRename(ResourceKind Kind, string NewName, string OldName)
		{
			base.OnResourceRename(Kind, NewName, OldName);

			if (Kind == ResourceKind.Sound)
			{
				// The rename is followed only when the old name equals SoundName; SetSoundName
				// then marks the Sound for reload.
				if (SoundName != OldName)
				{
					return;
				}
				SetSoundName(NewName);
			}
		}

		/// <summary>
		/// 当前声音播放实例完成时触发。
		/// </summary>
		/// <param name="Sender">触发者。</param>
		/// <param name="Flag">源类型。</param>
		protected void OnPlayerStateChanged(AudioPlayer Sender, PlayerState Flag)
		{
			// Events from a player that is no longer current are ignored.
			if (ActivePlayer != Sender)
			{
				return;
			}

			switch (Flag)
			{
				case PlayerState.Completed:
					{
						// On completion the handler unsubscribes and clears ActivePlayer, so the
						// next Load or Pitch command creates a new player.
						ActivePlayer.StateChanged -= OnPlayerStateChanged;
						ActivePlayer = null;
					}
					break;
				case PlayerState.Playing:
					break;
			}
		}

		/// <summary>
		/// 重设声音资源实例。
		/// </summary>
		protected void ApplyResource()
		{
			// The 258 mask includes the 256 bit set by SetSoundName. Loading goes through
			// SetResource, which marks 128 when the returned Sound differs from the current one.
			if (IsDirty(258u))
			{
				var sound = ResourceManager.Instance;
				if (sound != null)
				{
					SetResource(sound.LoadSound(SoundName));
				}
			}

			// A 128 mark makes the current player, if one is held, play.
			if (IsDirty(128u))
			{
				if (ActivePlayer != null)
				{
					ActivePlayer.Play();
				}
			}
		}

		/// <summary>
		/// 获取声音资源。
		/// </summary>
		/// <param name="Playback">播放速度。</param>
		/// <param name="Volume">音量。</param>
		/// <returns></returns>
		protected bool PlayAt(float Playback, float Volume)
		{
			// Without a valid Sound no player is created and false is returned.
			if (Resource == null || !Resource.IsValid)
			{
				return false;
			}

			if (ActivePlayer != null)
			{
				// An existing player gets the new speed, volume and looping only while it is not
				// playing; a playing player keeps its settings and the call still returns true.
				if (!ActivePlayer.IsPlaying())
				{
					ActivePlayer.SetSpeed(Playback);
					ActivePlayer.SetVolume(Volume);
					ActivePlayer.SetLooping(Looping);
				}
			}
			else
			{
				// 获取声音资源。
				var source = CreatePlayerFactory();
				if (source == null)
				{
					return false;
				}

				ActivePlayer = source.Play(Resource);
				if (ActivePlayer == null)
				{
					return false;
				}

				ActivePlayer.SetSpeed(Playback);
				ActivePlayer.SetVolume(Volume);
				// Subscribing lets OnPlayerStateChanged clear the reference when this player
				// completes.
				ActivePlayer.StateChanged += OnPlayerStateChanged;
				ActivePlayer.SetLooping(Looping);
			}

			return true;
		}

		/// <summary>
		/// 播放音乐源。
		/// </summary>
		/// <returns></returns>
		protected bool StartPlayback()
		{
			if (ActivePlayer == null)
			{
				return false;
			}

			return ActivePlayer.Play();
		}

		/// <summary>
		/// 停止音乐源。
		/// </summary>
		/// <returns></returns>
		protected bool StopPlayback()
		{
			if (ActivePlayer == null)
			{
				return false;
			}

			return ActivePlayer.Stop();
		}

		/// <summary>
		/// 暂停音乐源。
		/// </summary>
		/// <returns></returns>
		protected bool PausePlayback()
		{
			if (ActivePlayer == null)
			{
				return false;
			}

			return ActivePlayer.Pause();
		}

		/// <summary>
		/// 播放音乐源。
		/// </summary>
		/// <param name="Length">传给声音通道的参数。</param>
		/// <returns></returns>
		protected bool PlayWithPitch(float Length)
		{
			// Unlike PlayAt, this loads the Sound on demand when a name is set; it assigns the
			// field directly, so no 128 mark is made.
			if (Resource == null || !Resource.IsValid)
			{
				if (!string.IsNullOrEmpty(SoundName))
				{
					Resource = ResourceManager.Instance.LoadSound(SoundName);
				}
			}

			if (Resource == null || !Resource.IsValid)	// 初始时，SoundName为string.Empty。
			{
				return false;
			}

			if (ActivePlayer != null)
			{
				// An existing player is faded in again with the current Looping flag and the given
				// length.
				ActivePlayer.FadeIn(Looping, Length);
			}
			else
			{
				// 获取声音资源。
				var source = CreatePlayerFactory();
				if (source == null)
				{
					return false;
				}

				ActivePlayer = source.Play(Resource);
				if (ActivePlayer == null)
				{
					return false;
				}

				ActivePlayer.StateChanged += OnPlayerStateChanged;
				ActivePlayer.FadeIn(Looping, Length);
			}

			return true;
		}

		/// <summary>
		/// 淡出音乐源。
		/// </summary>
		/// <param name="Length">淡出时间。</param>
		/// <returns></returns>
		protected bool FadeOut(float Length)
		{
			if (ActivePlayer == null)
			{
				return false;
			}

			return ActivePlayer.FadeOut(Length);
		}

		/// <summary>
		/// 延迟后开始播放。
		/// </summary>
		/// <param name="Time">延迟时间。</param>
		/// <returns></returns>
		protected bool StartAfterDelay(float Time)
		{
			var source = CreatePlayerFactory();
			if (source == null)
			{
				return false;
			}

			// The delay goes to the factory, not to the held player.
			source.StartAfterDelay(Time);
			return true;
		}

		/// <summary>
		/// 准备声音。
		/// </summary>
		/// <returns></returns>
		protected bool PrepareSound()
		{
			var source = CreatePlayerFactory();
			if (source == null)
			{
				return false;
			}

			source.StopAll();
			return true;
		}

		/// <summary>
		/// 淡出并释放当前声音通道。
		/// </summary>
		protected void ReleasePlayer()
		{
			if (ActivePlayer != null)
			{
				// Starts a fade whose length is Volume, then unsubscribes and drops the reference
				// so that later commands build a new player.
				ActivePlayer.FadeOut(Volume);

				ActivePlayer.StateChanged -= OnPlayerStateChanged;
				ActivePlayer = null;
			}
		}

		#endregion Sound
	}
}
