/*
 * Implements three widgets and their helper types: a sprite-sheet animation player, a push button
 * and a check box with a text label. AnimationTrack runs a clock each update and turns the clock's
 * progress into a frame index across all rows and columns of its image. ButtonControl and CheckBox
 * follow the same path. Pointer, edit and drag callbacks mark the widget dirty. The next state
 * update then recomputes a visual state, which picks the image frame and, for the button, a tint
 * and a press offset. Each widget maps its own attribute names to indices after its base class's
 * range, so serialization can read, write and skip default values. DragArgs, LabelData and
 * SlotState are small reusable holders whose Reset puts back their constructed values.
 */
namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    /// <summary>animation control</summary>
    public class AnimationTrack : ImageWidget
    {
        public const string AnimationKey = "animation";
        /// <summary>sampling frequency</summary>
        protected float Speed;
        /// <summary>
        /// Raised by OnClockCompleted and set to null in Dispose, so nothing is raised after
        /// disposal.
        /// </summary>
        protected ViewClosedHandler FinishHandler;
        /// <summary>
        /// The clock that drives playback. OnUpdate advances it, and the TimeChanged and Stopped
        /// handlers that Expose hooks up turn it into frame changes and Finished events.
        /// </summary>
        protected Components.Fader Clock = new Components.Fader();

        public AnimationTrack()
        {
            // Default rate of 60. Play divides the frame count by this value to get the clock
            // duration, Expose restores the same value, and IsDefaultAttribute treats it as the
            // default.
            Speed = 60f;
        }

        /// <summary>
        /// the clock frequency. the default is 60hz.
        /// </summary>
        public float GetSpeed()
        {
            return Speed;
        }

        /// <summary>
        /// the clock frequency. the default is 60hz.
        /// </summary>
        public void SetSpeed(float a)
        {
            Speed = a;
        }

        /// <summary>is playing</summary>
        public bool IsPlay
        {
            get => Clock.GetIsPlaying();
        }

        /// <summary>the current animation time scale</summary>
        public float GetProgress()
        {
            // Maps the current frame onto 0..1 over the last frame index. For a 4x4 sheet there
            // are 16 frames, so frame 5 gives 5/15 ≈ 0.333 and frame 15 gives 1. With no image the
            // result is 0.
            if (imageSource != null && imageSource.HasImage())
            {
                return (float)frameIndex / (float)(imageSource.Rows() * imageSource.Columns() - 1u);
            }

            return 0f;
        }

        /// <summary>the current animation time scale</summary>
        public void SetProgress(float a)
        {
            // Clamps to 0..1 first, then maps back onto the frame range by truncation. With 16
            // frames, 0.5 gives 0.5*15 = 7.5, which becomes frame 7. An input of 1.2 is clamped to
            // 1 and gives frame 15. With no image source the frame is 0.
            float b = System.Math.Min(1f, a);
            b = System.Math.Max(0f, b);
            uint g = (uint)(imageSource != null ? (int)(uint)(b * (float)(imageSource.Rows() * imageSource.Columns() - 1u)) : 0);
            // The FrameIndex setter runs only when the frame actually changes.
            if (g != frameIndex)
            {
                FrameIndex = g;
            }
        }

        public event ViewClosedHandler Finished
        {
            add
            {
                // Removing the handler before adding it means a delegate added twice is still
                // called once per finish.
                FinishHandler -= value;
                FinishHandler += value;
            }

            remove => FinishHandler -= value;
        }

        public override string GetTypeName()
        {
            return db.StringTable.Get(42892);
        }

        public override void Dispose()
        {
            // Base disposal comes first, then the clock's. Clearing the handler afterwards makes
            // the null check in OnClockCompleted skip any later completion.
            base.Dispose();
            Clock.Dispose();
            FinishHandler = null;
        }

        public override void Expose()
        {
            base.Expose();
            // Clock events reach this widget only after Expose has run. Play before Expose still
            // starts the clock, but no frames or Finished events follow.
            Clock.TimeChanged += OnClockSampled;
            Clock.Stopped += OnClockCompleted;
            Speed = 60f;
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            if (a is AnimationTrack b)
            {
                // Only Speed is copied here. The clock's playing state is not copied, and
                // everything else comes from the base Copy.
                Speed = b.GetSpeed();
            }

            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            // Builds a fresh track and copies this one onto it. The result is whatever Copy
            // returns.
            return new AnimationTrack().Copy(this);
        }

        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
            // Advances the clock by the frame time after the base update. During playback this is
            // the only place that drives OnClockSampled.
            Clock.Update(a);
        }

        protected virtual void OnClockSampled(Components.Fader a)
        {
            if (imageSource != null && imageSource.HasImage())
            {
                // The frame is the frame count times the clock progress times 0.9999, truncated.
                // Scaling just under 1 keeps progress 1.0 inside the range: 16*1.0*0.9999 =
                // 15.9984, which gives frame 15. Progress 0.5 gives 7.9992, which gives frame 7,
                // and GetProgress then reports 7/15 ≈ 0.467 rather than 0.5.
                FrameIndex = (uint)((float)(imageSource.Rows() * imageSource.Columns()) * a.GetProgress() * 0.9999f);
            }
        }

        protected virtual void OnClockCompleted(Components.Fader a)
        {
            // Forwards the clock's Stopped notification as Finished, with this track as the
            // sender.
            if (FinishHandler != null)
            {
                FinishHandler(this);
            }
        }

        private static readonly Data2.AttributeNameTable attributeNames;

        public override int GetAttributeIndex(string a)
        {
            // The position of a name in the static table is offset by 16, so this class's
            // attributes follow the base class's indices.
            int b = attributeNames.IndexOf(a);
            if (b >= 0)
            {
                return b + 16;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // Only index 16 belongs to this class, which matches the total of 17 from
            // GetAttributeCount.
            if (a >= 16 && a < 17)
            {
                return attributeNames.GetName(a - 16);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 17;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            // The index is cast to AnimationAttribute. Only Frequency is handled here, read as a
            // single float into Speed, and every other index is passed to the base.
            AnimationAttribute g = (AnimationAttribute)a;
            if (g == AnimationAttribute.Frequency)
            {
                Speed = Serialization.ReaderExtensions.ReadSingle(b);
                return true;
            }

            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            AnimationAttribute g = (AnimationAttribute)a;
            if (g == AnimationAttribute.Frequency)
            {
                // Written as a float, the same type SetAttribute reads back.
                b.Write(Speed);
                return true;
            }

            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            AnimationAttribute b = (AnimationAttribute)a;
            if (b == AnimationAttribute.Frequency)
            {
                // Exact comparison with 60, so a value such as 60.0001 is not treated as the
                // default.
                return Speed.Equals(60f);
            }

            return base.IsDefaultAttribute(a);
        }


        public bool Play()
        {
            // Plays once, without looping.
            return Play(false);
        }

        public bool Play(bool a)
        {
            // Refuses to start when there is no image or the speed is zero, because the duration
            // below divides by Speed. In that case the frame and the clock are left untouched and
            // false is returned.
            if (imageSource == null || !imageSource.HasImage() || Speed.Equals(0f))
            {
                return false;
            }

            // Each call restarts from frame 0, even when the track is already playing.
            FrameIndex = 0u;
            Clock.SetLoop(a);
            // Duration is the frame count divided by Speed: a 4x4 sheet at 60 plays for 16/60 ≈
            // 0.267. The loop flag is set on the clock before it starts.
            Clock.Play((float)(imageSource.Columns() * imageSource.Rows()) / Speed);
            return true;
        }

        public void Stop()
        {
            // Stops the clock only, so FrameIndex stays on the last sampled frame.
            Clock.Stop();
        }

        static AnimationTrack()
        {
            // Built once per type. The order of the names in this table fixes their indices from
            // 16 upward.
            attributeNames = new Data2.AttributeNameTable(
                new string[]
                    {
                        db.StringTable.Get(42914)
                    });
        }
    }
}

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    /// <summary>button event arguments</summary>
    public class DragArgs
    {
        /// <summary> press position</summary>
        public Geometry.Point Position;
        /// <summary>the frame time of the press</summary>
        public float Delta;

        public DragArgs()
        {
            // Position starts at zero, and Delta keeps its default of 0.
            Position = Geometry.Point.Zero;
        }

        public void Reset()
        {
            // ButtonControl reuses one instance and calls this before filling in each event, so no
            // values carry over from an earlier event.
            Position = Geometry.Point.Zero;
            Delta = 0f;
        }
    }
}

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    /// <summary>button.when the mouse enters the button, the texture is switched to the mouse over state; when the mouse leaves, the texture is switched back to the default state; when the mouse clicks, the texture switches to the mouse pressed state.</summary>
    public class ButtonControl : StaticFrame, ITextOwner
    {
        public const string ButtonKey = "button";
        Geometry.Rect2 ITextOwner.GetTextBounds()
        {
            return contentBounds;
        }

        /// <summary>the current visual state</summary>
        protected uint state;
        protected LocalizedText Caption = new LocalizedText();
        /// <summary>press offset</summary>
        protected Geometry.Point Offset2;
        /// <summary>
        /// When set, GetVisualState reports the pressed state whatever the pointer is doing, though
        /// the disabled state still takes priority.
        /// </summary>
        protected bool Pressed;
        /// <summary>
        /// Chosen at each press and release in UpdateVisualState: when true the press offset moves
        /// every child, otherwise only Content.
        /// </summary>
        protected bool Latching;
        /// <summary>hit test by image opacity</summary>
        protected bool HitTestEnabled;
        /// <summary>state colors</summary>
        protected Enumerators.ResizableArray<Core2.Color2> ImageStates = new Enumerators.ResizableArray<Core2.Color2>();
        /// <summary>
        /// One shared instance for every Hold and Click event. Its values are only meaningful
        /// during the handler call, because the next event resets it.
        /// </summary>
        protected DragArgs DragArgs = new DragArgs();
        protected ButtonEventHandler ClickHandler;

        public ButtonControl()
        {
            Offset2 = Geometry.Point.Zero;
        }

        /// <summary>forced pressed state</summary>
        public bool IsPressed()
        {
            return Pressed;
        }

        /// <summary>forced pressed state</summary>
        public void SetPressed(bool a)
        {
            if (Pressed != a)
            {
                Pressed = a;
                // Marks the widget dirty only when the value changes, so the next state update
                // recomputes the visual state.
                MarkDirty(1048576u);
            }
        }

        /// <summary>press deviates from</summary>
        public Geometry.Point GetOffset()
        {
            return Offset2;
        }

        /// <summary>press deviates from</summary>
        public void SetOffset(Geometry.Point a)
        {
            // Setting the offset moves nothing by itself. UpdateVisualState adds the current value
            // on press and subtracts the current value on release.
            Offset2 = a;
        }

        /// <summary>always follow</summary>
        public bool IsLatching()
        {
            return Latching;
        }

        /// <summary>always follow</summary>
        public void SetLatching(bool a)
        {
            Latching = a;
        }

        /// <summary>hit test by image opacity</summary>
        public bool IsHitTestEnabled()
        {
            return HitTestEnabled;
        }

        /// <summary>hit test by image opacity</summary>
        public void SetHitTestEnabled(bool a)
        {
            HitTestEnabled = a;
        }

        public LocalizedText GetCaption()
        {
            return Caption;
        }

        /// <summary>button colors: default/highlight/press/disable</summary>
        public Enumerators.ResizableArray<Core2.Color2> GetImageStates()
        {
            return ImageStates;
        }

        /// <summary>button colors: default/highlight/press/disable</summary>
        public void SetImageStates(Enumerators.ResizableArray<Core2.Color2> value)
        {
            // Copies only as many entries as both arrays hold and never resizes ImageStates. If
            // ImageStates has 4 colors and value has 2, the first two are replaced and the last
            // two are kept. An empty ImageStates copies nothing.
            for (int a = System.Math.Min(value.Count, ImageStates.Count), b = 0; b < a; b++)
            {
                ImageStates[b] = value[b];
            }
        }

        public event ButtonEventHandler Clicked
        {
            add
            {
                // Removing before adding keeps a repeated subscription from being called twice per
                // event.
                ClickHandler -= value;
                ClickHandler += value;
            }
            remove => ClickHandler -= value;
        }

        public override string GetTypeName()
        {

            return db.StringTable.Get(42924);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Runs after the base disposal. Dropping the handlers means no Hold or Click event is
            // raised afterwards.
            Resource = null;
            ClickHandler = null;
        }

        /// <summary>initial data release state</summary>
        public override void Expose()
        {
            base.Expose();
            solid = true;
            // Expose sets solid to true and click-through to false. IsDefaultAttribute below treats
            // these two values as the defaults for this widget.
            clickThrough = false;
            // Starting from state 0 means the first pressed state seen by UpdateVisualState
            // applies the offset once.
            state = 0u;
            // An offset of (1,1) nudges the pressed content by one unit on each axis.
            // IsDefaultAttribute compares against Point.One.
            Offset2.SetXY(1, 1);
            HitTestEnabled = false;
            // Every existing color is reset to white. The number of entries is not changed.
            for (int a = 0; a < ImageStates.Count; a++)
            {
                ImageStates[a] = Core2.Color2.White;
            }
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            if (a is ButtonControl b)
            {
                // Copies offset, latching, hit testing and the caption key through the setters.
                // ImageStates and the pressed flag are left as they are.
                SetOffset(b.Offset2);
                SetLatching(b.Latching);
                SetHitTestEnabled(b.HitTestEnabled);
                GetCaption().SetKey(b.GetCaption().GetKey());
            }

            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new ButtonControl().Copy(this);
        }

        public override bool CanHitAt(Geometry.Point a)
        {
            //with hit testing enabled, only the opaque part of the image counts
            if (HitTestEnabled)
            {
                return HitTest(a);
            }

            return base.CanHitAt(a);
        }

        protected override void OnStateUpdate()
        {
            // Anchoring and world state come first, and the visual state step may then shift
            // Content or the children by the offset. Items and content state are applied after
            // that shift.
            ApplyAnchor();
            UpdateWorldState();
            UpdateVisualState();
            RefreshItems();
            ApplyContentState();
        }

        /// <summary>every frame generates long press messages</summary>
        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
            // Raises Hold on every update while the button is in the pressed state (2) and has a
            // handler. Delta carries the frame time and Position stays zero. Held for three frames
            // of 0.016, it raises three Hold events, each with Delta 0.016.
            if (state == 2u && ClickHandler != null)
            {
                DragArgs.Reset();
                DragArgs.Delta = a;
                ClickHandler(this, ButtonEventKind.Hold, DragArgs);
            }
        }

        public override void OnEditStarted(Widget a)
        {
            base.OnEditStarted(a);
            // Edit and drag changes set the same dirty bit that UpdateVisualState checks, so the visual
            // state is recomputed on the next state update.
            MarkDirty(1048576u);
        }

        public override void OnEditEnded(Widget a)
        {
            base.OnEditEnded(a);
            MarkDirty(1048576u);
        }

        public override void OnDragStarted(Input.PointerEvent a, Geometry.Point b)
        {
            base.OnDragStarted(a, b);
            MarkDirty(1048576u);
        }

        public override void OnDragEnded(Input.PointerEvent a, Geometry.Point b)
        {
            base.OnDragEnded(a, b);
            MarkDirty(1048576u);
            // The dirty mark comes first, so the next update leaves the pressed visual state.
            // Click is raised only if textEditing is still set and the widget is effectively
            // enabled, with the drag end point b as the position.
            if (textEditing && effectiveEnabled && (ClickHandler != null))
            {
                DragArgs.Reset();
                DragArgs.Position = b;
                ClickHandler(this, ButtonEventKind.Click, DragArgs);
            }
        }

        private static readonly Data2.AttributeNameTable attributeNames;

        public override int GetAttributeIndex(string a)
        {
            int b = attributeNames.IndexOf(a);
            if (b >= 0)
            {
                // The position in the name table is offset by 25, after the base class's indices.
                return b + 25;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // The five names in the table occupy indices 25 to 29, which matches the total of 30.
            if (a >= 25 && a < 30)
            {
                return attributeNames.GetName(a - 25);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 30;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            // Offset is read as a point, Latching and HitTest as booleans, and Caption as a string
            // key. Indices not matched here go to the base.
            switch ((ButtonAttribute)a)
            {
                case ButtonAttribute.Offset:
                    {
                        SetOffset(Geometry.Point.Read(b));
                        return true;
                    }

                case ButtonAttribute.Latching:
                    {
                        SetLatching(Serialization.ReaderExtensions.ReadBool(b));
                        return true;
                    }

                case ButtonAttribute.HitTest:
                    {
                        SetHitTestEnabled(Serialization.ReaderExtensions.ReadBool(b));
                        return true;
                    }

                case ButtonAttribute.Caption:
                    {
                        // Only the localization key is stored, not resolved text.
                        Caption.SetKey(Serialization.ReaderExtensions.ReadString(b));
                        return true;
                    }

                default:
                    {
                        return base.SetAttribute(a, b);
                    }
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((ButtonAttribute)a)
            {
                case ButtonAttribute.Offset:
                    {
                        // Each case writes the same type its SetAttribute counterpart reads, so a
                        // value written here reads back unchanged.
                        Geometry.Point.Write(b, Offset2);
                        return true;
                    }

                case ButtonAttribute.Latching:
                    {
                        b.Write(Latching);
                        return true;
                    }

                case ButtonAttribute.HitTest:
                    {
                        b.Write(HitTestEnabled);
                        return true;
                    }

                case ButtonAttribute.Caption:
                    {
                        b.Write(Caption.GetKey());
                        return true;
                    }

                default:
                    {
                        return base.GetAttribute(a, b);
                    }
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            ButtonAttribute b = (ButtonAttribute)a;
            switch (b)
            {
                case ButtonAttribute.Offset:
                    {
                        return Offset2 == Geometry.Point.One;
                    }

                case ButtonAttribute.Latching:
                    {
                        return !Latching;
                    }

                case ButtonAttribute.HitTest:
                    {
                        return !HitTestEnabled;
                    }

                case ButtonAttribute.Caption:
                    {
                        // An empty caption key counts as the default.
                        return Caption.GetKey() == string.Empty;
                    }
            }

            // The index is also read as a common attribute, because this class treats solid = true
            // and clickThrough = false as its defaults, not the base values.
            CommonAttribute g = (CommonAttribute)a;
            if (g != CommonAttribute.ClickThrough)
            {
                if (g == CommonAttribute.Solid)
                {
                    // For these two common attributes the defaults are solid = true and
                    // clickThrough = false, which are the values Expose sets.
                    return solid;
                }
            }
            else
            {
                return !clickThrough;
            }

            // Every other index is judged by the base class.
            return base.IsDefaultAttribute(a);
        }

        /// <summary>get the current state</summary>
        protected virtual uint GetVisualState()
        {
            // Priority order: disabled (3), then pressed (2, from a drag with textEditing set or
            // from the forced Pressed flag), then textEditing (1), then normal (0). For example, a
            // disabled button with Pressed set reports 3.
            if (!effectiveEnabled)
            {
                return 3u;
            }

            if ((dragging && textEditing) || Pressed)
            {
                return 2u;
            }

            if (textEditing)
            {
                return 1u;
            }

            return 0u;
        }

        //the frame bounds of the state, falling back to the first frame
        protected virtual Geometry.Bounds GetFrame(uint a)
        {
            // Without a resource or image the result is empty bounds.
            if (Resource == null || !Resource.HasImage())
            {
                return Geometry.Bounds.Empty;
            }

            // Falls back to cell 0 when the state's cell is empty. With a two-cell sheet, state 3
            // therefore draws cell 0.
            Geometry.Bounds b = Resource.CellBounds(a);
            if (b.IsEmpty())
            {
                return Resource.CellBounds(0u);
            }

            return b;
        }

        protected void UpdateVisualState()
        {
            // The visual state is recomputed only when the dirty mask is set, not on every update.
            if (IsDirty(1048592u))
            {
                uint a = GetVisualState();
                //apply or remove the press offset
                if (a == 2u && state != 2u)
                {
                    // Latching shifts each child by the offset through OffsetChild.
                    if (Latching)
                    {
                        this.ForEachChild<Widget>(OffsetChild);
                    }
                    else
                    {
                        // Without latching only Content moves. With offset (1,1), content at
                        // (10,10) moves to (11,11) on press and back to (10,10) on release.
                        Content.SetPosition(Content.Position() + Offset2);
                    }
                }

                // Leaving the pressed state undoes the shift with the same choice between children
                // and Content, based on Latching at that moment.
                if (a != 2u && state == 2u)
                {
                    if (Latching)
                    {
                        this.ForEachChild<Widget>(RestoreChild);
                    }
                    else
                    {
                        Content.SetPosition(Content.Position() - Offset2);
                    }
                }

                // The state is stored only after the transitions above, so they compare the new
                // state with the previous one.
                state = a;
                // The state number selects the image frame.
                SetIndex(state);
                int b = (int)state;
                if (ImageStates.Count > 0)
                {
                    // The tint falls back to the first color when the state has no entry. With two
                    // colors, state 3 uses color 0. With no colors the tint is left unchanged.
                    SetColor(ImageStates[b < ImageStates.Count ? b : 0]);
                }
            }
        }

        /// <summary>detect that a screen coordinate point is in the button</summary>
        public bool HitTest(Geometry.Point a)
        {
            // Without a resource no point counts as a hit.
            if (Resource == null)
            {
                return false;
            }

            Geometry.Bounds b = Resource.CellBounds(0u);
            // Turns a screen point into a fraction of the widget and then into coordinates inside
            // cell 0. A widget at (100,100) of size 50x50, hit at (125,110), gives (0.5,0.2). A
            // cell at (0,0) of size 64x64 turns that into (32,12.8).
            Geometry.Vector22 g = (Geometry.Vector22)(a - AbsolutePosition());
            g /= (Geometry.Vector22)(Geometry.Size2)AbsoluteBounds().GetSize();
            g = (g * b.GetSize()) + b.Min;
            // The test always uses cell 0, whatever the current visual state.
            return IsOpaqueAt(g);
        }

        public bool IsOpaqueAt(Geometry.Vector22 a)
        {
            // Returns false when there is no image or the image is not an Interpolator.
            if (Resource == null || Resource.Image() == null)
            {
                return false;
            }

            Core2.Interpolator b = Resource.Image() as Core2.Interpolator;
            if (b == null)
            {
                return false;
            }

            // Only alpha above 0.05 counts, so nearly transparent edges do not catch clicks.
            return b.ComputeFromPoint(a).AlphaFraction() > 0.05f;
        }
        private void OffsetChild(Widget a)
        {
            // OffsetChild and RestoreChild are each other's inverse, as long as the offset is
            // unchanged between them.
            a.SetPosition(a.Position() + Offset2);
        }

        private void RestoreChild(Widget a)
        {
            a.SetPosition(a.Position() - Offset2);
        }

        static ButtonControl()
        {
            // Built once per type. The order of the names fixes their indices from 25 to 29.
            attributeNames = new Data2.AttributeNameTable(
                new string[]
                    {
                        db.StringTable.Get(42940), db.StringTable.Get(42968), db.StringTable.Get(43000), db.StringTable.Get(43026), db.StringTable.Get(43044)
                    });
        }
    }
}

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    /// <summary>check box</summary>
    public class CheckBox : IconWidget, ITextOwner
    {
        public const string CheckboxKey = "checkbox";
        Geometry.Rect2 ITextOwner.GetTextBounds()
        {
            return contentBounds;
        }

        protected CheckBoxState VisualState;
        protected CheckBoxToggleHandler ToggleHandler;
        /// <summary>whether it is selected</summary>
        protected bool Checked;
        /// <summary>
        /// Holds only a localization key, and is serialized as the Caption attribute.
        /// </summary>
        protected LocalizedText Caption = new LocalizedText();
        /// <summary>
        /// The text child that Expose adds. The font, text, format, color, alignment, padding, line
        /// and wrap accessors below all forward to it, and the check box keeps no copy of those
        /// values.
        /// </summary>
        protected RichTextBlock Label = new RichTextBlock();

        public CheckBox()
        {
        }

        /// <summary>the font</summary>
        public Core2.FontAsset GetFont()
        {
            return Label.GetFont();
        }

        /// <summary>the font</summary>
        public void SetFont(Core2.FontAsset a)
        {
            Label.SetFont(a);
        }

        /// <summary>the font name</summary>
        public string GetFontName()
        {
            return Label.GetFontName();
        }

        /// <summary>the font name</summary>
        public void SetFontName(string a)
        {
            Label.SetFontName(a);
        }

        /// <summary>the text content</summary>
        public string Text
        {
            get => Label.Text;
            set => Label.Text = value;
        }

        /// <summary>the text format</summary>
        public string GetHint()
        {
            return Label.GetTextFormat();
        }

        /// <summary>the text format</summary>
        public void SetHint(string a)
        {
            Label.SetTextFormat(a);
        }

        /// <summary>the text color</summary>
        public Core2.Color2 GetState()
        {
            // Returns the label's wire color.
            return Label.WireColor();
        }

        /// <summary>the text color</summary>
        public void SetState(Core2.Color2 a)
        {
            Label.SetWireColor(a);
        }

        /// <summary>horizontal alignment</summary>
        public Core2.Alignment GetHorizontalAlign()
        {
            return Label.GetAlignment();
        }

        /// <summary>horizontal alignment</summary>
        public void SetHorizontalAlign(Core2.Alignment a)
        {
            Label.SetAlignment(a);
        }

        /// <summary>vertical alignment</summary>
        public Core2.VerticalAlignment GetVerticalAlign()
        {
            return Label.GetVerticalAlignment();
        }

        /// <summary>vertical alignment</summary>
        public void SetVerticalAlign(Core2.VerticalAlignment a)
        {
            Label.SetVerticalAlignment(a);
        }

        /// <summary>text padding</summary>
        public Geometry.Defaults GetPadding()
        {
            return Label.GetPadding();
        }

        /// <summary>text padding</summary>
        public void SetPadding(Geometry.Defaults a)
        {
            Label.SetPadding(a);
        }

        /// <summary>the maximum number of lines</summary>
        public int GetSpacing()
        {
            // Returns the label's maximum line count.
            return Label.GetMaxLines();
        }

        /// <summary>the maximum number of lines</summary>
        public void SetSpacing(int a)
        {
            Label.SetMaxLines(a);
        }

        /// <summary>text word wrap</summary>
        public bool IsMultiline()
        {
            return Label.GetWrap();
        }

        /// <summary>text word wrap</summary>
        public void SetMultiline(bool a)
        {
            Label.SetWrap(a);
        }

        /// <summary>whether it is selected</summary>
        public bool IsChecked()
        {
            return Checked;
        }

        /// <summary>whether it is selected</summary>
        public void SetChecked(bool a)
        {
            if (Checked != a)
            {
                Checked = a;
                // Marks the widget dirty only when the value changes, so UpdateLayout picks the
                // matching checked or unchecked frame on the next state update.
                MarkDirty(131072u);
            }
        }
        public LocalizedText GetCaption()
        {
            return Caption;
        }

        public event CheckBoxToggleHandler Toggled
        {
            add
            {
                // Removing before adding keeps a repeated subscription from being called twice per
                // toggle.
                ToggleHandler -= value;
                ToggleHandler += value;
            }
            remove => ToggleHandler -= value;
        }

        public override string GetTypeName()
        {
            return db.StringTable.Get(43060);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Runs after the base disposal. Dropping the handler means no Toggled event is raised
            // afterwards.
            ToggleHandler = null;
        }

        /// <summary>initial data release state</summary>
        public override void Expose()
        {
            base.Expose();
            // These values match what IsDefaultAttribute treats as defaults: solid, not
            // click-through, Left placement. Checked is also cleared.
            solid = true;
            clickThrough = false;
            horizontalPlacement = Core2.Alignment.Left;
            VisualState = CheckBoxState.Normal;
            Checked = false;
            // The label is exposed and locked.
            Label.Expose();
            Label.SetLocked(true);
            // The label is added only if it is not already a child, so calling Expose again does
            // not add it twice.
            if (!children2.Contains(Label))
            {
                AddChild(Label);
            }
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            if (a is CheckBox b)
            {
                // Copies the label settings, with the font copied by name. Checked and the caption
                // key are not copied.
                Text = b.Text;
                SetHint(b.GetHint());
                SetFontName(b.GetFontName());
                SetState(b.GetState());
                SetHorizontalAlign(b.GetHorizontalAlign());
                SetVerticalAlign(b.GetVerticalAlign());
                SetPadding(b.GetPadding());
                SetSpacing(b.GetSpacing());
                SetMultiline(b.IsMultiline());
            }

            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new CheckBox().Copy(this);
        }

        protected override void OnStateUpdate()
        {
            // Label bounds and the frame are refreshed in UpdateLayout before the icon is laid
            // out.
            ApplyAnchor();
            UpdateWorldState();
            UpdateLayout();
            LayoutIcon();
        }

        /// <summary>get element size</summary>
        public override Geometry.Size GetPreferredSize()
        {
            // Brings the state up to date first, so the label measures with current bounds and
            // settings.
            UpdateState();
            Geometry.Size a = Label.GetPreferredSize();
            //adjust width and height based on media size
            if (imageSource != null && imageSource.HasImage())
            {
                // The icon size comes from cell 0's pixel bounds.
                Geometry.Rect2 b = imageSource.CellPixelBounds(0u);
                switch (horizontalPlacement)
                {
                    case Core2.Alignment.Left:
                    case Core2.Alignment.Right:
                        {
                            // With Left or Right placement the icon sits beside the text, so its
                            // width is added. A label of 80x20 with a 24x24 icon becomes 104x20.
                            a.SetX(a.GetX() + b.GetWidth());
                            break;
                        }
                    case Core2.Alignment.Center:
                        // With Center placement, only Top or Bottom adds the icon height. Any
                        // other vertical placement adds nothing.
                        switch (verticalPlacement)
                        {
                            case Core2.VerticalAlignment.Top:
                            case Core2.VerticalAlignment.Bottom:
                            {
                                a.SetY(a.GetY() + b.GetHeight());
                                break;
                            }
                        }

                        break;
                }

                // Each axis is then raised to at least the icon size, so 104x20 becomes 104x24.
                if (b.GetHeight() > a.GetY())
                {
                    a.SetY(b.GetHeight());
                }

                if (b.GetWidth() > a.GetX())
                {
                    a.SetX(b.GetWidth());
                }
            }

            return a;
        }

        public override void OnEditStarted(Widget a)
        {
            base.OnEditStarted(a);
            MarkDirty(131072u);
        }

        public override void OnEditEnded(Widget a)
        {
            base.OnEditEnded(a);
            MarkDirty(131072u);
        }

        public override void OnDragStarted(Input.PointerEvent a, Geometry.Point b)
        {
            base.OnDragStarted(a, b);
            MarkDirty(131072u);
        }

        public override void OnDragEnded(Input.PointerEvent a, Geometry.Point b)
        {
            base.OnDragEnded(a, b);
            // The dirty mark makes the next update recompute the visual state and frame, including
            // the toggle below.
            MarkDirty(131072u);
            if (textEditing && effectiveEnabled)
            {
                // The value is flipped directly, without going through SetChecked. Handlers run
                // afterwards, so they see the new value, and the event kind is Click.
                Checked = !Checked;
                if (ToggleHandler != null)
                {
                    ToggleHandler(this, ControlEventKind.Click);
                }
            }
        }

        //properties
        private static readonly Data2.AttributeNameTable attributeNames;

        public override int GetAttributeIndex(string a)
        {
            int b = attributeNames.IndexOf(a);
            if (b >= 0)
            {
                // The position in the name table is offset by 18. The nine names occupy indices 18
                // to 26, which matches the total of 27.
                return b + 18;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= 18 && a < 27)
            {
                return attributeNames.GetName(a - 18);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 27;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            // Each case reads the type its GetAttribute counterpart writes. Alignments travel as
            // int32 values and padding as corners.
            switch ((CheckBoxAttribute)a)
            {
                case CheckBoxAttribute.Caption:
                    {
                        Caption.SetKey(Serialization.ReaderExtensions.ReadString(b));
                        return true;
                    }

                case CheckBoxAttribute.FontName:
                    {
                        SetFontName(Serialization.ReaderExtensions.ReadString(b));
                        return true;
                    }

                case CheckBoxAttribute.TextFormat:
                    {
                        SetHint(Serialization.ReaderExtensions.ReadString(b));
                        return true;
                    }

                case CheckBoxAttribute.HorizontalAlignment:
                    {
                        SetHorizontalAlign((Core2.Alignment)Serialization.ReaderExtensions.ReadInt32(b));
                        return true;
                    }

                case CheckBoxAttribute.VerticalAlignment:
                    {
                        SetVerticalAlign((Core2.VerticalAlignment)Serialization.ReaderExtensions.ReadInt32(b));
                        return true;
                    }

                case CheckBoxAttribute.Color:
                    {
                        // Colors are read through ReadAkvValue.
                        SetState(Serialization.ReaderExtensions.ReadAkvValue(b));
                        return true;
                    }

                case CheckBoxAttribute.Padding:
                    {
                        SetPadding(Geometry.Defaults.ReadCorners(b));
                        return true;
                    }

                case CheckBoxAttribute.MaxLines:
                    {
                        SetSpacing(Serialization.ReaderExtensions.ReadInt32(b));
                        return true;
                    }

                case CheckBoxAttribute.Wrap:
                    {
                        SetMultiline(Serialization.ReaderExtensions.ReadBool(b));
                        return true;
                    }

                default:
                    {
                        return base.SetAttribute(a, b);
                    }
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((CheckBoxAttribute)a)
            {
                case CheckBoxAttribute.Caption:
                    {
                        b.Write(Caption.GetKey());
                        return true;
                    }

                case CheckBoxAttribute.FontName:
                    {
                        b.Write(GetFontName());
                        return true;
                    }

                case CheckBoxAttribute.TextFormat:
                    {
                        b.Write(GetHint());
                        return true;
                    }

                case CheckBoxAttribute.HorizontalAlignment:
                    {
                        b.Write((int)GetHorizontalAlign());
                        return true;
                    }

                case CheckBoxAttribute.VerticalAlignment:
                    {
                        b.Write((int)GetVerticalAlign());
                        return true;
                    }

                case CheckBoxAttribute.Color:
                    {
                        b.Write(GetState());
                        return true;
                    }

                case CheckBoxAttribute.Padding:
                    {
                        Geometry.Defaults.WriteCorners(b, GetPadding());
                        return true;
                    }

                case CheckBoxAttribute.MaxLines:
                    {
                        b.Write(GetSpacing());
                        return true;
                    }

                case CheckBoxAttribute.Wrap:
                    {
                        b.Write(IsMultiline());
                        return true;
                    }

                default:
                    {
                        return base.GetAttribute(a, b);
                    }
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            CheckBoxAttribute b = (CheckBoxAttribute)a;
            switch (b)
            {
                case CheckBoxAttribute.Caption:
                    {
                        return Caption.GetKey() == string.Empty;
                    }

                case CheckBoxAttribute.FontName:
                    {
                        return GetFontName() == string.Empty;
                    }

                case CheckBoxAttribute.TextFormat:
                    {
                        return GetHint() == string.Empty;
                    }

                case CheckBoxAttribute.HorizontalAlignment:
                    {
                        return GetHorizontalAlign() == Core2.Alignment.Left;
                    }

                case CheckBoxAttribute.VerticalAlignment:
                    {
                        return GetVerticalAlign() == Core2.VerticalAlignment.Top;
                    }

                case CheckBoxAttribute.Color:
                    {
                        // White text color counts as the default.
                        return GetState() == Core2.Color2.White;
                    }

                case CheckBoxAttribute.Padding:
                    {
                        Geometry.Defaults g = GetPadding();
                        // Padding that is zero on every side counts as the default.
                        return g.IsZero();
                    }

                case CheckBoxAttribute.MaxLines:
                    {
                        return GetSpacing() == 0;
                    }

                case CheckBoxAttribute.Wrap:
                    {
                        return IsMultiline();
                    }
            }

            // Unmatched indices are checked as common attributes and then as icon attributes
            // before falling back to the base class, because this class has its own defaults for
            // solid, click-through and horizontal placement.
            CommonAttribute o = (CommonAttribute)a;
            if (o != CommonAttribute.ClickThrough)
            {
                if (o == CommonAttribute.Solid)
                {
                    return solid;
                }
            }
            else
            {
                return !clickThrough;
            }

            IconAttribute r = (IconAttribute)a;
            if (r == IconAttribute.HorizontalPlacement)
            {
                // Left placement is the default, as Expose sets it.
                return horizontalPlacement == Core2.Alignment.Left;
            }

            return base.IsDefaultAttribute(a);
        }

        /// <summary>get the current state</summary>
        protected CheckBoxState GetVisualState()
        {
            // Same priority as the button, but there is no forced pressed flag.
            if (!effectiveEnabled)
            {
                return CheckBoxState.Disable;
            }

            if (dragging && textEditing)
            {
                return CheckBoxState.Down;
            }

            if (textEditing)
            {
                return CheckBoxState.Hover;
            }

            return CheckBoxState.Normal;
        }

        private uint GetFrameForState(CheckBoxState a)
        {
            // Each state owns two consecutive frames, unchecked then checked: frame = state value
            // × 2, plus 1 when checked. A state value of 2 while checked gives frame 5.
            uint b = (uint)(int)a << 1;
            if (Checked)
            {
                b++;
            }

            // A frame outside the image falls back to frame 0 or 1, which keeps the checked mark
            // visible. With no image source the frame is not checked at all.
            if (imageSource != null && !imageSource.IsInRange(b))
            {
                //clamp to state 0 or 1
                b = (uint)(Checked ? 1 : 0);
            }

            return b;
        }

        protected void UpdateLayout()
        {
            if (IsDirty(82176u))
            {
                // The icon size comes from cell 0. Without an image source empty bounds are used.
                Geometry.Rect2 a = imageSource != null ? imageSource.CellPixelBounds(0u) : Geometry.Rect2.Empty;
                switch (horizontalPlacement)
                {
                    case Core2.Alignment.Left:
                    {
                        // Left and Right take the icon width away from the label bounds through
                        // different edges of the Defaults value. Center with Top or Bottom takes
                        // away the icon height. Any other combination leaves the label bounds
                        // unchanged.
                        Label.SetBounds(LocalBounds() - new Geometry.Defaults(a.GetWidth(), 0, 0, 0));
                        break;
                    }

                    case Core2.Alignment.Right:
                    {
                        Label.SetBounds(LocalBounds() - new Geometry.Defaults(0, 0, a.GetWidth(), 0));
                        break;
                    }

                    case Core2.Alignment.Center:
                    {
                        switch (verticalPlacement)
                        {
                            case Core2.VerticalAlignment.Top:
                            {
                                Label.SetBounds(LocalBounds() - new Geometry.Defaults(0, a.GetHeight(), 0, 0));
                                break;
                            }

                            case Core2.VerticalAlignment.Bottom:
                            {
                                Label.SetBounds(LocalBounds() - new Geometry.Defaults(0, 0, 0, a.GetHeight()));
                                break;
                            }
                        }

                        break;
                    }
                }
            }

            //visual state
            if (IsDirty(131072u))
            {
                // Runs independently of the bounds step above. The frame depends on both the
                // visual state and Checked.
                VisualState = GetVisualState();
                FrameIndex = GetFrameForState(VisualState);
            }
        }

        /// <summary>set text arguments, call it when you change the attribute, not every time you render</summary>
        public void SendArgs(params object[] theArgs)
        {
            // Forwards the arguments to the label's formatted text.
            Label.SetFormattedText(theArgs);
        }

        static CheckBox()
        {
            // Built once per type. The order of the names fixes their indices from 18 to 26.
            attributeNames = new Data2.AttributeNameTable(
                new string[]
                    {
                        db.StringTable.Get(43080), db.StringTable.Get(43098), db.StringTable.Get(43110), db.StringTable.Get(43122), db.StringTable.Get(43156),
                        db.StringTable.Get(43190), db.StringTable.Get(43214), db.StringTable.Get(43242), db.StringTable.Get(43270)
                    });
        }
    }
}

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    /// <summary>label event parameter</summary>
    public class LabelData : Components.IResettable
    {
        private string text;
        private string key;
        private object data;

        public LabelData()
        {
            // Both strings start empty rather than null. The extended data starts as null.
            text = string.Empty;
            key = string.Empty;
        }

        /// <summary>the text</summary>
        public string Text
        {
            get => text;
            set => text = value;
        }

        /// <summary>the key</summary>
        public string GetKey()
        {
            return key;
        }

        /// <summary>the key</summary>
        public void SetKey(string a)
        {
            key = a;
        }

        /// <summary>the extended data.null if no extended data</summary>
        public object GetValue()
        {
            return data;
        }

        /// <summary>the extended data.null if no extended data</summary>
        public void SetValue(object a)
        {
            data = a;
        }

        public void Reset()
        {
            // Puts back the constructed values, so a pooled instance can be reused without stale
            // text, key or data.
            text = string.Empty;
            key = string.Empty;
            data = null;
        }
    }
}

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    /// <summary>slot: index + target</summary>
    public class SlotState
    {
        /// <summary>index, -1 for none</summary>
        public int Index;
        /// <summary>the target, null for none</summary>
        public PickerForm Target;

        public void Reset()
        {
            // Index -1 and a null Target both mean no selection.
            Index = -1;
            Target = null;
        }

        public SlotState()
        {
            // Only Index needs setting here, because Target already defaults to null.
            Index = -1;
        }
    }
}
