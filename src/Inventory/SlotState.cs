/*
 * Adds two boolean flags, Active and Locked, to a Slot and makes them readable and writable
 * through Slot's numbered attribute scheme. A static name table maps the two attribute names onto
 * indices 4 and 5, and every attribute method handles those two itself and passes any other index
 * or name to the base class. Both flags default to true, so IsDefaultAttribute can report a flag
 * at its default simply by returning it. Copy takes the flags from another SlotState before
 * running the base copy, and Clone builds a fresh instance and copies into it.
 */
namespace Inventory
{
    using Data2;
    using db;
    using Inventory2;
    using Serialization;

    public class SlotState : Slot
    {
        protected bool Active;
        protected bool Locked;

        protected enum eAttr
        {
            /// <summary>
            /// Starts at 4 so these indices follow the ones the Slot base class uses. MAX is 6.
            /// </summary>
            Active = 4,
            Locked,
            MAX
        }

        /// <summary>
        /// Names are stored in enum order, entry 0 for Active and entry 1 for Locked, and
        /// GetAttributeIndex and GetAttributeName depend on that order.
        /// </summary>
        static readonly AttributeNameTable AttributeNames;

        static SlotState()
        {
            AttributeNames = new AttributeNameTable(new string[]
            {
                StringTable.pae(60622),
                StringTable.pae(60646)
            });
        }

        /// <summary xml:lang="ja">
        /// コンストラクタ。
        /// </summary>
        public SlotState()
        {
            // Both flags start as true, and Expose sets them back to true.
            Active = true;
            Locked = true;
            // Expose also runs base.Expose, so the Slot part of the object is reset here as well.
            Expose();
        }

        public bool GetActive()
        {
            return Active;
        }

        public void SetActive(bool a)
        {
            Active = a;
        }

        public bool GetLocked()
        {
            return Locked;
        }

        public void SetLocked(bool a)
        {
            Locked = a;
        }

        public override void Expose()
        {
            base.Expose();
            Active = true;
            Locked = true;
        }

        /// <summary xml:lang="ja">
        /// Copyメソッド。
        /// </summary>
        /// <param name="a">[IN] コピー元のオブジェクト</param>
        /// <returns>コピー先</returns>
        public override ICopyable Copy(ICopyable a)
        {
            // A source that is not a SlotState leaves both flags as they are; the base copy still
            // runs.
            SlotState aCopyFrom = a as SlotState;
            if (aCopyFrom != null)
            {
                Active = aCopyFrom.Active;
                Locked = aCopyFrom.Locked;
            }
            return base.Copy(a);
        }

        /// <summary xml:lang="ja">
        /// クローンメソッド.
        /// </summary>
        /// <returns>自分と同じ型の複製.</returns>
        public override ICopyable Clone()
        {
            // The new instance starts with both flags true, then Copy overwrites them with this
            // object's values.
            return new SlotState().Copy(this);
        }

        /// <param name="a">[IN] 属性名</param>
        /// <returns>インデックスがつかない場合は負を返す。</returns>
        public override int GetAttributeIndex(string a)
        {
            int aAttrIndex = AttributeNames.IndexOf(a);
            if (aAttrIndex >= 0)
            {
                // For example, table entry 1 becomes 4 + 1 = 5, which is Locked. A name not in the
                // table returns whatever the base class gives for it.
                return (int)eAttr.Active + aAttrIndex;
            }
            return base.GetAttributeIndex(a);
        }

        /// <param name="a">[IN] 属性index</param>
        /// <returns>属性名</returns>
        public override string GetAttributeName(int a)
        {
            // Only 4 and 5 are handled here; index 6 (MAX) and anything below 4 go to the base
            // class.
            if (a >= (int)eAttr.Active && a < (int)eAttr.MAX)
            {
                return AttributeNames.GetName(a - (int)eAttr.Active);
            }
            return base.GetAttributeName(a);
        }

        /// <returns>属性数</returns>
        public override int GetAttributeCount()
        {
            // Reports 6, so the count includes the base indices below 4 as well as the two flags.
            return (int)eAttr.MAX;
        }

        /// <param name="a">[IN] インデックス</param>
        /// <returns>属性を設定できたかどうかを返す。</returns>
        public override bool SetAttribute(int a, AttributeReader b)
        {
            // Any index other than 4 or 5, including the base class's own indices, reaches the
            // default branch and is passed on.
            switch ((eAttr)a)
            {
                case eAttr.Active:
                    Active = ReaderExtensions.ReadBool(b);
                    return true;
                case eAttr.Locked:
                    Locked = ReaderExtensions.ReadBool(b);
                    return true;
                default:
                    return base.SetAttribute(a, b);
            }
        }

        /// <param name="a">[IN] インデックス</param>
        /// <returns>属性を取得できたかどうかを返す。</returns>
        public override bool GetAttribute(int a, AttributeWriter b)
        {
            switch ((eAttr)a)
            {
                case eAttr.Active:
                    b.Write(Active);
                    return true;
                case eAttr.Locked:
                    b.Write(Locked);
                    return true;
                default:
                    return base.GetAttribute(a, b);
            }
        }

        /// <param name="a">[IN] インデックス</param>
        /// <returns>属性がデフォルトの値かどうかを返す。</returns>
        public override bool IsDefaultAttribute(int a)
        {
            switch ((eAttr)a)
            {
                case eAttr.Active:
                    // The defaults are true, so the stored value itself tells whether the
                    // attribute is at its default.
                    return Active;
                case eAttr.Locked:
                    return Locked;
                default:
                    return base.IsDefaultAttribute(a);
            }
        }
    }
}
