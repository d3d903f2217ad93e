/*
 * Describes a region of an image split into a grid of equal cells by columns and rows. The region
 * is held twice: GridBounds in normalized image coordinates, and PixelBounds, derived once in the
 * constructor by scaling GridBounds with the image's GetFirstIndex and GetLastIndex values. The
 * conversion methods move rectangles and points between three spaces: normalized within this
 * region, normalized within the whole image, and image pixels. Slice creates a one-cell Texture2
 * over the same image and marks it shared. Dispose releases the image only when shared was false.
 */
using Geometry;

namespace Core2
{
    public class Texture2
    {
        /// <summary>
        /// Equals uint.MaxValue.
        /// </summary>
        public const uint InvalidIndex = 4294967295u;

        protected string LabelText;

        protected Element ImageSource;

        protected Bounds GridBounds;

        /// <summary>
        /// Integer pixel rectangle of the region, computed only in the constructor; later changes
        /// to Columns or Rows do not affect it.
        /// </summary>
        protected Rect2 PixelBounds;

        protected uint ColumnCount;

        protected uint RowCount;

        /// <summary>
        /// When true, Dispose drops the reference without disposing the image; slices set it, so
        /// disposing a slice leaves the source image alive.
        /// </summary>
        protected bool ImageShared;

        /// <summary>
        /// The defaults set first are all overwritten by the arguments, and only PixelBounds is
        /// derived. Bounds at (0.25, 0.5), sized 0.5 by 0.5, over an image whose GetFirstIndex is
        /// 256 and GetLastIndex is 128, give a pixel rectangle at (64, 64) sized 128 by 64, with
        /// each value truncated. Without an image, PixelBounds is Rect2.Unit.
        /// </summary>
        public Texture2(Element image, Bounds bounds, uint columns, uint rows, bool shared)
        {
            LabelText = string.Empty;
            GridBounds = Geometry.Bounds.Empty;
            PixelBounds = Rect2.Empty;
            ColumnCount = 1u;
            RowCount = 1u;
            ImageSource = image;
            GridBounds = bounds;
            ColumnCount = columns;
            RowCount = rows;
            ImageShared = shared;
            if (ImageSource != null)
            {
                PixelBounds = new Rect2((int)(GridBounds.Min.X * (float)ImageSource.GetFirstIndex()), (int)(GridBounds.Min.Y * (float)ImageSource.GetLastIndex()), (int)(GridBounds.GetWidth() * (float)ImageSource.GetFirstIndex()), (int)(GridBounds.GetHeight() * (float)ImageSource.GetLastIndex()));
                return;
            }
            PixelBounds = Rect2.Unit;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Label()
        {
            return LabelText;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Label(string label)
        {
            LabelText = label;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Element Image()
        {
            return ImageSource;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Bounds Bounds()
        {
            return GridBounds;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uint Columns()
        {
            return ColumnCount;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Columns(uint columns)
        {
            ColumnCount = columns;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public uint Rows()
        {
            return RowCount;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Rows(uint rows)
        {
            RowCount = rows;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int PixelWidth()
        {
            return PixelBounds.GetWidth();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int PixelHeight()
        {
            return PixelBounds.GetHeight();
        }

        /// <summary>
        /// Integer division truncates, so 100 pixels over 3 columns gives 33; a column count of
        /// zero throws DivideByZeroException.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int CellWidth()
        {
            return PixelBounds.GetWidth() / (int)ColumnCount;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int CellHeight()
        {
            return PixelBounds.GetHeight() / (int)RowCount;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool HasImage()
        {
            return ImageSource != null;
        }

        /// <summary>
        /// A uint product, so 4 columns by 2 rows gives 8 cells.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public uint CellCount()
        {
            return ColumnCount * RowCount;
        }

        /// <summary>
        /// Clears the reference in every case, but disposes the image only when it is not shared.
        /// </summary>
        public virtual void Dispose()
        {
            if (ImageSource != null)
            {
                if (!ImageShared)
                {
                    ImageSource.Dispose();
                }
                ImageSource = null;
            }
        }

        /// <summary>
        /// The slice covers one cell as a 1-by-1 grid and shares the image, so disposing it leaves
        /// this texture's image alone. Its pixel rectangle is recomputed from the cell bounds.
        /// </summary>
        public Texture2 Slice(uint index)
        {
            return new Texture2(ImageSource, CellBounds(index), 1u, 1u, true);
        }

        public Texture2 Slice(uint column, uint row)
        {
            return new Texture2(ImageSource, CellBounds(column, row), 1u, 1u, true);
        }

        public bool IsInRange(uint index)
        {
            return index < RowCount * ColumnCount;
        }

        public bool IsInRange(uint column, uint row)
        {
            return column < ColumnCount && row < RowCount;
        }

        /// <summary>
        /// Row-major order: column 2, row 1 in a 4-column grid gives index 6. There is no range
        /// check.
        /// </summary>
        public uint ToIndex(uint column, uint row)
        {
            return ColumnCount * row + column;
        }

        /// <summary>
        /// Out-of-range cells give Bounds.Empty. With GridBounds at (0, 0) sized 1 by 1 and a
        /// 4-by-2 grid, cell (1, 1) starts at (0.25, 0.5) and is 0.25 wide and 0.5 high.
        /// </summary>
        public Bounds CellBounds(uint column, uint row)
        {
            if (!IsInRange(column, row))
            {
                return Geometry.Bounds.Empty;
            }
            float cellWidth = GridBounds.GetWidth() / (float)ColumnCount;
            float cellHeight = GridBounds.GetHeight() / (float)RowCount;
            return new Bounds(cellWidth * (float)column + GridBounds.Min.X, cellHeight * (float)row + GridBounds.Min.Y, cellWidth, cellHeight);
        }

        /// <summary>
        /// Indices wrap instead of failing, because the row is taken modulo RowCount; in a 4-by-2
        /// grid, index 9 gives column 1, row 0.
        /// </summary>
        public Bounds CellBounds(uint index)
        {
            uint column = index % ColumnCount;
            uint row = index / ColumnCount % RowCount;
            return this.CellBounds(column, row);
        }

        /// <summary>
        /// Checks only that an image exists, not that the cell is in range; cell sizes use
        /// truncating integer division, as CellWidth does.
        /// </summary>
        public Rect2 CellPixelBounds(uint column, uint row)
        {
            if (!HasImage())
            {
                return Rect2.Empty;
            }
            int cellWidth = PixelBounds.GetWidth() / (int)ColumnCount;
            int cellHeight = PixelBounds.GetHeight() / (int)RowCount;
            return new Rect2(cellWidth * (int)column + PixelBounds.Min.X, cellHeight * (int)row + PixelBounds.Min.Y, cellWidth, cellHeight);
        }

        /// <summary>
        /// Reduces the index modulo the cell count first, so index 9 in a 4-by-2 grid maps to cell
        /// 1, the same cell CellBounds(uint) picks.
        /// </summary>
        public Rect2 CellPixelBounds(uint index)
        {
            index %= ColumnCount * RowCount;
            uint column = index % ColumnCount;
            uint row = index / ColumnCount;
            return this.CellPixelBounds(column, row);
        }

        /// <summary>
        /// Maps bounds given relative to this region (0..1) into the image's normalized space, so
        /// 0.5 becomes GridBounds.Min plus half the region's size. NormalizeToGrid(Bounds) is the
        /// inverse.
        /// </summary>
        public Bounds MapToParent(Bounds bounds)
        {
            float width = GridBounds.GetWidth();
            float height = GridBounds.GetHeight();
            Bounds result = Geometry.Bounds.Empty;
            result.Min.X = GridBounds.Min.X + bounds.Min.X * width;
            result.Min.Y = GridBounds.Min.Y + bounds.Min.Y * height;
            result.Max.X = GridBounds.Min.X + bounds.Max.X * width;
            result.Max.Y = GridBounds.Min.Y + bounds.Max.Y * height;
            return result;
        }

        /// <summary>
        /// Shifts a region-relative pixel rectangle by the region's pixel origin, then divides by
        /// the image's GetFirstIndex and GetLastIndex values to give image-normalized bounds.
        /// </summary>
        public Bounds ToNormalized(Rect2 rect)
        {
            if (!HasImage())
            {
                return Geometry.Bounds.Empty;
            }
            Bounds result = default(Bounds);
            float scaleX = 1f / ImageSource.GetFirstIndex();
            float scaleY = 1f / ImageSource.GetLastIndex();
            result.Min.X = (float)(PixelBounds.Min.X + rect.Min.X) * scaleX;
            result.Min.Y = (float)(PixelBounds.Min.Y + rect.Min.Y) * scaleY;
            result.Max.X = (float)(PixelBounds.Min.X + rect.Max.X) * scaleX;
            result.Max.Y = (float)(PixelBounds.Min.Y + rect.Max.Y) * scaleY;
            return result;
        }

        /// <summary>
        /// Scales region-relative 0..1 bounds by the region's pixel size and adds its pixel origin;
        /// the results are truncated to integers.
        /// </summary>
        public Rect2 ToPixelsInGrid(Bounds bounds)
        {
            float width = (float)PixelBounds.GetWidth();
            float height = (float)PixelBounds.GetHeight();
            Rect2 result = Rect2.Empty;
            result.Min.X = (int)((float)PixelBounds.Min.X + bounds.Min.X * width);
            result.Min.Y = (int)((float)PixelBounds.Min.Y + bounds.Min.Y * height);
            result.Max.X = (int)((float)PixelBounds.Min.X + bounds.Max.X * width);
            result.Max.Y = (int)((float)PixelBounds.Min.Y + bounds.Max.Y * height);
            return result;
        }

        /// <summary>
        /// Shifts a region-relative pixel rectangle by the region's origin into image pixels, with
        /// no scaling.
        /// </summary>
        public Rect2 OffsetPixels(Rect2 rect)
        {
            Rect2 result = Rect2.Empty;
            result.Min.X = PixelBounds.Min.X + rect.Min.X;
            result.Min.Y = PixelBounds.Min.Y + rect.Min.Y;
            result.Max.X = PixelBounds.Min.X + rect.Max.X;
            result.Max.Y = PixelBounds.Min.Y + rect.Max.Y;
            return result;
        }

        /// <summary>
        /// Converts image-normalized bounds into bounds relative to this region; a region of zero
        /// width or height gives infinite scale factors.
        /// </summary>
        public Bounds NormalizeToGrid(Bounds bounds)
        {
            float scaleX = 1f / GridBounds.GetWidth();
            float scaleY = 1f / GridBounds.GetHeight();
            Bounds result = Geometry.Bounds.Empty;
            result.Min.X = (bounds.Min.X - GridBounds.Min.X) * scaleX;
            result.Min.Y = (bounds.Min.Y - GridBounds.Min.Y) * scaleY;
            result.Max.X = (bounds.Max.X - GridBounds.Min.X) * scaleX;
            result.Max.Y = (bounds.Max.Y - GridBounds.Min.Y) * scaleY;
            return result;
        }

        /// <summary>
        /// Converts an image-pixel rectangle into 0..1 bounds relative to this region's pixel area,
        /// reversing ToPixelsInGrid apart from truncation.
        /// </summary>
        public Bounds NormalizeToGrid(Rect2 rect)
        {
            if (!HasImage())
            {
                return Geometry.Bounds.Empty;
            }
            Bounds result = default(Bounds);
            float scaleX = 1f / (float)PixelBounds.GetWidth();
            float scaleY = 1f / (float)PixelBounds.GetHeight();
            result.Min.X = (float)(rect.Min.X - PixelBounds.Min.X) * scaleX;
            result.Min.Y = (float)(rect.Min.Y - PixelBounds.Min.Y) * scaleY;
            result.Max.X = (float)(rect.Max.X - PixelBounds.Min.X) * scaleX;
            result.Max.Y = (float)(rect.Max.Y - PixelBounds.Min.Y) * scaleY;
            return result;
        }

        /// <summary>
        /// Scales image-normalized bounds to image pixels without adding the region offset, unlike
        /// ToPixelsInGrid.
        /// </summary>
        public Rect2 ToPixels(Bounds bounds)
        {
            if (!HasImage())
            {
                return Rect2.Empty;
            }
            Rect2 result = default(Rect2);
            result.Min.X = (int)(bounds.Min.X * (float)ImageSource.GetFirstIndex());
            result.Min.Y = (int)(bounds.Min.Y * (float)ImageSource.GetLastIndex());
            result.Max.X = (int)(bounds.Max.X * (float)ImageSource.GetFirstIndex());
            result.Max.Y = (int)(bounds.Max.Y * (float)ImageSource.GetLastIndex());
            return result;
        }

        /// <summary>
        /// Reverses ToPixels: divides image pixels by the image's GetFirstIndex and GetLastIndex
        /// values, ignoring the region offset.
        /// </summary>
        public Bounds ToNormalizedRect(Rect2 rect)
        {
            if (!HasImage())
            {
                return Geometry.Bounds.Empty;
            }
            Bounds result = default(Bounds);
            result.Min.X = (float)rect.Min.X / (float)ImageSource.GetFirstIndex();
            result.Min.Y = (float)rect.Min.Y / (float)ImageSource.GetLastIndex();
            result.Max.X = (float)rect.Max.X / (float)ImageSource.GetFirstIndex();
            result.Max.Y = (float)rect.Max.Y / (float)ImageSource.GetLastIndex();
            return result;
        }

        /// <summary>
        /// Adds the region's left and top to a region-relative pixel point, then normalizes by the
        /// image values.
        /// </summary>
        public Vector22 ToTexturePoint(Point point)
        {
            if (!HasImage())
            {
                return Vector22.Zero;
            }
            return new Vector22((float)(PixelBounds.GetLeft() + point.X) / (float)ImageSource.GetFirstIndex(), (float)(PixelBounds.GetTop() + point.Y) / (float)ImageSource.GetLastIndex());
        }

        /// <summary>
        /// Scales an image-normalized point to pixels through Vector22's explicit conversion to
        /// Point, with no region offset applied.
        /// </summary>
        public Point ToPixelPoint(Vector22 point)
        {
            if (!HasImage())
            {
                return Point.Zero;
            }
            return (Point)new Vector22(point.X * (float)ImageSource.GetFirstIndex(), point.Y * (float)ImageSource.GetLastIndex());
        }

        /// <summary>
        /// A null texture converts to null; otherwise the result is the image, which is null after
        /// Dispose.
        /// </summary>
        public static implicit operator Element(Texture2 texture)
        {
            if (texture == null)
            {
                return null;
            }
            return texture.ImageSource;
        }

        // Another name a caller uses for CellPixelBounds above.
        public Rect2 GetMipLevel(uint index) => CellPixelBounds(index);
    }
}
