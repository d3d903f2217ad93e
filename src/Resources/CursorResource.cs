/*
 * A resource whose asset is a cursor asset built from the resource's group. Load returns early if
 * an asset is already held and disposes a new asset whose load fails; otherwise it keeps the asset
 * and passes it the resource key. Unload disposes the asset and drops it. One attribute, at index
 * 3 after the base's three, is accepted and written as a no-op.
 */
using System;
using Data2;
using Core2;
using Serialization;
using db;

namespace Resources
{
	public class CursorResource : Resource
	{
		public const string CursorKey = "cursor";

		public const string DefaultCursorKey = "CURSOR_DEFAULT";

		protected CursorAsset cursorAsset;

		private static readonly AttributeNameTable attributeNames;

		public CursorResource()
		{
			this.resourceType = ResourceKind.Cursor;
		}

		public CursorAsset GetCursorAsset()
		{
			return this.cursorAsset;
		}

		public void SetCursorAsset(CursorAsset value)
		{
			this.cursorAsset = value;
		}

		public override bool Load()
		{
			if (this.IsLoaded())
			{
				return true;
			}
			CursorAsset asset = new CursorAsset();
			if (!asset.LoadCursor(this.group))
			{
				asset.Dispose();
				return false;
			}
			this.cursorAsset = asset;
			// The key is passed only after the asset has loaded and been stored.
			this.cursorAsset.Cursor(this.key);
			return true;
		}

		public override bool IsLoaded()
		{
			return this.cursorAsset != null;
		}

		public override bool Unload()
		{
			if (this.cursorAsset != null)
			{
				this.cursorAsset.Dispose();
				this.cursorAsset = null;
			}
			// Unload reports success even when nothing was loaded.
			return true;
		}

		public override object GetAsset()
		{
			return this.cursorAsset;
		}

		public override string GetTypeName()
		{
			return StringTable.Get(44456);
		}

		public override ICopyable Copy(ICopyable source)
		{
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new CursorResource().Copy(this);
		}

		public override int GetAttributeIndex(string name)
		{
			int num = CursorResource.attributeNames.IndexOf(name);
			if (num >= 0)
			{
				// The single local name maps to index 3, and GetAttributeCount returns 4 to
				// include it.
				return num + 3;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 3 && index < 4)
			{
				return CursorResource.attributeNames.GetName(index - 3);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 4;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			CursorAttribute attribute = (CursorAttribute)index;
			if (attribute == CursorAttribute.Asset)
			{
				// The asset attribute is accepted without using the reader, so it is never
				// restored from data.
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			CursorAttribute attribute = (CursorAttribute)index;
			if (attribute == CursorAttribute.Asset)
			{
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			CursorAttribute attribute = (CursorAttribute)index;
			// The asset attribute never counts as default; other indices count as default only
			// when the base says so.
			return attribute != CursorAttribute.Asset && base.IsDefaultAttribute(index);
		}

		static CursorResource()
		{
			CursorResource.attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.Get(44472)
			});
		}
	}
}
