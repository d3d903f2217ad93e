namespace Inventory
{
    using Data2;
    using db;
    using Inventory2;

    /// <summary>
    /// A pack of SlotState entries. Its type name must match what InventoryContainer.Allocate and
    /// CanContain accept.
    /// </summary>
    public class InventorySlot : SlotPack<SlotState>
    {
        /// <summary xml:lang="en">
        /// Typekey for this system model.
        /// </summary>
        /// <summary xml:lang="ja">
        /// このシステムモデルの型キー。
        /// </summary>
        public const string SlotTag = "pack";

        public override string GetTypeName()
        {
            return StringTable.pae(60610);
        }

        /// <summary xml:lang="en">
        /// Clone method.
        /// </summary>
        /// <returns>Cloned instance.</returns>
        /// <summary xml:lang="ja">
        /// Cloneメソッド。
        /// </summary>
        /// <returns>Cloneされたインスタンス.</returns>
        public override ICopyable Clone()
        {
            return new InventorySlot().Copy(this);
        }
    }
}
