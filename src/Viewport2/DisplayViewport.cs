/*
 * Keeps the requested display settings, pushes them to a display module, and works out the canvas
 * rectangle and the scale that map screen points onto current-size coordinates. Setters only store
 * a changed value and mark a dirty bit: 1 size, 2 screen size, 4 quality, 8 keep aspect, 16
 * fullscreen. Refresh, which Update calls, reads back module state that was not changed locally,
 * applies the resolution, refits the canvas, raises Changed for each dirty kind, and then clears
 * all bits. One shared instance is exposed as Instance, and the constructor is protected.
 */
using Geometry;
using Data2;
using Geometry4;

namespace Viewport2
{
    public class DisplayViewport
    {
        public Display.IDisplayModule Module
        {
            get
            {
                return ActiveModule;
            }
        }

        protected Display.IDisplayModule ActiveModule;

        /// <summary>
        /// Set only by Refresh, from FullscreenSize or WindowSize depending on Fullscreen.
        /// </summary>
        protected Size CurrentSize;

		protected Size WindowSize = new Size(800, 600);

		protected Size FullscreenSize = new Size(1280, 720);

        /// <summary>
        /// Holds the screen size last read from the module through GetScreenSize; the canvas is
        /// fitted inside it.
        /// </summary>
        protected ScreenSize ScaleMode = ScreenSize.Zero;

        /// <summary>
        /// Mirrors the module's GetFullScreenMode unless it was changed locally since the last
        /// Refresh.
        /// </summary>
        protected ControlScheme Quality;

        protected bool KeepAspect;

        protected bool Fullscreen;

        protected Rect2 Canvas = Rect2.Empty;

        /// <summary>
        /// Current-size units per canvas pixel, set by ApplyCanvasFit.
        /// </summary>
        protected float ScaleX = 1;

        protected float ScaleY = 1;

        /// <summary>
        /// Bits accumulate through MarkDirty until Refresh clears them all.
        /// </summary>
        protected uint DirtyFlags;

        protected ViewportChangedHandler ChangedHandlers;


        protected DisplayViewport()
        {
        }


		public Size GetCurrentSize()
        {
            return CurrentSize;
        }

		public Size GetWindowSize()
        {
            return WindowSize;
        }

		public void SetWindowSize(Size value)
        {
            // Setting an equal value marks nothing, so Refresh raises no event for it.
            if (WindowSize != value)
            {
                WindowSize = value;

                MarkDirty(1);
            }
        }

		public Size GetFullscreenSize()
        {
            return FullscreenSize;
        }

		public void SetFullscreenSize(Size value)
        {
            if (FullscreenSize != value)
            {
                FullscreenSize = value;

                MarkDirty(1);
            }
        }

		public ScreenSize GetScaleMode()
        {
            return ScaleMode;
        }

		private void SetScaleMode(ScreenSize value)
        {
            if (ScaleMode != value)
            {
                ScaleMode = value;

                MarkDirty(2);
            }
        }

		public ControlScheme GetQuality()
        {
            return Quality;
        }

		public void SetQuality(ControlScheme value)
        {
            if (Quality != value)
            {
                Quality = value;

                MarkDirty(4);
            }
        }

		public bool GetKeepAspect()
        {
            return KeepAspect;
        }

		public void SetKeepAspect(bool value)
        {
            if (KeepAspect != value)
            {
                KeepAspect = value;

                MarkDirty(8);
            }
        }

		public bool GetFullscreen()
        {
            return Fullscreen;
        }

		public void SetFullscreen(bool value)
        {
            if (Fullscreen != value)
            {
                Fullscreen = value;

                MarkDirty(16);
            }
        }

		public Rect2 GetCanvas()
        {
            return Canvas;
        }

        /// <summary>
        /// 画面变化时发生。
        /// </summary>
        public event ViewportChangedHandler Changed
        {
            add
            {
                // Removing the handler first keeps it from being registered twice.
                ChangedHandlers -= value;
                ChangedHandlers += value;
            }

            remove
            {
                ChangedHandlers -= value;
            }
        }

		public void MarkDirty(uint flags)
        {
            DirtyFlags |= flags;
        }

		public bool IsDirty(uint flags)
        {
            return ((DirtyFlags & flags) != 0);
        }

        /// <summary>
        /// Sets the module.
        /// </summary>
		public void SetModule(Display.IDisplayModule module)
        {
            ActiveModule = module;
        }

		public void Update(float deltaTime)
        {
            Refresh();
        }

        public void Refresh()
        {
            if (ActiveModule != null)
            {
                // Module values are pulled only when the matching bit is clear, so a local change
                // made before this Refresh wins over the module.
                if (!IsDirty(4) && Quality != ActiveModule.GetFullScreenMode())
                {
                    SetQuality(ActiveModule.GetFullScreenMode());
                }

                if (!IsDirty(2) && ScaleMode != ActiveModule.GetScreenSize())
                {
                    SetScaleMode(ActiveModule.GetScreenSize());
                }
            }

            // The resolution is reapplied for size, quality, keep-aspect or fullscreen changes,
            // but not for a screen-size change alone.
            if (IsDirty(0x10) || IsDirty(8) || IsDirty(4) || IsDirty(1))
            {
                Size size = this.Fullscreen ? this.FullscreenSize : this.WindowSize;
                if (size != this.CurrentSize)
                {
                    this.CurrentSize = size;

                    // When the chosen size differs, bit 1 is set, so the Size event below fires
                    // even if only Fullscreen changed.
                    this.MarkDirty(1);
                }

                if (this.ActiveModule != null)
                {
                    this.ActiveModule.ApplyResolution((ScreenSize)this.CurrentSize, this.Quality, this.KeepAspect, this.Fullscreen);

                    // The module's resulting screen size is read back, which sets bit 2 when it
                    // changed.
                    this.SetScaleMode(this.ActiveModule.GetScreenSize());
                }
            }

            if (IsDirty(0x10) || IsDirty(8) || IsDirty(4) || IsDirty(2) || IsDirty(1))
            {
                ApplyCanvasFit();
            }

            // Events fire in a fixed order: screen size, size, quality, keep aspect, fullscreen.
            if (IsDirty(2) && ChangedHandlers != null)
            {
                ChangedHandlers(this, ViewportChange.ScaleMode);
            }

            if (IsDirty(1) && ChangedHandlers != null)
            {
                ChangedHandlers(this, ViewportChange.Size);
            }

            if (IsDirty(4) && ChangedHandlers != null)
            {
                ChangedHandlers(this, ViewportChange.Quality);
            }

            if (IsDirty(8) && ChangedHandlers != null)
            {
                ChangedHandlers(this, ViewportChange.KeepAspect);
            }

            if (IsDirty(16) && ChangedHandlers != null)
            {
                ChangedHandlers(this, ViewportChange.Fullscreen);
            }

            // Bits are cleared after the events, so a setter called from a handler marks a bit
            // that is also cleared here.
            DirtyFlags = 0;
        }

		protected void ApplyCanvasFit()
        {
            if (KeepAspect)
            {
                Size fitted = Size.Zero;

                // The canvas is the part of the screen, in screen pixels, that shows the current
                // size. When the screen ratio is at least the size's ratio, its height is the
                // screen's; otherwise its width is. For example, an 800x600 size on a 1280x720
                // screen: 1.78 is at least 1.33, so height is 720 and width is 800*720/600 = 960,
                // centred at x = 160.
                float screenRatio = (float)(GetScaleMode().X / (float)GetScaleMode().Y);
                float sizeRatio = (float)(CurrentSize.X / (float)CurrentSize.Y);

                if (screenRatio >= sizeRatio)
                {
                    fitted.Y = GetScaleMode().Y;
                    fitted.X = CurrentSize.X * GetScaleMode().Y / CurrentSize.Y;
                }
                else
                {
                    fitted.X = GetScaleMode().X;
                    fitted.Y = CurrentSize.Y * GetScaleMode().X / CurrentSize.X;
                }

                Canvas.Assign((GetScaleMode().X - fitted.X) / 2, (GetScaleMode().Y - fitted.Y) / 2, fitted.X, fitted.Y);
            }
            else
            {
                // Without KeepAspect the canvas fills the whole screen from the origin.
                Canvas.Assign(Point.Zero, (Size)GetScaleMode());
            }

            // In the example above, ScaleX is 800/960 and ScaleY is 600/720, both about 0.833.
            ScaleX = (float)(CurrentSize.X) / (float)(Canvas.GetWidth());
            ScaleY = (float)(CurrentSize.Y) / (float)(Canvas.GetHeight());
        }

		public Point ToCanvasPoint(Point point)
        {
            Point result = Point.Zero;

            // The canvas origin is subtracted, the result scaled, then truncated to int: screen
            // point (640, 360) in the example becomes about (400, 300) before truncation. Points
            // left of or above the canvas give negative results.
            result.X = (int)((point.X - this.Canvas.Min.X) * this.ScaleX);
            result.Y = (int)((point.Y - this.Canvas.Min.Y) * this.ScaleY);

            return result;
        }

        /// <summary>
        /// Shared instance, since the constructor is protected.
        /// </summary>
        public static readonly DisplayViewport Instance = new DisplayViewport();

    }
}
