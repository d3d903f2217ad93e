/*
 * Describes one image asset by format, size and source name, and turns it into a Core2.Texture2 on
 * demand. Load asks Core2.SurfaceManager for an element from the resource's group value, applies
 * the stored format, and wraps the element in a texture built from the stored height and width and
 * labelled with the key. Unload disposes that texture. Setters always record their value and
 * forward it when a texture is loaded, so they work before or after loading. The attribute methods
 * name four more slots, indices 3 to 6, after the base resource's, and report a value as default
 * when it equals the constructor's.
 */
namespace Resources
{

using UnityEngine;

public class ImageResource : Resource
{
	public const string ImageTypeKey = "image";
	public const string ImageDefaultName = "IMAGE_DEFAULT";

	/// <summary>
	/// Null until Load succeeds or SetLoadedImage is called; IsLoaded, GetAsset and every setter
	/// key off this being non-null.
	/// </summary>
	protected Core2.Texture2 LoadedImage;

	/// <summary>
	/// Width and Height both start at 1, the value IsDefaultAttribute treats as default; Load
	/// passes them to the texture constructor as height then width.
	/// </summary>
	protected uint Width;

	protected uint Height;

	protected Core2.Holder Format;

	protected string SourceName;

	/// <summary>
	/// Four names, matched by position to attribute indices 3 to 6 through GetAttributeIndex and
	/// GetAttributeName.
	/// </summary>
	private static readonly Data2.AttributeNameTable AttributeNames;

	static ImageResource()
	{
		ImageResource.AttributeNames = new Data2.AttributeNameTable(new string[]
		{
			db.StringTable.pae(44548),
			db.StringTable.pae(44570),
			db.StringTable.pae(44582),
			db.StringTable.pae(44594)
		});
	}

	/// <summary>
	/// These starting values are exactly what IsDefaultAttribute compares against, so changing one
	/// here means changing it there too.
	/// </summary>
	public ImageResource() : base()
	{
		this.Width = 1u;
		this.Height = 1u;
		this.SourceName = string.Empty;
		this.resourceType = ResourceKind.Image;
	}

	public Core2.Holder GetFormat()
	{
		return this.Format;
	}

	/// <summary>
	/// The format is stored always, but reaches the loaded texture only when HasImage() holds.
	/// </summary>
	public void SetFormat(Core2.Holder format)
	{
		this.Format = format;
		if (this.LoadedImage != null)
		{
			if (this.LoadedImage.HasImage())
			{
				this.LoadedImage.Image().SetOwner(this.Format);
			}
		}
	}

	public Core2.Texture2 GetLoadedImage()
	{
		return this.LoadedImage;
	}

	public void SetLoadedImage(Core2.Texture2 image)
	{
		this.LoadedImage = image;
	}

	public uint GetWidth()
	{
		return this.Width;
	}

	/// <summary>
	/// Stores first, then forwards to the loaded texture's Rows; with nothing loaded the value only
	/// takes effect at the next Load.
	/// </summary>
	public void SetWidth(uint width)
	{
		this.Width = width;
		if (this.LoadedImage != null)
		{
			this.LoadedImage.Rows(width);
		}
	}

	public uint GetHeight()
	{
		return this.Height;
	}

	/// <summary>
	/// Same pattern as SetWidth, forwarding to Columns.
	/// </summary>
	public void SetHeight(uint height)
	{
		this.Height = height;
		if (this.LoadedImage != null)
		{
			this.LoadedImage.Columns(height);
		}
	}

	/// <summary>
	/// Both counts read 0 until an image is loaded, so an unloaded image and an empty one look
	/// alike to callers.
	/// </summary>
	public int FrameCount()
	{
		if (this.LoadedImage != null)
		{
			return this.LoadedImage.PixelWidth();
		}
		return 0;
	}

	public int LayerCount()
	{
		if (this.LoadedImage != null)
		{
			return this.LoadedImage.PixelHeight();
		}
		return 0;
	}

	public string GetSourceName()
	{
		return this.SourceName;
	}

	public void SetSourceName(string sourceName)
	{
		this.SourceName = sourceName;
	}

	/// <summary>
	/// Returns true at once when already loaded, so a format or size stored later reaches the
	/// texture only through the setters, never through another Load. A null element leaves the
	/// resource unloaded and returns false.
	/// </summary>
	public override bool Load()
	{
		if (this.IsLoaded())
		{
			return true;
		}
		Core2.Element element = Core2.SurfaceManager.Instance.Load(this.group);
		if (element == null)
		{
			return false;
		}
		// The format is put on the element before the texture is built, so the texture starts out
		// with it.
		element.SetOwner(this.Format);
		Core2.Texture2 texture = new Core2.Texture2(element, Geometry.Bounds.Unit, this.Height, this.Width, false);
		texture.Label(this.key);
		this.LoadedImage = texture;
		return true;
	}

	public override bool IsLoaded()
	{
		return !(this.LoadedImage == null);
	}

	/// <summary>
	/// Returns true even when nothing was loaded; the reference is cleared after Dispose so
	/// IsLoaded turns false.
	/// </summary>
	public override bool Unload()
	{
		if (this.LoadedImage != null)
		{
			this.LoadedImage.Dispose();
			this.LoadedImage = null;
		}
		return true;
	}

	public override object GetAsset()
	{
		return this.LoadedImage;
	}

	public override string GetTypeName()
	{
		return "Image";
	}

	/// <summary>
	/// Goes through the setters, so copying onto a loaded resource also updates its texture; a
	/// source of another type skips this and only base.Copy runs.
	/// </summary>
	public override Data2.ICopyable Copy(Data2.ICopyable source)
	{
		ImageResource imageResource = source as ImageResource;
		if (imageResource != null) {
			this.SetFormat(imageResource.Format);
			this.SetHeight(imageResource.Height);
			this.SetWidth(imageResource.Width);
			this.SetSourceName(imageResource.SourceName);
		}
		return base.Copy(source);
	}

	public override Data2.ICopyable Clone()
	{
		return new ImageResource().Copy(this);
	}

	/// <summary>
	/// Example: the table's third name, at index 2, maps to 2 + 3 = 5. "specific" gives 6 when it
	/// isn't in the table; any other name goes to the base lookup.
	/// </summary>
	public override int GetAttributeIndex(string name)
	{
		int num1 = ImageResource.AttributeNames.IndexOf(name);
		if (num1 >= 0)
		{
			return num1 + 3;
		}
		if (name == "specific")
		{
			return 6;
		}
		return base.GetAttributeIndex(name);
	}

	public override string GetAttributeName(int index)
	{
		if (index >= 3 && 7 > index)
		{
			return ImageResource.AttributeNames.GetName(index - 3);
		}
		return base.GetAttributeName(index);
	}

	public override int GetAttributeCount()
	{
		return 7;
	}

	/// <summary>
	/// Each case reads the width GetAttribute writes: 16 bits for format, 32 for height and width,
	/// then a string; indices this switch does not handle go to the base.
	/// </summary>
	public override bool SetAttribute(int index, Serialization.AttributeReader reader)
	{
		switch ((ImageAttribute)(index))
		{
		case ImageAttribute.Format:
		{
			this.SetFormat((Core2.Holder)Serialization.ReaderExtensions.ReadUInt16(reader));
			return true;
		}
		case ImageAttribute.Height:
		{
			this.SetHeight(Serialization.ReaderExtensions.ReadUInt32(reader));
			return true;
		}
		case ImageAttribute.Width:
		{
			this.SetWidth(Serialization.ReaderExtensions.ReadUInt32(reader));
			return true;
		}
		case ImageAttribute.SourceName:
		{
			this.SetSourceName(Serialization.ReaderExtensions.ReadString(reader));
			return true;
		}
		}
		return base.SetAttribute(index, reader);
	}

	public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
	{
		switch ((ImageAttribute)(index))
		{
		case ImageAttribute.Format:
		{
			writer.Write((ushort)(this.Format));
			return true;
		}
		case ImageAttribute.Height:
		{
			writer.Write(this.Height);
			return true;
		}
		case ImageAttribute.Width:
		{
			writer.Write(this.Width);
			return true;
		}
		case ImageAttribute.SourceName:
		{
			writer.Write(this.SourceName);
			return true;
		}
		}
		return base.GetAttribute(index, writer);
	}

	public override bool IsDefaultAttribute(int index)
	{
		switch ((ImageAttribute)(index))
		{
		case ImageAttribute.Format:
		{
			return this.Format == default(Core2.Holder);
		}
		case ImageAttribute.Height:
		{
			return this.Height == 1u;
		}
		case ImageAttribute.Width:
		{
			return this.Width == 1u;
		}
		case ImageAttribute.SourceName:
		{
			return string.IsNullOrEmpty(this.SourceName);
		}
		}
		return base.IsDefaultAttribute(index);
	}
}
}
