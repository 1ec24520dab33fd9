// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    /// <summary>The ids of the standard DataType nodes.</summary>
    public static partial class DataTypeIds
    {
        /// <summary>
        /// Only the data type ids listed here exist in this stub, while the OPC UA stack has a
        /// field for every standard DataType node.
        /// </summary>
        public static readonly NodeId Boolean = new NodeId(1u);
        public static readonly NodeId SByte = new NodeId(2u);
        public static readonly NodeId Byte = new NodeId(3u);
        public static readonly NodeId Int16 = new NodeId(4u);
        public static readonly NodeId UInt16 = new NodeId(5u);
        public static readonly NodeId Int32 = new NodeId(6u);
        public static readonly NodeId UInt32 = new NodeId(7u);
        public static readonly NodeId Int64 = new NodeId(8u);
        public static readonly NodeId UInt64 = new NodeId(9u);
        public static readonly NodeId Float = new NodeId(10u);
        public static readonly NodeId Double = new NodeId(11u);
        public static readonly NodeId String = new NodeId(12u);
        public static readonly NodeId DateTime = new NodeId(13u);
        public static readonly NodeId Guid = new NodeId(14u);
        public static readonly NodeId ByteString = new NodeId(15u);
        public static readonly NodeId XmlElement = new NodeId(16u);
        public static readonly NodeId NodeId = new NodeId(17u);
        public static readonly NodeId ExpandedNodeId = new NodeId(18u);
        public static readonly NodeId StatusCode = new NodeId(19u);
        public static readonly NodeId QualifiedName = new NodeId(20u);
        public static readonly NodeId LocalizedText = new NodeId(21u);
        public static readonly NodeId Structure = new NodeId(22u);
        public static readonly NodeId DataValue = new NodeId(23u);
        public static readonly NodeId BaseDataType = new NodeId(24u);
        public static readonly NodeId DiagnosticInfo = new NodeId(25u);
        public static readonly NodeId Number = new NodeId(26u);
        public static readonly NodeId Integer = new NodeId(27u);
        public static readonly NodeId UInteger = new NodeId(28u);
        public static readonly NodeId Enumeration = new NodeId(29u);
        public static readonly NodeId Argument = new NodeId(296u);
        public static readonly NodeId Duration = new NodeId(290u);
        public static readonly NodeId UtcTime = new NodeId(294u);
        public static readonly NodeId LocaleId = new NodeId(295u);
        public static readonly NodeId EUInformation = new NodeId(887u);
        public static readonly NodeId Range = new NodeId(884u);
        public static readonly NodeId EnumValueType = new NodeId(7594u);
        public static readonly NodeId Union = new NodeId(12756u);
    }
}
