/*
 * Defines a form, a widget that fits itself into the area of its page and collects the events of
 * everything below it. OnAttached walks the subtree, and WireChildEvents subscribes the form's
 * handlers to each widget according to its type. Pointer-state changes and button clicks then
 * return to HandleChildStateChange and OnChildClicked. These may request an asset named by a user
 * attribute and run the page's script. On each state update, UpdateFormLayout first places the
 * form against the page rectangle and its anchors, and the shared world-state step runs after it.
 * Caption and opacity are two extra serialized attributes, numbered after the inherited ones.
 */
namespace App.Widgets {
    using Geometry = global::Geometry;
    using App.Widgets.Anchoring;
    public class FormWidget : AnchoredWidget, Hierarchy.FormatSpec {
        public const string FormTypeKey = "form";
        
        public const string FormTypeName = "Form";
        
        /// <summary>
        /// Set by OnSelected, cleared by OnDeselected and read through IsHighlighted; it is neither
        /// copied nor serialized.
        /// </summary>
        protected bool isHighlighted;
        
        protected string caption;
        
        /// <summary>
        /// The default of 0.5 appears in the constructor, in Expose and in IsDefaultAttribute, so
        /// change all three together or a fresh form will not report its opacity as default.
        /// </summary>
        protected float opacity;
        
        /// <summary>
        /// Holds the names of this class's two own attributes, filled once by the static
        /// constructor; table position 0 maps to attribute index 14 and position 1 to index 15.
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames;

        public FormWidget() {
            // Widget's constructor has already called Expose, which dispatches to this class's
            // override, so these lines restate the same defaults after the base constructor
            // finishes.
            this.caption = string.Empty;
            this.opacity = 0.5F;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public string Caption() {
            return this.caption;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetCaption(string value) {
            // Any string is stored, null included, with no dirty bit or redraw request, unlike the
            // geometry setters in Widget.
            this.caption = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public float Opacity() {
            return this.opacity;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetOpacity(float value) {
            // No range check is made; the value is stored as given and later passed to tooltip
            // refreshes.
            this.opacity = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsHighlighted() {
            return this.isHighlighted;
        }
        
        public override string GetTypeName() {
            return db.StringTable.Lookup(1666);
        }
        
        public virtual string GetFormSubtype() {
            return db.StringTable.Lookup(1678);
        }
        
        public override void Expose() {
            base.Expose();
            // A form defaults to solid and not click-through, which is the opposite of Widget.
            // IsDefaultAttribute below inverts those two checks to match.
            this.solid = true;
            // Both fields are set directly, so unlike SetClickThrough no dirty bit or redraw
            // request is raised here.
            this.clickThrough = false;
            // Same defaults as the constructor; IsDefaultAttribute tests for exactly these values.
            this.caption = string.Empty;
            this.opacity = 0.5F;
        }
        
        public override Data2.ICopyable Copy(Data2.ICopyable source) {
            // When the source is a form, the form-only fields and solid are copied here, and
            // Widget.Copy then handles bounds, enabled, click-through, name, margin and wire
            // colour; a non-form source skips this block.
            FormWidget other = (source as FormWidget);
            if ((other != null)) {
                this.solid = other.solid;
                this.caption = other.caption;
                this.opacity = other.opacity;
            }
            return base.Copy(source);
        }
        
        public override Data2.ICopyable Clone() {
            // The fresh form starts from its Expose defaults before this form's values are copied
            // over it.
            return new FormWidget().Copy(this);
        }

        public virtual void OnAttached() {
            // Walks this form and every descendant widget in preorder. Each call subscribes the
            // handlers again, but each is removed before it is added (by the events' add accessors,
            // and in WireChildEvents for the slider), so none is held twice.
            this.AttachTo(this);
        }
        
        public virtual void OnDetached() {
        }

        // Runs on entering, after OnAttached has wired the children, so views found there can be filled.
        public virtual void OnShown() {
        }
        
        public virtual void OpenModuleDocs() {
            // The module element's text serves as a tag, and resources carrying that tag are
            // unloaded; with no module, or with null or empty text, nothing happens.
            Elements.Element element = this.Module;
            if ((element != null)) {
                if ((string.IsNullOrEmpty(element.GetText()) == false)) {
                    Resources.ResourceManager.Instance.UnloadByTags(new string[] {
                                element.GetText()});
                }
            }
        }
        
        protected override void OnStateUpdate() {
            // This replaces the anchored update entirely, so ApplyAnchor is not run for forms.
            // Bounds come from UpdateFormLayout first, then UpdateWorldState.
            this.UpdateFormLayout();
            this.UpdateWorldState();
        }

        protected virtual void WireChildEvents(Widget child) {
            // Every widget gets the state-changed hookup, and the typed checks below are
            // independent of each other, so a child whose type passes several casts is wired once
            // for each.
            child.StateChanged += new PointerEventHandler(this.HandleChildStateChange);
            RichTextBlock richText = (child as RichTextBlock);
            if ((richText != null)) {
                richText.SetDocument(this);
            }
            ButtonControl button = (child as ButtonControl);
            if ((button != null)) {
                button.Clicked += new ButtonEventHandler(this.OnChildClicked);
            }
            CheckBox checkBox = (child as CheckBox);
            if ((checkBox != null)) {
                checkBox.Toggled += new CheckBoxToggleHandler(this.OnChildTimeline);
            }
            Slider slider = (child as Slider);
            if ((slider != null)) {
                slider.OnValueChanged = ((SliderChangedHandler)(System.Delegate.Remove(slider.OnValueChanged, new SliderChangedHandler(this.OnChildEnter))));
                slider.OnValueChanged = ((SliderChangedHandler)(System.Delegate.Combine(slider.OnValueChanged, new SliderChangedHandler(this.OnChildEnter))));
            }
            ScrollBar scrollBar = (child as ScrollBar);
            if ((scrollBar != null)) {
                scrollBar.ValueChanged += new SourceHandler(this.OnChildSignal);
            }
            ComboBox comboBox = (child as ComboBox);
            if ((comboBox != null)) {
                comboBox.SelectionChanged += new ComboSelectedHandler(this.OnChildTick);
            }
        }
        
        public virtual void OnSelected(FormWidget form) {
            this.isHighlighted = true;
        }
        
        public virtual void OnDeselected(FormWidget form) {
            this.isHighlighted = false;
        }

        protected virtual void HandleChildStateChange(Widget child, PointerEventKind kind, ShapeState state) {
            string assetName;
            PointerEventKind eventKind = kind;
            // Only EditStarted and EditEnded are acted on; every other pointer event kind falls
            // through the switch and is ignored.
            switch (eventKind) {
                case PointerEventKind.EditStarted:
                    // The child is handed over only as ITextOwner, so a child that does not
                    // implement it is passed as null.
                    Tooltips.ScheduleRefresh((child as ITextOwner), this.caption, this.opacity);
                    // For an enabled button the asset name comes from the child's user attribute,
                    // and from the form's own only when the child lacks it, because the || stops
                    // at the first successful lookup; if neither has it, no asset is requested.
                    if (((child is ButtonControl) 
                                && child.EffectiveEnabled())) {
                        assetName = string.Empty;
                        if ((child.TryGetUserAttribute(db.StringTable.Lookup(1690), out assetName) 
                                    || this.TryGetUserAttribute(db.StringTable.Lookup(1714), out assetName))) {
                            Assets.AssetManager.Instance.GetAsset(db.StringTable.Lookup(1752), assetName);
                        }
                    }
                    return;
                case PointerEventKind.EditEnded:
                    Tooltips.ShowHint((child as ITextOwner));
                    break;
            }
        }
        
        protected virtual void OnChildClicked(ButtonControl button, ButtonEventKind kind, DragArgs args) {
            string assetName;
            PageModule page;
            ButtonEventKind eventKind = kind;
            if ((eventKind != ButtonEventKind.Click)) {
                return;
            }
            // Same child-then-form lookup as in HandleChildStateChange but with this handler's own
            // keys; the asset request happens before the script runs.
            assetName = string.Empty;
            if ((button.TryGetUserAttribute(db.StringTable.Lookup(1762), out assetName) 
                        || this.TryGetUserAttribute(db.StringTable.Lookup(1776), out assetName))) {
                Assets.AssetManager.Instance.GetAsset(db.StringTable.Lookup(1804), assetName);
            }
            // The script runs only when the form's module is a PageModule; it receives this form,
            // the page caption and the clicked button as its single argument.
            page = (this.module as PageModule);
            if ((page != null)) {
                page.ScriptModule.RunScript(this, page.GetCaption(), new object[] {
                            button});
            }
        }
        
        /// <summary>
        /// These four handlers do nothing here and serve as overridable hooks, though
        /// WireChildEvents still subscribes them.
        /// </summary>
        protected virtual void OnChildTimeline(CheckBox checkBox, ControlEventKind kind) {
        }
        
        protected virtual void OnChildEnter(Slider slider, PropertyEventKind kind) {
        }
        
        protected virtual void OnChildSignal(ScrollBar scrollBar, SourceChange change) {
        }
        
        protected virtual void OnChildTick(ComboBox comboBox, ComboEventKind kind, object item) {
        }
        
        public virtual bool TryTranslate(string key, ref string text) {
            // Always reports that nothing was translated and leaves text unchanged.
            return false;
        }
        
        public override int GetAttributeIndex(string name) {
            // The form's own names map to 14 and 15 by adding 14 to their table position; any
            // other name goes on to the base lookup.
            int index = attributeNames.IndexOf(name);
            if ((index >= 0)) {
                return (index + 14);
            }
            return base.GetAttributeIndex(name);
        }
        
        public override string GetAttributeName(int index) {
            if (((index >= 14) 
                        && (index < 16))) {
                return attributeNames.GetName((index - 14));
            }
            return base.GetAttributeName(index);
        }
        
        public override int GetAttributeCount() {
            // Total across the hierarchy: indices 0 to 13 belong to base classes, and 14 and 15 to
            // this one.
            return 16;
        }
        
        public override bool SetAttribute(int index, Serialization.AttributeReader reader) {
            // Only Caption and Opacity are handled here; every other index is passed to Widget
            // unchanged.
            FormAttribute attribute = ((FormAttribute)(index));
            switch (attribute) {
                case FormAttribute.Caption:
                    this.SetCaption(Serialization.ReaderExtensions.ReadString(reader));
                    return true;
                case FormAttribute.Opacity:
                    this.SetOpacity(Serialization.ReaderExtensions.ReadSingle(reader));
                    return true;
                default:
                    return base.SetAttribute(index, reader);
            }
        }
        
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer) {
            FormAttribute attribute = ((FormAttribute)(index));
            switch (attribute) {
                case FormAttribute.Caption:
                    writer.Write(this.caption);
                    return true;
                case FormAttribute.Opacity:
                    writer.Write(this.opacity);
                    return true;
                default:
                    return base.GetAttribute(index, writer);
            }
        }
        
        public override bool IsDefaultAttribute(int index) {
            FormAttribute attribute = ((FormAttribute)(index));
            switch (attribute) {
                case FormAttribute.Caption:
                    // The comparison is with string.Empty, so a null caption set through
                    // SetCaption does not count as default.
                    return (this.caption == string.Empty);
                case FormAttribute.Opacity:
                    // An exact comparison is workable because 0.5 is exactly representable as a
                    // float.
                    return this.opacity.Equals(0.5F);
                default:
                    // Click-through and Solid defaults are reversed here to match the values Expose
                    // sets. All other indices fall through to the base checks.
                    CommonAttribute common = ((CommonAttribute)(index));
                    if ((common != CommonAttribute.ClickThrough)) {
                        if ((common == CommonAttribute.Solid)) {
                            return this.solid;
                        }
                    }
                    else {
                        return !(this.clickThrough);
                    }
                    return base.IsDefaultAttribute(index);
            }
        }
        
        protected void UpdateFormLayout() {
            // Works in two stages: it fits the placement into the page area when a move, resize or
            // anchor change is pending, then under mask 3456 (bits 128, 256, 1024 and 2048)
            // derives absolute and content bounds from the placement shifted by the page location.
            PageModule page = (this.Module as PageModule);
            // 9600 leaves out bit 1, which UpdateWorldState does check. Only moves, resizes and anchor
            // changes re-fit the form to the page.
            if (((page != null) 
                        && this.IsDirty(9600u))) {
                // The area is the page rectangle minus the margin. As in AnchoredWidget,
                // stretching uses the area's X and Y.
                Geometry.Rect2 area = (page.GetRectangle() - this.margin);
                // Stretching runs before alignment, so a stretched axis is then aligned at its new
                // size; for a stretched axis, every alignment lands on the area's starting edge.
                switch (this.anchorMode) {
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
                switch (this.verticalAnchor) {
                    case VerticalAlignment.Top:
                        this.SetY(area.Min.Y);
                        break;
                    case VerticalAlignment.Middle:
                        // Example: area Min.Y 20 and height 560 with a form height of 200 gives 20
                        // + 360 / 2 = 200; the division is integer, so an odd leftover loses its
                        // half pixel.
                        this.SetY((area.Min.Y + ((area.GetHeight() - this.Height()) 
                                        / 2)));
                        break;
                    case VerticalAlignment.Bottom:
                        // Example: area Min.Y 20 and height 560 with a form height of 200 gives Y
                        // = 20 + 560 - 200 = 380.
                        this.SetY(((area.Min.Y + area.GetHeight()) 
                                        - this.placement2.GetHeight()));
                        break;
                }
                switch (this.horizontalAnchor) {
                    case HorizontalAlignment.Left:
                        this.SetX(area.Min.X);
                        break;
                    case HorizontalAlignment.Center:
                        // Example: area Min.X 10 and width 780 with a form width of 301 gives 10 +
                        // 479 / 2 = 10 + 239 = 249.
                        this.SetX((area.Min.X + ((area.GetWidth() - this.placement2.GetWidth()) 
                                        / 2)));
                        break;
                    case HorizontalAlignment.Right:
                        this.SetX(((area.Min.X + area.GetWidth()) 
                                        - this.placement2.GetWidth()));
                        break;
                }
            }
            if (this.IsDirty(3456u)) {
                Geometry.Rect2 absolute = this.placement2;
                Geometry.Rect2 content = this.placement2;
                // Without a page, both rectangles stay in placement coordinates.
                if ((page != null)) {
                    absolute.Offset(page.GetLocation());
                    content.Offset(page.GetLocation());
                }
                // Children are marked for a move (128) or a size change (1024) only when the
                // absolute rectangle actually changed, so a dirty flag that produces the same
                // result stops here.
                if ((this.absoluteBounds.Min != absolute.Min)) {
                    this.absoluteBounds.SetTopLeft(absolute.Min);
                    this.MarkChildrenDirty(128u);
                }
                if ((this.absoluteBounds.GetSize() != absolute.GetSize())) {
                    this.absoluteBounds.SetSize(absolute.GetSize());
                    this.MarkChildrenDirty(1024u);
                }
                // Content is not clipped against any ancestor here, unlike in
                // Widget.UpdateWorldState, and a pending 2048 bit is passed on to children even
                // when the rectangle is unchanged.
                if (((this.contentBounds != content) 
                            || this.IsDirty(2048u))) {
                    this.contentBounds = content;
                    this.MarkChildrenDirty(2048u);
                }
            }
        }
        
        public void AttachTo(Widget widget) {
            // The form is the first node visited, so its own StateChanged is routed into
            // HandleChildStateChange as well.
            this.ForEachNodePreorder<Widget>(this.WireChildEvents);
        }
        
        static FormWidget() {
            // Table order fixes the indices: the first name becomes index 14 and the second 15.
            attributeNames = new Data2.AttributeNameTable(new string[] {
                        db.StringTable.Lookup(1814),
                        db.StringTable.Lookup(1842)});
        }
    }
}
