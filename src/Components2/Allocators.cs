using System;
using System.Collections.Generic;
using Data2;

namespace Components2
{
	/// <summary>
	/// Builds a new instance of TBase.
	/// </summary>
	public delegate TBase Allocator<TBase>() where TBase : class, ICopyable, new();

	/// <summary>
	/// Builds objects of one registered type.
	/// </summary>
	public interface IAllocator
	{
		Type Type { get; }
		string TypeName { get; }
		ICopyable Allocate();
	}

	/// <summary>
	/// A named set of allocators, one for each type name it knows.
	/// </summary>
	public interface ModuleSource : IEnumerable<IAllocator>
	{
		string Name { get; }
		int Count { get; }
		ICopyable Allocate(string typeName);
		bool Contains(string typeName);
	}

	/// <summary>
	/// Where an element gets new objects by type name.
	/// </summary>
	public interface RenderHandle
	{
		ICopyable Allocate(string typeName);
	}
}
