/*
 * Models one board cell that holds three unsigned counters, a set of state bits, an optional child
 * visual and a colour tween. Setters record each change as a bit in dirtyFlags. Refresh later runs
 * ApplyDirtyState, which reloads layer sprites from the board's skin images, rebuilds the render
 * transform, re-projects the sprites and then clears the bits. A TryTake method starts the tween,
 * copies one layer into the flash sprite and lowers that counter by one. The tween's start, change
 * and stop events then set and clear flag one, fade the flash tint and notify the board and
 * subscribers. Drawing is split into background, visual and foreground passes, and the attribute
 * methods read and write the enabled state and the three counters by index.
 */
using System;

namespace CellGrid {
    /// <summary>
    /// One board cell holding three layered counters, an optional visual and a colour tween that
    /// fades a layer out when a unit of it is taken.
    /// </summary>
    public class Cell : Containers.EntityGroup, Data2.IChildNode, Components.IResettable {
        public const System.String ElementName = "cell";
        public delegate void CellEventHandler(Cell theCell);
        /// <summary>
        /// Removing before adding means the same handler is never registered twice.
        /// </summary>
        public event Cell.CellEventHandler Activated { 
            add { activatedHandlers -= value; activatedHandlers += value; }
            remove { activatedHandlers -= value; } 
        }
        /// <summary>
        /// Uses the same remove-then-add accessor as Activated, so a handler subscribed twice is
        /// still called once per deactivation.
        /// </summary>
        public event Cell.CellEventHandler Deactivated {
            add { deactivatedHandlers -= value; deactivatedHandlers += value; }
            remove { deactivatedHandlers -= value; }
        }
        /// <summary>
        /// The parent collection, set only through IChildNode.Parent. Board() reaches the sheet
        /// through it, so a cell with no container has no board and ApplyDirtyState loads no
        /// images.
        /// </summary>
        protected CellCollection container;
        /// <summary>
        /// Optional child entity, kept in the group's children by SetVisual. Drawing, ticking,
        /// refreshing and notifying all skip it when it is null.
        /// </summary>
        protected BoardElement visual;
        protected System.Boolean enabledFlag;
        protected Geometry.Vector22 cellSize;
        protected Geometry.Point location;
        protected System.UInt32 stockOne;
        protected System.UInt32 stockTwo;
        protected System.UInt32 stockThree;
        /// <summary>
        /// Names the counter that the running fade belongs to. The three tween handlers switch on
        /// it, and the None value set by Expose makes them do nothing.
        /// </summary>
        protected CellKind currentTask;
        /// <summary>
        /// Holds CellFlag bits. Expose clears it, and SetFlag changes only the bits of the flag it
        /// is given.
        /// </summary>
        protected System.UInt32 stateFlags;
        /// <summary>
        /// The colour tween behind every take. Expose wires its start, change and stop events to
        /// this cell's handlers.
        /// </summary>
        protected Tweening.Tween<Core2.Color2> mover;
        /// <summary>
        /// renderBuffer holds the local transform built from cellSize. ApplyDirtyState rebuilds
        /// renderTarget from it and the board's current map, and every sprite is projected through
        /// renderTarget.
        /// </summary>
        protected Geometry.Matrix3x3 renderBuffer;
        protected Geometry.Matrix3x3 renderTarget;
        /// <summary>
        /// Each layer keeps a source quad taken from its image's pixel frame, a sprite and a tint.
        /// The flash trio receives a copy of one layer's values when a take starts.
        /// </summary>
        protected Geometry.Quad oneBounds;
        protected Geometry2.Quad oneSprite;
        protected Core2.Color2 oneTint;
        protected Geometry.Quad twoBounds;
        protected Geometry2.Quad twoSprite;
        protected Core2.Color2 twoTint;
        protected Geometry.Quad threeBounds;
        protected Geometry2.Quad threeSprite;
        protected Core2.Color2 threeTint;
        protected Geometry.Quad overlayBounds;
        protected Geometry2.Quad overlaySprite;
        protected Core2.Color2 overlayTint;
        protected Geometry.Quad flashBounds;
        protected Geometry2.Quad flashSprite;
        protected Core2.Color2 flashTint;
        /// <summary>
        /// Chooses which pass draws the flash: DrawBackground for Background, or DrawForeground for
        /// Foreground.
        /// </summary>
        protected MoveKind moveDirection;
        protected Cell.CellEventHandler activatedHandlers;
        protected Cell.CellEventHandler deactivatedHandlers;
        /// <summary>
        /// Bits record what must be rebuilt on the next Refresh: 1 parent, 2 size, 8/16/64
        /// counters, 256 flag four, 2048 flash tint. Other bits are only tested.
        /// </summary>
        protected System.UInt32 dirtyFlags;
        /// <summary>
        /// The position of each name here is the index returned by GetAttributeIndex. SetAttribute,
        /// GetAttribute and IsDefaultAttribute read those same indices as CellAttribute2 values.
        /// </summary>
        static readonly Data2.AttributeNameTable attributeNames = new Data2.AttributeNameTable(new System.String[] { db.StringTable.Get(81024), db.StringTable.Get(81042), db.StringTable.Get(81068), db.StringTable.Get(81094) });

        Data2.ICopyable Data2.IChildNode.Parent { 
            get { return container; } 
            set {
                CellCollection collection = (value as CellCollection);
                // Only a real change of parent marks the cell dirty; a non-CellCollection value
                // clears the parent.
                if(!(ReferenceEquals(collection, container))) {
                    container = collection;
                    MarkDirty(1);
                }
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public FieldGrid Board() {
            // ApplyDirtyState and the tween handlers check this null result. With no container,
            // every skin reload is skipped and renderTarget is simply a copy of renderBuffer.
            if(container == null) { return null; }
            return container.GetSheet();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public CellKind CurrentTask() { return currentTask; }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean IsEnabled() { return enabledFlag; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetEnabled(System.Boolean enabled) { enabledFlag = enabled; }

        [System.Runtime.CompilerServices.SpecialName]
        public BoardElement Visual() { return visual; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetVisual(BoardElement element) {
            // The old visual leaves the child group before the new one joins, so a cell never
            // holds two visuals.
            if(!(ReferenceEquals(visual, element))) {
                if(visual != null) { Remove(visual); }
                visual = element;
                if(visual != null) { Add(visual); }
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Vector22 CellSize() { return cellSize; }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetCellSize(Geometry.Vector22 size) {
            // Only a real change sets bit 2. That bit makes ApplyDirtyState rebuild renderBuffer
            // from identity and then re-project every sprite.
            if(cellSize != size) {
                cellSize = size;
                MarkDirty(2);
            }
        }

        /// <summary>
        /// Setting Location marks nothing dirty and moves no sprite. Within this class it is read
        /// only by ToString and Copy.
        /// </summary>
        public Geometry.Point Location { 
            get { return location; } 
            set { location = value; } 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public System.UInt32 StockOne() { return stockOne; }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStockOne(System.UInt32 value) {
            // An unchanged value raises no bit, so SetAttribute or a repeated set with the same
            // count causes no image reload.
            if(stockOne != value) {
                stockOne = value;
                MarkDirty(8);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public System.UInt32 StockThree() { return stockThree; }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStockThree(System.UInt32 value) {
            if(stockThree != value) {
                stockThree = value;
                MarkDirty(64);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public System.UInt32 StockTwo() { return stockTwo; }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetStockTwo(System.UInt32 value) {
            if(stockTwo != value) {
                stockTwo = value;
                MarkDirty(16);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Core2.Color2 FlashTint() { return flashTint; }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlashTint(Core2.Color2 tint) {
            // OnChangeValue calls this on every tween step. Bit 2048 is raised only when the
            // colour really differs, and the next Refresh then restyles the flash sprite.
            if(flashTint != tint) {
                flashTint = tint;
                MarkDirty(2048);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Matrix3x3 RenderTarget() { return renderTarget; }
        /// <summary>
        /// Built from entries M13 and M23 of renderTarget, so the result changes only after a
        /// Refresh has rebuilt that matrix.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Geometry.Vector22 RenderSize() { return new Geometry.Vector22(renderTarget.M13, renderTarget.M23); }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean HasNoVisual() { return visual == null; }
        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean HasStockTwo() { return stockTwo != 0; }
        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean HasStockThree() { return stockThree != 0; }
        /// <summary>
        /// Flag one is set by the tween start handler and cleared by the stop handler. The TryTake
        /// methods refuse to start while it is set.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean IsFlagOneSet() { return HasFlag(CellFlag.One); }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlagOne(System.Boolean value) { SetFlag(CellFlag.One, value); }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean IsFlagTwoSet() { return HasFlag(CellFlag.Two); }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlagTwo(System.Boolean value) { SetFlag(CellFlag.Two, value); }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean IsFlagFourSet() { return HasFlag(CellFlag.Four); }
        /// <summary>
        /// Only this flag marks the cell dirty, because the overlay image depends on it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlagFour(System.Boolean value) {
            if(HasFlag(CellFlag.Four) != value) {
                SetFlag(CellFlag.Four, value);
                MarkDirty(256);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Boolean IsFlagEightSet() { return HasFlag(CellFlag.Eight); }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlagEight(System.Boolean value) { SetFlag(CellFlag.Eight, value); }

        /// <summary>
        /// The row (Y) is passed before the column (X).
        /// </summary>
        public override System.String ToString() { return System.String.Format(db.StringTable.Get(80952), db.StringTable.Get(80982), location.Y, location.X); }

        public override System.String GetTypeName() { return db.StringTable.Get(80994); }

        /// <summary>
        /// The tween and sprites are released but not set to null; Reset relies on Expose to make
        /// them usable again.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            mover.Dispose();
            oneSprite.Dispose();
            twoSprite.Dispose();
            threeSprite.Dispose();
            overlaySprite.Dispose();
            flashSprite.Dispose();
            visual = null;
        }
        /// <summary>
        /// Handlers are added on every call, so calling Expose twice without Dispose in between
        /// would fire each tween event twice.
        /// </summary>
        public virtual void Expose() {
            // Clearing every state bit also clears flag one, so a fade that was cut short by Reset
            // no longer blocks the TryTake methods.
            stateFlags = 0;
            currentTask = CellKind.None;
            oneSprite.ResetVertices();
            twoSprite.ResetVertices();
            threeSprite.ResetVertices();
            overlaySprite.ResetVertices();
            flashSprite.ResetVertices();
            mover.Expose();
            mover.StartEvent += new Tweening.Tween<Core2.Color2>.TweenHandler(OnActivate);
            mover.ChangeValueEvent += new Tweening.Tween<Core2.Color2>.TweenHandler(OnChangeValue);
            mover.StopEvent += new Tweening.Tween<Core2.Color2>.TweenHandler(OnDeactivate);
            // Color2.Lerp makes each tween value a linear blend between the colours given to Play.
            mover.Interpolator = new Tweening.Tween<Core2.Color2>.InterpolationFunction(Core2.Color2.Lerp);
        }
        /// <summary>
        /// Size, location and enabled state are copied before the base copy; counters are not
        /// copied here.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable other) {
            // A source that is not a Cell skips the cell fields and only the base copy runs. The
            // size goes through SetCellSize, so a different size raises bit 2.
            Cell source = (other as Cell);
            if(source != null) {
                SetCellSize(source.cellSize);
                Location = source.location;
                SetEnabled(source.IsEnabled());
            }
            return base.Copy(other);
        }
        /// <summary>
        /// The tween, matrices and sprites are created before Expose runs, because Expose resets
        /// the sprites and wires the tween. Every tint starts white and the cell starts enabled.
        /// </summary>
        public Cell() : base(db.StringTable.Get(80994)) {
            mover = new Tweening.Tween<Core2.Color2>();
            renderBuffer = new Geometry.Matrix3x3(true);
            renderTarget = new Geometry.Matrix3x3(true);
            oneSprite = new Geometry2.Quad(); twoSprite = new Geometry2.Quad(); threeSprite = new Geometry2.Quad();
            overlaySprite = new Geometry2.Quad(); flashSprite = new Geometry2.Quad();
            oneTint = twoTint = threeTint = overlayTint = flashTint = Core2.Color2.White;
            enabledFlag = true;
            Expose();
        }
        public override Data2.ICopyable Clone() { return new Cell().Copy(this); }
        public override Data2.ICopyable Get(System.String name) {
            // Reading this name creates the visual on demand, so a lookup can change the cell.
            if(name == db.StringTable.Get(81006) && Visual() == null) {
                SetVisual(new BoardElement());
            }
            return base.Get(name);
        }
        public override System.Int32 GetAttributeIndex(System.String name) {
            // This class's four names are checked first, so they win over any base attribute with
            // the same name.
            System.Int32 index = attributeNames.IndexOf(name);
            if(index >= 0) { return index; }
            return base.GetAttributeIndex(name);
        }
        public override System.String GetAttributeName(System.Int32 index) {
            // The first four indices belong to this class; any other index goes to the base class.
            if(index >= 0 && index < 4) { return attributeNames.GetName(index); }
            return base.GetAttributeName(index);
        }
        public override System.Int32 GetAttributeCount() { return 4; }

        public override System.Boolean SetAttribute(System.Int32 index, Serialization.AttributeReader reader) {
            // Values are applied through the setters, so loading a changed counter raises its
            // dirty bit and the next Refresh reloads that layer. Unknown indices fall through to
            // the base class.
            switch((CellAttribute2)index) {
                case CellAttribute2.Enabled: {
                    SetEnabled(Serialization.ReaderExtensions.ReadBool(reader));
                    return true;
                }
                case CellAttribute2.StockOne: {
                    SetStockOne(Serialization.ReaderExtensions.ReadUInt32(reader));
                    return true;
                }
                case CellAttribute2.StockTwo: {
                    SetStockTwo(Serialization.ReaderExtensions.ReadUInt32(reader));
                    return true;
                }
                case CellAttribute2.StockThree: {
                    SetStockThree(Serialization.ReaderExtensions.ReadUInt32(reader));
                    return true;
                }
            }
            return base.SetAttribute(index, reader);
        }
        public override System.Boolean GetAttribute(System.Int32 index, Serialization.AttributeWriter writer) {
            // Writes the raw fields with no conversion. A value written here and read back by
            // SetAttribute restores the same counter.
            switch((CellAttribute2)index) {
                case CellAttribute2.Enabled: {
                    writer.Write(enabledFlag);
                    return true;
                }
                case CellAttribute2.StockOne: {
                    writer.Write(stockOne);
                    return true;
                }
                case CellAttribute2.StockTwo: {
                    writer.Write(stockTwo);
                    return true;
                }
                case CellAttribute2.StockThree: {
                    writer.Write(stockThree);
                    return true;
                }
            }
            return base.GetAttribute(index, writer);
        }
        public override System.Boolean IsDefaultAttribute(System.Int32 index) {
            switch((CellAttribute2)index) {
                // Returns the flag's value itself, so an enabled cell counts as default and its
                // flag is not written.
                case CellAttribute2.Enabled: { return enabledFlag; }
                // A counter of zero counts as default, so an empty layer is not written.
                case CellAttribute2.StockOne: { return stockOne == 0; }
                case CellAttribute2.StockTwo: { return stockTwo == 0; }
                case CellAttribute2.StockThree: { return stockThree == 0; }
            }
            return base.IsDefaultAttribute(index);
        }

        /// <summary>
        /// Only ORs the bits in. Nothing is rebuilt until Refresh runs ApplyDirtyState.
        /// </summary>
        public void MarkDirty(System.UInt32 flags) { dirtyFlags |= flags; }

        public void NotifyVisual(System.UInt32 flags) {
            // Forwards the flags to the visual's own dirty state, and does nothing when there is
            // no visual.
            if(visual != null) { visual.MarkDirty(flags); }
        }
        public void SetFlag(CellFlag flag, System.Boolean value) {
            // Sets or clears only the bits of the given flag and leaves every other bit as it was.
            stateFlags = value ? stateFlags | (System.UInt32)flag : stateFlags & ~(System.UInt32)flag;
        }
        public System.Boolean HasFlag(CellFlag flag) { return ((stateFlags & (System.UInt32)flag) != 0); }
        /// <summary>
        /// Neither step touches the counters, size, location or dirtyFlags, so a reset cell keeps
        /// them. The visual reference is dropped by Dispose and not restored.
        /// </summary>
        public void Reset() {
            Dispose();
            Expose();
        }
        public void DrawBackground(Core2.ShapeRenderer renderer) {
            // A disabled cell draws nothing in any pass, but Refresh and SetProgress still update
            // its state.
            if(!enabledFlag) { return; }
            if(!oneSprite.AreVerticesSame()) {
                renderer.SetFill(Core2.BlendState.Normal);
                renderer.SetStroke(Core2.DrawMode.Fill);
                renderer.DrawItem(oneSprite);
            }
            // The overlay needs flag four set and a sprite whose vertices are not all the same. It
            // is reloaded whenever flag four changes.
            if(IsFlagFourSet() && !overlaySprite.AreVerticesSame()) {
                renderer.SetFill(Core2.BlendState.Normal);
                renderer.SetStroke(Core2.DrawMode.Fill);
                renderer.DrawItem(overlaySprite);
            }
            // The flash is drawn without setting fill or stroke, so it uses the renderer state
            // left by the previous draw.
            if(moveDirection == MoveKind.Background && !flashSprite.AreVerticesSame()) {
                renderer.DrawItem(flashSprite);
            }
        }
        public void DrawVisual(Core2.ShapeRenderer renderer) {
            if(enabledFlag && visual != null) {
                visual.DrawRenderer(renderer);
            }
        }
        public void DrawForeground(Core2.ShapeRenderer renderer) {
            if(!enabledFlag) {
                return;
            }
            // Layer three is drawn before layer two, so layer two appears above it. A foreground
            // flash is drawn last, on top of both.
            if(!threeSprite.AreVerticesSame()) {
                renderer.SetFill(Core2.BlendState.Normal);
                renderer.SetStroke(Core2.DrawMode.Fill);
                renderer.DrawItem(threeSprite);
            }
            if(!twoSprite.AreVerticesSame()) {
                renderer.SetFill(Core2.BlendState.Normal);
                renderer.SetStroke(Core2.DrawMode.Fill);
                renderer.DrawItem(twoSprite);
            }
            if(moveDirection == MoveKind.Foreground && !flashSprite.AreVerticesSame()) {
                renderer.DrawItem(flashSprite);
            }
        }
        /// <summary>
        /// Advancing the tween can fire the start, change and stop handlers. The new flash tint
        /// reaches the sprite only on the next Refresh.
        /// </summary>
        public void SetProgress(System.Single delta) {
            mover.Tick(delta);
            if(visual != null) { visual.Advance(delta); }
        }
        public void Refresh() {
            // Applies only the bits that are already marked. The visual is refreshed afterwards,
            // so it sees the MarkDirty(8) that ApplyDirtyState sends when the transform moves.
            Refresh(0);
            if(visual != null) {
                visual.Refresh();
            }
        }
        /// <summary>
        /// Flags are cleared after the rebuild, so anything marked during ApplyDirtyState is
        /// dropped.
        /// </summary>
        public void Refresh(System.UInt32 flags) {
            dirtyFlags |= flags;
            if(dirtyFlags != 0) { ApplyDirtyState(); }
            dirtyFlags = 0;
        }

        protected void ApplyDirtyState() {
            // Bit 1 (parent changed) forces every image to reload, because the skin comes from the
            // board. Nothing loads while the cell has no board.
            if((dirtyFlags & (1 | 8)) != 0 && Board() != null) {
                Core2.Texture2 image = Board().GetSkin4Image();
                if(image != null) {
                    // Layers one, two and three take their source quad from frame 0 of their
                    // image. The overlay uses frame 1 instead.
                    Geometry.Rect2 frame = image.CellPixelBounds(0);
                    oneBounds = new Geometry.Quad(frame.Min, frame.Max);
                    oneSprite.SetContext(image);
                    // The first layer's counter is a frame index used directly. The other two
                    // layers use count - 1 because 0 means the layer is empty.
                    oneSprite.SetSecondPointsFromRect(image.CellBounds(stockOne));
                }
            }
            if((dirtyFlags & (16 | 1)) != 0 && Board() != null) {
                if(stockTwo == 0) {
                    // An empty counter clears the layer's quad and sprite instead of loading a
                    // frame.
                    twoBounds = Geometry.Quad.Empty;
                    twoSprite.Reset();
                } else {
                    Core2.Texture2 image = Board().GetSkin6Image();
                    // A missing image leaves the layer's previous quad and sprite in place.
                    if(image != null) {
                        Geometry.Rect2 frame = image.CellPixelBounds(0);
                        twoBounds = new Geometry.Quad(frame.Min, frame.Max);
                        twoSprite.SetContext(image);
                        twoSprite.SetSecondPointsFromRect(image.CellBounds(stockTwo - 1));
                    }
                }
            }
            if((dirtyFlags & (64 | 1)) != 0 && Board() != null) {
                if(stockThree == 0) {
                    threeBounds = Geometry.Quad.Empty;
                    threeSprite.Reset();
                } else {
                    Core2.Texture2 image = Board().GetSkin5Image();
                    if(image != null) {
                        Geometry.Rect2 frame = image.CellPixelBounds(0);
                        threeBounds = new Geometry.Quad(frame.Min, frame.Max);
                        threeSprite.SetContext(image);
                        threeSprite.SetSecondPointsFromRect(image.CellBounds(stockThree - 1));
                    }
                }
            }
            if((dirtyFlags & (256 | 1)) != 0 && Board() != null) {
                Core2.Texture2 image = Board().GetSkin7Image();
                if(image != null) {
                    Geometry.Rect2 frame = image.CellPixelBounds(1);
                    overlayBounds = new Geometry.Quad(frame.Min, frame.Max);
                    overlaySprite.SetContext(image);
                    overlaySprite.SetSecondPointsFromRect(image.CellBounds(1));
                }
            }
            if((dirtyFlags & 2) != 0) {
                // Starting from identity stops repeated size changes from piling up translations.
                renderBuffer.SetIdentity();
                ApplyRenderSize();
            }
            // The previous matrix is rented and compared so the visual is marked dirty only when
            // the final transform actually moved.
            if((dirtyFlags & (1 | 2 | 4)) != 0) {
                Geometry.Matrix3x3 previous = Geometry.AffineSolver.RentMatrix().CopyFrom(renderTarget);
                FieldGrid board = Board();
                if(board != null) {
                    // With a board, renderTarget combines the board's current map with the local
                    // buffer. Without one, it falls back to a plain copy of the buffer.
                    Geometry.Matrix3x3.Multiply(renderTarget, board.GetCurrentMap(), renderBuffer);
                } else {
                    renderTarget.CopyFrom(renderBuffer);
                }
                if(visual != null && previous != renderTarget) {
                    visual.MarkDirty(8);
                }
                // Every rented matrix is handed back once the comparison is done, on both the
                // board and no-board paths.
                Geometry.AffineSolver.ReturnMatrix(previous);
            }
            // Each layer is re-projected when its own counter bit or any transform bit is set.
            if((dirtyFlags & (1 | 2 | 4 | 8)) != 0) {
                Geometry2.Quad.Transform(oneSprite, renderTarget, ref oneBounds);
            }
            if((dirtyFlags & (1 | 2 | 4 | 16)) != 0) {
                Geometry2.Quad.Transform(twoSprite, renderTarget, ref twoBounds);
            }
            if((dirtyFlags & (1 | 2 | 4 | 64)) != 0) {
                Geometry2.Quad.Transform(threeSprite, renderTarget, ref threeBounds);
            }
            if((dirtyFlags & (1 | 2 | 4 | 256)) != 0) {
                Geometry2.Quad.Transform(overlaySprite, renderTarget, ref overlayBounds);
            }
            if((dirtyFlags & (1 | 2 | 4 | 1024)) != 0) {
                Geometry2.Quad.Transform(flashSprite, renderTarget, ref flashBounds);
            }
            // These style bits are separate from the counter bits of the same value: 16 also means
            // stockTwo changed, so a change to it restyles the first layer.
            if((dirtyFlags & 16) != 0) {
                oneSprite.SetStyle(oneTint);
            }
            if((dirtyFlags & 32) != 0) {
                twoSprite.SetStyle(twoTint);
            }
            if((dirtyFlags & 128) != 0) {
                threeSprite.SetStyle(twoTint);
            }
            if((dirtyFlags & 512) != 0) {
                overlaySprite.SetStyle(overlayTint);
            }
            if((dirtyFlags & 2048) != 0) {
                flashSprite.SetStyle(flashTint);
            }
        }
        protected void ApplyRenderSize() {
            // A zero size leaves renderBuffer as identity. For example, a size of (32, 32)
            // translates the buffer by that vector.
            if(cellSize != Geometry.Vector22.Zero) {
                renderBuffer.Translate(cellSize);
            }
        }

        /// <summary>
        /// Start, change and stop all do the same work for the three counter tasks; CellKind.None
        /// does nothing.
        /// </summary>
        protected void OnActivate(Tweening.Tween<Core2.Color2> theMover) {
            switch(currentTask) {
                default: {
                    return;
                }
                case CellKind.StockOne: {
                    // Setting flag one at the start blocks any further take on this cell until the
                    // stop handler clears it.
                    SetFlagOne(true);
                    FieldGrid board = Board();
                    if(board != null) {
                        // The board is told before outside handlers run, so handlers see its
                        // updated state.
                        board.OnCellEntered(this);
                    }
                    if(activatedHandlers != null) {
                        activatedHandlers(this);
                    }
                    break;
                }
                case CellKind.StockThree: {
                    SetFlagOne(true);
                    FieldGrid board = Board();
                    if(board != null) {
                        board.OnCellEntered(this);
                    }
                    if(activatedHandlers != null) {
                        activatedHandlers(this);
                    }
                    break;
                }
                case CellKind.StockTwo: {
                    SetFlagOne(true);
                    FieldGrid board = Board();
                    if(board != null) {
                        board.OnCellEntered(this);
                    }
                    if(activatedHandlers != null) {
                        activatedHandlers(this);
                    }
                    break;
                }
            }
        }
        protected void OnDeactivate(Tweening.Tween<Core2.Color2> theMover) {
            switch(currentTask) {
                default: {
                    return;
                }
                case CellKind.StockOne: {
                    // Flag one is cleared before anyone is notified, so the board or a deactivated
                    // handler can start a new take right away.
                    SetFlagOne(false);
                    // The flash is cleared and its tint reset before the board and handlers are
                    // notified.
                    flashSprite.Reset();
                    // The tint is assigned directly rather than through SetFlashTint, so no dirty
                    // bit is raised for it.
                    flashTint = Core2.Color2.White;
                    flashBounds = Geometry.Quad.Empty;
                    FieldGrid board = Board();
                    if(board != null) {
                        board.OnCellExited(this);
                    }
                    if(deactivatedHandlers != null) {
                        deactivatedHandlers(this);
                    }
                    break;
                }
                case CellKind.StockThree: {
                    SetFlagOne(false);
                    flashSprite.Reset();
                    flashTint = Core2.Color2.White;
                    flashBounds = Geometry.Quad.Empty;
                    FieldGrid board = Board();
                    if(board != null) {
                        board.OnCellExited(this);
                    }
                    if(deactivatedHandlers != null) {
                        deactivatedHandlers(this);
                    }
                    break;
                }
                case CellKind.StockTwo: {
                    SetFlagOne(false);
                    flashSprite.Reset();
                    flashTint = Core2.Color2.White;
                    flashBounds = Geometry.Quad.Empty;
                    FieldGrid board = Board();
                    if(board != null) {
                        board.OnCellExited(this);
                    }
                    if(deactivatedHandlers != null) {
                        deactivatedHandlers(this);
                    }
                    break;
                }
            }
        }
        protected void OnChangeValue(Tweening.Tween<Core2.Color2> theMover) {
            switch(currentTask) {
                default: {
                    return;
                }
                case CellKind.StockOne: {
                    // Each step copies the tween's current colour into the flash tint. During a
                    // take, this runs from opaque white to fully transparent white.
                    SetFlashTint(theMover.CurrentValue);
                    break;
                }
                case CellKind.StockThree: {
                    SetFlashTint(theMover.CurrentValue);
                    break;
                }
                case CellKind.StockTwo: {
                    SetFlashTint(theMover.CurrentValue);
                    break;
                }
            }
        }
        public void ResetMover() {
            // Resumes the cell's tween and lets the visual reset its own movers. The counters and
            // flags are left as they are.
            mover.Resume();
            if(visual != null) { visual.ResetMovers(); }
        }
        /// <summary>
        /// Fails while a fade is running (flag one) or when the counter is empty. It returns true
        /// even if Play declines, and then the counter is not reduced. Board() must be set, or this
        /// throws.
        /// </summary>
        public System.Boolean TryTakeStockThree() {
            // The counter is unsigned, so the <= 0 test is true only when it is exactly 0.
            if(IsFlagOneSet() || stockThree <= 0) {
                return false;
            }
            // The task is set before Play, so any tween event raised from here on is handled as a
            // third-layer take.
            currentTask = CellKind.StockThree;
            // Fades from opaque white to transparent over the board's weight, showing a copy of
            // the layer while the counter drops by one.
            if(mover.Play(Core2.Color2.White, new Core2.Color2(1f, 1f, 1f, 0f), Board().GetWeight4())) {
                // The flash copies the layer before the counter drops. For example, with
                // stockThree at 3, the count becomes 2 and the next Refresh shows frame 1, while
                // the flash keeps fading frame 2.
                flashBounds = threeBounds;
                flashTint = threeTint;
                flashSprite.CopyFrom(threeSprite);
                SetStockThree(stockThree - 1);
                // Foreground means the flash is drawn in DrawForeground above the counters; the
                // first layer uses Background instead.
                moveDirection = MoveKind.Foreground;
            }
            return true;
        }
        public System.Boolean TryTakeStockTwo() {
            if(IsFlagOneSet() || stockTwo <= 0) {
                return false;
            }
            currentTask = CellKind.StockTwo;
            // The fade length comes from GetWeight5, while the third and first layers use
            // GetWeight4 and GetWeight3.
            if(mover.Play(Core2.Color2.White, new Core2.Color2(1f, 1f, 1f, 0f), Board().GetWeight5())) {
                flashBounds = twoBounds;
                flashTint = twoTint;
                flashSprite.CopyFrom(twoSprite);
                SetStockTwo(stockTwo - 1);
                moveDirection = MoveKind.Foreground;
            }
            return true;
        }
        /// <summary>
        /// Same as the other take methods, but the flash copies the first layer and draws behind
        /// the visual.
        /// </summary>
        public System.Boolean TryTakeStockOne() {
            if(IsFlagOneSet() || stockOne <= 0) {
                return false;
            }
            currentTask = CellKind.StockOne;
            if(mover.Play(Core2.Color2.White, new Core2.Color2(1f, 1f, 1f, 0f), Board().GetWeight3())) {
                flashBounds = oneBounds;
                flashTint = oneTint;
                flashSprite.CopyFrom(oneSprite);
                // The first layer uses its count as the frame index. For example, with stockOne at
                // 2, the layer drops to frame 1 on the next Refresh, while the flash fades the old
                // frame 2 behind the visual.
                SetStockOne(stockOne - 1);
                moveDirection = MoveKind.Background;
            }
            return true;
        }
    }
}
