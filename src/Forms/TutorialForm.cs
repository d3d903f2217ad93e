/*
 * Defines several forms. TutorialForm shows a title, body text and a bubble pointing at the first
 * of its scene regions. It closes itself when the pointer does what a region's kind asks for:
 * entering, leaving, pressing, releasing or hovering. Host events store the cursor and set dirty
 * bits, and OnStateUpdate later resolves them through UpdateCursor into region checks, layout and
 * arrow geometry. The scene-based splash, loading and credits forms react to scene, resource-task
 * and button events to move on to other forms or scenes. ProfileForm checks the player name and
 * keeps exactly one of four option boxes checked, mapped to a Difficulty.
 */
using System;
using Alignment = Core2.Alignment;
using ResourceManager = Resources.ResourceManager;
using System.Collections.Generic;
using App.Drawing;
using App.Widgets;
using Components;
using Core2;
using Data2;
using Game.Saves;
using Geometry;
using Guidance;
using Input;
using Resources;
using Serialization;
using Sessions;
using db;

namespace Forms
{
	public class TutorialForm : FormWidget
	{
		public const string TutorialFormName = "TutorialForm";
		
		/// <summary>
		/// Child controls are found by key in WireChildEvents and may stay null if the layout lacks
		/// them, so the text accessors below check for null.
		/// </summary>
		protected RichTextBlock TitleControl;
		protected RichTextBlock BodyControl;
		/// <summary>
		/// The bubble widget that LayoutBody positions next to the target region and SyncControls
		/// resizes.
		/// </summary>
		protected Widget ActiveElement;
		protected CheckBox OptionControl;
		protected FlowLayout ExtraControl;
		/// <summary>
		/// Start is on the bubble edge and End is the target centre, both set in LayoutBody. While
		/// the segment has zero length, OnDraw skips the arrow, so after Expose resets it nothing
		/// is drawn until layout runs.
		/// </summary>
		protected LineSegment CameraState = LineSegment.Empty;
		/// <summary>
		/// Holds the arrow image quad built by DrawTarget and drawn in OnDraw. The form owns it and
		/// disposes it in Dispose.
		/// </summary>
		protected Geometry2.Quad SpriteBatch = new Geometry2.Quad();
		protected Texture2 TargetSprite;
		/// <summary>
		/// Regions are tested in list order by FindRegionAt. Only the first entry is used as the
		/// layout target in LayoutBody.
		/// </summary>
		protected List<SceneBinding> Regions = new List<SceneBinding>();
		protected SceneBinding CurrentRegion;
		/// <summary>
		/// The region that was under the cursor at the first press. OnRegionReleased compares it
		/// with CurrentRegion and then clears it.
		/// </summary>
		protected SceneBinding PendingRegion;
		protected Point CursorPosition = Point.Zero;
		/// <summary>
		/// Set by the skip button or the option checkbox. It is read back through Skip after the
		/// form closes and reset to false in Expose.
		/// </summary>
		protected bool Skipped;
		
		private static readonly AttributeNameTable s_AttributeNames = new AttributeNameTable(new string[]
		{
			"GameInfo"
		});
		
		/// <summary>
		/// The plain text of the body control, or an empty string when no body control was wired.
		/// GetBodyText and SetBodyText work on the formatted text instead.
		/// </summary>
		public string Text
		{
			get
			{
				return (BodyControl == null) ? (string.Empty) : BodyControl.Text;
			}
			set
			{
				if (BodyControl != null)
					BodyControl.Text = value;
			}
		}
		
		public string GetBodyText()
		{
			return (BodyControl == null) ? (string.Empty) : BodyControl.GetTextFormat();
		}
		
		public void SetBodyText(string theText)
		{
			if (BodyControl != null)
				BodyControl.SetTextFormat(theText);
		}
		
		public string Title
		{
			get
			{
				return (TitleControl == null) ? (string.Empty) : TitleControl.Text;
			}
			set
			{
				if (TitleControl != null)
					TitleControl.Text = value;
			}
		}
		
		public string GetTitleText()
		{
			return (TitleControl == null) ? (string.Empty) : TitleControl.GetTextFormat();
		}
		
		public void SetTitleText(string theTitle)
		{
			if (TitleControl != null)
				TitleControl.SetTextFormat(theTitle);
		}
		
		public List<SceneBinding> GetRegions()
		{
			return Regions;
		}
		
		public bool Skip
		{
			get
			{
				return Skipped;
			}
		}
		
		public override string GetFormSubtype()
		{
			return StringTable.Get(56300);
		}
		
		/// <summary>
		/// Runs base teardown first, then drops control references, disposes the owned quad and
		/// empties the region list so nothing outlives the form.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			TitleControl = null;
			BodyControl = null;
			ActiveElement = null;
			OptionControl = null;
			SpriteBatch.Dispose();
			TargetSprite = null;
			Regions.Clear();
			CurrentRegion = null;
			PendingRegion = null;
		}
		
		/// <summary>
		/// Resets the state of each showing: the arrow vertices, the segment (which hides the
		/// arrow), the cursor and the skip flag. Regions and texts are left as they are.
		/// </summary>
		public override void Expose()
		{
			base.Expose();
			SpriteBatch.ResetVertices();
			CameraState = LineSegment.Empty;
			CursorPosition = Point.Zero;
			Skipped = false;
		}
		
		public override ICopyable Clone()
		{
			return new TutorialForm().Copy(this);
		}
		
		/// <summary>
		/// Binds child widgets to fields by key. A key that matches no branch leaves every field
		/// unchanged, and a widget of the wrong type yields null through the as casts.
		/// </summary>
		protected override void WireChildEvents(Widget theControl)
		{
			base.WireChildEvents(theControl);
			string name = theControl.GetKey();
			if (name == StringTable.Get(56328))
				ActiveElement = theControl;
			else if (name == "TitleTextBox")
				TitleControl = theControl as RichTextBlock;
			else if (name == "TutorialTextBox")
				BodyControl = theControl as RichTextBlock;
			else if (name == StringTable.Get(56366))
				OptionControl = theControl as CheckBox;
			else if (name == StringTable.Get(56394))
				ExtraControl = theControl as FlowLayout;
		}
		
		/// <summary>
		/// Connects host StateChanged to OnCursorMoved, ObjectEntered to OnRegionSelected,
		/// ObjectExited to OnRegionHovered and ObjectMoved to OnRegionReleased. OpenModuleDocs
		/// removes the same four handlers, so the two must stay in step. Marking bit 16384 makes
		/// the next UpdateCursor check which region lies under the stored cursor.
		/// </summary>
		public override void OnAttached()
		{
			base.OnAttached();
			ModuleHost host = ModuleHost.Instance;
			host.StateChanged += OnCursorMoved;
			host.ObjectEntered += OnRegionSelected;
			host.ObjectExited += OnRegionHovered;
			host.ObjectMoved += OnRegionReleased;
			TargetSprite = ResourceManager.Instance.LoadImage("Arrow.png");
			if (OptionControl != null)
				OptionControl.SetChecked(Skipped);
			MarkDirty(16384u);
		}
		
		public override void OpenModuleDocs()
		{
			base.OpenModuleDocs();
			ModuleHost host = ModuleHost.Instance;
			host.StateChanged -= OnCursorMoved;
			host.ObjectEntered -= OnRegionSelected;
			host.ObjectExited -= OnRegionHovered;
			host.ObjectMoved -= OnRegionReleased;
		}
		
		/// <summary>
		/// Returns false for any point inside a region, so the form does not claim hits over the
		/// areas it highlights. Elsewhere the base hit test decides.
		/// </summary>
		public override bool CanHitAt(Point thePoint)
		{
			SceneBinding findValue = FindRegionAt(thePoint);
			if (findValue != null)
				return false;
			return base.CanHitAt(thePoint);
		}
		
		protected override void OnDraw(ShapeRenderer canvas)
		{
			base.OnDraw(canvas);
			if (!CameraState.IsZeroLength())
			{
				canvas.SetFill(BlendState.Default);
				canvas.DrawItem(SpriteBatch);
			}
		}
		
		/// <summary>
		/// UpdateCursor runs before the base update, so region changes and layout are handled on
		/// the same pass that sees the dirty bits.
		/// </summary>
		protected override void OnStateUpdate()
		{
			UpdateCursor();
			base.OnStateUpdate();
		}
		
		/// <summary>
		/// Only a full Clicked event on the control keyed SkipButton counts; other event kinds
		/// return early.
		/// </summary>
		protected override void OnChildClicked(ButtonControl control, ButtonEventKind kind, DragArgs args)
		{
			base.OnChildClicked(control, kind, args);
			if (kind != ButtonEventKind.Clicked)
				return;
			if (control.GetKey() == "SkipButton")
			{
				Skipped = true;
				WindowManager.Instance.CloseWindow(StringTable.Get(56474));
			}
		}
		
		/// <summary>
		/// The checkbox's current state becomes Skipped, and the window closes only when it turns
		/// checked. This uses OptionControl rather than the control argument, so it relies on the
		/// matched key belonging to the wired option box.
		/// </summary>
		protected override void OnChildTimeline(CheckBox control, ControlEventKind kind)
		{
			base.OnChildTimeline(control, kind);
			if (kind != ControlEventKind.Changed)
				return;
			if (control.GetKey() == StringTable.Get(56502))
			{
				Skipped = OptionControl.IsChecked();
				if (Skipped)
					WindowManager.Instance.CloseWindow(StringTable.Get(56530));
			}
		}
		
		protected override void OnChildEnter(Slider theSlider, PropertyEventKind kind)
		{
			base.OnChildEnter(theSlider, kind);
		}
		
		/// <summary>
		/// Attribute indices from GameInfo up to, but not including, EnumCount map into the local
		/// name table offset by GameInfo. Any other index goes to the base class.
		/// </summary>
		public override string GetAttributeName(int theAttributeIndex)
		{
			if (theAttributeIndex >= (int)TutorialAttribute.GameInfo && theAttributeIndex < (int)TutorialAttribute.EnumCount)
				return s_AttributeNames.GetName(theAttributeIndex - (int)TutorialAttribute.GameInfo);
			return base.GetAttributeName(theAttributeIndex);
		}
		
		public override int GetAttributeCount()
		{
			return (int)TutorialAttribute.EnumCount;
		}
		
		/// <summary>
		/// GameInfo is accepted and reports success without reading anything. The matching getter
		/// and default check below likewise return true without writing anything.
		/// </summary>
		public override bool SetAttribute(int theAttributeIndex, AttributeReader theAttribute)
		{
			TutorialAttribute attr = (TutorialAttribute)theAttributeIndex;
			if (attr == TutorialAttribute.GameInfo)
				return true;
			return base.SetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool GetAttribute(int theAttributeIndex, AttributeWriter theAttribute)
		{
			TutorialAttribute attr = (TutorialAttribute)theAttributeIndex;
			if (attr == TutorialAttribute.GameInfo)
				return true;
			return base.GetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool IsDefaultAttribute(int theAttributeIndex)
		{
			TutorialAttribute attr = (TutorialAttribute)theAttributeIndex;
			if (attr == TutorialAttribute.GameInfo)
				return true;
			return base.IsDefaultAttribute(theAttributeIndex);
		}
		
		/// <summary>
		/// Bit 16384 triggers a region lookup at the stored cursor, and NotifyRegionChanged fires
		/// only when the result differs from CurrentRegion. Bit 32768 triggers the layout chain,
		/// whose order matters: SyncControls sets sizes that LayoutBody reads, and LayoutBody sets
		/// the segment that DrawTarget uses.
		/// </summary>
		protected void UpdateCursor()
		{
			if ((dirtyFlags & 16384u) != 0u)
			{
				SceneBinding newRegion = FindRegionAt(CursorPosition);
				if (newRegion != CurrentRegion)
				{
					// CurrentRegion is updated before the notification, because
					// NotifyRegionChanged reads the new value from the field and gets only the old
					// one as an argument.
					SceneBinding oldRegion = CurrentRegion;
					CurrentRegion = newRegion;
					NotifyRegionChanged(oldRegion);
				}
			}
			if ((dirtyFlags & 32768u) != 0u)
			{
				SyncControls();
				LayoutBody();
				DrawTarget();
			}
		}
		
		/// <summary>
		/// Closes the form when the cursor left a region of kind Leave or entered a region of kind
		/// Enter. If both hold on one change, CloseForm is called twice.
		/// </summary>
		protected void NotifyRegionChanged(SceneBinding oldRegion)
		{
			if (oldRegion != null && oldRegion.GetKind() == SceneKind.Leave)
				WindowManager.Instance.CloseForm(this);
			if (CurrentRegion != null && CurrentRegion.GetKind() == SceneKind.Enter)
				WindowManager.Instance.CloseForm(this);
		}
		
		/// <summary>
		/// Only stores the position and sets the dirty bit; the region test itself waits for the
		/// next UpdateCursor.
		/// </summary>
		public void OnCursorMoved(Point thePosition)
		{
			CursorPosition = thePosition;
			MarkDirty(16384u);
		}
		
		/// <summary>
		/// Passes the same bit that UpdateCursor tests for the region lookup, so CurrentRegion
		/// reflects this press position before it is read below. PendingRegion is set only when it
		/// is empty, so repeated press events keep the first region.
		/// </summary>
		public void OnRegionSelected(PointerEvent theEvent, Point thePosition)
		{
			CursorPosition = thePosition;
			UpdateState(16384u, false);
			if (PendingRegion == null)
				PendingRegion = CurrentRegion;
			if (CurrentRegion != null && CurrentRegion.GetKind() == SceneKind.Press)
				WindowManager.Instance.CloseForm(this);
		}
		
		/// <summary>
		/// A release with a count of 1 counts only when the cursor is still over the pressed
		/// region. With a count above 1 the current region is ignored. Either way, a pressed region
		/// of kind Release closes the form. PendingRegion is cleared on every call, even when
		/// nothing matched.
		/// </summary>
		public void OnRegionReleased(PointerEvent theEvent, Point thePosition, int theCount)
		{
			if (PendingRegion != null)
			{
				if ((theCount == 1 && PendingRegion == CurrentRegion) || theCount > 1)
				{
					if (PendingRegion.GetKind() == SceneKind.Release)
						WindowManager.Instance.CloseForm(this);
				}
			}
			PendingRegion = null;
		}
		
		/// <summary>
		/// Tests CurrentRegion as last resolved, not the position passed in, so it can lag until
		/// UpdateCursor runs.
		/// </summary>
		public void OnRegionHovered(PointerEvent theEvent, Point thePosition)
		{
			if (CurrentRegion != null && CurrentRegion.GetKind() == SceneKind.Hover)
				WindowManager.Instance.CloseForm(this);
		}
		
		public void AddRegion(PointList thePoints, SceneKind theKind)
		{
			Regions.Add(new SceneBinding(thePoints, theKind));
		}
		
		/// <summary>
		/// Each control's height is set to its preferred height. ActiveElement gets ExtraControl's
		/// preferred height, so it is resized only when ExtraControl exists.
		/// </summary>
		protected void SyncControls()
		{
			if (BodyControl != null)
			{
				Size bodySize = BodyControl.GetPreferredSize();
				BodyControl.SetHeight(bodySize.GetY());
				BodyControl.UpdateState();
			}
			if (ExtraControl != null)
			{
				Size extraSize = ExtraControl.GetPreferredSize();
				ExtraControl.SetHeight(extraSize.GetY());
				ExtraControl.UpdateState();
				if (ActiveElement != null)
				{
					ActiveElement.SetHeight(extraSize.GetY());
					ActiveElement.UpdateState();
				}
			}
		}
		
		/// <summary>
		/// Needs the bubble widget and at least one region, otherwise it leaves everything
		/// unchanged. Without the arrow image the arrow size stays zero, so the bubble sits right
		/// against the target.
		/// </summary>
		protected void LayoutBody()
		{
			if (ActiveElement == null || Regions.Count == 0)
				return;
			Point arrowSize = Point.Zero;
			if (TargetSprite != null)
			{
				arrowSize.X = TargetSprite.CellWidth();
				arrowSize.Y = TargetSprite.CellHeight();
			}
			Alignment horizontal = Alignment.Right;
			VerticalAlignment vertical = VerticalAlignment.Top;
			// Example: a target centre at (100,100) and a 200x80 bubble with a 20x20 arrow give a
			// 220x100 rectangle anchored at the centre. It is then shifted up by its height, so it
			// starts above and to the right of the target, which matches the Top/Right defaults.
			Bounds target = Regions[0].GetState().Bounds();
			Rect2 bubble = new Rect2((Point)target.GetCenter(), new Size(ActiveElement.Width() + arrowSize.X, ActiveElement.Height() + arrowSize.Y));
			CameraState.End = target.GetCenter();
			bubble.SetTop(bubble.GetTop() - bubble.GetHeight());
			PageModule page = Module as PageModule;
			if (page != null)
			{
				Rect2 screen = page.GetRectangle();
				// The checks run in order and later ones override earlier ones. If the bubble is
				// too high it flips below the target (Bottom). If its bottom then passes the
				// screen, its top goes to 0 and vertical becomes Center. Horizontal works the same
				// way: Left on right overflow, then Center at x 0 on left overflow.
				if (!screen.Contains(bubble))
				{
					if (bubble.Min.Y < screen.Min.Y)
					{
						bubble.SetTop(bubble.GetTop() + bubble.GetHeight());
						vertical = VerticalAlignment.Bottom;
					}
					if (bubble.Max.Y > screen.Max.Y)
					{
						bubble.SetTop(0);
						vertical = VerticalAlignment.Center;
					}
					if (bubble.Max.X > screen.Max.X)
					{
						bubble.SetLeft(bubble.GetLeft() - bubble.GetWidth());
						horizontal = Alignment.Left;
					}
					if (bubble.Min.X < screen.Min.X)
					{
						bubble.SetLeft(0);
						horizontal = Alignment.Center;
					}
				}
			}
			// The arrow's room is taken off the side that faces the target, and the segment start
			// is placed on that edge. In the example above, Top gives Max.Y 100-20=80 and Right
			// gives Min.X 100+20=120, so Start is (120,80) and End is (100,100). Center trims half
			// the arrow from both sides and lines Start up with End on that axis.
			switch (vertical)
			{
				case VerticalAlignment.Top:
					bubble.Max.Y -= arrowSize.Y;
					CameraState.Start.Y = bubble.Max.Y;
					break;
				case VerticalAlignment.Center:
					bubble.Min.Y += arrowSize.Y >> 1;
					bubble.Max.Y -= arrowSize.Y >> 1;
					CameraState.Start.Y = CameraState.End.Y;
					break;
				case VerticalAlignment.Bottom:
					bubble.Min.Y += arrowSize.Y;
					CameraState.Start.Y = bubble.Min.Y;
					break;
			}
			switch (horizontal)
			{
				case Alignment.Left:
					bubble.Max.X -= arrowSize.X;
					CameraState.Start.X = bubble.Max.X;
					break;
				case Alignment.Center:
					bubble.Min.X += arrowSize.X >> 1;
					bubble.Max.X -= arrowSize.X >> 1;
					CameraState.Start.X = CameraState.End.X;
					break;
				case Alignment.Right:
					bubble.Min.X += arrowSize.X;
					CameraState.Start.X = bubble.Min.X;
					break;
			}
			// Removes the part of the arrow size the slanted arrow uses on each axis. For a
			// diagonal direction, |cos| and |sin| are about 0.707, so 20 - (int)(14.14) leaves 6
			// on each axis. For a purely horizontal arrow, X drops to 0 and Y stays full.
			float angle = Vector22.Angle(CameraState.End - CameraState.Start);
			arrowSize.X -= Math.Abs((int)(arrowSize.X * MathUtil.Cos(angle)));
			arrowSize.Y -= Math.Abs((int)(arrowSize.Y * MathUtil.Sin(angle)));
			// The leftover is used to pull the bubble toward the target: down by 6 for Top and
			// left by 6 for Right in the example. Center needs no shift.
			switch (vertical)
			{
				case VerticalAlignment.Top:
					bubble.SetTop(bubble.GetTop() + arrowSize.Y);
					break;
				case VerticalAlignment.Bottom:
					bubble.SetTop(bubble.GetTop() - arrowSize.Y);
					break;
			}
			switch (horizontal)
			{
				case Alignment.Left:
					bubble.SetLeft(bubble.GetLeft() + arrowSize.X);
					break;
				case Alignment.Right:
					bubble.SetLeft(bubble.GetLeft() - arrowSize.X);
					break;
			}
			// Only Min is applied. The widget keeps the size given by SyncControls and does not
			// take the trimmed rectangle's size.
			ActiveElement.SetPosition(bubble.Min);
		}
		
		/// <summary>
		/// Builds the arrow quad from cell 0 of the image. The offset moves the point at (width,
		/// height/2) to the origin, so rotation turns the arrow about that point.
		/// </summary>
		protected void DrawTarget()
		{
			if (TargetSprite != null)
			{
				Rect2 frame = TargetSprite.CellPixelBounds(0u);
				Geometry.Quad corners = new Geometry.Quad((float)frame.GetWidth(), (float)frame.GetHeight(), false);
				corners.Offset((float)(-frame.GetWidth()), (float)(-frame.GetHeight() >> 1));
				SpriteBatch.SetFirstPoints(corners);
				SpriteBatch.SetSecondPointsFromRect(TargetSprite.CellBounds(0u));
				SpriteBatch.SetContext(TargetSprite);
				SpriteBatch.SetStyle(Color2.White);
				// The arrow turns to the direction from Start to End and is placed 97% of the way
				// along. In the example this is (120,80) + 0.97·(-20,20) = (100.6,100.6), just
				// short of the target centre.
				float angle = Vector22.Angle(CameraState.End - CameraState.Start);
				// The matrix comes from a shared pool and is handed back after the transform, so
				// it must not be kept beyond this block.
				Matrix3x3 matrix = AffineSolver.RentMatrix().SetIdentity();
				matrix.Rotate(angle);
				matrix.Translate(Vector22.Lerp(CameraState.Start, CameraState.End, 0.97f));
				Geometry2.Quad.Transform(SpriteBatch, matrix, ref corners);
				AffineSolver.ReturnMatrix(matrix);
			}
		}
		
		/// <summary>
		/// Returns the first region containing the point, so where regions overlap the earlier list
		/// entry wins. Returns null when no region contains it, and always when the list is empty.
		/// </summary>
		public SceneBinding FindRegionAt(Point thePoint)
		{
			foreach (SceneBinding testPair in Regions)
			{
				if (testPair.GetState().Contains((Vector22)thePoint))
					return testPair;
			}
			return null;
		}
		
		/// <summary>
		/// Returns null when the window cannot be opened. Otherwise it appends the regions to any
		/// the form already holds, sets formatted title and body text, and marks bit 32768 so the
		/// next state update sizes the controls, places the bubble and builds the arrow.
		/// </summary>
		public static PageModule ShowTutorial(string theTitle, string theText, List<SceneBinding> theRegions)
		{
			PageModule tutorialPage = WindowManager.Instance.OpenWindow<TutorialForm>(StringTable.Get(56558));
			if (tutorialPage == null)
				return null;
			// The direct cast throws if the opened page's form is not a TutorialForm.
			TutorialForm theForm = (TutorialForm)tutorialPage.Form;
			theForm.GetRegions().AddRange(theRegions);
			theForm.SetTitleText(theTitle);
			theForm.SetBodyText(theText);
			theForm.MarkDirty(32768u);
			return tutorialPage;
		}
	}
	
	public class SceneFormBase : SceneForm
	{
		public const string SceneFormName2 = "SceneForm";
		
		private static readonly AttributeNameTable s_AttributeNames = new AttributeNameTable(new string[]
		{
			"GameInfo"
		});
		
		public override string GetFormSubtype()
		{
			return "Scene Form";
		}
		
		public override ICopyable Copy(ICopyable theNode)
		{
			return base.Copy(theNode);
		}
		
		public override ICopyable Clone()
		{
			return new SceneFormBase().Copy(this);
		}
		
		/// <summary>
		/// Every item-change event from a portal loads the portal's scene at its spawn point; the
		/// event arguments are not read.
		/// </summary>
		protected override void HandleItemChanged(Portal thePortal, PortalEvent theArgs)
		{
			Session.Instance.LoadScene(thePortal.GetSpawnPointName(), thePortal.SceneName);
		}
		
		public override string GetAttributeName(int theAttributeIndex)
		{
			if (theAttributeIndex >= (int)SceneAttribute.GameInfo && theAttributeIndex < (int)SceneAttribute.EnumCount)
				return s_AttributeNames.GetName(theAttributeIndex - (int)SceneAttribute.GameInfo);
			return base.GetAttributeName(theAttributeIndex);
		}
		
		public override int GetAttributeCount()
		{
			return (int)SceneAttribute.EnumCount;
		}
		
		public override bool SetAttribute(int theAttributeIndex, AttributeReader theAttribute)
		{
			SceneAttribute attr = (SceneAttribute)theAttributeIndex;
			if (attr == SceneAttribute.GameInfo)
				return true;
			return base.SetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool GetAttribute(int theAttributeIndex, AttributeWriter theAttribute)
		{
			SceneAttribute attr = (SceneAttribute)theAttributeIndex;
			if (attr == SceneAttribute.GameInfo)
				return true;
			return base.GetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool IsDefaultAttribute(int theAttributeIndex)
		{
			SceneAttribute attr = (SceneAttribute)theAttributeIndex;
			if (attr == SceneAttribute.GameInfo)
				return true;
			return base.IsDefaultAttribute(theAttributeIndex);
		}
		
		/// <summary>
		/// The same four-member attribute pattern as TutorialForm: GameInfo is accepted without
		/// reading or writing data, and any other index goes to the base class.
		/// </summary>
		public override string GetBasePath()
		{
			return StringTable.Get(56628);
		}
	}
	
	public class SplashScreenForm : SceneFormBase
	{
		public const string SplashScreenFormName = "SplashScreen";
		
		/// <summary>
		/// Invoked with Finished from OnDragStarted and from OnSplashTimeout, and only when set.
		/// </summary>
		protected SplashEventHandler Completed;
		
		private static readonly AttributeNameTable s_AttributeNames = new AttributeNameTable(new string[]
		{
			StringTable.Get(56732)
		});
		
		public SplashEventHandler GetCompleted()
		{
			return Completed;
		}
		
		public void SetCompleted(SplashEventHandler theHandler)
		{
			Completed = theHandler;
		}
		
		public override string GetFormSubtype()
		{
			return "SplashScreen";
		}
		
		public override void Dispose()
		{
			base.Dispose();
			Completed = null;
		}
		
		public override ICopyable Clone()
		{
			return new SplashScreenForm().Copy(this);
		}
		
		protected override void WireChildEvents(Widget theControl)
		{
			base.WireChildEvents(theControl);
		}
		
		/// <summary>
		/// Each object the scene adds gets the timeout handler. OnSplashTimeout then filters for
		/// the root object, so stops of other objects do nothing.
		/// </summary>
		protected override void HandleNodeAdded(SceneWidget theWidget, SceneObject theObject)
		{
			base.HandleNodeAdded(theWidget, theObject);
			theObject.HostStopped += OnSplashTimeout;
		}
		
		/// <summary>
		/// Starts the scene once base detach handling has run.
		/// </summary>
		public override void OnDetached()
		{
			base.OnDetached();
			PlayScene();
		}
		
		/// <summary>
		/// Starting a pointer drag reports Finished at once, ending the splash early without
		/// waiting for the root object to stop.
		/// </summary>
		public override void OnDragStarted(PointerEvent theEvent, Point thePosition)
		{
			base.OnDragStarted(theEvent, thePosition);
			if (Completed != null)
				Completed(this, SplashEvent.Finished);
		}
		
		protected override void OnChildClicked(ButtonControl control, ButtonEventKind kind, DragArgs args)
		{
			base.OnChildClicked(control, kind, args);
		}
		
		public override string GetAttributeName(int theAttributeIndex)
		{
			if (theAttributeIndex >= (int)SplashScreenAttribute.GameInfo && theAttributeIndex < (int)SplashScreenAttribute.EnumCount)
				return s_AttributeNames.GetName(theAttributeIndex - (int)SplashScreenAttribute.GameInfo);
			return base.GetAttributeName(theAttributeIndex);
		}
		
		public override int GetAttributeCount()
		{
			return (int)SplashScreenAttribute.EnumCount;
		}
		
		public override bool SetAttribute(int theAttributeIndex, AttributeReader theAttribute)
		{
			SplashScreenAttribute attr = (SplashScreenAttribute)theAttributeIndex;
			if (attr == SplashScreenAttribute.GameInfo)
				return true;
			return base.SetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool GetAttribute(int theAttributeIndex, AttributeWriter theAttribute)
		{
			SplashScreenAttribute attr = (SplashScreenAttribute)theAttributeIndex;
			if (attr == SplashScreenAttribute.GameInfo)
				return true;
			return base.GetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool IsDefaultAttribute(int theAttributeIndex)
		{
			SplashScreenAttribute attr = (SplashScreenAttribute)theAttributeIndex;
			if (attr == SplashScreenAttribute.GameInfo)
				return true;
			return base.IsDefaultAttribute(theAttributeIndex);
		}
		
		/// <summary>
		/// Only the scene's root object stopping counts as the end of the splash.
		/// </summary>
		protected void OnSplashTimeout(SceneObject theObject)
		{
			if (theObject == Scene.GetRootObject() && Completed != null)
				Completed(this, SplashEvent.Finished);
		}
	}
	
	public class LoadingForm : SceneFormBase
	{
		public const string LoadingFormName = "LoadingForm";
		
		private static readonly AttributeNameTable s_AttributeNames = new AttributeNameTable(new string[]
		{
			StringTable.Get(56902)
		});
		
		public override string GetFormSubtype()
		{
			return "LoadingForm";
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override ICopyable Clone()
		{
			return new LoadingForm().Copy(this);
		}
		
		protected override void WireChildEvents(Widget theControl)
		{
			base.WireChildEvents(theControl);
		}
		
		public override void OnAttached()
		{
			base.OnAttached();
		}
		
		public override void OnShown()
		{
			base.OnShown();
		}
		
		/// <summary>
		/// After base detach, asks the resource manager to prepare the four named groups. When it
		/// returns no task, nothing is subscribed and no follow-up launch happens.
		/// </summary>
		public override void OnDetached()
		{
			base.OnDetached();
			string[] names = new string[]{
				"TitleLogoForm",
				"ImgLoadImage1",
				"ImgLoadImage2",
				"ImgLoadImage3"
			};
			ScheduledTask task = ResourceManager.Instance.PrepareGroups(names);
			if (task != null)
				task.Finished += OnLoadFinished;
		}
		
		protected override void OnChildClicked(ButtonControl control, ButtonEventKind kind, DragArgs args)
		{
			base.OnChildClicked(control, kind, args);
		}
		
		public override string GetAttributeName(int theAttributeIndex)
		{
			if (theAttributeIndex >= (int)LoadingAttribute.GameInfo && theAttributeIndex < (int)LoadingAttribute.EnumCount)
				return s_AttributeNames.GetName(theAttributeIndex - (int)LoadingAttribute.GameInfo);
			return base.GetAttributeName(theAttributeIndex);
		}
		
		public override int GetAttributeCount()
		{
			return (int)LoadingAttribute.EnumCount;
		}
		
		public override bool SetAttribute(int theAttributeIndex, AttributeReader theAttribute)
		{
			LoadingAttribute attr = (LoadingAttribute)theAttributeIndex;
			if (attr == LoadingAttribute.GameInfo)
				return true;
			return base.SetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool GetAttribute(int theAttributeIndex, AttributeWriter theAttribute)
		{
			LoadingAttribute attr = (LoadingAttribute)theAttributeIndex;
			if (attr == LoadingAttribute.GameInfo)
				return true;
			return base.GetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool IsDefaultAttribute(int theAttributeIndex)
		{
			LoadingAttribute attr = (LoadingAttribute)theAttributeIndex;
			if (attr == LoadingAttribute.GameInfo)
				return true;
			return base.IsDefaultAttribute(theAttributeIndex);
		}
		
		/// <summary>
		/// Only a Success result unsubscribes and launches the next form. On any other result the
		/// handler stays subscribed and nothing launches.
		/// </summary>
		protected void OnLoadFinished(ScheduledTask theTask, UpdateResult theResult)
		{
			if (theResult != UpdateResult.Success)
				return;
			theTask.Finished -= OnLoadFinished;
			FormLauncher.Instance.Launch(StringTable.Get(56882));
		}
	}
	
	public class CreditsForm : SceneFormBase
	{
		public const string CreditsFormName = "CreditsForm";
		
		private static readonly AttributeNameTable s_AttributeNames = new AttributeNameTable(new string[]
		{
			StringTable.Get(57020)
		});
		
		public override string GetFormSubtype()
		{
			return "Credits";
		}
		
		public override ICopyable Clone()
		{
			return new CreditsForm().Copy(this);
		}
		
		protected override void WireChildEvents(Widget theControl)
		{
			base.WireChildEvents(theControl);
		}
		
		/// <summary>
		/// Only a full click on the key ExtraInfoButton launches IntroForm; other buttons and event
		/// kinds pass through to the base class alone.
		/// </summary>
		protected override void OnChildClicked(ButtonControl control, ButtonEventKind kind, DragArgs args)
		{
			base.OnChildClicked(control, kind, args);
			if (kind != ButtonEventKind.Clicked)
				return;
			if (control.GetKey() == "ExtraInfoButton")
				FormLauncher.Instance.Launch("IntroForm");
		}
		
		protected override void OnChildTimeline(CheckBox control, ControlEventKind kind)
		{
			base.OnChildTimeline(control, kind);
		}
		
		public override string GetAttributeName(int theAttributeIndex)
		{
			if (theAttributeIndex >= (int)CreditsAttribute.GameInfo && theAttributeIndex < (int)CreditsAttribute.EnumCount)
				return s_AttributeNames.GetName(theAttributeIndex - (int)CreditsAttribute.GameInfo);
			return base.GetAttributeName(theAttributeIndex);
		}
		
		public override int GetAttributeCount()
		{
			return (int)CreditsAttribute.EnumCount;
		}
		
		public override bool SetAttribute(int theAttributeIndex, AttributeReader theAttribute)
		{
			CreditsAttribute attr = (CreditsAttribute)theAttributeIndex;
			if (attr == CreditsAttribute.GameInfo)
				return true;
			return base.SetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool GetAttribute(int theAttributeIndex, AttributeWriter theAttribute)
		{
			CreditsAttribute attr = (CreditsAttribute)theAttributeIndex;
			if (attr == CreditsAttribute.GameInfo)
				return true;
			return base.GetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool IsDefaultAttribute(int theAttributeIndex)
		{
			CreditsAttribute attr = (CreditsAttribute)theAttributeIndex;
			if (attr == CreditsAttribute.GameInfo)
				return true;
			return base.IsDefaultAttribute(theAttributeIndex);
		}
	}
	
	public class ProfileForm : FormWidget
	{
		public const string ProfileFormName = "ProfileForm";
		
		protected TextBox PlayerNameControl;
		protected CheckBox OptionOneControl;
		protected CheckBox OptionTwoControl;
		protected CheckBox OptionThreeControl;
		protected CheckBox OptionFourControl;
		protected ButtonControl SubmitControl;
		protected ButtonControl ConfirmControl;
		/// <summary>
		/// Kept in step with the four option boxes: SyncSelectedOption reads the boxes into it and
		/// ApplySelectedOption writes it back to them. Expose resets it to Easy.
		/// </summary>
		protected Difficulty SelectedOption;
		protected bool Confirmed;
		/// <summary>
		/// Lets HandleChildStateChange clear the name box on the first pointer-down only.
		/// </summary>
		protected bool FirstEdit = true;
		
		private static readonly AttributeNameTable s_AttributeNames = new AttributeNameTable(new string[]
		{
			"PlayerName"
		});
		
		public string PlayerName
		{
			get
			{
				return (PlayerNameControl == null) ? (string.Empty) : PlayerNameControl.Text;
			}
			set
			{
				if (PlayerNameControl != null)
					PlayerNameControl.Text = value;
			}
		}
		
		public Difficulty GetSelectedOption()
		{
			return SelectedOption;
		}
		
		public void SetSelectedOption(Difficulty theOption)
		{
			SelectedOption = theOption;
		}
		
		/// <summary>
		/// False when no confirm button was wired.
		/// </summary>
		public bool IsConfirmEnabled()
		{
			return ConfirmControl != null && ConfirmControl.Enabled();
		}
		
		public void SetConfirmEnabled(bool theEnabled)
		{
			if (ConfirmControl != null)
				ConfirmControl.SetEnabled(theEnabled);
		}
		
		public bool IsConfirmed()
		{
			return Confirmed;
		}
		
		public override string GetFormSubtype()
		{
			return "Profile Form";
		}
		
		public override void Dispose()
		{
			base.Dispose();
			PlayerNameControl = null;
			OptionOneControl = null;
			OptionTwoControl = null;
			OptionThreeControl = null;
			OptionFourControl = null;
			SubmitControl = null;
			ConfirmControl = null;
		}
		
		public override void Expose()
		{
			base.Expose();
			SetSelectedOption(Difficulty.Easy);
		}
		
		public override ICopyable Copy(ICopyable theNode)
		{
			return base.Copy(theNode);
		}
		
		public override ICopyable Clone()
		{
			return new ProfileForm().Copy(this);
		}
		
		/// <summary>
		/// The name box gets the key handler as soon as it is wired. Option boxes and buttons are
		/// only stored; later methods assume all of them exist.
		/// </summary>
		protected override void WireChildEvents(Widget theControl)
		{
			base.WireChildEvents(theControl);
			string name = theControl.GetKey();
			if (name == "PlayerNameTextBox")
			{
				PlayerNameControl = theControl as TextBox;
				if (PlayerNameControl != null)
					PlayerNameControl.EditEvent += OnPlayerNameKeyPress;
			}
			else if (name == "NewMaleToggle")
				OptionOneControl = theControl as CheckBox;
			else if (name == "NewFemaleToggle")
				OptionTwoControl = theControl as CheckBox;
			else if (name == "NewDefaultProfileToggle")
				OptionThreeControl = theControl as CheckBox;
			else if (name == "FacebookToggle")
				OptionFourControl = theControl as CheckBox;
			else if (name == StringTable.Get(57216))
				SubmitControl = theControl as ButtonControl;
			else if (name == "OKButton")
				ConfirmControl = theControl as ButtonControl;
		}
		
		/// <summary>
		/// UpdateSubmitState and ApplySelectedOption use the option boxes, the name box and the
		/// submit button without null checks, so every one must have been wired before this runs.
		/// Calling ApplySelectedOption after UpdateSubmitState means the submit state is worked out
		/// from the boxes as they stood before they were reset.
		/// </summary>
		public override void OnAttached()
		{
			base.OnAttached();
			UpdateSubmitState();
			ApplySelectedOption();
		}
		
		public override void OnDetached()
		{
			base.OnDetached();
		}
		
		protected override void OnUpdate(float theDelta)
		{
			base.OnUpdate(theDelta);
		}
		
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
		}
		
		/// <summary>
		/// Clicked alone counts. The two keys set Confirmed to true or false before closing, so
		/// callers read the result through IsConfirmed afterwards.
		/// </summary>
		protected override void OnChildClicked(ButtonControl control, ButtonEventKind kind, DragArgs args)
		{
			base.OnChildClicked(control, kind, args);
			if (kind != ButtonEventKind.Clicked)
				return;
			string name = control.GetKey();
			if (name == StringTable.Get(57264))
			{
				Confirmed = true;
				WindowManager.Instance.CloseWindow(StringTable.Get(57312));
			}
			else if (name == StringTable.Get(57284))
			{
				Confirmed = false;
				WindowManager.Instance.CloseWindow(StringTable.Get(57338));
			}
		}
		
		/// <summary>
		/// Any checkbox that reports a change is forced back to checked, so clicking a checked box
		/// cannot clear it. Each option branch then unchecks the other three, so exactly one option
		/// stays checked. Example: clicking the second box leaves it checked and unchecks the
		/// first, third and fourth, and SyncSelectedOption then gives Hard.
		/// </summary>
		protected override void OnChildTimeline(CheckBox control, ControlEventKind kind)
		{
			base.OnChildTimeline(control, kind);
			if (kind == ControlEventKind.Changed)
			{
				control.SetChecked(true);
				if (control == OptionOneControl)
				{
					OptionTwoControl.SetChecked(!OptionOneControl.IsChecked());
					OptionThreeControl.SetChecked(!OptionOneControl.IsChecked());
					OptionFourControl.SetChecked(!OptionOneControl.IsChecked());
					SyncSelectedOption();
				}
				if (control == OptionTwoControl)
				{
					OptionOneControl.SetChecked(!OptionTwoControl.IsChecked());
					OptionThreeControl.SetChecked(!OptionTwoControl.IsChecked());
					OptionFourControl.SetChecked(!OptionTwoControl.IsChecked());
					SyncSelectedOption();
				}
				if (control == OptionThreeControl)
				{
					OptionOneControl.SetChecked(!OptionThreeControl.IsChecked());
					OptionTwoControl.SetChecked(!OptionThreeControl.IsChecked());
					OptionFourControl.SetChecked(!OptionThreeControl.IsChecked());
					SyncSelectedOption();
				}
				if (control == OptionFourControl)
				{
					OptionOneControl.SetChecked(!OptionFourControl.IsChecked());
					OptionTwoControl.SetChecked(!OptionFourControl.IsChecked());
					OptionThreeControl.SetChecked(!OptionFourControl.IsChecked());
					SyncSelectedOption();
				}
				UpdateSubmitState();
			}
		}
		
		protected override void OnChildEnter(Slider theSlider, PropertyEventKind kind)
		{
			base.OnChildEnter(theSlider, kind);
		}
		
		/// <summary>
		/// The first pointer-down on the name box empties it once. Later presses keep the text
		/// because FirstEdit is then false.
		/// </summary>
		protected override void HandleChildStateChange(Widget theControl, PointerEventKind theKey, ShapeState theState)
		{
			base.HandleChildStateChange(theControl, theKey, theState);
			if (theKey == PointerEventKind.Down && theControl == PlayerNameControl && FirstEdit)
			{
				FirstEdit = false;
				PlayerNameControl.Text = string.Empty;
			}
		}
		
		public override string GetAttributeName(int theAttributeIndex)
		{
			if (theAttributeIndex >= (int)ProfileAttribute.GameInfo && theAttributeIndex < (int)ProfileAttribute.EnumCount)
				return s_AttributeNames.GetName(theAttributeIndex - (int)ProfileAttribute.GameInfo);
			return base.GetAttributeName(theAttributeIndex);
		}
		
		public override int GetAttributeCount()
		{
			return (int)ProfileAttribute.EnumCount;
		}
		
		public override bool SetAttribute(int theAttributeIndex, AttributeReader theAttribute)
		{
			ProfileAttribute attr = (ProfileAttribute)theAttributeIndex;
			if (attr == ProfileAttribute.GameInfo)
				return true;
			return base.SetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool GetAttribute(int theAttributeIndex, AttributeWriter theAttribute)
		{
			ProfileAttribute attr = (ProfileAttribute)theAttributeIndex;
			if (attr == ProfileAttribute.GameInfo)
				return true;
			return base.GetAttribute(theAttributeIndex, theAttribute);
		}
		
		public override bool IsDefaultAttribute(int theAttributeIndex)
		{
			ProfileAttribute attr = (ProfileAttribute)theAttributeIndex;
			if (attr == ProfileAttribute.GameInfo)
				return true;
			return base.IsDefaultAttribute(theAttributeIndex);
		}
		
		/// <summary>
		/// Changed re-evaluates the submit button. CharInput sets handled to false for characters
		/// that are not letters, digits or whitespace, and for any character once the text is
		/// already longer than 32 characters, e.g. at 33 characters.
		/// </summary>
		protected void OnPlayerNameKeyPress(TextBox theBox, TextEventKind theKind, TextEventArgs theArgs)
		{
			switch (theKind)
			{
				case TextEventKind.Changed:
					UpdateSubmitState();
					break;
				case TextEventKind.CharInput:
					if ((!char.IsLetterOrDigit(theArgs.character) && !char.IsWhiteSpace(theArgs.character)) || theBox.Text.Length > 32)
						theArgs.handled = false;
					break;
			}
		}
		
		/// <summary>
		/// Submit is enabled only with a non-empty name and the first, second or third option
		/// checked. The fourth option alone does not enable it.
		/// </summary>
		protected void UpdateSubmitState()
		{
			bool isValid = !string.IsNullOrEmpty(PlayerNameControl.Text);
			isValid = isValid && (OptionOneControl.IsChecked() || OptionThreeControl.IsChecked() || OptionTwoControl.IsChecked());
			SubmitControl.SetEnabled(isValid);
		}
		
		/// <summary>
		/// The first checked box in order one, two, three, four decides: Easy, Hard, Normal,
		/// Expert. With none checked the value falls back to Easy.
		/// </summary>
		protected void SyncSelectedOption()
		{
			if (OptionOneControl.IsChecked())
			{
				SelectedOption = Difficulty.Easy;
				return;
			}
			if (OptionTwoControl.IsChecked())
			{
				SelectedOption = Difficulty.Hard;
				return;
			}
			if (OptionThreeControl.IsChecked())
			{
				SelectedOption = Difficulty.Normal;
				return;
			}
			if (OptionFourControl.IsChecked())
			{
				SelectedOption = Difficulty.Expert;
				return;
			}
			SelectedOption = Difficulty.Easy;
		}
		
		/// <summary>
		/// Clears all four boxes and then checks the one matching the stored value, the reverse of
		/// SyncSelectedOption. A Difficulty outside the four cases leaves every box unchecked.
		/// </summary>
		protected void ApplySelectedOption()
		{
			OptionOneControl.SetChecked(false);
			OptionTwoControl.SetChecked(false);
			OptionThreeControl.SetChecked(false);
			OptionFourControl.SetChecked(false);
			switch (GetSelectedOption())
			{
				case Difficulty.Easy:
					OptionOneControl.SetChecked(true);
					break;
				case Difficulty.Hard:
					OptionTwoControl.SetChecked(true);
					break;
				case Difficulty.Normal:
					OptionThreeControl.SetChecked(true);
					break;
				case Difficulty.Expert:
					OptionFourControl.SetChecked(true);
					break;
			}
		}
	}
}
