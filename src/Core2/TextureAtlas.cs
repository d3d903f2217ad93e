/*
 * Loads a texture atlas, which is a keyed set of tiles, each naming a region of one shared image,
 * and hands out texture instances for them on demand. Load clears the atlas, fills Source and the
 * tiles through FormatRegistry and the attribute methods, and then loads the image. GetTile
 * creates each tile's texture lazily and counts live ones in ActiveCount, and RemoveTags lowers
 * that count as tagged tiles release their textures. Tile keeps its tags sorted so HasTag can
 * binary-search them. TileSheet describes a grid of cells over an image and maps cells to
 * normalized regions or pixel rectangles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.FileSystem;
using Components;
using Containers;
using Data2;
using Geometry;
using Serialization;
using Serialization2;

namespace Core2
{
    /// <summary>
    /// Tiles are keyed by their Id string.
    /// </summary>
    public class TextureAtlas : EntryCollection<string, Tile>
    {
        public const string AtlasTypeTag = "atlas";

        public TextureAtlas() : base(AtlasTypeTag)
        {
        }

        protected string Source;
        protected Element Image;

		protected string Path;

		/// <summary>
		/// Number of tiles whose instance was created through GetTile and not yet released by
		/// RemoveTags. Dispose resets it to 0.
		/// </summary>
		protected int ActiveCount;
        public Element GetImage()
        {
            return Image;
        }
        public string GetSource()
        {
            return Source;
        }

        public string GetPath()
        {
            return Path;
        }
        public void SetPath(string str)
        {
            Path = str;
        }
	    public int GetActiveCount()
	    {
		    return ActiveCount;
	    }

	    public void SetActiveCount(int count)
	    {
		    this.ActiveCount = count;
	    }



	    /// <summary>
	    /// The image is disposed before the base Dispose clears the entries. ActiveCount returns to
	    /// 0, so a later Load starts counting afresh.
	    /// </summary>
	    public override void Dispose()
        {
            if(Image!=null)
            {
                Image.Dispose();
                Image = null;
            }
	        ActiveCount = 0;

            base.Dispose();
        }

		public override string GetTypeName()
        {
            return "asAtlas";
        }

        private static readonly AttributeNameTable attribute_array = new AttributeNameTable(new string[] {
        "atlas"
        });
        public override string GetAttributeName(int index)
        {
            // Only index 0 belongs to this class; every other index goes to the base table.
            if (index >= 0 && index < 1)
                return attribute_array.GetName(index);
            else
                return base.GetAttributeName(index);
        }
        public override int GetAttributeIndex(string name)
        {
            int index = attribute_array.IndexOf(name);
            if (index >= 0)
                return index;

            return base.GetAttributeIndex(name);
        }
        public override bool SetAttribute(int index, AttributeReader saver)
        {
            switch ((TextureAtlasAttribute)index)
            {
                // Index 0, named "atlas", holds the image path that Load later passes to
                // SurfaceManager.
                case TextureAtlasAttribute.AtlasPath:
                    Source = ReaderExtensions.ReadString(saver);
                    return true;
            }
            return base.SetAttribute(index, saver);
        }
        public override bool GetAttribute(int index, AttributeWriter saver)
        {
            switch ((TextureAtlasAttribute)index)
            {
                case TextureAtlasAttribute.AtlasPath:
                    saver.Write(Source);
                    return true;
            }
            return false;
        }
        public override bool IsDefaultAttribute(int index)
        {
            switch ((TextureAtlasAttribute)index)
            {
                case TextureAtlasAttribute.AtlasPath: return Source == string.Empty;
            }
            return false;
        }
        public override int GetAttributeCount() { return 1; }

        public override bool IsValidKey(string key)
        {
            // Rejects null and empty keys.
            return !string.IsNullOrEmpty(key);
        }

        /// <summary>
        /// Returns null for an unknown id. An existing instance is returned without touching
        /// ActiveCount. The count rises only when a new instance is built from the atlas image, so
        /// repeated calls for one id count once.
        /// </summary>
        public Texture2 GetTile(string id)
        {
            Tile value;
            if (!Entries.TryGetValue(id, out value))
                return null;
            if (value.GetInstance() != null)
                return value.GetInstance();

		    ActiveCount ++;
            return value.CreateInstance(Image);
        }

	    /// <summary>
	    /// Each tile that has a live instance and carries any of the given tags releases that
	    /// instance and lowers ActiveCount by one. Example: with ActiveCount 3 and two matching
	    /// live tiles, the count ends at 1 and the method returns true. The result is false when
	    /// nothing was released.
	    /// </summary>
	    public bool RemoveTags(params string[] theTags)
	    {
		    int tmp = ActiveCount;
		    foreach (Tile fragment in this.Entries.Values)
		    {
			    if (fragment.ReleaseIfTagged(theTags))
					ActiveCount--;
		    }
		    return tmp != ActiveCount;
	    }

	    public bool Load(string param)
        {
            // Dispose runs first, so tiles, image and count from a previous load are gone before
            // FormatRegistry refills this atlas. The image is loaded only afterwards, because
            // Source is set while the file is read.
            this.Dispose();

            if (!FormatRegistry.Load(param, this))
                return false;

            Image = SurfaceManager.Instance.Load(Source);
            // The result is false when the image is null or not valid, even though the tiles were
            // read.
            return Image != null && Image.IsValid;
        }

        // The name the resources use when unloading by tags, which releases the tagged tiles.
        public bool MatchesTags(params string[] theTags) => RemoveTags(theTags);
    }

    /// <summary>
    /// One atlas entry. Its key is Id, and KeyIndex is always 0, the attribute index of "id".
    /// </summary>
    public class Tile : TypedObject, IKeyed<string>
    {
	    public const string TileTypeTag = "item";
	    // The tag also names the id when it is used as an attribute name.
	    protected const string PARAMETER_TYPE = TileTypeTag;
        protected string Id;
        protected Geometry.Bounds Region;
        protected string Caption;
        protected uint Columns, Rows;
        /// <summary>
        /// Kept sorted wherever it is filled, because HasTag uses BinarySearch, which needs sorted
        /// input.
        /// </summary>
        protected List<string> Tags;
	    /// <summary>
	    /// Texture made lazily by CreateInstance. It is null until then, and null again after a
	    /// release or Dispose.
	    /// </summary>
	    protected Texture2 Instance;

        public Tile()
        {
            this.Id = string.Empty;
            this.Region = Geometry.Bounds.Empty;
            this.Caption = string.Empty;
            this.Columns = 1;
            this.Rows = 1;
            this.Tags = new List<string>();
        }

        string IKeyed<string>.Key
        {
            get { return Id; }
            set { Id = value; }
        }
        int IKeyed<string>.KeyIndex
        {
            get { return 0; }
        }

        public string GetId()
        {
            return Id;
        }
        public Geometry.Bounds GetRegion()
        {
            return Region;
        }
        public string GetCaption()
        {
            return Caption;
        }
        public uint GetColumns()
        {
            return Columns;
        }
        public uint GetRows()
        {
            return Rows;
        }
	    public Texture2 GetInstance()
	    {
		    return Instance;
	    }
	    public string GetTagsText()
	    {
		    return Separators.ToText(Tags);
	    }
	    public void SetTags(string str)
	    {
		    // Tags are re-sorted only when ParseList reports success.
		    if (Separators.ParseList(str, CultureInfo.InvariantCulture, Tags))
				Tags.Sort();
	    }

        public override void Dispose()
        {
		    if (Instance != null)
		    {
			    Instance.Dispose();
			    Instance = null;
		    }
            Tags.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Copies the described fields but not Instance, so a clone starts with no texture and
        /// builds its own on its first CreateInstance. A source that is not a Tile leaves this tile
        /// unchanged.
        /// </summary>
        public override ICopyable Copy(ICopyable source)
        {
            Tile other = source as Tile;
            if (other != null)
            {
                Id = other.Id;
                Region = other.Region;
                Caption = other.Caption;
                Columns = other.Columns;
                Rows = other.Rows;
                Tags.Clear();
                Tags.AddRange(other.Tags);
                Tags.Sort();
            }
            return this;
        }

        public override ICopyable Clone()
        {
            return new Tile().Copy(this);
        }

        public override string GetTypeName()
        {
            return "asFragment";
        }

        /// <summary>
        /// Attribute indices 0 to 5 follow this table's order, which matches the TileAttribute
        /// switches below.
        /// </summary>
        private static readonly AttributeNameTable attribute_array = new AttributeNameTable(new string[] {
        "id",
        "uvs",
        "description",
        "width",
        "height",
        "tags"
        });
        public override string GetAttributeName(int index)
        {
            if (index >= 0 && index < 6)
                return attribute_array.GetName(index);
            else
                return base.GetAttributeName(index);
        }
        public override int GetAttributeIndex(string name)
        {
            int index = attribute_array.IndexOf(name);
            if (index >= 0)
                return index;
            if (name == PARAMETER_TYPE)
                return 0;

            return base.GetAttributeIndex(name);
        }
        public override bool SetAttribute(int index, AttributeReader saver)
        {
            switch ((TileAttribute)index)
            {
                case TileAttribute.SetId:
                    Id = ReaderExtensions.ReadString(saver);
                    return true;
                case TileAttribute.SetUvs:
                    Region = Geometry.Bounds.Read(saver);
                    return true;
                case TileAttribute.SetDescription:
                    Caption = ReaderExtensions.ReadString(saver);
                    return true;
                case TileAttribute.SetWidth:
                    Columns = ReaderExtensions.ReadUInt32(saver);
                    return true;
                case TileAttribute.SetHeight:
                    Rows = ReaderExtensions.ReadUInt32(saver);
                    return true;
                case TileAttribute.SetTags:
                    // Sorting after the read keeps the order that HasTag relies on.
                    ReaderExtensions.ReadCollection(saver, Tags);
                    Tags.Sort();
                    return true;
            }
            return base.SetAttribute(index, saver);
        }
        public override bool GetAttribute(int index, AttributeWriter saver)
        {
            switch ((TileAttribute)index)
            {
                case TileAttribute.SetId:
                    saver.Write(Id);
                    return true;
                case TileAttribute.SetUvs:
                    Geometry.Bounds.Write(saver, Region);
                    return true;
                case TileAttribute.SetDescription:
                    saver.Write(Caption);
                    return true;
                case TileAttribute.SetWidth:
                    saver.Write(Columns);
                    return true;
                case TileAttribute.SetHeight:
                    saver.Write(Rows);
                    return true;
                case TileAttribute.SetTags:
                    WriterExtensions.WriteCollection(saver, Tags);
                    return true;
            }
            return false;
        }
        public override bool IsDefaultAttribute(int index)
        {
            switch ((TileAttribute)index)
            {
                case TileAttribute.SetId: return Id == string.Empty;
                case TileAttribute.SetUvs: return Region == Geometry.Bounds.Empty;
                case TileAttribute.SetDescription: return Caption == string.Empty;
                // Width and height count as default at 1, the constructor's values.
                case TileAttribute.SetWidth: return Columns == 1;
                case TileAttribute.SetHeight: return Rows == 1;
                case TileAttribute.SetTags: return Tags.Count == 0;
            }
            return false;
        }
        public override int GetAttributeCount() { return 6; }

	    /// <summary>
	    /// Returns the cached instance if there is one. Otherwise it builds an instance from the
	    /// given atlas image and this tile's Region, Rows and Columns, and keeps it.
	    /// </summary>
	    public Texture2 CreateInstance(Element texture)
	    {
		    if (Instance != null)
			    return Instance;

		    Instance = new Texture2(texture, Region, Rows, Columns, true);

		    return Instance;
	    }

	    /// <summary>
	    /// True only when the tile carries a matching tag and had a live instance, which is then
	    /// disposed. TextureAtlas.RemoveTags counts these results.
	    /// </summary>
	    public bool ReleaseIfTagged(params string[] theTags)
	    {
		    if (!HasTag(theTags) || Instance == null)
			    return false;

		    Instance.Dispose();
		    Instance = null;
		    return true;
	    }

	    public bool HasTag(params string[] theTags)
	    {
		    // Returns false for a null or empty tag list, or for a tile without tags.
		    if (theTags == null || theTags.Length == 0 || Tags.Count == 0)
			    return false;

		    // Each given tag is binary-searched in the sorted Tags, and the loop stops at the
		    // first match.
		    foreach (string x in theTags)
		    {
			    if (this.Tags.BinarySearch(x) >= 0)
			    {
				    return true;
			    }
		    }
		    return false;
	    }
    }

	/// <summary>
	/// A grid of Columns by Rows cells over one image, with Spacing defaulting to 25 and Anchor to
	/// zero.
	/// </summary>
	public class TileSheet : TypedObject
	{
		public const uint Unlimited = uint.MaxValue;
		public const string ViewTag = "view";

		protected Element Image;
		protected string Path;
		protected Point Anchor;
		protected string Note;
		protected uint Columns, Rows;
		protected float Spacing;
        private static readonly AttributeNameTable attribute_array = new AttributeNameTable(new string[] {
        "atlas",
        "anchor",
        "alignment_x",
        "alignment_y",
        "size"
        });

		public TileSheet()
		{
			Anchor = Point.Zero;
			Columns = 1u;
			Rows = 1u;
			Spacing = 25f;
		}

		public Element GetImage()
		{
			return Image;
		}
		public string GetPath()
		{
			return Path;
		}
		public void SetPath(string value)
		{
			Path = value;
		}
		public Point GetAnchor()
		{
			return Anchor;
		}
		public void SetAnchor(Point value)
		{
			Anchor = value;
		}
		public float GetSpacing()
		{
			return Spacing;
		}
		public void SetSpacing(float value)
		{
			Spacing = value;
		}
		public uint GetColumns()
		{
			return Columns;
		}
		public void SetColumns(uint value)
		{
			Columns = value;
		}
		public uint GetRows()
		{
			return Rows;
		}
		public void SetRows(uint value)
		{
			Rows = value;
		}

		public int GetImageWidth()
		{
			if (!HasImage())
				return 0;
			return Image.GetFirstIndex();
		}

		public int GetImageHeight()
		{
			if (!HasImage())
				return 0;
			return Image.GetLastIndex();
		}

		public int GetCellWidth()
		{
			// This is integer division: a width of 100 with 3 columns gives 33. A Columns value of
			// 0 throws DivideByZeroException.
			return GetImageWidth() / (int) Columns;
		}
		public int GetCellHeight()
		{
			return GetImageHeight() / (int) Rows;
		}

		public bool HasImage()
		{
			return GetImage() != null;
		}

		public override string GetTypeName()
		{
			return "asSetView";
		}

		public override void Dispose()
		{
			base.Dispose();
			if (Image != null)
			{
				Image.Dispose();
				Image = null;
			}
		}

		public override ICopyable Copy(ICopyable source)
		{
			TileSheet other = source as TileSheet;
			if (other != null)
			{
				// The copy refers to the same Image object instead of loading its own.
				Image = other.Image;
				Path = other.Path;
				Anchor = other.Anchor;
				Columns = other.Columns;
				Rows = other.Rows;
				Spacing = other.Spacing;
			}
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new TileSheet().Copy(this);
		}

		public override int GetAttributeIndex(string name)
		{
			int index = attribute_array.IndexOf(name);
			if (index >= 0)
				return index;
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 5)
				return attribute_array.GetName(index);
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 5;
		}

		public override bool SetAttribute(int index, AttributeReader saver)
		{
			switch ((SheetAttribute)index)
			{
				case SheetAttribute.SetAtlas:
					SetPath(ReaderExtensions.ReadString(saver));
					return true;
				case SheetAttribute.SetAnchor:
					Anchor = Point.Read(saver);
					return true;
				case SheetAttribute.SetAlignmentX:
					Columns = ReaderExtensions.ReadUInt32(saver);
					return true;
				case SheetAttribute.SetAlignmentY:
					Rows = ReaderExtensions.ReadUInt32(saver);
					return true;
				case SheetAttribute.SetSize:
					Spacing = ReaderExtensions.ReadSingle(saver);
					return true;
				default:
					return base.SetAttribute(index, saver);
			}
		}

		public override bool GetAttribute(int index, AttributeWriter saver)
		{
			switch ((SheetAttribute)index)
			{
				case SheetAttribute.SetAtlas:
					saver.Write(Path);
					return true;
				case SheetAttribute.SetAnchor:
					Point.Write(saver, Anchor);
					return true;
				case SheetAttribute.SetAlignmentX:
					saver.Write(Columns);
					return true;
				case SheetAttribute.SetAlignmentY:
					saver.Write(Rows);
					return true;
				case SheetAttribute.SetSize:
					saver.Write(Spacing);
					return true;
				default:
					return base.GetAttribute(index, saver);
			}
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((SheetAttribute) index)
			{
				case SheetAttribute.SetAtlas:
				{
					// The atlas path never counts as default.
					return false;
				}
				case SheetAttribute.SetAnchor:
				{
					return Anchor == Point.Zero;
				}
				case SheetAttribute.SetAlignmentX:
				{
					return Columns == 1u;
				}
				case SheetAttribute.SetAlignmentY:
				{
					return Rows == 1u;
				}
				case SheetAttribute.SetSize:
				{
					return Spacing == 25f;
				}
			}
			return base.IsDefaultAttribute(index);
		}

		public bool LoadImage(string folderPath)
		{
			// Returns false only when Path is null or empty. Otherwise it returns true whatever
			// SurfaceManager produced, so HasImage tells whether an image was stored.
			if (string.IsNullOrEmpty(Path))
				return false;
			string fileName = PathUtil.CombineNormalized(folderPath, Path);
			this.Image = SurfaceManager.Instance.Load(fileName);
			return true;
		}

		public bool IsValidIndex(uint index)
		{
			// With 4 columns and 2 rows, indices 0 to 7 are valid.
			return index < this.Rows * this.Columns;
		}
		public bool IsValidCell(uint column, uint row)
		{
			return column < this.Columns && row < this.Rows;
		}

		public Bounds GetCellRegion(uint column, uint row)
		{
			if (!this.IsValidCell(column, row))
			{
				return Bounds.Empty;
			}
			// Regions use normalized units, where the whole image is 1 by 1. Example: with 4
			// columns and 2 rows, cell (2,1) has size 0.25 by 0.5 and origin (0.5, 0.5). An
			// invalid cell gives Bounds.Empty.
			float cellWidth = 1f / this.Columns;
			float cellHeight = 1f / this.Rows;
			return new Bounds(cellWidth * column, cellHeight * row, cellWidth, cellHeight);
		}

		public Bounds GetCellRegion(uint index)
		{
			// The index first wraps around the cell count and then splits row-major. With 4
			// columns and 2 rows, index 10 wraps to 2, which is column 2, row 0.
			index %= this.Columns * this.Rows;
			uint column = index % this.Columns;
			uint row = index / this.Columns;
			return this.GetCellRegion(column, row);
		}

		public Rect2 GetCellBounds(uint column, uint row)
		{
			// Without an image the result is Rect2.Empty. Otherwise the corners of the normalized
			// region are scaled by the image width and height.
			if (!HasImage())
				return Rect2.Empty;
			Bounds region = GetCellRegion(column, row);
			region.Min.X = region.Min.X * this.GetImageWidth();
			region.Min.Y = region.Min.Y * this.GetImageHeight();
			region.Max.X = region.Max.X * this.GetImageWidth();
			region.Max.Y = region.Max.Y * this.GetImageHeight();
			return (Rect2)region;
		}
		public Rect2 GetCellBounds(uint index)
		{
			// Column and row wrap separately. With 4 columns and 2 rows, index 13 gives column 1
			// and row 3 % 2 = 1.
			uint col = index % this.Columns;
			uint row = (index / this.Columns) % this.Rows;
			return this.GetCellBounds(col, row);
		}
	}
}
