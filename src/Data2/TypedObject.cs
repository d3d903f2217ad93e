/*
 * Abstract base for attributed objects with a type name and Clone; the default Copy copies nothing
 * and returns this, and the default Dispose does nothing.
 */
using Data2;
using System;

namespace Data2
{
	public abstract class TypedObject : Data2.AttributeHolder, Data2.ICopyable, Data2.IAttributed, System.IDisposable
	{
		public abstract string GetTypeName();
		public abstract Data2.ICopyable Clone();

		public virtual void Dispose()
		{
		}

		public virtual Data2.ICopyable Copy(Data2.ICopyable source)
		{
			return this;
		}
	}
}
