/*
 * Shape that plays a movie clip, loaded by name, inside a quad and drives it from its animation
 * track. Changing the name or the clip sets dirty bits; on the next state update ApplyChanges
 * reloads the clip from ResourceManager and pushes the shape, tint and clip into the Renderer quad
 * that OnDraw draws. The track's keys are AnchorElement: when the sequence reaches a key during
 * play, its PlayMode chooses whether the clip starts, stops, pauses or resumes, and sequence stop,
 * pause and resume events act on the clip too. The element subscribes to the current clip's
 * handler so it can drop the clip once the clip is disposed.
 */
using Animation;
using Core2;
using Data2;
using Elements;
using Geometry;
using Geometry2;
using Resources;
using ResourceManager = Resources.ResourceManager;
using Serialization;
using System;
using System.Runtime.CompilerServices;
namespace App.Drawing {
    public class MovieElement : Quad, IClothAnchor {
        public const string TypeKey = "movie";
        /// <summary>
        /// Set only through SetClip and cleared by OnClipStateChanged and Dispose; it is neither
        /// copied nor serialized, only rebuilt from MovieName.
        /// </summary>
        protected MovieClip Clip;
        protected string MovieName = string.Empty;
        protected bool IsLooping;
        protected bool IsHeld;
        /// <summary>
        /// Quad that actually draws the clip; ApplyChanges fills its points, style and context from
        /// this element.
        /// </summary>
        protected Geometry2.Quad Renderer = new Geometry2.Quad();
        /// <summary>
        /// Three names at table positions 0 to 2 map to attribute indices 9 to 11, in the same
        /// order as the name, looping and held cases in the switches below.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8746), db.StringTable.pae(8760), db.StringTable.pae(8772)});
        public MovieElement() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string GetMovieName() {
            return MovieName;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetMovieName(string value) {
            // Only a real change marks bit 1024, which the 1026 mask in ApplyChanges picks up to
            // reload the clip; setting the same name again does nothing.
            if (MovieName != value) {
                MovieName = value;
                this.MarkDirty(1024u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public MovieClip GetClip() {
            return Clip;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetClip(MovieClip value) {
            // The handler moves from the old clip to the new one, so only the current clip reports
            // state changes here; bit 512 then tells ApplyChanges to rebind the renderer.
            if (Clip != value) {
                if (Clip != null) {
                    Clip.SetHandler((ClipHandler)Delegate.Remove(Clip.GetHandler(), new ClipHandler(this.OnClipStateChanged)));
                }
                Clip = value;
                if (Clip != null) {
                    Clip.SetHandler((ClipHandler)Delegate.Combine(Clip.GetHandler(), new ClipHandler(this.OnClipStateChanged)));
                }
                this.MarkDirty(512u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool GetIsLooping() {
            return IsLooping;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetIsLooping(bool value) {
            IsLooping = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool GetIsHeld() {
            return IsHeld;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetIsHeld(bool value) {
            IsHeld = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool HasPlayingClip() {
            return Clip != null && Clip.IsPlaying();
        }
        public override string GetTypeName() {
            return db.StringTable.pae(8732);
        }
        public override void Dispose() {
            base.Dispose();
            Renderer.Dispose();
            Clip = null;
        }
        public override void Expose() {
            base.Expose();
            // Clears the renderer's vertices and resets the three serialized fields; Clip itself
            // is left alone, but an empty name that differs from the old one marks the clip for
            // reload.
            Renderer.ResetVertices();
            this.SetMovieName(string.Empty);
            this.SetIsLooping(false);
            this.SetIsHeld(false);
        }
        public override ICopyable Copy(ICopyable source) {
            MovieElement other = source as MovieElement;
            // Only the name and flags are copied, not Clip; when the name differs, SetMovieName
            // marks it dirty so the copy loads its own clip on its next ApplyChanges.
            if (other != null) {
                this.SetMovieName(other.GetMovieName());
                this.SetIsLooping(other.IsLooping);
                this.SetIsHeld(other.IsHeld);
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new MovieElement().Copy(this);
        }
        public override AnimationTrack CreateState() {
            // Keyframes of this element are AnchorElement. OnHostFinished casts to it and would
            // throw on any other key type.
            return new TypedAnimationTrack<AnchorElement>();
        }
        protected override void OnDraw(ShapeRenderer renderer) {
            // Nothing is drawn until ApplyChanges has given the renderer a context and that
            // context reports itself valid.
            if (Renderer.GetContext() != null && Renderer.GetContext().IsValid) {
                renderer.SetFill(this.Layer);
                renderer.SetStroke(DrawMode.Normal);
                renderer.DrawItem(Renderer);
            }
        }
        protected override void OnUpdate(float deltaTime) {
            base.OnUpdate(deltaTime);
            // Advances the clip by the frame time only when one is loaded.
            if (Clip != null) {
                Clip.Update(deltaTime);
            }
        }
        protected override void OnStateUpdate() {
            base.OnStateUpdate();
            // Running ApplyChanges after the base update lets dirty bits set by the setters reach
            // the clip and renderer.
            this.ApplyChanges();
        }
        protected override void OnHostFinished(SequencePlayer player) {
            base.OnHostFinished(player);
            // Key modes act only while the director is playing; PlayMode.None, the value
            // AnchorElement.Expose sets, matches no case and leaves the clip as it is.
            if (Director.IsPlay) {
                AnchorElement key = (AnchorElement)player.CurrentKey();
                switch (key.GetMode()) {
                case PlayMode.Play:
                    this.TryPlayFrame();
                    break;
                case PlayMode.Stop:
                    this.TryStopFrame();
                    break;
                case PlayMode.Pause:
                    this.TryPauseFrame();
                    break;
                case PlayMode.Advance:
                    this.TryAdvanceFrame();
                    break;
                }
            }
        }
        protected override void OnHostStopped(SequencePlayer player) {
            base.OnHostStopped(player);
            // A sequence stop halts the clip only when IsHeld is set; otherwise the clip keeps its
            // state.
            if (IsHeld) {
                this.TryStopFrame();
            }
        }
        protected override void OnHostPaused(SequencePlayer player) {
            base.OnHostPaused(player);
            // The clip is paused, not stopped, when the sequence pauses, so it keeps its
            // current frame.
            this.TryPauseFrame();
        }
        protected override void OnHostResumed(SequencePlayer player) {
            base.OnHostResumed(player);
            // Resuming the sequence resumes the clip through TryAdvanceFrame, pairing with the
            // pause above.
            this.TryAdvanceFrame();
        }
        public override int GetAttributeIndex(string name) {
            int num = MovieElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                // Table positions 0 to 2 become indices 9 to 11, after the nine base indices; for
                // example position 1 gives 10.
                return num + 9;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index) {
            if (index < 9) {
                return base.GetAttributeName(index);
            }
            if (index < 12) {
                return MovieElement.AttributeNames.GetName(index - 9);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount() {
            return 12;
        }
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
            case 9:
                this.SetMovieName(ReaderExtensions.ReadString(reader));
                return true;
            case 10:
                this.SetIsLooping(ReaderExtensions.ReadBool(reader));
                return true;
            case 11:
                this.SetIsHeld(ReaderExtensions.ReadBool(reader));
                return true;
            default:
                return base.SetAttribute(index, reader);
            }
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
            case 9:
                writer.Write(MovieName);
                return true;
            case 10:
                writer.Write(IsLooping);
                return true;
            case 11:
                writer.Write(IsHeld);
                return true;
            default:
                return base.GetAttribute(index, writer);
            }
        }
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
            case 9:
                // True only when MovieName is exactly the empty string, the value Expose sets.
                return !(MovieName != string.Empty);
            case 10:
                return !IsLooping;
            case 11:
                return !IsHeld;
            default:
                return base.IsDefaultAttribute(index);
            }
        }
        protected override void OnResourceRename(ResourceKind kind, string newName, string oldName) {
            base.OnResourceRename(kind, newName, oldName);
            // Only a movie resource whose old name equals MovieName is followed; SetMovieName then
            // marks the name dirty so the clip reloads under the new name.
            if (kind != ResourceKind.Movie) {
                return;
            }
            if (MovieName != oldName) {
                return;
            }
            this.SetMovieName(newName);
        }
        Size2 IClothAnchor.GetSize() {
            // The anchor's size is the current bounds of Shape, and SetSize reshapes it to the
            // given width and height.
            return Shape.GetBounds().GetSize();
        }
        void IClothAnchor.SetSize(Size2 value) {
            Shape.Assign(value.GetX(), value.GetY());
        }
        Size2 IClothAnchor.GetNaturalSize() {
            // UpdateState runs before Clip is read; a loaded clip gives its width and height as
            // floats, and with no clip the shape's current size is returned.
            this.UpdateState();
            if (Clip != null) {
                return new Size2((float)Clip.Width(), (float)Clip.Height());
            }
            return Shape.GetBounds().GetSize();
        }
        protected void OnClipStateChanged(MovieClip clip, ClipEvent clipEvent) {
            // Events from any clip other than the current one, and every event but Disposed, are
            // ignored.
            if (Clip != clip || Clip == null) {
                return;
            }
            if (clipEvent != ClipEvent.Disposed) {
                return;
            }
            // On disposal the handler is removed and Clip cleared directly, bypassing SetClip, so
            // bit 512 is not set here.
            Clip.SetHandler((ClipHandler)Delegate.Remove(Clip.GetHandler(), new ClipHandler(this.OnClipStateChanged)));
            Clip = null;
        }
        protected void ApplyChanges() {
            // Mask 1026 includes bit 1024 from SetMovieName; the load runs before the 512 check
            // below, so a clip swapped in by SetClip is bound to the renderer in the same pass.
            // With no ResourceManager instance nothing is loaded.
            if (this.IsDirty(1026u)) {
                ResourceManager manager = ResourceManager.Instance;
                if (manager != null) {
                    this.SetClip(manager.LoadMovie(MovieName));
                }
            }
            if (this.IsDirty(449u)) {
                // Mask 449 covers bits 1, 64, 128 and 256; any of them copies the transformed
                // shape into the renderer's first point set.
                Renderer.SetFirstPoints(TransformedShape);
            }
            if (this.IsDirty(5u)) {
                // Mask 5, bits 1 and 4, refreshes the renderer's style from WorldTint.
                Renderer.SetStyle(WorldTint);
            }
            if (this.IsDirty(512u)) {
                // Bit 512, set by SetClip, maps the unit rectangle to the second point set and
                // hands the current clip, which may be null, to the renderer as its context.
                Renderer.SetSecondPointsFromRect(Bounds.Unit);
                Renderer.SetContext(Clip);
            }
        }
        /// <summary>
        /// Each Try method returns false when no clip is loaded and otherwise returns the clip's
        /// own result; TryPlayFrame passes IsLooping to Start.
        /// </summary>
        public bool TryPlayFrame() {
            if (Clip == null) {
                return false;
            }
            return Clip.Start(IsLooping);
        }
        public bool TryStopFrame() {
            if (Clip == null) {
                return false;
            }
            return Clip.Stop();
        }
        public bool TryPauseFrame() {
            if (Clip == null) {
                return false;
            }
            return Clip.Pause();
        }
        public bool TryAdvanceFrame() {
            if (Clip == null) {
                return false;
            }
            return Clip.Resume();
        }
    }
}
