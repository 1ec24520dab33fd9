// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.

namespace Opc.Ua
{
    public partial class ReadRequest : IServiceRequest { }
    public partial class ReadResponse : IServiceResponse { }
    public partial class HistoryReadRequest : IServiceRequest { }
    public partial class HistoryReadResponse : IServiceResponse { }
    public partial class WriteRequest : IServiceRequest { }
    public partial class WriteResponse : IServiceResponse { }
    public partial class HistoryUpdateRequest : IServiceRequest { }
    public partial class HistoryUpdateResponse : IServiceResponse { }
    public partial class CallRequest : IServiceRequest { }
    public partial class CallResponse : IServiceResponse { }
    public partial class BrowseRequest : IServiceRequest { }
    public partial class BrowseResponse : IServiceResponse { }
    public partial class BrowseNextRequest : IServiceRequest { }
    public partial class BrowseNextResponse : IServiceResponse { }
    public partial class TranslateBrowsePathsToNodeIdsRequest : IServiceRequest { }
    public partial class TranslateBrowsePathsToNodeIdsResponse : IServiceResponse { }
    public partial class RegisterNodesRequest : IServiceRequest { }
    public partial class RegisterNodesResponse : IServiceResponse { }
    public partial class UnregisterNodesRequest : IServiceRequest { }
    public partial class UnregisterNodesResponse : IServiceResponse { }
    public partial class AddNodesRequest : IServiceRequest { }
    public partial class AddNodesResponse : IServiceResponse { }
    public partial class AddReferencesRequest : IServiceRequest { }
    public partial class AddReferencesResponse : IServiceResponse { }
    public partial class DeleteNodesRequest : IServiceRequest { }
    public partial class DeleteNodesResponse : IServiceResponse { }
    public partial class DeleteReferencesRequest : IServiceRequest { }
    public partial class DeleteReferencesResponse : IServiceResponse { }
    public partial class OpenSecureChannelRequest : IServiceRequest { }
}
