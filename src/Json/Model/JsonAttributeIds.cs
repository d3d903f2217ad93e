namespace Json.Model {
    /// <summary>
    /// Attribute indices of JsonNode: its name table starts at index 1.
    /// </summary>
    public enum NodeAttributeId {
        Name = 1
    }

    /// <summary>
    /// Attribute indices of JsonProperty: its name table starts at index 1.
    /// </summary>
    public enum PropertyAttributeId {
        Key = 1
    }

    /// <summary>
    /// Attribute indices of JsonBool: value-bearing nodes start their table at index 2.
    /// </summary>
    public enum BoolAttributeId {
        Value = 2
    }

    public enum StringAttributeId {
        Value = 2
    }

    public enum IntAttributeId {
        Value = 2
    }

    public enum FloatAttributeId {
        Value = 2
    }
}
