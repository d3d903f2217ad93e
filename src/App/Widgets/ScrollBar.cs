using System;

namespace App.Widgets
{
	using Geometry = global::Geometry;
	using Input = global::Input;
	/// <summary>
	/// The scrollbar control.
	/// </summary>
	public class ScrollBar : AnchoredWidget
	{
		/// <summary>
		/// The control name.
		/// </summary>
		public const string TypeKey = "scrollbar";

		/// <summary>
		/// The path of the background image.
		/// </summary>
		protected string ImagePathText;

		/// <summary>
		/// The background image.
		/// </summary>
		protected Core2.Texture2 ImageHandle;

		/// <summary>
		/// The padding.
		/// </summary>
		protected Geometry.Bounds Padding;

		/// <summary>
		/// The background alignment.
		/// </summary>
		protected Geometry.Alignment ArrangeMode;

		/// <summary>
		/// The button layout mode.
		/// </summary>
		protected LayoutMode LayoutMode;

		/// <summary>
		/// The scrollbar orientation.
		/// </summary>
		protected Side PlacementSide;

		/// <summary>
		/// The thumb ratio.
		/// </summary>
		protected float Ratio;

		/// <summary>
		/// The thumb offset on last drag start.
		/// </summary>
		protected Geometry.Point DragOffset;

		/// <summary>
		/// The thumb.
		/// </summary>
		protected ButtonControl ThumbButton = new ButtonControl();

		/// <summary>
		/// The button that increases the value.
		/// </summary>
		protected ButtonControl IncreaseButton = new ButtonControl();

		/// <summary>
		/// The button that decreases the value.
		/// </summary>
		protected ButtonControl DecreaseButton = new ButtonControl();

		/// <summary>
		/// The value changed event.
		/// </summary>
		protected SourceHandler ValueChangedHandler;

		/// <summary>
		/// The scrollbar minimum value.
		/// </summary>
		protected int MinimumValue;

		/// <summary>
		/// The scrollbar maximum value.
		/// </summary>
		protected int MaximumValue;

		/// <summary>
		/// The scrollbar value.
		/// </summary>
		protected int CurrentValue;

		/// <summary>
		/// The arrow button change.
		/// </summary>
		protected int SmallStep;

		/// <summary>
		/// The repeat delay in ticks.
		/// </summary>
		protected int RepeatDelayTicks;

		/// <summary>
		/// The repeat counter.
		/// </summary>
		protected int RepeatCounter;

		/// <summary>
		/// The wheel scale factor.
		/// </summary>
		protected int WheelScaleFactor;

		/// <summary>
		/// Whether to hide when no change is possible.
		/// </summary>
		protected bool HideWhenFlat;

		/// <summary>
		/// The background draw list.
		/// </summary>
		protected Enumerators.ReusableList<Geometry2.ClipRegion> ThumbDrawList;

		/// <summary>
		/// The draw list.
		/// </summary>
		protected Enumerators.ReusableList<Geometry2.ClipRegion> DrawList;

		/// <summary>
		/// The attribute hash table.
		/// </summary>
		private static readonly Data2.AttributeNameTable AttributeNames;

		/// <summary>
		/// Initializes the <see cref = "ScrollBar"/> class.
		/// </summary>
		static ScrollBar()
		{
			Bootstrap.Bootstrap.pbr();

			AttributeNames = new Data2.AttributeNameTable(new string[]
				{
					db.StringTable.pae(44134), 
					db.StringTable.pae(44148), 
					db.StringTable.pae(44164), 
					db.StringTable.pae(44192), 
					db.StringTable.pae(44218), 
					db.StringTable.pae(44232), 
					db.StringTable.pae(44254), 
					db.StringTable.pae(44276), 
					db.StringTable.pae(44302)
				});
		}

		/// <summary>
		/// Initializes a new instance of the <see cref = "ScrollBar"/> class.
		/// </summary>
		public ScrollBar()
		{
			Bootstrap.Bootstrap.pbr();
			
			// Process the attributes.
			this.ImagePathText = string.Empty;
			this.ArrangeMode = Geometry.Alignment.Empty;

			// Set the other attributes.
			this.DragOffset = Geometry.Point.Zero;

			// Default range is 0 to 100 with a step of one, so the value moves in whole numbers
			// within that range until SetRange changes it.
			this.MaximumValue = 100;
			this.SmallStep = 1;
			// A held step button waits this many Held events before it starts repeating. The
			// counter must pass the delay, so 25 means the 27th Held event is the first to step.
			this.RepeatDelayTicks = 25;
			// A wheel delta is multiplied by this factor and truncated to int. With 100, a delta
			// of 0.05 gives a step of 5, and a delta below 0.01 gives no step at all.
			this.WheelScaleFactor = 100;
			// Both lists start with room for nine regions, which matches the nine pieces a
			// nine-slice background is built from.
			this.ThumbDrawList = new Enumerators.ReusableList<Geometry2.ClipRegion>(9);
			this.DrawList = new Enumerators.ReusableList<Geometry2.ClipRegion>(9);
		}

		/// <summary>
		/// Gets or sets the background image path.
		/// </summary>
		/// <value>The image path.</value>
		public string ImagePath
		{
			get
			{
				return this.ImagePathText;
			}

			set
			{
				// The reload and dirty mark happen only on a real change, so setting the same path
				// again does not reload the image.
				if (this.ImagePathText != value)
				{
					// Update the property.
					this.ImagePathText = value;

					// Update the background image.
					this.ImageHandle = Resources.ResourceManager.Instance.LoadImage(this.ImagePathText);

					// Mark the state as dirty.
					this.MarkDirty(16384);
				}
			}
		}

		/// <summary>
		/// Gets or sets the source of the increase button.
		/// </summary>
		/// <value>The button source.</value>
		public string IncreaseButtonCaption
		{
			get
			{
				return this.IncreaseButton.GetSource();
			}

			set
			{
				// Update the button source.
				if (this.IncreaseButton.GetSource() != value)
				{
					// Update the source.
					this.IncreaseButton.SetSource(value);

					// Mark the state as dirty.
					this.MarkDirty(32768);
				}
			}
		}

		/// <summary>
		/// Gets or sets the source of the decrease button.
		/// </summary>
		/// <value>The button source.</value>
		public string DecreaseButtonCaption
		{
			get
			{
				return this.DecreaseButton.GetSource();
			}

			set
			{
				// Update the button source.
				if (this.DecreaseButton.GetSource() != value)
				{
					// Update the source.
					this.DecreaseButton.SetSource(value);

					// Mark the state as dirty.
					this.MarkDirty(32768);
				}
			}
		}

		/// <summary>
		/// Gets and sets the source of the thumb.
		/// </summary>
		/// <value>The thumb source.</value>
		public string ThumbCaption
		{
			get
			{
				return this.ThumbButton.GetSource();
			}

			set
			{
				this.ThumbButton.SetSource(value);
			}
		}

		/// <summary>
		/// Gets or sets the background image.
		/// </summary>
		/// <value>The image.</value>
		public Core2.Texture2 Image
		{
			get
			{
				return this.ImageHandle;
			}

			set
			{
				// The comparison is by reference, so a different texture object with equal content
				// still counts as a change.
				if ((object)this.ImageHandle != (object)value)
				{
					// Update the property.
					this.ImageHandle = value;

					// Mark the state as dirty.
					this.MarkDirty(16384);
				}
			}
		}

		/// <summary>
		/// Gets or sets the background alignment.
		/// </summary>
		/// <value>The alignment.</value>
		public Geometry.Alignment Alignment
		{
			get
			{
				return this.ArrangeMode;
			}

			set
			{
				if (this.ArrangeMode != value)
				{
					this.ArrangeMode = value;
					this.MarkDirty(32768);
				}
			}
		}

		/// <summary>
		/// Gets or sets the button layout mode.
		/// </summary>
		/// <value>The layout mode.</value>
		public LayoutMode DisplayMode
		{
			get
			{
				return this.LayoutMode;
			}

			set
			{
				if (this.LayoutMode != value)
				{
					// Update the buttons.
					this.LayoutMode = value;

					// Mark the state as dirty.
					this.MarkDirty(32768);
				}
			}
		}

		/// <summary>
		/// Gets or sets the scrollbar orientation.
		/// </summary>
		/// <value>The orientation.</value>
		public Side Side
		{
			get
			{
				return this.PlacementSide;
			}

			set
			{
				if (this.PlacementSide != value)
				{
					// Update the orientation.
					this.PlacementSide = value;

					// Mark the state as dirty.
					this.MarkDirty(32768);
				}
			}
		}

		/// <summary>
		/// Gets or sets the scrollbar value.
		/// </summary>
		/// <value>The value.</value>
		public int Value
		{
			get
			{
				return this.CurrentValue;
			}

			set
			{
				this.SetValueClamped(value);
			}
		}

		/// <summary>
		/// Gets or sets the control minimum value.
		/// </summary>
		/// <value>The minimum value.</value>
		public int Minimum
		{
			get
			{
				return this.MinimumValue;
			}

			set
			{
				this.SetRange(value, this.MaximumValue);
			}
		}

		/// <summary>
		/// Gets or sets the control maximum value.
		/// </summary>
		/// <value>The maximum value.</value>
		public int Maximum
		{
			get
			{
				return this.MaximumValue;
			}

			set
			{
				this.SetRange(this.MinimumValue, value);
			}
		}

		/// <summary>
		/// Gets the decrease button.
		/// </summary>
		/// <value>The button.</value>
		public ButtonControl DecreaseControl
		{
			get
			{
				return this.DecreaseButton;
			}
		}

		/// <summary>
		/// Gets the increase button.
		/// </summary>
		/// <value>The button.</value>
		public ButtonControl IncreaseControl
		{
			get
			{
				return this.IncreaseButton;
			}
		}

		/// <summary>
		/// Gets the thumb.
		/// </summary>
		/// <value>The thumb.</value>
		public ButtonControl Thumb
		{
			get
			{
				return this.ThumbButton;
			}
		}

		/// <summary>
		/// Gets or sets the repeat delay.
		/// </summary>
		/// <value>The repeat delay in ticks.</value>
		public int RepeatDelay
		{
			get
			{
				return this.RepeatDelayTicks;
			}

			set
			{
				this.RepeatDelayTicks = value;
			}
		}

		/// <summary>
		/// Gets or sets the small change.
		/// </summary>
		/// <value>The small change.</value>
		public int SmallChange
		{
			get
			{
				return this.SmallStep;
			}

			set
			{
				this.SmallStep = value;
			}
		}

		/// <summary>
		/// Gets or sets the wheel scale.
		/// </summary>
		/// <value>The wheel scale.</value>
		public int WheelScale
		{
			get
			{
				return this.WheelScaleFactor;
			}

			set
			{
				this.WheelScaleFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to hide when no change is possible.
		/// </summary>
		/// <value>Whether to hide.</value>
		public bool HideOnSingleValue
		{
			get
			{
				return this.HideWhenFlat;
			}

			set
			{
				if (this.HideWhenFlat != value)
				{
					// Update the property.
					this.HideWhenFlat = value;

					// Update the visibility.
					if (this.MinimumValue == this.MaximumValue)
					{
						// Visibility is only touched while the range is flat. With a non-empty
						// range the bar stays visible whatever this flag says.
						this.Visible = this.HideWhenFlat == false;
					}
				}
			}
		}

		/// <summary>
		/// Occurs when [value changed].
		/// </summary>
		public event SourceHandler ValueChanged
		{
			add
			{
				// Removing the handler before adding it means the same handler is never subscribed
				// twice, so it is raised once per change.
				this.ValueChangedHandler -= value;
				this.ValueChangedHandler += value;
			}

			remove
			{
				this.ValueChangedHandler -= value;
			}
		}

		#region Methods

		/// <summary>
		/// Gets the name of the type.
		/// </summary>
		/// <returns>The name.</returns>
		public override string GetTypeName()
		{
			return db.StringTable.pae(44078);
		}

		/// <summary>
		/// Releases all managed resources held by the instance.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			this.ImageHandle = null;

			// Remove the event handlers.
			this.ValueChangedHandler = null;
		}

		/// <summary>
		/// Resets all the properties to their default values.
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			// Disable interaction.
			this.solid = true;
			// The bar itself is not click-through, so a click on it between the buttons stops at
			// the bar. The three child buttons' handlers are wired below.
			this.clickThrough = false;

			// Initialize the decrease button.
			this.DecreaseButton.Expose();
			this.DecreaseButton.SetLocked(true);
			this.DecreaseButton.SetClickThrough(false);
			this.DecreaseButton.SetKey(db.StringTable.pae(44100));

			// Expose can run more than once on the same instance, so each button is added as a
			// child only if it is not already one.
			if (!this.children2.Contains(this.DecreaseButton))
			{
				// Add the button to the collection.
				this.AddChild(this.DecreaseButton);
			}

			// Add the event handlers.
			this.DecreaseButton.StateChanged += this.OnButtonPointer;
			this.DecreaseButton.Clicked += this.OnButtonHold;

			// Initialize the increase button.
			this.IncreaseButton.Expose();
			this.IncreaseButton.SetLocked(true);
			this.IncreaseButton.SetClickThrough(false);
			this.IncreaseButton.SetKey(db.StringTable.pae(44110));

			if (!this.children2.Contains(this.IncreaseButton))
			{
				// Add the button to the collection.
				this.AddChild(this.IncreaseButton);
			}

			// Add the event handlers.
			this.IncreaseButton.StateChanged += this.OnButtonPointer;
			this.IncreaseButton.Clicked += this.OnButtonHold;

			// Initialize the thumb.
			this.ThumbButton.Expose();
			this.ThumbButton.SetLocked(true);
			this.ThumbButton.SetClickThrough(false);
			this.ThumbButton.SetKey(db.StringTable.pae(44120));

			if (!this.children2.Contains(this.ThumbButton))
			{
				// Add the button to the collection.
				this.AddChild(this.ThumbButton);
			}

			// Add the event handlers.
			this.ThumbButton.StateChanged += this.OnButtonPointer;
			this.ThumbButton.Clicked += this.OnButtonHold;

			// Set the custom attributes.
			this.ImagePathText = string.Empty;
			this.ImageHandle = null;
			// These reset values must match the checks in IsDefaultAttribute; otherwise a freshly
			// reset bar would save attributes it does not need.
			this.ArrangeMode = (Geometry.Alignment)Geometry.Defaults.Empty;
			this.LayoutMode = LayoutMode.Overlay;
			this.PlacementSide = Side.Left;
			this.Ratio = 0.0f;

			// SetRange returns early when the range is already 0 to 100, so in that case
			// visibility and the ratio are left as they were.
			this.SetRange(0, 100);

			// The value is written directly here, so no change event is raised during a reset.
			this.CurrentValue = 0;
			this.SyncRatio();
			this.RepeatDelayTicks = 25;
			this.SmallStep = 1;
			this.WheelScaleFactor = 100;
			this.HideWhenFlat = false;
		}

		/// <summary>
		/// Copies the values from the specified source.
		/// </summary>
		/// <param name="a">The source.</param>
		/// <returns>The <see cref = "Data2.ICopyable"/>.</returns>
		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			// Access the object.
			ScrollBar b = a as ScrollBar;

			// Check the object.
			if (b != null)
			{
				// Copy the attributes.
				this.ImagePath = b.ImagePath;
				// Image is copied after ImagePath, so the source texture object replaces whatever
				// the path setter just loaded.
				this.Image = b.Image;
				this.Alignment = b.Alignment;
				this.DisplayMode = b.DisplayMode;
				this.Side = b.Side;
				this.DecreaseControl.Copy(b.DecreaseControl);
				this.IncreaseControl.Copy(b.IncreaseControl);
				this.Thumb.Copy(b.Thumb);
				// The backing fields are assigned directly, so these copies mark nothing dirty and
				// raise no events. The range and the current value are not copied.
				this.RepeatDelayTicks = b.RepeatDelay;
				this.SmallStep = b.SmallChange;
				this.WheelScaleFactor = b.WheelScale;
				this.HideWhenFlat = b.HideOnSingleValue;
			}

			// Forward the call.
			return base.Copy(a);
		}

		/// <summary>
		/// Creates an exact clone of this instance.
		/// </summary>
		/// <returns>The <see cref = "Data2.ICopyable"/>.</returns>
		public override Data2.ICopyable Clone()
		{
			// Clone the instance.
			return new ScrollBar().Copy(this);
		}

		/// <summary>
		/// When overridden in a derived class, is called when the GUI Object is being drawn.
		/// </summary>
		/// <param name="a">The graphics manager.</param>
		protected override void OnDraw(Core2.ShapeRenderer a)
		{
			// Check the buffer.
			if (this.DrawList.GetCount() > 0)
			{
				// Apply the themes.
				a.SetFill(Core2.BlendState.Default);
				// The draw list is ready-made in absolute coordinates by UpdateFromState; drawing
				// only sets the default fill and stroke and submits it.
				a.SetStroke(Core2.DrawMode.Default);

				// Render the buffer.
				a.DrawList(this.DrawList);
			}
		}

		/// <summary>
		/// Called when the state of a control is updated.
		/// </summary>
		protected override void OnStateUpdate()
		{
			// Forward the call.
			base.OnStateUpdate();

			// Check the state.
			this.UpdateFromState();
		}

		/// <summary>
		/// Called when a drag starts on the object.
		/// </summary>
		/// <param name="a">The <see cref = "Input.PointerEvent"/>.</param>
		/// <param name="b">The position of the pointer.</param>
		public override void OnDragStarted(Input.PointerEvent a, Geometry.Point b)
		{
			// Forward the call.
			base.OnDragStarted(a, b);

			// Check the state.
			if (this.effectiveEnabled)
			{
				// Initialize the drag origin.
				this.DragOffset.SetXY(0, 0);

				// Access the entry.
				this.SetRatio(this.PositionToRatio(b - this.AbsolutePosition()));
			}
		}

		/// <summary>
		/// Called when the mouse wheel is turned.
		/// </summary>
		/// <param name="a">The delta.</param>
		public override void OnOpacityChanged(float a)
		{
			// Forward the call.
			base.OnOpacityChanged(a);

			// Check the state.
			if (this.effectiveEnabled)
			{
				// Update the scrollbar.
				switch (this.PlacementSide)
				{
					case Side.Left:
					case Side.Top:
						// On Left and Top sides a positive wheel delta lowers the value; on Bottom
						// and Right it raises it. With a factor of 100 and a delta of 0.03, Left
						// steps by -3.
						this.StepBy(-(int)(a * this.WheelScaleFactor));
						break;

					case Side.Bottom:
					case Side.Right:
						this.StepBy((int)(a * this.WheelScaleFactor));
						break;
				}
			}
		}

		/// <summary>
		/// Gets the attribute index.
		/// </summary>
		/// <param name="a">The name of the attribute.</param>
		/// <returns>The attribute index.</returns>
		public override int GetAttributeIndex(string a)
		{
			// Look up the attribute name.
			int index = AttributeNames.IndexOf(a);

			// Check the value.
			if (index >= 0)
			{
				// Adjust the index.
				return index + 14;
			}
			else
			{
				// Forward the call.
				return base.GetAttributeIndex(a);
			}
		}

		/// <summary>
		/// Gets the name of the attribute at the specified index.
		/// </summary>
		/// <param name="a">The index.</param>
		/// <returns>The name.</returns>
		public override string GetAttributeName(int a)
		{
			// Adjust the attribute index.
			if (a >= 14 && a < (14 + 9))
			{
				// Indices 14 to 22 belong to this class's nine names, and every other index is
				// passed to the base class. The 14 offset and the count of 9 have to match the
				// table built in the static constructor.
				return AttributeNames.GetName(a - 14);
			}
			else
			{
				return base.GetAttributeName(a);
			}
		}

		/// <summary>
		/// Gets the number of attributes.
		/// </summary>
		/// <returns>The count.</returns>
		public override int GetAttributeCount()
		{
			// This total covers 14 inherited attributes plus the nine declared here.
			return 14 + 9;
		}

		/// <summary>
		/// Sets the value of the specified attribute.
		/// </summary>
		/// <param name="a">The index of the attribute.</param>
		/// <param name="b">The value.</param>
		/// <returns>True if the attribute was found. False otherwise.</returns>
		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			// Update the property values.
			switch ((ScrollBarAttribute)a)
			{
				case ScrollBarAttribute.ImagePath:
				{
					// Update the string.
					this.ImagePath = Serialization.ReaderExtensions.ReadString(b);
					return true;
				}

				case ScrollBarAttribute.Alignment:
				{
					// Update the alignment.
					this.Alignment = Geometry.Alignment.Read(b);
					return true;
				}

				case ScrollBarAttribute.DisplayMode:
				{
					// Update the value.
					this.DisplayMode = (LayoutMode)Serialization.ReaderExtensions.ReadInt32(b);
					return true;
				}

				case ScrollBarAttribute.Side:
				{
					// Update the orientation.
					this.Side = (Side)Serialization.ReaderExtensions.ReadInt32(b);
					return true;
				}

				case ScrollBarAttribute.Range:
				{
					// Update the value.
					this.SetRange(Serialization.ReaderExtensions.ReadInt32(b), Serialization.ReaderExtensions.ReadInt32(b));
					return true;
				}

				case ScrollBarAttribute.DecreaseButtonCaption:
				{
					// Update the value.
					this.DecreaseControl.SetSource(Serialization.ReaderExtensions.ReadString(b));
					return true;
				}

				case ScrollBarAttribute.IncreaseButtonCaption:
				{
					// Update the value.
					this.IncreaseControl.SetSource(Serialization.ReaderExtensions.ReadString(b));
					return true;
				}

				case ScrollBarAttribute.ThumbCaption:
				{
					// Update the value.
					this.ThumbCaption = Serialization.ReaderExtensions.ReadString(b);
					return true;
				}

				case ScrollBarAttribute.HideOnSingleValue:
				{
					// Restore the state.
					this.HideOnSingleValue = Serialization.ReaderExtensions.ReadBool(b);
					return true;
				}
			}

			// Forward the call.
			return base.SetAttribute(a, b);
		}

		/// <summary>
		/// Returns the value of the specified attribute.
		/// </summary>
		/// <param name="a">The index of the attribute.</param>
		/// <param name="b">The value.</param>
		/// <returns>True if the attribute was found. False otherwise.</returns>
		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			// Update the property values.
			switch ((ScrollBarAttribute)a)
			{
				case ScrollBarAttribute.ImagePath:
				{
					// Write the string.
					b.Write(this.ImagePathText);
					return true;
				}

				case ScrollBarAttribute.Alignment:
				{
					// Write the alignment.
					Geometry.Alignment.Write(b, this.ArrangeMode);
					return true;
				}

				case ScrollBarAttribute.DisplayMode:
				{
					// Write the value.
					b.Write((int)this.LayoutMode);
					return true;
				}

				case ScrollBarAttribute.Side:
				{
					// Write the value.
					b.Write((int)this.PlacementSide);
					return true;
				}

				case ScrollBarAttribute.Range:
				{
					// Write the range.
					b.Write(this.MinimumValue);
					b.Write(this.MaximumValue);
					return true;
				}

				case ScrollBarAttribute.DecreaseButtonCaption:
				{
					// Write the value.
					b.Write(this.DecreaseControl.GetSource());
					return true;
				}

				case ScrollBarAttribute.IncreaseButtonCaption:
				{
					// Write the value.
					b.Write(this.IncreaseControl.GetSource());
					return true;
				}

				case ScrollBarAttribute.ThumbCaption:
				{
					// Write the value.
					b.Write(this.Thumb.GetSource());
					return true;
				}

				case ScrollBarAttribute.HideOnSingleValue:
				{
					// Write the value.
					b.Write(this.HideWhenFlat);
					return true;
				}
			}

			// Forward the call.
			return base.GetAttribute(a, b);
		}

		/// <summary>
		/// Returns whether the current value matches the default one for the specified attribute.
		/// </summary>
		/// <param name="a">The index of the attribute.</param>
		/// <returns>True if the current value matches the default. False otherwise.</returns>
		public override bool IsDefaultAttribute(int a)
		{
			// Check the index.
			switch ((ScrollBarAttribute)a)
			{
				case ScrollBarAttribute.ImagePath:
				{
					// Verify the value.
					return this.ImagePathText == string.Empty;
				}

				case ScrollBarAttribute.Alignment:
				{
					// Verify the value.
					return this.ArrangeMode.IsEmpty();
				}

				case ScrollBarAttribute.DisplayMode:
				{
					// Verify the value.
					return this.LayoutMode == LayoutMode.Overlay;
				}

				case ScrollBarAttribute.Side:
				{
					// Verify the value.
					return this.PlacementSide == Side.Left;
				}

				case ScrollBarAttribute.Range:
				{
					// Verify the value.
					return this.MinimumValue == 0 && this.MaximumValue == 100;
				}

				case ScrollBarAttribute.DecreaseButtonCaption:
				{
					// Verify the value.
					return this.DecreaseControl.GetSource() == string.Empty;
				}

				case ScrollBarAttribute.IncreaseButtonCaption:
				{
					// Verify the value.
					return this.IncreaseControl.GetSource() == string.Empty;
				}

				case ScrollBarAttribute.ThumbCaption:
				{
					// Verify the value.
					return this.Thumb.GetSource() == string.Empty;
				}

				case ScrollBarAttribute.HideOnSingleValue:
				{
					// Verify the value.
					return this.HideWhenFlat == false;
				}
			}

			// Inherited.
			switch ((CommonAttribute)a)
			{
				case CommonAttribute.ClickThrough:
				{
					// Check the control state.
					return this.clickThrough == false;
				}

				case CommonAttribute.Solid:
				{
					// Check the value.
					return this.solid;
				}
			}

			// Forward the call.
			return base.IsDefaultAttribute(a);
		}

		/// <summary>
		/// Updates the control state.
		/// </summary>
		protected void UpdateFromState()
		{
			// Check the image path.
			if (this.IsDirty(2) && !string.IsNullOrEmpty(this.ImagePathText))
			{
				// Cache the image path.
				string a = this.ImagePathText;

				// Update the image path.
				this.ImagePathText = string.Empty;
				// The path field is cleared first so the ImagePath setter sees a change and
				// reloads the image. Assigning the same path directly would be skipped.
				this.ImagePath = a;
			}

			// Check the shape changed flag.
			if (this.IsDirty(49152 | 256))
			{
				// Create the buffer.
				this.ThumbDrawList.Clear();

				// Check the image.
				if (this.ImageHandle != null && this.ImageHandle.HasImage())
				{
					// Build the shape.
					Data.TextLayoutEngine.AddNineSliceMeshes(this.ThumbDrawList, this.GetTrackBounds(), this.ImageHandle, this.ImageHandle.CellBounds(0), this.ArrangeMode, Core2.Color2.White);
				}
			}

			// Check the state change flag.
			if (this.IsDirty(53121))
			{
				// Create the buffer.
				this.DrawList.Clear();

				// Combine the buffers.
				Data.TextLayoutEngine.AppendShiftedOptional(this.DrawList, this.ThumbDrawList, this.AbsolutePosition(), false);

				// Clip the buffer.
				Data.TextLayoutEngine.ClipAll(this.DrawList, this.ContentBounds());
			}

			// Check the color change flag.
			if (this.IsDirty(53125))
			{
				// Update the children.
				this.DrawList.ForEach(c =>
					{
						// Update the buffer.
						c.SetBlendMode(this.wireColor);
					});
			}

			// Check the whether the orientation changed.
			if (this.IsDirty(65536 | 32768 | 256))
			{
				// Update the buttons.
				this.LayoutButtons();
			}

			// Check the if the scrollbar position changed.
			if (this.IsDirty(131072 | 65536 | 32768 | 256))
			{
				// Update the position of the thumb.
				this.LayoutThumb();
			}
		}

		/// <summary>
		/// Updates the thumb position.
		/// </summary>
		public void LayoutThumb()
		{
			// Revalidate the thumb.
			this.ThumbButton.ApplyExtent();

			// The thumb centre is the decrease button's length plus half the thumb plus the free
			// track times the ratio. For example, a width of 200, buttons of 20, a thumb of 40 and
			// a ratio of 0.5 give 20 + 20 + 60 = 100.
			Geometry.Point a = Geometry.Point.Zero;

			// Switch the orientation.
			switch (this.PlacementSide)
			{
				case Side.Left:
				{
					// Calculate the position.
					a.X = this.DecreaseButton.Width() + (this.ThumbButton.Width() >> 1) + (int)((this.Width() - this.DecreaseButton.Width() - this.IncreaseButton.Width() - this.ThumbButton.Width()) * this.Ratio);
					a.Y = this.Height() >> 1;
					break;
				}

				case Side.Bottom:
				{
					// Calculate the position.
					a.X = this.Width() >> 1;
					// On Bottom and Right the ratio is inverted, so a ratio of zero puts the thumb
					// at the far end from the decrease button.
					a.Y = this.DecreaseButton.Height() + (this.ThumbButton.Height() >> 1) + (int)((this.Height() - this.DecreaseButton.Height() - this.IncreaseButton.Height() - this.ThumbButton.Height()) * (1 - this.Ratio));
					break;
				}

				case Side.Right:
				{
					// Calculate the position.
					a.X = this.DecreaseButton.Width() + (this.ThumbButton.Width() >> 1) + (int)((this.Width() - this.DecreaseButton.Width() - this.IncreaseButton.Width() - this.ThumbButton.Width()) * (1 - this.Ratio));
					a.Y = this.Height() >> 1;
					break;
				}

				case Side.Top:
				{
					// Calculate the position.
					a.X = this.Width() >> 1;
					a.Y = this.DecreaseButton.Height() + (this.ThumbButton.Height() >> 1) + (int)((this.Height() - this.DecreaseButton.Height() - this.IncreaseButton.Height() - this.ThumbButton.Height()) * this.Ratio);
					break;
				}
			}

			// Set the position.
			this.ThumbButton.SetPosition(a - new Geometry.Point(this.ThumbButton.Width() >> 1, this.ThumbButton.Height() >> 1));
		}

		/// <summary>
		/// Updates the button positions.
		/// </summary>
		public void LayoutButtons()
		{
			// Revalidate the objects.
			this.DecreaseButton.ApplyExtent();
			this.IncreaseButton.ApplyExtent();

			// Check the orientation.
			switch (this.PlacementSide)
			{
				case Side.Left:
				{
					// Calculate the view position.
					this.DecreaseButton.SetPosition(new Geometry.Point(0, (this.Height() - this.DecreaseButton.Height()) >> 1));

					// Calculate the view position.
					this.IncreaseButton.SetPosition(new Geometry.Point(this.Width() - this.IncreaseButton.Width(), (this.Height() - this.IncreaseButton.Height()) >> 1));
					break;
				}

				case Side.Bottom:
				{
					// Calculate the view position.
					this.DecreaseButton.SetPosition(new Geometry.Point((this.Width() - this.DecreaseButton.Width()) >> 1, this.Height() - this.DecreaseButton.Height()));

					// Calculate the view position.
					this.IncreaseButton.SetPosition(new Geometry.Point((this.Width() - this.IncreaseButton.Width()) >> 1, 0));
					break;
				}

				case Side.Right:
				{
					// Calculate the view position.
					this.DecreaseButton.SetPosition(new Geometry.Point(this.Width() - this.DecreaseButton.Width(), (this.Height() - this.DecreaseButton.Height()) >> 1));

					// Calculate the view position.
					this.IncreaseButton.SetPosition(new Geometry.Point(0, (this.Height() - this.IncreaseButton.Height()) >> 1));
					break;
				}

				case Side.Top:
				{
					// Calculate the view position.
					this.DecreaseButton.SetPosition(new Geometry.Point((this.Width() - this.DecreaseButton.Width()) >> 1, 0));

					// Calculate the view position.
					this.IncreaseButton.SetPosition(new Geometry.Point((this.Width() - this.IncreaseButton.Width()) >> 1, this.Height() - this.IncreaseButton.Height()));
					break;
				}
			}
		}

		/// <summary>
		/// Gets the track region.
		/// </summary>
		/// <returns>The <see cref = "Geometry.Rect2"/>.</returns>
		protected Geometry.Rect2 GetTrackBounds()
		{
			// Access the region.
			Geometry.Rect2 a = this.LocalBounds();

			// Check the button configuration.
			if (this.LayoutMode == LayoutMode.Separate)
			{
				// Check the orientation.
				switch (this.PlacementSide)
				{
					case Side.Left:
					{
						// Adjust the region.
						a.SetWidth(a.GetWidth() - (this.DecreaseButton.Width() + this.IncreaseButton.Width()));
						a.SetLeft(a.GetLeft() + this.DecreaseButton.Width());
						break;
					}

					case Side.Bottom:
					{
						// Adjust the region.
						a.SetHeight(a.GetHeight() - (this.DecreaseButton.Height() + this.IncreaseButton.Height()));
						a.SetTop(a.GetTop() + this.IncreaseButton.Height());
						break;
					}

					case Side.Right:
					{
						// Adjust the region.
						a.SetWidth(a.GetWidth() - (this.DecreaseButton.Width() + this.IncreaseButton.Width()));
						a.SetLeft(a.GetLeft() + this.IncreaseButton.Width());
						break;
					}

					case Side.Top:
					{
						// Adjust the region.
						a.SetHeight(a.GetHeight() - (this.DecreaseButton.Height() + this.IncreaseButton.Height()));
						a.SetTop(a.GetTop() + this.DecreaseButton.Height());
						break;
					}
				}
			}

			// Return the region.
			return a;
		}

		/// <summary>
		/// Handles the pointer events of the scroll bar components.
		/// </summary>
		/// <param name="a">The component.</param>
		/// <param name="b">The action.</param>
		/// <param name="g">The <see cref="ShapeState"/>.</param>
		protected void OnButtonPointer(Widget a, PointerEventKind b, ShapeState g)
		{
			// Check the state.
			if (this.effectiveEnabled == false)
			{
				return;
			}

			// Verify the action.
			switch (b)
			{
				case PointerEventKind.Down:
				{
					// Check the object.
					if (a == this.ThumbButton)
					{
						// Record the drag orgin.
						this.DragOffset = g.bounds - (Geometry.Point)a.Extent() / 2 - a.AbsolutePosition();
					}

					// Check the object.
					if (a == this.IncreaseButton || a == this.DecreaseButton)
					{
						// Update the value.
						this.SetValueClamped(this.CurrentValue + (a == this.IncreaseButton ? this.SmallStep : -this.SmallStep));
						// A press steps once and restarts the hold counter, so repeating starts
						// only after the delay.
						this.RepeatCounter = 0;
					}
					
					break;
				}

				case PointerEventKind.Drag:
				{
					// Verify the object.
					if (a != this.ThumbButton)
					{
						break;
					}

					// Calculate the value.
					float value = this.PositionToRatio(g.bounds + a.Position() - a.AbsolutePosition());

					// Update the slider value.
					this.SetRatio(value);

					// Mark the state as dirty.
					this.UpdateState();
					break;
				}

				case PointerEventKind.Wheel:
				{
					// Check the orientation.
					switch (this.PlacementSide)
					{
						case Side.Left:
						case Side.Top:
						{
							// Update the value.
							this.StepBy(-(int)(g.opacity * this.WheelScaleFactor));
							break;
						}

						case Side.Bottom:
						case Side.Right:
						{
							// Update the value.
							this.StepBy((int)(g.opacity * this.WheelScaleFactor));
							break;
						}
					}

					break;
				}
			}
		}

		/// <summary>
		/// Repeats the button step while a button is held.
		/// </summary>
		/// <param name="a">The button.</param>
		/// <param name="b">The action.</param>
		/// <param name="g">The drag arguments.</param>
		protected void OnButtonHold(ButtonControl a, ButtonEventKind b, DragArgs g)
		{
			// Check the state.
			if (this.effectiveEnabled == false)
			{
				return;
			}

			// Check the action.
			switch (b)
			{
				case ButtonEventKind.Held:
				{
					// Check the button.
					if (a == this.IncreaseButton || a == this.DecreaseButton)
					{
						// Check the state.
						if (this.RepeatCounter > this.RepeatDelayTicks)
						{
							// Update the position.
							this.SetValueClamped(this.CurrentValue + (a == this.IncreaseButton ? this.SmallStep : -this.SmallStep));
						}
						else
						{
							// Update the state.
							this.RepeatCounter++;
						}
					}

					break;
				}
			}
		}

		/// <summary>
		/// Updates the scroll bar bounds.
		/// </summary>
		/// <param name="a">The minimum value.</param>
		/// <param name="b">The maximum value.</param>
		public void SetRange(int a, int b)
		{
			// Check the values.
			if (this.MinimumValue == a && this.MaximumValue == b)
			{
				return;
			}

			// Update the attributes.
			this.MinimumValue = a;
			this.MaximumValue = b;

			// Adjust the value.
			if (this.CurrentValue > this.MaximumValue)
			{
				this.SetValueClamped(this.MaximumValue);
			}
			else if (this.CurrentValue < this.MinimumValue)
			{
				this.SetValueClamped(this.MinimumValue);
			}

			// Update the visibility.
			if (this.MinimumValue == this.MaximumValue)
			{
				this.Visible = this.HideWhenFlat == false;
				// With an empty range the thumb is hidden and both buttons have SetEnabled(false),
				// whether or not the bar itself is hidden.
				this.ThumbButton.Visible = false;
				this.DecreaseButton.SetEnabled(false);
				this.IncreaseButton.SetEnabled(false);
			}
			else
			{
				this.Visible = true;
				this.ThumbButton.Visible = true;
				this.DecreaseButton.SetEnabled(true);
				this.IncreaseButton.SetEnabled(true);
			}

			// Update the slider.
			this.SyncRatio();

			// Mark the shape as dirty.
			this.MarkDirty(65536);
		}

		/// <summary>
		/// Updates the scroll bar value.
		/// </summary>
		/// <param name="a">The value.</param>
		public void SetValueClamped(int a)
		{
			// Check the value.
			if (a == this.CurrentValue)
			{
				return;
			}

			// Update the value.
			this.CurrentValue = a;

			// Check the value.
			this.CurrentValue = Math.Min(this.CurrentValue, this.MaximumValue);
			this.CurrentValue = Math.Max(this.CurrentValue, this.MinimumValue);

			// Update the slider.
			this.SyncRatio();

			// Check the event handler.
			if (this.ValueChangedHandler != null)
			{
				// Raise the event.
				this.ValueChangedHandler(this, SourceChange.Changed);
			}
		}

		/// <summary>
		/// Adjusts the scroll bar value.
		/// </summary>
		/// <param name="a">The delta.</param>
		public void StepBy(int a)
		{
			// Update the value.
			this.SetValueClamped(this.CurrentValue + a);
		}

		/// <summary>
		/// Gets the ratio from the specified position.
		/// </summary>
		/// <param name="a">The position.</param>
		/// <returns>The ratio.</returns>
		protected float PositionToRatio(Geometry.Point a)
		{
			// Initialize the scrollbar value.
			float value = 0f;

			// Verify the orientation.
			switch (this.PlacementSide)
			{
				case Side.Left:
				{
					// Calculate the value.
					value = ((a.X - this.DragOffset.X - (this.ThumbButton.Width() >> 1) - this.DecreaseButton.Width()) + 0.5f) / (this.Width() - this.ThumbButton.Width() - this.DecreaseButton.Width() - this.IncreaseButton.Width());

					break;
				}

				case Side.Bottom:
				{
					// Calculate the value.
					value = ((this.Height() - a.Y + this.DragOffset.Y - (this.ThumbButton.Height() >> 1) - this.IncreaseButton.Height()) + 0.5f) / (this.Height() - this.ThumbButton.Height() - this.DecreaseButton.Height() - this.IncreaseButton.Height());

					break;
				}

				case Side.Right:
				{
					// Calculate the value.
					value = ((this.Width() - a.X + this.DragOffset.X - (this.ThumbButton.Width() >> 1) - this.IncreaseButton.Width()) + 0.5f) / (this.Width() - this.ThumbButton.Width() - this.DecreaseButton.Width() - this.IncreaseButton.Width());

					break;
				}

				case Side.Top:
				{
					// Calculate the value.
					value = ((a.Y - this.DragOffset.Y - (this.ThumbButton.Height() >> 1) - this.DecreaseButton.Height()) + 0.5f) / (this.Height() - this.ThumbButton.Height() - this.DecreaseButton.Height() - this.IncreaseButton.Height());

					break;
				}
			}

			// Allow scroll bar value limits.
			value = Math.Max(Math.Min(value, 1), 0);

			// Return the value.
			return value;
		}

		/// <summary>
		/// Updates the scroll bar ratio.
		/// </summary>
		/// <param name="a">The ratio.</param>
		protected void SetRatio(float a)
		{
			// Allow scrollbar value limits.
			float value = Math.Max(Math.Min(a, 1f), 0f);

			// Check the value.
			if (this.Ratio.Equals(value))
			{
				return;
			}

			// Update the value.
			this.Ratio = a;

			// Update the value.
			this.CurrentValue = this.MinimumValue + Convert.ToInt32((this.MaximumValue - this.MinimumValue) * this.Ratio);

			// Check the event handler.
			if (this.ValueChangedHandler != null)
			{
				// Raise the event.
				this.ValueChangedHandler(this, SourceChange.Changed);
			}

			// Mark the state as dirty.
			this.MarkDirty(131072);
		}

		/// <summary>
		/// Updates the thumb ratio from the value.
		/// </summary>
		protected void SyncRatio()
		{
			// Initialize the scrollbar value.
			float value = 0f;

			// Calculate the value.
			if (this.MaximumValue != this.MinimumValue)
			{
				// For a value of 25 in the range 0 to 100 the ratio is 0.25. A flat range always
				// gives 0, which avoids dividing by zero.
				value = (float)(this.CurrentValue - this.MinimumValue) / (float)(this.MaximumValue - this.MinimumValue);
			}

			// Allow scrollbar slider limits.
			value = Math.Max(Math.Min(value, 1), 0);

			// Check the value.
			if (this.Ratio.Equals(value))
			{
				// Thumb layout is marked dirty only when the ratio really changes.
				return;
			}

			// Update the value.
			this.Ratio = value;

			// Mark the state as dirty.
			this.MarkDirty(131072);
		}

		#endregion
	}
}
