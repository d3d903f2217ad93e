namespace Data2
{
	using Serialization;

	/// <summary>
	/// An object whose attributes can be read and written by index or by name, as the serializers
	/// do.
	/// </summary>
	public interface IAttributed
	{
		bool SetAttribute(int index, AttributeReader reader);
		bool SetAttribute(string name, AttributeReader reader);
		bool GetAttribute(int index, AttributeWriter writer);
		bool GetAttribute(string name, AttributeWriter writer);
		string GetAttributeName(int index);
		int GetAttributeIndex(string name);
		bool IsDefaultAttribute(int index);
		int GetAttributeCount();
	}

	/// <summary>
	/// An element of the data tree: it names its type, clones itself and copies another element's
	/// content into itself.
	/// </summary>
	public interface ICopyable : IAttributed, System.IDisposable
	{
		string GetTypeName();
		ICopyable Clone();
		ICopyable Copy(ICopyable source);
	}

	/// <summary>
	/// An element that knows the container holding it.
	/// </summary>
	public interface IChildNode
	{
		ICopyable Parent { get; set; }
	}

	/// <summary>
	/// An element found in a keyed collection by its key.
	/// </summary>
	public interface IKeyed<TKey> : ICopyable
	{
		TKey Key { get; set; }
		int KeyIndex { get; }
	}

	/// <summary>
	/// Holds the free-form name/value pairs that an element carries beside its indexed attributes.
	/// </summary>
	public interface IUserAttributeHolder
	{
		bool TryGetUserAttribute(string name, out string value);
		void SetUserAttribute(string name, string value);
		bool RemoveUserAttribute(string name);
		void RemoveAllUserAttributes();
		System.Collections.Generic.IEnumerator<string> GetUserAttributeEnumerator();
		int GetUserAttributeCount();
	}
}
