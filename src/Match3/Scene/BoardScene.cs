/*
 * Runs a match-three board as a drawable scene element and lets scripts drive it. BoardScene owns
 * one board grid and a script container. It forwards frame updates, drawing and pointer input to
 * the board, with input first mapped into the board's local space. Three board events are relayed
 * to scripts whose names are stored as attributes. BoardElement is one piece on that grid: setters
 * only raise dirty bits, and Refresh later rebuilds its texture frame, transforms, bounds and
 * colour from those bits. Its tweens and timelines report start and stop back to the board. The
 * script function classes read or queue board data by argument position.
 */
using System;


namespace Match3.Scene
{
	public class BoardScene : App.Drawing.SchematicElement, Execution.IScriptable, Geometry.ICornerPoints
	{
		public const string ModuleKey = "bj";
		/// <summary>
		/// Holds the scripts that the three board events run by name; Expose adds it as a child
		/// before the board.
		/// </summary>
		protected Model.ScriptContainer scriptHost = new Model.ScriptContainer();
		protected CellGrid.FieldGrid board = new CellGrid.TileBoard();
		protected string startEventName = string.Empty;
		protected string changeEventName = string.Empty;
		protected string stopEventName = string.Empty;
		/// <summary>
		/// Rectangle whose corners are exposed through ICornerPoints; RefreshTint transforms it by
		/// the world matrix into wireBounds, which is used for wire drawing and hit testing.
		/// </summary>
		protected Geometry.Rect2 tint = Geometry.Rect2.Empty;
		protected Geometry.Quad wireBounds = Geometry.Quad.Empty;
		/// <summary>
		/// Inverse of the world matrix, refreshed in RaiseMoved, so pointer positions can be
		/// brought into board space.
		/// </summary>
		protected Geometry.Matrix3x3 localTransform = new Geometry.Matrix3x3(true);

		public virtual Geometry.Rect2 GetTint3()
		{
			return tint;
		}

		/// <summary>
		/// Raises dirty bit 256 only on a real change, so setting the same rectangle again costs no
		/// bounds refresh.
		/// </summary>
		public virtual void SetTint(Geometry.Rect2 a)
		{
			if(tint != a)
			{
				tint = a;
				MarkDirty(256u);
			}
		}

		public Model.ScriptContainer ScriptModule
		{
			get
			{
				return scriptHost;
			}
		}

		public string GetStartEventName()
		{
			return startEventName;
		}

		public void SetStartEventName(string a)
		{
			startEventName = a;
		}

		public string GetChangeEventName()
		{
			return changeEventName;
		}

		public void SetChangeEventName(string a)
		{
			changeEventName = a;
		}

		public string GetStopEventName()
		{
			return stopEventName;
		}

		public void SetStopEventName(string a)
		{
			stopEventName = a;
		}

		public CellGrid.FieldGrid GetBoard()
		{
			return board;
		}

		#region ScriptableObject

		public override string GetTypeName()
		{
			return "MatchTheBlocks.Field";
		}

		public override void Dispose()
		{
			base.Dispose();
			board.Dispose();
		}

		/// <summary>
		/// Resets the board before adding it as a child, then subscribes the relay handlers and
		/// clears the event names and both rectangles, so scripts run with empty names until
		/// attributes or Copy set them.
		/// </summary>
		public override void Expose()
		{
			board.Reset();
			Add(scriptHost);
			Add(board);
			base.Expose();
			board.Settled += new CellGrid.FieldGrid.SettledHandler(OnPlateStarted);
			board.CellTriggered += new CellGrid.FieldGrid.CellHandler(OnPlateChanged);
			board.PieceMoved += new CellGrid.FieldGrid.PieceHandler(OnPlateStopped);
			SetStartEventName(string.Empty);
			SetChangeEventName(string.Empty);
			SetStopEventName(string.Empty);
			tint = Geometry.Rect2.Empty;
			wireBounds = Geometry.Quad.Empty;
		}

		/// <summary>
		/// Copies the tint and the three event names before the base copy. The board and script
		/// container are not copied here.
		/// </summary>
		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			BoardScene source = a as BoardScene;
			if(source != null)
			{
				SetTint(source.tint);
				SetStartEventName(source.GetStartEventName());
				SetChangeEventName(source.GetChangeEventName());
				SetStopEventName(source.GetStopEventName());
			}
			return base.Copy(a);
		}

		public override Data2.ICopyable Clone()
		{
			return new BoardScene().Copy(this);
		}

		/// <summary>
		/// The board starts its round only once this scene has a parent, after the base handling
		/// has run.
		/// </summary>
		public override void OnAddedToParent()
		{
			base.OnAddedToParent();
			board.BeginRound();
		}

		#endregion

		#region Actor

		protected override void OnDraw(Core2.ShapeRenderer a)
		{
			base.OnDraw(a);
			board.Render(a);
		}

		/// <summary>
		/// Draws only the transformed outline in wire mode, not the board.
		/// </summary>
		protected override void OnDrawWire(Core2.ShapeRenderer a, Core2.Color2 b)
		{
			a.DrawQuadOutline(wireBounds, b);
		}

		/// <summary>
		/// The board's time-based update is skipped while the application is paused; OnUpdateState
		/// still ticks it.
		/// </summary>
		protected override void OnUpdate(float a)
		{
			base.OnUpdate(a);
			if(!(Core.ApplicationManager.Instance.IsPaused()))
			{
				board.Update(a);
			}
		}

		protected override void OnUpdateState(uint a)
		{
			base.OnUpdateState(a);
			board.Tick();
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			RefreshTint();
		}

		#endregion

		#region SpatialActor

		/// <summary>
		/// After the base moves the element, the new world matrix is inverted into localTransform
		/// and the board gets dirty bit 4 so its pieces can recompute their transforms.
		/// </summary>
		protected override void RaiseMoved()
		{
			base.RaiseMoved();
			WorldMatrix.TryInvert(localTransform);
			board.MarkDirty(4u);
		}

		/// <summary>
		/// This and the next three handlers convert the world point with localTransform before
		/// passing it on, so the board receives coordinates in its own space.
		/// </summary>
		public override void OnEngaged(Input.PointerEvent a, Geometry.Vector22 b)
		{
			base.OnEngaged(a, b);
			board.OnCellChanging(a, (Geometry.Matrix2)localTransform * b);
		}

		public override void OnDirected(Geometry.Vector22 a)
		{
			base.OnDirected(a);
			board.OnCellTapped((Geometry.Matrix2)localTransform * a);
		}

		public override void OnRedirected(Geometry.Vector22 a)
		{
			base.OnRedirected(a);
			board.OnCellReleased((Geometry.Matrix2)localTransform * a);
		}

		public override void OnDisengaged(Input.PointerEvent a, Geometry.Vector22 b)
		{
			base.OnDisengaged(a, b);
			board.OnCellHeld(a, (Geometry.Matrix2)localTransform * b);
		}

		/// <summary>
		/// Hit testing uses the transformed tint quad, so an empty tint rectangle gives a shape
		/// that no point falls inside, going by the tint alone.
		/// </summary>
		public override bool AcceptsPoint(Geometry.Vector22 a)
		{
			return wireBounds.Contains(a);
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Indices from this table are offset by 10, giving this class the range 10 to 13.
		/// GetAttributeCount returns 14, which covers that top value.
		/// </summary>
		protected static readonly Data2.AttributeNameTable attributeNames = new Data2.AttributeNameTable(new string[] {
			"Position",
			"Scale",
			"Rotation",
			"Match3.Fields"
		});

		public override int GetAttributeIndex(string a)
		{
			// For example, "Rotation" sits at table position 2 and is reported as index 12; an
			// unknown name falls through to the base class.
			int b = attributeNames.IndexOf(a);
			if(b >= 0)
			{
				return b + 10;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			if(a >= 10 && a < 14)
			{
				return attributeNames.GetName(a - 10);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 14;
		}

		/// <summary>
		/// The enum labels stand as they are: the case named Position reads the tint rectangle,
		/// Scale reads the start event name, Rotation the change event name and Field the stop
		/// event name.
		/// </summary>
		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			switch((BoardAttribute)a)
			{
			case BoardAttribute.Position:
				SetTint(Geometry.Rect2.Read(b));
				return true;
			case BoardAttribute.Scale:
				SetStartEventName(Serialization.ReaderExtensions.ReadString(b));
				return true;
			case BoardAttribute.Rotation:
				SetChangeEventName(Serialization.ReaderExtensions.ReadString(b));
				return true;
			case BoardAttribute.Field:
				SetStopEventName(Serialization.ReaderExtensions.ReadString(b));
				return true;
			default:
				return base.SetAttribute(a, b);
			}
		}

		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			switch((BoardAttribute)a)
			{
			case BoardAttribute.Position:
				Geometry.Rect2.Write(b, tint);
				return true;
			case BoardAttribute.Scale:
				b.Write(startEventName);
				return true;
			case BoardAttribute.Rotation:
				b.Write(changeEventName);
				return true;
			case BoardAttribute.Field:
				b.Write(stopEventName);
				return true;
			default:
				return base.GetAttribute(a, b);
			}
		}

		/// <summary>
		/// An attribute counts as default when the tint equals Rect2.Empty or the event name is
		/// null or empty, matching the values that Expose sets.
		/// </summary>
		public override bool IsDefaultAttribute(int a)
		{
			switch((BoardAttribute)a)
			{
			case BoardAttribute.Position:
				return tint == Geometry.Rect2.Empty;
			case BoardAttribute.Scale:
				return string.IsNullOrEmpty(startEventName);
			case BoardAttribute.Rotation:
				return string.IsNullOrEmpty(changeEventName);
			case BoardAttribute.Field:
				return string.IsNullOrEmpty(stopEventName);
			default:
				return base.IsDefaultAttribute(a);
			}
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Runs the script named by startEventName when the board raises Settled, with no
		/// arguments.
		/// </summary>
		protected virtual void OnPlateStarted(CellGrid.FieldGrid a)
		{
			scriptHost.RunScript(this, startEventName, new object[0]);
		}

		protected virtual void OnPlateChanged(CellGrid.FieldGrid a, CellGrid.Cell b)
		{
			scriptHost.RunScript(this, changeEventName, new object[0]);
		}

		/// <summary>
		/// Passes the board element that moved as the one argument to the stop script.
		/// </summary>
		protected virtual void OnPlateStopped(CellGrid.FieldGrid a, CellGrid.BoardElement b)
		{
			scriptHost.RunScript(this, stopEventName, new object[] { b });
		}

		#endregion

		#region IEventArg

		Geometry.Vector22 Geometry.ICornerPoints.GetElementAt(int a)
		{
			return (Geometry.Vector22)tint[a];
		}

		/// <summary>
		/// Writes one corner of the tint rectangle and raises dirty bit 256 only if that corner
		/// actually changed.
		/// </summary>
		void Geometry.ICornerPoints.SetElementAt(int a, Geometry.Vector22 b)
		{
			if(tint[a] != (Geometry.Point)b)
			{
				tint[a] = (Geometry.Point)b;
				MarkDirty(256u);
			}
		}

		int Geometry.ICornerPoints.GetCount()
		{
			return 4;
		}

		#endregion

		/// <summary>
		/// Besides the tint bit 256, the mask 449 also takes bits 1, 64 and 128, which are not
		/// raised in this file. When any of them is set, wireBounds is rebuilt and Bounds becomes
		/// that quad's bounding box.
		/// </summary>
		protected void RefreshTint()
		{
			if(IsDirty(449u))
			{
				Geometry.Rect2.Transform(out wireBounds, WorldMatrix, ref tint);
				Bounds = wireBounds.GetBounds();
			}
		}
	}
}


namespace CellGrid
{
	/// <summary>
	/// One piece on the grid, parented to a Cell. Changes are gathered as dirty bits: 1 for the
	/// parent, 2 for colour, 4 for position or rotation, and 16 for kind or layer index. They are
	/// applied together in Refresh.
	/// </summary>
	public class BoardElement : Data2.TypedObject, Data2.IChildNode, Components.IResettable
	{
		public const string ElementTag = "element";
		protected Cell ownerScene;
		protected ElementKind kind = ElementKind.Void;
		/// <summary>
		/// The maximum value means no layer is set; in that case ApplyDirtyState uses no texture
		/// and empty bounds.
		/// </summary>
		protected ushort layerIndex = ushort.MaxValue;
		protected uint elementId = uint.MaxValue;
		protected Geometry.Vector22 position = Geometry.Vector22.Zero;
		protected float rotation;
		protected Core2.Color2 color = Core2.Color2.White;
		protected AnimationState animationState;
		protected uint flags;
		protected Geometry.Matrix3x3 baseTransform = new Geometry.Matrix3x3(true);
		protected Geometry.Matrix3x3 worldTransform = new Geometry.Matrix3x3(true);
		protected Geometry.Quad localBounds = Geometry.Quad.Empty;
		protected Geometry.Quad worldBounds = Geometry.Quad.Empty;
		protected Geometry2.Quad renderer = new Geometry2.Quad();
		protected Animation.SequencePlayer moveTimeline = new Animation.SequencePlayer();
		protected Animation.SequencePlayer scaleTimeline = new Animation.SequencePlayer();
		protected Tweening.Tween<Core2.Color2> colorMover = new Tweening.Tween<Core2.Color2>();
		protected Geometry.ProjectileTween positionMover = new Geometry.ProjectileTween();
		protected BoardElement.ElementEventHandler startedHandler;
		protected BoardElement.ElementEventHandler stoppedHandler;
		protected uint dirtyFlags;

		public delegate void ElementEventHandler(BoardElement theElement);

		Data2.ICopyable Data2.IChildNode.Parent
		{
			get
			{
				return ownerScene;
			}

			// A value that is not a Cell stores null. Bit 1 is raised only when the reference
			// really changes, which later forces the texture frame and the world transform to be
			// rebuilt.
			set
			{
				Cell cell = value as Cell;
				if(!object.ReferenceEquals(cell, ownerScene))
				{
					ownerScene = cell;
					MarkDirty(1u);
				}
			}
		}

		public Cell GetOwnerScene()
		{
			return ownerScene;
		}

		/// <summary>
		/// Returns null when the element has no owner cell.
		/// </summary>
		public FieldGrid GetBoard()
		{
			if(ownerScene == null)
			{
				return null;
			}
			return ownerScene.Board();
		}

		public Geometry.Matrix3x3 GetWorldTransform()
		{
			return worldTransform;
		}

		/// <summary>
		/// Reads the translation column of the world transform, so the value is current only after
		/// Refresh has applied any pending position change.
		/// </summary>
		public Geometry.Vector22 GetWorldPosition()
		{
			return new Geometry.Vector22(worldTransform.M13, worldTransform.M23);
		}

		public ElementKind GetKind()
		{
			return kind;
		}

		public void SetKind(ElementKind a)
		{
			if(kind != a)
			{
				kind = a;
				MarkDirty(16u);
			}
		}

		public ushort GetLayerIndex()
		{
			return layerIndex;
		}

		public void SetLayerIndex(ushort a)
		{
			if(layerIndex != a)
			{
				layerIndex = a;
				MarkDirty(16u);
			}
		}

		public uint GetElementId()
		{
			return elementId;
		}

		public void SetElementId(uint a)
		{
			elementId = a;
		}

		public Geometry.Vector22 GetPosition()
		{
			return position;
		}

		public void SetPosition(Geometry.Vector22 a)
		{
			if(position != a)
			{
				position = a;
				MarkDirty(4u);
			}
		}

		public float GetRotation()
		{
			return rotation;
		}

		public void SetRotation(float a)
		{
			if(!(rotation.Equals(a)))
			{
				rotation = a;
				MarkDirty(4u);
			}
		}

		public Core2.Color2 GetColor()
		{
			return color;
		}

		public void SetColor(Core2.Color2 a)
		{
			if(color != a)
			{
				color = a;
				MarkDirty(2u);
			}
		}

		/// <summary>
		/// Removing before adding keeps a handler from being subscribed twice; adding the same
		/// handler again leaves one copy.
		/// </summary>
		public event BoardElement.ElementEventHandler Started
		{
			add
			{
				startedHandler -= value;
				startedHandler += value;
			}

			remove
			{
				startedHandler -= value;
			}
		}

		public event BoardElement.ElementEventHandler Stopped
		{
			add
			{
				stoppedHandler -= value;
				stoppedHandler += value;
			}

			remove
			{
				stoppedHandler -= value;
			}
		}

		public AnimationState GetAnimationState()
		{
			return animationState;
		}

		public bool IsHighlighted()
		{
			return HasFlag(ElementFlag.Highlighted);
		}

		public void SetHighlighted(bool a)
		{
			SetFlag(ElementFlag.Highlighted, a);
		}

		public bool IsLocked()
		{
			return HasFlag(ElementFlag.Locked);
		}

		public void SetLocked(bool a)
		{
			SetFlag(ElementFlag.Locked, a);
		}

		public bool IsDisabled()
		{
			return HasFlag(ElementFlag.Disabled);
		}

		public void SetDisabled(bool a)
		{
			SetFlag(ElementFlag.Disabled, a);
		}

		public bool IsHidden()
		{
			return HasFlag(ElementFlag.Hidden);
		}

		public void SetHidden(bool a)
		{
			SetFlag(ElementFlag.Hidden, a);
		}

		/// <summary>
		/// An element counts as busy while it is highlighted or locked.
		/// </summary>
		public bool IsBusy()
		{
			return IsHighlighted() || IsLocked();
		}

		public bool IsSettled()
		{
			return kind == ElementKind.Simple;
		}

		public bool IsInTransition()
		{
			return kind == ElementKind.Hive || kind == ElementKind.Onion;
		}

		#region ScriptableObject

		public override string GetTypeName()
		{
			return "MatchTheBlocks.Element";
		}

		/// <summary>
		/// Clears both timelines and both tweens and drops all event subscribers. Reset then calls
		/// Expose to hook everything up again.
		/// </summary>
		public override void Dispose()
		{
			moveTimeline.ClearState();
			scaleTimeline.ClearState();
			renderer.Dispose();
			base.Dispose();
			positionMover.Dispose();
			colorMover.Dispose();
			startedHandler = null;
			stoppedHandler = null;
		}

		/// <summary>
		/// Subscribes this element to its own timelines and tweens and sets their interpolators,
		/// then returns every field to its unset value. The constructor calls it, and so does Reset
		/// after Dispose.
		/// </summary>
		public virtual void Expose()
		{
			moveTimeline.Reset();
			moveTimeline.Changed += new Animation.HostEventHandler(OnMoveTimelineUpdated);
			scaleTimeline.Reset();
			scaleTimeline.Changed += new Animation.HostEventHandler(OnScaleTimelineUpdated);
			positionMover.Expose();
			positionMover.StartEvent += new Tweening.Tween<Geometry.Vector22>.TweenHandler(OnMoverStarted);
			positionMover.ChangeValueEvent += new Tweening.Tween<Geometry.Vector22>.TweenHandler(OnMoverChanged);
			positionMover.StopEvent += new Tweening.Tween<Geometry.Vector22>.TweenHandler(OnMoverStopped);
			positionMover.Interpolator = new Tweening.Tween<Geometry.Vector22>.InterpolationFunction(Geometry.Vector22.Lerp);
			colorMover.Expose();
			colorMover.StartEvent += new Tweening.Tween<Core2.Color2>.TweenHandler(OnColorStarted);
			colorMover.ChangeValueEvent += new Tweening.Tween<Core2.Color2>.TweenHandler(OnColorChanged);
			colorMover.StopEvent += new Tweening.Tween<Core2.Color2>.TweenHandler(OnColorStopped);
			colorMover.Interpolator = new Tweening.Tween<Core2.Color2>.InterpolationFunction(Core2.Color2.Lerp);
			// Kind and layer go through their setters so bit 16 is raised and the next Refresh
			// clears the texture frame. The other fields are assigned directly.
			SetKind(ElementKind.Void);
			SetLayerIndex(ushort.MaxValue);
			elementId = uint.MaxValue;
			animationState = AnimationState.Clear;
			flags = 0u;
			position = Geometry.Vector22.Zero;
			rotation = 0f;
			color = Core2.Color2.White;
			baseTransform.SetIdentity();
			worldTransform.SetIdentity();
			renderer.ResetVertices();
		}

		/// <summary>
		/// Copies kind, layer index, id, position and colour through the setters so the right dirty
		/// bits are raised. Rotation, flags and animation state are not copied.
		/// </summary>
		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			BoardElement source = a as BoardElement;
			if(source != null)
			{
				SetKind(source.kind);
				SetLayerIndex(source.layerIndex);
				SetElementId(source.elementId);
				SetPosition(source.position);
				SetColor(source.color);
			}
			return base.Copy(a);
		}

		public override Data2.ICopyable Clone()
		{
			return new BoardElement().Copy(this);
		}

		#endregion

		#region Attributes

		protected static readonly Data2.AttributeNameTable attributeNames = new Data2.AttributeNameTable(new string[] {
			"Type",
			"UniqueId",
			"Group",
			"Position"
		});

		public override int GetAttributeIndex(string a)
		{
			int b = attributeNames.IndexOf(a);
			if(b >= 0)
			{
				return b;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a)
		{
			if(a >= 0 && a < 4)
			{
				return attributeNames.GetName(a);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			return 4;
		}

		/// <summary>
		/// The case named UniqueId stores the layer index and Group stores the element id, keeping
		/// the labels as they stand. The kind is read as a 32-bit value and cast to ElementKind.
		/// </summary>
		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			switch((ElementAttribute)a)
			{
			case ElementAttribute.Type:
				SetKind((ElementKind)Serialization.ReaderExtensions.ReadUInt32(b));
				return true;
			case ElementAttribute.UniqueId:
				SetLayerIndex(Serialization.ReaderExtensions.ReadUInt16(b));
				return true;
			case ElementAttribute.Group:
				SetElementId(Serialization.ReaderExtensions.ReadUInt32(b));
				return true;
			case ElementAttribute.Position:
				SetPosition(Geometry.Vector22.Read(b));
				return true;
			default:
				return base.SetAttribute(a, b);
			}
		}

		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			switch((ElementAttribute)a)
			{
			case ElementAttribute.Type:
				b.Write((ushort)kind);
				return true;
			case ElementAttribute.UniqueId:
				b.Write(layerIndex);
				return true;
			case ElementAttribute.Group:
				b.Write(elementId);
				return true;
			// While the position tween runs, its end value is saved rather than the position
			// partway through, so a save taken mid-move records where the piece is heading.
			case ElementAttribute.Position:
				if(positionMover.IsRunning)
				{
					Geometry.Vector22.Write(b, positionMover.EndValue);
				}
				else
				{
					Geometry.Vector22.Write(b, position);
				}
				return true;
			default:
				return base.GetAttribute(a, b);
			}
		}

		public override bool IsDefaultAttribute(int a)
		{
			switch((ElementAttribute)a)
			{
			case ElementAttribute.Type:
				return kind == ElementKind.Void;
			case ElementAttribute.UniqueId:
				return layerIndex == ushort.MaxValue;
			case ElementAttribute.Group:
				return elementId == uint.MaxValue;
			case ElementAttribute.Position:
				return position == Geometry.Vector22.Zero;
			default:
				return base.IsDefaultAttribute(a);
			}
		}

		#endregion

		/// <summary>
		/// Dispose followed by Expose returns the element to its unset state with fresh
		/// subscriptions.
		/// </summary>
		public void Reset()
		{
			Dispose();
			Expose();
		}

		public void MarkDirty(uint a)
		{
			dirtyFlags |= a;
		}

		public void SetFlag(ElementFlag a, bool b)
		{
			// Sets or clears only the bits of the given flag. For example, with flags 0b0110 and a
			// flag value of 0b0010, passing false leaves 0b0100.
			flags = (uint)(b ? flags | (uint)a : flags & ~(uint)a);
		}

		public bool HasFlag(ElementFlag a)
		{
			return !((flags & (uint)a) == 0u);
		}

		/// <summary>
		/// Draws only when AreVerticesSame reports false.
		/// </summary>
		public void DrawRenderer(Core2.ShapeRenderer a)
		{
			if(!(renderer.AreVerticesSame()))
			{
				a.SetFill(Core2.BlendState.Clamp);
				a.SetStroke(Core2.DrawMode.Linear);
				a.DrawItem(renderer);
			}
		}

		/// <summary>
		/// Advances both timelines and both tweens by the same time step. Their change handlers
		/// then only raise dirty bits, so Refresh must follow for the result to show.
		/// </summary>
		public void Advance(float a)
		{
			moveTimeline.Advance(a);
			scaleTimeline.Advance(a);
			positionMover.Tick(a);
			colorMover.Tick(a);
		}

		public void Refresh()
		{
			Refresh(0u);
		}

		/// <summary>
		/// Adds any extra bits, and if anything is pending applies it once and clears all bits.
		/// Refresh() with nothing pending does no work.
		/// </summary>
		public void Refresh(uint a)
		{
			dirtyFlags |= a;
			if(dirtyFlags != 0u)
			{
				ApplyDirtyState();
				dirtyFlags = 0u;
			}
		}

		/// <summary>
		/// Each mask groups the bits it depends on. For example, SetPosition raises bit 4: the base
		/// transform is rebuilt, 13 (1|4|8) updates the world transform and 29 (1|4|8|16) updates
		/// the world bounds, but 17 (1|16) leaves the texture alone and bit 2 leaves the colour
		/// alone. Bit 8 is raised by no setter here and can only come through Refresh(uint).
		/// </summary>
		protected void ApplyDirtyState()
		{
			if((dirtyFlags & 17u) != 0u && ownerScene != null)
			{
				// The texture is picked by kind from the board, and the frame by layer index. An
				// unset layer gives no texture, so the local bounds and texture bounds are empty.
				Core2.Texture2 texture = layerIndex != ushort.MaxValue ? ownerScene.Board().GetSkinByFacing(kind) : null;
				Geometry.Rect2 frame = texture != null ? texture.CellPixelBounds(layerIndex) : Geometry.Rect2.Empty;
				localBounds = new Geometry.Quad(frame.GetMin(), frame.GetMax());
				renderer.SetContext(texture);
				renderer.SetSecondPointsFromRect(texture != null ? texture.CellBounds(layerIndex) : Geometry.Bounds.Empty);
			}
			if((dirtyFlags & 4u) != 0u)
			{
				baseTransform.SetIdentity();
				ApplyBaseState();
			}
			if((dirtyFlags & 13u) != 0u)
			{
				if(ownerScene != null)
				{
					// With an owner cell, the world transform is the cell's render transform
					// combined with this element's base transform; without one it is the base
					// transform alone.
					Geometry.Matrix3x3.Multiply(worldTransform, ownerScene.RenderTarget(), baseTransform);
				}
				else
				{
					worldTransform.CopyFrom(baseTransform);
				}
			}
			if((dirtyFlags & 29u) != 0u)
			{
				Geometry.Quad.Transform(out worldBounds, (Geometry.Matrix2)worldTransform, ref localBounds);
				renderer.SetFirstPoints(worldBounds);
			}
			if((dirtyFlags & 2u) != 0u)
			{
				renderer.SetStyle(color);
			}
		}

		/// <summary>
		/// Starts from identity, as set by the caller, and skips the rotation or translation when
		/// it is zero.
		/// </summary>
		protected void ApplyBaseState()
		{
			if(!(rotation.Equals(0f)))
			{
				baseTransform.Rotate(rotation);
			}
			if(position != Geometry.Vector22.Zero)
			{
				baseTransform.Translate(position);
			}
		}

		/// <summary>
		/// Applies the current key's position, angle and colour when that key is a CellStyle. Other
		/// keys are ignored.
		/// </summary>
		protected void OnMoveTimelineUpdated(Animation.SequencePlayer a)
		{
			CellStyle style = a.CurrentKey() as CellStyle;
			if(style != null)
			{
				SetPosition(style.GetPosition());
				SetRotation(style.GetAngleRadians());
				SetColor(style.GetAnchor());
			}
		}

		protected void OnScaleTimelineUpdated(Animation.SequencePlayer a)
		{
			CellStyle style = a.CurrentKey() as CellStyle;
			if(style != null)
			{
				SetPosition(style.GetPosition());
				SetRotation(style.GetAngleRadians());
				SetColor(style.GetAnchor());
			}
		}

		/// <summary>
		/// Reacts only when the position tween was launched by BeginShow, BeginHide or
		/// BeginDisappear. It marks the element highlighted, which blocks further Begin calls, and
		/// tells the board the piece has entered before calling Started subscribers.
		/// </summary>
		protected void OnMoverStarted(Tweening.Tween<Geometry.Vector22> theMover)
		{
			switch(animationState)
			{
			case AnimationState.Move:
			case AnimationState.Fall:
			case AnimationState.Interrupt:
				break;
			default:
				return;
			}
			SetHighlighted(true);
			FieldGrid board = GetBoard();
			if(board != null)
			{
				board.OnPieceEntered(this);
			}
			if(startedHandler != null)
			{
				startedHandler(this);
			}
		}

		/// <summary>
		/// Counterpart of OnMoverStarted for the same three states: it clears the highlight, tells
		/// the board the piece has exited and calls Stopped subscribers.
		/// </summary>
		protected void OnMoverStopped(Tweening.Tween<Geometry.Vector22> theMover)
		{
			switch(animationState)
			{
			case AnimationState.Move:
			case AnimationState.Fall:
			case AnimationState.Interrupt:
				break;
			default:
				return;
			}
			SetHighlighted(false);
			FieldGrid board = GetBoard();
			if(board != null)
			{
				board.OnPieceExited(this);
			}
			if(stoppedHandler != null)
			{
				stoppedHandler(this);
			}
		}

		protected void OnMoverChanged(Tweening.Tween<Geometry.Vector22> theMover)
		{
			SetPosition(theMover.CurrentValue);
		}

		/// <summary>
		/// Same pattern as the position tween, but only for the colour states set by
		/// BeginColorFade, BeginColorReset and BeginColorPulse.
		/// </summary>
		protected void OnColorStarted(Tweening.Tween<Core2.Color2> theMover)
		{
			switch(animationState)
			{
			case AnimationState.Fade:
			case AnimationState.Dim:
			case AnimationState.Glow:
				break;
			default:
				return;
			}
			SetHighlighted(true);
			FieldGrid board = GetBoard();
			if(board != null)
			{
				board.OnPieceEntered(this);
			}
			if(startedHandler != null)
			{
				startedHandler(this);
			}
		}

		protected void OnColorStopped(Tweening.Tween<Core2.Color2> theMover)
		{
			switch(animationState)
			{
			case AnimationState.Fade:
			case AnimationState.Dim:
			case AnimationState.Glow:
				break;
			default:
				return;
			}
			SetHighlighted(false);
			FieldGrid board = GetBoard();
			if(board != null)
			{
				board.OnPieceExited(this);
			}
			if(stoppedHandler != null)
			{
				stoppedHandler(this);
			}
		}

		protected void OnColorChanged(Tweening.Tween<Core2.Color2> theMover)
		{
			SetColor(theMover.CurrentValue);
		}

		public void ResetMovers()
		{
			positionMover.Resume();
			colorMover.Resume();
		}

		/// <summary>
		/// Every Begin method returns at once while a tracked tween keeps the element highlighted.
		/// Here the position tween runs from the current position to zero with the values 400 and
		/// 300. The fade-in from transparent white starts only if Launch succeeds, and it takes the
		/// position tween's Progress as its third argument.
		/// </summary>
		public void BeginShow()
		{
			if(IsHighlighted())
			{
				return;
			}
			animationState = AnimationState.Fall;
			if(positionMover.Launch(position, Geometry.Vector22.Zero, 400f, 300f))
			{
				colorMover.Play(new Core2.Color2(1f, 1f, 1f, 0f), Core2.Color2.White, positionMover.Progress);
			}
		}

		public void BeginHide()
		{
			if(IsHighlighted())
			{
				return;
			}
			animationState = AnimationState.Move;
			positionMover.Launch(position, Geometry.Vector22.Zero, 400f, 300f);
		}

		public void BeginColorFade()
		{
			if(IsHighlighted())
			{
				return;
			}
			animationState = AnimationState.Fade;
			// Needs an owner cell, because the board is reached through GetOwnerScene without a
			// null check. The duration argument comes from the board's GetWeight1.
			colorMover.Play(Core2.Color2.White, new Core2.Color2(1f, 1f, 1f, 0f), GetOwnerScene().Board().GetWeight1());
		}

		/// <summary>
		/// Finishes the scale timeline, and the move timeline if it is playing, then restarts the
		/// move timeline on the board's listeners. If it cannot play forward it is halted. An owner
		/// cell is required.
		/// </summary>
		public void PlayIdle()
		{
			if(IsHighlighted())
			{
				return;
			}
			scaleTimeline.GoToEnd();
			if(moveTimeline.IsPlay)
			{
				moveTimeline.GoToEnd();
			}
			moveTimeline.Track(ownerScene.Board().GetListeners());
			if(!(moveTimeline.PlayForward()))
			{
				moveTimeline.Halt();
			}
		}

		public void BeginDisappear()
		{
			if(IsHighlighted())
			{
				return;
			}
			animationState = AnimationState.Interrupt;
			positionMover.Launch(position, Geometry.Vector22.Zero, 400f, 300f);
		}

		public void BeginColorReset()
		{
			if(IsHighlighted())
			{
				return;
			}
			animationState = AnimationState.Dim;
			colorMover.Play(Core2.Color2.White, new Core2.Color2(1f, 1f, 1f, 0f), GetOwnerScene().Board().GetWeight1());
		}

		public void BeginColorPulse()
		{
			if(IsHighlighted())
			{
				return;
			}
			animationState = AnimationState.Glow;
			colorMover.Play(new Core2.Color2(1f, 1f, 1f, 0f), Core2.Color2.White, GetOwnerScene().Board().GetWeight2());
		}

		/// <summary>
		/// Does nothing while highlighted or while either timeline is playing, so a spawn animation
		/// never overlaps another animation.
		/// </summary>
		public void PlaySpawnAnimation()
		{
			if(IsHighlighted() || moveTimeline.IsPlay || scaleTimeline.IsPlay)
			{
				return;
			}
			scaleTimeline.Track(ownerScene.Board().GetSecondaryListeners());
			scaleTimeline.PlayForward();
		}

		public BoardElement()
		{
			Expose();
		}
	}
}


namespace Match3.ElementActions
{
	public class AddEmissionElementAction : Execution.Function
	{
		public const string AddEmissionElementName = "AddEmissionElement";

		public override string GetName()
		{
			return "Add element";
		}

		/// <summary>
		/// Argument 0 must be a FieldGrid or the call fails. The two integers are cast to ushort,
		/// so 65537 arrives as 1. The values are queued as type and id.
		/// </summary>
		protected override bool OnExecute(Execution.ScriptContext a)
		{
			CellGrid.FieldGrid fieldInstance = a.GetArgument(0).AsObject() as CellGrid.FieldGrid;
			if(fieldInstance == null)
			{
				return false;
			}
			fieldInstance.QueueDrop((ushort)a.GetArgument(1).AsInt(), (ushort)a.GetArgument(2).AsInt());
			return true;
		}

		public AddEmissionElementAction()
		{
			AddArgument("Field", Execution.ValueType.Object);
			AddArgument("Type", Execution.ValueType.Int);
			AddArgument("Unique id", Execution.ValueType.Int);
		}
	}

	public class GetElementImageAction : Execution.Function
	{
		public const string GetElementImageName = "GetElementImage";

		public override string GetName()
		{
			return "Get image";
		}

		/// <summary>
		/// Fails if the element, its board or the skin for its kind is missing. Otherwise it
		/// returns the skin slice at the element's layer index.
		/// </summary>
		protected override bool OnExecute(Execution.ScriptContext a)
		{
			CellGrid.BoardElement target = a.GetArgument(0).AsObject() as CellGrid.BoardElement;
			if(target == null)
			{
				return false;
			}
			CellGrid.FieldGrid field = target.GetBoard();
			if(field == null)
			{
				return false;
			}
			Core2.Texture2 s = field.GetSkinByFacing(target.GetKind());
			if(s == null)
			{
				return false;
			}
			a.PushResult().SetObject(s.Slice(target.GetLayerIndex()));
			return true;
		}

		public GetElementImageAction()
		{
			AddArgument("Element", Execution.ValueType.Object);
			ReturnTypes.Add(Execution.ValueType.Object);
		}
	}

	public class GetElementWorldPositionAction : Execution.Function
	{
		public const string GetElementWorldPositionName = "GetElementWorldPosition";

		public override string GetName()
		{
			return "Get world position";
		}

		/// <summary>
		/// Pushes X and then Y as two float results, read from the world transform's translation.
		/// </summary>
		protected override bool OnExecute(Execution.ScriptContext a)
		{
			CellGrid.BoardElement target = a.GetArgument(0).AsObject() as CellGrid.BoardElement;
			if(target == null)
			{
				return false;
			}
			a.PushResult().SetFloat(target.GetWorldPosition().X);
			a.PushResult().SetFloat(target.GetWorldPosition().Y);
			return true;
		}

		public GetElementWorldPositionAction()
		{
			AddArgument("Element", Execution.ValueType.Object);
			ReturnTypes.Add(Execution.ValueType.Float);
			ReturnTypes.Add(Execution.ValueType.Float);
		}
	}
}


namespace Match3.Plates
{
	public class GetFieldAction : Execution.Function
	{
		public const string GetFieldName = "GetField";

		public override string GetName()
		{
			return "Get field";
		}

		protected override bool OnExecute(Execution.ScriptContext a)
		{
			Match3.Scene.BoardScene actor = a.GetArgument(0).AsObject() as Match3.Scene.BoardScene;
			if(actor == null)
			{
				return false;
			}
			a.PushResult().SetObject(actor.GetBoard());
			return true;
		}

		public GetFieldAction()
		{
			AddArgument("Actor", Execution.ValueType.Object);
			ReturnTypes.Add(Execution.ValueType.Object);
		}
	}

	public class GetBurntPlateCountAction : Execution.Function
	{
		public const string GetBurntPlateCountName = "GetBurntPlateCount";

		public override string GetName()
		{
			return "Get burnt plate count";
		}

		/// <summary>
		/// Returns the board's cleared count under the burnt plate name.
		/// </summary>
		protected override bool OnExecute(Execution.ScriptContext a)
		{
			Match3.Scene.BoardScene actor = a.GetArgument(0).AsObject() as Match3.Scene.BoardScene;
			if(actor == null)
			{
				return false;
			}
			a.PushResult().SetInt(actor.GetBoard().GetClearedCount());
			return true;
		}

		public GetBurntPlateCountAction()
		{
			AddArgument("Actor", Execution.ValueType.Object);
			ReturnTypes.Add(Execution.ValueType.Int);
		}
	}

	public class GetMaxPlateCountAction : Execution.Function
	{
		public const string GetMaxPlateCountName = "GetMaxPlateCount";

		public override string GetName()
		{
			return "Get max plate count";
		}

		/// <summary>
		/// Returns the board's settled count as the maximum plate count.
		/// </summary>
		protected override bool OnExecute(Execution.ScriptContext a)
		{
			Match3.Scene.BoardScene actor = a.GetArgument(0).AsObject() as Match3.Scene.BoardScene;
			if(actor == null)
			{
				return false;
			}
			a.PushResult().SetInt(actor.GetBoard().GetSettledCount());
			return true;
		}

		public GetMaxPlateCountAction()
		{
			AddArgument("Actor", Execution.ValueType.Object);
			ReturnTypes.Add(Execution.ValueType.Int);
		}
	}

	public class SceneResolver : Execution.FunctionLibrary
	{
		protected const string SceneTypeName = "Match3.Scene";

		public SceneResolver() : base(SceneTypeName)
		{
			TryRegister(new GetFieldAction());
			TryRegister(new GetBurntPlateCountAction());
			TryRegister(new GetMaxPlateCountAction());
		}

		/// <summary>
		/// A scene frame object resolves to its Root, which gives null if that root is not a
		/// SceneObject. A Sequence resolves to its GetRoot. Any other frame object gives null.
		/// </summary>
		public static App.Drawing.SceneObject ResolveScene(Execution.ScriptContext a)
		{
			App.Drawing.SceneObject scene = a.GetFrameObject() as App.Drawing.SceneObject;
			if(scene != null)
			{
				scene = scene.Root as App.Drawing.SceneObject;
			}
			else
			{
				App.Drawing.Sequence movement = a.GetFrameObject() as App.Drawing.Sequence;
				if(movement == null)
				{
					return null;
				}
				scene = movement.GetRoot();
			}
			return scene;
		}
	}
}
