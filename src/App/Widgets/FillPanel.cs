/*
 * A widget that paints one filled shape covering its own local bounds, moved to its absolute
 * position and clipped to its content bounds. Each state update calls UpdateFill, which rebuilds
 * only what the dirty flags call for. It sets the bounds rectangle first, then the placed and
 * clipped shape, then the colour taken from wireColor. OnDraw paints that shape alone, and one
 * extra attribute, Filter, sits at index 14 and is accepted but never stored or written.
 */
using Core2;
using Data2;
using Geometry2;
using Serialization;

namespace App.Widgets
{
    public class FillPanel : AnchoredWidget
    {
        public const string FillKey = "fill";

        /// <summary>
        /// Unplaced rectangle of LocalBounds; fillShape is rebuilt from it.
        /// </summary>
        protected ClipRegion fillBounds;
        protected ClipRegion fillShape;

        private static readonly AttributeNameTable attributeNames;

        public FillPanel() : base()
        {
            // Both regions live as long as the widget and are refilled in place on each rebuild.
            fillBounds = new ClipRegion();
            fillShape = new ClipRegion();
        }

        public override string GetTypeName()
        {
            return FillKey;
        }

        public override void Expose()
        {
            base.Expose();
        }

        public override ICopyable Copy(ICopyable from)
        {
            return base.Copy(from);
        }

        public override ICopyable Clone()
        {
            return new FillPanel().Copy(this);
        }

        protected override void OnDraw(ShapeRenderer canvas)
        {
            // Nothing is drawn while the shape is empty.
            if (!fillShape.IsEmpty())
            {
                canvas.SetFill(BlendState.Normal);
                canvas.SetStroke(DrawMode.Normal);
                canvas.DrawItem(fillShape);
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            UpdateFill();
        }

        public override int GetAttributeIndex(string attName)
        {
            var idx = attributeNames.IndexOf(attName);
            // The single table entry maps to index 14, giving the count of 15.
            if (idx >= 0)
                return idx + 0xE;
            else
                return base.GetAttributeIndex(attName);
        }

        public override string GetAttributeName(int attIdx)
        {
            if (attIdx >= 14 && attIdx < 15)
                return attributeNames.GetName(attIdx - 0xE);
            else
                return base.GetAttributeName(attIdx);
        }

        public override int GetAttributeCount()
        {
            // +1 for Filter
            return 15;
        }

        public override bool SetAttribute(int attIdx, AttributeReader from)
        {
            switch ((FillAttribute) attIdx)
            {
                case FillAttribute.Filter:    // Ignore it
                    return true;

                default:
                    return base.SetAttribute(attIdx, from);
            }
        }

        public override bool GetAttribute(int attIdx, AttributeWriter to)
        {
            switch ((FillAttribute) attIdx)
            {
                case FillAttribute.Filter:    // Ignore it
                    return true;

                default:
                    return base.GetAttribute(attIdx, to);
            }
        }

        public override bool IsDefaultAttribute(int attIdx)
        {
            switch ((FillAttribute) attIdx)
            {
                case FillAttribute.Filter:    // Ignore it
                    return true;

                default:
                    return base.IsDefaultAttribute(attIdx);
            }
        }

        protected void UpdateFill()
        {
            // Bounds come first because the shape below is copied from them; the 3969 mask
            // includes the 256 bit, so a bounds change also rebuilds the shape.
            if (IsDirty(256u)) {
                fillBounds.SetCorners(LocalBounds());
            }

            if (IsDirty(3969u)) {
                fillShape.CopyFrom(fillBounds);
                // Copy, then offset to the absolute position, then clip, so clipping applies to
                // the placed shape.
                fillShape.Offset(AbsolutePosition());
                fillShape.ClipTo(ContentBounds());
            }

            if (IsDirty(4u)) {
                // Both regions take wireColor whenever the 4 flag is dirty.
                fillBounds.SetBlendMode(wireColor);
                fillShape.SetBlendMode(wireColor);
            }
        }

        static FillPanel()
        {
            // extra attributes of owner
            attributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(43550) });
        }
    }
}
