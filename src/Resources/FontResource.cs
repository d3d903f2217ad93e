/*
 * A resource that loads a font asset from its group through LoadImage, names it with the resource
 * key and disposes it on unload. Load returns early if an asset is already held and disposes a new
 * asset whose load fails. The attribute at index 3, after the base's three, is accepted and
 * written as a no-op.
 */
using System;
using Data2;
using Core2;
using Serialization;
using db;

namespace Resources
{
	public class FontResource : Resource
	{
		public const string FontKey = "font";

		public const string DefaultFontKey = "FONT_DEFAULT";

		protected FontAsset fontAsset;

		private static readonly AttributeNameTable attributeNames;

		public FontResource()
		{
			this.resourceType = ResourceKind.Font;
		}

		public FontAsset GetFontAsset()
		{
			return this.fontAsset;
		}

		public void SetFontAsset(FontAsset value)
		{
			this.fontAsset = value;
		}

		public override bool Load()
		{
			if (this.IsLoaded())
			{
				return true;
			}
			FontAsset asset = new FontAsset();
			if (!asset.LoadImage(this.group))
			{
				asset.Dispose();
				return false;
			}
			this.fontAsset = asset;
			// The asset is named with the resource key only after a successful load.
			asset.SetName(this.key);
			return true;
		}

		public override bool IsLoaded()
		{
			return this.fontAsset != null;
		}

		public override bool Unload()
		{
			if (this.fontAsset != null)
			{
				this.fontAsset.Dispose();
				this.fontAsset = null;
			}
			// Unload reports success even when nothing was loaded.
			return true;
		}

		public override object GetAsset()
		{
			return this.fontAsset;
		}

		public override string GetTypeName()
		{
			return StringTable.Get(44492);
		}

		public override ICopyable Copy(ICopyable source)
		{
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new FontResource().Copy(this);
		}

		public override int GetAttributeIndex(string name)
		{
			int num = FontResource.attributeNames.IndexOf(name);
			if (num >= 0)
			{
				// Index 3 holds the single local name, and GetAttributeCount returns 4 to cover
				// it.
				return num + 3;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 3 && index < 4)
			{
				return FontResource.attributeNames.GetName(index - 3);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 4;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			FontAttribute attribute = (FontAttribute)index;
			if (attribute == FontAttribute.Asset)
			{
				// The asset is neither read from nor written to data; returning true keeps the
				// base from handling this index.
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			FontAttribute attribute = (FontAttribute)index;
			if (attribute == FontAttribute.Asset)
			{
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			FontAttribute attribute = (FontAttribute)index;
			if (attribute == FontAttribute.Asset)
			{
				// Here the asset attribute always counts as default, the opposite of
				// CursorResource.
				return true;
			}
			return base.IsDefaultAttribute(index);
		}

		static FontResource()
		{
			FontResource.attributeNames = new AttributeNameTable(new string[]
			{
				StringTable.Get(44504)
			});
		}
	}
}
