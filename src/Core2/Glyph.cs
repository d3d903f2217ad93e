/*
 * Stores one character of a font: its key char, bounds, fill, offset and advance, plus a
 * collection of KerningPair entries keyed by char. The five glyph attributes are handled here by
 * index. SetAttribute, GetAttributeName and GetAttributeIndex pass any index or name they do not
 * match to the base collection. Copy and Clone set the glyph fields first and then delegate the
 * rest of the copy to the base.
 */
using System;

using Containers;
using db;
using Geometry;
using Serialization;
using Data2;

namespace Core2
{
    public class Glyph : EntryCollection<char, KerningPair>, ICopyable, IKeyed<char>, IDisposable, IAttributed
    {
        public const string KeyTypeName = "char";

        public Glyph() : base(KeyTypeName)
        {
        }

        /// <summary>
        /// The explicit IKeyed&lt;char&gt; implementation and the public Key methods both read and
        /// write this one field.
        /// </summary>
        protected char KeyValue;

        protected Bounds Bounds;

        protected Size Fill;

        protected Point Offset;

        protected int Advance;
        /// <summary>
        /// Five names, matching GetAttributeCount and the range checked in GetAttributeName.
        /// </summary>
        static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(41976),
            StringTable.pae(41984),
            StringTable.pae(41996),
            StringTable.pae(42008),
            StringTable.pae(42024)
        });

        char IKeyed<char>.Key
        {
            get
            {
                return KeyValue;
            }
            set
            {
                KeyValue = value;
            }
        }

        /// <summary>
        /// Always 0.
        /// </summary>
        int IKeyed<char>.KeyIndex
        {
            get
            {
                return 0;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Bounds GetBounds()
        {
            return Bounds;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetBounds(Bounds bounds)
        {
            Bounds = bounds;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Size GetFill()
        {
            return Fill;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetFill(Size fill)
        {
            Fill = fill;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Point GetOffset()
        {
            return Offset;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetOffset(Point offset)
        {
            Offset = offset;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetAdvance()
        {
            return Advance;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetAdvance(int advance)
        {
            Advance = advance;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public char Key()
        {
            return KeyValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Key(char key)
        {
            KeyValue = key;
        }

        /// <summary>
        /// The fields are copied only when source is a Glyph; the base copy runs in every case and
        /// supplies the return value.
        /// </summary>
        public override ICopyable Copy(ICopyable source)
        {
            Glyph other = source as Glyph;
            if (other != null)
            {
                KeyValue = other.KeyValue;
                Bounds = other.Bounds;
                Fill = other.Fill;
                Offset = other.Offset;
                Advance = other.Advance;
            }
            return base.Copy(source);
        }

        /// <summary>
        /// Builds an empty glyph and copies this one into it, so the clone gets the glyph fields
        /// plus whatever the base Copy copies.
        /// </summary>
        public override ICopyable Clone()
        {
            return new Glyph().Copy(this);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 0 && index < 5)
            {
                return AttributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Local names are matched first, so a local name shadows any base attribute with the same
        /// text.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                return index;
            }
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Indices that match no case go to the base collection.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch ((CharAttribute)index)
            {
            case CharAttribute.Key:
                KeyValue = ReaderExtensions.ReadChar(reader);
                return true;
            case CharAttribute.Bounds:
                Bounds = Geometry.Bounds.Read(reader);
                return true;
            case CharAttribute.Fill:
                Fill = Size.ReadCoords(reader);
                return true;
            case CharAttribute.Offset:
                Offset = Point.Read(reader);
                return true;
            case CharAttribute.Advance:
                Advance = ReaderExtensions.ReadInt32(reader);
                return true;
            default:
                return base.SetAttribute(index, reader);
            }
        }

        /// <summary>
        /// Unlike SetAttribute, this returns false for an unmatched index instead of consulting the
        /// base.
        /// </summary>
        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch ((CharAttribute)index)
            {
            case CharAttribute.Key:
                writer.Write(KeyValue);
                return true;
            case CharAttribute.Bounds:
                Geometry.Bounds.Write(writer, Bounds);
                return true;
            case CharAttribute.Fill:
                Size.WriteCoords(writer, Fill);
                return true;
            case CharAttribute.Offset:
                Point.Write(writer, Offset);
                return true;
            case CharAttribute.Advance:
                writer.Write(Advance);
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// Each field counts as default at its zero or empty value, such as a key of '\0'; other
        /// indices are never default.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            switch ((CharAttribute)index)
            {
            case CharAttribute.Key:
                return KeyValue == '\0';
            case CharAttribute.Bounds:
                return Bounds == Geometry.Bounds.Empty;
            case CharAttribute.Fill:
                return Fill == Size.Zero;
            case CharAttribute.Offset:
                return Offset == Point.Zero;
            case CharAttribute.Advance:
                return Advance == 0;
            default:
                return false;
            }
        }

        public override int GetAttributeCount()
        {
            return 5;
        }
    }
}
