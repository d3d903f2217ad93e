/*
 * Keeps named module sources in a dictionary and answers type-name queries by asking each module
 * in turn. Allocate returns the first instance a module produces that is a TBase, GetTypeNames
 * gathers every allocator's type name, and Contains reports whether any module knows a name.
 * Module names are unique, because AddModule refuses a second module under the same name.
 */
using Components2;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Components2
{
	public class ModuleRegistry<TBase> : Components2.RenderHandle, System.Collections.Generic.IEnumerable<ModuleSource>, System.Collections.IEnumerable where TBase : class, Data2.ICopyable, new()
	{
		protected System.Collections.Generic.Dictionary<string, ModuleSource> modules;

		public virtual TBase Allocate(string typeName)
		{
		    System.Collections.Generic.Dictionary<string, ModuleSource>.Enumerator moduleEnumerator;
			moduleEnumerator = this.modules.GetEnumerator();
			while(moduleEnumerator.MoveNext())
			{
				// A result that is not a TBase counts as a miss and the next module is tried;
				// modules are asked in dictionary enumeration order.
				TBase instance = moduleEnumerator.Current.Value.Allocate(typeName) as TBase;
				if(instance != default(TBase))
				{
					return instance;
				}
			}
			return default(TBase);
		}

		public System.Collections.Generic.IEnumerator<ModuleSource> GetEnumerator()
		{
			return (System.Collections.Generic.IEnumerator<ModuleSource>)this.modules.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (System.Collections.IEnumerator)this.modules.Values.GetEnumerator();
		}

		Data2.ICopyable Components2.RenderHandle.Allocate(string typeName)
		{
			// Routes interface calls through the virtual Allocate so that a subclass override,
			// such as a fallback instance, also applies here.
			return (Data2.ICopyable)this.Allocate(typeName);
		}

		public bool AddModule(ModuleSource module)
		{
			// A duplicate name leaves the existing module in place and returns false.
			if(this.modules.ContainsKey(module.Name))
			{
				return false;
			}
			this.modules.Add(module.Name, module);
			return true;
		}

		public bool TryGetModule(string name, out ModuleSource module)
		{
			return this.modules.TryGetValue(name, out module);
		}

		public string[] GetTypeNames()
		{
		    int count;
			count = 0;
			{
			    System.Collections.Generic.Dictionary<string, ModuleSource>.Enumerator countEnumerator;
				countEnumerator = this.modules.GetEnumerator();
				while(countEnumerator.MoveNext())
				{
					count += countEnumerator.Current.Value.Count;
				}
			}
			// The array is sized from each module's Count, so each module must enumerate exactly
			// that many allocators; with two modules of counts 2 and 3 the array holds 5 names in
			// module order.
			string[] typeNames = new string[count];
			{
			    int index;
				index = 0;
				{
				    System.Collections.Generic.Dictionary<string, ModuleSource>.Enumerator moduleEnumerator;
					moduleEnumerator = this.modules.GetEnumerator();
					while(moduleEnumerator.MoveNext())
					{
					    System.Collections.Generic.IEnumerator<IAllocator> allocatorEnumerator;
						allocatorEnumerator = moduleEnumerator.Current.Value.GetEnumerator();
						while(allocatorEnumerator.MoveNext())
						{
						    IAllocator allocator;
							allocator = allocatorEnumerator.Current;
							typeNames[index++] = allocator.TypeName;
						}
					}
					return typeNames;
				}
			}
		}

		public bool Contains(string typeName)
		{
		    System.Collections.Generic.Dictionary<string, ModuleSource>.Enumerator moduleEnumerator;
			moduleEnumerator = this.modules.GetEnumerator();
			while(moduleEnumerator.MoveNext())
			{
				if(moduleEnumerator.Current.Value.Contains(typeName))
				{
					return true;
				}
			}
			return false;
		}

		public ModuleRegistry()
		{
			this.modules = new System.Collections.Generic.Dictionary<string, ModuleSource>();
		}
	}
}
