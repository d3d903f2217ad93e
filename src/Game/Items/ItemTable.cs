/*
 * Table of item entries keyed by uint, with a shared Default instance, that loads from or saves to
 * a location through FormatRegistry and clears a dirty flag after either call.
 */
using System;
using Data2;
using Containers;
using Serialization2;

namespace Game.Items
{
    public class ItemTable : EntryCollection<uint, ItemEntry>
    {
        public const string ItemsElementName = "items";
        protected bool isDirty;
        public static readonly ItemTable Default = new ItemTable();

        public ItemTable() : base(ItemsElementName)
        {
        }

        public override ICopyable Clone()
        {
            return new ItemTable().Copy(this);
        }

        public uint FindFreeKey()
        {
            // Scans upward from 0 for the lowest key not in use; for example, keys 0, 1 and 3 give
            // 2.
            uint v = 0;
            while (Entries.ContainsKey(v))
            {
                v++;
            }
            return v;
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public bool IsValidItemName(String location)
        {
            bool loaded = FormatRegistry.Load(location, this);
            // Cleared whether or not the load succeeded.
            isDirty = false;
            return loaded;
        }
        /// <summary>
        /// Save
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public bool IsAvailableItemName(String location)
        {
            bool saved = FormatRegistry.Save(location, this);
            isDirty = false;
            return saved;
        }
    }
}
