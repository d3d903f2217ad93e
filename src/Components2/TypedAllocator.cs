/*
 * Pairs a type name with an Allocator<TBase> delegate and exposes it through IAllocator, whose
 * Allocate forwards to CreateItem. Type reports TItem, yet items come from the delegate typed as
 * TBase, and CreateItem returns null when no delegate was given.
 */
using System;
using Enumerators;
using Data2;

namespace Components2
{
	public class TypedAllocator<TItem, TBase> : IAllocator where TItem : TBase, new() where TBase : class, ICopyable, new()
	{
		protected string typeName;
		protected Allocator<TBase> allocator;
		public TypedAllocator(string name, Allocator<TBase> theAllocator)
		{
			typeName = string.Empty;
			typeName = name;
			allocator = theAllocator;
		}
		public Type Type
		{
			get
			{
				return typeof(TItem);
			}
		}
		public string TypeName
		{
			get
			{
				return typeName;
			}
		}
		public Allocator<TBase> Allocator
		{
			get
			{
				return allocator;
			}
		}

		ICopyable IAllocator.Allocate()
		{
			return CreateItem();
		}

		public TBase CreateItem()
		{
			if (allocator == null)
				return null;
			return allocator();
		}
	}
}
