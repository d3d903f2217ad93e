/*
 * Keyframe that adds a PlayMode to SizedElement's size, stored as attribute 13. MovieElement
 * creates tracks of these keys, and when a key is reached during play it reads the key's mode to
 * start, stop, pause or resume its clip. A mode can't be blended, so Lerp steps between the two
 * keys' modes instead of interpolating. Two helpers set or compare the key's size against the clip
 * of the MovieElement that owns its track.
 */
using Animation;
using Data2;
using Geometry;
using Serialization;
using System.Runtime.CompilerServices;
namespace App.Drawing {
    using Geometry = global::Geometry;
    public class AnchorElement : SizedElement {
        protected PlayMode Mode;
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8806)});
        public AnchorElement() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public PlayMode GetMode() {
            return Mode;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetMode(PlayMode value) {
            Mode = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SyncSizeToMovie(bool value) {
            // The owning movie is found through ParentTrack's parent; only when that is a
            // MovieElement with a loaded clip is Size set to the clip's width and height,
            // otherwise nothing changes.
            MovieElement movie = ParentTrack.GetParent() as MovieElement;
            if (movie != null && movie.GetClip() != null) {
                this.Size.Assign(movie.GetClip().Width(), movie.GetClip().Height());
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsSizeMatchingMovie() {
            MovieElement movie = ParentTrack.GetParent() as MovieElement;
            // True only when the owning movie has a clip and Size equals a quad built from that
            // clip's width and height; with no movie or no clip the result is false.
            return movie != null && movie.GetClip() != null && this.Size == new Geometry.Quad(movie.GetClip().Width(), movie.GetClip().Height());
        }
        public override void Expose() {
            base.Expose();
            // None is also the value IsDefaultAttribute checks for, so an exposed key reports its
            // mode as default.
            Mode = PlayMode.None;
        }
        public override ICopyable Copy(ICopyable source) {
            AnchorElement other = source as AnchorElement;
            if (other != null) {
                this.SetMode(other.GetMode());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new AnchorElement().Copy(this);
        }
        public override bool Lerp(Keyframe left, Keyframe right, float t) {
            AnchorElement start = left as AnchorElement;
            AnchorElement end = right as AnchorElement;
            if (start != null && end != null) {
                // Holds the start key's mode for every t below 1 and switches to the end key's
                // only at t = 1; for example t = 0.99 still yields start.Mode.
                this.Mode = ((t < 1f) ? start.Mode : end.Mode);
            }
            return base.Lerp(left, right, t);
        }
        public override int GetAttributeIndex(string name) {
            int num = AnchorElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                return num + 13;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index) {
            if (index < 13) {
                return base.GetAttributeName(index);
            }
            if (index < 14) {
                return AnchorElement.AttributeNames.GetName(index - 13);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount() {
            return 14;
        }
        public override bool SetAttribute(int index, AttributeReader reader) {
            if (index != 13) {
                return base.SetAttribute(index, reader);
            }
            // The raw int is cast with no range check, so an unknown value becomes an undefined
            // PlayMode and is ignored by the switch in OnHostFinished.
            this.SetMode((PlayMode)ReaderExtensions.ReadInt32(reader));
            return true;
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            if (index != 13) {
                return base.GetAttribute(index, writer);
            }
            // Written as its int value, the same form SetAttribute reads and casts back.
            writer.Write((int)Mode);
            return true;
        }
        public override bool IsDefaultAttribute(int index) {
            if (index != 13) {
                return base.IsDefaultAttribute(index);
            }
            return Mode == PlayMode.None;
        }
    }
}
