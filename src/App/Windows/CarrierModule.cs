/*
 * Runs a widget that launches pooled effect players along curved paths and keeps the overlay
 * effects they trigger alive until those effects stop. Five named slots each hold an animation
 * track. StartItem gives one slot's track to a rented EffectPlayer, attaches an overlay acquired
 * by name from ResourcePool, and starts playback. The players' Started and Stopped callbacks move
 * them into and out of ActiveItems, notify the ItemChanged handler and return stopped players to
 * ItemPool, while overlays join and leave Overlays the same way. OnUpdate advances both lists each
 * frame and OnDraw renders them; only slot names are serialized, as attributes 14 to 18.
 */
using System;
using AnimationTrack = Animation.AnimationTrack;
using System.Collections.Generic;
using Animation;
using App.Widgets;
using Core2;
using Data2;
using Effects;
using Effects2;
using Geometry;
using Serialization;
using Serialization2;
using db;
namespace App.Windows
{
	/// <summary>
	/// Receives the carrier, CommandKind.Add or CommandKind.Remove, and the player concerned each
	/// time a player starts or stops.
	/// </summary>
	public delegate void CarrierItemHandler(CarrierModule sender, CommandKind kind, EffectPlayer item);

	/// <summary>
	/// Attribute indices for the five slot names, running 14 to 18 after the base widget's indices,
	/// which is why AttributeCount is 19.
	/// </summary>
	public enum CarrierAttribute
	{
		Slot0 = 14,
		Slot1,
		Slot2,
		Slot3,
		Slot4
	}

	public class CarrierModule : AnchoredWidget
	{
		public const string CarrierTypeName = "carrier";
		private const int AttributeCount = 19;
		/// <summary>
		/// Players currently playing, in start order; only OnItemStateChanged adds or removes
		/// entries.
		/// </summary>
		protected LinkedList<EffectPlayer> ActiveItems;
		/// <summary>
		/// Stopped players kept for reuse by RentItem, so starting many short effects does not
		/// allocate a new player for each one.
		/// </summary>
		protected Stack<EffectPlayer> ItemPool;
		/// <summary>
		/// Overlay effects that have reported Started and not yet Stopped; they are ticked and
		/// drawn before the items.
		/// </summary>
		protected LinkedList<Effect> Overlays;
		/// <summary>
		/// One entry per slot name. Entries stay null until Expose fills them, so the slot
		/// accessors, Copy and OnAddedToParent rely on Expose having run.
		/// </summary>
		protected NamedValueSlot[] Slots = new NamedValueSlot[SlotAttributeNames.NameCount];
		protected CarrierItemHandler ItemChanged;
		/// <summary>
		/// Slot attribute names in slot order; a name's position in this table plus 14 gives its
		/// attribute index.
		/// </summary>
		private static readonly AttributeNameTable SlotAttributeNames = new AttributeNameTable(new string[]
		{
			StringTable.pae(74502),
			StringTable.pae(74526),
			StringTable.pae(74550),
			StringTable.pae(74574),
			StringTable.pae(74598)
		});

		public CarrierModule()
		{
			ActiveItems = new LinkedList<EffectPlayer>();
			ItemPool = new Stack<EffectPlayer>();
			Overlays = new LinkedList<Effect>();
		}

		public string GetSlot0Name()
		{
			return Slots[0].GetName();
		}

		public void SetSlot0Name(string a)
		{
			Slots[0].SetName(a);
		}

		public string GetSlot1Name()
		{
			return Slots[1].GetName();
		}

		public void SetSlot1Name(string a)
		{
			Slots[1].SetName(a);
		}

		public string GetSlot2Name()
		{
			return Slots[2].GetName();
		}

		public void SetSlot2Name(string a)
		{
			Slots[2].SetName(a);
		}

		public string GetSlot3Name()
		{
			return Slots[3].GetName();
		}

		public void SetSlot3Name(string a)
		{
			Slots[3].SetName(a);
		}

		public string GetSlot4Name()
		{
			return Slots[4].GetName();
		}

		public void SetSlot4Name(string a)
		{
			Slots[4].SetName(a);
		}

		public AnimationTrack GetSlot0Data()
		{
			return Slots[0].GetData();
		}

		/// <summary>
		/// Passes the given track to the slot's existing track's Copy instead of replacing the
		/// slot's reference.
		/// </summary>
		public void SetSlot0Data(AnimationTrack a)
		{
			Slots[0].GetData().Copy(a);
		}

		public AnimationTrack GetSlot1Data()
		{
			return Slots[1].GetData();
		}

		public void SetSlot1Data(AnimationTrack a)
		{
			Slots[1].GetData().Copy(a);
		}

		public AnimationTrack GetSlot2Data()
		{
			return Slots[2].GetData();
		}

		public void SetSlot2Data(AnimationTrack a)
		{
			Slots[2].GetData().Copy(a);
		}

		public AnimationTrack GetSlot3Data()
		{
			return Slots[3].GetData();
		}

		public void SetSlot3Data(AnimationTrack a)
		{
			Slots[3].GetData().Copy(a);
		}

		public AnimationTrack GetSlot4Data()
		{
			return Slots[4].GetData();
		}

		public void SetSlot4Data(AnimationTrack a)
		{
			Slots[4].GetData().Copy(a);
		}

		public NamedValueSlot[] GetSlots()
		{
			return Slots;
		}

		public int GetItemCount()
		{
			return ActiveItems.Count;
		}

		public CarrierItemHandler GetItemHandler()
		{
			return ItemChanged;
		}

		public void SetItemHandler(CarrierItemHandler a)
		{
			ItemChanged = a;
		}

		public override string GetTypeName()
		{
			return StringTable.pae(74462);
		}

		/// <summary>
		/// Disposes every slot's track and nulls the reference, then drops the item handler so no
		/// further add or remove notifications go out; started players hold separate track objects
		/// of their own.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			foreach (NamedValueSlot slot in Slots)
			{
				slot.GetData().Dispose();
				slot.SetData(null);
			}

			ItemChanged = null;
		}

		/// <summary>
		/// Creates any missing slot with an empty TypedAnimationTrack&lt;ShapeStyle&gt; and leaves
		/// existing slots as they are, so repeated calls keep slots already filled.
		/// </summary>
		public override void Expose()
		{
			base.Expose();
			for (int count = Slots.Length, i = 0; i < count; i++)
			{
				if (Slots[i] == null)
				{
					NamedValueSlot slot = new NamedValueSlot();
					slot.SetData(new TypedAnimationTrack<ShapeStyle>());
					Slots[i] = slot;
				}
			}
		}

		/// <summary>
		/// Copies each slot pairwise by index from the other carrier before the base copy, so both
		/// carriers need their slots filled; a non-carrier argument skips the slots and goes
		/// straight to the base copy.
		/// </summary>
		public override ICopyable Copy(ICopyable a)
		{
			CarrierModule other = a as CarrierModule;
			if (other != null)
			{
				for (int i = 0; i < Slots.Length; i++)
				{
					Slots[i].CopyFrom(other.GetSlots()[i]);
				}
			}

			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new CarrierModule().Copy(this);
		}

		/// <summary>
		/// Slots with a null or empty name are skipped; each named slot has its name and its own
		/// track handed to FormatRegistry.Load when the carrier joins a parent.
		/// </summary>
		public override void OnAddedToParent()
		{
			base.OnAddedToParent();
			for (int i = 0; i < Slots.Length; i++)
			{
				NamedValueSlot slot = Slots[i];
				if (!string.IsNullOrEmpty(slot.GetName()))
				{
					FormatRegistry.Load(slot.GetName(), (ICopyable)slot.GetData());
				}
			}
		}

		/// <summary>
		/// Overlays are drawn first and the players after them.
		/// </summary>
		protected override void OnDraw(ShapeRenderer a)
		{
			base.OnDraw(a);
			foreach (Effect overlay in Overlays)
			{
				overlay.Draw(a);
			}

			foreach (EffectPlayer item in ActiveItems)
			{
				item.Draw(a);
			}
		}

		/// <summary>
		/// Each loop reads the next node before ticking the current entry, because a tick can stop
		/// an effect and its Stopped callback removes that node; a removed node's Next is null, so
		/// reading it afterwards would end the walk early.
		/// </summary>
		protected override void OnUpdate(float a)
		{
			base.OnUpdate(a);
			LinkedListNode<Effect> overlayNode = Overlays.First;
			while (overlayNode != null)
			{
				Effect overlay = overlayNode.Value;
				overlayNode = overlayNode.Next;
				overlay.TickUpdate(a);
			}

			LinkedListNode<EffectPlayer> itemNode = ActiveItems.First;
			while (itemNode != null)
			{
				EffectPlayer item = itemNode.Value;
				itemNode = itemNode.Next;
				item.Advance(a);
			}
		}

		/// <summary>
		/// Maps a slot name to its attribute index, e.g. the third name in the table gives 2 + 14 =
		/// 16 (Slot2). One further name also maps to Slot0; any other name goes to the base widget.
		/// </summary>
		public override int GetAttributeIndex(string a)
		{
			int index = SlotAttributeNames.IndexOf(a);
			if (index >= 0)
			{
				return index + (int)CarrierAttribute.Slot0;
			}

			if (a == StringTable.pae(74480))
			{
				return (int)CarrierAttribute.Slot0;
			}

			return base.GetAttributeIndex(a);
		}

		/// <summary>
		/// Indices 14 to 18 are answered from the slot name table, e.g. 18 gives the fifth name;
		/// anything else goes to the base.
		/// </summary>
		public override string GetAttributeName(int index)
		{
			if (index >= (int)CarrierAttribute.Slot0 && index < AttributeCount)
			{
				return SlotAttributeNames.GetName(index - (int)CarrierAttribute.Slot0);
			}

			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return AttributeCount;
		}

		/// <summary>
		/// Only slot names are read from the stream; slot tracks are not serialized here and reach
		/// the slots through OnAddedToParent or Copy.
		/// </summary>
		public override bool SetAttribute(int index, AttributeReader stream)
		{
			switch ((CarrierAttribute)index)
			{
				case CarrierAttribute.Slot0:
					SetSlot0Name(stream.ReadString());
					return true;
				case CarrierAttribute.Slot1:
					SetSlot1Name(stream.ReadString());
					return true;
				case CarrierAttribute.Slot2:
					SetSlot2Name(stream.ReadString());
					return true;
				case CarrierAttribute.Slot3:
					SetSlot3Name(stream.ReadString());
					return true;
				case CarrierAttribute.Slot4:
					SetSlot4Name(stream.ReadString());
					return true;
				default:
					return base.SetAttribute(index, stream);
			}
		}

		public override bool GetAttribute(int index, AttributeWriter stream)
		{
			switch ((CarrierAttribute)index)
			{
				case CarrierAttribute.Slot0:
					stream.Write(GetSlot0Name());
					return true;
				case CarrierAttribute.Slot1:
					stream.Write(GetSlot1Name());
					return true;
				case CarrierAttribute.Slot2:
					stream.Write(GetSlot2Name());
					return true;
				case CarrierAttribute.Slot3:
					stream.Write(GetSlot3Name());
					return true;
				case CarrierAttribute.Slot4:
					stream.Write(GetSlot4Name());
					return true;
				default:
					return base.GetAttribute(index, stream);
			}
		}

		/// <summary>
		/// A slot counts as default while its name is null or empty, e.g. an unnamed Slot3 makes
		/// index 17 default.
		/// </summary>
		public override bool IsDefaultAttribute(int i)
		{
			switch ((CarrierAttribute)i)
			{
				case CarrierAttribute.Slot0:
					return string.IsNullOrEmpty(GetSlot0Name());
				case CarrierAttribute.Slot1:
					return string.IsNullOrEmpty(GetSlot1Name());
				case CarrierAttribute.Slot2:
					return string.IsNullOrEmpty(GetSlot2Name());
				case CarrierAttribute.Slot3:
					return string.IsNullOrEmpty(GetSlot3Name());
				case CarrierAttribute.Slot4:
					return string.IsNullOrEmpty(GetSlot4Name());
				default:
					return base.IsDefaultAttribute(i);
			}
		}

		/// <summary>
		/// On Stopped the overlay leaves the update and draw list, drops this carrier's callback so
		/// a later reuse from the pool does not call back here, and goes back to ResourcePool;
		/// other states are ignored.
		/// </summary>
		protected virtual void OnOverlayStateChanged(Effect a, ActionState b)
		{
			switch (b)
			{
				case ActionState.Started:
					Overlays.AddLast(a);
					break;
				case ActionState.Stopped:
					Overlays.Remove(a);
					a.SetStateChanged((ActionCallback)Delegate.Remove(a.GetStateChanged(), new ActionCallback(OnOverlayStateChanged)));
					ResourcePool.Instance.Release(a);
					break;
			}
		}

		/// <summary>
		/// A Started player joins ActiveItems and is announced with CommandKind.Add. A Stopped one
		/// is removed and announced with CommandKind.Remove while still intact, and only then goes
		/// to the pool, where Recycle clears its state and callbacks.
		/// </summary>
		protected void OnItemStateChanged(EffectPlayer a, EffectPlayerState b)
		{
			switch (b)
			{
				case EffectPlayerState.Started:
					ActiveItems.AddLast(a);
					if (ItemChanged != null)
					{
						ItemChanged(this, CommandKind.Add, a);
					}
					break;
				case EffectPlayerState.Stopped:
					ActiveItems.Remove(a);
					if (ItemChanged != null)
					{
						ItemChanged(this, CommandKind.Remove, a);
					}
					ReturnItem(a);
					break;
			}
		}

		/// <summary>
		/// Rents a player and subscribes this carrier, sets the curve's start, end and control
		/// points and the sprite, gives the chosen slot's track to the player's SetData, attaches
		/// the named overlay (null if the pool has none) and plays. The player enters ActiveItems
		/// only when its timer raises Started. A slot outside 0 to 4 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public EffectPlayer StartItem(int slot, Vector22 start, Vector22 end, Vector22 control, Texture2 sprite, string overlay)
		{
			EffectPlayer item = RentItem();
			item.SetStateChanged((EffectPlayerStateHandler)Delegate.Combine(item.GetStateChanged(), new EffectPlayerStateHandler(OnItemStateChanged)));
			item.SetStartPosition(start);
			item.SetEndPosition(end);
			item.SetControlPosition(control);
			item.SetSprite(sprite);
			item.SetData(Slots[slot].GetData());
			item.SetTarget(LoadOverlay(overlay));
			item.Play();
			return item;
		}

		/// <summary>
		/// Reuses the most recently returned player when the pool has one, recycling it again so it
		/// starts from initial state; otherwise allocates a new player.
		/// </summary>
		protected EffectPlayer RentItem()
		{
			EffectPlayer item = null;
			if (ItemPool.Count > 0)
			{
				item = ItemPool.Pop();
				item.Recycle();
			}
			else
			{
				item = new EffectPlayer();
			}

			return item;
		}

		protected void ReturnItem(EffectPlayer a)
		{
			a.Recycle();
			ItemPool.Push(a);
		}

		/// <summary>
		/// Acquires a pooled effect by name and subscribes OnOverlayStateChanged so the effect
		/// joins Overlays when it starts; returns null when the pool yields nothing for the name.
		/// </summary>
		protected Effect LoadOverlay(string a)
		{
			Effect overlay = ResourcePool.Instance.Acquire(a);
			if (overlay == null)
			{
				return null;
			}

			overlay.SetStateChanged((ActionCallback)Delegate.Combine(overlay.GetStateChanged(), new ActionCallback(OnOverlayStateChanged)));
			return overlay;
		}

		/// <summary>
		/// Clears all of the effect's state callbacks, not only this carrier's, and releases it to
		/// the pool, returning the pool's result; the effect is not removed from Overlays here.
		/// </summary>
		protected bool RemoveOverlay(Effect a)
		{
			a.SetStateChanged(null);
			return ResourcePool.Instance.Release(a);
		}
	}
}
