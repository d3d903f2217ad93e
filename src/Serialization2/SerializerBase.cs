/*
 * Abstract base for serializers. It holds a name given at construction and declares loading a root
 * or children from a stream and saving one or more elements to one, each reporting success as a
 * bool. It also provides the disposal helper that readers use for rejected elements.
 */
using System.IO;
using Serialization;
using Data2;

namespace Serialization2
{
	public abstract class SerializerBase
	{
		protected string Name = string.Empty;
		public abstract bool Load(Stream theInputStream, ICopyable theRoot, ICopyable theUserData, ElementFilter theFilterAction, ElementFilter theRootPostFilterAction);
		public abstract bool LoadChildren(Stream theInputStream, ICopyable theParent, ElementFilter theFilterAction, ElementFilter theRootPostFilterAction);
		public abstract bool SaveElement(Stream theInputStream, ICopyable theParent, ICopyable theChild, ElementFilter theFilterAction);
		public abstract bool SaveElements(Stream theInputStream, ICopyable theParent, ElementFilter theFilterAction, params ICopyable[] theChildren);
		protected SerializerBase(string name)
		{
			Name = string.Empty;
			Name = name;
		}

		public string GetName()
		{
			return Name;
		}

		/// <summary>
		/// Disposes a node that a filter refused, unless its parent map holds it.
		/// </summary>
		protected static void DisposeUnlessMapped(ICopyable parent, ICopyable node)
		{
			// Map elements come from Get and stay owned by the map, so the same reference found
			// under its type name is left alive; any other node is disposed.
			IElementMap owner = parent as IElementMap;
			if (owner == null || owner.Get(node.GetTypeName()) != node)
				node.Dispose();
		}
	}
}
