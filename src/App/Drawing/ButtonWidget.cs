/*
 * Defines a clickable button built on the scripted image widget, a list of condition cases
 * searchable by label, and an animatable transform keyframe. The button combines its enabled,
 * attached, engaged and pressed state into a state number from 0 to 3. OnStateUpdate then stores
 * that number as the texture item index, so each state can show its own texture cell. Releasing
 * the button runs the caption script and then the click handler. ButtonWidget and TweenTransform
 * expose their fields as numbered attributes that continue the base class numbering, and pass
 * every index they do not own to the base. TweenTransform blends its fields between two keyframes
 * in Lerp.
 */
namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    using Input = global::Input;
    /// <summary>
    /// Implement button widget to support all UI callbacks.
    /// </summary>
    public class ButtonWidget : ScriptedWidget
    {
        /// <summary>
        /// Type name of the button widget
        /// </summary>
        public const string ButtonTypeName = "button";

        /// Button status
        protected uint PressState;
        /// <summary>
        /// If this value is true, the button is shown as pressed.
        /// </summary>
        protected bool PressedFlag;
        /// <summary>
        /// Script run on click.
        /// </summary>
        protected string CaptionValue;

        /// <summary>
        /// Callback function event
        /// </summary>
        protected ButtonHandler ClickHandler;

        /// <summary>
        /// Attribute names of the button's member variables
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(35326) });
        /// <summary>
        /// Creates a button widget.
        /// </summary>
        public ButtonWidget()
        {
            // Starting with an empty string means RaiseClick and GetAttribute get a non-null
            // script name even before any attribute has been read.
            CaptionValue = string.Empty;
        }
        /// <summary>
        /// Whether the button is shown as pressed.
        /// </summary>
        public bool GetPressed()
        {
            // Returns only the flag set through SetPressed, not the pointer state. ComputeState
            // combines the two, so either one alone produces state 2.
            return this.PressedFlag;
        }
        /// <summary>
        /// Sets whether the button is shown as pressed.
        /// </summary>
        public void SetPressed(bool value)
        {
            // The equality guard skips MarkDirty when the value does not change, so setting the
            // same value twice does not force a new state pass.
            if (this.PressedFlag != value)
            {
                this.PressedFlag = value;
                // Flag 2048 is part of mask 2064 in UpdatePressState, so changing the pressed state
                // recomputes the item index.
                this.MarkDirty(2048u);
            }
        }
        /// <summary>
        /// Script run on click.
        /// </summary>
        public string GetCaption()
        {
            // This is the script name passed to ScriptHost.RunScript on click. It can be null if
            // SetCaption was given null, and IsDefaultAttribute treats null the same as empty.
            return this.CaptionValue;
        }
        /// <summary>
        /// Sets the script run on click.
        /// </summary>
        public void SetCaption(string value)
        {
            // Sets no dirty flag, because the caption is read only when a click is raised. A new
            // value takes effect on the next release, with no state update needed.
            this.CaptionValue = value;
        }
        /// Callback function event
        public ButtonHandler GetClick()
        {
            // Returns the single handler slot. Assigning replaces any earlier handler rather than
            // adding to it.
            return this.ClickHandler;
        }
        /// Sets the callback function event
        public void SetClick(ButtonHandler value)
        {
            // Passing null turns off both the Hold events from OnUpdate and the Click event from
            // RaiseClick, because both check for null before calling.
            this.ClickHandler = value;
        }

        #region ScriptBase 虚方法
        /// <summary>
        /// Get type name.
        /// </summary>
        /// <returns>Type name</returns>
        public override string GetTypeName()
        {
            // The name comes from the string table, not from the ButtonTypeName constant declared
            // above.
            return db.StringTable.pae(35310);
        }
        /// <summary>
        /// Shut down the widget.
        /// </summary>
        public override void Dispose()
        {
            // The base disposal runs first and the handler is cleared afterwards, so nothing in
            // the base shutdown can reach the handler through this field.
            base.Dispose();
            // Dropping the reference stops later updates from sending Hold events to a disposed
            // widget.
            this.ClickHandler = null;
        }
        /// <summary>
        /// Expose the member variables of the widget.
        /// </summary>
        public override void Expose()
        {
            // ScriptedWidget.Expose adds the script container and resets the inherited fields
            // before the button-specific defaults below are applied.
            base.Expose();
            // Locked and selectable start as false, which is the value IsDefaultAttribute reports
            // as default for attributes 4 and 5.
            this.LockedFlag.Base = false;
            this.SelectableFlag.Base = false;
            // An empty caption is the default that IsDefaultAttribute checks for attribute 16.
            this.SetCaption(string.Empty);
        }
        /// <summary>
        /// Copy member variables from a matching widget.
        /// </summary>
        /// <param name="srcObject">Matching widget to copy member variables from.</param>
        /// <returns></returns>
        public override Data2.ICopyable Copy(Data2.ICopyable srcObject)
        {
            // Only the caption is copied here. PressedFlag, PressState and ClickHandler keep the
            // target's own values. A source that is not a ButtonWidget skips this step and still
            // goes through the base copy.
            var srcBtn = srcObject as ButtonWidget;
            if (srcBtn != null)
            {
                this.SetCaption(srcBtn.GetCaption());
            }
            // The base copy then carries the ScriptedWidget handler names and the ImageWidget
            // texture, name and item index.
            return base.Copy(srcObject);
        }
        /// <summary>
        /// Create a new widget and copy member variables.
        /// </summary>
        /// <returns>A new widget instance.</returns>
        public override Data2.ICopyable Clone()
        {
            // A fresh widget copies from this one, so the clone keeps the caption but starts with
            // no click handler and not pressed.
            return new ButtonWidget().Copy(this);
        }
        #endregion

        #region ScriptWidget虚方法
        /// <summary>
        /// Update the logic of the widget.
        /// </summary>
        /// <param name="interval">Interval time since last update (unit: Second)</param>
        protected override void OnUpdate(float interval)
        {
            // The base update runs first, and any Hold event follows it within the same update.
            base.OnUpdate(interval);
            // PressState is the value last stored by UpdatePressState, so Hold fires on every
            // update after a state pass has produced 2. Because PressedFlag alone yields 2,
            // SetPressed(true) makes Hold fire on each update even when no pointer is down.
            if (this.PressState == 2u && this.ClickHandler != null)
            {
                this.ClickHandler(this, ButtonEvent.Hold);
            }
        }
        /// <summary>
        /// Render the widget
        /// </summary>
        /// <param name="batch">Widget batch.</param>
        protected override void OnDraw(Core2.ShapeRenderer batch)
        {
            // Drawing is left entirely to ImageWidget, which draws the quad only when its render
            // context is valid.
            base.OnDraw(batch);
        }
        /// <summary>
        /// Update the status of the widget.
        /// </summary>
        protected override void OnStateUpdate()
        {
            // The steps replace the base update and run in order: the shape and transform are
            // refreshed before UpdatePressState picks the item index, and RefreshFromSources must run
            // last so it applies the new index and texture in the same pass.
            this.UpdateWorldState();
            this.RefreshGeometry();
            this.UpdateTransformedShape();
            this.UpdatePressState();
            this.RefreshFromSources();
        }
        /// <summary>
        /// The widget was attached.
        /// </summary>
        /// <param name="parent">Parent object</param>
        public override void OnAttached(SceneObject parent)
        {
            // ScriptedWidget.OnAttached runs the show script first. Marking flag 2048 afterwards
            // makes the next state pass recompute the state, for example from 0 to 1.
            base.OnAttached(parent);
            this.MarkDirty(2048u);
        }
        /// <summary>
        /// The widget was detached.
        /// </summary>
        /// <param name="parent">Parent object</param>
        public override void OnDetached(SceneObject parent)
        {
            // After the base runs the hide script, flag 2048 is marked so the state falls back,
            // for example from 1 to 0.
            base.OnDetached(parent);
            this.MarkDirty(2048u);
        }
        /// <summary>
        /// The pointer pressed the widget.
        /// </summary>
        /// <param name="cursor">Pointer object</param>
        /// <param name="position">Position on the widget</param>
        public override void OnEngaged(Input.PointerEvent cursor, Geometry.Vector22 position)
        {
            // The base runs the press script. The dirty flag then lets the next state pass move
            // the state to 2 while the pointer is engaged and the button is attached.
            base.OnEngaged(cursor, position);
            this.MarkDirty(2048u);
        }
        /// <summary>
        /// The pointer released the widget.
        /// </summary>
        /// <param name="cursor">Pointer object</param>
        /// <param name="position">Position on the widget</param>
        public override void OnDisengaged(Input.PointerEvent cursor, Geometry.Vector22 position)
        {
            // The base runs the release script before anything else, so a release script always
            // runs before the click script and handler.
            base.OnDisengaged(cursor, position);
            // The state is marked for recomputation even when no click follows, so the cell for
            // the pressed state is always replaced.
            this.MarkDirty(2048u);
            // A release while the button is not attached or is disabled still runs the release
            // script through the base, but raises no click.
            if (this.IsAttached && this.WorldEnabled)
            {
                this.RaiseClick();
            }
        }
        #endregion

        #region ScriptBase 虚方法
        /// <summary>
        /// Get the member variable index corresponding to the index string.
        /// </summary>
        /// <param name="key">Index of member variable.</param>
        /// <returns>Member variable index.</returns>
        public override int GetAttributeIndex(string key)
        {
            // The button owns exactly one name, and it is shifted past the sixteen inherited
            // indices. Table position 0 maps to 16, and a key not in the table goes to
            // ScriptedWidget's lookup.
            int index = AttributeNames.IndexOf(key);
            if (index >= 0)
            {
                return index + 16;
            }
            return base.GetAttributeIndex(key);
        }
        /// <summary>
        /// Get the member variable name corresponding to the index value.
        /// </summary>
        /// <param name="index">Member variable index.</param>
        /// <returns>Member variable name.</returns>
        public override string GetAttributeName(int index)
        {
            // Only index 16 belongs to this class. Index 15, for example, is resolved by
            // ScriptedWidget.
            if (index >= 16 && index < 17)
            {
                return AttributeNames.GetName(index - 16);
            }
            return base.GetAttributeName(index);
        }
        /// <summary>
        /// Get number of member variables
        /// </summary>
        /// <returns>Total number of member variables</returns>
        public override int GetAttributeCount()
        {
            // This is ScriptedWidget's 16 attributes plus the caption.
            return 17;
        }
        /// <summary>
        /// Set the value of the member variable.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <param name="field">Member variable text representation.</param>
        /// <returns>Whether the setting was successful.</returns>
        public override bool SetAttribute(int attribute, Serialization.AttributeReader field)
        {
            // The field is assigned directly instead of through SetCaption. The result is the
            // same, because SetCaption also marks nothing dirty.
            if (attribute == 16)
            {
                this.CaptionValue = Serialization.ReaderExtensions.ReadString(field);
                return true;
            }
            return base.SetAttribute(attribute, field);
        }
        /// <summary>
        /// Get the value of the member variable.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <param name="field">Member variable text representation.</param>
        /// <returns>Whether the acquisition was successful.</returns>
        public override bool GetAttribute(int attribute, Serialization.AttributeWriter field)
        {
            // Writes the caption as it is stored, so a null caption reaches the writer as null.
            if (attribute == 16)
            {
                field.Write(this.CaptionValue);
                return true;
            }
            return base.GetAttribute(attribute, field);
        }
        /// <summary>
        /// Whether the member variable is a default value.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <returns>true is the default value, false is not the default value.</returns>
        public override bool IsDefaultAttribute(int attribute)
        {
            // Attribute 16 is handled first, and only afterwards does the switch cover the
            // inherited flag attributes.
            if (attribute == 16)
            {
                return string.IsNullOrEmpty(this.CaptionValue);
            }
            switch (attribute)
            {
                case 4:
                    {
                        // True means the base locked value is still false, which matches what
                        // Expose sets.
                        return !this.LockedFlag.Base;
                    }
                case 5:
                    {
                        // True means the base selectable value is still false, as Expose leaves
                        // it.
                        return !this.SelectableFlag.Base;
                    }
                default:
                    {
                        return base.IsDefaultAttribute(attribute);
                    }
            }
        }
        #endregion

        #region 虚 接口
        /// <summary>
        /// Resolve the area of the texture to display.
        /// </summary>
        protected override Geometry.Bounds ResolveAlignment()
        {
            // Without a texture the displayed area is empty, whatever the item index.
            if (this.ImageTexture != null)
            {
                // An item index of uint.MaxValue marks alignment mode. ImageWidget.ApplyState sets
                // it when a keyframe carries a shadow area that IsDegenerate does not report.
                if (this.ItemIndex != uint.MaxValue)
                {
                    // An item index not accepted by IsInRange falls back to item 0, so each button state
                    // can address an item the texture may lack.
                    if (!this.ImageTexture.IsInRange(this.ItemIndex)) return this.ImageTexture.CellBounds(0u);
                    // For example, a disabled button has state 3 and therefore item 3. If the
                    // texture accepts index 3, that cell is shown; otherwise the check above falls
                    // back to cell 0.
                    return this.ImageTexture.CellBounds(this.ItemIndex);
                }
                // In alignment mode the stored area is mapped through the texture instead of
                // choosing a cell.
                return this.ImageTexture.MapToParent(this.AlignmentMode);
            }
            return Geometry.Bounds.Empty;
        }

        /// <summary>
        /// Response to a click on the widget.
        /// </summary>
        protected virtual void RaiseClick()
        {
            // The caption is run as a script on this widget with no arguments. Because the script
            // runs first, the Click handler below is called only after it has run.
            this.ScriptHost.RunScript(this, this.CaptionValue, new object[0]);

            //事件广播
            if (this.ClickHandler != null)
            {
                // The handler receives ButtonEvent.Click once for each release that passes the
                // attached and enabled check in OnDisengaged.
                this.ClickHandler(this, ButtonEvent.Click);
            }
        }
        /// <summary>
        /// Update the item index from the button state.
        /// </summary>
        protected void UpdatePressState()
        {
            // The mask 2064 is 2048 plus 16, so a dirty mark on either flag triggers
            // recomputation. If neither is dirty, PressState and the item index stay as they were.
            if (IsDirty(2064u))
            {
                // The state is stored before it is applied, so OnUpdate's Hold check and the item
                // index always agree after this pass.
                this.PressState = this.ComputeState();
                // SetItemIndex marks flag 512 only when the index actually changes.
                // RefreshFromSources then refreshes the texture area in the same OnStateUpdate
                // pass.
                this.SetItemIndex(this.PressState);
            }
        }

        /// <summary>
        /// Returns the button state
        /// </summary>
        protected virtual uint ComputeState()
        {
            // The disabled check comes first, so a disabled button that is held down or flagged as
            // pressed still returns 3.
            if (!this.WorldEnabled)
            {
                return 3u;
            }
            // Because && binds tighter than ||, this reads as (engaged and attached) or pressed.
            // Engaged but not attached, with the flag off, falls through to the next check and
            // ends at 0.
            if (this.IsEngaged && this.IsAttached || this.PressedFlag)
            {
                return 2u;
            }
            // Attached but neither engaged nor pressed gives 1. Not attached, not pressed and
            // enabled gives 0.
            if (this.IsAttached)
            {
                return 1u;
            }
            return 0u;
        }
        #endregion
    }
}
namespace App.Cases
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    using Input = global::Input;
    /// <summary>
    /// A typed collection of ConditionCase items that also records a parent object, so it can sit
    /// inside another copyable object.
    /// </summary>
    public class CaseList : Containers.TypedItemCollection<ConditionCase>, Data2.IChildNode
    {
        /// <summary>
        /// The constant is passed to the base constructor as the collection's type name.
        /// </summary>
        public const string CasesTypeName = "cases";
        private Data2.ICopyable parent;
        public CaseList() : base(CasesTypeName)
        {
        }
        /// <summary>
        /// The parent is an explicit interface member, reachable only through Data2.IChildNode, and
        /// it is stored without any check.
        /// </summary>
        Data2.ICopyable Data2.IChildNode.Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
        /// <summary>
        /// The clone gets its items through Copy, while the parent reference of the new list stays
        /// unset unless Copy sets it.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new CaseList().Copy(this);
        }
        /// <summary>
        /// Builds a matcher that holds the condition, then searches Items in order with its method
        /// as the predicate. The first case whose label is equal wins, so a later duplicate label
        /// is never returned.
        /// </summary>
        public ConditionCase FindCase(string condition)
        {
            CaseList.ConditionMatcher matcher = new CaseList.ConditionMatcher();
            matcher.theConditon = condition;
            // Matching uses string equality, which is case-sensitive and ordinal. A null condition
            // matches only a case whose label is also null.
            return Items.Find(new System.Predicate<ConditionCase>(matcher.MatchesCondition));
        }
        /// <summary>
        /// Holds the searched condition in a field so its instance method can serve as a Predicate
        /// delegate.
        /// </summary>
        private sealed class ConditionMatcher
        {
            public string theConditon;
            public bool MatchesCondition(ConditionCase theCase)
            {
                return theConditon == theCase.GetLabel();
            }
        }
    }
}
namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    using Input = global::Input;
    /// <summary>
    /// An animation keyframe that adds an anchor mode and thirteen float channels to PivotRotation.
    /// Several channels are stored in radians and also offered in degrees through the Scaled
    /// accessors.
    /// </summary>
    public class TweenTransform : PivotRotation
    {
        /// <summary>
        /// The anchor mode is not blended: Lerp takes it from one keyframe or the other.
        /// </summary>
        protected Effects2.BlendMode AnchorMode;
        protected float LeftValue;
        protected float TopValue;
        protected float RightValue;
        /// <summary>
        /// Defaults to 0.1 in Expose and IsDefaultAttribute. The inverse accessors view it as its
        /// reciprocal, so 0.1 reads as 10.
        /// </summary>
        protected float ZoomValue;
        protected float RotationValue;
        protected float SkewValue;
        protected float BottomValue;
        protected float FrontValue;
        protected float BackValue;
        protected float TiltValue;
        /// <summary>
        /// Defaults to 1, unlike the other floats, which default to 0.
        /// </summary>
        protected float OpacityValue;
        protected float PanValue;
        protected float ScaleValue;
        /// <summary>
        /// Filled in the static constructor. The position of each name in the table fixes its
        /// attribute index.
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames;
        public TweenTransform()
        {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Effects2.BlendMode GetAnchor()
        {
            return AnchorMode;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetAnchor(Effects2.BlendMode value)
        {
            AnchorMode = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetLeft()
        {
            return LeftValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetLeft(float value)
        {
            LeftValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetLeftScaled()
        {
            // The stored value is in radians and is returned in degrees. A stored value of about
            // 3.14159 reads as about 180.
            return Components.MathUtil.RadiansToDegrees(LeftValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetLeftScaled(float value)
        {
            // Takes degrees and stores radians, so SetLeftScaled(90) stores about 1.5708. GetLeft
            // then returns the radian value.
            LeftValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetTop()
        {
            return TopValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTop(float value)
        {
            TopValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetTopScaled()
        {
            return Components.MathUtil.RadiansToDegrees(TopValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTopScaled(float value)
        {
            TopValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetRight()
        {
            return RightValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetRight(float value)
        {
            RightValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetRightScaled()
        {
            return Components.MathUtil.RadiansToDegrees(RightValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetRightScaled(float value)
        {
            RightValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetZoom()
        {
            return ZoomValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetZoom(float value)
        {
            ZoomValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetZoomInverse()
        {
            // Zero has no reciprocal, so a zoom of 0 reads as 0 here instead of dividing by zero.
            // A zoom of 0.25 reads as 4.
            if (!ZoomValue.Equals(0f))
            {
                return 1f/ZoomValue;
            }
            return 0f;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetZoomInverse(float value)
        {
            // Zero is ignored and leaves the zoom unchanged. SetZoomInverse(4) stores 0.25.
            if (!value.Equals(0f))
            {
                ZoomValue = 1f/value;
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetRotation()
        {
            return RotationValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetRotation(float value)
        {
            RotationValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetSkew()
        {
            return SkewValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSkew(float value)
        {
            SkewValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetBottomScaled()
        {
            // The same radian-to-degree view as the other Scaled getters, here for the bottom
            // channel.
            return Components.MathUtil.RadiansToDegrees(BottomValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetBottomScaled(float value)
        {
            BottomValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetBottom()
        {
            return BottomValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetBottom(float value)
        {
            BottomValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetFrontScaled()
        {
            return Components.MathUtil.RadiansToDegrees(FrontValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFrontScaled(float value)
        {
            FrontValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetFront()
        {
            return FrontValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFront(float value)
        {
            FrontValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetBackScaled()
        {
            return Components.MathUtil.RadiansToDegrees(BackValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetBackScaled(float value)
        {
            BackValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetBack()
        {
            return BackValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetBack(float value)
        {
            BackValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetTiltScaled()
        {
            // Returns the tilt channel in degrees, with radians stored underneath.
            return Components.MathUtil.RadiansToDegrees(TiltValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTiltScaled(float value)
        {
            TiltValue = Components.MathUtil.DegreesToRadians(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetTilt()
        {
            return TiltValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTilt(float value)
        {
            TiltValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetOpacity()
        {
            return OpacityValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetOpacity(float value)
        {
            OpacityValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetPan()
        {
            return PanValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetPan(float value)
        {
            PanValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetScale()
        {
            return ScaleValue;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetScale(float value)
        {
            ScaleValue = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public float GetScaleScaled()
        {
            // Reads the scale channel through the same radian-to-degree conversion as the angle
            // channels.
            return Components.MathUtil.RadiansToDegrees(ScaleValue);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetScaleScaled(float value)
        {
            ScaleValue = Components.MathUtil.DegreesToRadians(value);
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        public override void Expose()
        {
            base.Expose();
            // These defaults must stay in step with IsDefaultAttribute, which compares against
            // exactly these values.
            AnchorMode = Effects2.BlendMode.Normal;
            LeftValue = 0f;
            TopValue = 0f;
            RightValue = 0f;
            // Exact value 0.1, which IsDefaultAttribute tests with float equality.
            ZoomValue = 0.1f;
            RotationValue = 0f;
            SkewValue = 0f;
            BottomValue = 0f;
            FrontValue = 0f;
            BackValue = 0f;
            TiltValue = 0f;
            OpacityValue = 1f;
            PanValue = 0f;
            ScaleValue = 0f;
        }
        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // A source of any other type skips the field copy and goes only through the
            // PivotRotation copy.
            TweenTransform other = source as TweenTransform;
            if (other != null)
            {
                SetAnchor(other.AnchorMode);
                SetLeft(other.LeftValue);
                SetTop(other.TopValue);
                SetRight(other.RightValue);
                SetZoom(other.ZoomValue);
                SetRotation(other.RotationValue);
                SetSkew(other.SkewValue);
                SetBottom(other.BottomValue);
                SetFront(other.FrontValue);
                SetBack(other.BackValue);
                SetTilt(other.TiltValue);
                SetOpacity(other.OpacityValue);
                SetPan(other.PanValue);
                SetScale(other.ScaleValue);
            }
            return base.Copy(source);
        }
        public override Data2.ICopyable Clone()
        {
            return new TweenTransform().Copy(this);
        }
        public override bool Lerp(Animation.Keyframe first, Animation.Keyframe second, float amount)
        {
            // Both keyframes must be TweenTransform. Otherwise none of this class's fields change
            // and only the base blend runs.
            TweenTransform start = first as TweenTransform;
            TweenTransform end = second as TweenTransform;
            if (start != null && end != null)
            {
                // The anchor switches only when amount reaches 1. At amount 0.5 it is still the
                // start keyframe's mode, and at 1 it becomes the end's.
                AnchorMode = ((amount < 1f) ? start.AnchorMode : end.AnchorMode);
                // Each float channel is blended with the same amount by EasingMath.Lerp, including
                // the radian-valued channels, which are blended in radians.
                LeftValue = Components.EasingMath.Lerp(start.LeftValue, end.LeftValue, amount);
                TopValue = Components.EasingMath.Lerp(start.TopValue, end.TopValue, amount);
                RightValue = Components.EasingMath.Lerp(start.RightValue, end.RightValue, amount);
                ZoomValue = Components.EasingMath.Lerp(start.ZoomValue, end.ZoomValue, amount);
                RotationValue = Components.EasingMath.Lerp(start.RotationValue, end.RotationValue, amount);
                SkewValue = Components.EasingMath.Lerp(start.SkewValue, end.SkewValue, amount);
                BottomValue = Components.EasingMath.Lerp(start.BottomValue, end.BottomValue, amount);
                FrontValue = Components.EasingMath.Lerp(start.FrontValue, end.FrontValue, amount);
                BackValue = Components.EasingMath.Lerp(start.BackValue, end.BackValue, amount);
                TiltValue = Components.EasingMath.Lerp(start.TiltValue, end.TiltValue, amount);
                OpacityValue = Components.EasingMath.Lerp(start.OpacityValue, end.OpacityValue, amount);
                PanValue = Components.EasingMath.Lerp(start.PanValue, end.PanValue, amount);
                ScaleValue = Components.EasingMath.Lerp(start.ScaleValue, end.ScaleValue, amount);
            }
            // The base blend runs after this class's fields are set, and its result is returned
            // for both matching and non-matching keyframes.
            return base.Lerp(first, second, amount);
        }
        public override int GetAttributeIndex(string key)
        {
            // Table names map to 12 through 25. For example, the first name maps to 12, the anchor
            // mode.
            int index = AttributeNames.IndexOf(key);
            if (index >= 0)
            {
                return index + 12;
            }
            // Six further keys are checked only after the table lookup fails. They map onto
            // indices 17 to 22, the same slots as rotation through tilt, so two keys can address
            // one field.
            if (key == db.StringTable.pae(35378))
            {
                return 17;
            }
            if (key == db.StringTable.pae(35398))
            {
                return 18;
            }
            if (key == db.StringTable.pae(35430))
            {
                return 19;
            }
            if (key == db.StringTable.pae(35466))
            {
                return 20;
            }
            if (key == db.StringTable.pae(35514))
            {
                return 21;
            }
            if (key == db.StringTable.pae(35526))
            {
                return 22;
            }
            return base.GetAttributeIndex(key);
        }
        public override string GetAttributeName(int index)
        {
            // Only table names are returned for 12 through 25. The alternative keys above are
            // accepted when reading but never produced here.
            if (index >= 12 && index < 26)
            {
                return AttributeNames.GetName(index - 12);
            }
            return base.GetAttributeName(index);
        }
        public override int GetAttributeCount()
        {
            // This is the twelve inherited indices plus the fourteen table entries.
            return 26;
        }
        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            switch (index)
            {
                case 12:
                {
                    // The int is cast to the enum without a range check, so any 32-bit value read
                    // is stored as is.
                    AnchorMode = ((Effects2.BlendMode)Serialization.ReaderExtensions.ReadInt32(reader));
                    return true;
                }

                case 13:
                {
                    LeftValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 14:
                {
                    TopValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 15:
                {
                    RightValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 16:
                {
                    // The value is stored as read. A zero read here makes GetZoomInverse return 0.
                    ZoomValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 17:
                {
                    RotationValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 18:
                {
                    SkewValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 19:
                {
                    BottomValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 20:
                {
                    FrontValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 21:
                {
                    BackValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 22:
                {
                    TiltValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 23:
                {
                    OpacityValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 24:
                {
                    PanValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                case 25:
                {
                    ScaleValue = Serialization.ReaderExtensions.ReadSingle(reader);
                    return true;
                }

                default:
                {
                    return base.SetAttribute(index, reader);
                }
            }
        }
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            switch (index)
            {
                case 12:
                {
                    // The anchor mode is written as its int value, matching the int read in
                    // SetAttribute.
                    writer.Write((int)AnchorMode);
                    return true;
                }

                case 13:
                {
                    writer.Write(LeftValue);
                    return true;
                }

                case 14:
                {
                    writer.Write(TopValue);
                    return true;
                }

                case 15:
                {
                    writer.Write(RightValue);
                    return true;
                }

                case 16:
                {
                    writer.Write(ZoomValue);
                    return true;
                }

                case 17:
                {
                    writer.Write(RotationValue);
                    return true;
                }

                case 18:
                {
                    writer.Write(SkewValue);
                    return true;
                }

                case 19:
                {
                    writer.Write(BottomValue);
                    return true;
                }

                case 20:
                {
                    writer.Write(FrontValue);
                    return true;
                }

                case 21:
                {
                    writer.Write(BackValue);
                    return true;
                }

                case 22:
                {
                    writer.Write(TiltValue);
                    return true;
                }

                case 23:
                {
                    writer.Write(OpacityValue);
                    return true;
                }

                case 24:
                {
                    writer.Write(PanValue);
                    return true;
                }

                case 25:
                {
                    writer.Write(ScaleValue);
                    return true;
                }

                default:
                {
                    return base.GetAttribute(index, writer);
                }
            }
        }
        public override bool IsDefaultAttribute(int index)
        {
            switch (index)
            {
                case 12:
                {
                    // Each case compares with the default that Expose sets, so a freshly exposed
                    // keyframe reports every attribute as default.
                    return AnchorMode == Effects2.BlendMode.Normal;
                }

                case 13:
                {
                    return LeftValue.Equals(0.0000f);
                }

                case 14:
                {
                    return TopValue.Equals(0.0000f);
                }

                case 15:
                {
                    return RightValue.Equals(0.0000f);
                }

                case 16:
                {
                    // Uses exact float equality, so a blended value that is only close to 0.1
                    // counts as non-default.
                    return ZoomValue.Equals(0.1000f);
                }

                case 17:
                {
                    return RotationValue.Equals(0.0000f);
                }

                case 18:
                {
                    return SkewValue.Equals(0.0000f);
                }

                case 19:
                {
                    return BottomValue.Equals(0.0000f);
                }

                case 20:
                {
                    return FrontValue.Equals(0.0000f);
                }

                case 21:
                {
                    return BackValue.Equals(0.0000f);
                }

                case 22:
                {
                    return TiltValue.Equals(0.0000f);
                }

                case 23:
                {
                    // Opacity counts as default only at exactly 1.
                    return OpacityValue.Equals(1.0000f);
                }

                case 24:
                {
                    return PanValue.Equals(0.0000f);
                }

                case 25:
                {
                    return ScaleValue.Equals(0.0000f);
                }

                default:
                {
                    return base.IsDefaultAttribute(index);
                }
            }
        }
        static TweenTransform()
        {
            // The order of these fourteen names must follow the switch cases 12 to 25. Reordering
            // them would attach the names to different fields.
            AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(35550), db.StringTable.pae(35568), db.StringTable.pae(35596), db.StringTable.pae(35636), db.StringTable.pae(35670), db.StringTable.pae(35686), db.StringTable.pae(35716), db.StringTable.pae(35758), db.StringTable.pae(35804), db.StringTable.pae(35862), db.StringTable.pae(35884), db.StringTable.pae(35918), db.StringTable.pae(35942), db.StringTable.pae(35978) });
        }
    }
}
