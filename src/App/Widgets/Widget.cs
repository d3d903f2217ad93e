/*
 * Provides the base widget: a scene node with a rectangle placed relative to its parent, flags for
 * visibility, enabling, click-through, selectability and solidity, and dirty bits that drive a
 * state update on each pass. Most setters compare before storing and, on a change, mark a dirty
 * bit on the widget, a layout bit on the parent and a redraw flag on the module. UpdateWorldState
 * then turns the relative rectangle into absolute and clipped content bounds, and combines enabled
 * and visible with the parent's values. It passes bits down to the children only when a result
 * changes. Input callbacks raise StateChanged with a shared argument object, hit testing tries
 * children before the widget itself, and eight attributes at indices 3 to 10 are serialized by
 * index.
 */
namespace App.Widgets {
    using Geometry = global::Geometry;
    using Input = global::Input;
    public class Widget : Elements.SceneNode, Geometry.ICornerPoints, Elements.IClothAnchor {
        public const string WidgetTypeName = "widget";
        
        /// <summary>
        /// Rectangle placed against the parent's OffsetPosition; its Min is the top-left corner
        /// that X, Y and Position read, and UpdateWorldState builds the absolute bounds from it.
        /// </summary>
        protected Geometry.Rect2 placement2;
        
        /// <summary>
        /// Added to this widget's absolute top-left to give OffsetPosition, the origin its children
        /// are placed against; it shifts the children but not this widget's own absolute bounds.
        /// </summary>
        protected Geometry.Point offset;
        
        /// <summary>
        /// When true, FindWidgetAt passes over this widget; Widget defaults it to true and
        /// FormWidget to false.
        /// </summary>
        protected bool clickThrough;
        
        protected bool visible;
        
        protected bool enabled;
        
        /// <summary>
        /// Also decides clipping, since UpdateWorldState clips a descendant's content bounds to the
        /// nearest selectable ancestor.
        /// </summary>
        protected bool selectable;
        
        protected bool solid;
        
        protected string name2;
        
        /// <summary>
        /// Added to placement2 in GetMarginBounds and subtracted from the page rectangle when a
        /// form is laid out.
        /// </summary>
        protected Geometry.Defaults margin;
        
        protected Core2.Color2 wireColor;
        
        /// <summary>
        /// Absolute bounds clipped to the nearest selectable ancestor's content bounds;
        /// FindWidgetAt tests hits against this rectangle.
        /// </summary>
        protected Geometry.Rect2 contentBounds;
        
        protected Geometry.Rect2 absoluteBounds;
        
        /// <summary>
        /// The visible flag combined by AND with the parent's worldVisible; recomputed when bit 8
        /// is dirty.
        /// </summary>
        protected bool worldVisible;
        
        /// <summary>
        /// The enabled flag combined by AND with the parent's effective value; recomputed when bit
        /// 16 is dirty.
        /// </summary>
        protected bool effectiveEnabled;
        
        protected bool dragging;
        
        protected bool textEditing;
        
        protected bool hovered;
        
        protected PointerEventHandler stateChanged;
        
        /// <summary>
        /// A single instance reused by every event that carries arguments: each raise resets and
        /// refills it, so a handler has to copy what it needs before the next event on the same
        /// widget.
        /// </summary>
        protected ShapeState eventArgs;
        
        private static readonly Data2.AttributeNameTable attributeNames;
        
        /// <summary>
        /// Built on first use by RequestRedraw and then shared by all widgets.
        /// </summary>
        private static System.Action<PageModule> redrawRequest;

        public Widget() {
            this.eventArgs = new ShapeState();
            // Expose is virtual, so a subclass's override runs from here before the subclass
            // constructor body.
            this.Expose();
        }

        public override bool Visible {
            get {
                return this.visible;
            }
            set {
                // Bit 8 makes UpdateWorldState recompute worldVisible; assigning the current value
                // raises nothing.
                if ((this.visible != value)) {
                    this.visible = value;
                    this.MarkDirty(8u);
                    this.MarkRedrawDirty();
                }
            }
        }
        
        public override bool WorldVisible {
            get {
                return this.worldVisible;
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Rect2 Bounds() {
            return this.placement2;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetBounds(Geometry.Rect2 value) {
            // Both checks compare against the old rectangle, so the assignment has to come last; a
            // move sets bit 128 and a resize bit 256, and one call can set both.
            if ((this.placement2.Min != value.Min)) {
                this.MarkDirty(128u);
                this.MarkLayoutDirty();
            }
            if ((this.placement2.GetSize() != value.GetSize())) {
                this.MarkDirty(256u);
                this.MarkLayoutDirty();
            }
            this.placement2 = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Point Position() {
            return this.placement2.Min;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetPosition(Geometry.Point value) {
            if ((this.placement2.Min != value)) {
                this.placement2.SetTopLeft(value);
                this.MarkDirty(128u);
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Size Extent() {
            return this.placement2.GetSize();
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetExtent(Geometry.Size value) {
            if ((this.placement2.GetSize() != value)) {
                this.placement2.SetSize(value);
                this.MarkDirty(256u);
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Point Offset() {
            return this.offset;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetOffset(Geometry.Point value) {
            // Bit 64 requests only a redraw, not a parent layout; UpdateWorldState turns it into a
            // move bit for the children, whose absolute positions depend on the offset.
            if ((this.offset != value)) {
                this.offset = value;
                this.MarkDirty(64u);
                this.MarkRedrawDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public int X() {
            return this.placement2.Min.X;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetX(int value) {
            if ((this.placement2.Min.X != value)) {
                this.placement2.SetLeft(value);
                this.MarkDirty(128u);
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public int Y() {
            return this.placement2.Min.Y;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetY(int value) {
            if ((this.placement2.Min.Y != value)) {
                this.placement2.SetTop(value);
                this.MarkDirty(128u);
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public int Width() {
            return this.placement2.GetWidth();
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetWidth(int value) {
            if ((this.placement2.GetWidth() != value)) {
                this.placement2.SetWidth(value);
                this.MarkDirty(256u);
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public int Height() {
            return this.placement2.GetHeight();
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetHeight(int value) {
            if ((this.placement2.GetHeight() != value)) {
                this.placement2.SetHeight(value);
                this.MarkDirty(256u);
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool Enabled() {
            return this.enabled;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetEnabled(bool value) {
            if ((this.enabled != value)) {
                this.enabled = value;
                // Bit 16 is marked without a redraw request; the effective value changes on the
                // next state update.
                this.MarkDirty(16u);
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsClickThrough() {
            return this.clickThrough;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetClickThrough(bool value) {
            if ((this.clickThrough != value)) {
                this.clickThrough = value;
                this.MarkDirty(32u);
                this.MarkRedrawDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool Selectable() {
            return this.selectable;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetSelectable(bool value) {
            if ((this.selectable != value)) {
                this.selectable = value;
                // Uses bit 2048, the content bit, because selectability changes where descendants
                // are clipped.
                this.MarkDirty(2048u);
                this.MarkRedrawDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool Solid() {
            return this.solid;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetSolid(bool value) {
            // A plain store, with no dirty bit or redraw.
            this.solid = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Defaults Margin() {
            return this.margin;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetMargin(Geometry.Defaults value) {
            if ((this.margin != value)) {
                this.margin = value;
                // No dirty bit of its own is set; only the parent's layout bit and the module's
                // redraw flag are raised.
                this.MarkLayoutDirty();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Core2.Color2 WireColor() {
            return this.wireColor;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetWireColor(Core2.Color2 value) {
            if ((this.wireColor != value)) {
                this.wireColor = value;
                this.MarkDirty(4u);
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsHovered() {
            return this.hovered;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public string Name() {
            return this.name2;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void SetName(string value) {
            // No dirty marking is done; GetNamedAncestorName skips widgets whose name is empty and
            // moves on to the parent.
            this.name2 = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Rect2 ContentBounds() {
            return this.contentBounds;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Rect2 LocalBounds() {
            // Same size as the placement, but with its top-left at 0,0.
            return new Geometry.Rect2(0, 0, this.placement2.GetWidth(), this.placement2.GetHeight());
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Rect2 GetMarginBounds() {
            return (this.placement2 + this.margin);
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Rect2 AbsoluteBounds() {
            return this.absoluteBounds;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Point AbsolutePosition() {
            return this.absoluteBounds.Min;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Geometry.Point OffsetPosition() {
            // Example: absolute top-left (100, 50) with offset (0, -20) gives (100, 30), so a
            // child placed at (10, 10) gets the absolute top-left (110, 40).
            return (this.absoluteBounds.Min + this.offset);
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool EffectiveEnabled() {
            return this.effectiveEnabled;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsDragging() {
            return this.dragging;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsTextEditing() {
            return this.textEditing;
        }
        
        public event PointerEventHandler StateChanged {
            add {
                // Removing first means a handler added twice is held only once, and re-adding it
                // moves it to the end of the invocation order.
                this.stateChanged = ((PointerEventHandler)(System.Delegate.Remove(this.stateChanged, value)));
                this.stateChanged = ((PointerEventHandler)(System.Delegate.Combine(this.stateChanged, value)));
            }
            remove {
                this.stateChanged = ((PointerEventHandler)(System.Delegate.Remove(this.stateChanged, value)));
            }
        }
        
        public override Data2.ICopyable AllocateChild(string typeName) {
            // Allocation, the list of child type names and the containment check all consult the
            // same texture catalog.
            return Catalogs.TextureCatalog.Instance.Allocate(typeName);
        }
        
        public override string[] GetChildrenTypeNames() {
            return Catalogs.TextureCatalog.Instance.GetTypeNames();
        }
        
        public override bool CanContainChildren(string typeName) {
            return Catalogs.TextureCatalog.Instance.Contains(typeName);
        }
        
        public override void Dispose() {
            base.Dispose();
            // Subscribers are dropped after the base cleanup, so no later raise reaches them.
            this.stateChanged = null;
        }
        
        public override void Expose() {
            // Resets through the setters, so resetting a widget that has a module marks dirty bits
            // and requests layout and redraw like any other change; the derived fields below are
            // set directly.
            base.Expose();
            this.SetBounds(Geometry.Rect2.Empty);
            this.SetOffset(Geometry.Point.Zero);
            this.SetClickThrough(true);
            this.SetEnabled(true);
            this.SetSelectable(true);
            this.SetSolid(false);
            this.SetName(string.Empty);
            this.SetMargin(Geometry.Defaults.Empty);
            this.SetWireColor(Core2.Color2.White);
            this.contentBounds = Geometry.Rect2.Empty;
            this.absoluteBounds = Geometry.Rect2.Empty;
            this.worldVisible = true;
            this.effectiveEnabled = true;
            this.dragging = false;
            this.textEditing = false;
            this.hovered = false;
        }
        
        public override Data2.ICopyable Copy(Data2.ICopyable source) {
            Widget other = (source as Widget);
            if ((other != null)) {
                // Copies bounds, enabled, click-through, name, margin and wire colour through
                // their setters so the dirty bits follow; selectable, solid and offset are not
                // copied in this method.
                this.SetBounds(other.placement2);
                this.SetEnabled(other.enabled);
                this.SetClickThrough(other.clickThrough);
                this.SetName(other.name2);
                this.SetMargin(other.margin);
                this.SetWireColor(other.wireColor);
            }
            return base.Copy(source);
        }
        
        public override Data2.ICopyable Clone() {
            return new Widget().Copy(this);
        }

        public virtual Geometry.Size GetPreferredSize() {
            // By default the preferred size is the current size, so ApplyExtent changes nothing
            // unless a subclass overrides GetPreferredSize.
            return this.placement2.GetSize();
        }
        
        public virtual void ApplyExtent() {
            this.SetExtent(this.GetPreferredSize());
        }

        public override void OnChildAdded(Elements.SceneNode child) {
            // Bit 4096 is the bit OnStateUpdated checks before requesting a redraw;
            // MarkLayoutDirty on a child sets the same bit on its parent.
            this.MarkDirty(4096u);
        }
        
        public override void OnChildRemoved(Elements.SceneNode child) {
            this.MarkDirty(4096u);
        }
        
        protected override void OnDraw(Core2.ShapeRenderer renderer) {
        }
        
        protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color) {
            // Draws the absolute rectangle, so the outline is only current after UpdateWorldState
            // has run.
            renderer.DrawRect(this.AbsoluteBounds(), color);
        }
        
        protected override void OnStateUpdate() {
            this.UpdateWorldState();
        }
        
        protected override void OnStateUpdated() {
            // Runs after the state update, so a child added, removed or re-laid out since the last
            // pass leads to a redraw request.
            if (this.IsDirty(4096u)) {
                this.RequestRedraw();
            }
        }

        protected virtual void RequestRedraw() {
            // The module is reached only when it is a PageModule; otherwise TryInvokeOnHost
            // returns false and nothing happens.
            if ((redrawRequest == null)) {
                redrawRequest = new System.Action<PageModule>(FlagModuleRedraw);
            }
            this.TryInvokeOnHost(redrawRequest);
        }
        
        public virtual void OnMouseEntered() {
            // The hover flag changes before the event is raised, so handlers see the new state;
            // enter and exit pass null arguments.
            this.hovered = true;
            if ((this.stateChanged != null)) {
                this.stateChanged(this, PointerEventKind.Entered, null);
            }
        }
        
        public virtual void OnMouseExited() {
            this.hovered = false;
            if ((this.stateChanged != null)) {
                this.stateChanged(this, PointerEventKind.Exited, null);
            }
        }
        
        public virtual void OnEditStarted(Widget sender) {
            this.textEditing = true;
            if ((this.stateChanged != null)) {
                this.stateChanged(this, PointerEventKind.EditStarted, null);
            }
            // Pushes the nearest non-empty name up the tree, and OnEditEnded pops it, so every
            // edit start needs a matching end.
            App.Animation.AnimationPlayer.Instance.PushName(this.GetNamedAncestorName());
        }
        
        public virtual void OnEditEnded(Widget sender) {
            this.textEditing = false;
            if ((this.stateChanged != null)) {
                this.stateChanged(this, PointerEventKind.EditEnded, null);
            }
            App.Animation.AnimationPlayer.Instance.PopName();
        }
        
        public virtual void OnPositionChanged(Geometry.Point point) {
            if ((this.stateChanged != null)) {
                // Positions and sizes travel in the bounds field of the shared arguments;
                // OnSizeChanged uses the same field.
                this.eventArgs.ResetValues();
                this.eventArgs.bounds = point;
                this.stateChanged(this, PointerEventKind.Moved, this.eventArgs);
            }
        }
        
        public virtual void OnSizeChanged(Geometry.Point point) {
            if ((this.stateChanged != null)) {
                this.eventArgs.ResetValues();
                this.eventArgs.bounds = point;
                this.stateChanged(this, PointerEventKind.Resized, this.eventArgs);
            }
        }
        
        public virtual void OnDragStarted(Input.PointerEvent pointer, Geometry.Point point) {
            this.dragging = true;
            if ((this.stateChanged != null)) {
                this.eventArgs.ResetValues();
                this.eventArgs.target = pointer;
                this.eventArgs.bounds = point;
                this.stateChanged(this, PointerEventKind.DragStarted, this.eventArgs);
            }
        }
        
        public virtual void OnDragged(Input.PointerEvent pointer, Geometry.Point point, int index) {
            if ((this.stateChanged != null)) {
                this.eventArgs.ResetValues();
                this.eventArgs.target = pointer;
                this.eventArgs.bounds = point;
                // Only drag updates carry an index.
                this.eventArgs.index = index;
                this.stateChanged(this, PointerEventKind.Dragged, this.eventArgs);
            }
        }
        
        public virtual void OnDragEnded(Input.PointerEvent pointer, Geometry.Point point) {
            this.dragging = false;
            if ((this.stateChanged != null)) {
                this.eventArgs.ResetValues();
                this.eventArgs.target = pointer;
                this.eventArgs.bounds = point;
                this.stateChanged(this, PointerEventKind.DragEnded, this.eventArgs);
            }
        }
        
        public virtual void OnOpacityChanged(float value) {
            if ((this.stateChanged != null)) {
                this.eventArgs.ResetValues();
                this.eventArgs.opacity = value;
                this.stateChanged(this, PointerEventKind.OpacityChanged, this.eventArgs);
            }
        }

        public virtual void OnPointerPressed(Input.PointerEvent pointer) {
        }
        
        public virtual void OnPointerReleased(Input.PointerEvent pointer) {
        }
        
        public virtual void OnPointerMoved(Input.PointerEvent pointer) {
        }
        
        public virtual void OnCharTyped(char character) {
        }
        
        public virtual bool CanHitAt(Geometry.Point point) {
            // Always true here; an override can reject points that FindWidgetAt has already found
            // inside the content rectangle.
            return true;
        }
        
        public override int GetAttributeIndex(string name) {
            // The eight own names map to 3 through 10 by adding 3 to their table position; any
            // other name goes to the base class.
            int index = attributeNames.IndexOf(name);
            if ((index >= 0)) {
                return (index + 3);
            }
            return base.GetAttributeIndex(name);
        }
        
        public override string GetAttributeName(int index) {
            // GetAttributeCount returns 11 so that base indices 0 to 2 are counted as well.
            if (((index >= 3) 
                        && (index < 11))) {
                return attributeNames.GetName((index - 3));
            }
            return base.GetAttributeName(index);
        }
        
        public override int GetAttributeCount() {
            return 11;
        }
        
        public override bool SetAttribute(int index, Serialization.AttributeReader reader) {
            // Each case goes through a setter, so loading an attribute marks the same dirty bits
            // as a change made in code; unknown indices go to the base class.
            CommonAttribute attribute = ((CommonAttribute)(index));
            switch (attribute) {
                case CommonAttribute.Bounds:
                    this.SetBounds(Geometry.Rect2.Read(reader));
                    return true;
                case CommonAttribute.Enabled:
                    this.SetEnabled(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;
                case CommonAttribute.ClickThrough:
                    this.SetClickThrough(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;
                case CommonAttribute.Selectable:
                    this.SetSelectable(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;
                case CommonAttribute.Name:
                    this.SetName(Serialization.ReaderExtensions.ReadString(reader));
                    return true;
                case CommonAttribute.Solid:
                    this.SetSolid(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;
                case CommonAttribute.Margin:
                    this.SetMargin(Geometry.Defaults.ReadCorners(reader));
                    return true;
                case CommonAttribute.WireColor:
                    this.SetWireColor(Serialization.ReaderExtensions.ReadAkvValue(reader));
                    return true;
                default:
                    return base.SetAttribute(index, reader);
            }
        }
        
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer) {
            // Writes the raw fields, using the same index mapping as SetAttribute.
            CommonAttribute attribute = ((CommonAttribute)(index));
            switch (attribute) {
                case CommonAttribute.Bounds:
                    Geometry.Rect2.Write(writer, this.placement2);
                    return true;
                case CommonAttribute.Enabled:
                    writer.Write(this.enabled);
                    return true;
                case CommonAttribute.ClickThrough:
                    writer.Write(this.clickThrough);
                    return true;
                case CommonAttribute.Selectable:
                    writer.Write(this.selectable);
                    return true;
                case CommonAttribute.Name:
                    writer.Write(this.name2);
                    return true;
                case CommonAttribute.Margin:
                    Geometry.Defaults.WriteCorners(writer, this.margin);
                    return true;
                case CommonAttribute.Solid:
                    writer.Write(this.solid);
                    return true;
                case CommonAttribute.WireColor:
                    writer.Write(this.wireColor);
                    return true;
                default:
                    return base.GetAttribute(index, writer);
            }
        }
        
        /// <summary>
        /// For the boolean settings this returns the flag itself, so true counts as the default,
        /// matching what Expose sets (click-through, enabled and selectable all true). Solid defaults
        /// to false.
        /// </summary>
        public override bool IsDefaultAttribute(int index) {
            CommonAttribute attribute = ((CommonAttribute)(index));
            switch (attribute) {
                case CommonAttribute.Bounds:
                    // Empty bounds count as default because Expose resets the placement to
                    // Geometry.Rect2.Empty.
                    return (this.placement2 == Geometry.Rect2.Empty);
                case CommonAttribute.ClickThrough:
                    return this.clickThrough;
                case CommonAttribute.Enabled:
                    return this.enabled;
                case CommonAttribute.Selectable:
                    return this.selectable;
                case CommonAttribute.Name:
                    return (this.name2 == string.Empty);
                case CommonAttribute.Solid:
                    return !(this.solid);
                case CommonAttribute.Margin:
                    return (this.margin == Geometry.Defaults.Empty);
                case CommonAttribute.WireColor:
                    return (this.wireColor == Core2.Color2.White);
                default:
                    return base.IsDefaultAttribute(index);
            }
        }

        Geometry.Vector22 Geometry.ICornerPoints.GetElementAt(int index) {
            // Corners are read and written by index directly on placement2, converting between
            // Point and Vector22; SetElementAt raises none of the dirty bits that SetBounds would.
            return ((Geometry.Vector22)(this.placement2[index]));
        }

        void Geometry.ICornerPoints.SetElementAt(int index, Geometry.Vector22 value) {
            this.placement2[index] = ((Geometry.Point)(value));
        }

        int Geometry.ICornerPoints.GetCount() {
            return 4;
        }

        Geometry.Size2 Elements.IClothAnchor.GetSize() {
            return ((Geometry.Size2)(this.placement2.GetSize()));
        }

        void Elements.IClothAnchor.SetSize(Geometry.Size2 size) {
            // Goes through SetExtent, so a resize made through the anchor marks bit 256 and the
            // parent layout.
            this.SetExtent(((Geometry.Size)(size)));
        }

        Geometry.Size2 Elements.IClothAnchor.GetNaturalSize() {
            return ((Geometry.Size2)(this.GetPreferredSize()));
        }
        
        public void MarkLayoutDirty() {
            // Sets bit 4096 on the parent so that its OnStateUpdated requests a redraw, then flags
            // the module; a widget without a parent widget does only the second step.
            Widget parent = (this.GetParent() as Widget);
            if ((parent != null)) {
                parent.MarkDirty(4096u);
            }
            this.MarkRedrawDirty();
        }
        
        public void MarkRedrawDirty() {
            // Pending flag 4 is the same flag FlagModuleRedraw adds; without a module nothing is
            // recorded.
            if ((this.module != null)) {
                this.module.AddPendingFlags(4u);
            }
        }
        
        protected void UpdateWorldState() {
            // Reads the parent's OffsetPosition, ContentBounds, EffectiveEnabled and WorldVisible,
            // so the parent has to be updated earlier in the same pass for a child's results to be
            // current; mask 3969 covers bits 1, 128, 256, 512, 1024 and 2048.
            Widget parent = (this.GetParent() as Widget);
            if (this.IsDirty(3969u)) {
                Geometry.Rect2 oldAbsolute = this.absoluteBounds;
                Geometry.Rect2 oldContent = this.contentBounds;
                this.absoluteBounds = this.placement2;
                this.contentBounds = this.placement2;
                if ((parent != null)) {
                    this.absoluteBounds.Offset(parent.OffsetPosition());
                    this.contentBounds.Offset(parent.OffsetPosition());
                    // Walks up past non-selectable ancestors, and the first selectable one clips
                    // the content; if there is none, the content stays the full absolute
                    // rectangle.
                    Widget ancestor = parent;
                    for (; ((ancestor != null) 
                                && (ancestor.Selectable() == false)); ancestor = (ancestor.GetParent() as Widget)) {
                    }
                    if ((ancestor != null)) {
                        this.contentBounds = ancestor.ContentBounds().Intersect(this.contentBounds);
                    }
                }
                // Compared with the values saved before the update, so children are marked only
                // when the result actually moved or resized.
                if ((this.absoluteBounds.Min != oldAbsolute.Min)) {
                    this.MarkChildrenDirty(128u);
                }
                if ((this.absoluteBounds.GetSize() != oldAbsolute.GetSize())) {
                    this.MarkChildrenDirty(1024u);
                }
                if (((this.contentBounds != oldContent) 
                            || this.IsDirty(2048u))) {
                    this.MarkChildrenDirty(2048u);
                }
            }
            // An offset change moves the absolute position of every child even when this widget
            // itself did not move.
            if (this.IsDirty(64u)) {
                this.MarkChildrenDirty(128u);
            }
            if (this.IsDirty(16u)) {
                bool oldEnabled = this.effectiveEnabled;
                this.effectiveEnabled = this.enabled;
                if ((parent != null)) {
                    // Example: enabled set to true under a parent whose effective value is false
                    // gives false; when the parent is re-enabled later, it marks bit 16 on its
                    // children so each one recomputes.
                    this.effectiveEnabled = (this.effectiveEnabled && parent.EffectiveEnabled());
                }
                if ((this.effectiveEnabled != oldEnabled)) {
                    this.MarkChildrenDirty(16u);
                }
            }
            if (this.IsDirty(8u)) {
                bool oldVisible = this.worldVisible;
                this.worldVisible = this.visible;
                if ((parent != null)) {
                    this.worldVisible = (this.worldVisible && parent.WorldVisible);
                }
                if ((this.worldVisible != oldVisible)) {
                    this.MarkChildrenDirty(8u);
                }
            }
            this.IsDirty(32u);
        }
        
        public Widget FindWidgetAt(Geometry.Point point) {
            // Children are searched from the last node to the first, each one recursively, so a
            // later child and its descendants win over earlier siblings, and any hit on a child
            // wins over this widget.
            for (System.Collections.Generic.LinkedListNode<Elements.SceneNode> node = this.children2.GetLastNode(); (node != null); node = node.Previous) {
                Widget child = (node.Value as Widget);
                if ((child != null)) {
                    child = child.FindWidgetAt(point);
                    if ((child != null)) {
                        return child;
                    }
                }
            }
            // The widget only counts as a hit when its click-through flag is false. Hits are tested
            // against the clipped content bounds, not the raw placement.
            if ((this.ContentBounds().Contains(point) 
                        && (this.WorldVisible 
                        && (this.clickThrough == false)) 
                        && this.CanHitAt(point))) {
                return this;
            }
            return null;
        }
        
        public string GetNamedAncestorName() {
            Widget widget = this;
            // The search starts with this widget itself and returns the empty string when no
            // widget up to the root has a name.
            for (; ((widget != null) 
                        && string.IsNullOrEmpty(widget.Name())); widget = (widget.GetParent() as Widget)) {
            }
            if ((widget == null)) {
                return string.Empty;
            }
            return widget.Name();
        }
        
        public bool TryInvokeOnHost(System.Action<PageModule> theAction) {
            // The action runs at once, and only when the module is a PageModule; the result tells
            // whether it ran.
            PageModule host = (this.module as PageModule);
            if ((host != null)) {
                theAction(host);
                return true;
            }
            return false;
        }
        
        public Geometry.Rect2 GetBoundsOfDescendants() {
            // Unions the placement rectangles, which are relative to this widget's OffsetPosition,
            // of the widgets ForEachChild visits; when it visits none, the result stays empty.
            Widget.BoundsCollector collector = new Widget.BoundsCollector();
            collector.aBound = Geometry.Rect2.Empty;
            this.ForEachChild<Widget>(collector.ExpandBounds);
            return collector.aBound;
        }
        
        private static void FlagModuleRedraw(PageModule page) {
            page.AddPendingFlags(4u);
        }
        
        static Widget() {
            // Table order fixes the indices: the first name is index 3 and the eighth is index 10.
            attributeNames = new Data2.AttributeNameTable(new string[] {
                        db.StringTable.Lookup(1446),
                        db.StringTable.Lookup(1464),
                        db.StringTable.Lookup(1480),
                        db.StringTable.Lookup(1494),
                        db.StringTable.Lookup(1506),
                        db.StringTable.Lookup(1518),
                        db.StringTable.Lookup(1534),
                        db.StringTable.Lookup(1558)});
        }
        
        /// <summary>
        /// Holds the running rectangle so that ExpandBounds can be passed as a callback.
        /// </summary>
        private sealed class BoundsCollector {
            
            public Geometry.Rect2 aBound;

            public void ExpandBounds(Widget theWidget) {
                // While the running rectangle is empty, the next bounds replace it instead of
                // being merged, so the first non-empty bounds become the starting rectangle.
                if (this.aBound.IsEmpty()) {
                    this.aBound = theWidget.Bounds();
                    return;
                }
                this.aBound.Include(theWidget.Bounds());
            }
        }
    }
}
