/*
 * Describes a bitmap font: a collection of Glyph entries keyed by char, together with metrics,
 * naming and an image. Eight attributes (size, family, variant, ascent, descent, spacing, image
 * file and fill) are read, written and tested for defaults by index through matching switch
 * statements. LoadImage first fills these fields from a font file through FormatRegistry. It then
 * loads the image named by ImagePath, relative to that file, through SurfaceManager. Text
 * measurement is delegated to TextLayoutEngine, and Dispose releases the loaded image.
 */
using System;

using App.FileSystem;
using Data;
using db;
using Geometry;
using Serialization;
using Serialization2;
using Data2;

namespace Core2
{
    public class FontAsset : Containers.EntryCollection<char, Glyph>
    {
        public const string ElementName = "font";

        public FontAsset() : base(ElementName)
        {
        }

        protected string NameText;

        protected int SizeValue;

        protected int SpacingValue;

        protected int AscentValue;

        protected int DescentValue;

        protected string FamilyName;

        protected string VariantName;

        /// <summary>
        /// Loaded image; it is set by LoadImage or Image(Element), and Dispose disposes and clears
        /// it.
        /// </summary>
        protected Element ImageSource;

        /// <summary>
        /// Image file name as stored in the font file; LoadImage resolves it against the font
        /// file's directory.
        /// </summary>
        protected string ImagePath;

        /// <summary>
        /// Backing value of the Fill attribute, read and written as a Size through ReadCoords and
        /// WriteCoords.
        /// </summary>
        protected Size FillSource;
        /// <summary>
        /// Eight names, matching GetAttributeCount and the range checked in GetAttributeName.
        /// </summary>
        static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(42054),
            StringTable.pae(42066),
            StringTable.pae(42082),
            StringTable.pae(42096),
            StringTable.pae(42116),
            StringTable.pae(42138),
            StringTable.pae(42154),
            StringTable.pae(42182)
        });
        [System.Runtime.CompilerServices.SpecialName]
        public string GetName()
        {
            return NameText;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetName(string name)
        {
            NameText = name;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Element Image()
        {
            return ImageSource;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Image(Element image)
        {
            ImageSource = image;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string ImageFile()
        {
            return ImagePath;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ImageFile(string path)
        {
            ImagePath = path;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Size Fill()
        {
            return FillSource;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Fill(Size fill)
        {
            FillSource = fill;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Spacing()
        {
            return SpacingValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Spacing(int spacing)
        {
            SpacingValue = spacing;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Size()
        {
            return SizeValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Size(int size)
        {
            SizeValue = size;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Ascent()
        {
            return AscentValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Ascent(int ascent)
        {
            AscentValue = ascent;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Descent()
        {
            return DescentValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Descent(int descent)
        {
            DescentValue = descent;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Family()
        {
            return FamilyName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Family(string family)
        {
            FamilyName = family;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Variant()
        {
            return VariantName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Variant(string variant)
        {
            VariantName = variant;
        }

        /// <summary>
        /// True only once an image has been loaded or assigned, and false again after Dispose.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool HasImage()
        {
            return ImageSource != null;
        }

        /// <summary>
        /// Clears the field after disposing it, so a second Dispose skips the image.
        /// </summary>
        public override void Dispose()
        {
            if (ImageSource != null)
            {
                ImageSource.Dispose();
                ImageSource = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Indices outside 0..7 return an empty string rather than deferring to the base
        /// collection.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            if (index < 0 || index >= 8)
            {
                return string.Empty;
            }
            return AttributeNames.GetName(index);
        }

        /// <summary>
        /// Unknown names return -1; unlike Glyph, this class does not consult the base collection.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index < 0)
            {
                return -1;
            }
            return index;
        }

        /// <summary>
        /// Each case reads the value with the matching reader call and stores it through its
        /// setter; an unknown index returns false and reads nothing.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch ((FontAttribute)index)
            {
            case FontAttribute.Size:
                Size(ReaderExtensions.ReadInt32(reader));
                break;
            case FontAttribute.Family:
                Family(ReaderExtensions.ReadString(reader));
                break;
            case FontAttribute.Variant:
                Variant(ReaderExtensions.ReadString(reader));
                break;
            case FontAttribute.Ascent:
                Ascent(ReaderExtensions.ReadInt32(reader));
                break;
            case FontAttribute.Descent:
                Descent(ReaderExtensions.ReadInt32(reader));
                break;
            case FontAttribute.Spacing:
                Spacing(ReaderExtensions.ReadInt32(reader));
                break;
            case FontAttribute.Image:
                ImageFile(ReaderExtensions.ReadString(reader));
                break;
            case FontAttribute.Fill:
                // Qualified as Geometry.Size because inside this class Size names the Size
                // methods.
                Fill(Geometry.Size.ReadCoords(reader));
                break;
            default:
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors SetAttribute case by case, so a value written at an index can be read back at
        /// the same index.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch ((FontAttribute)index)
            {
            case FontAttribute.Size:
                writer.Write(SizeValue);
                break;
            case FontAttribute.Family:
                writer.Write(FamilyName);
                break;
            case FontAttribute.Variant:
                writer.Write(VariantName);
                break;
            case FontAttribute.Ascent:
                writer.Write(AscentValue);
                break;
            case FontAttribute.Descent:
                writer.Write(DescentValue);
                break;
            case FontAttribute.Spacing:
                writer.Write(SpacingValue);
                break;
            case FontAttribute.Image:
                writer.Write(ImagePath);
                break;
            case FontAttribute.Fill:
                Geometry.Size.WriteCoords(writer, FillSource);
                break;
            default:
                return false;
            }
            return true;
        }

        /// <summary>
        /// Strings are compared with string.Empty, so a null string does not count as default; the
        /// numeric fields count as default at 0 and Fill at Size.Zero.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((FontAttribute)index)
            {
            case FontAttribute.Size:
                return SizeValue == 0;
            case FontAttribute.Family:
                return FamilyName == string.Empty;
            case FontAttribute.Variant:
                return VariantName == string.Empty;
            case FontAttribute.Ascent:
                return AscentValue == 0;
            case FontAttribute.Descent:
                return DescentValue == 0;
            case FontAttribute.Spacing:
                return SpacingValue == 0;
            case FontAttribute.Image:
                return ImagePath == string.Empty;
            case FontAttribute.Fill:
                return FillSource == Geometry.Size.Zero;
            default:
                return false;
            }
        }

        public override int GetAttributeCount()
        {
            return 8;
        }

        /// <summary>
        /// Returns false without touching the image if the font file fails to load. On success, the
        /// ImagePath just read from the file is combined with the file's directory, so the image
        /// name is taken relative to the font file's folder.
        /// </summary>
        public bool LoadImage(string path)
        {
            if (!FormatRegistry.Load(path, this))
            {
                return false;
            }
            string imagePath = PathUtil.CombineNormalized(PathUtil.GetDirectory(path), ImagePath);
            ImageSource = SurfaceManager.Instance.Load(imagePath);
            return true;
        }

        /// <summary>
        /// Writes this font to path through FormatRegistry.Save and returns whether the save
        /// succeeded.
        /// </summary>
        public bool Validate(string path)
        {
            if (!FormatRegistry.Save(path, this))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for a character that has no glyph, so callers must check the result before
        /// use.
        /// </summary>
        public Glyph FindEntry(char character)
        {
            Glyph result;
            if (!this.TryGetItem(character, out result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Returns the size that TextLayoutEngine measures for text laid out in this font within
        /// width and height, wrapping when wrap is set.
        /// </summary>
        public Size CreateFill(string text, int width, int height, bool wrap)
        {
            return TextLayoutEngine.MeasureText(text, this, width, height, wrap);
        }

        /// <summary>
        /// A null font converts to null, and so does a font with no loaded image.
        /// </summary>
        public static implicit operator Element(FontAsset font)
        {
            if (font == null)
            {
                return null;
            }
            return font.ImageSource;
        }
    }
}
