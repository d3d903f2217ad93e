/*
 * Runs one drag session at a time through a shared singleton. Show records the host, placement and
 * pointer start, builds the dragged image in Layout and reports Shown. ModuleHost pointer events
 * then move the image, ask the current drop target whether it accepts, and switch the forced
 * animation name between TargetText and DefaultText. The session ends through Hide, or on a
 * pointer exit that is either far from the start or not the first exit; such an exit counts as a
 * drop when the target accepts and as a cancel otherwise. Every report passes the single TipData
 * object, which BuildTipData refills before each call and the caller resets afterwards.
 */
using System;
using App.Animation;
using Components;
using Core2;
using Geometry;
using Geometry2;
using Input;

namespace Presentation
{
    /// <summary>
    /// Shows the drag tooltip under the pointer and reports to the source and drop targets.
    /// </summary>
    public class TooltipController
    {
        /// <summary>
        /// Compared with Point.Distance from StartPosition in OnPointerStopped.
        /// </summary>
        private const int MoveThreshold = 400;

        protected TooltipStateHandler StateCallback;
        protected IDragHost Owner;
        protected DropTarget Target;
        /// <summary>
        /// Set from the target's readiness; it decides between drop and cancel and picks the text
        /// ApplyText uses.
        /// </summary>
        protected bool TargetActive;
        protected IDragTarget Placement;
        protected bool IsShowing;
        /// <summary>
        /// Set after the first pointer exit, so a later exit ends the session even near the start.
        /// </summary>
        protected bool HasMoved;
        protected ClipRegion Layout;
        /// <summary>
        /// The hotspot: the image's start corner is set to the pointer position minus this offset,
        /// which keeps the hotspot under the pointer.
        /// </summary>
        protected Point LastPosition;
        protected string TargetText;
        protected string DefaultText;
        protected Point StartPosition;
        protected ViewState TipData;

        public static readonly TooltipController Instance = new TooltipController();

        protected TooltipController()
        {
            Layout = new ClipRegion();
            LastPosition = Point.Zero;
            TargetText = string.Empty;
            DefaultText = string.Empty;
            StartPosition = Point.Zero;
            TipData = new ViewState();
            // The singleton subscribes once when it is constructed; each handler returns early
            // while nothing is showing.
            ModuleHost.Instance.StateChanged += OnPointerMoved;
            ModuleHost.Instance.ObjectEntered += OnLayoutRefresh;
            ModuleHost.Instance.ObjectExited += OnPointerStopped;
        }

        ~TooltipController()
        {
            ModuleHost.Instance.StateChanged -= OnPointerMoved;
            ModuleHost.Instance.ObjectEntered -= OnLayoutRefresh;
            ModuleHost.Instance.ObjectExited -= OnPointerStopped;
        }

        public bool GetIsShowing()
        {
            return IsShowing;
        }

        public string GetTargetText()
        {
            return TargetText;
        }

        public void SetTargetText(string value)
        {
            TargetText = value;
        }

        public string GetDefaultText()
        {
            return DefaultText;
        }

        public void SetDefaultText(string value)
        {
            DefaultText = value;
        }

        public TooltipStateHandler GetStateCallback()
        {
            return StateCallback;
        }

        public void SetStateCallback(TooltipStateHandler value)
        {
            StateCallback = value;
        }

        public void SetTarget(DropTarget target)
        {
            // Does nothing unless a session is showing and the target differs by reference.
            if (IsShowing && !object.ReferenceEquals(Target, target))
            {
                if (Target != null)
                {
                    Target.OnDragLeave(BuildTipData());
                }
                TargetActive = false;
                Target = target;
                if (Target != null)
                {
                    Target.OnDragEnter(BuildTipData());
                    // Readiness is read from TipData after OnDragEnter, so the target signals
                    // acceptance through the data it was given.
                    TargetActive = TipData.GetIsReady();
                }
                ApplyText();
                TipData.ResetState();
            }
        }

        public void Render(ShapeRenderer renderer)
        {
            // Draws only while a session is showing and the layout has a valid viewport.
            if (IsShowing && Layout.GetViewport() != null && Layout.GetViewport().IsValid)
            {
                renderer.SetFill(BlendState.Default);
                renderer.SetStroke(DrawMode.Default);
                renderer.DrawItem(Layout);
            }
        }

        protected void OnLayoutRefresh(PointerEvent pointerEvent, Point position)
        {
            if (!IsShowing)
            {
                return;
            }
            // Keeps the image's start corner at the pointer position minus the hotspot.
            Layout.SetStartCorner(position - LastPosition);
        }

        protected void OnPointerStopped(PointerEvent pointerEvent, Point position)
        {
            if (!IsShowing)
            {
                return;
            }
            // With a start of (0,0) and an exit at (100,0), the distance of 100 is below 400 and
            // HasMoved is false, so the first exit only sets HasMoved and the next exit ends the
            // session.
            if (Point.Distance(StartPosition, position) > MoveThreshold || HasMoved)
            {
                if (TargetActive)
                {
                    DismissForTarget();
                }
                else
                {
                    DismissForSource();
                }
            }
            HasMoved = true;
        }

        protected void OnPointerMoved(Point position)
        {
            if (!IsShowing)
            {
                return;
            }
            Layout.SetStartCorner(position - LastPosition);
            if (Target != null)
            {
                // Each move asks the target again and refreshes the text, so acceptance is
                // rechecked at every position.
                Target.OnDragOver(BuildTipData());
                TargetActive = TipData.GetIsReady();
                ApplyText();
                TipData.ResetState();
            }
        }

        protected void OnRefreshText(object state)
        {
            ApplyText();
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture)
        {
            Rect2 frame = Rect2.Empty;
            Bounds bounds = Bounds.Empty;
            if (texture != null)
            {
                frame = texture.CellPixelBounds(0u);
                bounds = texture.CellBounds(0u);
            }
            // Defaults the hotspot to the centre of the texture's first cell measured from its
            // top-left, so a 64 by 32 cell gives (32,16); with no texture, the empty frame and
            // bounds are passed on.
            return Show(host, placement, texture, bounds, frame.GetSize(), frame.GetCenter() - frame.GetTopLeft());
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture, Point hotspot)
        {
            Rect2 frame = Rect2.Empty;
            Bounds bounds = Bounds.Empty;
            if (texture != null)
            {
                frame = texture.CellPixelBounds(0u);
                bounds = texture.CellBounds(0u);
            }
            return Show(host, placement, texture, bounds, frame.GetSize(), hotspot);
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture, Size size)
        {
            Bounds bounds = Bounds.Empty;
            if (texture != null)
            {
                bounds = texture.CellBounds(0u);
            }
            // The right shift halves each dimension and rounds down, so a size of 65 by 33 gives
            // (32,16).
            return Show(host, placement, texture, bounds, size, new Point(size.GetX() >> 1, size.GetY() >> 1));
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture, Bounds bounds)
        {
            Rect2 frame = Rect2.Empty;
            if (texture != null)
            {
                frame = texture.CellPixelBounds(0u);
            }
            return Show(host, placement, texture, bounds, frame.GetSize(), frame.GetCenter() - frame.GetTopLeft());
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture, Bounds bounds, Point hotspot)
        {
            Rect2 frame = Rect2.Empty;
            if (texture != null)
            {
                frame = texture.CellPixelBounds(0u);
            }
            return Show(host, placement, texture, bounds, frame.GetSize(), hotspot);
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture, Bounds bounds, Size size)
        {
            return Show(host, placement, texture, bounds, size, new Point(size.GetX() >> 1, size.GetY() >> 1));
        }

        public bool Show(IDragHost host, IDragTarget placement, Texture2 texture, Bounds bounds, Size size, Point hotspot)
        {
            // A second Show while a session is active is refused instead of replacing that
            // session.
            if (host == null || placement == null || IsShowing)
            {
                return false;
            }
            TargetActive = false;
            // A host that is also a DropTarget becomes the first target; otherwise Target stays
            // null until SetTarget is called.
            Target = host as DropTarget;
            Owner = host;
            Placement = placement;
            IsShowing = true;
            HasMoved = false;
            // LastPosition must hold the hotspot before LoadLayout runs, because LoadLayout
            // positions the image from it.
            LastPosition = hotspot;
            // The result is ignored, so with no texture the layout is reset and the session still
            // starts.
            LoadLayout(texture, bounds, size);
            StartPosition = ModuleHost.Instance.GetCurrentState();
            if (StateCallback != null)
            {
                StateCallback.Invoke(TooltipState.Shown, BuildTipData());
            }
            TipData.ResetState();
            // The text is applied later, when the scheduler calls OnRefreshText, not during Show.
            ActionScheduler.Instance.Schedule(this, new Action<object>(OnRefreshText));
            return true;
        }

        public bool Hide()
        {
            if (!IsShowing)
            {
                return false;
            }
            DismissForSource();
            return true;
        }

        protected bool DismissForTarget()
        {
            // Data is built before Placement is cleared, so receivers of Dropped still get the
            // placement as the current page, unlike in DismissForSource.
            ViewState data = BuildTipData();
            Placement = null;
            Layout.Reset();
            IsShowing = false;
            AnimationPlayer.Instance.SetForcedName(null);
            // Reports go out in this order: the state callback, then the owner, then the target's
            // drop and leave.
            if (StateCallback != null)
            {
                StateCallback.Invoke(TooltipState.Dropped, data);
            }
            if (Owner != null)
            {
                Owner.OnDropCompleted(data);
            }
            if (Target != null)
            {
                Target.OnDragDropped(data);
            }
            if (Target != null)
            {
                Target.OnDragLeave(data);
            }
            data.ResetState();
            return true;
        }

        protected bool DismissForSource()
        {
            // State is cleared first, so the data built below carries a null placement.
            Placement = null;
            Layout.Reset();
            IsShowing = false;
            AnimationPlayer.Instance.SetForcedName(null);
            ViewState data = BuildTipData();
            if (StateCallback != null)
            {
                StateCallback.Invoke(TooltipState.Cancelled, data);
            }
            if (Owner != null)
            {
                Owner.OnDragCancelled(data);
            }
            if (Target != null)
            {
                Target.OnDragLeave(data);
            }
            data.ResetState();
            return true;
        }

        protected bool LoadLayout(Texture2 texture, Bounds bounds, Size size)
        {
            // Without a texture the layout is emptied and false is returned.
            if (texture == null)
            {
                Layout.Reset();
                return false;
            }
            Layout.SetViewport(texture);
            Layout.SetBox(bounds);
            Layout.SetBlendMode(Color2.White);
            Layout.SetSize(size);
            Layout.SetStartCorner(ModuleHost.Instance.GetCurrentState() - LastPosition);
            return true;
        }

        protected void ApplyText()
        {
            if (Target != null && TargetActive)
            {
                AnimationPlayer.Instance.SetForcedName(TargetText);
                return;
            }
            AnimationPlayer.Instance.SetForcedName(DefaultText);
        }

        protected ViewState BuildTipData()
        {
            // The same TipData is reused for every call and reset after the receivers have run, so
            // a receiver that holds on to it shares it with later calls.
            TipData.ResetState();
            TipData.SetIsReady(TargetActive);
            TipData.SetCurrentPage(Placement);
            TipData.SetViewExtent(ModuleHost.Instance.GetCurrentState());
            TipData.SetNavigator(Owner);
            return TipData;
        }
    }
}
