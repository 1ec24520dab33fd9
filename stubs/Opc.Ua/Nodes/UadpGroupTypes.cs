// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the names the project's UADP group state uses.
namespace Opc.Ua
{
    /// <summary>Called when a writer is added to a UADP group.</summary>
    public delegate ServiceResult UadpGroupTypeAddWriterMethodStateMethodCallHandler(ISystemContext context, MethodState method, NodeId objectId, string dataSetWriterName, NodeId publishedDataSetId, DataSetContentMask dataSetContentMask, uint keyFrameCount, ref NodeId dataSetWriterNodeId, ref uint revisedKeyFrameCount);

    /// <summary>Called when a reader is added to a UADP group.</summary>
    public delegate ServiceResult UadpGroupTypeAddReaderMethodStateMethodCallHandler(ISystemContext context, MethodState method, NodeId objectId, string dataSetReaderName, object publisherId, ushort dataSetWriterId, DataSetMetaDataType dataSetMetaData, double messageReceiveTimeout, ref NodeId dataSetReaderNodeId, ref double revisedMessageReceiveTimeout);
}

namespace Opc.Ua.PubSub.Uadp
{
    /// <summary>The namespace of the UADP group model.</summary>
    public static partial class Namespaces
    {
        public const string PubSubUadp = "http://opcfoundation.org/UA/PubSub/Uadp/";
    }

    /// <summary>The browse names of the UADP group model.</summary>
    public static partial class BrowseNames
    {
        public const string MaxNetworkMessageSize = "MaxNetworkMessageSize";
        public const string SamplingOffset = "SamplingOffset";
        public const string PublishingOffset = "PublishingOffset";
        public const string MessageRepeatCount = "MessageRepeatCount";
        public const string MessageRepeatDelay = "MessageRepeatDelay";
        public const string UadpStreamAddress = "UadpStreamAddress";
        public const string AddDataSetWriter = "AddDataSetWriter";
        public const string AddDataSetReader = "AddDataSetReader";
    }
}
