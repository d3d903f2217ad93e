/*
 * Keeps a widget's horizontal anchor, vertical anchor and stretch mode, and re-places the widget
 * inside its parent when layout runs. Each setter stores a new value only if it differs and then
 * marks dirty bit 8192. OnStateUpdate calls ApplyAnchor, which does work only when one of its
 * dirty bits is set. It first applies the stretch mode, then vertical alignment, then horizontal
 * alignment, all within the parent's local bounds minus this widget's margin. The three settings
 * are serialized as attributes 11 to 13, placed after the base widget's attributes, with names
 * held in a static table.
 */
namespace App.Widgets {
    using Geometry = global::Geometry;
    using App.Widgets.Anchoring;
    /// <summary>
    /// A widget that positions and stretches itself inside its parent's local bounds, reduced by
    /// its own margin, whenever its layout is marked dirty.
    /// </summary>
    public class AnchoredWidget : Widget {
        public const string AnchorTypeName = "anchor";
        
        protected HorizontalAlignment horizontalAnchor;
        
        protected VerticalAlignment verticalAnchor;
        
        protected StretchMode anchorMode;
        
        /// <summary>
        /// Holds the three anchor attribute names; the order in this table sets each name's index.
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames;

        /// <summary>
        /// anchorMode is not set here, so it keeps the enum default, None, the first member.
        /// </summary>
        public AnchoredWidget() {
            this.horizontalAnchor = HorizontalAlignment.None;
            this.verticalAnchor = VerticalAlignment.None;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public HorizontalAlignment HorizontalAnchor() {
            return this.horizontalAnchor;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetHorizontalAnchor(HorizontalAlignment value) {
            // The equality check skips redundant dirty marks, so setting the same value twice
            // triggers no extra layout pass.
            if ((this.horizontalAnchor != value)) {
                this.horizontalAnchor = value;
                // Bit 8192 is part of the mask ApplyAnchor checks, so a changed anchor re-places
                // the widget on the next state update.
                this.MarkDirty(8192u);
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public VerticalAlignment VerticalAnchor() {
            return this.verticalAnchor;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetVerticalAnchor(VerticalAlignment value) {
            if ((this.verticalAnchor != value)) {
                this.verticalAnchor = value;
                this.MarkDirty(8192u);
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public StretchMode AnchorMode() {
            return this.anchorMode;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetAnchorMode(StretchMode value) {
            if ((this.anchorMode != value)) {
                this.anchorMode = value;
                this.MarkDirty(8192u);
            }
        }
        
        public override string GetTypeName() {
            return db.StringTable.Lookup(1574);
        }
        
        public override void Expose() {
            base.Expose();
            // Fields are assigned directly, bypassing the setters, so Expose marks nothing dirty;
            // the None values match what IsDefaultAttribute treats as default.
            this.horizontalAnchor = HorizontalAlignment.None;
            this.verticalAnchor = VerticalAlignment.None;
            this.anchorMode = StretchMode.None;
        }
        
        public override Data2.ICopyable Copy(Data2.ICopyable source) {
            // When the source is not an AnchoredWidget, only the base copy runs and the anchors
            // keep their current values.
            AnchoredWidget other = (source as AnchoredWidget);
            if ((other != null)) {
                // Copying goes through the setters, so any anchor that differs marks the layout
                // dirty on this widget.
                this.SetHorizontalAnchor(other.horizontalAnchor);
                this.SetVerticalAnchor(other.verticalAnchor);
                this.SetAnchorMode(other.anchorMode);
            }
            return base.Copy(source);
        }
        
        public override Data2.ICopyable Clone() {
            // Clone builds a fresh widget and copies this one into it, so a clone gets the same
            // anchor settings and base state.
            return new AnchoredWidget().Copy(this);
        }
        
        protected override void OnStateUpdate() {
            // The anchor is applied before the base update, so the adjusted placement is turned
            // into absolute bounds during the same pass.
            this.ApplyAnchor();
            base.OnStateUpdate();
        }
        
        public override int GetAttributeIndex(string name) {
            int index = attributeNames.IndexOf(name);
            if ((index >= 0)) {
                // Anchor attributes take the global indices 11 to 13, directly after the 11 used
                // by Widget.
                return (index + 11);
            }
            return base.GetAttributeIndex(name);
        }
        
        public override string GetAttributeName(int index) {
            // Indices 11, 12 and 13 map back to table positions 0, 1 and 2; anything else is
            // resolved by the base.
            if (((index >= 11) 
                        && (index < 14))) {
                return attributeNames.GetName((index - 11));
            }
            return base.GetAttributeName(index);
        }
        
        public override int GetAttributeCount() {
            // The count is 11 base attributes plus the 3 anchor names.
            return 14;
        }
        
        public override bool SetAttribute(int index, Serialization.AttributeReader reader) {
            // The index is cast to AnchorAttribute; an index matching none of the three anchor
            // members falls through to the base.
            AnchorAttribute attribute = ((AnchorAttribute)(index));
            switch (attribute) {
                case AnchorAttribute.HorizontalAnchor:
                    // Stored as an Int32 and cast to the enum, so reading 2 gives
                    // HorizontalAlignment.Center.
                    this.SetHorizontalAnchor(((HorizontalAlignment)(Serialization.ReaderExtensions.ReadInt32(reader))));
                    return true;
                case AnchorAttribute.VerticalAnchor:
                    this.SetVerticalAnchor(((VerticalAlignment)(Serialization.ReaderExtensions.ReadInt32(reader))));
                    return true;
                case AnchorAttribute.AnchorMode:
                    this.SetAnchorMode(((StretchMode)(Serialization.ReaderExtensions.ReadInt32(reader))));
                    return true;
                default:
                    return base.SetAttribute(index, reader);
            }
        }
        
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer) {
            AnchorAttribute attribute = ((AnchorAttribute)(index));
            switch (attribute) {
                case AnchorAttribute.HorizontalAnchor:
                    // Written as the enum's integer value, the same form SetAttribute reads back.
                    writer.Write(((int)(this.horizontalAnchor)));
                    return true;
                case AnchorAttribute.VerticalAnchor:
                    writer.Write(((int)(this.verticalAnchor)));
                    return true;
                case AnchorAttribute.AnchorMode:
                    writer.Write(((int)(this.anchorMode)));
                    return true;
                default:
                    return base.GetAttribute(index, writer);
            }
        }
        
        public override bool IsDefaultAttribute(int index) {
            AnchorAttribute attribute = ((AnchorAttribute)(index));
            switch (attribute) {
                case AnchorAttribute.HorizontalAnchor:
                    // Each anchor setting counts as default only when it is None, the value set by
                    // Expose.
                    return (this.horizontalAnchor == HorizontalAlignment.None);
                case AnchorAttribute.VerticalAnchor:
                    return (this.verticalAnchor == VerticalAlignment.None);
                case AnchorAttribute.AnchorMode:
                    return (this.anchorMode == StretchMode.None);
                default:
                    return base.IsDefaultAttribute(index);
            }
        }
        
        protected void ApplyAnchor() {
            // 9601 is the sum of bits 1, 128, 256, 1024 and 8192, so a move, a resize or an anchor
            // change all re-apply the anchor.
            if (this.IsDirty(9601u)) {
                // Without a parent, or with a parent that is not a Widget, the anchor leaves
                // position and size unchanged.
                Widget parent = (this.GetParent() as Widget);
                if ((parent != null)) {
                    // Example: a 200x100 parent with a 10-pixel margin on every side gives the
                    // area (10, 10, 180, 80).
                    Geometry.Rect2 area = (parent.LocalBounds() - this.margin);
                    // StretchMode.None matches no case here, so size and position are left for the
                    // alignment steps below.
                    switch (this.anchorMode) {
                        // Vertical and horizontal stretching set the position to the area's
                        // origin on that axis. An alignment applied below may then move it.
                        case StretchMode.Vertical:
                            this.SetY(area.GetTop());
                            this.SetHeight(area.GetHeight());
                            break;
                        case StretchMode.Horizontal:
                            this.SetX(area.GetLeft());
                            this.SetWidth(area.GetWidth());
                            break;
                        case StretchMode.Both:
                            this.SetBounds(area);
                            break;
                    }
                    // VerticalAlignment.None matches no case, so Y keeps whatever value stretching
                    // or earlier code gave it.
                    switch (this.verticalAnchor) {
                        case VerticalAlignment.Top:
                            this.SetY(area.Min.Y);
                            break;
                        case VerticalAlignment.Middle:
                            // Middle alignment with an area height of 80 at Y=10 and a child
                            // height of 20 gives Y = 10 + (80 - 20) / 2 = 40. Integer division
                            // rounds odd remainders toward zero.
                            this.SetY((area.Min.Y + ((area.GetHeight() - this.Height()) 
                                            / 2)));
                            break;
                        case VerticalAlignment.Bottom:
                            // Bottom puts the widget's lower edge on the area's lower edge: with
                            // the area at Y=10, height 80, and a child height of 20, Y = 10 + 80 -
                            // 20 = 70.
                            this.SetY(((area.Min.Y + area.GetHeight()) 
                                            - this.placement2.GetHeight()));
                            break;
                    }
                    // Horizontal alignment runs last, so it can override the X position set by
                    // horizontal or full stretching.
                    switch (this.horizontalAnchor) {
                        case HorizontalAlignment.Left:
                            this.SetX(area.Min.X);
                            break;
                        case HorizontalAlignment.Center:
                            // Center example: an area at X=10 with width 180 and a child width of
                            // 50 gives X = 10 + (180 - 50) / 2 = 75.
                            this.SetX((area.Min.X + ((area.GetWidth() - this.placement2.GetWidth()) 
                                            / 2)));
                            break;
                        case HorizontalAlignment.Right:
                            // Right example with the same numbers gives X = 10 + 180 - 50 = 140.
                            this.SetX(((area.Min.X + area.GetWidth()) 
                                            - this.placement2.GetWidth()));
                            break;
                    }
                }
            }
        }
        
        static AnchoredWidget() {
            // The table is filled once per type; the first name maps to index 11, the second to 12
            // and the third to 13.
            attributeNames = new Data2.AttributeNameTable(new string[] {
                        db.StringTable.Lookup(1590),
                        db.StringTable.Lookup(1616),
                        db.StringTable.Lookup(1642)});
        }
    }
}
