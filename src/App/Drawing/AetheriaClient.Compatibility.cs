/*
 * Draws two kinds of textured elements and adds three support types. ProgressBar splits its shape
 * at a fraction worked out from a clamped value and two end ratios, builds up to two quads from
 * texture cells in local space, and then copies them into a world-space draw batch. TextLabel
 * cross-fades between a start cell and an end cell of one texture, using three parts. Both follow
 * the same cycle: setters record change bits through MarkDirty, OnStateUpdate rebuilds only the
 * pieces whose bits are dirty, and OnDraw renders the result. SpanState is the keyframe that
 * animates a TextLabel, NodeFactory is a static registry that allocates scene objects by name, and
 * ItemCollection holds DataValue items drawn from an object pool.
 */
using System;
using System.Collections.Generic;

#pragma warning disable IDE0060, IDE0079

namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    using SliderOrientation = App.Widgets.SliderOrientation;
    /// <summary>
    /// Progress bar drawn as an empty and a filled textured quad, split at the current value.
    /// </summary>
    public class ProgressBar : Quad, Elements.IClothAnchor
    {
        public const string ProgressTag = "progress";

        /// <summary>
        /// Name of the image to load. A change marks bit 1024, and RebuildVertices then looks the
        /// name up and replaces texture.
        /// </summary>
        protected string resourceName;
        /// <summary>
        /// Texture whose cells supply the two quads. While it is null, or has no image, no quads
        /// are built.
        /// </summary>
        protected Core2.Texture2 texture;
        /// <summary>
        /// Cell index used for the quad between the split and the far edge. While t is exactly 1
        /// that quad is skipped.
        /// </summary>
        protected uint fromIndex;
        /// <summary>
        /// Cell index used for the quad between the start edge and the split. It defaults to 1 in
        /// the constructor and in Expose, and the quad is skipped while t is exactly 0.
        /// </summary>
        protected uint toIndex;
        /// <summary>
        /// Chooses which edge the split moves away from: the corner pairs used for the split line,
        /// and the matching texture corners, differ per orientation.
        /// </summary>
        protected SliderOrientation mode;
        /// <summary>
        /// Progress held in [0, 1] by SetValue. It is mapped into the band left between leadRatio
        /// and tailRatio.
        /// </summary>
        protected float value;
        /// <summary>
        /// Fraction of the length kept before value 0 begins, clamped to [0, 1].
        /// </summary>
        protected float leadRatio;
        /// <summary>
        /// Fraction of the length kept after value 1 ends, clamped to [0, 1].
        /// </summary>
        protected float tailRatio;
        /// <summary>
        /// Written only by UpdateTint, which stores the midpoint of the split line here.
        /// </summary>
        protected Geometry.Vector22 tint;

        /// <summary>
        /// Quads in local shape coordinates, refilled whenever the geometry bits are dirty.
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.Quad> workBatch;
        /// <summary>
        /// World-space copies of workBatch, the only list OnDraw renders. It is resized to match
        /// workBatch before each transform pass.
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.Quad> drawBatch;

        /// <summary>
        /// Names of the seven own attributes. A name's position in this table plus 10 gives its
        /// attribute index.
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames;

        /// <summary>
        /// Both batches are created with room for two quads, because at most one quad per cell
        /// index is ever added.
        /// </summary>
        public ProgressBar()
        {
            Bootstrap.Bootstrap.pbr();
            resourceName = string.Empty; toIndex = 1; tint = Geometry.Vector22.Zero;
            workBatch = new Enumerators.ReusableList<Geometry2.Quad>(2);
            drawBatch = new Enumerators.ReusableList<Geometry2.Quad>(2);
        }

        public string GetResourceName() => resourceName;
        /// <summary>
        /// Each setter marks dirty only when the stored value actually changes, so assigning the
        /// same value twice causes no rebuild. The group of bits differs by property: name, texture
        /// or index, mode, value, and ratios.
        /// </summary>
        public void SetResourceName(string name) { if (resourceName != name) { resourceName = name; MarkDirty(1024); } }
        public Core2.Texture2 GetTexture() => texture;
        public void SetTexture(Core2.Texture2 newTexture) { if (!ReferenceEquals(texture, newTexture)) { texture = newTexture; MarkDirty(512); } }
        public uint GetFromIndex() => fromIndex;
        public void SetFromIndex(uint index) { if (!fromIndex.Equals(index)) { fromIndex = index; MarkDirty(512); } }
        public uint GetToIndex() => toIndex;
        public void SetToIndex(uint index) { if (!toIndex.Equals(index)) { toIndex = index; MarkDirty(512); } }
        public SliderOrientation GetMode() => mode;
        public void SetMode(SliderOrientation newMode) { if (mode != newMode) { mode = newMode; MarkDirty(2048); } }
        public float GetValue() => value;
        /// <summary>
        /// Routes through SetValue so that the clamping and change detection also apply to copies,
        /// animation and deserialization.
        /// </summary>
        public void AssignValue(float newValue) => SetValue(newValue);
        public float GetLeadRatio() => leadRatio;
        /// <summary>
        /// The new ratio is clamped to [0, 1] before it is stored, so 1.5 becomes 1 and -0.3
        /// becomes 0.
        /// </summary>
        public void SetLeadRatio(float ratio) { if (!leadRatio.Equals(ratio)) { leadRatio = Math.Max(0, Math.Min(1, ratio)); MarkDirty(8192); } }
        public float GetTailRatio() => tailRatio;
        public void SetTailRatio(float ratio) { if (!tailRatio.Equals(ratio)) { tailRatio = Math.Max(0, Math.Min(1, ratio)); MarkDirty(8192); } }

        public override string GetTypeName() => db.StringTable.pae(8984);
        /// <summary>
        /// The texture reference is dropped after the base dispose and is not disposed here.
        /// </summary>
        public override void Dispose() { base.Dispose(); texture = null; }
        /// <summary>
        /// Resets the fields directly to the same defaults that IsDefaultAttribute checks, without
        /// calling the setters, so no dirty bits are marked by this reset.
        /// </summary>
        public override void Expose() { base.Expose(); resourceName = string.Empty; mode = SliderOrientation.LeftToRight; value = 0; leadRatio = 0; tailRatio = 0; fromIndex = 0; toIndex = 1; }

        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // Copies through the setters so that every changed property marks its dirty bit, and
            // then lets the base class copy its own state.
            if (source is ProgressBar other)
            { SetResourceName(other.resourceName); SetTexture(other.texture); SetFromIndex(other.fromIndex); SetToIndex(other.toIndex); SetMode(other.mode); AssignValue(other.value); SetLeadRatio(other.leadRatio); SetTailRatio(other.tailRatio); }
            return base.Copy(source);
        }

        /// <summary>
        /// A fresh instance gets all its state from Copy, so Clone stays correct only as long as
        /// Copy copies each field.
        /// </summary>
        public override Data2.ICopyable Clone() => new ProgressBar().Copy(this) as Data2.ICopyable;
        /// <summary>
        /// Keyframes for this element are AlphaElement values, and their alpha drives the progress
        /// value.
        /// </summary>
        public override Animation.AnimationTrack CreateState() => new Animation.TypedAnimationTrack<AlphaElement>();

        public override void ApplyState(Animation.Keyframe keyframe)
        { if (keyframe is AlphaElement alpha) AssignValue(alpha.GetAlpha()); base.ApplyState(keyframe); }
        public override void WriteState(Animation.Keyframe keyframe)
        { if (keyframe is AlphaElement alpha) alpha.SetAlpha(GetValue()); base.WriteState(keyframe); }

        protected override void OnDraw(Core2.ShapeRenderer renderer)
        {
            // Draws nothing while no quad was built, for example when there is no texture or the
            // cell indices are out of range.
            if (drawBatch.GetCount() > 0) { renderer.SetFill(Layer); renderer.SetStroke(Core2.DrawMode.Normal); renderer.DrawList(drawBatch); }
        }

        /// <summary>
        /// Runs after the base update so that the world matrix and the world tint it may refresh
        /// are in place before the batches are rebuilt.
        /// </summary>
        protected override void OnStateUpdate() { base.OnStateUpdate(); RebuildVertices(); }

        public override int GetAttributeIndex(string name)
        { int index = attributeNames.IndexOf(name); return (index < 0) ? base.GetAttributeIndex(name) : index + 10; }
        /// <summary>
        /// Indices 10 to 16 belong to this class, and anything else is passed to the base.
        /// </summary>
        public override string GetAttributeName(int index) => (index >= 10 && index < 17) ? attributeNames.GetName(index - 10) : base.GetAttributeName(index);
        /// <summary>
        /// Ten base attributes plus the seven own attributes.
        /// </summary>
        public override int GetAttributeCount() => 17;

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            // Each own attribute is read with the reader call that matches its field type, and the
            // value is passed through the same setter code uses, so clamping and dirty marking
            // apply to loaded data.
            switch ((ProgressBarAttribute)index)
            {
                case ProgressBarAttribute.ResourceName: SetResourceName(Serialization.ReaderExtensions.ReadString(reader)); return true;
                case ProgressBarAttribute.FromIndex: SetFromIndex(Serialization.ReaderExtensions.ReadUInt32(reader)); return true;
                case ProgressBarAttribute.ToIndex: SetToIndex(Serialization.ReaderExtensions.ReadUInt32(reader)); return true;
                // The orientation is stored as a 32-bit integer and cast back without a range
                // check.
                case ProgressBarAttribute.Mode: SetMode((SliderOrientation)Serialization.ReaderExtensions.ReadInt32(reader)); return true;
                case ProgressBarAttribute.Value: AssignValue(Serialization.ReaderExtensions.ReadSingle(reader)); return true;
                case ProgressBarAttribute.LeadRatio: SetLeadRatio(Serialization.ReaderExtensions.ReadSingle(reader)); return true;
                case ProgressBarAttribute.TailRatio: SetTailRatio(Serialization.ReaderExtensions.ReadSingle(reader)); return true;
                default: return base.SetAttribute(index, reader);
            }
        }
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            // Writes raw field values. Value and the two ratios are already clamped when stored,
            // so they round-trip unchanged.
            switch ((ProgressBarAttribute)index)
            {
                case ProgressBarAttribute.ResourceName: writer.Write(resourceName); return true;
                case ProgressBarAttribute.FromIndex: writer.Write(fromIndex); return true;
                case ProgressBarAttribute.ToIndex: writer.Write(toIndex); return true;
                case ProgressBarAttribute.Mode: writer.Write((int)mode); return true;
                case ProgressBarAttribute.Value: writer.Write(value); return true;
                case ProgressBarAttribute.LeadRatio: writer.Write(leadRatio); return true;
                case ProgressBarAttribute.TailRatio: writer.Write(tailRatio); return true;
                default: return base.GetAttribute(index, writer);
            }
        }
        public override bool IsDefaultAttribute(int index)
        {
            // Defaults match the constructor and Expose: empty name, cells 0 and 1, LeftToRight,
            // and zero value and ratios.
            switch ((ProgressBarAttribute)index)
            {
                case ProgressBarAttribute.ResourceName: return resourceName == string.Empty;
                case ProgressBarAttribute.FromIndex: return fromIndex == 0;
                case ProgressBarAttribute.ToIndex: return toIndex == 1;
                case ProgressBarAttribute.Mode: return mode == SliderOrientation.LeftToRight;
                case ProgressBarAttribute.Value: return value.Equals(0);
                case ProgressBarAttribute.LeadRatio: return leadRatio.Equals(0);
                case ProgressBarAttribute.TailRatio: return tailRatio.Equals(0);
                default: return base.IsDefaultAttribute(index);
            }
        }

        public virtual void SetValue(float newValue)
        {
            // Clamps to [0, 1] before comparing, so SetValue(1.4) when value is already 1 marks
            // nothing.
            newValue = Math.Max(0, newValue); newValue = Math.Min(1, newValue);
            if (!newValue.Equals(value)) { value = newValue; MarkDirty(4096); }
        }

        public virtual void UpdateTint()
        {
            // Maps value into the band between the two ratios. With leadRatio 0.1 and tailRatio
            // 0.2, value 0 gives t 0.1, value 1 gives 0.8, and value 0.5 gives 0.1 + 0.5 × 0.7 =
            // 0.45.
            float t = leadRatio + value * (1 - leadRatio - tailRatio);
            // Points are taken along the corner0 to corner1 and corner3 to corner2 edges
            // regardless of mode, so this midpoint follows the left-to-right split.
            Geometry.Vector22 start = Geometry.Vector22.Lerp(Shape.corner0, Shape.corner1, t);
            Geometry.Vector22 end = Geometry.Vector22.Lerp(Shape.corner3, Shape.corner2, t);
            Geometry.Vector22.Lerp(out tint, ref start, ref end, 0.5f);
        }

        Geometry.Size2 Elements.IClothAnchor.GetSize() => Shape.GetBounds().GetSize();
        /// <summary>
        /// Replaces the shape with a new quad of the given width and height instead of scaling the
        /// existing one.
        /// </summary>
        void Elements.IClothAnchor.SetSize(Geometry.Size2 size) => SetShape(new Geometry.Quad(size.GetX(), size.GetY()));
        Geometry.Size2 Elements.IClothAnchor.GetNaturalSize()
        {
            // State is updated before texture is read. Without a texture the size of the current
            // shape's bounds is returned, and otherwise the pixel size of cell 0.
            UpdateState();
            return (texture == null) ? Shape.GetBounds().GetSize() : (Geometry.Size2)texture.CellPixelBounds(0).GetSize();
        }

        public void RebuildVertices()
        {
            // Mask 1026 includes bit 1024, which SetResourceName marks. If no ResourceManager
            // instance exists, the texture is left as it was.
            if (IsDirty(1026))
            {
                var resources = Resources.ResourceManager.Instance;
                // SetTexture marks bit 512, which the next mask also covers.
                if (resources != null) SetTexture(resources.LoadImage(resourceName));
            }

            // Mask 15104 covers the bits marked by the texture and index setters (512), SetMode
            // (2048), SetValue (4096) and the ratio setters (8192), plus bit 256.
            if (IsDirty(15104))
            {
                UpdateTint();
                // The work list is emptied before rebuilding, so a missing texture or out-of-range
                // cells leave it empty and nothing is drawn.
                workBatch.Clear();

                if (texture != null && texture.HasImage())
                {
                    // Same mapping as UpdateTint. In every orientation, t 0 builds only the
                    // fromIndex quad and t 1 only the toIndex quad.
                    float t = leadRatio + value * (1 - leadRatio - tailRatio);

                    switch (mode)
                    {
                        // The split runs across corner0 to corner1 at fraction t. The toIndex quad
                        // covers corner0 and corner3 up to the split, and the fromIndex quad
                        // covers the rest up to corner1 and corner2.
                        case SliderOrientation.LeftToRight:
                            {
                                Geometry.Vector22 first = Geometry.Vector22.Lerp(Shape.corner0, Shape.corner1, t);
                                Geometry.Vector22 second = Geometry.Vector22.Lerp(Shape.corner3, Shape.corner2, t);

                                if (!t.Equals(1) && texture.IsInRange(fromIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(first); quad.GetVertex3().SetPosition(second);
                                    quad.GetVertex1().SetPosition(Shape.corner1); quad.GetVertex2().SetPosition(Shape.corner2);

                                    // Texture coordinates are cut at the same fraction t as the
                                    // geometry, so each quad shows only its own share of the cell
                                    // and the image is not stretched.
                                    var bounds = texture.CellBounds(fromIndex);
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetMin(), bounds.GetBottomLeft(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetTopRight(), bounds.GetMax(), t);
                                    quad.GetVertex0().SetExtent(uvFirst); quad.GetVertex3().SetExtent(uvSecond);
                                    quad.GetVertex1().SetExtent(bounds.GetBottomLeft()); quad.GetVertex2().SetExtent(bounds.GetMax());
                                    quad.SetStyle(Tint);
                                }

                                if (!t.Equals(0) && texture.IsInRange(toIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(Shape.corner0); quad.GetVertex3().SetPosition(Shape.corner3);
                                    quad.GetVertex1().SetPosition(first); quad.GetVertex2().SetPosition(second);

                                    // The toIndex quad takes the part of its cell from the cell's
                                    // starting edge up to t, which mirrors the fromIndex quad.
                                    var bounds = texture.CellBounds(toIndex);
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetMin(), bounds.GetBottomLeft(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetTopRight(), bounds.GetMax(), t);
                                    quad.GetVertex0().SetExtent(bounds.GetMin()); quad.GetVertex3().SetExtent(bounds.GetTopRight());
                                    quad.GetVertex1().SetExtent(uvFirst); quad.GetVertex2().SetExtent(uvSecond);
                                    quad.SetStyle(Tint);
                                }
                            }
                            break;
                        // The split moves from the corner0 and corner1 edge toward corner3 and
                        // corner2. The toIndex quad is the upper part down to the split line.
                        case SliderOrientation.TopToBottom:
                            {
                                Geometry.Vector22 first = Geometry.Vector22.Lerp(Shape.corner0, Shape.corner3, t);
                                Geometry.Vector22 second = Geometry.Vector22.Lerp(Shape.corner1, Shape.corner2, t);

                                if (!t.Equals(1) && texture.IsInRange(fromIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(first);
                                    quad.GetVertex1().SetPosition(second);
                                    quad.GetVertex3().SetPosition(Shape.corner3); quad.GetVertex2().SetPosition(Shape.corner2);

                                    var bounds = texture.CellBounds(fromIndex);
                                    // The texture cell is cut at t along the edge from GetMin to
                                    // GetTopRight, the edge the quad puts along its corner0 to
                                    // corner3 side.
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetMin(), bounds.GetTopRight(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetBottomLeft(), bounds.GetMax(), t);
                                    quad.GetVertex0().SetExtent(uvFirst);
                                    quad.GetVertex1().SetExtent(uvSecond);
                                    quad.GetVertex3().SetExtent(bounds.GetTopRight()); quad.GetVertex2().SetExtent(bounds.GetMax());
                                    quad.SetStyle(Tint);
                                }

                                if (!t.Equals(0) && texture.IsInRange(toIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(Shape.corner0);
                                    quad.GetVertex1().SetPosition(Shape.corner1);
                                    quad.GetVertex3().SetPosition(first);
                                    quad.GetVertex2().SetPosition(second);

                                    var bounds = texture.CellBounds(toIndex);
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetMin(), bounds.GetTopRight(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetBottomLeft(), bounds.GetMax(), t);
                                    quad.GetVertex0().SetExtent(bounds.GetMin());
                                    quad.GetVertex1().SetExtent(bounds.GetBottomLeft());
                                    quad.GetVertex3().SetExtent(uvFirst); quad.GetVertex2().SetExtent(uvSecond);
                                    quad.SetStyle(Tint);
                                }
                            }
                            break;
                        // The split is measured from corner1 back toward corner0, so the toIndex
                        // quad grows from the corner1 and corner2 side, and the fromIndex quad
                        // keeps corner0 and corner3.
                        case SliderOrientation.RightToLeft:
                            {
                                Geometry.Vector22 first = Geometry.Vector22.Lerp(Shape.corner1, Shape.corner0, t);
                                Geometry.Vector22 second = Geometry.Vector22.Lerp(Shape.corner2, Shape.corner3, t);

                                if (!t.Equals(1) && texture.IsInRange(fromIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(Shape.corner0);
                                    quad.GetVertex3().SetPosition(Shape.corner3);
                                    quad.GetVertex1().SetPosition(first);
                                    quad.GetVertex2().SetPosition(second);

                                    var bounds = texture.CellBounds(fromIndex);
                                    // Texture fractions are also measured from the cell's
                                    // bottom-left and max corners, so the cut in the cell matches
                                    // the reversed split in the shape.
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetBottomLeft(), bounds.GetMin(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetMax(), bounds.GetTopRight(), t);
                                    quad.GetVertex0().SetExtent(bounds.GetMin());
                                    quad.GetVertex3().SetExtent(bounds.GetTopRight());
                                    quad.GetVertex1().SetExtent(uvFirst); quad.GetVertex2().SetExtent(uvSecond);
                                    quad.SetStyle(Tint);
                                }

                                if (!t.Equals(0) && texture.IsInRange(toIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(first); quad.GetVertex3().SetPosition(second);
                                    quad.GetVertex1().SetPosition(Shape.corner1); quad.GetVertex2().SetPosition(Shape.corner2);

                                    var bounds = texture.CellBounds(toIndex);
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetBottomLeft(), bounds.GetMin(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetMax(), bounds.GetTopRight(), t);
                                    quad.GetVertex0().SetExtent(uvFirst); quad.GetVertex3().SetExtent(uvSecond);
                                    quad.GetVertex1().SetExtent(bounds.GetBottomLeft()); quad.GetVertex2().SetExtent(bounds.GetMax());
                                    quad.SetStyle(Tint);
                                }
                            }
                            break;
                        // The split is measured from corner3 back toward corner0, so the toIndex
                        // quad grows from the corner3 and corner2 side, and the fromIndex quad
                        // keeps corner0 and corner1.
                        case SliderOrientation.BottomToTop:
                            {
                                Geometry.Vector22 first = Geometry.Vector22.Lerp(Shape.corner3, Shape.corner0, t);
                                Geometry.Vector22 second = Geometry.Vector22.Lerp(Shape.corner2, Shape.corner1, t);

                                if (!t.Equals(1) && texture.IsInRange(fromIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(Shape.corner0); quad.GetVertex3().SetPosition(first);
                                    quad.GetVertex1().SetPosition(Shape.corner1); quad.GetVertex2().SetPosition(second);

                                    var bounds = texture.CellBounds(fromIndex);
                                    // Texture fractions run from the top-right and max corners of
                                    // the cell toward min and bottom-left, to match the reversed
                                    // split.
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetTopRight(), bounds.GetMin(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetMax(), bounds.GetBottomLeft(), t);
                                    quad.GetVertex0().SetExtent(bounds.GetMin()); quad.GetVertex3().SetExtent(uvFirst);
                                    quad.GetVertex1().SetExtent(bounds.GetBottomLeft()); quad.GetVertex2().SetExtent(uvSecond);
                                    quad.SetStyle(Tint);
                                }

                                if (!t.Equals(0) && texture.IsInRange(toIndex))
                                {
                                    var quad = workBatch.AddNew();
                                    quad.SetContext(texture);
                                    quad.GetVertex0().SetPosition(first); quad.GetVertex1().SetPosition(second);
                                    quad.GetVertex3().SetPosition(Shape.corner3); quad.GetVertex2().SetPosition(Shape.corner2);

                                    var bounds = texture.CellBounds(toIndex);
                                    var uvFirst = Geometry.Vector22.Lerp(bounds.GetTopRight(), bounds.GetMin(), t);
                                    var uvSecond = Geometry.Vector22.Lerp(bounds.GetMax(), bounds.GetBottomLeft(), t);
                                    quad.GetVertex0().SetExtent(uvFirst); quad.GetVertex1().SetExtent(uvSecond);
                                    quad.GetVertex3().SetExtent(bounds.GetTopRight()); quad.GetVertex2().SetExtent(bounds.GetMax());
                                    quad.SetStyle(Tint);
                                }
                            }
                            break;
                    }
                }
            }

            // Mask 15297 contains every bit of 15104 plus bits 1, 64 and 128, so a rebuilt work
            // list is always transformed again in the same pass.
            if (IsDirty(15297))
            {
                var count = workBatch.GetCount();
                // drawBatch is sized to workBatch first, so GetAt(i) is valid for each i below
                // count, and quads left over from an earlier, larger build are removed.
                drawBatch.TrimTo(count);
                for (int i = 0; i < count; i++) Geometry2.Quad.Transform(drawBatch.GetAt(i), WorldMatrix, workBatch.GetAt(i));
            }

            // Mask 15301 contains every bit of 15297 plus bit 4, so the world tint is reapplied to
            // each transformed quad after the transform block.
            if (IsDirty(15301))
            {
                var count = drawBatch.GetCount();
                for (int i = 0; i < count; i++) drawBatch.GetAt(i).SetStyle(WorldTint);
            }
        }

        /// <summary>
        /// Goes through SetValue, so the sum is clamped: value 0.9 plus 0.25 becomes 1, not 1.15.
        /// </summary>
        public void AddValue(float amount) => SetValue(value + amount);

        static ProgressBar()
        {
            Bootstrap.Bootstrap.pbr();
            // The order of these seven names fixes each own attribute's index, from 10 to 16.
            attributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(9004), db.StringTable.pae(9018), db.StringTable.pae(9056), db.StringTable.pae(9092), db.StringTable.pae(9118), db.StringTable.pae(9132), db.StringTable.pae(9160) });
        }
    }

    /// <summary>
    /// Shows a cross-fade between a start cell and an end cell of one texture, using a left quad, a
    /// gradient middle corner quad and a right quad.
    /// </summary>
    public class TextLabel : Quad, Elements.IClothAnchor
    {
        public const string ShiftTag = "sft";

        /// <summary>
        /// Texture read by all three parts. SetText replaces it with the image whose name equals
        /// the text.
        /// </summary>
        protected Core2.Texture2 font;
        protected string text = string.Empty;
        protected uint startIndex;
        protected uint endIndex;
        /// <summary>
        /// Cross-fade weight: the left part is drawn with alpha 1 − blendAmount and the right part
        /// with alpha blendAmount.
        /// </summary>
        protected float blendAmount;
        protected Geometry2.Quad leftPart = new Geometry2.Quad();
        protected Geometry2.CornerQuad middlePart = new Geometry2.CornerQuad();
        protected Geometry2.Quad rightPart = new Geometry2.Quad();

        private static readonly Data2.AttributeNameTable attributeNames;

        public TextLabel() { Bootstrap.Bootstrap.pbr(); }

        public string GetText() => text;
        /// <summary>
        /// A changed text looks up the image with that name in the ResourceManager instance and
        /// makes it the font. Setting the same text again does nothing.
        /// </summary>
        public void SetText(string newText) { if (text != newText) { text = newText; font = Resources.ResourceManager.Instance.LoadImage(text); MarkDirty(512); } }
        public Core2.Texture2 GetFont() => font;
        public void SetFont(Core2.Texture2 newFont) { if (!ReferenceEquals(font, newFont)) { font = newFont; MarkDirty(512); } }
        public uint GetStartIndex() => startIndex;
        public void SetStartIndex(uint index) { if (startIndex != index) { startIndex = index; MarkDirty(512); } }
        public uint GetEndIndex() => endIndex;
        public void SetEndIndex(uint index) { if (endIndex != index) { endIndex = index; MarkDirty(512); } }
        public float GetBlendAmount() => blendAmount;
        public void SetBlendAmount(float amount) { if (!blendAmount.Equals(amount)) { blendAmount = amount; MarkDirty(1024); } }

        public override string GetTypeName() => db.StringTable.pae(9184);
        /// <summary>
        /// Disposes the three parts after dropping the font reference, and only then the base.
        /// </summary>
        public override void Dispose() { font = null; leftPart.Dispose(); middlePart.Dispose(); rightPart.Dispose(); base.Dispose(); }
        /// <summary>
        /// Goes through the setters, so an emptied text also loads whatever the resource manager
        /// returns for an empty name, and the changed fields mark their bits.
        /// </summary>
        public override void Expose() { base.Expose(); leftPart.ResetVertices(); middlePart.ResetCorners(); rightPart.ResetVertices(); SetText(string.Empty); SetStartIndex(0); SetEndIndex(0); SetBlendAmount(0); }

        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // SetFont runs before SetText. When the texts differ, SetText then replaces the copied
            // font with the image loaded for the text.
            if (source is TextLabel other) { SetFont(other.GetFont()); SetText(other.GetText()); }
            return base.Copy(source);
        }

        public override Data2.ICopyable Clone() => new TextLabel().Copy(this) as Data2.ICopyable;
        public override Animation.AnimationTrack CreateState() => new Animation.TypedAnimationTrack<SpanState>();

        public override void ApplyState(Animation.Keyframe keyframe)
        {
            // Start index, end index and blend all come from the keyframe, and each setter marks
            // dirty only if its value changes.
            if (keyframe is SpanState span) { SetStartIndex(span.GetStartIndex()); SetEndIndex(span.GetEndIndex()); SetBlendAmount(span.GetBlend()); }
            base.ApplyState(keyframe);
        }

        public override void WriteState(Animation.Keyframe keyframe)
        { if (keyframe is SpanState span) span.SetStartIndex(GetStartIndex()); base.WriteState(keyframe); }

        protected override void OnDraw(Core2.ShapeRenderer renderer)
        {
            // Nothing is drawn without a font. The left part is skipped at blend exactly 1 and the
            // right part at blend exactly 0, because at those values they would be fully
            // transparent.
            if (font != null)
            {
                renderer.SetFill(Layer);
                if (!blendAmount.Equals(1)) { renderer.SetStroke(Core2.DrawMode.Normal); renderer.DrawItem(leftPart); }
                // The middle corner quad is always drawn, in gradient mode, between the left and
                // right parts.
                renderer.SetStroke(Core2.DrawMode.Gradient); renderer.DrawItem(middlePart);
                if (!blendAmount.Equals(0)) { renderer.SetStroke(Core2.DrawMode.Normal); renderer.DrawItem(rightPart); }
            }
        }

        /// <summary>
        /// Runs after the base update so that TransformedShape and WorldTint are current before the
        /// parts are rebuilt.
        /// </summary>
        protected override void OnStateUpdate() { base.OnStateUpdate(); UpdateGeometry(); }

        public override int GetAttributeIndex(string name)
        { int index = attributeNames.IndexOf(name); return (index < 0) ? base.GetAttributeIndex(name) : index + 9; }
        public override string GetAttributeName(int index) => (index >= 9 && index < 10) ? attributeNames.GetName(index - 9) : base.GetAttributeName(index);
        /// <summary>
        /// Index 9 reads the text through SetText, so loading an attribute also loads the font for
        /// it.
        /// </summary>
        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        { if ((TextLabelAttribute)index == TextLabelAttribute.Text) { SetText(Serialization.ReaderExtensions.ReadString(reader)); return true; } return base.SetAttribute(index, reader); }
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        { if ((TextLabelAttribute)index == TextLabelAttribute.Text) { writer.Write(text); return true; } return base.GetAttribute(index, writer); }
        /// <summary>
        /// Null and empty text both count as the default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        { if ((TextLabelAttribute)index == TextLabelAttribute.Text) return string.IsNullOrEmpty(text); return base.IsDefaultAttribute(index); }
        public override int GetAttributeCount() => 10;

        protected override void OnResourceRename(Resources.ResourceKind kind, string newName, string oldName)
        { base.OnResourceRename(kind, newName, oldName); if (kind != Resources.ResourceKind.Image) return; if (text == oldName) SetText(newName); }

        Geometry.Size2 Elements.IClothAnchor.GetSize() => Shape.GetBounds().GetSize();
        void Elements.IClothAnchor.SetSize(Geometry.Size2 size) => SetShape(new Geometry.Quad(size.GetX(), size.GetY()));
        /// <summary>
        /// Unlike ProgressBar, this reads font without updating state first: the shape's bounds
        /// size with no font, and otherwise the pixel size of cell 0.
        /// </summary>
        Geometry.Size2 Elements.IClothAnchor.GetNaturalSize() => font == null ? Shape.GetBounds().GetSize() : (Geometry.Size2)font.CellPixelBounds(0).GetSize();

        protected void UpdateGeometry()
        {
            // SetText ignores text equal to the current text, so the text is emptied first to
            // force a reload of the same name whenever bit 2 is dirty.
            if (IsDirty(2) && !string.IsNullOrEmpty(text)) { string current = text; text = string.Empty; SetText(current); }

            if (IsDirty(1 | 64 | 128 | 256))
            {
                // All three parts take their first points from the world-space shape, so a change
                // to the shape or the transform moves them together.
                leftPart.SetFirstPoints(TransformedShape);
                middlePart.SetFromPointQuad(TransformedShape);
                rightPart.SetFirstPoints(TransformedShape);
            }

            if (IsDirty(1 | 4 | 1024))
            {
                // One white color is reused. For blend 0.25 the left part gets alpha 0.75 and the
                // right part gets alpha 0.25, both multiplied with WorldTint.
                var color = Core2.Color2.White;
                color.AlphaFraction(1 - blendAmount);
                leftPart.SetStyle(WorldTint * color);
                middlePart.SetAllTints(WorldTint);
                color.AlphaFraction(blendAmount);
                rightPart.SetStyle(WorldTint * color);
            }

            // Bit 512 is marked by changes to the text, the font or either index. The contexts are
            // set even when font is null, and the cell rectangles only when it is not.
            if (IsDirty(512))
            {
                leftPart.SetContext(font); middlePart.SetPrimary(font); middlePart.SetSecondary(font); rightPart.SetContext(font);

                if (font != null)
                {
                    // Cell bounds for the start and end indices set the texture areas: start for
                    // the left part and the middle offsets, end for the right part and the middle
                    // scales.
                    var startBounds = font.CellBounds(startIndex);
                    var endBounds = font.CellBounds(endIndex);
                    leftPart.SetSecondPointsFromRect(startBounds);
                    middlePart.ApplyQuadAccessOffsets(startBounds); middlePart.ApplyQuadAccessScales(endBounds);
                    rightPart.SetSecondPointsFromRect(endBounds);
                }
            }
        }

        static TextLabel()
        {
            Bootstrap.Bootstrap.pbr();
            attributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(9194) });
        }
    }

    /// <summary>
    /// Keyframe for TextLabel animation, holding a start index, an end index and a blend weight.
    /// </summary>
    internal class SpanState : SizedElement
    {
        protected uint startIndex;
        protected uint endIndex;
        protected float blend;

        private static readonly Data2.AttributeNameTable attributeNames;

        public SpanState() { Bootstrap.Bootstrap.pbr(); }

        public uint GetStartIndex() => startIndex;
        public void SetStartIndex(uint index) => startIndex = index;
        public uint GetEndIndex() => endIndex;
        public void SetEndIndex(uint index) => endIndex = index;
        public float GetBlend() => blend;
        public void SetBlend(float amount) => blend = amount;

        /// <summary>
        /// Resets the three fields directly to zero after the base reset.
        /// </summary>
        public override void Expose() { base.Expose(); startIndex = 0; endIndex = 0; blend = 0; }

        public override Data2.ICopyable Copy(Data2.ICopyable source)
        { if (source is SpanState other) { SetStartIndex(other.startIndex); SetEndIndex(other.GetEndIndex()); SetBlend(other.GetBlend()); } return base.Copy(source); }

        public override Data2.ICopyable Clone() => new SpanState().Copy(this) as Data2.ICopyable;

        public override bool Lerp(Animation.Keyframe first, Animation.Keyframe second, float amount)
        {
            // The start index steps from the first keyframe's to the second's only once amount
            // reaches 1, while the blend follows amount itself. With amount 0.4, blend is 0.4 and
            // the start index is still the first keyframe's.
            if (first is SpanState start && second is SpanState end) { SetStartIndex(amount < 1 ? start.startIndex : end.startIndex); SetEndIndex(end.GetStartIndex()); SetBlend(amount); }
            return base.Lerp(first, second, amount);
        }

        public override int GetAttributeIndex(string name)
        { int index = attributeNames.IndexOf(name); return (index < 0) ? base.GetAttributeIndex(name) : index + 13; }
        public override string GetAttributeName(int index) => (index >= 13 && index < 14) ? attributeNames.GetName(index - 13) : base.GetAttributeName(index);
        public override int GetAttributeCount() => 14;

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        { if (index == 13) { SetStartIndex(Serialization.ReaderExtensions.ReadUInt32(reader)); return true; } return base.SetAttribute(index, reader); }
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        { if (index == 13) { writer.Write(startIndex); return true; } return base.GetAttribute(index, writer); }
        public override bool IsDefaultAttribute(int index)
        { if (index == 13) return startIndex == 0; return base.IsDefaultAttribute(index); }

        static SpanState()
        {
            Bootstrap.Bootstrap.pbr();
            attributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(9208) });
        }
    }
}

namespace Registry
{
    /// <summary>
    /// Registry of scene objects that the rest of the program reaches through the static Instance.
    /// </summary>
    public class NodeFactory : Components2.ModuleRegistry<App.Drawing.SceneObject>
    {
        public static NodeFactory Instance;

        /// <summary>
        /// The constructor is protected, so the only instance is the one the static constructor
        /// creates. NodeProvider is its first registered module.
        /// </summary>
        protected NodeFactory() { Bootstrap.Bootstrap.pbr(); AddModule(new Providers.NodeProvider()); }

        public override App.Drawing.SceneObject Allocate(string name)
        {
            // Delegates to the module registry unchanged and returns its result as is.
            App.Drawing.SceneObject created = base.Allocate(name);
            return created;
        }

        static NodeFactory() { Bootstrap.Bootstrap.pbr(); Instance = new NodeFactory(); }
    }
}

namespace Execution
{
    /// <summary>
    /// Collection of data values taken from and returned to an object pool.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Item")]
    public class ItemCollection : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<Components.DataValue>, Components.IResettable, System.IDisposable
    {
        /// <summary>
        /// Every element here is owned by the collection and comes from factory. Each removal path
        /// returns the element to the pool before dropping it from the array.
        /// </summary>
        protected Enumerators.ResizableArray<Components.DataValue> items;
        /// <summary>
        /// Pool for taking and returning items. It must be set before Add, InsertItem, Resize or
        /// any removal, because each of those calls it.
        /// </summary>
        protected Enumerators.ObjectPool<Components.DataValue> factory;

        public ItemCollection() { Bootstrap.Bootstrap.pbr(); items = new Enumerators.ResizableArray<Components.DataValue>(); }

        public Enumerators.ObjectPool<Components.DataValue> GetFactory() => factory;
        public void SetFactory(Enumerators.ObjectPool<Components.DataValue> value) => factory = value;
        public Components.DataValue GetItem(int index) => items.GetAt(index);
        public int GetCapacity() => items.GetCapacity();
        public void SetCapacity(int capacity) => items.EnsureCapacity(capacity);
        public int GetCount() => items.Count;

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetItemEnumerator(); }
        System.Collections.Generic.IEnumerator<Components.DataValue> System.Collections.Generic.IEnumerable<Components.DataValue>.GetEnumerator() { return GetItemEnumerator(); }

        /// <summary>
        /// Both interface enumerators go straight over the backing array, with no copy of the
        /// items.
        /// </summary>
        private Enumerators.ArrayEnumerator<Components.DataValue> GetItemEnumerator() => items.GetFastEnumerator();

        /// <summary>
        /// Items are returned to the pool before the pool reference is dropped. Otherwise Clear
        /// would have no pool to return them to.
        /// </summary>
        public void Dispose() { Clear(); factory = null; }
        public void Reset() { Clear(); }

        public void Clear()
        {
            // Returns every item to the pool, then empties the array, so no stale references
            // remain in the array.
            for (int i = 0; i < items.Count; i++) { factory.Return(items[i]); }
            items.Clear();
        }

        public void Resize(int size)
        {
            // Shrinking returns items from the back down to the new size before the array shrinks.
            // Growing fills each new slot with a fresh pooled item. Count 5 resized to 3 returns
            // items 4 and 3, and count 3 resized to 6 takes three new items.
            for (int i = items.Count - 1; i >= size; i--) { factory.Return(items[i]); }
            int oldCount = items.Count;
            items.Resize(size);
            for (int i = oldCount; i < size; i++) { items[i] = factory.Take(); }
        }

        /// <summary>
        /// The given value is copied into a pooled item, so later changes to the caller's object do
        /// not affect the stored entry.
        /// </summary>
        public void Add(Components.DataValue value) { var item = factory.Take(); item.CopyFrom(value); items.Append(item); }
        public void InsertItem(int index, Components.DataValue value) { var item = factory.Take(); item.CopyFrom(value); items.Insert(index, item); }

        public void RemoveItemAt(int index)
        {
            var item = items.GetAt(index);
            // A null slot is left in place and nothing is removed.
            if (item == null) return;
            factory.Return(item);
            items.RemoveAt(index);
        }

        public void RemoveLast()
        { var item = items.LastItem(); if (item != null) { factory.Return(item); items.RemoveLast(); } }

        public int IndexOf(Components.DataValue value)
        {
            // Compares with EqualsValue, not by reference, and returns the first matching index,
            // or -1 when no item matches or the collection is empty.
            for (int i = 0; i < items.Count; i++)
                if (items[i].EqualsValue(value)) return i;
            return -1;
        }
    }
}
