using System;

namespace App.Widgets
{
	using Geometry = global::Geometry;
	/// <summary>
	/// The slider.
	/// </summary>
	public class Slider : ProgressBar
	{
		/// <summary>
		/// The control name.
		/// </summary>
		public const string TypeKey = "slider";

		/// <summary>
		/// The thumb offset on last drag start.
		/// </summary>
		protected Geometry.Point DragOrigin;

		/// <summary>
		/// The thumb.
		/// </summary>
		protected ButtonControl Thumb = new ButtonControl();

		/// <summary>
		/// The value changed handler.
		/// </summary>
		protected SliderChangedHandler ChangedHandler;

		/// <summary>
		/// The attribute hash table.
		/// </summary>
		private static readonly Data2.AttributeNameTable AttributeNames;

		/// <summary>
		/// Initializes the <see cref = "Slider"/> class.
		/// </summary>
		static Slider()
		{
			Bootstrap.Bootstrap.pbr();

			// The single name here becomes attribute index 21, just after the range inherited from
			// ProgressBar.
			AttributeNames = new Data2.AttributeNameTable(new string[]
				{
					db.StringTable.pae(44340)
				});
		}

		/// <summary>
		/// Initializes a new instance of the <see cref = "Slider"/> class.
		/// </summary>
		public Slider()
		{
			Bootstrap.Bootstrap.pbr();

			// Initialize the attributes.
			this.DragOrigin = Geometry.Point.Zero;
		}

		/// <summary>
		/// Gets or sets the thumb source.
		/// </summary>
		/// <value>The thumb source.</value>
		public string ThumbCaption
		{
			get
			{
				return this.Thumb.GetSource();
			}

			set
			{
				this.Thumb.SetSource(value);
			}
		}

		/// <summary>
		/// Gets or sets the value changed handler.
		/// </summary>
		/// <value>The handler.</value>
		public SliderChangedHandler OnValueChanged
		{
			get
			{
				return this.ChangedHandler;
			}

			set
			{
				this.ChangedHandler = value;
			}
		}

		/// <summary>
		/// Gets the thumb.
		/// </summary>
		/// <value>The thumb.</value>
		public ButtonControl ThumbStyle
		{
			get
			{
				return this.Thumb;
			}
		}

		#region Methods

		/// <summary>
		/// Gets the name of the type.
		/// </summary>
		/// <returns>The name.</returns>
		public override string GetTypeName()
		{
			return db.StringTable.pae(44324);
		}

		/// <summary>
		/// Releases all managed resources held by the instance.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// The slider disposes its thumb itself after the base class has been disposed.
			this.Thumb.Dispose();
		}

		/// <summary>
		/// Resets all the properties to their default values.
		/// </summary>
		public override void Expose()
		{
			base.Expose();

			// Disable interaction.
			this.solid = true;
			// The slider body is not click-through, so a click on it stops at the slider; only the
			// thumb handles pointer input.
			this.clickThrough = false;

			// Check the object.
			if (!this.children2.Contains(this.Thumb))
			{
				// Add the thumb to the collection.
				this.AddChild(this.Thumb);
			}

			// Initialize the thumb.
			this.Thumb.Expose();
			// The thumb is locked and has SetClickThrough(false) after Expose, because Expose resets it
			// first.
			this.Thumb.SetLocked(true);
			this.Thumb.SetClickThrough(false);

			// Add the event handlers.
			this.Thumb.StateChanged += this.OnThumbPointer;
		}

		/// <summary>
		/// Copies the values from the specified source.
		/// </summary>
		/// <param name="a">The source.</param>
		/// <returns>The <see cref = "Data2.ICopyable"/>.</returns>
		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			// Access the instance.
			Slider b = a as Slider;

			// Check the instance.
			if (b != null)
			{
				// Copy the attributes.
				this.ThumbStyle.Copy(b.ThumbStyle);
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
			return new Slider().Copy(this);
		}

		/// <summary>
		/// When overridden in a derived class, is called when the GUI Object is being drawn.
		/// </summary>
		/// <param name="a">The graphics manager.</param>
		protected override void OnDraw(Core2.ShapeRenderer a)
		{
			// Forward the call.
			base.OnDraw(a);
		}

		/// <summary>
		/// Called when the state of a control is updated.
		/// </summary>
		protected override void OnStateUpdate()
		{
			// Revalidate the thumb.
			this.Thumb.ApplyExtent();

			// Forward the call.
			base.OnStateUpdate();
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
			if (this.effectiveEnabled == false)
			{
				return;
			}

			// Check the orientation.
			switch (this.FillDirection)
			{
				case SliderOrientation.LeftToRight:
				case SliderOrientation.TopToBottom:
				{
					// Update the value.
					this.AddValue(-a);
					break;
				}

				case SliderOrientation.BottomToTop:
				case SliderOrientation.RightToLeft:
				{
					// Update the value.
					this.AddValue(a);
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
				return index + 21;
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
			if (a >= 21 && a < (21 + 1))
			{
				// Index 21 is the slider's only own attribute; every other index is handled by
				// ProgressBar.
				return AttributeNames.GetName(a - 21);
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
			return 21 + 1;
		}

		/// <summary>
		/// Sets the value of the specified attribute.
		/// </summary>
		/// <param name="a">The index of the attribute.</param>
		/// <param name="b">The value.</param>
		/// <returns>True if the attribute was found. False otherwise.</returns>
		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			// Verify the index.
			switch ((SliderAttribute)a)
			{
				case SliderAttribute.ThumbCaption:
				{
					// Update the value.
					this.ThumbCaption = Serialization.ReaderExtensions.ReadString(b);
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
			// Verify the index.
			switch ((SliderAttribute)a)
			{
				case SliderAttribute.ThumbCaption:
				{
					// Write the value.
					b.Write(this.ThumbCaption);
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
			switch ((SliderAttribute)a)
			{
				case SliderAttribute.ThumbCaption:
				{
					// Verify the value.
					return this.ThumbCaption == string.Empty;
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
		/// Sets the current value.
		/// </summary>
		/// <param name="a">The value.</param>
		public override void SetValue(float a)
		{
			// Check the value.
			if (this.Value.Equals(a))
			{
				return;
			}

			// Forward the call.
			base.SetValue(a);

			// Check the event handler.
			if (this.ChangedHandler != null)
			{
				// Raise the event.
				this.ChangedHandler(this, PropertyEventKind.ValueChanged);
			}
		}

		/// <summary>
		/// Updates the thumb position.
		/// </summary>
		public override void ComputeFillPosition()
		{
			// Switch the orientation.
			switch (this.FillDirection)
			{
				case SliderOrientation.LeftToRight:
				{
					// Calculate the position.
					this.FillRect.X = (int)Math.Round((this.Width() - this.Thumb.Width()) * (double)this.Value) + (this.Thumb.Width() >> 1);
					this.FillRect.Y = this.Height() >> 1;
					break;
				}

				case SliderOrientation.BottomToTop:
				{
					// Calculate the position.
					this.FillRect.X = this.Width() >> 1;
					// BottomToTop and RightToLeft use one minus the value, so a value of zero puts
					// the thumb at the bottom or right.
					this.FillRect.Y = (int)Math.Round((this.Height() - this.Thumb.Height()) * (double)(1 - this.Value)) + (this.Thumb.Height() >> 1);
					break;
				}

				case SliderOrientation.RightToLeft:
				{
					// Calculate the position.
					this.FillRect.X = (int)Math.Round((this.Width() - this.Thumb.Width()) * (double)(1 - this.Value)) + (this.Thumb.Width() >> 1);
					this.FillRect.Y = this.Height() >> 1;
					break;
				}

				case SliderOrientation.TopToBottom:
				{
					// Calculate the position.
					this.FillRect.X = this.Width() >> 1;
					this.FillRect.Y = (int)Math.Round((this.Height() - this.Thumb.Height()) * (double)this.Value) + (this.Thumb.Height() >> 1);
					break;
				}
			}

			// Set the position.
			this.Thumb.SetPosition(this.FillRect - new Geometry.Point(this.Thumb.Width() >> 1, this.Thumb.Height() >> 1));
		}

		/// <summary>
		/// Handles the pointer events of the thumb.
		/// </summary>
		/// <param name="a">The sender.</param>
		/// <param name="b">The action.</param>
		/// <param name="g">The pointer state.</param>
		private void OnThumbPointer(Widget a, PointerEventKind b, ShapeState g)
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
					// Record the drag orgin.
					this.DragOrigin = g.bounds - (Geometry.Point)a.Extent() / 2 - a.AbsolutePosition();

					break;
				}

				case PointerEventKind.Drag:
				{
					// Calculate the value.
					float value = this.PositionToValue(g.bounds + a.Position() - a.AbsolutePosition());

					// Check the value.
					if (this.Value.Equals(value))
					{
						break;
					}

					// Update the slider value.
					this.SetValue(value);

					// Mark the state as dirty.
					this.UpdateState();

					break;
				}

				case PointerEventKind.Wheel:
				{
					// Check the orientation.
					switch (this.FillDirection)
					{
						case SliderOrientation.LeftToRight:
						case SliderOrientation.TopToBottom:
						{
							// Update the value.
							this.AddValue(-g.opacity);
							break;
						}

						case SliderOrientation.BottomToTop:
						case SliderOrientation.RightToLeft:
						{
							// Update the value.
							this.AddValue(g.opacity);
							break;
						}
					}

					break;
				}
			}
		}

		/// <summary>
		/// Gets the value from the specified position.
		/// </summary>
		/// <param name="a">The position.</param>
		/// <returns>The value.</returns>
		private float PositionToValue(Geometry.Point a)
		{
			// Initialize the value.
			float value = 0f;

			// Verify the orientation.
			switch (this.FillDirection)
			{
				case SliderOrientation.LeftToRight:
				{
					// Calculate the value.
					value = (float)(a.X - this.DragOrigin.X - (this.Thumb.Width() >> 1)) / (this.Width() - this.Thumb.Width());
					break;
				}

				case SliderOrientation.BottomToTop:
				{
					// Calculate the value.
					value = (float)(this.Height() - a.Y + this.DragOrigin.Y - (this.Thumb.Height() >> 1)) / (this.Height() - this.Thumb.Height());
					break;
				}

				case SliderOrientation.RightToLeft:
				{
					// Calculate the value.
					value = (float)(this.Width() - a.X + this.DragOrigin.X - (this.Thumb.Width() >> 1)) / (this.Width() - this.Thumb.Width());
					break;
				}

				case SliderOrientation.TopToBottom:
				{
					// Calculate the value.
					value = (float)(a.Y - this.DragOrigin.Y - (this.Thumb.Height() >> 1)) / (this.Height() - this.Thumb.Height());
					break;
				}
			}

			// Allow value limits.
			return Math.Min(Math.Max(value, 0), 1);
		}

		#endregion
	}
}
