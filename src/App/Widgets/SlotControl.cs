/*
 * A button-like control that shows one icon, loaded by asset name, centred in its bounds and drawn
 * from an overlay layout clipped to its content area. Setters record changes as dirty bits.
 * UpdateLayout, run from OnStateUpdate, reloads the icon, re-centres the content layout, picks the
 * sheet cell for the current state and rebuilds the overlay in absolute coordinates. Drag-and-drop
 * callbacks and drag start are reported to the single StateChanged3 handler with an event kind.
 * One serializable attribute, the asset name, is appended at index 30 after the base class's
 * attributes.
 */
using System;
using ResourceManager = Resources.ResourceManager;
using Core2;
using Data2;
using Geometry;
using Geometry2;
using Input;
using Presentation;
using Resources;
using Serialization;
using db;

namespace App.Widgets
{
	public class SlotControl : ButtonControl, DropTarget, IDragHost
	{
		public const string SlotKey = "slot";

		protected string assetName;

		protected Texture2 icon;

		/// <summary>
		/// Icon placement in local coordinates; the overlay is copied from it on each layout
		/// update, and the overlay is what OnDraw renders.
		/// </summary>
		protected ClipRegion contentLayout;

		protected ClipRegion overlayLayout;

		protected bool isHighlighted;

		protected bool isVisible;

		/// <summary>
		/// Backing delegate for StateChanged3; the add accessor removes the handler before adding
		/// it, so subscribing the same handler twice leaves one subscription.
		/// </summary>
		protected MarkerHandler stateChangedHandler;

		/// <summary>
		/// Set by OnDragEnter and cleared by OnDragLeave; it is reported through
		/// DropTarget.IsDragOver.
		/// </summary>
		protected bool isPressed;

		private static readonly AttributeNameTable attributeNames;

		public SlotControl()
		{
			this.assetName = string.Empty;
			this.contentLayout = new ClipRegion();
			this.overlayLayout = new ClipRegion();
			this.isVisible = true;
		}

		public string GetAssetName()
		{
			return this.assetName;
		}

		public void SetAssetName(string value)
		{
			if (this.assetName != value)
			{
				this.assetName = value;
				// The 2097152 bit is part of the 2097154 mask tested in UpdateLayout, which is
				// where the icon is reloaded from this name.
				this.MarkDirty(2097152u);
			}
		}

		// The tooltip is the caption's text, looked up by key.
		public void SetTooltip(string key) => this.GetCaption().SetKey(key);

		public Texture2 Icon
		{
			get
			{
				return this.icon;
			}
			set
			{
				if (this.icon != value)
				{
					this.icon = value;
					// The 1048576 bit is contained in each later UpdateLayout mask except 4, so a
					// new icon re-centres the content and refreshes the viewport, cell box and
					// overlay.
					this.MarkDirty(1048576u);
				}
			}
		}

		public event MarkerHandler StateChanged3
		{
			add
			{
				this.stateChangedHandler -=  value;
				this.stateChangedHandler +=  value;
			}
			remove
			{
				this.stateChangedHandler -=  value;
			}
		}

		public bool GetHighlighted()
		{
			return this.isHighlighted;
		}

		public void SetHighlighted(bool value)
		{
			if (this.isHighlighted != value)
			{
				this.isHighlighted = value;
				this.MarkDirty(1048576u);
			}
		}

		public bool GetVisible()
		{
			return this.isVisible;
		}

		public void SetVisible(bool value)
		{
			// Unlike the other setters, this one raises no dirty bit.
			this.isVisible = value;
		}

		public override string GetTypeName()
		{
			return StringTable.Get(44366);
		}

		public override ICopyable Copy(ICopyable source)
		{
			SlotControl slot = source as SlotControl;
			if (slot != null)
			{
				// The setters are used so that dirty bits are raised; the base copy runs
				// afterwards.
				this.SetAssetName(slot.assetName);
				this.Icon = slot.icon;
			}
			return base.Copy(source);
		}

		public override void Dispose()
		{
			base.Dispose();
			this.icon = null;
			this.stateChangedHandler = null;
		}

		public override void Expose()
		{
			base.Expose();
			// Expose restores the slot defaults: empty asset name, not highlighted, visible and
			// centred both ways, which are the same values IsDefaultAttribute treats as defaults.
			this.assetName = string.Empty;
			this.isHighlighted = false;
			this.isVisible = true;
			this.SetHorizontalAlign(Core2.Alignment.Center);
			this.SetVerticalAlign(VerticalAlignment.Center);
		}

		public override ICopyable Clone()
		{
			return new SlotControl().Copy(this);
		}

		protected override void OnDraw(ShapeRenderer renderer)
		{
			// The icon is drawn only when the overlay has area and a texture, and base output
			// items are drawn after it, on top.
			if (!this.overlayLayout.IsEmpty() && this.overlayLayout.GetViewport() != null)
			{
				renderer.SetFill(BlendState.Normal);
				renderer.SetStroke(DrawMode.Normal);
				renderer.DrawItem(this.overlayLayout);
			}
			if (this.OutputItems.GetCount() > 0)
			{
				renderer.SetFill(BlendState.Normal);
				renderer.SetStroke(DrawMode.Normal);
				renderer.DrawList(this.OutputItems);
			}
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			this.UpdateLayout();
		}

		public override void OnDragStarted(PointerEvent pointerEvent, Point point)
		{
			base.OnDragStarted(pointerEvent, point);
			// Drag start is reported only while textEditing and effectiveEnabled are both set and
			// a handler is attached.
			if (this.textEditing && this.effectiveEnabled && this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.DragStarted, null);
			}
		}

		public override int GetAttributeIndex(string name)
		{
			// The local name maps to index 30, directly after the base attributes, and
			// GetAttributeCount returns 31 to include it; unknown names go to the base.
			int index = SlotControl.attributeNames.IndexOf(name);
			if (index >= 0)
			{
				return index + 30;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 30 && index < 31)
			{
				return SlotControl.attributeNames.GetName(index - 30);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 31;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			ControlAttribute attribute = (ControlAttribute)index;
			// Reading the asset name goes through SetAssetName, so the icon reloads on the next
			// layout update.
			if (attribute == ControlAttribute.AssetName)
			{
				this.SetAssetName(ReaderExtensions.ReadString(reader));
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			ControlAttribute attribute = (ControlAttribute)index;
			if (attribute == ControlAttribute.AssetName)
			{
				writer.Write(this.assetName);
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			ControlAttribute attribute = (ControlAttribute)index;
			if (attribute == ControlAttribute.AssetName)
			{
				return this.assetName == string.Empty;
			}
			// The same index is read again as a FrameAttribute, so the centred alignments set by
			// Expose count as defaults here instead of the base's defaults.
			FrameAttribute frameAttribute = (FrameAttribute)index;
			switch (frameAttribute)
			{
			case FrameAttribute.HorizontalAlign:
				return this.GetHorizontalAlign() == Core2.Alignment.Center;
			case FrameAttribute.VerticalAlign:
				return this.GetVerticalAlign() == VerticalAlignment.Center;
			default:
				return base.IsDefaultAttribute(index);
			}
		}

		protected override uint GetVisualState()
		{
			// States are checked in priority order: disabled 4, highlighted 3, dragging while
			// textEditing 2, textEditing alone 1, otherwise 0. A disabled slot therefore reports 4
			// even when it is highlighted.
			if (!this.effectiveEnabled)
			{
				return 4u;
			}
			if (this.isHighlighted)
			{
				return 3u;
			}
			if (this.dragging && this.textEditing)
			{
				return 2u;
			}
			if (this.textEditing)
			{
				return 1u;
			}
			return 0u;
		}

		/// <summary>
		/// Each drop callback forwards one event kind and the view to the StateChanged3 handler;
		/// only enter and leave also change isPressed.
		/// </summary>
		public virtual void OnDragEnter(ViewState view)
		{
			this.isPressed = true;
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.Pressed, view);
			}
		}

		public virtual void OnDragLeave(ViewState view)
		{
			this.isPressed = false;
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.Released, view);
			}
		}

		public virtual void OnDragOver(ViewState view)
		{
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.HoverEntered, view);
			}
		}

		public virtual void OnDragCancelled(ViewState view)
		{
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.HoverExited, view);
			}
		}

		public virtual void OnDragDropped(ViewState view)
		{
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.Dropped, view);
			}
		}

		public virtual void OnDropCompleted(ViewState view)
		{
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, MarkerEventKind.Clicked, view);
			}
		}

		bool DropTarget.IsDragOver()
		{
			return this.isPressed;
		}

		private Bounds GetFrameBounds(uint frameState)
		{
			// Without an icon image the bounds are empty, and a state with no cell bounds of its
			// own falls back to cell 0.
			if (this.icon == null || !this.icon.HasImage())
			{
				return global::Geometry.Bounds.Empty;
			}
			Bounds bounds = this.icon.CellBounds(frameState);
			if (bounds.IsEmpty())
			{
				return this.icon.CellBounds(0u);
			}
			return bounds;
		}

		protected void UpdateLayout()
		{
			// The asset name's dirty bit is in this mask, so a new name reloads the icon through
			// the Icon setter.
			if (this.IsDirty(2097154u))
			{
				ResourceManager manager = ResourceManager.Instance;
				if (manager != null)
				{
					// If LoadImage returns null, the check below resets the content layout.
					this.Icon = manager.LoadImage(this.assetName);
				}
			}
			if (this.IsDirty(1048832u))
			{
				if (this.icon != null && this.icon.HasImage())
				{
					// The layout is sized to cell 0 whatever the state and then centred: a 40x40
					// cell in local bounds from (0,0) to (100,60) is offset to (30,10).
					Rect2 frame = this.icon.CellPixelBounds(0u);
					this.contentLayout.SetCorners(new Rect2(Point.Zero, frame.GetSize()));
					Point offset = Point.Zero;
					Rect2 local = this.LocalBounds();
					offset.X = local.Min.X + (local.GetWidth() - this.contentLayout.GetWidth()) / 2;
					offset.Y = local.Min.Y + (local.GetHeight() - this.contentLayout.GetHeight()) / 2;
					this.contentLayout.Offset(offset);
				}
				else
				{
					this.contentLayout.Reset();
				}
			}
			if (this.IsDirty(1048576u))
			{
				this.contentLayout.SetViewport(this.icon);
				this.overlayLayout.SetViewport(this.icon);
			}
			if (this.IsDirty(1048576u))
			{
				this.contentLayout.SetBox(this.GetFrameBounds(this.state));
				this.overlayLayout.SetBox(this.contentLayout.GetBox());
			}
			if (this.IsDirty(1052545u))
			{
				// The overlay is rebuilt from the content layout, shifted by the absolute position
				// and clipped to the content bounds.
				this.overlayLayout.CopyFrom(this.contentLayout);
				this.overlayLayout.Offset(this.AbsolutePosition());
				this.overlayLayout.ClipTo(this.ContentBounds());
			}
			if (this.IsDirty(4u))
			{
				// The same tint goes to both layouts.
				this.contentLayout.SetBlendMode(this.wireColor);
				this.overlayLayout.SetBlendMode(this.wireColor);
			}
		}

		static SlotControl()
		{
			// This table's single name is the one attribute reported at index 30.
			SlotControl.attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.Get(44378)
			});
		}
	}
}
