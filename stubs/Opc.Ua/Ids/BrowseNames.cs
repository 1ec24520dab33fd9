// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    /// <summary>The browse names of standard nodes.</summary>
    public static partial class BrowseNames
    {
        /// <summary>
        /// Only the browse names listed here exist in this stub, while the OPC UA stack has a
        /// constant for every standard browse name.
        /// </summary>
        public const string AckedState = "AckedState";
        public const string ActiveState = "ActiveState";
        public const string AddDataSetReader = "AddDataSetReader";
        public const string AddDataSetWriter = "AddDataSetWriter";
        public const string Boolean = "Boolean";
        public const string Byte = "Byte";
        public const string ByteString = "ByteString";
        public const string ConfirmedState = "ConfirmedState";
        public const string DateTime = "DateTime";
        public const string Definition = "Definition";
        public const string Double = "Double";
        public const string EffectiveDisplayName = "EffectiveDisplayName";
        public const string EventId = "EventId";
        public const string EventType = "EventType";
        public const string Float = "Float";
        public const string Guid = "Guid";
        public const string Id = "Id";
        public const string InputArguments = "InputArguments";
        public const string InputNode = "InputNode";
        public const string Int16 = "Int16";
        public const string Int32 = "Int32";
        public const string Int64 = "Int64";
        public const string MaxNetworkMessageSize = "MaxNetworkMessageSize";
        public const string MaxTimeShelved = "MaxTimeShelved";
        public const string Message = "Message";
        public const string MessageRepeatCount = "MessageRepeatCount";
        public const string MessageRepeatDelay = "MessageRepeatDelay";
        public const string Name = "Name";
        public const string Number = "Number";
        public const string OutputArguments = "OutputArguments";
        public const string PublishingOffset = "PublishingOffset";
        public const string ReceiveTime = "ReceiveTime";
        public const string SamplingOffset = "SamplingOffset";
        public const string SByte = "SByte";
        public const string SetpointNode = "SetpointNode";
        public const string Severity = "Severity";
        public const string ShelvingState = "ShelvingState";
        public const string SourceName = "SourceName";
        public const string SourceNode = "SourceNode";
        public const string String = "String";
        public const string SuppressedOrShelved = "SuppressedOrShelved";
        public const string SuppressedState = "SuppressedState";
        public const string Time = "Time";
        public const string UadpStreamAddress = "UadpStreamAddress";
        public const string UInt16 = "UInt16";
        public const string UInt32 = "UInt32";
        public const string UInt64 = "UInt64";
        public const string ValuePrecision = "ValuePrecision";
    }
}
