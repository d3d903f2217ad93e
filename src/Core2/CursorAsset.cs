/*
 * Keeps a typed collection of TileSheet items and adds one persisted attribute, the cursor name.
 * Attribute lookups check this class's one-name table first and fall back to the base collection.
 * LoadCursor fills the collection through FormatRegistry from a path with a suffix appended, then
 * has each tile sheet load its image from that path's directory. Dispose releases the base and
 * then every tile sheet.
 */
using App.FileSystem;
using Containers;
using db;
using Data2;
using Serialization;
using Serialization2;

namespace Core2
{
    public class CursorAsset : Containers.TypedItemCollection<TileSheet>
    {
        public const string ElementName = "cursor";

        public CursorAsset() : base(ElementName)
        {
        }
        /// <summary>
        /// Equals uint.MaxValue.
        /// </summary>
        public const uint InvalidIndex = 4294967295u;
        protected string CursorName;
        /// <summary>
        /// Name table for the one attribute this class adds; a name it does not contain falls
        /// through to the base lookup.
        /// </summary>
        static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(41952)
        });

        [System.Runtime.CompilerServices.SpecialName]
        public string Cursor()
        {
            return CursorName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Cursor(string name)
        {
            CursorName = name;
        }

        /// <summary>
        /// Disposes the base first and then each TileSheet held in Items.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            foreach (TileSheet current in Items)
            {
                current.Dispose();
            }
        }

        /// <summary>
        /// Copies the name only when source is a CursorAsset; the base copy runs in every case, and
        /// its result is returned.
        /// </summary>
        public override ICopyable Copy(ICopyable source)
        {
            CursorAsset other = source as CursorAsset;
            if (other != null)
            {
                CursorName = other.CursorName;
            }
            return base.Copy(source);
        }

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
        /// Only index 0 is answered locally; every other index goes to the base.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            if (index >= 0 && index < 1)
            {
                return AttributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Reports a count of one, which covers only the name attribute.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 1;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            CursorAttribute attribute = (CursorAttribute)index;
            if (attribute == CursorAttribute.Name)
            {
                this.Cursor(ReaderExtensions.ReadString(reader));
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            CursorAttribute attribute = (CursorAttribute)index;
            if (attribute == CursorAttribute.Name)
            {
                writer.Write(CursorName);
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        /// <summary>
        /// The name is never treated as a default, so it is always written out, even when null or
        /// empty.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            CursorAttribute attribute = (CursorAttribute)index;
            if (attribute != CursorAttribute.Name)
            {
                return base.IsDefaultAttribute(index);
            }
            return false;
        }

        /// <summary>
        /// Indices at or beyond Count return null instead of throwing.
        /// </summary>
        public TileSheet GetChild(int index)
        {
            if (index >= Items.Count)
            {
                return null;
            }
            return Items[index];
        }

        /// <summary>
        /// Appends a StringTable suffix to path before loading, then loads every tile sheet's image
        /// from path's directory. Those images load even if FormatRegistry.Load fails, and the
        /// return value reflects only that first load.
        /// </summary>
        public bool LoadCursor(string path)
        {
            bool result = FormatRegistry.Load(path + StringTable.pae(41940), this);
            string directory = PathUtil.GetDirectory(path);
            foreach (TileSheet current in Items)
            {
                current.LoadImage(directory);
            }
            return result;
        }
    }
}
