/*
 * Plays an AnimationTrack by walking its keyframes one pair at a time: a PlaybackClock times the
 * current segment from fromKey to toKey, and the clock's callbacks blend the result into
 * currentKey and raise the player's events. Advance feeds elapsed time to the clock. When a
 * segment's clock ends, OnClockExpired either moves to the next key pair (the previous one when
 * reversed) or records what the wrap mode asks for in stateFlags. OnClockCompleted then raises the
 * pending events and restarts the clock on the new segment. stateFlags holds events waiting to be
 * raised, and playFlags holds the playing, paused and reversed states.
 */
namespace Animation
{
	using Bits;
	using Bootstrap;
	using Components;
	using System;
	using TimePoint = Components.Distance;
	using PlaybackClock = Components.Tween;
	using ClockHandler = Components.TweenEventHandler;
	using StateFlags = Bits.BitSet;

	/// <summary>
	/// ヒエラルキーアニメーションの実行クラス。
	/// </summary>
	public class SequencePlayer
	{
		/// <summary>
		/// 内部で今から補完しようとしている最初のキーフレーム。
		/// </summary>
		protected Keyframe fromKey;

		/// <summary>
		/// 内部で今から補完しようとしている最後のキーフレーム。
		/// </summary>
		protected Keyframe toKey;

		/// <summary>
		/// 補完結果を保持するキーフレーム。
		/// </summary>
		protected Keyframe currentKey;

		/// <summary>
		/// Drives interpolation; its TimeChanged, Updated, Ended and Stopped callbacks are wired in
		/// Initialize and carry all playback progress.
		/// </summary>
		protected PlaybackClock clock;

		/// <summary>
		/// 内部のアニメーション。
		/// </summary>
		protected AnimationTrack track;

		/// <summary>
		/// Backing delegates for the events below; every add accessor removes the handler before
		/// adding it.
		/// </summary>
		protected HostEventHandler startedHandler;

		protected HostEventHandler stoppedHandler;

		protected HostEventHandler beganHandler;

		protected HostEventHandler endedHandler;

		protected HostEventHandler changedHandler;

		protected HostEventHandler loopedHandler;

		protected HostEventHandler finishedHandler;

		protected HostEventHandler pausedHandler;

		protected HostEventHandler resumedHandler;

		/// <summary>
		/// Playback position on the track's time line. Each clock step sets it to offset plus or
		/// minus the clock's elapsed time, and seeks and wrap handling also set it directly.
		/// </summary>
		protected TimePoint position;

		/// <summary>
		/// Track time of the key the current segment leaves from: its start when playing forward,
		/// its later key when reversed. OnClockExpired moves it by each finished segment's
		/// duration.
		/// </summary>
		protected TimePoint offset;

		/// <summary>
		/// Events waiting to be raised by the clock callbacks: bit 0 Started, bit 1 stop, bit 2
		/// Began, bit 3 Ended, bit 4 Finished. Each bit is cleared as its event is raised.
		/// </summary>
		protected StateFlags stateFlags;

		/// <summary>
		/// Bit 0 playing, bit 1 paused, bit 2 reversed.
		/// </summary>
		protected StateFlags playFlags;

		/// <summary>
		/// インスタンスを初期化する。
		/// </summary>
		public SequencePlayer()
		{
			Bootstrap.Ensure();

			// The clock must exist before Initialize, which subscribes to its callbacks.
			clock = new PlaybackClock();
			position = TimePoint.Zero;
			offset = TimePoint.Zero;
			stateFlags = new StateFlags(1);
			playFlags = new StateFlags(1);

			Initialize();
		}

		/// <summary>
		/// 再生するアニメーション。
		/// </summary>
		public AnimationTrack Track()
		{
			return track;
		}

		public void Track(AnimationTrack value)
		{
			// Setting the same track again keeps the current key. A different track disposes the
			// old currentKey and allocates a fresh one from the new track, and blended values are
			// written into that key.
			if (!object.ReferenceEquals(track, value))
			{
				track = value;

				if (currentKey != null)
				{
					currentKey.Dispose();
				}

				currentKey = track.Allocate(string.Empty) as Keyframe;
			}
		}

		/// <summary>
		/// 再生が開始した場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Started
		{
			add
			{
				// Removing first means a handler subscribed twice is still invoked only once.
				startedHandler -= value;
				startedHandler += value;
			}

			remove
			{
				startedHandler -= value;
			}
		}

		/// <summary>
		/// 再生がストップされた場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Stopped
		{
			add
			{
				stoppedHandler -= value;
				stoppedHandler += value;
			}

			remove
			{
				stoppedHandler -= value;
			}
		}

		/// <summary>
		/// 先頭に到達した場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Began
		{
			add
			{
				beganHandler -= value;
				beganHandler += value;
			}

			remove
			{
				beganHandler -= value;
			}
		}

		/// <summary>
		/// 終端に到達した場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Ended
		{
			add
			{
				endedHandler -= value;
				endedHandler += value;
			}

			remove
			{
				endedHandler -= value;
			}
		}

		/// <summary>
		/// 現在の状態が更新された場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Changed
		{
			add
			{
				changedHandler -= value;
				changedHandler += value;
			}

			remove
			{
				changedHandler -= value;
			}
		}

		public event HostEventHandler Looped
		{
			add
			{
				loopedHandler -= value;
				loopedHandler += value;
			}

			remove
			{
				loopedHandler -= value;
			}
		}

		public event HostEventHandler Finished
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

		/// <summary>
		/// 一時停止した場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Paused
		{
			add
			{
				pausedHandler -= value;
				pausedHandler += value;
			}

			remove
			{
				pausedHandler -= value;
			}
		}

		/// <summary>
		/// 再開された場合に呼ばれるイベント。
		/// </summary>
		public event HostEventHandler Resumed
		{
			add
			{
				resumedHandler -= value;
				resumedHandler += value;
			}

			remove
			{
				resumedHandler -= value;
			}
		}

		/// <summary>
		/// 現在の再生位置。
		/// </summary>
		public TimePoint Position()
		{
			return position;
		}

		public uint Frame
		{
			get
			{
				// Returns 0 until a track has been assigned, because only Track(value) allocates
				// currentKey.
				if (null == currentKey)
				{
					return 0;
				}

				return currentKey.Frame;
			}

			set
			{
				// Converts the frame to time with the track's frame duration and applies it
				// through SetTime, which returns false while the clock is playing.
				SetTime(track.GetFrameDuration() * (int)value);
			}
		}

		/// <summary>
		/// 再生中かどうかのチェック。
		/// </summary>
		public bool IsPlay
		{
			get
			{
				return playFlags.GetBit(0);
			}
		}

		public bool IsReversed()
		{
			return playFlags.GetBit(2);
		}

		/// <summary>
		/// 現在の状態の取得。
		/// </summary>
		public Keyframe CurrentKey()
		{
			return currentKey;
		}

		/// <summary>
		/// 状態を初期化する。
		/// </summary>
		public void Reset()
		{
			// ClearState drops the track, the current key and all subscribers, and it disposes the
			// clock. Initialize then rewires the clock callbacks, so a Track must be assigned
			// again before playing.
			ClearState();
			Initialize();
		}

		/// <summary>
		/// オブジェクトを破棄する。
		/// </summary>
		public void ClearState()
		{
			if (currentKey != null)
			{
				currentKey.Dispose();
				currentKey = null;
			}

			fromKey = null;
			toKey = null;
			track = null;

			clock.Dispose();

			startedHandler = null;
			stoppedHandler = null;
			beganHandler = null;
			endedHandler = null;
			changedHandler = null;
			loopedHandler = null;
			finishedHandler = null;
			pausedHandler = null;
			resumedHandler = null;
		}

		/// <summary>
		/// 各変数を初期化する。
		/// </summary>
		public void Initialize()
		{
			clock.Expose();
			// The clock reports its time as it starts and after every step (TimeChanged), so a
			// player reports Started as soon as it plays; each step itself is Updated.
			clock.TimeChanged += new ClockHandler(OnClockUpdated);
			clock.Updated += new ClockHandler(OnClockStepped);
			clock.Ended += new ClockHandler(OnClockExpired);
			clock.Stopped += new ClockHandler(OnClockCompleted);

			position = TimePoint.Zero;
			offset = TimePoint.Zero;

			// With both flag sets cleared, no event is pending and the player reads as stopped,
			// unpaused and forward.
			stateFlags.ClearAll();
			playFlags.ClearAll();
		}

		/// <summary>
		/// Deltaframeに応じてインスタンスを更新する処理
		/// </summary>
		public void Advance(float deltaFrame)
		{
			// This is the only place time reaches the clock. Nothing advances unless the player is
			// playing (bit 0) and not paused (bit 1), so Pause freezes playback without stopping
			// the clock.
			if (playFlags.GetBit(0) && !playFlags.GetBit(1))
			{
				clock.UpdateBySeconds(deltaFrame);
			}
		}

		private void OnClockUpdated(PlaybackClock sender)
		{
			float ratio = sender.GetProgress();

			// In reverse, toKey is the earlier key, so blending from toKey to fromKey with 1 -
			// progress and toKey's easing retraces the forward curve backwards. For example, a
			// progress of 0.25 gives a ratio of 0.75.
			if (playFlags.GetBit(2))
			{
				Keyframe.BlendKeyframes(currentKey, toKey, fromKey, Math.Max(1f - ratio, 0f), toKey.GetEasing(), toKey.GetFirstParameter(), toKey.GetSecondParameter(), toKey.GetThirdParameter(), toKey.GetFourthParameter());
			}
			else
			{
				Keyframe.BlendKeyframes(currentKey, fromKey, toKey, Math.Min(ratio, 1f), fromKey.GetEasing(), fromKey.GetFirstParameter(), fromKey.GetSecondParameter(), fromKey.GetThirdParameter(), fromKey.GetFourthParameter());
			}

			// Pending events fire in a fixed order: Started, Began, Changed, then Finished and
			// Ended. Changed subscribers therefore see the blended state before the segment's
			// Finished or Ended.
			if (stateFlags.TryClearBit(0))
			{
				OnStart();
			}

			if (stateFlags.TryClearBit(2))
			{
				OnBegin();
			}

			OnChange();

			if (stateFlags.TryClearBit(4))
			{
				OnFinished();
			}

			if (stateFlags.TryClearBit(3))
			{
				OnEnd();
			}
		}

		private void OnClockStepped(PlaybackClock sender)
		{
			float ratio = sender.GetProgress();

			// Step easing is skipped on step so a held value is not blended partway through.
			if (playFlags.GetBit(2))
			{
				if (toKey.GetEasing() != EaseKind.Step)
				{
					Keyframe.BlendKeyframes(currentKey, toKey, fromKey, Math.Max(1f - ratio, 0f), toKey.GetEasing(), toKey.GetFirstParameter(), toKey.GetSecondParameter(), toKey.GetThirdParameter(), toKey.GetFourthParameter());
				}
			}
			else if (fromKey.GetEasing() != EaseKind.Step)
			{
				Keyframe.BlendKeyframes(currentKey, fromKey, toKey, Math.Min(ratio, 1f), fromKey.GetEasing(), fromKey.GetFirstParameter(), fromKey.GetSecondParameter(), fromKey.GetThirdParameter(), fromKey.GetFourthParameter());
			}

			// Example: reversed, with offset 20 frames and 3 frames elapsed, the position is 17
			// frames; forward, with offset 10, it is 13.
			position = offset + (playFlags.GetBit(2) ? -clock.GetElapsed() : clock.GetElapsed());

			// Looped subscribers are invoked on every clock step, before Changed.
			if (loopedHandler != null)
			{
				loopedHandler(this);
			}

			OnChange();
		}

		private void OnClockExpired(PlaybackClock sender)
		{
			// Returns early once ClearState has dropped the track.
			if (track == null)
			{
				return;
			}

			Keyframe nextKey = null;

			// offset moves by the finished segment's length so that it marks where the next
			// segment starts. For example, going forward past keys at frames 0 and 10, it becomes
			// 10 frames.
			if (playFlags.GetBit(2))
			{
				offset -= sender.GetDuration();
				nextKey = track.GetPreviousKey(toKey);
			}
			else
			{
				offset += clock.GetDuration();
				nextKey = track.GetNextKey(toKey);
			}

			// When a further key exists, the segment simply shifts, and OnClockCompleted restarts
			// the clock on it.
			if (nextKey != null)
			{
				fromKey = toKey;
				toKey = nextKey;
				return;
			}

			// No key is left in this direction. Each listed wrap mode queues Finished, and Once
			// also queues the stop.
			switch (track.GetWrapMode())
			{
				case TrackMode.Loop:
					stateFlags.SetBit(4);
					break;

				case TrackMode.Once:
					stateFlags.SetBit(1);
					stateFlags.SetBit(4);
					break;

				case TrackMode.PingPong:
					stateFlags.SetBit(4);
					break;
			}

			// Queues Began when the start is reached in reverse, and Ended when the end is reached
			// going forward. OnBegin and OnEnd apply the wrap mode when these events are raised.
			int edgeBit = playFlags.GetBit(2) ? 2 : 3;
			stateFlags.SetBit(edgeBit);
		}

		private void OnClockCompleted(PlaybackClock sender)
		{
			// Raises the events queued by OnClockExpired. OnBegin and OnEnd may reset the keys
			// here for a loop or ping-pong turn before the clock restarts below.
			if (stateFlags.TryClearBit(2))
			{
				OnBegin();
			}

			if (stateFlags.TryClearBit(4))
			{
				OnFinished();
			}

			if (stateFlags.TryClearBit(3))
			{
				OnEnd();
			}

			// A queued stop, from Once or from Halt, ends playback here: the playing bit clears,
			// Stopped is raised and the clock is not restarted.
			if (stateFlags.TryClearBit(1))
			{
				playFlags.ClearBit(0);
				OnStop();
				return;
			}

			// Queues Finished again so that the restarted clock's first time report raises it.
			stateFlags.SetBit(4);

			// Segment length comes from the keys, which may just have been swapped. Math.Abs
			// covers reversed pairs: keys at frames 30 and 10 give 20 frames once the unsigned
			// difference is cast to int.
			TimePoint totalTime = new TimePoint(Math.Abs((int)(toKey.Frame - fromKey.Frame))) * track.GetFrameDuration();
			TimePoint overrun = clock.GetOverflow();

			// Time that ran past the finished segment carries into the next one, reduced modulo
			// the new segment. For example, 45 ticks over a 20-tick segment restarts it 5 ticks
			// in.
			if (overrun > totalTime)
			{
				overrun %= totalTime;
			}

			clock.PlayFrom(totalTime, overrun);
		}

		public virtual void OnStart()
		{
			if (startedHandler != null)
			{
				startedHandler(this);
			}
		}

		/// <summary>
		/// 先頭に到達したとき呼ばれる。
		/// </summary>
		public virtual void OnBegin()
		{
			// Only reverse play reacts to reaching the start; forward play just raises Began.
			if (playFlags.GetBit(2))
			{
				switch (track.GetWrapMode())
				{
					case TrackMode.Once:
						position = TimePoint.Zero;
						break;

					case TrackMode.Loop:
						// Loop also queues Ended and restarts from the last segment at the track's
						// end time.
						stateFlags.SetBit(3);
						fromKey = track.GetLastKey();
						toKey = track.GetPreviousKey(fromKey);
						position = track.GetDuration();
						offset = track.GetDuration();
						break;

					case TrackMode.PingPong:
						// PingPong turns around into forward play from the first segment.
						playFlags.ClearBit(2);
						fromKey = track.GetFirstKey();
						toKey = track.GetNextKey(fromKey);
						position = TimePoint.Zero;
						offset = TimePoint.Zero;
						break;
				}
			}

			// デリゲート呼び出し
			if (beganHandler != null)
			{
				beganHandler(this);
			}
		}

		public virtual void OnFinished()
		{
			if (finishedHandler != null)
			{
				finishedHandler(this);
			}
		}

		/// <summary>
		/// アニメーションの次のキーフレームに対して描画を行う場合はこちらのイベントを利用
		/// </summary>
		public virtual void OnChange()
		{
			if (changedHandler != null)
			{
				changedHandler(this);
			}
		}

		/// <summary>
		/// 終端に到達したとき呼ばれる。
		/// </summary>
		public virtual void OnEnd()
		{
			// Only forward play applies the wrap mode at the end. Once leaves position at the
			// track's duration, Loop queues Began and restarts at time zero, and PingPong turns to
			// reverse from the last segment.
			if (!playFlags.GetBit(2))
			{
				// ループタイプに応じてイベント設定
				switch (track.GetWrapMode())
				{
					case TrackMode.Once:    // ストップ
						position = track.GetDuration();
						break;

					case TrackMode.Loop:
						stateFlags.SetBit(2);
						fromKey = track.GetFirstKey();
						toKey = track.GetNextKey(fromKey);
						position = TimePoint.Zero;
						offset = TimePoint.Zero;
						break;

					case TrackMode.PingPong:
						playFlags.SetBit(2);
						fromKey = track.GetLastKey();
						toKey = track.GetPreviousKey(fromKey);
						position = track.GetDuration();
						offset = track.GetDuration();
						break;
				}
			}

			// デリゲート呼び出し
			if (endedHandler != null)
			{
				endedHandler(this);
			}
		}

		/// <summary>
		/// 再生が停止時に呼ばれる。
		/// </summary>
		public virtual void OnStop()
		{
			// Keys are released; the Play and Seek methods choose a new pair before starting the
			// clock.
			fromKey = null;
			toKey = null;

			// デリゲート呼び出し
			if (stoppedHandler != null)
			{
				stoppedHandler(this);
			}
		}

		public virtual void OnPaused()
		{
			if (pausedHandler != null)
			{
				pausedHandler(this);
			}
		}

		public virtual void OnResumed()
		{
			if (resumedHandler != null)
			{
				resumedHandler(this);
			}
		}

		/// <summary>
		/// 先頭のキーフレームから再生を開始する。
		/// </summary>
		public bool PlayForward()
		{
			// Refuses while the clock is running or when there is no track with keys. The key at
			// frame 0 must also exist.
			if (clock.GetIsPlaying() || track == null)
			{
				return false;
			}

			if (track.Count == 0)
			{
				return false;
			}

			// アニメーションの開始地点のキーフレームを取得。
			Keyframe key = track.GetKeyByFrame(0);

			// キーフレームがない場合は処理を返す。
			if (null == key)
			{
				return false;
			}

			// アニメーションの開始地点を保持。
			fromKey = key;

			position = TimePoint.Zero;
			offset = TimePoint.Zero;

			// 次のキーフレームを取得。
			toKey = track.GetNextKey(fromKey);

			// 次のキーが無い場合は、アニメーションが行われていない事になるので処理を返す。
			if (null == toKey)
			{
				// 停止地点にコピー。
				currentKey.Copy(fromKey);
				// A track with only the starting key applies that key and raises Changed and
				// Finished, yet returns false because nothing plays.
				OnChange();
				OnFinished();

				return false;
			}

			// Going forward, toKey comes after fromKey, so the frame difference is positive.
			TimePoint totalTime = new TimePoint((long)(toKey.Frame - fromKey.Frame)) * track.GetFrameDuration();

			// 再生前のステートに戻す。
			stateFlags.ClearAll();
			// The queued Started, Began and Finished events fire on the clock's first time report.
			stateFlags.SetBit(0);
			stateFlags.SetBit(2);
			stateFlags.SetBit(4);

			// 再生状態に遷移させる。
			playFlags.ClearAll();
			playFlags.SetBit(0);

			clock.Play(totalTime);

			return true;
		}

		/// <summary>
		/// 終端のキーフレームから再生を開始する。
		/// </summary>
		public bool PlayBackward()
		{
			if (clock.GetIsPlaying() || track == null)
			{
				return false;
			}

			if (track.Count == 0)
			{
				return false;
			}

			// 終端地点のキーフレームを取得。
			Keyframe key = track.GetLastKey();

			// キーフレームがない場合は処理を返す
			if (null == key)
			{
				return false;
			}

			// アニメーションの開始地点を保持。
			fromKey = key;

			// Position and offset start at the track's end because reverse play counts down from
			// there.
			position = track.GetDuration();
			offset = track.GetDuration();

			// 前のキーフレームを取得
			toKey = track.GetPreviousKey(fromKey);

			// 終端から逆再生する時は、前のキーがなければアニメーションしていないことになる。
			if (null == toKey)
			{
				// 停止地点にコピー
				currentKey.Copy(fromKey);
				OnChange();
				OnFinished();

				return false;
			}

			// Here fromKey is the later key, so the difference is positive.
			TimePoint totalTime = new TimePoint((long)(fromKey.Frame - toKey.Frame)) * track.GetFrameDuration();

			// 再生前のステートに戻す。
			stateFlags.ClearAll();
			stateFlags.SetBit(0);
			// Queues Ended instead of Began. OnEnd skips its wrap handling while reversed, so it
			// only raises Ended.
			stateFlags.SetBit(3);
			stateFlags.SetBit(4);

			// 再生状態に遷移させ、逆再生であるフラグを建てる。
			playFlags.ClearAll();
			playFlags.SetBit(0);
			playFlags.SetBit(2);

			clock.Play(totalTime);

			return true;
		}

		/// <summary>
		/// 任意の時間で再生を開始する。
		/// </summary>
		public bool SeekTo(TimePoint time)
		{
			if (clock.GetIsPlaying())
			{
				return false;
			}

			if (track == null || track.Count == 0)
			{
				return false;
			}

			bool reversed = false;
			// WrapTime maps the time into the track and may flip the direction under PingPong, in
			// which case the reverse seek takes over.
			TimePoint localTime = WrapTime(time, ref reversed);

			if (reversed)
			{
				return SeekBackTo(localTime);
			}

			if (!track.FindKeysAround(localTime, out fromKey, out toKey))
			{
				return false;
			}

			// Only a following key was found, so its state is applied without playing.
			if (fromKey == null && toKey != null)
			{
				position = track.GetFrameDuration() * (int)toKey.Frame;
				currentKey.Copy(toKey);
				OnChange();
				return true;
			}

			// Only a preceding key was found, so its state is applied without playing.
			if (fromKey != null && toKey == null)
			{
				position = track.GetFrameDuration() * (int)fromKey.Frame;
				currentKey.Copy(fromKey);
				OnChange();
				return true;
			}

			// The seek landed exactly on a key, so play interpolates from it to the next key. With
			// no next key, this is the last key: it is applied and Finished is raised.
			if (fromKey != null && object.ReferenceEquals(fromKey, toKey))
			{
				toKey = track.GetNextKey(fromKey);

				if (toKey == null)
				{
					position = track.GetFrameDuration() * (int)fromKey.Frame;
					currentKey.Copy(fromKey);
					OnChange();
					OnFinished();
					return true;
				}
			}

			// キーフレーム間を補間する場合の処理。
			if (fromKey != null && toKey != null)
			{
				// Example with frame duration d: keys at frames 10 and 20 and a seek to 15d give
				// offset 10d, a local time of 5d and a segment of 10d, so the clock starts
				// halfway.
				position = localTime;
				offset = track.GetFrameDuration() * (int)fromKey.Frame;
				localTime -= offset;

				TimePoint totalTime = (int)(toKey.Frame - fromKey.Frame) * track.GetFrameDuration();

				// 再生前のステートに戻す。
				stateFlags.ClearAll();
				stateFlags.SetBit(0);
				// Began is queued only at the very start of the track, and Finished only when the
				// seek lands on a key.
				stateFlags.SetBit(2, localTime == TimePoint.Zero && offset == TimePoint.Zero);
				stateFlags.SetBit(4, localTime == TimePoint.Zero);

				playFlags.ClearAll();
				playFlags.SetBit(0);

				clock.PlayFrom(totalTime, localTime);

				return true;
			}

			return false;
		}

		/// <summary>
		/// 任意の時間から逆再生を開始する。
		/// </summary>
		public bool SeekBackTo(TimePoint time)
		{
			if (clock.GetIsPlaying())
			{
				return false;
			}

			if (track == null || track.Count == 0)
			{
				return false;
			}

			bool reversed = true;
			TimePoint localTime = WrapTime(time, ref reversed);

			if (!reversed)
			{
				return SeekTo(localTime);
			}

			// The outputs are swapped so that fromKey is the later key and toKey the earlier one,
			// as reverse play expects.
			if (!track.FindKeysAround(localTime, out toKey, out fromKey))
			{
				return false;
			}

			if (fromKey == null && toKey != null)
			{
				position = track.GetFrameDuration() * (int)toKey.Frame;
				currentKey.Copy(toKey);
				OnChange();
				return true;
			}

			if (fromKey != null && toKey == null)
			{
				position = track.GetFrameDuration() * (int)fromKey.Frame;
				currentKey.Copy(fromKey);
				OnChange();
				return true;
			}

			// On a key, reverse play heads to the previous key. With none, this is the first key,
			// which is applied and Finished is raised.
			if (fromKey != null && object.ReferenceEquals(fromKey, toKey))
			{
				toKey = track.GetPreviousKey(fromKey);

				if (toKey == null)
				{
					position = track.GetFrameDuration() * (int)fromKey.Frame;
					currentKey.Copy(fromKey);
					OnChange();
					OnFinished();
					return true;
				}
			}

			if (fromKey != null && toKey != null)
			{
				position = localTime;
				offset = track.GetFrameDuration() * (int)fromKey.Frame;
				// localTime becomes how far back from fromKey the seek lands. Keys at 20d and 10d
				// with a seek to 15d give offset 20d and 5d already played.
				localTime = offset - localTime;

				TimePoint totalTime = (int)(fromKey.Frame - toKey.Frame) * track.GetFrameDuration();

				stateFlags.ClearAll();
				stateFlags.SetBit(0);
				// Ended is queued only when starting exactly at the last key, and Finished
				// whenever starting on a key.
				stateFlags.SetBit(3, localTime <= TimePoint.Zero && fromKey.Frame == track.GetLastKey().Frame);
				stateFlags.SetBit(4, localTime <= TimePoint.Zero);

				playFlags.ClearAll();
				playFlags.SetBit(0);
				playFlags.SetBit(2);

				clock.PlayFrom(totalTime, localTime);

				return true;
			}

			return false;
		}

		/// <summary>
		/// フレームを利用して再生を開始する。
		/// </summary>
		public bool SeekToFrame(uint frame)
		{
			if (track == null)
			{
				return false;
			}

			return SeekTo((int)frame * track.GetFrameDuration());
		}

		/// <summary>
		/// 停止を行う。
		/// </summary>
		public void Halt()
		{
			if (!IsPlay)
			{
				return;
			}

			// A paused player is unpaused first, which raises Resumed.
			if (playFlags.TryClearBit(1))
			{
				OnResumed();
			}

			// The stop is queued rather than applied; OnClockCompleted reads bit 1, clears the
			// playing bit and raises Stopped.
			stateFlags.SetBit(1);

			clock.Stop();
		}

		/// <summary>
		/// 一時停止する。
		/// </summary>
		public void Pause()
		{
			if (!IsPlay)
			{
				return;
			}

			// 一時停止状態に遷移させる。
			playFlags.SetBit(1);

			OnPaused();
		}

		/// <summary>
		/// 一時停止の解消。
		/// </summary>
		public void Resume()
		{
			if (!IsPlay)
			{
				return;
			}

			// 一時停止状態の解消。
			playFlags.ClearBit(1);

			OnResumed();
		}

		/// <summary>
		/// 先頭のキーフレーム地点に移動する。
		/// </summary>
		public void GoToStart()
		{
			if (track == null)
			{
				return;
			}

			// 一旦ストップする。
			Halt();

			// After Halt, the first key is applied as a still state, position returns to zero and
			// Finished is raised.
			Keyframe key = track.GetFirstKey();

			if (key == null)
			{
				return;
			}

			currentKey.Copy(key);
			position = TimePoint.Zero;
			OnChange();
			OnFinished();
		}

		/// <summary>
		/// 終端のキーフレーム地点に移動する。
		/// </summary>
		public void GoToEnd()
		{
			if (track == null)
			{
				return;
			}

			// 一旦ストップする。
			Halt();

			// 終端のキーフレーム地点を取得。
			Keyframe key = track.GetLastKey();

			// 終端のキーフレームがなかった場合、ストップが完了した扱いで処理を終了する。
			if (key == null)
			{
				return;
			}

			// 停止地点にコピー。
			currentKey.Copy(key);
			// Position is the last key's frame converted to time.
			position = (int)key.Frame * track.GetFrameDuration();
			OnChange();
			OnFinished();
		}

		/// <summary>
		/// 指定した時間の状態を再生せずに適用する。
		/// </summary>
		public bool SetTime(TimePoint time)
		{
			if (clock.GetIsPlaying())
			{
				return false;
			}

			if (track == null || track.Count == 0)
			{
				return false;
			}

			bool reversed = false;
			// The direction WrapTime reports is ignored; a ping-pong time is mapped to its
			// mirrored track time and applied as a still state.
			TimePoint localTime = WrapTime(time, ref reversed);

			if (!track.FindKeysAround(localTime, out fromKey, out toKey))
			{
				return false;
			}

			if (fromKey == null && toKey != null)
			{
				// Before the first key, the state takes that key's values, but position is set to
				// zero.
				position = TimePoint.Zero;
				currentKey.Copy(toKey);
				OnChange();
				return true;
			}

			if (fromKey != null && toKey == null)
			{
				position = track.GetFrameDuration() * (int)fromKey.Frame;
				currentKey.Copy(fromKey);
				OnChange();
				return true;
			}

			// When the time lands exactly on a key, that key's state is applied and Finished is
			// raised.
			if (fromKey != null && object.ReferenceEquals(fromKey, toKey))
			{
				position = track.GetFrameDuration() * (int)fromKey.Frame;
				currentKey.Copy(fromKey);
				OnChange();
				OnFinished();
				return true;
			}

			// キーフレーム間を補間する場合の処理。
			if (fromKey != null && toKey != null)
			{
				position = localTime;
				offset = track.GetFrameDuration() * (int)fromKey.Frame;
				localTime -= offset;

				TimePoint totalTime = (int)(toKey.Frame - fromKey.Frame) * track.GetFrameDuration();
				// Example: keys at frames 10 and 20 and a time of 12.5 frames give a local time of
				// 2.5 frames and a ratio of 0.25. Math.Min caps the ratio at 1.
				float ratio = (float)(localTime / totalTime);

				Keyframe.BlendKeyframes(currentKey, fromKey, toKey, Math.Min(ratio, 1f), fromKey.GetEasing(), fromKey.GetFirstParameter(), fromKey.GetSecondParameter(), fromKey.GetThirdParameter(), fromKey.GetFourthParameter());

				OnChange();

				return true;
			}

			return false;
		}

		/// <summary>
		/// 指定したフレームの状態を再生せずに適用する。
		/// </summary>
		public bool SetFrame(uint frame)
		{
			if (track == null)
			{
				return false;
			}

			return SetTime((int)frame * track.GetFrameDuration());
		}

		/// <summary>
		/// ループタイプに応じて、要求された時間をアニメーションの範囲内の時間に変換する。
		/// </summary>
		public TimePoint WrapTime(TimePoint time, ref bool reversed)
		{
			// Callers check the track first. reversed is both an input (the requested direction)
			// and an output (the direction after mapping).
			TimePoint duration = track.GetDuration();

			// A zero-length track maps every time to zero.
			if (duration == TimePoint.Zero)
			{
				return TimePoint.Zero;
			}

			switch (track.GetWrapMode())
			{
				case TrackMode.Once:
					// The time is clamped to the range from zero to duration.
					return MathUtil.Max(MathUtil.Min(duration, time), TimePoint.Zero);

				case TrackMode.Loop:
					// Loop folds the time into a cycle of twice the duration and then into the
					// track. With duration 10, a remainder of 15 returns 5 and a remainder of -3
					// returns 7.
					TimePoint loopTime = time % (2 * duration);

					// In reverse, the ranges are closed at the duration and open at zero, so a
					// remainder of 0 maps to 10 (the end), where forward play gets 0.
					if (reversed)
					{
						if (loopTime > TimePoint.Zero && loopTime <= duration)
						{
							return loopTime;
						}

						if (loopTime > duration)
						{
							return loopTime - duration;
						}

						if (loopTime <= TimePoint.Zero && loopTime > -duration)
						{
							return duration + loopTime;
						}

						return duration * 2 + loopTime;
					}

					if (loopTime >= TimePoint.Zero && loopTime < duration)
					{
						return loopTime;
					}

					if (loopTime >= duration)
					{
						return loopTime - duration;
					}

					if (loopTime < TimePoint.Zero && loopTime >= -duration)
					{
						return duration + loopTime;
					}

					return duration * 2 + loopTime;

				case TrackMode.PingPong:
					// PingPong mirrors the second half of the cycle and turns the direction. With
					// duration 10, a forward remainder of 14 returns 6 and sets reversed.
					TimePoint bounceTime = time % (2 * duration);

					if (reversed)
					{
						if (bounceTime > TimePoint.Zero && bounceTime <= duration)
						{
							return bounceTime;
						}

						// In reverse, the mirrored half turns play forward again: a remainder of
						// 14 returns 6 and clears reversed.
						if (bounceTime > duration)
						{
							reversed = false;
							return 2 * duration - bounceTime;
						}

						if (bounceTime <= TimePoint.Zero && bounceTime > -duration)
						{
							reversed = false;
							return -bounceTime;
						}

						return duration * 2 + bounceTime;
					}

					if (bounceTime >= TimePoint.Zero && bounceTime < duration)
					{
						return bounceTime;
					}

					if (bounceTime >= duration)
					{
						reversed = true;
						return 2 * duration - bounceTime;
					}

					if (bounceTime < TimePoint.Zero && bounceTime >= -duration)
					{
						reversed = true;
						return -bounceTime;
					}

					return duration * 2 + bounceTime;

				// Other wrap modes pass the time through unchanged.
				default:
					return time;
			}
		}
	}
}
