/*
 * Drives automated playback of the UI by steering the pointer and clicking. While playing, each
 * Advance call does at most one step: it waits while a move routine runs, or else runs the next
 * pending action. Only when the queue is empty does it inspect the topmost visible window for new
 * work. Queuing a move adds two actions: one starts a MoveRoutine and records it as activeRoutine,
 * the other sends the press, release or click. Advance pauses until OnRoutineFinished clears
 * activeRoutine, so the click lands only after the pointer arrives.
 */
using System;
using System.Collections.Generic;
using App.Drawing;
using App.Widgets;
using App.Windows;
using Components;
using Forms;
using GameHost;
using Geometry;
using Input;
using db;
namespace Camera.Motion {
	public class CameraDirector
	{
		protected bool isPlaying;
		protected ScheduledTask activeRoutine;
		/// <summary>
		/// Actions run head first, one per Advance call, and each receives the director as its
		/// argument.
		/// </summary>
		protected LinkedList<Action<object>> pendingActions;
		protected bool autoAdvance;
		/// <summary>
		/// Passed to MoveRoutine as the move's duration. At 1, a move completes once the routine's
		/// accumulated deltaTime reaches 1.
		/// </summary>
		protected float playbackSpeed;
		public static readonly CameraDirector Instance;
		
		protected CameraDirector() {
			pendingActions = new LinkedList<Action<object>>();
			autoAdvance = true;
			playbackSpeed = 1f;
		}
		
		public bool IsPlay
		{
			get
			{
				return isPlaying;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetAutoAdvance()
		{
			return autoAdvance;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetAutoAdvance(bool value)
		{
			autoAdvance = value;
		}
		
		public void BeginPlayback()
		{
			isPlaying = true;
		}
		
		public void StopPlayback()
		{
			isPlaying = false;
		}
		
		public void Advance(float deltaTime)
		{
			if (!isPlaying) {
                return;
            }
            if (this.activeRoutine != null) {
                return;
            }
            if (this.pendingActions.Count > 0) {
                // The action runs before it is removed, so if it throws, it stays at the head and
                // runs again on the next call.
                this.pendingActions.First.Value(this);
                this.pendingActions.RemoveFirst();
                return;
            }
            // Reached only when playing, not moving and nothing is queued. If it queues nothing,
            // it runs again on every later Advance.
            this.DetectActiveTarget();
		}
		
		protected void OnRoutineFinished(ScheduledTask task, UpdateResult result)
		{
			// Only a Completed result for the task currently recorded releases the pause. Any
			// other result, or a stale task, leaves activeRoutine set, and Advance keeps waiting.
			if (result == UpdateResult.Completed && this.activeRoutine == task) {
                this.activeRoutine.Finished -= new CompletionHandler(this.OnRoutineFinished);
                this.activeRoutine = null;
            }
		}
		
		/// <summary>
		/// Sends every character, control characters included, straight to ModuleHost.Instance.
		/// </summary>
		public void TypeText(string text)
		{
			char ch;
            string characters = text;
            for (int i = 0; i < characters.Length; i++) {
                ch = characters[i];
                ModuleHost.Instance.RaiseCharacterTyped(ch);
            }
		}
		
		/// <summary>
		/// A click sends, in one call, the same sequence InputForwarder produces for a single mouse
		/// click: press, release, then the press-count event with count 1. Modes without a case do
		/// nothing.
		/// </summary>
		protected void ApplyCursorAction(Point point, PlaybackMode mode)
		{
			PlaybackMode selected = mode;
			switch (selected)
			{
				default:
				return;
				case PlaybackMode.Press:
					ModuleHost.Instance.RaiseObjectEntered(PointerEvent.Mouse0, point);
					return;
				case PlaybackMode.Release:
					ModuleHost.Instance.RaiseObjectExited(PointerEvent.Mouse0, point);
					return;
				case PlaybackMode.Click:
					ModuleHost.Instance.RaiseObjectEntered(PointerEvent.Mouse0, point);
					ModuleHost.Instance.RaiseObjectExited(PointerEvent.Mouse0, point);
					ModuleHost.Instance.RaiseObjectMoved(PointerEvent.Mouse0, point, 1);
					return;
			}
		}
		
		public void DetectActiveTarget()
		{
			// This typing runs on every call that reaches here while the setup reports not active,
			// before any window is examined.
			GameSetup setup = GameSetup.GetInstance();
			if (setup != null && !setup.ReadActive()) {
                this.TypeText(StringTable.Get(50714));
            }
            // The control to click is chosen by the form type of the last visible window, and
            // named controls are looked up by string-table names. A QueueMove that returns false
            // queues nothing, so the search repeats on the next Advance.
            PageModule window = WindowManager.Instance.GetLastVisibleWindow();
            bool hasWindow = window != null;
            if (hasWindow) {
                bool isMainScreen = window.Form is MainGameScreen;
                if (isMainScreen) {
                    Widget container = window.FindNode<Widget>(StringTable.Get(50734));
                    bool hasContainer = container != null;
                    if (hasContainer) {
                        ButtonControl button = container.FindDescendantByName<ButtonControl>(StringTable.Get(50746));
                        bool hasButton = button != null;
                        if (hasButton) {
                            bool isEnabled = button.EffectiveEnabled();
                            if (isEnabled) {
                                this.QueueMove((Widget) button, PlaybackMode.Click);
                            } else {
                                this.TypeText(StringTable.Get(50774));
                            }
                        }
                    }
                } else if (window.Form is CoreDialogForm) {
                    this.QueueMove((Widget) window.FindFirstNode<ButtonControl>(), PlaybackMode.Click);
                } else if (window.Form is SkipPanel) {
                    this.TypeText(StringTable.Get(50796));
                    this.QueueMove((Widget) window.FindFirstNode<ButtonControl>(), PlaybackMode.Click);
                } else if (window.Form is HoCompleteForm) {
                    SceneWidget sceneWidget = window.FindFirstNode<SceneWidget>();
                    bool hasScene = sceneWidget != null;
                    if (hasScene) {
                        // The scene's button is handled as a SceneObject, so the click point is
                        // sampled inside its world outline rather than at a widget center.
                        this.QueueMove((SceneObject) sceneWidget.Scene.Root.FindDescendantOfType<ButtonWidget>(), PlaybackMode.Click);
                    }
                } else if (window.Form is GameMenuForm) {
                    this.QueueMove((Widget) window.FindNode<ButtonControl>(StringTable.Get(50816)), PlaybackMode.Click);
                } else if (window.Form is JournalForm) {
                    this.QueueMove((Widget) window.FindNode<ButtonControl>(StringTable.Get(50844)), PlaybackMode.Click);
                } else if (window.Form is MapScreen) {
                    Widget confirm = window.FindNode<Widget>(StringTable.Get(50870));
                    bool confirmVisible = confirm != null && confirm.WorldVisible && confirm.Enabled();
                    if (confirmVisible) {
                        // Aiming at the bounds center skips the widget overload's checks. This
                        // branch checks WorldVisible and Enabled() itself and does not test
                        // click-through.
                        this.QueueMove((Vector22) confirm.AbsoluteBounds().GetCenter(), PlaybackMode.Click);
                    } else {
                        this.QueueMove((Widget) window.FindNode<ButtonControl>(StringTable.Get(50882)), PlaybackMode.Click);
                        this.autoAdvance = false;
                    }
                } else if (window.Form is TutorialForm) {
                    this.QueueMove((Widget) window.FindNode<CheckBox>(StringTable.Get(50908)), PlaybackMode.Click);
                } else if (window.Form is ObjectiveDialog) {
                    this.QueueMove((Widget) window.FindFirstNode<ButtonControl>(), PlaybackMode.Click);
                } else {
                    this.QueueMove((Widget) window.FindFirstNode<ButtonControl>(), PlaybackMode.Click);
                }
            }
		}
		
		/// <summary>
		/// Always returns true. The position and mode are captured in a MoveState, whose two
		/// actions are appended to the tail, so they run after anything already queued.
		/// </summary>
		public bool QueueMove(Vector22 position, PlaybackMode mode)
		{
			CameraDirector.MoveState state = new CameraDirector.MoveState();
			state.thePosition = position;
			state.theAction = mode;
			state.owner = this;
			this.pendingActions.AddLast(new Action<object>(state.StartMove));
			this.pendingActions.AddLast(new Action<object>(state.ApplyAction));
			return true;
		}
		
		public bool QueueMove(Widget widget, PlaybackMode mode)
		{
			// Disabled, hidden or click-through widgets are skipped and false is returned.
			if (widget == null || !widget.EffectiveEnabled() || !widget.WorldVisible || widget.IsClickThrough()) {
                return false;
            }
            return this.QueueMove((Vector22) widget.AbsoluteBounds().GetCenter(), mode);
		}
		
		public bool QueueMove(SceneObject sceneObject, PlaybackMode mode)
		{
			if (sceneObject == null) {
                return false;
            }
            PointList outline = this.BuildTransform(sceneObject);
            if (outline == null) {
                return false;
            }
            Bounds bounds = outline.Bounds();
            Vector22 target = bounds.GetCenter();
            // With at least three outline points and non-empty bounds, random points in the
            // bounding box are drawn until the object accepts one. Each draw takes a random point
            // on the left edge and one on the right edge, then a random blend of the two.
            // Otherwise the bounds center is used unchecked.
            bool sampleInside = outline.Count >= 3 && !bounds.IsEmpty();
            if (sampleInside) {
                do {
                    Vector22 left = Vector22.Lerp(bounds.GetTopLeft(), bounds.GetBottomLeft(), RandomUtil.NextFloatBetween(0f, 1f));
                    Vector22 right = Vector22.Lerp(bounds.GetTopRight(), bounds.GetMax(), RandomUtil.NextFloatBetween(0f, 1f));
                    target = Vector22.Lerp(left, right, RandomUtil.NextFloatBetween(0f, 1f));
                } while (!sceneObject.AcceptsPoint(target));
            }
            return this.QueueMove(target, mode);
		}
		
		/// <summary>
		/// Returns null for objects that are not ICornerPoints. With zero corners, the object's
		/// bounds serve as the outline. Either way, the points are multiplied by GetWorldPosition()
		/// before being returned.
		/// </summary>
		public PointList BuildTransform(SceneObject sceneObject)
		{
			ICornerPoints corners = sceneObject as ICornerPoints;
            if (corners == null) {
                return null;
            }
            int cornerCount = corners.GetCount();
            PointList points = new PointList();
            if (cornerCount != 0) {
                points.Resize(cornerCount);
                for (int i = 0; i < cornerCount; i++) {
                    points[i] = corners.GetElementAt(i);
                }
            } else {
                points.CopyFrom(sceneObject.GetBounds());
            }
            return sceneObject.GetWorldPosition() * points;
		}
		
		static CameraDirector() {
			Instance = new CameraDirector();
		}
		
	/// <summary>
	/// Holds one queued move's target and mode. StartMove and ApplyAction are its two queued steps,
	/// and they work on owner's state, not on their argument.
	/// </summary>
	private sealed class MoveState
	{
		public CameraDirector owner;
		public Vector22 thePosition;
		public PlaybackMode theAction;
		
		public MoveState() {
		}
		
		public void StartMove(object theData)
		{
			// A null routine leaves activeRoutine null, so Advance goes straight on to ApplyAction
			// at its next call.
			this.owner.activeRoutine = MoveRoutine.Create(this.thePosition, this.owner.playbackSpeed);
            if (this.owner.activeRoutine != null) {
                this.owner.activeRoutine.Start();
                this.owner.activeRoutine.Finished += new CompletionHandler(this.owner.OnRoutineFinished);
            }
		}
		
		public void ApplyAction(object theData)
		{
			this.owner.ApplyCursorAction((Point) this.thePosition, this.theAction);
		}
	}
	}
}
