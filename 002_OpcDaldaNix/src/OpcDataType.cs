namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the data types; the values are the built-in type ids of the OPC UA specification.
    /// </summary>
    public enum OpcDataType
    {
        /// <summary>
        /// The Null built-in type.
        /// </summary>
        Null = 0,
        /// <summary>
        /// The data type is not known (same as Null).
        /// </summary>
        Unknown = Null,
        /// <summary>
        /// No data type is set (same as Null).
        /// </summary>
        Empty = Null,
        /// <summary>
        /// The Boolean built-in type.
        /// </summary>
        Boolean = 1,
        /// <summary>
        /// The SByte built-in type.
        /// </summary>
        SByte = 2,
        /// <summary>
        /// The Byte built-in type.
        /// </summary>
        Byte = 3,
        /// <summary>
        /// The Int16 built-in type.
        /// </summary>
        Int16 = 4,
        /// <summary>
        /// The UInt16 built-in type.
        /// </summary>
        UInt16 = 5,
        /// <summary>
        /// The Int32 built-in type.
        /// </summary>
        Int32 = 6,
        /// <summary>
        /// The UInt32 built-in type.
        /// </summary>
        UInt32 = 7,
        /// <summary>
        /// The Int64 built-in type.
        /// </summary>
        Int64 = 8,
        /// <summary>
        /// The UInt64 built-in type.
        /// </summary>
        UInt64 = 9,
        /// <summary>
        /// The Float built-in type.
        /// </summary>
        Float = 10,
        /// <summary>
        /// The Double built-in type.
        /// </summary>
        Double = 11,
        /// <summary>
        /// The String built-in type.
        /// </summary>
        String = 12,
        /// <summary>
        /// The DateTime built-in type.
        /// </summary>
        DateTime = 13,
        /// <summary>
        /// The Guid built-in type.
        /// </summary>
        Guid = 14,
        /// <summary>
        /// The ByteString built-in type.
        /// </summary>
        ByteString = 15,
        /// <summary>
        /// The XmlElement built-in type.
        /// </summary>
        XmlElement = 16,
        /// <summary>
        /// The NodeId built-in type.
        /// </summary>
        NodeId = 17,
        /// <summary>
        /// The ExpandedNodeId built-in type.
        /// </summary>
        ExpandedNodeId = 18,
        /// <summary>
        /// The StatusCode built-in type.
        /// </summary>
        Status = 19,
        /// <summary>
        /// The QualifiedName built-in type.
        /// </summary>
        QualifiedName = 20,
        /// <summary>
        /// The LocalizedText built-in type.
        /// </summary>
        LocalizedText = 21,
        /// <summary>
        /// The ExtensionObject built-in type.
        /// </summary>
        ExtensionObject = 22,
        /// <summary>
        /// A structured or custom data type (same as ExtensionObject).
        /// </summary>
        Object = ExtensionObject,
        /// <summary>
        /// The DataValue built-in type.
        /// </summary>
        Value = 23,
        /// <summary>
        /// The Variant built-in type.
        /// </summary>
        Variant = 24,
        /// <summary>
        /// The DiagnosticInfo built-in type.
        /// </summary>
        DiagnosticInfo = 25,
        /// <summary>
        /// The Number built-in type.
        /// </summary>
        Number = 26,
        /// <summary>
        /// The Integer built-in type.
        /// </summary>
        Integer = 27,
        /// <summary>
        /// The UInteger built-in type.
        /// </summary>
        UInteger = 28,
        /// <summary>
        /// The Enumeration built-in type.
        /// </summary>
        Enumeration = 29
    }
}
