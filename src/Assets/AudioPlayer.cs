/*
 * Groups audio voices so they share a volume, a bus scale, a clock speed and timed stop or resume
 * spans. HintPanel.Play turns a Sound into an AudioPlayer, sets its volume and subscribes to its
 * StateChanged event, then keeps it in a list. When a voice raises Recall from Release,
 * OnVoiceEvent drops it from that list. A frame calls UpdateAll to advance fades and the timed
 * span, then FlushChanges to push volume and pan to each voice. AudioPlayer clamps volume, fade
 * level and pan, marks them dirty, runs its fade state machine in Update, and leaves real playback
 * to virtual hooks in subclasses. BehaviourFactoryTwo hands back a voice it already holds for the
 * same sound instead of creating another.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Assets
{
    /// <summary>
    /// Every bulk loop in this class walks the voice list from the end. Stop, Release and a
    /// finished fade can raise Recall, and Recall removes that voice from the list in the middle of
    /// the loop.
    /// </summary>
    public class HintPanel
    {
        protected AssetManager bus;
        /// <summary>
        /// A voice enters this list in Play. It leaves through OnVoiceEvent on Recall, or directly
        /// in PlayFadingIn when its fade-in fails to start.
        /// </summary>
        protected List<AudioPlayer> voices;
        /// <summary>
        /// The group volume starts at 1 and is not clamped here. AudioPlayer.SetVolume clamps the
        /// effective volume into [0, 1] when it reaches a voice.
        /// </summary>
        protected float volume;
        /// <summary>
        /// Bit 1 records a change to the group volume. FlushChanges tests it to decide whether to
        /// push the effective volume to every voice.
        /// </summary>
        protected uint dirtyFlags;
        /// <summary>
        /// The group's clock runs at speed times the frame time. A timed span (ShowFor or
        /// StartAfterDelay) of spanLength seconds runs on it; spanShows tells which of the two.
        /// </summary>
        protected float speed;
        protected float spanLength;
        protected float spanElapsed;
        protected bool spanShows;

        public HintPanel()
        {
            voices = new List<AudioPlayer>();
            volume = 1f;
            speed = 1f;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float GetVolume()
        {
            return volume;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetVolume(float value)
        {
            // The Equals test skips the dirty mark when the value does not change, so setting the
            // same volume again triggers no re-push.
            if (!volume.Equals(value))
            {
                volume = value;
                MarkDirty(1);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float GetEffectiveVolume()
        {
            // The group volume is multiplied by the bus scale when a bus is set, and by 1
            // otherwise. For example, volume 0.5 with a bus scale of 0.8 gives 0.4.
            return volume * (bus != null ? bus.GetScale() : 1f);
        }

        public AssetManager Audio { get { return bus; } }

        /// <summary>
        /// The returned voice is set up and tracked but not started. PlayWithVolumeAndPan and
        /// PlayFadingIn start it afterwards.
        /// </summary>
        public virtual AudioPlayer Play(Sound theSound)
        {
            if (theSound == null || !theSound.IsValid)
            {
                return null;
            }

            AudioPlayer thePlayer = theSound.CreatePlayer();

            if (thePlayer == null || !thePlayer.IsValid)
            {
                return null;
            }

            // The voice takes the effective volume it has at creation. Later group or bus changes
            // reach it only through FlushChanges.
            thePlayer.SetVolume(GetEffectiveVolume());
            // The subscription lets the voice's Recall event remove it from this group.
            thePlayer.StateChanged += OnVoiceEvent;

            voices.Add(thePlayer);

            return thePlayer;
        }

        public void SetBus(AssetManager theBus)
        {
            // Changing the bus marks nothing dirty. Existing voices pick up the new scale only
            // after volume bit 1 is set and FlushChanges runs.
            bus = theBus;
        }

        /// <summary>
        /// The speed multiplies each deltaTime in UpdateAll, so voice fades and the timed span both
        /// run faster or slower. A speed of 0 freezes them.
        /// </summary>
        public void SetSpeed(float value) { speed = value; }
        // ShowFor keeps the voices playing for the time, then stops them; StartAfterDelay pauses
        // them and resumes them once the time has run. GetProgress is the part of the span run.
        public void ShowFor(float time) { spanLength = time; spanElapsed = 0f; spanShows = true; }
        /// <summary>
        /// The pause happens at once, on the voices held now. When the span ends, ResumeAll acts
        /// only on voices that report themselves paused.
        /// </summary>
        public void StartAfterDelay(float time) { PauseAll(); spanLength = time; spanElapsed = 0f; spanShows = false; }
        /// <summary>
        /// For example, 1.5 seconds into a 3-second span this returns 0.5. Once the span finishes,
        /// spanLength is 0 and this returns 0.
        /// </summary>
        public float GetProgress() { return spanLength > 0f ? spanElapsed / spanLength : 0f; }

        public void ReleaseAll()
        {
            // Release raises Recall, which removes the voice, so the loop runs backward to keep
            // the indices it has not reached yet valid.
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].Release();
            }
        }

        public void UpdateAll(float deltaTime)
        {
            // The voices and the span both see the scaled time. With speed 2 and ShowFor(3),
            // frames of 0.5 s each add 1 s, so StopAll runs on the third frame.
            deltaTime *= speed;
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].Update(deltaTime);
            }
            // The span time only accumulates while spanLength is positive, so no span is running
            // before ShowFor or StartAfterDelay is called.
            if (spanLength > 0f && (spanElapsed += deltaTime) >= spanLength)
            {
                // Clearing spanLength makes the end action fire only once. It also stops later
                // frames from adding to spanElapsed.
                spanLength = 0f;
                if (spanShows) StopAll(); else ResumeAll();
            }
        }

        public void FlushChanges()
        {
            if ((dirtyFlags & 1) != 0)
            {
                for (int i = voices.Count - 1; i >= 0; i--)
                {
                    voices[i].SetVolume(GetEffectiveVolume());
                }
            }

            // This runs after the volume loop, so the new volumes go out to the voices in this
            // same flush.
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].ApplyPendingChanges();
            }
        }

        public void MarkDirty(uint theFlags)
        {
            dirtyFlags |= theFlags;
        }

        /// <summary>
        /// The sound is loaded through ResourceManager on every call. A null or invalid result
        /// makes Play return null.
        /// </summary>
        public AudioPlayer Play(string path)
        {
            return Play(Resources.ResourceManager.Instance.LoadSound(path));
        }

        public AudioPlayer PlayWithVolumeAndPan(Sound theSound, bool loops, float vol, float pan)
        {
            if (theSound == null || !theSound.IsValid)
            {
                return null;
            }

            AudioPlayer thePlayer = Play(theSound);
            if (thePlayer == null || !thePlayer.IsValid)
            {
                return null;
            }

            // The requested vol becomes the fade level, and the voice volume stays the group's
            // effective volume. The heard level is their product, clamped by the setters.
            thePlayer.SetFadeLevel(vol);
            thePlayer.SetPan(pan);

            if (!thePlayer.Start(loops))
            {
                // Release raises Recall, and OnVoiceEvent removes the failed voice from the list.
                thePlayer.Release();
                return null;
            }

            return thePlayer;
        }

        public AudioPlayer PlayFadingIn(Sound theSound, bool loops, float fadeTime)
        {
            if (theSound == null || !theSound.IsValid)
            {
                return null;
            }

            AudioPlayer thePlayer = Play(theSound);
            if (thePlayer == null || !thePlayer.IsValid)
            {
                return null;
            }

            if (!thePlayer.FadeIn(loops, fadeTime))
            {
                // The handler is detached and the voice removed by hand before Release. As a
                // result, the Recall raised by Release no longer reaches this group.
                thePlayer.StateChanged -= OnVoiceEvent;
                voices.Remove(thePlayer);
                thePlayer.Release();
                return null;
            }

            return thePlayer;
        }

        public bool FadeOut(Sound theSound, float fadeTime)
        {
            if (theSound == null || !theSound.IsValid)
            {
                return false;
            }

            bool flag = false;

            // The sound enumerates its own players. Only those that belong to this group are
            // faded, and the result is true if any of them started a fade-out.
            foreach (AudioPlayer thePlayer in theSound)
            {
                if (voices.Contains(thePlayer))
                {
                    flag |= thePlayer.FadeOut(fadeTime);
                }
            }

            return flag;
        }

        public AudioPlayer PlayWithVolumeAndPan(string path)
        {
            // Defaults to no looping, full fade level and centre pan.
            return PlayWithVolumeAndPan(Resources.ResourceManager.Instance.LoadSound(path), false, 1f, 0f);
        }

        public AudioPlayer PlayWithVolumeAndPan(string path, bool loops, float vol, float pan)
        {
            return PlayWithVolumeAndPan(Resources.ResourceManager.Instance.LoadSound(path), loops, vol, pan);
        }

        public AudioPlayer PlayWithVolumeAndPan(string path, bool loops)
        {
            return PlayWithVolumeAndPan(Resources.ResourceManager.Instance.LoadSound(path), loops, 1f, 0f);
        }

        public AudioPlayer PlayFadingIn(string path, bool loops, float fadeTime)
        {
            return PlayFadingIn(Resources.ResourceManager.Instance.LoadSound(path), loops, fadeTime);
        }

        public bool FadeOut(string path, float fadeTime)
        {
            return FadeOut(Resources.ResourceManager.Instance.LoadSound(path), fadeTime);
        }

        public void PauseAll()
        {
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].Pause();
            }
        }

        public void ResumeAll()
        {
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].Resume();
            }
        }

        public void StopAll()
        {
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].Stop();
            }
        }

        public void FadeOutAll(float fadeTime)
        {
            for (int i = voices.Count - 1; i >= 0; i--)
            {
                voices[i].FadeOut(fadeTime);
            }
        }

        protected void OnVoiceEvent(AudioPlayer thePlayer, PlayerState evt)
        {
            switch (evt)
            {
                // Only Recall matters here. Play, End, Pause and Resume leave the voice in the
                // list.
                case PlayerState.Recall:
                    thePlayer.StateChanged -= OnVoiceEvent;
                    voices.Remove(thePlayer);
                    break;
            }
        }
    }

    public class BehaviourFactoryOne : HintPanel
    {
        public BehaviourFactoryOne()
        { }
    }

    public class BehaviourFactoryTwo : HintPanel
    {
        public BehaviourFactoryTwo()
        { }

        /// <summary>
        /// If a player of this sound is already in the group, that existing voice is returned
        /// unchanged, without being restarted or re-volumed. A new voice is created only when none
        /// is held.
        /// </summary>
        public override AudioPlayer Play(Sound theSound)
        {
            if (theSound == null || !theSound.IsValid)
            {
                return null;
            }

            foreach (AudioPlayer thePlayer in theSound)
            {
                if (voices.Contains(thePlayer))
                {
                    return thePlayer;
                }
            }

            return base.Play(theSound);
        }
    }

    // Base source.
    public class AudioPlayer
    {
        /// <summary>
        /// The sound supplies the validity check in IsValid and the per-sound volume and pan
        /// offsets used in UpdateVolume and UpdatePan.
        /// </summary>
        protected Sound sound;

        /// <summary>
        /// Defaults to true, so OnStopped calls Release. Release raises Recall, and the owning
        /// group drops the voice.
        /// </summary>
        protected bool releaseOnEnd;

        protected float volume;
        /// <summary>
        /// The fade level scales volume in UpdateVolume and is driven from 0 to 1 (fade-in) or down
        /// to 0 (fade-out) by Update.
        /// </summary>
        protected float fadeLevel;
        protected float pan;
        protected float fadeElapsed;
        protected float fadeDuration;
        /// <summary>
        /// This is the level a fade-out decays from. The fade-in formula also multiplies by it, and
        /// it is 1 for a fresh fade-in.
        /// </summary>
        protected float fadeStartLevel;
        protected VoiceState state;
        protected PlayerStateHandler stateChangedHandler;

        /// <summary>
        /// Both dirty flags start true, so the first ApplyPendingChanges pushes the initial volume
        /// and pan.
        /// </summary>
        protected bool volumeDirty;
        protected bool panDirty;
        protected bool isActive;
        protected bool looping;

        public AudioPlayer(Sound theSound)
        {
            fadeLevel = 1f;
            volume = 1f;
            fadeStartLevel = 1f;
            volumeDirty = true;
            panDirty = true;

            releaseOnEnd = true;

            sound = theSound;
        }

        public virtual bool IsLooping() { return false; }
        // The names AudioTrack uses: Play starts with the looping set last. The speed is the
        // playback rate, which only a subclass with real playback applies.
        public virtual void SetSpeed(float value) { }
        public void SetLooping(bool value) { looping = value; }
        /// <summary>
        /// Starts the voice with the looping value stored by SetLooping. That value is false unless
        /// SetLooping has been called.
        /// </summary>
        public bool Play() { return Start(looping); }
        public virtual bool NeedsStopBeforeRelease() { return false; }
        /// <summary>
        /// The base class never reports playing. As a result, Update ends an active base voice on
        /// its first call, and Stop and FadeOut return false.
        /// </summary>
        public virtual bool IsPlaying() { return false; }
        public virtual bool IsPaused() { return false; }

        public virtual bool IsValid
        {
            get
            {
                return sound != null && sound.IsValid;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Sound GetSound()
        {
            return sound;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float GetVolume()
        {
            return volume;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetVolume(float value)
        {
            // The value is clamped into [0, 1] before the change test. For example, 1.3 becomes 1
            // and -0.2 becomes 0.
            float validVol = Math.Max(Math.Min(1f, value), 0f);
            if (!volume.Equals(validVol))
            {
                volume = validVol;
                volumeDirty = true;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float GetFadeLevel()
        {
            return fadeLevel;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetFadeLevel(float value)
        {
            float validVol = Math.Max(Math.Min(1f, value), 0f);
            if (!fadeLevel.Equals(validVol))
            {
                fadeLevel = validVol;
                volumeDirty = true;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float GetPan()
        {
            return pan;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetPan(float value)
        {
            // Pan is clamped into [-1, 1], so SetPan(-3) stores -1.
            float validPan = Math.Max(Math.Min(1f, value), -1f);
            if (!pan.Equals(validPan))
            {
                pan = validPan;
                panDirty = true;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool GetReleaseOnEnd()
        {
            return releaseOnEnd;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetReleaseOnEnd(bool value)
        {
            releaseOnEnd = value;
        }

        public event PlayerStateHandler StateChanged
        {
            add
            {
                stateChangedHandler += value;
            }
            remove
            {
                stateChangedHandler -= value;
            }
        }

        public virtual void Update(float deltaTime)
        {
            // An inactive voice ignores time entirely; only OnStarted sets isActive.
            if (!isActive)
            {
                return;
            }

            // When the subclass reports playback has ended, the voice runs OnStopped. That raises
            // End and, with releaseOnEnd, releases the voice.
            if (!IsPlaying())
            {
                OnStopped();
                return;
            }

            switch (state)
            {
                default:
                    return;
                case VoiceState.FadeIn:
                    fadeElapsed += deltaTime;
                    // For example, with fadeDuration 2 and fadeStartLevel 1, 0.5 s in gives 0.25.
                    // At 2 s the level reaches 1 and the state returns to None. With a zero
                    // duration, any positive step gives infinity and finishes the fade at once.
                    fadeLevel = fadeElapsed / fadeDuration * fadeStartLevel;
                    volumeDirty = true;
                    if (fadeLevel >= 1f)
                    {
                        fadeLevel = 1f;
                        state = VoiceState.None;
                        return;
                    }
                    break;

                case VoiceState.FadeOut:
                    fadeElapsed += deltaTime;
                    // For example, starting at 0.8 with fadeDuration 2, 0.5 s in gives (1 - 0.25)
                    // * 0.8 = 0.6.
                    fadeLevel = (1f - fadeElapsed / fadeDuration) * fadeStartLevel;
                    volumeDirty = true;
                    if (fadeLevel <= 0f)
                    {
                        fadeLevel = 0f;
                        state = VoiceState.None;
                        // A finished fade-out stops the voice. With releaseOnEnd set, this also
                        // releases it and removes it from its group.
                        OnStopped();
                    }
                    break;
            }
        }

        protected virtual bool OnStarted(bool loops)
        {
            // The base implementation ignores loops. It only marks the voice active and raises
            // Play.
            isActive = true;

            if (stateChangedHandler != null)
            {
                stateChangedHandler(this, PlayerState.Play);
            }

            return true;
        }

        protected virtual bool OnStopped()
        {
            isActive = false;

            if (stateChangedHandler != null)
            {
                stateChangedHandler(this, PlayerState.End);
            }
            // Release runs after End has been raised, so End listeners still see a valid voice.
            if (releaseOnEnd)
            {
                Release();
            }

            return true;
        }

        protected virtual bool OnPaused()
        {
            if (stateChangedHandler != null)
            {
                stateChangedHandler(this, PlayerState.Pause);
            }

            return true;
        }

        protected virtual bool OnResumed()
        {
            if (stateChangedHandler != null)
            {
                stateChangedHandler(this, PlayerState.Resume);
            }

            return true;
        }

        protected virtual void DisposeRaw()
        { }

        protected virtual void ApplyVolume(float vol)
        { }

        protected virtual float GetVolumeScale()
        {
            // Value to be overrided as real object source volume.
            return 1f;
        }

        protected virtual void ApplyPan(float thePan)
        { }

        protected virtual float GetPanOffset()
        {
            // Value to be overrided as real object source pan.
            return 0f;
        }

        public bool Start()
        {
            if (!IsValid)
            {
                return false;
            }

            // Resetting the state cancels any fade in progress, and the fade level keeps whatever
            // value it had.
            state = VoiceState.None;

            return OnStarted(false);
        }

        public bool Start(bool loops)
        {
            if (!IsValid)
            {
                return false;
            }

            state = VoiceState.None;

            return OnStarted(loops);
        }

        public bool Stop()
        {
            if (!IsPlaying())
            {
                return false;
            }

            return OnStopped();
        }

        public bool Pause()
        {
            if (IsPaused())
            {
                return false;
            }

            return OnPaused();
        }

        public bool Resume()
        {
            if (!IsPaused())
            {
                return false;
            }

            return OnResumed();
        }

        /// <summary>
        /// An invalid voice is skipped with no Recall raised. Otherwise the order is: an optional
        /// Stop, then Recall so owners drop the voice, then DisposeRaw.
        /// </summary>
        public void Release()
        {
            if (!IsValid)
            {
                return;
            }

            if (NeedsStopBeforeRelease())
            {
                Stop();
            }
            if (stateChangedHandler != null)
            {
                stateChangedHandler(this, PlayerState.Recall);
            }

            DisposeRaw();
        }

        public bool FadeIn(bool loops, float fadeTime)
        {
            // A voice that is already playing and fading in is left alone. A voice fading out is
            // turned around instead of restarted.
            if (!IsValid || (IsPlaying() && state == VoiceState.FadeIn))
            {
                return false;
            }
            if (state == VoiceState.FadeOut)
            {
                // The fade is reversed from its current level. For example, fading out over 2 s
                // from start level 1, at elapsed 0.5 the level is 0.75. FadeIn(4) then sets
                // elapsed to 0.75 * 4 = 3, so 1 s remains to reach full level. OnStarted is not
                // called again.
                fadeLevel = (1f - fadeElapsed / fadeDuration) * fadeStartLevel;
                fadeDuration = fadeTime;
                fadeElapsed = fadeLevel * fadeDuration / fadeStartLevel;
                state = VoiceState.FadeIn;
                return true;
            }

            // A fresh fade-in goes from silence toward full level over fadeTime, then starts the
            // voice.
            fadeStartLevel = 1f;
            fadeElapsed = 0f;
            fadeDuration = fadeTime;
            fadeLevel = 0f;
            state = VoiceState.FadeIn;

            return OnStarted(loops);
        }

        public bool FadeOut(float fadeTime)
        {
            // Only a playing voice that is not already fading out can start a fade-out.
            if (!IsPlaying() || state == VoiceState.FadeOut)
            {
                return false;
            }
            if (state == VoiceState.FadeIn)
            {
                // The voice turns from fading in to fading out at the same level. For example, 1 s
                // into a 4 s fade-in gives level 0.25. FadeOut(2) sets elapsed to (1 - 0.25) * 2 =
                // 1.5, which the fade-out formula maps back to 0.25 with 0.5 s left.
                fadeLevel = fadeElapsed / fadeDuration * fadeStartLevel;
                fadeDuration = fadeTime;
                fadeElapsed = (1f - fadeLevel / fadeStartLevel) * fadeDuration;
            }
            else
            {
                // A plain fade-out decays from the current fade level to 0 over fadeTime.
                fadeStartLevel = fadeLevel;
                fadeElapsed = 0f;
                fadeDuration = fadeTime;
            }

            state = VoiceState.FadeOut;
            return true;
        }

        public void UpdateVolume()
        {
            // The applied level is the product of the three factors. For example, volume 0.5,
            // sound volume 0.8 and fade level 0.25 give 0.1.
            ApplyVolume(volume * sound.Volume * fadeLevel);
        }

        public void UpdatePan()
        {
            // The sound's pan is added as an offset. This sum is not clamped here.
            ApplyPan(pan + sound.Pan);
        }

        public void ApplyPendingChanges()
        {
            if (volumeDirty)
            {
                // Each flag is cleared before its value is applied, so a change made later is not
                // lost.
                volumeDirty = false;
                UpdateVolume();
            }

            if (panDirty)
            {
                panDirty = false;
                UpdatePan();
            }
        }
    }
}
