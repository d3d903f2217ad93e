/*
 * Draws a quad textured by two images, each picked by name and shown at its own frame index, and
 * syncs those frame indices to and from OffsetElement keyframes. Setting a name loads the image
 * through ResourceManager.Instance at once, and each image or frame change marks dirty bit 512. On
 * a state update, ApplyChanges reads the dirty bits and pushes shape corners, tint, images and
 * cell bounds into the CornerQuad renderer, which OnDraw then draws. The draw mode and both names
 * are serialized as attributes 9 to 11 on top of the base Quad's slots, and image renames are
 * followed by name.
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
using System.Runtime.CompilerServices;
namespace App.Drawing {
    using Geometry = global::Geometry;
    /// <summary>
    /// Quad drawing two images with per-image frame indices. Attributes 9 to 11 are the draw mode,
    /// the primary name and the secondary name. Frames come from OffsetElement keyframes.
    /// </summary>
    public class LayerElement : Quad, IClothAnchor {
        public const string TypeKey = "layer";
        /// <summary>
        /// Despite its name this holds a DrawMode. OnDraw passes it to SetStroke, and it is
        /// serialized as a ushort with Normal as the default.
        /// </summary>
        protected DrawMode Texture;
        /// <summary>
        /// Normally loaded from PrimaryName, but SetPrimaryAnimation can replace it without
        /// touching the name. A later reload on dirty bit 2 then loads from the name again.
        /// </summary>
        protected Texture2 PrimaryAnimation;
        protected string PrimaryName = string.Empty;
        /// <summary>
        /// Cell index into PrimaryAnimation. ApplyChanges passes CellBounds(PrimaryFrame) to the
        /// renderer's offsets, while SecondaryFrame feeds the scales.
        /// </summary>
        protected uint PrimaryFrame;
        protected Texture2 SecondaryAnimation;
        protected string SecondaryName = string.Empty;
        protected uint SecondaryFrame;
        /// <summary>
        /// Owned by this element and disposed in Dispose. It holds the corners, tints, images and
        /// cell bounds that ApplyChanges sets and OnDraw draws.
        /// </summary>
        protected CornerQuad Renderer = new CornerQuad();
        /// <summary>
        /// Table order fixes the serialized indices: the first name is 9, the second 10 and the
        /// third 11, so reordering it changes what stored attributes mean.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{db.StringTable.pae(8838), db.StringTable.pae(8862), db.StringTable.pae(8878)});
        public LayerElement() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public DrawMode GetTexture() {
            return Texture;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTexture(DrawMode value) {
            Texture = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string GetPrimaryName() {
            return PrimaryName;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetPrimaryName(string value) {
            // Setting the same name again does nothing and does not reload. ApplyChanges blanks
            // the field first to get a forced reload.
            if (PrimaryName != value) {
                PrimaryName = value;
                // Loads immediately and has no null check, so a missing ResourceManager throws
                // here. MovieElement's name setter defers its load instead.
                PrimaryAnimation = ResourceManager.Instance.LoadImage(PrimaryName);
                // Bit 512 makes the next ApplyChanges hand the new image to the renderer and
                // re-apply its cell bounds.
                this.MarkDirty(512u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string GetSecondaryName() {
            return SecondaryName;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSecondaryName(string value) {
            if (SecondaryName != value) {
                SecondaryName = value;
                SecondaryAnimation = ResourceManager.Instance.LoadImage(SecondaryName);
                this.MarkDirty(512u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Texture2 GetPrimaryAnimation() {
            return PrimaryAnimation;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetPrimaryAnimation(Texture2 value) {
            if (PrimaryAnimation != value) {
                PrimaryAnimation = value;
                this.MarkDirty(512u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public uint GetPrimaryFrame() {
            return PrimaryFrame;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetPrimaryFrame(uint value) {
            // The equality check keeps ApplyState, which runs on every keyframe application, from
            // marking 512 when the frame has not changed.
            if (PrimaryFrame != value) {
                PrimaryFrame = value;
                this.MarkDirty(512u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Texture2 GetSecondaryAnimation() {
            return SecondaryAnimation;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSecondaryAnimation(Texture2 value) {
            if (SecondaryAnimation != value) {
                SecondaryAnimation = value;
                this.MarkDirty(512u);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public uint GetSecondaryFrame() {
            return SecondaryFrame;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSecondaryFrame(uint value) {
            if (SecondaryFrame != value) {
                SecondaryFrame = value;
                this.MarkDirty(512u);
            }
        }
        public override string GetTypeName() {
            return db.StringTable.pae(8824);
        }
        public override void Dispose() {
            PrimaryAnimation = null;
            SecondaryAnimation = null;
            Renderer.Dispose();
            // Renderer and fields are released before base.Dispose, the reverse of MovieElement's
            // order.
            base.Dispose();
        }
        public override void Expose() {
            base.Expose();
            // The renderer corners are reset before the names are cleared, and the cleared names
            // mark 512 when they were non-empty.
            Renderer.ResetCorners();
            // Normal matches what IsDefaultAttribute reports as default for attribute 9.
            this.SetTexture(DrawMode.Normal);
            // The setters go through the resource manager, so Expose needs it present whenever a
            // name was non-empty.
            this.SetPrimaryName(string.Empty);
            this.SetSecondaryName(string.Empty);
        }
        public override ICopyable Copy(ICopyable source) {
            // Only the draw mode and the two names are copied here. The frame indices and any
            // image assigned directly are not, and the names reload the images from the resource
            // manager.
            LayerElement other = source as LayerElement;
            if (other != null) {
                this.SetTexture(other.Texture);
                // The secondary name is set before the primary name, the same order as in
                // ApplyChanges and OnResourceRename.
                this.SetSecondaryName(other.GetSecondaryName());
                this.SetPrimaryName(other.GetPrimaryName());
            }
            return base.Copy(source);
        }
        public override ICopyable Clone() {
            return new LayerElement().Copy(this);
        }
        /// <summary>
        /// ApplyState and WriteState use an as-cast, so a keyframe of another type is skipped
        /// rather than throwing.
        /// </summary>
        public override AnimationTrack CreateState() {
            return new TypedAnimationTrack<OffsetElement>();
        }
        public override void ApplyState(Keyframe keyframe) {
            OffsetElement state = keyframe as OffsetElement;
            if (state != null) {
                // The keyframe's OffsetX and OffsetY hold the primary and secondary frame indices.
                // A changed value marks 512 and the UVs are re-applied.
                this.SetPrimaryFrame(state.GetOffsetX());
                this.SetSecondaryFrame(state.GetOffsetY());
            }
            base.ApplyState(keyframe);
        }
        /// <summary>
        /// The inverse of ApplyState: the current primary and secondary frames are stored into the
        /// keyframe's OffsetX and OffsetY.
        /// </summary>
        public override void WriteState(Keyframe keyframe) {
            OffsetElement state = keyframe as OffsetElement;
            if (state != null) {
                state.SetOffsetX(this.GetPrimaryFrame());
                state.SetOffsetY(this.GetSecondaryFrame());
            }
            base.WriteState(keyframe);
        }
        protected override void OnDraw(ShapeRenderer renderer) {
            // Draws if either image is loaded. The Texture field is passed to SetStroke as the
            // draw mode.
            if (SecondaryAnimation != null || PrimaryAnimation != null) {
                renderer.SetFill(this.Layer);
                renderer.SetStroke(Texture);
                renderer.DrawItem(Renderer);
            }
        }
        /// <summary>
        /// The base state update runs first, then ApplyChanges moves whatever is dirty into the
        /// renderer.
        /// </summary>
        protected override void OnStateUpdate() {
            base.OnStateUpdate();
            this.ApplyChanges();
        }
        /// <summary>
        /// For example, the third name in the table is at position 2 and maps to 2 + 9 = 11.
        /// </summary>
        public override int GetAttributeIndex(string name) {
            int num = LayerElement.AttributeNames.IndexOf(name);
            if (num >= 0) {
                return num + 9;
            }
            return base.GetAttributeIndex(name);
        }
        /// <summary>
        /// Only 9 to 11 are answered locally. Indices below 9 and from 12 up go to the base class.
        /// </summary>
        public override string GetAttributeName(int index) {
            if (index < 9) {
                return base.GetAttributeName(index);
            }
            if (index < 12) {
                return LayerElement.AttributeNames.GetName(index - 9);
            }
            return base.GetAttributeName(index);
        }
        /// <summary>
        /// Attribute 9 is read as a UInt16 to match the ushort that GetAttribute writes. The names
        /// go through their setters, so they load at once.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader) {
            switch (index) {
            case 9:
                // Writes the field directly, with no dirty mark, unlike the name attributes.
                this.Texture = (DrawMode)ReaderExtensions.ReadUInt16(reader);
                return true;
            case 10:
                this.SetPrimaryName(ReaderExtensions.ReadString(reader));
                return true;
            case 11:
                this.SetSecondaryName(ReaderExtensions.ReadString(reader));
                return true;
            default:
                return base.SetAttribute(index, reader);
            }
        }
        public override bool GetAttribute(int index, AttributeWriter writer) {
            switch (index) {
            case 9:
                writer.Write((ushort)Texture);
                return true;
            case 10:
                writer.Write(PrimaryName);
                return true;
            case 11:
                writer.Write(SecondaryName);
                return true;
            default:
                return base.GetAttribute(index, writer);
            }
        }
        /// <summary>
        /// Names count as default only when they equal string.Empty, so a null name is reported as
        /// non-default.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            switch (index) {
            case 9:
                return Texture == DrawMode.Normal;
            case 10:
                return !(PrimaryName != string.Empty);
            case 11:
                return !(SecondaryName != string.Empty);
            default:
                return base.IsDefaultAttribute(index);
            }
        }
        /// <summary>
        /// The base Quad's 9 slots plus the three local ones.
        /// </summary>
        public override int GetAttributeCount() {
            return 12;
        }
        /// <summary>
        /// Only image renames matter here. Each slot is checked on its own, so if both names match
        /// oldName, both are renamed and reloaded right away by their setters.
        /// </summary>
        protected override void OnResourceRename(ResourceKind kind, string newName, string oldName) {
            base.OnResourceRename(kind, newName, oldName);
            if (kind != ResourceKind.Image) {
                return;
            }
            if (SecondaryName == oldName) {
                this.SetSecondaryName(newName);
            }
            if (PrimaryName == oldName) {
                this.SetPrimaryName(newName);
            }
        }
        Size2 IClothAnchor.GetSize() {
            return Shape.GetBounds().GetSize();
        }
        /// <summary>
        /// Replaces the whole shape with a new quad of the given width and height, through
        /// SetShape.
        /// </summary>
        void IClothAnchor.SetSize(Size2 value) {
            this.SetShape(new Geometry.Quad(value.GetX(), value.GetY()));
        }
        /// <summary>
        /// Only the primary image is consulted. With no primary image the current shape bounds are
        /// returned, even if a secondary image is loaded.
        /// </summary>
        Size2 IClothAnchor.GetNaturalSize() {
            if (PrimaryAnimation == null) {
                return Shape.GetBounds().GetSize();
            }
            // The size is taken from frame 0 of the primary image, whatever the current
            // PrimaryFrame is.
            return (Size2)PrimaryAnimation.CellPixelBounds(0u).GetSize();
        }
        /// <summary>
        /// The reload block comes first because the name setters mark 512, and the 512 block at the
        /// end then binds the images just reloaded.
        /// </summary>
        protected void ApplyChanges() {
            // On bit 2, each non-empty name is blanked and set again. This gets past the setter's
            // equality guard and forces a fresh LoadImage.
            if (this.IsDirty(2u)) {
                if (!string.IsNullOrEmpty(SecondaryName)) {
                    string text = SecondaryName;
                    SecondaryName = string.Empty;
                    this.SetSecondaryName(text);
                }
                if (!string.IsNullOrEmpty(PrimaryName)) {
                    string text2 = PrimaryName;
                    PrimaryName = string.Empty;
                    this.SetPrimaryName(text2);
                }
            }
            // 449 is 256 | 128 | 64 | 1. Any of those bits rebuilds the renderer corners from
            // TransformedShape.
            if (this.IsDirty(449u)) {
                Renderer.SetFromPointQuad(TransformedShape);
            }
            // 5 is 4 | 1. Either bit re-applies WorldTint to all corners.
            if (this.IsDirty(5u)) {
                Renderer.SetAllTints(WorldTint);
            }
            // The frame offsets are re-applied only when the matching image exists. A null image
            // keeps whatever offsets the renderer already holds.
            if (this.IsDirty(512u)) {
                Renderer.SetPrimary(PrimaryAnimation);
                Renderer.SetSecondary(SecondaryAnimation);
                if (PrimaryAnimation != null) {
                    // For example, PrimaryFrame = 3 passes CellBounds(3) of the primary image as
                    // the offsets. SecondaryFrame does the same for the scales.
                    Renderer.ApplyQuadAccessOffsets(PrimaryAnimation.CellBounds(PrimaryFrame));
                }
                if (SecondaryAnimation != null) {
                    Renderer.ApplyQuadAccessScales(SecondaryAnimation.CellBounds(SecondaryFrame));
                }
            }
        }
    }
}
