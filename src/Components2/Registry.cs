/*
 * Maps string ids to allocators that create instances of types derived from TBase. Each
 * RegisterType overload wraps a factory delegate in a TypedAllocator stored under its id. An id
 * already present is refused, so the first registration is kept. Create looks up the id and
 * returns the allocator's result as TBase, and it also serves as ModuleSource.Allocate.
 */
using System.Collections;
using System.Collections.Generic;
using Data2;

namespace Components2
{
	public class Registry<TBase>:ModuleSource, IEnumerable<IAllocator>, IEnumerable where TBase:class,ICopyable,new()
	{
		protected string registryName = string.Empty;
		/// <summary>
		/// The register methods add only ids that are not yet present and never replace an entry.
		/// </summary>
		protected Dictionary<string, IAllocator> typeFactories = new Dictionary<string, IAllocator>();
		public Registry(string n)
		{
			registryName = n;
		}
		public string Name
		{
			get
			{
				return registryName;
			}
		}
		public int Count
		{
			get
			{
				return this.typeFactories.Count;
			}
		}
		public IEnumerator<IAllocator> GetEnumerator()
		{
			return typeFactories.Values.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return typeFactories.Values.GetEnumerator();
		}
		ICopyable ModuleSource.Allocate(string name)
		{
			return this.Create(name);
		}
		public bool RegisterType<TItem>(string id)where TItem:TBase,new()
		{
			if (typeFactories.ContainsKey(id))
			{
				return false;
			}
			typeFactories.Add(id, new TypedAllocator<TItem, TBase>(id, new Allocator<TBase>(Registry<TBase>.DefaultFactory<TItem>)));
			return true;
		}
		public bool RegisterType<TItem>(string id, Allocator<TBase> theAllocator)where TItem:TBase,new()
		{
			if (typeFactories.ContainsKey(id))
			{
				return false;
			}
			typeFactories.Add(id, new TypedAllocator<TItem, TBase>(id, theAllocator));
			return true;
		}
		public bool RegisterTypeWithArgs<TItem>(string id, params object[] thePrams)where TItem:TBase,new()
		{
			Registry<TBase>.ArgsFactory<TItem> r = new Registry<TBase>.ArgsFactory<TItem>();
			r.thePrams = thePrams;
			if (typeFactories.ContainsKey(id))
			{
				return false;
			}
			typeFactories.Add(id, new TypedAllocator<TItem, TBase>(id, new Allocator<TBase>(r.CreateWithArgs)));
			return true;
		}
		public TBase Create(string id)
		{
			IAllocator _type = null;
			if (!typeFactories.TryGetValue(id, out _type))
			{
				return null;
			}
			if (_type==null)
			{
				return null;
			}
			// The as cast gives null when the allocator returns something that is not a TBase.
			return _type.Allocate() as TBase;
		}
		public bool TryGetType(string id, out IAllocator type)
		{
			return typeFactories.TryGetValue(id, out type);
		}
		public bool Contains(string id)
		{
			return typeFactories.ContainsKey(id);
		}
		static TBase DefaultFactory<TItem>()where TItem:TBase,new()
		{
			TItem item = default(TItem);
			if ((object)item != null)
			{
				TItem _item = default(TItem);
				item = _item;
			}
			else
			{
				item = System.Activator.CreateInstance<TItem>();
			}
			return (TBase)(object)item;
		}
		private sealed class ArgsFactory<TItem> where TItem:TBase,new()
		{
			public object[] thePrams;
			public TBase CreateWithArgs()
			{
				// Activator picks the TItem constructor that matches thePrams, and it throws
				// MissingMethodException when none does.
				return System.Activator.CreateInstance(typeof(TItem), thePrams) as TBase;
			}
		}
	}
	
}
