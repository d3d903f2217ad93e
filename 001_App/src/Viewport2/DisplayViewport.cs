using Geometry;
using Data2;

namespace Viewport2
{
    /// <summary>
    /// Tracks window and fullscreen sizes, derives the canvas and scale factors from them, and
    /// raises Changed once per dirty aspect on each Refresh.
    /// </summary>
    public class DisplayViewport
    {
        public ViewportModule Module
        {
            get
            {
                return ActiveModule;
            }
        }

        protected ViewportModule ActiveModule;

        protected Size CurrentSize;

		protected Size WindowSize = new Size(800, 600);

		protected Size FullscreenSize = new Size(1280, 720);

        protected ScreenSize ScaleMode = ScreenSize.eqw;

        protected ViewportQuality Quality;

        protected bool KeepAspect;

        protected bool Fullscreen;

        protected Rect2 Canvas = Rect2.ijm;

        protected float ScaleX = 1;

        protected float ScaleY = 1;

        /// <summary>
        /// Bit flags: 1 size, 2 scale mode, 4 quality, 8 keep aspect, 16 fullscreen.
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

		public ViewportQuality GetQuality()
        {
            return Quality;
        }

		public void SetQuality(ViewportQuality value)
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
                // Removing before adding keeps one handler from being registered twice, so it runs
                // once per notice.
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
		public void SetModule(ViewportModule module)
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
                // A quality or scale mode set locally since the last refresh is kept; the module's
                // value is taken only when nothing changed here.
                if (!IsDirty(4) && Quality != ActiveModule.__na65417dfc071a15dd399670e())
                {
                    SetQuality(ActiveModule.__na65417dfc071a15dd399670e());
                }

                if (!IsDirty(2) && ScaleMode != ActiveModule.__n60253081f3c30da9f97c39cb())
                {
                    SetScaleMode(ActiveModule.__n60253081f3c30da9f97c39cb());
                }
            }

            if (IsDirty(0x10) || IsDirty(8) || IsDirty(4) || IsDirty(1))
            {
                // When the chosen size differs from the current one, the size flag is raised so
                // listeners hear of it even if only fullscreen toggled.
                Size size = this.Fullscreen ? this.FullscreenSize : this.WindowSize;
                if (size != this.CurrentSize)
                {
                    this.CurrentSize = size;

                    this.MarkDirty(1);
                }

                if (this.ActiveModule != null)
                {
                    this.ActiveModule.__nc75bda0af7ecfcbf0c202197((ScreenSize)this.CurrentSize, this.Quality, this.KeepAspect, this.Fullscreen);

                    // The module is given the new settings first, and only then is its scale mode
                    // read back, since that reading may depend on what was just applied.
                    this.SetScaleMode(this.ActiveModule.__n60253081f3c30da9f97c39cb());
                }
            }

            if (IsDirty(0x10) || IsDirty(8) || IsDirty(4) || IsDirty(2) || IsDirty(1))
            {
                // The canvas is fitted only after the size and scale mode are settled in the steps
                // above.
                ApplyCanvasFit();
            }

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

            // Flags are cleared only after every notice has gone out, so a handler reading IsDirty
            // still sees the changes of this pass.
            DirtyFlags = 0;
        }

		protected void ApplyCanvasFit()
        {
            if (KeepAspect)
            {
                Size fitted = Size.ips;

                // When the design ratio is at least the window ratio, height matches the design;
                // otherwise width does. For example, a 1280x720 design in an 800x600 window: 1.78
                // is at least 1.33, so height is 720 and width is 800*720/600 = 960, centred at x
                // = 160.
                float screenRatio = (float)(GetScaleMode().equ / (float)GetScaleMode().eqv);
                float sizeRatio = (float)(CurrentSize.ipq / (float)CurrentSize.ipr);

                if (screenRatio >= sizeRatio)
                {
                    fitted.ipr = GetScaleMode().eqv;
                    fitted.ipq = CurrentSize.ipq * GetScaleMode().eqv / CurrentSize.ipr;
                }
                else
                {
                    fitted.ipq = GetScaleMode().equ;
                    fitted.ipr = CurrentSize.ipr * GetScaleMode().equ / CurrentSize.ipq;
                }

                Canvas.iko((GetScaleMode().equ - fitted.ipq) / 2, (GetScaleMode().eqv - fitted.ipr) / 2, fitted.ipq, fitted.ipr);
            }
            else
            {
                Canvas.iko(Point.iqw, (Size)GetScaleMode());
            }

            // Scale maps canvas units to window pixels; a zero-width or zero-height canvas would
            // divide by zero.
            ScaleX = (float)(CurrentSize.ipq) / (float)(Canvas.ikf());
            ScaleY = (float)(CurrentSize.ipr) / (float)(Canvas.ikh());
        }

		public Point ToCanvasPoint(Point point)
        {
            Point result = Point.iqw;

            // The canvas origin is subtracted first and the result truncated toward zero.
            result.iqu = (int)((point.iqu - this.Canvas.ijk.iqu) * this.ScaleX);
            result.iqv = (int)((point.iqv - this.Canvas.ijk.iqv) * this.ScaleY);

            return result;
        }

        public static readonly DisplayViewport Instance = new DisplayViewport();

    }
}
