namespace Enumerators
{
    /// <summary>
    /// Messages of the exceptions that SerializableArray throws for item types it cannot handle.
    /// </summary>
    public static class FormatFlags
    {
        public const string ASET_FORMT_EXCEPT1 = "SerializableArray: the item type cannot be parsed from text";
        public const string ASET_FORMT_EXCEPT2 = "SerializableArray: the item type cannot be formatted as text";
        public const string ASET_SERIALIZE_TYPE_NULL = "SerializableArray: the item type cannot be serialized";
    }
}
