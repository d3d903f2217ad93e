/*
 * Holds a single name and exposes it as the only serializable attribute, at index 0. Readers and
 * writers reach it through the same index-based calls that typed objects use for attributes. Copy,
 * Clone and Dispose all act on that name alone, so a clone is a new item carrying the same name.
 */
namespace Items
{
    using Data2;
    using db;
    using Serialization;

    public class NamedItem : TypedObject
    {
        /// <summary xml:lang="en">
        /// Typekey for item.
        /// </summary>
        public const string ItemTag = "item";

        /// <summary xml:lang="en">
        /// Item name.
        /// </summary>
        /// <summary xml:lang="ja">
        /// Item名.
        /// </summary>
        protected string ItemName;

        /// <summary>
        /// ItemName is index 0, and MAX is 1, the attribute count; AttributeNames must list its
        /// names in the same order.
        /// </summary>
        protected enum eAttr
        {
            ItemName = 0,
            MAX
        }

        private static readonly AttributeNameTable AttributeNames;

        /// <summary xml:lang="ja">
        /// コンストラクタ.
        /// </summary>
        public NamedItem()
        {
            ItemName = string.Empty;
        }

        /// <summary xml:lang="ja">
        /// コンストラクタ.
        /// </summary>
        /// <param name="a">[IN] Item名.</param>
        public NamedItem(string a)
        {
            ItemName = string.Empty;
            // The argument replaces the empty default, so a null name can be stored here.
            ItemName = a;
        }

        /// <summary xml:lang="en">
        /// Item name.
        /// </summary>
        /// <summary xml:lang="ja">
        /// Item名.
        /// </summary>
        public string GetName()
        {
            return ItemName;
        }

        public void SetName(string a)
        {
            ItemName = a;
        }

        /// <returns>型名.</returns>
        public override string GetTypeName()
        {
            return StringTable.pae(60664);
        }

        /// <summary xml:lang="ja">
        /// Disposeメソッド。
        /// </summary>
        public override void Dispose()
        {
            // Resets the name to empty, which IsDefaultAttribute then reports as the default.
            ItemName = string.Empty;
        }

        /// <summary xml:lang="ja">
        /// Copyメソッド。
        /// </summary>
        /// <param name="a">[IN] コピー元のオブジェクト.</param>
        /// <returns>コピー先のオブジェクト.</returns>
        public override ICopyable Copy(ICopyable a)
        {
            NamedItem aCopyFrom = a as NamedItem;
            if (aCopyFrom != null)
            {
                // A source of another type leaves the name unchanged; this instance is returned
                // either way, so Clone always gets a NamedItem back.
                ItemName = aCopyFrom.ItemName;
            }
            return this;
        }

        /// <summary xml:lang="ja">
        /// クローンメソッド.
        /// </summary>
        /// <returns>自分と同じ型の複製.</returns>
        public override ICopyable Clone()
        {
            return new NamedItem().Copy(this);
        }

        /// <param name="a">[IN] 属性index.</param>
        /// <returns>属性名を返す。 範囲外の場合は空文字を返す。</returns>
        public override string GetAttributeName(int a)
        {
            // Index 0 is the only valid index, because MAX is 1.
            if (a >= 0 && a < (int)eAttr.MAX)
            {
                return AttributeNames.GetName(a);
            }
            return string.Empty;
        }

        /// <param name="a">[IN] 属性名</param>
        /// <returns>indexがつかない場合は負を返す。</returns>
        public override int GetAttributeIndex(string a)
        {
            int aAttrIndex = AttributeNames.IndexOf(a);
            if (aAttrIndex >= 0)
            {
                return aAttrIndex;
            }
            // A name that is not in the table gives -1.
            return -1;
        }

        /// <param name="a">[IN] 属性index.</param>
        /// <param name="b">[IN] 属性を読み込むストリーム.</param>
        /// <returns>属性を設定できたかどうかを返す。</returns>
        public override bool SetAttribute(int a, AttributeReader b)
        {
            eAttr aAttr = (eAttr)a;
            // Only index 0 reads a string; every other index returns false without reading from b.
            if (aAttr == eAttr.ItemName)
            {
                ItemName = ReaderExtensions.ReadString(b);
                return true;
            }
            return false;
        }

        /// <param name="a">[IN] 属性index.</param>
        /// <param name="b">[IN] 属性を出力するストリーム.</param>
        /// <returns>属性を取得できたかどうかを返す。</returns>
        public override bool GetAttribute(int a, AttributeWriter b)
        {
            eAttr aAttr = (eAttr)a;
            if (aAttr == eAttr.ItemName)
            {
                b.Write(ItemName);
                return true;
            }
            return false;
        }

        /// <param name="a">[IN] インデックス</param>
        /// <returns>属性がデフォルトの値かどうかを返す。</returns>
        public override bool IsDefaultAttribute(int a)
        {
            eAttr aAttr = (eAttr)a;
            // True only for index 0 with a null or empty name; any other index reports false.
            return aAttr == eAttr.ItemName && string.IsNullOrEmpty(ItemName);
        }

        /// <returns>属性数</returns>
        public override int GetAttributeCount()
        {
            return (int)eAttr.MAX;
        }

        static NamedItem()
        {
            AttributeNames = new AttributeNameTable(new string[]
            {
                StringTable.pae(60676)
            });
        }
    }
}
