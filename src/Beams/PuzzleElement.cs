/*
 * Cuts a board image into a grid of jittered quad pieces, scatters them inside the board's area,
 * and lets the user drag each piece until it lands near its home point; two further drag types sum
 * integer values. PuzzleBoard setters mark dirty masks that its state update consumes: mask 512
 * rebuilds the grid with BuildGrid and then runs ScatterElements, while 449 recomputes the
 * world-space bounds. Each PuzzleElement keeps its home point in position and follows the pointer
 * through OnEngaged, OnRedirected and OnDisengaged. It then calls TryDrop, which hides the piece,
 * snaps it home and notifies the board. The board runs named scripts on pick, release and drop,
 * and runs its complete script once rows times columns pieces are hidden. A Summer adds the value
 * of each Summand dropped on it to a running total and runs the script named by its label.
 */
using Element = Core2.Element;
using ResourceManager = Resources.ResourceManager;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

using Data2;

using Resources;
using Serialization;
using Geometry;
using Animation;
using Core2;
using Presentation;
using Input;
using Model;
using Components;
using Execution;
using App.Drawing;
using db;

namespace Beams
{
	///////////////////////////////////////////////////////////////////////////
	public class PuzzleElement : App.Drawing.Quad
	{
		///////////////////////////////////////////////////////////////////////////
		public const string ElementTypeKey = "puzzle.element";
		///////////////////////////////////////////////////////////////////////////
		protected string			assetName = string.Empty;
		/// <summary>
		/// Texture drawn by the sprite, either loaded from assetName or assigned through SetImage;
		/// UpdateRenderState binds it to the sprite when mask 512 is dirty.
		/// </summary>
		protected Texture2			image = null;
		/// <summary>
		/// Texture-space quad of this piece's cell, written by BuildGrid through the quad overload
		/// of SetOrigin and used as the sprite's second point set.
		/// </summary>
		protected Geometry.Quad		sourceQuad;
		/// <summary>
		/// Home point of the piece in board space, which is its rounded cell centre; CanDrop
		/// measures the distance to it and TryDrop snaps the origin back to it.
		/// </summary>
		protected Vector22			position;
		/// <summary>
		/// Set once the piece is placed; it suppresses the shadow, makes OnEngaged ignore the
		/// pointer and is what AllElementsPlaced counts.
		/// </summary>
		protected bool				isHidden;
		/// <summary>
		/// Scratch matrix filled with the inverse of the parent's world transform on MouseDown and
		/// reused by every OnRedirected call of the same drag to map screen points into board
		/// space.
		/// </summary>
		protected Matrix3x3			transform = new Matrix3x3();
		/// <summary>
		/// Board-space vector from the piece origin to the grab point; OnRedirected subtracts it so
		/// the piece keeps its grip.
		/// </summary>
		protected Vector22			dragOffset;
		protected bool				isDragging;
		/// <summary>
		/// Frame the piece returns to when its host sequence stops; host events and TryDrop's
		/// callers update it.
		/// </summary>
		protected uint				currentFrame;
		/// <summary>
		/// Textured quad that actually draws the piece; its corners, tint and texture refresh
		/// separately according to the dirty mask.
		/// </summary>
		protected Geometry2.Quad	sprite = new Geometry2.Quad();
		/// <summary>
		/// The order of this table fixes the indices GetAttributeIndex hands out, which
		/// SetAttribute and GetAttribute then switch on.
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] {
			StringTable.Get(77350),
			StringTable.Get(77364),
			StringTable.Get(77382),
			StringTable.Get(77398),
		});
		///////////////////////////////////////////////////////////////////////////
		public			PuzzleElement()
		{
			// The maximum value means no frame has been recorded yet, so the first Finished event
			// during play always applies a position.
			currentFrame		= uint.MaxValue;
		}
		[SpecialName]
		public string GetAssetName()
		{
			return assetName;
		}
		[SpecialName]
		public void SetAssetName(string a)
		{
			// The equality check avoids reloading the texture and re-marking mask 512 when the
			// same name is set again.
			if (assetName != a)
			{
				assetName		= a;
				// A loaded texture replaces any image assigned earlier through SetImage.
				image			= ResourceManager.Instance.LoadImage(assetName);
				// Mask 512 makes the next UpdateRenderState rebind the texture and source quad on
				// the sprite.
				MarkDirty(512u);
			}
		}
		[SpecialName]
		public Texture2 GetImage()
		{
			return image;
		}
		[SpecialName]
		public void SetImage(Texture2 a)
		{
			// Casting to object forces a reference comparison, so only a different texture
			// instance counts as a change.
			if ((object)image != a)
			{
				image			= a;
				MarkDirty(512u);
			}
		}
		[SpecialName]
		public Geometry.Quad GetOrigin5()
		{
			return sourceQuad;
		}
		[SpecialName]
		public void SetOrigin(Geometry.Quad a)
		{
			// This overload takes a quad and sets the texture source; calls that pass a point
			// reach the inherited origin setter instead.
			if (sourceQuad != a)
			{
				sourceQuad		= a;
				MarkDirty(512u);
			}
		}
		[SpecialName]
		public bool GetIsHidden()
		{
			return isHidden;
		}
		[SpecialName]
		public void SetIsHidden(bool a)
		{
			if (isHidden != a)
			{
				isHidden		= a;
				// Marks 512 like the texture setters, so the next state update rebinds the sprite
				// texture and source quad.
				MarkDirty(512u);
			}
		}
		[SpecialName]
		public Vector22 GetPosition()
		{
			return position;
		}
		[SpecialName]
		public void SetPosition(Vector22 a)
		{
			// No dirty mark is needed because position is not used for drawing, only by CanDrop,
			// TryDrop and ScatterElement.
			position			= a;
		}
		[SpecialName]
		public PuzzleBoard GetBoard()
		{
			// Returns null when the parent is not a board; OnDraw, OnEngaged, OnRedirected and
			// TryDrop check for that before using it.
			return GetParent() as PuzzleBoard;
		}
		///////////////////////////////////////////////////////////////////////////
		public override string GetTypeName()
		{
			return StringTable.Get(77318);
		}
		public override void Dispose()
		{
			base.Dispose();
			sprite.Dispose();
			// Only the reference is cleared; the texture itself is not disposed here.
			image	= null;
		}
		public override void Expose()
		{
			// The setters below run their change checks, so only fields that differ from the
			// defaults mark the sprite dirty.
			base.Expose();
			LockedFlag.Base = false;
			SelectableFlag.Base = false;
			sprite.ResetVertices();
			// Setting an empty name loads no new image when assetName is already empty.
			SetAssetName(string.Empty);
			SetOrigin(Geometry.Quad.Unit);
			SetPosition(Vector22.Zero);
			SetIsHidden(false);
		}
		public override ICopyable Copy(ICopyable source)
		{
			PuzzleElement other				= source as PuzzleElement;
			if (other != null)
			{
				// The image is copied before the name: when the names differ, SetAssetName reloads
				// and replaces the copied texture, and when they match, the copied texture stays.
				SetImage(other.image);
				SetAssetName(other.assetName);
				SetOrigin(other.sourceQuad);
				SetPosition(other.position);
				SetIsHidden(other.isHidden);
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			// Clone builds a fresh piece and copies both this piece's fields and whatever the base
			// Copy transfers.
			return new PuzzleElement().Copy(this);
		}
		protected override void OnDraw(ShapeRenderer dc)
		{
			// The shadow is drawn first so the sprite covers it; it appears only for unplaced
			// pieces that belong to a board.
			PuzzleBoard board				= GetBoard();
			if (!isHidden && board != null)
			{
				dc.SetFill(Layer);
				dc.SetStroke(DrawMode.Backdrop);
				Geometry.Quad shadow		= TransformedShape;
				// The board's element size serves as the shadow displacement, so the default of 5
				// by 5 shifts the shadow 5 units along each axis.
				shadow.Offset(board.GetElementSize());
				dc.DrawFilledQuad(shadow, board.GetShadowColor());
			}
			// OnDraw checks the context first, so a piece without a valid texture draws only its
			// shadow.
			if (sprite.GetContext() != null && sprite.GetContext().IsValid)
			{
				dc.SetFill(Layer);
				dc.SetStroke(DrawMode.Backdrop);
				dc.DrawItem(sprite);
			}
		}
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			// The sprite refresh runs after the base update on every state pass.
			UpdateRenderState();
		}
		protected override void OnHostStarted(SequencePlayer evtTick)
		{
			base.OnHostStarted(evtTick);
			// The start frame is recorded so OnHostStopped can return to it.
			currentFrame			= evtTick.Frame;
		}
		protected override void OnHostFinished(SequencePlayer evtTick)
		{
			base.OnHostFinished(evtTick);
			// During play, the first Finished event on a new key frame records that frame and
			// halts; a repeated Finished event on the same frame does nothing.
			if (Director.IsPlay && Director.CurrentKey().Frame != currentFrame)
			{
				currentFrame		= Director.CurrentKey().Frame;
				Halt();
			}
		}
		protected override void OnHostEnded(SequencePlayer evtTick)
		{
			base.OnHostEnded(evtTick);
			// The wrap mode First or Last chooses which end key the piece returns to when the
			// sequence stops; other modes keep the frame already recorded.
			switch (ChildSet.GetWrapMode())
			{
			case TrackMode.First:
				currentFrame		= ChildSet.GetFirstKey().Frame;
				break;
			case TrackMode.Last:
				currentFrame		= ChildSet.GetLastKey().Frame;
				break;
			}
			// A piece whose animation ends near its home snaps into place just as a released drag
			// does.
			TryDrop();
		}
		protected override void OnHostStopped(SequencePlayer evtTick)
		{
			// Stopping jumps back to the frame recorded by the Started, Finished or Ended events.
			GoToFrame(currentFrame);
		}
		public override void OnEngaged(PointerEvent mevtDispatch, Vector22 evtScreenPosition)
		{
			base.OnEngaged(mevtDispatch, evtScreenPosition);
			SceneObject parent = GetParent() as SceneObject;
			// Placed pieces ignore every pointer event, and so does a piece that has no parent
			// scene object.
			if (parent == null || isHidden)
			{
				return;
			}
			// Removing and re-adding the piece moves it to the end of the child list so it draws
			// on top of the others while held.
			parent.RemoveChild(this);
			parent.AddChild(this);
			PuzzleBoard board = GetBoard();
			// Only MouseDown starts a drag; other engage events just bring the piece to the front.
			if (mevtDispatch == PointerEvent.MouseDown)
			{
				// The inverse parent transform maps the screen point into board space, and the
				// grab offset keeps the piece from jumping to the pointer.
				parent.GetWorldPosition().TryInvert(transform);
				Vector22 local = (Matrix2)transform * evtScreenPosition;
				// Example: with the pointer at (120, 80) in board space and the origin at (100,
				// 50), the offset is (20, 30).
				dragOffset = local - GetOrigin();
				isDragging = true;
				if (board != null)
				{
					board.NotifyElementPicked(this);
				}
			}
			// On MouseUp the piece first catches up to the director's frame, then the board runs
			// its release script.
			if (mevtDispatch == PointerEvent.MouseUp)
			{
				TrySyncFrame();
				if (board != null)
				{
					board.NotifyElementReleased(this);
				}
			}
		}
		public override void OnRedirected(Vector22 evtPosition)
		{
			base.OnRedirected(evtPosition);
			PuzzleBoard board					= GetBoard();
			// Moves are ignored unless a MouseDown on this piece began a drag and the piece is
			// still on a board.
			if (isDragging && board != null)
			{
				Vector22 previous				= Origin;
				// Continuing the example, a pointer moved to (130, 90) minus the offset (20, 30)
				// gives a target origin of (110, 60).
				Vector22 target					= (Matrix2)transform * evtPosition - dragOffset;
				Geometry.Quad moved				= Shape;
				moved.Offset(target);
				Geometry.Bounds area			= board.GetArea();
				// An empty area turns the containment check off, and the piece follows the pointer
				// anywhere.
				if (!area.IsEmpty())
				{
					// When the move would leave the area, the piece stays put and the offset
					// absorbs the pointer motion, so the piece keeps the same grab point when the
					// pointer comes back.
					if (!board.GetArea().Contains(moved))
					{
						// Example: with the piece at (100, 50) and a rejected target of (300, 50),
						// the offset grows by (200, 0), so the pointer must travel back 200 units
						// before the piece moves again.
						dragOffset				= target - previous + dragOffset;
						return;
					}
				}
				SetOrigin(target);
			}
		}
		public override void OnDisengaged(PointerEvent pointerEvent, Vector22 position)
		{
			base.OnDisengaged(pointerEvent, position);
			// A release that did not start a drag on this piece leaves its keys and placement
			// untouched.
			if (isDragging)
			{
				isDragging = false;
				AnimationTrack keys		= GetChildSet();
				// On release every keyframe takes the current origin so playback does not pull the
				// piece back to where it was scattered.
				keys.ForEachItem(new Action<Keyframe>(SnapKey));
				// The drop test runs after the keys are rewritten, so a failed drop leaves the
				// piece at the released spot.
				TryDrop();
			}
		}
		public override int GetAttributeIndex(string name)
		{
			int idx						= attributeNames.IndexOf(name);
			if (idx >= 0)
			{
				// Element attributes follow the nine inherited ones, so indices 9 to 12 map to the
				// four names in the table.
				return idx + 9;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			// Indices outside 9 to 12 fall through to the inherited names.
			if (idx >= 9 && idx < 13)
			{
				return attributeNames.GetName(idx - 9);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			// Nine inherited attributes plus four element attributes give 13.
			return 9 + 4;
		}
		/// <summary>
		/// The asset name goes through SetAssetName, which loads the image and marks 512; the other
		/// three cases assign their fields directly, bypassing the change checks and dirty marks.
		/// </summary>
		public override bool SetAttribute(int idx, AttributeReader val)
		{
			switch ((PuzzleElementAttribute)idx)
			{
			case PuzzleElementAttribute.Base:
				SetAssetName(ReaderExtensions.ReadString(val));
				return true;
			case PuzzleElementAttribute.QuadUI:
				sourceQuad		= Geometry.Quad.ReadFrom(val);
				return true;
			case PuzzleElementAttribute.PosUI:
				position		= Vector22.Read(val);
				return true;
			case PuzzleElementAttribute.Transparent:
				isHidden		= ReaderExtensions.ReadBool(val);
				return true;
			default:
				return base.SetAttribute(idx, val);
			}
		}
		public override bool GetAttribute(int idx, AttributeWriter val)
		{
			switch ((PuzzleElementAttribute)idx)
			{
			case PuzzleElementAttribute.Base:
				val.Write(assetName);
				return true;
			case PuzzleElementAttribute.QuadUI:
				Geometry.Quad.WriteTo(val, sourceQuad);
				return true;
			case PuzzleElementAttribute.PosUI:
				Vector22.Write(val, position);
				return true;
			case PuzzleElementAttribute.Transparent:
				val.Write(isHidden);
				return true;
			default:
				return base.GetAttribute(idx, val);
			}
		}
		/// <summary>
		/// The defaults tested here match the values Expose sets: an empty name, the unit quad, a
		/// zero position, visible, and both flags cleared.
		/// </summary>
		public override bool IsDefaultAttribute(int idx)
		{
			switch ((PuzzleElementAttribute)idx)
			{
			case PuzzleElementAttribute.Base:
				return string.IsNullOrEmpty(assetName);
			case PuzzleElementAttribute.QuadUI:
				return sourceQuad == Geometry.Quad.Unit;
			case PuzzleElementAttribute.PosUI:
				return position == Vector22.Zero;
			case PuzzleElementAttribute.Transparent:
				return !isHidden;
			default:
				// Indices not owned by the element are checked against the inherited kinds,
				// because Expose clears Locked and Selectable and their defaults are therefore
				// false.
				switch ((AttributeKind)idx)
				{
				case AttributeKind.Locked:
					return !LockedFlag.Base;
				case AttributeKind.Selectable:
					return !SelectableFlag.Base;
				default:
					return base.IsDefaultAttribute(idx);
				}
			}
		}
		protected void UpdateRenderState()
		{
			// Each dirty mask refreshes only its part of the sprite: 449 the screen corners, 5 the
			// tint, 512 the texture and source quad.
			if (IsDirty(449u))
			{
				sprite.SetFirstPoints(TransformedShape);
			}
			if (IsDirty(5u))
			{
				sprite.SetStyle(WorldTint);
			}
			if (IsDirty(512u))
			{
				// The texture is passed through the Element alias as the sprite's context, and the
				// source quad supplies the texture coordinates for the same corners.
				sprite.SetContext((Element)image);
				sprite.SetSecondPoints(sourceQuad);
			}
		}
		/// <summary>
		/// Called from OnHostEnded and OnDisengaged; it returns false and changes nothing when the
		/// piece is not close enough to home.
		/// </summary>
		protected bool TryDrop()
		{
			if (!CanDrop())
			{
				return false;
			}
			// Hiding the piece marks it as placed for AllElementsPlaced and stops further
			// dragging, since OnEngaged ignores hidden pieces.
			SetIsHidden(true);
			// The origin snaps exactly to home, so a piece dropped 30 units away jumps the
			// remaining 30.
			SetOrigin(position);
			// Every key takes the home origin so later playback keeps the placed piece at home.
			GetChildSet().ForEachKey<SizedElement>(SnapNode);
			SceneObject parent	= GetParent() as SceneObject;
			parent.RemoveChild(this);
			// A placed piece is moved to the front of the child list so it draws beneath pieces
			// still being dragged.
			parent.InsertChildBefore(parent.GetFirstChildNode().Value, this);
			PuzzleBoard board	= GetBoard();
			if (board != null)
			{
				// The board runs its drop script with this piece and then checks whether the
				// puzzle is complete.
				board.NotifyElementPlaced(this);
			}
			return true;
		}
		/// <summary>
		/// Example: an origin of (130, 50) with home at (100, 90) lies 50 away and snaps; an origin
		/// of (160, 50) lies 72 away and does not.
		/// </summary>
		protected bool CanDrop()
		{
			if (Director.Frame == 0u)
			{
				// A piece snaps home only while the director is on frame zero and the piece is
				// less than 64 units from its home.
				return (Origin - position).Length() < 64f;
			}
			return false;
		}
		/// <summary>
		/// Returns false while the director plays or when the last key already sits on the
		/// director's frame; otherwise it plays forward to that frame and returns true.
		/// </summary>
		public bool TrySyncFrame()
		{
			if (Director.IsPlay || ChildSet.GetLastKey().Frame == Director.Frame)
			{
				return false;
			}
			PlayForward(Director.Frame);
			return true;
		}
		/// <summary>
		/// Callback for ForEachItem in OnDisengaged; each keyframe is treated as a SizedElement and
		/// given the current origin.
		/// </summary>
		private void SnapKey(Keyframe theKey)
		{
			SizedElement node				= theKey as SizedElement;
			node.SetOrigin(Origin);
		}
		/// <summary>
		/// Callback for ForEachKey in TryDrop, called after the origin has snapped home.
		/// </summary>
		private void SnapNode(SizedElement theKey)
		{
			theKey.SetOrigin(Origin);
		}
	}
	///////////////////////////////////////////////////////////////////////////
	public class PuzzleBoard : SchematicElement, IScriptable, ICornerPoints
	{
		///////////////////////////////////////////////////////////////////////////
		public const string BoardTypeKey	= "puzzle";
		///////////////////////////////////////////////////////////////////////////
		protected ScriptContainer scriptModule		= new ScriptContainer();
		/// <summary>
		/// Source texture for the puzzle; its pixel size fixes the grid dimensions, the area refit
		/// and the background rectangle.
		/// </summary>
		protected Texture2 image					= null;
		protected string imageName					= string.Empty;
		/// <summary>
		/// Board-space bounds in which pieces are scattered and confined while dragged; its corners
		/// are also editable through ICornerPoints.
		/// </summary>
		protected Geometry.Bounds area;
		/// <summary>
		/// Rows and columns set the grid; BuildGrid needs both to be at least 2, and completion
		/// needs rows times columns hidden pieces.
		/// </summary>
		protected uint rows							= 2;
		protected uint columns						= 2;
		/// <summary>
		/// Controls only whether OnDraw fills the background.
		/// </summary>
		protected bool backEnabled					= true;
		protected Color2 backColor					= Color2.Transparent;
		protected Color2 shadowColor				= new Color2(0f, 0f, 0f, 0.5f);
		/// <summary>
		/// Passed to each piece as its shadow offset.
		/// </summary>
		protected Vector22 elementSize				= new Vector22(5f, 5f);
		/// <summary>
		/// Template track copied into each piece's child set when the grid is built, so its keys
		/// become the per-piece animation.
		/// </summary>
		protected AnimationTrack timeline			= new TypedAnimationTrack<PivotRotation>(StringTable.Get(77412));
		/// <summary>
		/// Script names run through scriptModule for completion, drop, pick and release.
		/// </summary>
		protected string completeEventName			= string.Empty;
		protected string dropEventName				= string.Empty;
		protected string pickEventName				= string.Empty;
		protected string releaseEventName			= string.Empty;
		/// <summary>
		/// The area in world space, used for hit testing, the wire outline and the element bounds.
		/// </summary>
		protected Geometry.Quad boardSize;
		/// <summary>
		/// The image rectangle in world space, filled as the background.
		/// </summary>
		protected Geometry.Quad scaledSize;
		/// <summary>
		/// The seed is the millisecond part of the current time, one of 1000 values, and it drives
		/// the grid jitter, the scatter positions and the start-key choice.
		/// </summary>
		protected Random random						= new Random(DateTime.Now.Millisecond);
		/// <summary>
		/// Twelve names mapped to indices 10 to 21.
		/// </summary>
		private static readonly AttributeNameTable attributeNames	= new AttributeNameTable(new string[] {
			StringTable.Get(77500),
			StringTable.Get(77514),
			StringTable.Get(77526),
			StringTable.Get(77538),
			StringTable.Get(77550),
			StringTable.Get(77562),
			StringTable.Get(77586),
			StringTable.Get(77614),
			StringTable.Get(77644),
			StringTable.Get(77664),
			StringTable.Get(77694),
			StringTable.Get(77734),
		});
		///////////////////////////////////////////////////////////////////////////
		public ScriptContainer ScriptModule
		{
			get
			{
				return scriptModule;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public			PuzzleBoard()
		{
		}
		[SpecialName]
		public string GetImageName()
		{
			return imageName;
		}
		[SpecialName]
		public void SetImageName(string a)
		{
			if (imageName != a)
			{
				imageName						= a;
				// image is used right away, so LoadImage must return a texture even for an empty
				// name.
				image							= ResourceManager.Instance.LoadImage(imageName);
				// When the image is wider or taller than the area, the area grows by half the
				// excess on each side so it stays centred. An image 300 wide in a 256-wide area
				// adds 22 on each side.
				int idx							= image.PixelWidth() - (int)area.GetWidth();
				if (idx > 0)
				{
					// The shift halves the excess and drops any odd remainder: an excess of 45
					// adds 22 on each side, so the area ends one unit short of the image. The area
					// only ever grows here.
					area.Inflate(idx >> 1, 0f);
				}
				idx								= image.PixelHeight() - (int)area.GetHeight();
				if (idx > 0)
				{
					area.Inflate(0f, idx >> 1);
				}
				MarkDirty(512u);
				MarkDirty(256u);
			}
		}
		[SpecialName]
		public Geometry.Bounds GetArea()
		{
			return area;
		}
		[SpecialName]
		public void SetArea(Geometry.Bounds a)
		{
			// Changing the area marks only 256, so existing pieces keep their cells and scattered
			// positions.
			if (area != a)
			{
				area									= a;
				MarkDirty(256u);
			}
		}
		public bool Back
		{
			get
			{
				return backEnabled;
			}
			set
			{
				// No dirty mark is needed because OnDraw reads the flag each frame.
				if (backEnabled != value)
				{
					backEnabled							= value;
				}
			}
		}
		[SpecialName]
		public Color2 GetBackColor()
		{
			return backColor;
		}
		[SpecialName]
		public void SetBackColor(Color2 a)
		{
			if (backColor != a)
			{
				backColor								= a;
			}
		}
		[SpecialName]
		public Color2 GetShadowColor()
		{
			return shadowColor;
		}
		[SpecialName]
		public void SetShadowColor(Color2 a)
		{
			// No dirty mark is needed because pieces read the shadow colour on every draw.
			shadowColor								= a;
		}
		[SpecialName]
		public Vector22 GetElementSize()
		{
			return elementSize;
		}
		[SpecialName]
		public void SetElementSize(Vector22 a)
		{
			// Pieces read this value on every draw as their shadow offset.
			elementSize								= a;
		}
		[SpecialName]
		public Texture2 GetBoardImage()
		{
			return image;
		}
		[SpecialName]
		public void SetBoardImage(Texture2 a)
		{
			// Marks the same masks as SetImageName but neither refits the area nor changes
			// imageName.
			if ((object)image != a)
			{
				image								= a;
				MarkDirty(512u);
				MarkDirty(256u);
			}
		}
		[SpecialName]
		public uint GetRows()
		{
			return rows;
		}
		[SpecialName]
		public void SetRows(uint a)
		{
			// Mask 512 rebuilds and rescatters every piece on the next state update, so any
			// progress is lost.
			if (rows != a)
			{
				rows								= a;
				MarkDirty(512u);
			}
		}
		[SpecialName]
		public uint GetColumns()
		{
			return columns;
		}
		[SpecialName]
		public void SetColumns(uint a)
		{
			if (columns != a)
			{
				columns								= a;
				MarkDirty(512u);
			}
		}
		[SpecialName]
		public AnimationTrack GetTimeline()
		{
			return timeline;
		}
		[SpecialName]
		public void SetTimeline(AnimationTrack a)
		{
			// The track is copied into the existing instance, which stays the child added in
			// Expose; only pieces built afterwards pick up the new keys.
			timeline.Copy(a);
		}
		[SpecialName]
		public string GetCompleteEventName()
		{
			return completeEventName;
		}
		[SpecialName]
		public void SetCompleteEventName(string a)
		{
			completeEventName		= a;
		}
		[SpecialName]
		public string GetDropEventName()
		{
			return dropEventName;
		}
		[SpecialName]
		public void SetDropEventName(string a)
		{
			dropEventName			= a;
		}
		[SpecialName]
		public string GetPickEventName()
		{
			return pickEventName;
		}
		[SpecialName]
		public void SetPickEventName(string a)
		{
			pickEventName			= a;
		}
		[SpecialName]
		public string GetReleaseEventName()
		{
			return releaseEventName;
		}
		[SpecialName]
		public void SetReleaseEventName(string a)
		{
			releaseEventName		= a;
		}
		[SpecialName]
		public Geometry.Quad GetBoardSize()
		{
			return boardSize;
		}
		[SpecialName]
		public bool IsEmpty()
		{
			// True when the board has no children.
			return children2.Count == 0;
		}
		[SpecialName]
		public void SetNeedsRebuild(bool value)
		{
			// Passing true disposes every piece and marks 512 so the next state update builds and
			// scatters a fresh grid; false does nothing.
			if (value)
			{
				MarkDirty(512u);
				DisposeChildren();
			}
		}
		[SpecialName]
		public bool IsUnoccupied()
		{
			return children2.Count == 0;
		}
		[SpecialName]
		public void SetNeedsRefresh(bool value)
		{
			// Disposes the pieces without marking 512, so they return only when something else
			// marks that mask.
			if (value)
			{
				DisposeChildren();
			}
		}
		///////////////////////////////////////////////////////////////////////////
		public override string GetTypeName()
		{
			return StringTable.Get(77450);
		}
		public override void Dispose()
		{
			base.Dispose();
			image		= null;
		}
		public override void Expose()
		{
			// The timeline and script module are added as children before the base expose runs.
			Add(timeline);
			Add(scriptModule);
			base.Expose();
			SetImageName(string.Empty);
			// The setters run their change checks, so only values that differ from the current
			// ones mark masks.
			SetArea(new Geometry.Bounds(-128f, -128f, 256f, 256f));
			SetRows(2u);
			SetColumns(2u);
			Back = true;
			SetBackColor(new Color2(0f, 0f, 0f, 0.25f));
			SetShadowColor(new Color2(0f, 0f, 0f, 0.5f));
			SetElementSize(new Vector22(5f, 5f));
			SetCompleteEventName(string.Empty);
			SetDropEventName(string.Empty);
			SetPickEventName(string.Empty);
			SetReleaseEventName(string.Empty);
		}
		/// <summary>
		/// The image is copied before the name, and the area after it: a differing name reloads and
		/// refits the area, then SetArea replaces it with the source's area.
		/// </summary>
		public override ICopyable Copy(ICopyable source)
		{
			PuzzleBoard other							= source as PuzzleBoard;
			if (other != null)
			{
				SetBoardImage(other.image);
				SetImageName(other.imageName);
				SetArea(other.area);
				SetRows(other.rows);
				SetColumns(other.columns);
				Back							= other.backEnabled;
				SetBackColor(other.backColor);
				SetShadowColor(other.shadowColor);
				SetElementSize(other.elementSize);
				SetCompleteEventName(other.completeEventName);
				SetDropEventName(other.dropEventName);
				SetPickEventName(other.pickEventName);
				SetReleaseEventName(other.releaseEventName);
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new PuzzleBoard().Copy(this);
		}
		protected override void OnDraw(ShapeRenderer dc)
		{
			// The fill covers the image rectangle, not the area, so the area margin stays
			// unfilled.
			if (backEnabled)
			{
				dc.SetFill(BlendState.Normal);
				dc.SetStroke(DrawMode.Backdrop);
				dc.DrawFilledQuad(scaledSize, backColor);
			}
		}
		protected override void OnDrawWire(ShapeRenderer dc, Color2 col)
		{
			// The wire outline traces the area in world space, not the image.
			dc.DrawQuadOutline(boardSize, col);
		}
		protected override void OnFixedUpdate(float deltaTime)
		{
			base.OnFixedUpdate(deltaTime);
		}
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			// Board layout refreshes on every state pass after the base update.
			UpdateBoardLayout();
		}
		public override int GetAttributeIndex(string name)
		{
			int idx						= attributeNames.IndexOf(name);
			if (idx >= 0)
			{
				// Board attributes start at index 10, so indices 10 to 21 map to the twelve names
				// in the table.
				return idx + 10;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			// Indices outside 10 to 21 fall through to the inherited names.
			if (idx >= 10 && idx < 22)
			{
				return attributeNames.GetName(idx - 10);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			// Ten inherited attributes plus twelve board attributes give 22.
			return 10 + 12;
		}
		/// <summary>
		/// Every case goes through a setter, so loading the image name or a grid count triggers the
		/// same refit or rebuild as an edit.
		/// </summary>
		public override bool SetAttribute(int idx, AttributeReader val)
		{
			switch ((PuzzleBoardAttribute)idx)
			{
			case PuzzleBoardAttribute.Base:
				SetImageName(ReaderExtensions.ReadString(val));
				return true;
			case PuzzleBoardAttribute.Descriptor:
				SetArea(Geometry.Bounds.Read(val));
				return true;
			case PuzzleBoardAttribute.GridCountX:
				SetRows(ReaderExtensions.ReadUInt32(val));
				return true;
			case PuzzleBoardAttribute.GridCountY:
				SetColumns(ReaderExtensions.ReadUInt32(val));
				return true;
			case PuzzleBoardAttribute.Arranged:
				Back		= ReaderExtensions.ReadBool(val);
				return true;
			case PuzzleBoardAttribute.ColourFillCenter:
				SetBackColor(ReaderExtensions.ReadAkvValue(val));
				return true;
			case PuzzleBoardAttribute.ColourFillBorder:
				SetShadowColor(ReaderExtensions.ReadAkvValue(val));
				return true;
			case PuzzleBoardAttribute.Border:
				SetElementSize(Vector22.Read(val));
				return true;
			case PuzzleBoardAttribute.EventArranged:
				SetCompleteEventName(ReaderExtensions.ReadString(val));
				return true;
			case PuzzleBoardAttribute.EventCheckBefore:
				SetDropEventName(ReaderExtensions.ReadString(val));
				return true;
			case PuzzleBoardAttribute.EventCheckAfter:
				SetPickEventName(ReaderExtensions.ReadString(val));
				return true;
			case PuzzleBoardAttribute.EventCheckValid:
				SetReleaseEventName(ReaderExtensions.ReadString(val));
				return true;
			default:
				return base.SetAttribute(idx, val);
			}
		}
		public override bool GetAttribute(int idx, AttributeWriter val)
		{
			switch ((PuzzleBoardAttribute)idx)
			{
			case PuzzleBoardAttribute.Base:
				val.Write(imageName);
				return true;
			case PuzzleBoardAttribute.Descriptor:
				Geometry.Bounds.Write(val, area);
				return true;
			case PuzzleBoardAttribute.GridCountX:
				val.Write(rows);
				return true;
			case PuzzleBoardAttribute.GridCountY:
				val.Write(columns);
				return true;
			case PuzzleBoardAttribute.Arranged:
				val.Write(backEnabled);
				return true;
			case PuzzleBoardAttribute.ColourFillCenter:
				val.Write(backColor);
				return true;
			case PuzzleBoardAttribute.ColourFillBorder:
				val.Write(shadowColor);
				return true;
			case PuzzleBoardAttribute.Border:
				Vector22.Write(val, elementSize);
				return true;
			case PuzzleBoardAttribute.EventArranged:
				val.Write(completeEventName);
				return true;
			case PuzzleBoardAttribute.EventCheckBefore:
				val.Write(dropEventName);
				return true;
			case PuzzleBoardAttribute.EventCheckAfter:
				val.Write(pickEventName);
				return true;
			case PuzzleBoardAttribute.EventCheckValid:
				val.Write(releaseEventName);
				return true;
			default:
				return base.GetAttribute(idx, val);
			}
		}
		public override bool IsDefaultAttribute(int idx)
		{
			// Every board case reads only the current field, and the back colour is never reported
			// as default.
			switch ((PuzzleBoardAttribute)idx)
			{
			case PuzzleBoardAttribute.Base:
				return string.IsNullOrEmpty(imageName);
			case PuzzleBoardAttribute.Descriptor:
				return area == Geometry.Bounds.Empty;
			case PuzzleBoardAttribute.GridCountX:
				return rows == 0u;
			case PuzzleBoardAttribute.GridCountY:
				return columns == 0u;
			case PuzzleBoardAttribute.Arranged:
				return backEnabled;
			case PuzzleBoardAttribute.ColourFillCenter:
				return false;
			case PuzzleBoardAttribute.ColourFillBorder:
				return shadowColor == new Color2(0f, 0f, 0f, 0.5f);
			case PuzzleBoardAttribute.Border:
				return elementSize == new Vector22(5f, 5f);
			case PuzzleBoardAttribute.EventArranged:
				return string.IsNullOrEmpty(completeEventName);
			case PuzzleBoardAttribute.EventCheckBefore:
				return string.IsNullOrEmpty(dropEventName);
			case PuzzleBoardAttribute.EventCheckAfter:
				return string.IsNullOrEmpty(pickEventName);
			case PuzzleBoardAttribute.EventCheckValid:
				return string.IsNullOrEmpty(releaseEventName);
			default:
				return base.IsDefaultAttribute(idx);
			}
		}
		protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
		{
			base.OnResourceRename(kind, newName, oldName);
			// Renames of other resource kinds, or of images the board does not use, are ignored.
			if (kind != ResourceKind.Image)
			{
				return;
			}
			if (imageName != oldName)
			{
				return;
			}
			// When the renamed image is the one in use, the board reloads it by the new name.
			SetImageName(newName);
		}
		public override bool AcceptsPoint(Vector22 pos)
		{
			// The test uses the world-space area, so a point on the background outside the area
			// misses the board.
			return boardSize.Contains(pos);
		}
		protected void UpdateBoardLayout()
		{
			if (IsDirty(2u))
			{
				// Clearing the name first forces SetImageName past its equality check so the image
				// reloads and the area is refitted.
				string nameTemp						= imageName;
				imageName							= string.Empty;
				SetImageName(nameTemp);
			}
			if (IsDirty(449u))
			{
				// boardSize is the area in world space; it drives hit testing and the wire
				// outline.
				Geometry.Bounds.Transform(out boardSize, (Matrix2)WorldMatrix, ref area);
				// Bounds is taken from the transformed quad so selection and culling follow the
				// area.
				Bounds								= boardSize.GetBounds();
				if (image != null)
				{
					// Skipped while there is no image, in which case scaledSize keeps its previous
					// value.
					scaledSize						= (Matrix2)WorldMatrix * new Geometry.Quad(image.PixelWidth(), image.PixelHeight());
				}
			}
			// A change marked with 512 rebuilds the grid and scatters again, so any progress on
			// the current pieces is lost.
			if (IsDirty(512u))
			{
				BuildGrid();
				ScatterElements();
			}
		}
		Vector22 ICornerPoints.GetElementAt(int idxAxis)
		{
			// Corners are read and written by index, with four of them, straight from the area.
			return area[idxAxis];
		}
		int ICornerPoints.GetCount()
		{
			return 4;
		}
		void ICornerPoints.SetElementAt(int idxAxis, Vector22 val)
		{
			if (area[idxAxis] != val)
			{
				// Marks 256 like SetArea, so a corner edit moves neither the pieces nor the grid.
				area[idxAxis] = val;
				MarkDirty(256u);
			}
		}
		public void NotifyElementPlaced(PuzzleElement element)
		{
			// The drop script receives the placed piece.
			scriptModule.RunScript(this, dropEventName, new object[] { element });
			if (AllElementsPlaced())
			{
				// The completion script receives no arguments.
				scriptModule.RunScript(this, completeEventName, new object[0]);
			}
		}
		public void NotifyElementPicked(PuzzleElement element)
		{
			scriptModule.RunScript(this, pickEventName, new object[] { element });
		}
		public void NotifyElementReleased(PuzzleElement element)
		{
			scriptModule.RunScript(this, releaseEventName, new object[] { element });
		}
		/// <summary>
		/// Returns true only when new pieces were built; callers that ignore the result still run
		/// ScatterElements on whatever children exist.
		/// </summary>
		protected bool BuildGrid()
		{
			// A grid needs at least two rows and two columns; with fewer, or with no image, no
			// pieces are built and existing children stay as they are.
			if (image == null || rows < 2u || columns < 2u)
			{
				return false;
			}
			WarpGrid grid				= new WarpGrid();
			// Example: a 400 by 300 image with 4 columns and 3 rows gives cells 100 by 100.
			float offsetX				= image.PixelWidth() / (float)columns;
			float offsetY				= image.PixelHeight() / (float)rows;
			// The grid has one more point than cells on each axis, so 3 rows and 4 columns need 4
			// by 5 points.
			grid.Resize((int)rows + 1, (int)columns + 1);
			grid.Fit(new Geometry.Quad(image.PixelWidth(), image.PixelHeight()));
			// Only interior grid points are jittered; the outer ring stays on the image edge so
			// the assembled picture keeps its rectangular outline.
			for (int y = 1; y < rows; y++)
			{
				for (int x = 1; x < columns; x++)
				{
					Vector22 angle		= grid.GetPoint(y, x);
					// The jitter is at most 45% of a cell in each axis, so a corner cannot cross
					// its neighbour. With a 400-pixel image and 4 columns a cell is 100 wide and a
					// corner moves at most 45.
					angle				+= RandomOffset(offsetX * 0.45f, offsetY * 0.45f);
					// Jittered interior corners are rounded to whole units so neighbouring cells
					// share the same integer corner and pieces fit without seams.
					angle.X				= (float)Math.Round(angle.X);	// als int speichern
					angle.Y				= (float)Math.Round(angle.Y);
					grid.SetPoint(y, x, angle);
				}
			}
			// Old pieces are disposed only after the new grid is computed; an early return above
			// leaves the previous pieces in place.
			DisposeChildren();
			for (int y = 0; y < rows; y++)
			{
				for (int x = 0; x < columns; x++)
				{
					PuzzleElement element;
					int i;
					// Holds the values that the ApplyQuad callback writes into the piece's keys.
					CellInit bloc			= new CellInit();
					element					= new PuzzleElement();
					element.GetChildSet().Copy(timeline);
					// The cell quad comes from the grid in image-centred pixel coordinates.
					element.SetShape(grid.GetCellQuad(y, x));
					bloc.aQuad				= element.GetShape();
					// The grid is centred on the origin, so the cell quad is shifted by half the
					// image size before mapping it to texture coordinates.
					bloc.aQuad.Offset(image.PixelWidth() >> 1, image.PixelHeight() >> 1);
					for (i = 0; i < 4; i++)
					{
						// Example: in a 400 by 300 image the corner (-200, -150) is shifted to (0,
						// 0) before conversion, which gives the texture's first corner.
						bloc.aPos			= image.ToTexturePoint((Point)bloc.aQuad.GetCornerAt(i));
						bloc.aQuad.SetCornerAt(i, bloc.aPos);
					}
					// Each piece's key is formatted from its row y and column x.
					element.SetKey(string.Format(StringTable.Get(77466), y, x));
					element.SetOrigin(bloc.aQuad);
					// The piece's home is its cell centre, rounded to whole units, and its shape
					// is re-expressed relative to that centre so moving the origin moves the whole
					// piece.
					bloc.aPos				= element.GetShape().GetCenter();
					bloc.aPos.X				= (float)Math.Round(bloc.aPos.X);
					bloc.aPos.Y				= (float)Math.Round(bloc.aPos.Y);
					bloc.aQuad				= element.GetShape();
					// Example: an unjittered cell spanning (-200, -150) to (-100, -50) has its
					// centre at (-150, -100), and its shape becomes (-50, -50) to (50, 50) around
					// that centre.
					bloc.aQuad.Offset(-bloc.aPos);
					// Both overrides are set to false on each new piece.
					element.SetSelectableOverride(false);
					element.SetLockedOverride(false);
					element.SetShape(bloc.aQuad);
					element.SetOrigin(bloc.aPos);
					// Position records the home point that CanDrop measures against; it must be
					// set before ScatterElements moves the origin away.
					element.SetPosition(bloc.aPos);
					// Every piece gets the board's image name and loads its texture through the
					// resource manager.
					element.SetAssetName(imageName);
					// Every keyframe copied from the board timeline gets the same cell shape and
					// home so animation starts from the assembled layout.
					element.GetChildSet().ForEachKey<SizedElement>(bloc.ApplyQuad);
					// Pieces are added in row-major order, so the first child is the top-left cell
					// until dragging reorders the children.
					AddChild(element);
				}
			}
			return true;
		}
		public bool ScatterElements()
		{
			// Scatters every PuzzleElement child and always returns true.
			ForEachChild<PuzzleElement>(ScatterElement);
			return true;
		}
		protected bool AllElementsPlaced()
		{
			ReadyCounter counter		= new ReadyCounter();
			counter.aCount				= 0;
			// Only hidden pieces are counted; a board with fewer children than rows times columns
			// can never complete.
			ForEachChild<PuzzleElement>(counter.Tally);
			// The puzzle counts as complete only when every piece in the rows by columns grid is
			// hidden, which TryDrop sets on placement.
			return counter.aCount == (rows * columns);
		}
		protected Vector22 RandomOffset(float x, float y)
		{
			// Each axis length is a fraction in [0, 1) of its limit, so with limits of 45 the
			// offset stays under 45 on each axis.
			x		= (float)random.NextDouble() * x;
			y		= (float)random.NextDouble() * y;
			// The direction is uniform over a full turn while the length is scaled separately per
			// axis, giving an elliptical spread.
			float angle							= RandomUtil.NextFloatBetween(0f, 6.2831855f);
			Vector22 result;
			// Cosine and sine of one shared angle keep the offset inside an ellipse with the given
			// radii.
			result.X							= x * MathUtil.Cos(angle);
			result.Y							= y * MathUtil.Sin(angle);
			return result;
		}
		protected Vector22 RandomPointInArea(Geometry.Bounds block)
		{
			Vector22 result;
			// Each coordinate is uniform from Min up to, but not including, Min plus the size.
			result.X							= block.Min.X + (float)block.GetWidth() * (float)random.NextDouble();
			result.Y							= block.Min.Y + (float)block.GetHeight() * (float)random.NextDouble();
			return result;
		}
		private void ScatterElement(PuzzleElement theEntity)
		{
			Geometry.Quad rectigon;
			RandomPlacement placement		= new RandomPlacement();
			Geometry.Bounds extent			= theEntity.GetShape().GetBounds();
			placement.aPos					= theEntity.GetPosition();
			// The retry loop runs only when the piece is smaller than the area on both axes;
			// otherwise no placement could fit and the loop would never end, so the piece stays at
			// home.
			if (extent.GetWidth() < area.GetWidth() && extent.GetHeight() < area.GetHeight())
			{
				do
				{
					// Random origins are drawn until the offset shape lies wholly inside the area.
					placement.aPos	= RandomPointInArea(area);
					rectigon		= theEntity.GetShape();
					rectigon.Offset(placement.aPos);
				}
				while (!area.Contains(rectigon));
			}
			// The chosen origin is written both to the piece and to every key, so playback starts
			// from the scattered spot.
			theEntity.SetOrigin(placement.aPos);
			theEntity.GetChildSet().ForEachKey<SizedElement>(placement.ApplyPosition);
			// With more than two keys a random key frame is chosen; Next's upper bound is
			// exclusive, so the last key is never picked.
			if (theEntity.GetChildSet().Count > 2)
			{
				// Example: with 4 keys, Next(0, 3) picks index 0, 1 or 2.
				theEntity.GoToFrame(theEntity.GetChildSet().GetKeyAtIndex(random.Next(0, theEntity.GetChildSet().Count - 1)).Frame);
			}
			else
			{
				theEntity.GoToFrame(0u);
			}
		}
		private sealed class CellInit
		{
			/// <summary>
			/// Home point written to every key by ApplyQuad.
			/// </summary>
			public Vector22 aPos;
			public Geometry.Quad aQuad;
			public void ApplyQuad(SizedElement theKey)
			{
				theKey.SetSize(aQuad);
				theKey.SetOrigin(aPos);
			}
		}
		private sealed class RandomPlacement
		{
			/// <summary>
			/// Scattered origin written to every key by ApplyPosition.
			/// </summary>
			public Vector22 aPos;
			public void ApplyPosition(SizedElement theKey)
			{
				theKey.SetOrigin(aPos);
			}
		}
		private sealed class ReadyCounter
		{
			/// <summary>
			/// Count of hidden pieces, started at zero by AllElementsPlaced.
			/// </summary>
			public int aCount;
			public void Tally(PuzzleElement theEntity)
			{
				if (theEntity.GetIsHidden())
				{
					aCount++;
				}
			}
		}
	}
	///////////////////////////////////////////////////////////////////////////
	public class Summand : DragHandle
	{
		///////////////////////////////////////////////////////////////////////////
		public const string SummandTypeKey	= "summand";
		///////////////////////////////////////////////////////////////////////////
		protected int value;
		///////////////////////////////////////////////////////////////////////////
		private static readonly AttributeNameTable attributeNames		= new AttributeNameTable(new string[] {
			StringTable.Get(77802),
		});
		///////////////////////////////////////////////////////////////////////////
		public			Summand()
		{
		}
		[SpecialName]
		public int GetValue()
		{
			return value;
		}
		[SpecialName]
		public void SetValue(int a)
		{
			// No change check or dirty mark; the value is read only when the piece is dropped on a
			// Summer.
			value		= a;
		}
		///////////////////////////////////////////////////////////////////////////
		public override string GetTypeName()
		{
			return StringTable.Get(77784);
		}
		public override void Expose()
		{
			base.Expose();
			// A reset summand contributes zero to any total.
			SetValue(0);
		}
		public override ICopyable Copy(ICopyable source)
		{
			Summand other					= source as Summand;
			if (other != null)
			{
				SetValue(other.GetValue());
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new Summand().Copy(this);
		}
		public override int GetAttributeIndex(string name)
		{
			int idx						= attributeNames.IndexOf(name);
			if (idx >= 0)
			{
				// The single value name maps to index 22.
				return idx + 22;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			if (idx >= 22 && idx < 23)
			{
				return attributeNames.GetName(idx - 22);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			// Twenty-two inherited attributes plus one give 23.
			return 22 + 1;
		}
		public override bool SetAttribute(int idx, AttributeReader val)
		{
			SummandAttribute attribute		= (SummandAttribute)idx;
			if (attribute == SummandAttribute.Value)
			{
				// Assigns the field directly, the same as SetValue.
				value			= ReaderExtensions.ReadInt32(val);
				return true;
			}
			return base.SetAttribute(idx, val);
		}
		public override bool GetAttribute(int idx, AttributeWriter val)
		{
			SummandAttribute attribute		= (SummandAttribute)idx;
			if (attribute == SummandAttribute.Value)
			{
				val.Write(value);
				return true;
			}
			return base.GetAttribute(idx, val);
		}
		public override bool IsDefaultAttribute(int idx)
		{
			SummandAttribute attribute		= (SummandAttribute)idx;
			if (attribute == SummandAttribute.Value)
			{
				return value == 0;
			}
			return base.IsDefaultAttribute(idx);
		}
	}
	///////////////////////////////////////////////////////////////////////////
	public class Summer : DragSwitch
	{
		///////////////////////////////////////////////////////////////////////////
		public const string SummerTypeKey	= "summer";
		///////////////////////////////////////////////////////////////////////////
		protected string label			= string.Empty;
		/// <summary>
		/// Running sum of the values of summands dropped here.
		/// </summary>
		protected int total;
		///////////////////////////////////////////////////////////////////////////
		private static readonly AttributeNameTable attributeNames	= new AttributeNameTable(new string[] {
			StringTable.Get(77848),
		});
		///////////////////////////////////////////////////////////////////////////
		public			Summer()
		{
		}
		[SpecialName]
		public string GetLabel3()
		{
			return label;
		}
		[SpecialName]
		public void SetLabel3(string a)
		{
			label		= a;
		}
		///////////////////////////////////////////////////////////////////////////
		public override string GetTypeName()
		{
			return StringTable.Get(77816);
		}
		public override void Expose()
		{
			base.Expose();
			// Exposing clears the running total along with the label.
			total		= 0;
			SetLabel3(string.Empty);
		}
		public override ICopyable Copy(ICopyable source)
		{
			Summer other					= source as Summer;
			if (other != null)
			{
				SetLabel3(other.label);
				// A copy starts with an empty total rather than the source's sum.
				total		= 0;
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new Summer().Copy(this);
		}
		public override int GetAttributeIndex(string name)
		{
			int idx						= attributeNames.IndexOf(name);
			if (idx >= 0)
			{
				// The single label name maps to index 18.
				return idx + 18;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			if (idx >= 18 && idx < 19)
			{
				return attributeNames.GetName(idx - 18);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			// Eighteen inherited attributes plus one give 19.
			return 18 + 1;
		}
		public override bool SetAttribute(int idx, AttributeReader val)
		{
			SummerAttribute attribute		= (SummerAttribute)idx;
			if (attribute == SummerAttribute.Event)
			{
				// The label read here is also the name of the script run on each drop.
				label			= ReaderExtensions.ReadString(val);
				return true;
			}
			return base.SetAttribute(idx, val);
		}
		public override bool GetAttribute(int idx, AttributeWriter val)
		{
			SummerAttribute attribute		= (SummerAttribute)idx;
			if (attribute == SummerAttribute.Event)
			{
				val.Write(label);
				return true;
			}
			return base.GetAttribute(idx, val);
		}
		public override bool IsDefaultAttribute(int idx)
		{
			SummerAttribute attribute		= (SummerAttribute)idx;
			if (attribute == SummerAttribute.Event)
			{
				return string.IsNullOrEmpty(label);
			}
			return base.IsDefaultAttribute(idx);
		}
		public override void OnDragDropped(ViewState evt)
		{
			base.OnDragDropped(evt);
			// A summer that is not enabled in the world ignores drops after the base handling.
			if (!WorldEnabled)
			{
				return;
			}
			// Only drops whose current page has this type name are counted; other drag sources are
			// ignored.
			if (evt.GetCurrentPage().GetTypeName() == StringTable.Get(77832))
			{
				// A page that is not a DragTargetAdapter, or whose owner is not a Summand, adds
				// nothing and runs no script.
				DragTargetAdapter adapter	= evt.GetCurrentPage() as DragTargetAdapter;
				if (adapter != null)
				{
					Summand summand			= adapter.GetOwner() as Summand;
					if (summand != null)
					{
						// total is added to on every drop and reset only by Expose and Copy.
						total				+= summand.GetValue();
						// The script receives the dropped summand but not the total.
						ScriptModule2.RunScript(this, label, new object[] { summand });
					}
				}
			}
		}
	}
}
