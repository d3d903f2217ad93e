namespace Data2
{
	using System.Collections.Generic;

	/// <summary>
	/// Decides for a child and its parent whether it is read or written; false skips the child.
	/// </summary>
	public delegate bool ElementFilter(ICopyable parent, ICopyable child);

	/// <summary>
	/// A list of child elements that allocates its children by type name.
	/// </summary>
	public interface IContainer : ICopyable, System.Collections.IEnumerable
	{
		int Count { get; }
		bool Add(ICopyable item);
		void Clear();
		ICopyable Allocate(string typeName);
		string[] GetItemTypeNames();
	}

	/// <summary>
	/// A container whose children are found by a key.
	/// </summary>
	public interface IKeyedCollection
	{
		System.Type GetKeyType();
		int GetKeyIndex();
		bool IsValidKey(object key);
		bool ContainsKey(object key);
		bool RemoveKey(object key);
		ICopyable Find(object key);
	}

	/// <summary>
	/// A fixed set of children, at most one per type name.
	/// </summary>
	public interface IElementMap : ICopyable, IEnumerable<ICopyable>
	{
		int Count { get; }
		ICopyable Get(string typeName);
	}

	public interface IIndexedNodes
	{
		ICopyable this[int index] { get; }
	}

	public interface ILinkedNodes
	{
		ICopyable First { get; }
		ICopyable Last { get; }
		bool AddLast(ICopyable item);
		bool AddFirst(ICopyable item);
		bool AddAfter(ICopyable after, ICopyable item);
		bool AddBefore(ICopyable before, ICopyable item);
		ICopyable NextNode(ICopyable item);
		ICopyable PreviousNode(ICopyable item);
	}
}
