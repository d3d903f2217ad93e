using System.Collections.Generic;
using System;
using Data2;
using Inventory2;
using db;

namespace Inventory
{
    /// <summary xml:lang="en">
    /// Inventory system class. A collection of inventories.
    /// </summary>
    /// <summary xml:lang="ja">
    /// Inventory system class.A collection of inventories.
    /// </summary>
    public class InventoryContainer : NodeContainer
    {

        /// <summary>
        /// Holds a fixed layout of three packs, indices 0 to 2, and its shared instance is Default.
        /// </summary>
        public const string ContainerTag = "inventory";

        protected List<InventorySlot> Slots;
        public static readonly InventoryContainer Default;

        static InventoryContainer()
        {
            Default = new InventoryContainer();
        }

        protected InventoryContainer()
        {
            Slots = new List<InventorySlot>(3);
            // Expose sets up the packs, so a fresh container already has slots 0 to 2.
            Expose();
        }

        public override int Count
        {
            get
            {
                return Slots.Count;
            }
        }

        public override string GetTypeName()
        {
            return StringTable.pae(60552);
        }

        public override void Dispose()
        {
            base.Dispose();
            Slots.Clear();
        }

        /// <summary xml:lang="en">
        /// Expose method.
        /// Returns parameter to initial state.
        /// </summary>
        public virtual void Expose()
        {
            EnsurePacks(3);

            // Pack 1 is given two slots, and slot i is seeded with id i and amount 0.
            InventorySlot lPack = Slots[1];
            lPack.ResizeSlots(2);
            for (uint i = 0; i < 2; i++)
            {
                lPack.GetSlot(i).AddAmount(i, 0u);
            }
        }

        /// <summary xml:lang="en">
        /// Clone method.
        /// </summary>
        /// <summary xml:lang="ja">
        /// Cloneメソッド。
        /// </summary>
        public override ICopyable Clone()
        {
            return new InventoryContainer().Copy(this);
        }

        /// <summary xml:lang="en">
        /// Factory method fro Inventory.
        /// </summary>
        /// <param name="packageName">[IN] pack class name.</param>
        /// <summary xml:lang="ja">
        /// Inventory向けのFactroyメソッド.
        /// </summary>
        /// <param name="packageName">[IN] pack クラス名.</param>
        public override ICopyable Allocate(string packageName)
        {
            if (StringTable.pae(60574) == packageName)
            {
                return new InventorySlot();
            }
            return null;
        }

        /// <summary xml:lang="en">
        /// Return array containing valid type names of internal objects.
        /// </summary>
        /// <summary xml:lang="ja">
        /// 内部に持つオブジェクトの有効な型名の配列を返す。
        /// </summary>
        public override string[] GetItemTypeNames()
        {
            return new string[] { StringTable.pae(60586) };
        }

        /// <summary xml:lang="en">
        /// Returns wether the internal elements of the same type.
        /// </summary>
        /// <param name="typeName">[IN] target type name.</param>
        /// <summary xml:lang="ja">
        /// 内部の要素が同一型かどうか返す。
        /// </summary>
        /// <param name="typeName">[IN] 対象の型名.</param>
        public override bool CanContain(string typeName)
        {
            return typeName.Equals(StringTable.pae(60598));
        }

        /// <summary xml:lang="en">
        /// Add method.
        /// </summary>
        /// <param name="a">[IN/OUT] pack instance</param>
        /// <summary xml:lang="ja">
        /// Addメソッド。
        /// </summary>
        /// <param name="a">[IN/OUT] packインスタンス</param>
        public override bool Add(ICopyable a)
        {
            InventorySlot pack = a as InventorySlot;
            if (pack == null)
            {
                return false;
            }
            // Pack ids follow the list position, so an added pack gets the next free index.
            pack.SetPackId((uint)Slots.Count);
            Slots.Add(pack);
            return true;
        }

        /// <summary xml:lang="en">
        /// GetEnumrator method of IEnumerable.
        /// </summary>
        /// <summary xml:lang="ja">
        /// IEnumerableのGetEnumratorメソッド.
        /// </summary>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return Slots.GetEnumerator();
        }

        /// <summary xml:lang="ja">
        /// 保持しているpackを解放する。
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Slots.Clear();
        }

        /// <summary xml:lang="en">
        /// Reconstruct method.
        /// Destroy the current state and restore the initial state.
        /// </summary>
        public void Reconstruct()
        {
            // Dispose clears the packs and Expose then rebuilds the three-pack layout.
            Dispose();
            Expose();
        }

        /// <summary>
        /// Grows or trims the list to exactly count packs and renumbers new packs by their
        /// position. It always returns true.
        /// </summary>
        private bool EnsurePacks(int count)
        {
            if (Slots.Count == count)
            {
                return true;
            }
            if (Slots.Count > count)
            {
                for (int i = Slots.Count - 1; i >= count; i--)
                {
                    Slots.RemoveAt(i);
                }
            }
            else
            {
                if (Slots.Capacity < count)
                {
                    Slots.Capacity = count;
                }
                for (uint index = (uint)Slots.Count; index < count; index++)
                {
                    InventorySlot lPack = new InventorySlot();
                    lPack.SetPackId(index);
                    Slots.Add(lPack);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the index of the pack that was just added. For example, with 3 packs it returns
        /// 3 and the count becomes 4.
        /// </summary>
        public uint AddSlot()
        {
            int lIndex = Slots.Count;
            EnsurePacks(lIndex + 1);
            return (uint)lIndex;
        }

        /// <summary>
        /// An out-of-range index gives null. Every pack accessor passes that null through instead
        /// of throwing.
        /// </summary>
        public InventorySlot GetSlot(uint packIndex)
        {
            if (packIndex >= (uint)Slots.Count)
            {
                return null;
            }
            return Slots[(int)packIndex];
        }

        public bool ClearSlot(uint packIndex)
        {
            InventorySlot lPack = GetSlot(packIndex);
            if (lPack == null)
            {
                return false;
            }
            lPack.Clear();
            return true;
        }

        public SlotState GetItem(uint packIndex, uint slotIndex)
        {
            InventorySlot lPack = GetSlot(packIndex);
            if (lPack == null)
            {
                return null;
            }
            return lPack.GetSlot(slotIndex);
        }

        public SlotState GetReservedItem(uint packIndex, uint itemId)
        {
            InventorySlot lPack = GetSlot(packIndex);
            if (lPack == null)
            {
                return null;
            }
            return lPack.FindSlotByItem(itemId);
        }

        public SlotState SetItem(uint packIndex, uint itemId, uint amount)
        {
            InventorySlot lPack = GetSlot(packIndex);
            if (lPack == null)
            {
                return null;
            }
            return lPack.AddItem(itemId, amount);
        }

        public SlotState SetPairedItem(uint packIndex, uint itemId, uint amount)
        {
            InventorySlot lPack = GetSlot(packIndex);
            if (lPack == null)
            {
                return null;
            }
            return lPack.RemoveItem(itemId, amount);
        }
    }
}
