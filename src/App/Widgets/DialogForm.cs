/*
 * Two popup form widgets: ToolForm closes itself when a pointer event lands outside it, and
 * DialogForm adds placement against an anchor rectangle. ToolForm adds HandleStateEvent to
 * ModuleHost's ObjectEntered in OnAttached and removes it in OpenModuleDocs. While the exclusive
 * flag is set, a position outside the form's absolute bounds makes FormManager close the form's
 * module. Both classes append their own attribute names after the base indexes, so DialogForm's
 * index 17 follows ToolForm's 16. DialogForm's setters raise dirty bits, and OnStateUpdate then
 * runs PositionPopup, which places the popup by the anchor and fits it into the page rectangle.
 */
using Core2;
using Alignment = Core2.Alignment;
using Data2;
using Geometry;
using Input;
using Serialization;

namespace App.Widgets
{
	public class ToolForm:FormWidget
	{
		public const string ToolFormName="ToolForm";
		/// <summary>
		/// True at construction and again after Expose; IsDefaultAttribute reports it as default
		/// only while it is true.
		/// </summary>
		private bool exclusive = true;
		/// <summary>
		/// Single-entry name table whose position 0 is shifted by 16 in GetAttributeIndex.
		/// </summary>
		static readonly AttributeNameTable parser = new AttributeNameTable(new string[]{"Exclusive"});
		public ToolForm():base()
		{
		}
		/// <summary>
		/// Reads and writes the same flag that HandleStateEvent tests.
		/// </summary>
		public bool IsVisible()
		{
			return exclusive;
		}
		public void SetVisible(bool value)
		{
			exclusive = value;
		}
		public override string GetFormSubtype()
		{
			return ToolFormName;
		}
		public override void Expose()
		{
			base.Expose();
			this.exclusive = true;
		}
		/// <summary>
		/// The flag is copied only from another ToolForm, but base.Copy runs for any source.
		/// </summary>
		public override ICopyable Copy(ICopyable other)
		{
			ToolForm rhs = other as ToolForm;
			if (rhs!=null)
			{
				this.exclusive = rhs.exclusive;
			}
			return base.Copy(other);
		}
		public override ICopyable Clone()
		{
			return new ToolForm().Copy(this);
		}
		public override void OnAttached()
		{
			base.OnAttached();
			// Each attach adds one subscription, and OpenModuleDocs removes one with an equal
			// delegate, because delegates with the same target and method compare equal.
			ModuleHost.Instance.ObjectEntered += new StateHandler(HandleStateEvent);
		}
		public override void OpenModuleDocs()
		{
			base.OpenModuleDocs();
			ModuleHost.Instance.ObjectEntered -= new StateHandler(HandleStateEvent);
		}
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
		}
		/// <summary>
		/// The base class uses indexes 0 to 15, and Exclusive is index 16, which gives 17 in all.
		/// DialogForm builds on this by starting at 17.
		/// </summary>
		public override int GetAttributeIndex(string name)
		{
			int ret = parser.IndexOf(name);
			if (ret >= 0)
			{
				return ret + 16;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			// Only index 16 belongs to this class; its table position is the index minus 16.
			if (index >= 16 && index < 17)
			{
				return parser.GetName(index - 16);
			}
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount()
		{
			return 17;
		}
		public override bool SetAttribute(int index, AttributeReader r)
		{
			// Indexes other than Exclusive fall through to the base class.
			switch ((ToolFormAttribute)index)
			{
				case ToolFormAttribute.Exclusive:
					this.exclusive = ReaderExtensions.ReadBool(r);
					return true;
			}
			return base.SetAttribute(index, r);
		}
		public override bool GetAttribute(int index, AttributeWriter w)
		{
			switch ((ToolFormAttribute)index)
			{
				case ToolFormAttribute.Exclusive:
					w.Write(this.exclusive);
					return true;
			}
			return base.GetAttribute(index, w);
		}
		public override bool IsDefaultAttribute(int index)
		{
			switch ((ToolFormAttribute)index)
			{
				case ToolFormAttribute.Exclusive:
					return this.exclusive;
			}
			return base.IsDefaultAttribute(index);
		}
		protected void HandleStateEvent(PointerEvent sender, Point position)
		{
			if (exclusive)
			{
				// A position inside the absolute bounds leaves the form open.
				if (!AbsoluteBounds().ContainsHalfOpen(position))
				{
					// The explicit cast throws if Module is a non-null object of another type.
					FormManager.Instance.CloseForm((PageModule)Module);
				}
			}
		}
	}
	public class DialogForm:ToolForm
	{
		public const string ToolTipFormName="ToolTipForm";

		/// <summary>
		/// OnAttached, OpenModuleDocs and Dispose drop this reference, and TryTranslate reads
		/// format args from its caption.
		/// </summary>
		protected ITextOwner attachedModule;
		protected ITextOwner Source => attachedModule;
		protected Rect2 anchorRect = Rect2.Empty;
		/// <summary>
		/// Expose restores -1 and IsDefaultAttribute tests for it; unless it equals Center or
		/// Right, PositionPopup keeps the popup's left edge at the anchor's left.
		/// </summary>
		protected Alignment alignment = (Alignment)(-1);
		static readonly AttributeNameTable parser = new AttributeNameTable(new string[]{"Align"});
		public Alignment GetAlignment()
		{
			return this.alignment;
		}
		public void SetAlignment(Alignment value)
		{
			// Only a real change raises bit 0x4000, so assigning the same value does not trigger
			// repositioning.
			if (this.alignment != value)
			{
				this.alignment = value;
				SetDirty(0x4000u);
			}
		}
		protected void SetDirty(uint flags) => MarkDirty(flags);
		public ITextOwner GetModule()
		{
			return this.attachedModule;
		}
		public void SetModule(ITextOwner value)
		{
			if (this.attachedModule !=value)
			{
				this.attachedModule = value;
				// Bit 0x8000 lies outside PositionPopup's mask 20353 (0x4F81).
				this.SetDirty(0x8000u);
			}
		}
		public Rect2 GetAnchor()
		{
			return this.anchorRect;
		}
		public void SetAnchor(Rect2 value)
		{
			if (this.anchorRect != value)
			{
				this.anchorRect = value;
				this.SetDirty(0x4000u);
			}
		}
		public override string GetFormSubtype()
		{
			return ToolTipFormName;
		}
		public override void Expose()
		{
			base.Expose();
			// The resets go through the setters, so they raise bit 0x4000 whenever they change
			// something.
			this.SetAlignment((Alignment)(-1));
			this.SetAnchor(Rect2.Empty);
		}
		public override void Dispose()
		{
			// Only the reference is dropped; the caption's Module is not cleared here, unlike in
			// OnAttached.
			this.attachedModule = null;
			base.Dispose();
		}
		public override ICopyable Copy(ICopyable other)
		{
			DialogForm rhs = other as DialogForm;
			if (rhs!=null)
			{
				// Only alignment is copied; the anchor and the attached module stay as they were.
				this.SetAlignment(rhs.alignment);
			}
			return base.Copy(other);
		}
		public override ICopyable Clone()
		{
			return new DialogForm().Copy(this);
		}
		public override void OnAttached()
		{
			base.OnAttached();
			if (attachedModule != null)
			{
				// The caption is unlinked from its module before the reference is forgotten.
				attachedModule.GetCaption().Module = null;
				attachedModule = null;
			}
		}
		public override void OpenModuleDocs()
		{
			base.OpenModuleDocs();
			if (attachedModule != null)
			{
				attachedModule.GetCaption().Module = null;
				attachedModule = null;
			}
		}
		protected override void OnStateUpdate()
		{
			PositionPopup();
			base.OnStateUpdate();
		}
		public override bool TryTranslate(string key, ref string message)
		{
			// Without a module or caption format args there is no translation, and message is left
			// untouched.
			if (this.attachedModule == null || this.attachedModule.GetCaption().GetFormatArgs() == null)
			{
				return false;
			}
			return this.attachedModule.GetCaption().GetFormatArgs().TryTranslate(key, ref message);
		}
		public override int GetAttributeIndex(string name)
		{
			int ret = parser.IndexOf(name);
			if (ret >= 0)
			{
				// "Align" gets index 17, right after ToolForm's 16, which makes the count 18.
				return ret + 17;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			if (index >= 17 && index < 18)
			{
				return parser.GetName(index-17);
			}
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount()
		{
			return 18;
		}
		public override bool SetAttribute(int index, AttributeReader r)
		{
			switch ((ToolTipFormAttribute)index)
			{
				case ToolTipFormAttribute.Align:
					// Read as Int32 and cast, so any stored number is accepted, including -1.
					this.SetAlignment((Alignment)ReaderExtensions.ReadInt32(r));
					return true;
			}
			return base.SetAttribute(index, r);
		}
		public override bool GetAttribute(int index, AttributeWriter w)
		{
			switch ((ToolTipFormAttribute)index)
			{
				case ToolTipFormAttribute.Align:
					w.Write((int)this.alignment);
					return true;
			}
			return base.GetAttribute(index, w);
		}
		public override bool IsDefaultAttribute(int index)
		{
			switch ((ToolTipFormAttribute)index)
			{
				case ToolTipFormAttribute.Align:
					return alignment == (Alignment)(-1);
			}
			return base.IsDefaultAttribute(index);
		}
		protected void PositionPopup()
		{
			// Mask 20353 (0x4F81) includes the 0x4000 bit raised by SetAlignment and SetAnchor.
			if (IsDirty(20353u))
			{
				// Starts at the anchor's min corner with the form's extent; the top then moves by
				// minus the height.
				Rect2 rect = new Rect2(anchorRect.Min, Extent());
				rect.SetTop(rect.GetTop() - rect.GetHeight());
				switch (this.alignment)
				{
					case Alignment.Center:
						// The shift applies to the whole width difference, because >> binds looser
						// than minus: anchor left 40, width 60 and popup width 20 give 40 + (40 >>
						// 1) = 60. A wider popup rounds down, as in -15 >> 1 = -8.
						rect.SetLeft(anchorRect.Min.X + (anchorRect.GetWidth() - rect.GetWidth() >> 1));
						break;
					case Alignment.Right:
						// Lines up the right edges: anchor left plus anchor width minus popup
						// width.
						rect.SetLeft(anchorRect.Min.X + (anchorRect.GetWidth() - rect.GetWidth()));
						break;
				}
				PageModule page = this.Module as PageModule;
				if (page!=null)
				{
					Rect2 client = page.GetRectangle();
					if (!client.Contains(rect))
					{
						// Taken when the popup is taller than both the space above the anchor and
						// the space below it. Example: client Y 0..200, anchor Y 10..30, height 50
						// gives 10 above and 170 below, so the else branch runs.
						if (rect.GetHeight()>anchorRect.Min.Y-client.Min.Y&&rect.GetHeight()>client.Max.Y-anchorRect.Max.Y)
						{
							// Beside the anchor on its right, then clamped vertically; the
							// min-side clamp runs last, so it wins when the popup is taller than
							// the client.
							rect.SetLeft(anchorRect.Max.X);
							if (rect.Max.Y>client.GetMax().Y)
							{
								rect.SetTop(client.GetMax().Y-rect.GetHeight());
							}
							if (rect.Min.Y<client.Min.Y)
							{
								rect.SetTop(client.Min.Y);
							}
							if (rect.Max.X>client.Max.X&&anchorRect.GetCenter().X>client.GetCenter().X)
							{
								// Flips to the anchor's left only when the popup overflows right
								// and the anchor's centre is right of the client's centre.
								rect.SetLeft(anchorRect.Min.X-rect.GetWidth());
							}
						}
						else
						{
							// The left-edge check runs last, so it wins when the popup is wider
							// than the client.
							if (rect.Max.X>client.GetMax().X)
							{
								rect.SetLeft(client.GetMax().X-rect.GetWidth());
							}
							if (rect.Min.X<client.Min.X)
							{
								rect.SetLeft(client.Min.X);
							}
							if (rect.Min.Y<client.Min.Y&&anchorRect.GetCenter().Y<client.GetCenter().Y)
							{
								// Continuing the example: top 10 - 50 = -40 is below client Min.Y
								// 0, and the anchor centre 20 is below the client centre 100, so
								// the top moves to the anchor's Max.Y, 30.
								rect.SetTop(anchorRect.Max.Y);
							}
						}
					}
					if (!client.Contains(rect))
					{
						// Whatever still sticks out is clipped to the client, which can shrink the
						// popup.
						rect = client.Intersect(rect);
					}
				}
				// placement2 changes only while the tested dirty bits are set.
				placement2 = rect;
			}
		}
	}
	
}
