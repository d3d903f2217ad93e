/*
 * Holds two small data types. The first is a named list of Lever objects that refuses duplicates
 * and can point at a RichTextBlock owner. The second is an ItemStack that implements IDragTarget
 * and pairs a uint id with a uint quantity. The two types share no state, and each returns to
 * fixed defaults through Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Collections
{
    using Beams;

    using App.Widgets;

    public class NamedItemList
    {
        protected String name;
        protected List<Lever> items;
        protected RichTextBlock owner;

        public NamedItemList(String a)
        {
            this.name= String.Empty;
            this.items= new List<Lever>();

            // Reset also clears the name, so the name is assigned only after Reset runs.
            this.Reset();
            this.name= a;
        }

        public String GetName()
        { return this.name; }

        public RichTextBlock GetOwner()
        { return this.owner; }

        public void SetOwner(RichTextBlock a)
        { this.owner= a; }

        public int GetCount()
        { return this.items.Count; }

        public Lever this[int a]
        {
            get { return this.items[a]; }
        }

        public void Reset()
        {
            this.name= String.Empty;
            this.items.Clear();
            this.owner= null;
        }

        /// <summary>
        /// Duplicates are found with List.Contains, which uses Equals, so adding the same lever
        /// twice returns false and leaves the list unchanged.
        /// </summary>
        public Boolean AddItem(Lever a)
        {
            if (this.items.Contains(a))
            { return false; }

            this.items.Add(a);

            return true;
        }

        public Boolean RemoveItem(Lever a)
        {
            return this.items.Remove(a);
        }
    }
}

namespace Inventory3
{
    using Presentation;

    public class ItemStack : IDragTarget
    {
        public const string ItemElementName = "item";

        protected uint id;
        protected uint quantity;

        public ItemStack(uint a, uint b) 
        {
            this.id= uint.MaxValue;
            this.quantity= 1;

            this.id= a;
            this.quantity= b;
        }

        public object GetIdValue()
        {
            return this.id;
        }

        public uint GetId()
        { return this.id; }

        public void SetId(uint a)
        { this.id= a; }

        public uint GetQuantity()
        { return this.quantity; }

        public void SetQuantity(uint a)
        { this.quantity= a; }

        public string GetTypeName()
        {
            return db.StringTable.pae(59618);
        }

        /// <summary>
        /// Reset restores the defaults the constructor starts from: id uint.MaxValue and quantity
        /// 1.
        /// </summary>
        public void Reset()
        {
            this.id= uint.MaxValue;
            this.quantity= 1;
        }
    }
}
