/*
 * Builds and draws a textured strip of width Width along the inherited polyline points. Each
 * straight segment becomes one quad, and each joint between two segments becomes SegmentCount
 * quads sampled from two quadratic curves that round the corner. Setters record dirty bits with
 * MarkDirty, and RebuildConductor runs from OnStateUpdate after the base updates. It redoes only
 * the stages whose masks IsDirty accepts: local geometry into Quads, world-space vertices into
 * Nodes, then texture and tint. OnDraw and OnDrawWire draw from Nodes.
 */
using Components;
using Core2;
using Data2;
using Enumerators;
using Geometry;
using Geometry2;
using Resources;
using ResourceManager = Resources.ResourceManager;
using Serialization;
using System;
using System.Runtime.CompilerServices;
namespace App.Drawing
{
    using Geometry = global::Geometry;
    /// <summary>
    /// Conductor class.
    /// </summary>
    public class ConductorElement : PolylineElement
    {
        public const string ConductorKind = "conductor";
        protected Texture2 Texture;
        protected string TextureName;
        protected uint TextureFrame;
        protected float Width;
        protected int SegmentCount;
        /// <summary>
        /// World-space render quads; RebuildConductor fills entry k from Quads[k] transformed by
        /// WorldMatrix and then sets its texture and tint.
        /// </summary>
        protected ReusableList<Geometry2.Quad> Nodes;
        /// <summary>
        /// Local-space strip geometry with stride SegmentCount + 1: slot i * stride holds segment
        /// i's straight quad, and the next SegmentCount slots hold the joint that follows it.
        /// </summary>
        protected ResizableArray<Geometry.Quad> Quads;
        /// <summary>
        /// Position n in this table answers for attribute index n + 11, placed after the indexes
        /// the base class uses.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            db.StringTable.pae(8476),
            db.StringTable.pae(8490),
            db.StringTable.pae(8508)
        });
        public ConductorElement()
        {
            TextureName = string.Empty;
            Nodes = new ReusableList<Geometry2.Quad>();
            Quads = new ResizableArray<Geometry.Quad>();
        }
        /// <summary>
        /// Gets the texture name.
        /// </summary>
        [SpecialName]
        public string GetTextureName()
        {
            return TextureName;
        }
        /// <summary>
        /// Sets the texture name.
        /// </summary>
        [SpecialName]
        public void SetTextureName(string value)
        {
            // An equal name returns early, so repeating a name neither reloads the image nor marks
            // bit 512; RebuildConductor clears the name before re-setting it to force a reload.
            if (TextureName != value)
            {
                TextureName = value;
                Texture = ResourceManager.Instance.LoadImage(TextureName);
                MarkDirty(512u);
            }
        }
        [SpecialName]
        public Texture2 GetTexture()
        {
            return Texture;
        }
        [SpecialName]
        public void SetTexture(Texture2 value)
        {
            // A texture set here can differ from TextureName; when dirty bit 2 is set and the name
            // is not empty, RebuildConductor reloads from the name and replaces it.
            if (Texture != value)
            {
                Texture = value;
                MarkDirty(512u);
            }
        }
        /// <summary>
        /// Gets the texture index.
        /// </summary>
        [SpecialName]
        public uint GetTextureFrame()
        {
            return TextureFrame;
        }
        /// <summary>
        /// Sets the texture index.
        /// </summary>
        [SpecialName]
        public void SetTextureFrame(uint value)
        {
            if (TextureFrame != value)
            {
                TextureFrame = value;
                MarkDirty(512u);
            }
        }
        [SpecialName]
        public float GetWidth()
        {
            return Width;
        }
        [SpecialName]
        public void SetWidth(float value)
        {
            // float.Equals treats NaN as equal to NaN, so assigning NaN again does not mark bit
            // 1024 a second time.
            if (!value.Equals(Width))
            {
                Width = value;
                MarkDirty(1024u);
            }
        }
        /// <summary>
        /// Gets the number of curve segments per joint.
        /// </summary>
        [SpecialName]
        public int GetSegmentCount()
        {
            return SegmentCount;
        }
        /// <summary>
        /// Sets the number of curve segments per joint.
        /// </summary>
        [SpecialName]
        public void SetSegmentCount(int value)
        {
            // With a count of zero the joints get no slots: the quad count is segmentTotal, stride
            // is 1 and the joint loop never runs.
            if (SegmentCount != value)
            {
                SegmentCount = value;
                MarkDirty(1024u);
            }
        }
        public override string GetTypeName()
        {
            return db.StringTable.pae(8454);
        }
        public override void Dispose()
        {
            base.Dispose();
            Texture = null;
        }
        public override void Expose()
        {
            base.Expose();
            // These are the values IsDefaultAttribute tests for; they are written straight to the
            // fields, so no dirty bit is marked.
            TextureName = string.Empty;
            TextureFrame = 0u;
            Width = 8f;
            SegmentCount = 2;
        }
        public override ICopyable Copy(ICopyable source)
        {
            // Copying through the setters marks dirty bits only for differing values and reloads
            // the image by name instead of taking the source's Texture; a source of another type
            // only gets the base copy.
            ConductorElement conductor = source as ConductorElement;
            if (conductor != null)
            {
                SetTextureName(conductor.GetTextureName());
                SetTextureFrame(conductor.TextureFrame);
                SetWidth(conductor.Width);
                SetSegmentCount(conductor.SegmentCount);
            }
            return base.Copy(source);
        }
        public override ICopyable Clone()
        {
            return new ConductorElement().Copy(this);
        }
        protected override void OnDraw(ShapeRenderer paint)
        {
            // Nodes is filled only by RebuildConductor, so nothing is drawn until a rebuild has
            // produced quads.
            if (Nodes.GetCount() > 0)
            {
                paint.SetFill(Layer);
                paint.SetStroke(DrawMode.None);
                paint.DrawList(Nodes);
            }
        }
        protected override void OnDrawWire(ShapeRenderer paint, Color2 color)
        {
            base.OnDrawWire(paint, color);
            for (int i = 0; i < Nodes.GetCount(); i++)
            {
                paint.DrawQuad(Nodes.GetAt(i), color);
            }
        }
        protected override void OnUpdate(float elapsedSeconds)
        {
            base.OnUpdate(elapsedSeconds);
        }
        protected override void OnStateUpdate()
        {
            // The base update runs first so WorldMatrix and RenderPoints are current before
            // RebuildConductor transforms the quads with WorldMatrix.
            base.OnStateUpdate();
            RebuildConductor();
        }
        public override int GetAttributeIndex(string name)
        {
            int num = AttributeNames.IndexOf(name);
            if (num >= 0)
            {
                return num + 11;
            }
            return base.GetAttributeIndex(name);
        }
        public override string GetAttributeName(int index)
        {
            if (index >= 11 && index < 14)
            {
                return AttributeNames.GetName(index - 11);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            return 14;
        }
        public override bool SetAttribute(int index, AttributeReader source)
        {
            ConductorAttribute attribute = (ConductorAttribute)index;
            switch (attribute)
            {
                case ConductorAttribute.Texture:
                    SetTextureName(ReaderExtensions.ReadString(source));
                    return true;
                case ConductorAttribute.Width:
                    SetWidth(ReaderExtensions.ReadSingle(source));
                    return true;
                case ConductorAttribute.Segments:
                    SetSegmentCount(ReaderExtensions.ReadInt32(source));
                    return true;
                default:
                    return base.SetAttribute(index, source);
            }
        }
        public override bool GetAttribute(int index, AttributeWriter dest)
        {
            ConductorAttribute attribute = (ConductorAttribute)index;
            switch (attribute)
            {
                case ConductorAttribute.Texture:
                    dest.Write(TextureName);
                    return true;
                case ConductorAttribute.Width:
                    dest.Write(Width);
                    return true;
                case ConductorAttribute.Segments:
                    dest.Write(SegmentCount);
                    return true;
                default:
                    return base.GetAttribute(index, dest);
            }
        }
        public override bool IsDefaultAttribute(int index)
        {
            ConductorAttribute attribute = (ConductorAttribute)index;
            switch (attribute)
            {
                case ConductorAttribute.Texture:
                    return string.IsNullOrEmpty(TextureName);
                case ConductorAttribute.Width:
                    return Width.Equals(8f);
                case ConductorAttribute.Segments:
                    return SegmentCount == 2;
                default:
                    return base.IsDefaultAttribute(index);
            }
        }
        protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
        {
            base.OnResourceRename(kind, newName, oldName);
            if (kind != ResourceKind.Image)
            {
                return;
            }
            if (TextureName != oldName)
            {
                return;
            }
            // A rename moves the texture to newName only if the current name equals oldName.
            SetTextureName(newName);
        }
        /// <summary>
        /// Updates the state of the conductor line.
        /// </summary>
        protected void RebuildConductor()
        {
            // Clearing TextureName first makes SetTextureName see a change, so it reloads the
            // image and marks bit 512; since 1985 includes 512, the texture pass below applies it
            // in this same call.
            if (IsDirty(2u) && !string.IsNullOrEmpty(TextureName))
            {
                string name = TextureName;
                TextureName = string.Empty;
                SetTextureName(name);
            }
            // 1280 is 256, marked by point changes, plus 1024, marked by SetWidth and
            // SetSegmentCount.
            if (IsDirty(1280u))
            {
                float halfWidth = Width * 0.5f;
                int segmentTotal = Points.GetCount() - 1;
                int jointTotal = segmentTotal - 1;
                // Example: 3 points and SegmentCount 2 give 2 segments and 1 joint, so 2 + 1 * 2 =
                // 4 slots; with 1 point the sum is 0 + (-1) * 2 = -2, Max clamps it to 0, and
                // nothing is written.
                Quads.Resize(System.Math.Max(segmentTotal + jointTotal * SegmentCount, 0));
                // With stride 3 in that example, segment 0 sits at slot 0, the joint's quads at 1
                // and 2, and segment 1 at 3.
                int stride = SegmentCount + 1;
                Geometry.Quad quad = Geometry.Quad.Empty;
                QuadraticCurve outerCurve = new QuadraticCurve();
                QuadraticCurve innerCurve = new QuadraticCurve();
                float step = 1f / SegmentCount;
                LineSegment previous = LineSegment.Empty;
                float previousLength = 0f;
                Vector22 previousNormal = Vector22.Zero;
                Vector22 previousDirection = Vector22.Zero;
                Vector22 previousOffset = Vector22.Zero;
                // trim is the cut length at the joint just handled; previousTrim is the cut at the
                // start of the previous segment.
                float previousTrim = 0f;
                float trim = 0f;
                // Offsets along a segment's direction that pull its straight quad back from the
                // joints; the first segment's start and the last segment's end stay at zero.
                Vector22 previousStartTrim = Vector22.Zero;
                Vector22 endTrim = Vector22.Zero;
                int i = 0;
                for (; i < segmentTotal; i++)
                {
                    LineSegment segment = Points.GetSegment(i);
                    float length = segment.Length;
                    // A zero-length segment takes an inverseLength of zero, so its normal,
                    // direction and offset are zero rather than non-finite values.
                    float inverseLength = length > 0f ? 1f / length : 0f;
                    Vector22 normal = LineSegment.UnitDirection(segment) * inverseLength;
                    Vector22 direction = segment.Direction() * inverseLength;
                    Vector22 offset = normal * halfWidth;
                    Vector22 startTrim = Vector22.Zero;
                    Vector22 nextEndTrim = Vector22.Zero;
                    // Each segment after the first closes the joint with the previous one and only
                    // then writes the previous segment's straight quad, because that quad's end
                    // trim depends on this joint.
                    if (i > 0)
                    {
                        Vector22 bisector = previousNormal + normal;
                        // If the two vectors cancel, as when the path turns straight back, their
                        // sum has no direction and previousDirection is used instead before
                        // normalizing.
                        if (Vector22.ApproximatelyEqual(bisector, Vector22.Zero, 0.0001f))
                        {
                            bisector = previousDirection;
                        }
                        bisector = Vector22.Normalized(bisector);
                        float angle = Vector22.Angle(previousDirection, direction);
                        // An angle whose magnitude falls below π/4 or above 3π/4 is replaced by
                        // that bound, which keeps the miter length finite.
                        if (System.Math.Abs(angle) < 0.7853982f)
                        {
                            angle = 0.7853982f;
                        }
                        if (System.Math.Abs(angle) > 2.3561945f)
                        {
                            angle = 2.3561945f;
                        }
                        // Example: Width 8 gives halfWidth 4; for a right angle, miter = 4 /
                        // cos(π/4) ≈ 5.66 and trim = 5.66 * sin(π/4) = 4; at the 3π/4 bound trim
                        // grows to about 9.66.
                        float miter = halfWidth / MathUtil.Cos(angle * 0.5f);
                        trim = System.Math.Abs(miter * MathUtil.Sin(angle * 0.5f));
                        endTrim = previousDirection * trim;
                        startTrim = direction * trim;
                        Vector22 miterOffset = bisector * miter;
                        // The previous segment must be longer than the cuts at both its ends;
                        // otherwise its slot gets an all-zero quad, so later slot positions are
                        // unchanged.
                        if (previousLength > previousTrim + trim)
                        {
                            quad.SetCorner0(previous.Start + previousOffset + previousStartTrim);
                            quad.SetCorner3(previous.Start - previousOffset + previousStartTrim);
                            quad.SetCorner1(previous.End + previousOffset - endTrim);
                            quad.SetCorner2(previous.End - previousOffset - endTrim);
                            Quads[(i - 1) * stride] = quad;
                        }
                        else
                        {
                            quad.SetCorner0(Vector22.Zero);
                            quad.SetCorner3(Vector22.Zero);
                            quad.SetCorner1(Vector22.Zero);
                            quad.SetCorner2(Vector22.Zero);
                            Quads[(i - 1) * stride] = quad;
                        }
                        // Both curves run from the trimmed end of the previous segment's edge to
                        // the trimmed start of this segment's edge, bending toward the corner
                        // shifted by miterOffset on each side.
                        outerCurve.StartPoint = previous.End + previousOffset - endTrim;
                        outerCurve.ControlPoint = previous.End + miterOffset;
                        outerCurve.EndPoint = segment.Start + offset + startTrim;
                        innerCurve.StartPoint = previous.End - previousOffset - endTrim;
                        innerCurve.ControlPoint = previous.End - miterOffset;
                        innerCurve.EndPoint = segment.Start - offset + startTrim;
                        float t = 0f;
                        // Quad j spans curve parameters t to t + step, so consecutive quads share
                        // edges; for SegmentCount 2 they cover 0 to 0.5 and 0.5 to 1.
                        for (int j = 0; j < SegmentCount; j++)
                        {
                            quad.SetCorner0(outerCurve.Evaluate(t));
                            quad.SetCorner3(innerCurve.Evaluate(t));
                            quad.SetCorner1(outerCurve.Evaluate(t + step));
                            quad.SetCorner2(innerCurve.Evaluate(t + step));
                            Quads[(i - 1) * stride + j + 1] = quad;
                            t += step;
                        }
                    }
                    previous = segment;
                    previousLength = length;
                    previousNormal = normal;
                    previousDirection = direction;
                    previousOffset = offset;
                    previousTrim = trim;
                    previousStartTrim = startTrim;
                    // nextEndTrim is always zero, so after the loop endTrim is zero and the last
                    // segment's end is not cut back.
                    endTrim = nextEndTrim;
                }
                // i equals segmentTotal here, so this writes the last segment's straight quad,
                // which only has a start cut to fit.
                if (i > 0)
                {
                    if (previousLength > previousTrim)
                    {
                        quad.SetCorner0(previous.Start + previousOffset + previousStartTrim);
                        quad.SetCorner3(previous.Start - previousOffset + previousStartTrim);
                        quad.SetCorner1(previous.End + previousOffset - endTrim);
                        quad.SetCorner2(previous.End - previousOffset - endTrim);
                        Quads[(i - 1) * stride] = quad;
                    }
                    else
                    {
                        quad.SetCorner0(Vector22.Zero);
                        quad.SetCorner3(Vector22.Zero);
                        quad.SetCorner1(Vector22.Zero);
                        quad.SetCorner2(Vector22.Zero);
                        Quads[(i - 1) * stride] = quad;
                    }
                }
            }
            // 1473 adds 128, 64 and 1 to 1280, so a transform change re-projects the existing
            // quads without recomputing their local geometry.
            if (IsDirty(1473u))
            {
                // The loop reads Nodes.GetAt(k) for each k below Quads.Count and relies on TrimTo
                // leaving that many entries.
                Nodes.TrimTo(Quads.Count);
                for (int k = 0; k < Quads.Count; k++)
                {
                    Geometry.Quad source = Quads[k];
                    Geometry2.Quad node = Nodes.GetAt(k);
                    // Corners 0 and 1 lie on the +offset edge and 3 and 2 on the -offset edge,
                    // with 0 and 3 at the start and 1 and 2 at the end.
                    node.GetVertex0().SetPosition(WorldMatrix * source.GetCorner0());
                    node.GetVertex3().SetPosition(WorldMatrix * source.GetCorner3());
                    node.GetVertex1().SetPosition(WorldMatrix * source.GetCorner1());
                    node.GetVertex2().SetPosition(WorldMatrix * source.GetCorner2());
                }
            }
            if (IsDirty(1985u))
            {
                Geometry.Bounds frame = (Texture != null) ? Texture.CellBounds(TextureFrame) : Geometry.Bounds.Empty;
                for (int l = 0; l < Quads.Count; l++)
                {
                    Geometry2.Quad node = Nodes.GetAt(l);
                    node.SetSecondPointsFromRect(frame);
                    node.SetContext(Texture);
                }
            }
            // 1284 adds bit 4 to the geometry bits, so nodes rebuilt above also get the current
            // WorldTint.
            if (IsDirty(1284u))
            {
                for (int m = 0; m < Quads.Count; m++)
                {
                    Nodes.GetAt(m).SetStyle(WorldTint);
                }
            }
        }
    }
}
