/*
 * Wraps the OPC UA DeleteNodes service over the stack DeleteNodesRequest and DeleteNodesResponse.
 * Requests are built from OpcDeleteNode commands, and stack requests have their NodesToDelete
 * rewrapped as an OpcDeleteNodeCollection. On the reply side, the stack status codes are wrapped
 * in an OpcStatusCollection tagged DeleteNodeResult. CreateUaResponse unwraps that collection
 * again, so a response survives a round trip between the two forms.
 */
using System.Collections.Generic;

using Opc.Ua;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request body of an OPC UA "DeleteNodes" service attempt.
    /// </summary>
    public class OpcDeleteNodesRequest : OpcServiceRequest<OpcDeleteNode, OpcDeleteNodeCollection>
    {
        /// <summary>
        /// Gives command-only callers a new default header.
        /// </summary>
        public OpcDeleteNodesRequest(IEnumerable<OpcDeleteNode> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {

        }
        /// <summary>
        /// Builds the default header itself and casts to IEnumerable rather than going through the
        /// one-argument overload; both routes end at the same constructor.
        /// </summary>
        public OpcDeleteNodesRequest(params OpcDeleteNode[] commands)
            : this(new OpcServiceRequestHeader(), (IEnumerable<OpcDeleteNode>)commands)
        {

        }
        public OpcDeleteNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcDeleteNode> commands)
            : base(header, commands)
        {

        }
        public OpcDeleteNodesRequest(IOpcServiceRequestHeader header, params OpcDeleteNode[] commands)
            : this(header, (IEnumerable<OpcDeleteNode>)commands)
        {

        }

        /// <summary>
        /// Rebuilds the commands from the stack message only when NodesToDelete is non-null.
        /// </summary>
        internal OpcDeleteNodesRequest(DeleteNodesRequest request)
            : base(request)
        {
            DeleteNodesItemCollection nodesToDelete = request.NodesToDelete;
            if (nodesToDelete != null)
            {
                Commands = new OpcDeleteNodeCollection(nodesToDelete);
            }
        }
        /// <summary>
        /// Creates the stack message first so the header and items are unpacked by the message
        /// constructor.
        /// </summary>
        internal OpcDeleteNodesRequest(RequestHeader header, DeleteNodesItemCollection nodesToDelete)
            : this(new DeleteNodesRequest
            {
                RequestHeader = header,
                NodesToDelete = nodesToDelete,
            }) { }

        private protected override IServiceRequest CreateServiceRequest()
        {
            return new DeleteNodesRequest();
        }
        /// <summary>
        /// Wraps only a DeleteNodesResponse and leaves any other reply type to the base.
        /// </summary>
        private protected override OpcServiceResponse WrapServiceResponse(IServiceResponse response)
        {
            DeleteNodesResponse deleteNodesResponse = response as DeleteNodesResponse;
            if (deleteNodesResponse != null)
            {
                return new OpcDeleteNodesResponse(deleteNodesResponse);
            }

            return base.WrapServiceResponse(response);
        }
    }

    /// <summary>
    /// Represents the response body of an OPC UA "DeleteNodes" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcDeleteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        public OpcDeleteNodesResponse(IOpcServiceResponseHeader header)
            : this(header, results: null)
        {

        }
        public OpcDeleteNodesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results)
            : this(header, results, diagnosticInfos: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcDeleteNodesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {

        }

        /// <summary>
        /// Wrapping the status codes is skipped when the reply has none; diagnostic infos are kept
        /// as given.
        /// </summary>
        internal OpcDeleteNodesResponse(DeleteNodesResponse response)
            : base(response)
        {
            StatusCodeCollection results = response.Results;
            if (results != null)
            {
                Results = new OpcStatusCollection(results, ServiceKind.DeleteNodeResult);
            }

            DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcDeleteNodesResponse(ResponseHeader header, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new DeleteNodesResponse
            {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos,
            }) { }

        /// <summary>
        /// The enumerator is attached to this response through owner.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return new DeleteNodesResultEnumerator(-2) { owner = this };
        }

        /// <summary>
        /// Results is unwrapped from OpcStatusCollection back to StatusCodeCollection, and the
        /// header goes through an as cast before unwrapping.
        /// </summary>
        private protected override IServiceResponse CreateUaResponse()
        {
            return new DeleteNodesResponse
            {
                ResponseHeader = OpcContainerExtensions.ContentOrDefault<ResponseHeader>((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)),
                Results = OpcContainerExtensions.ContentOrDefault<StatusCodeCollection>((IOpcContainer<StatusCodeCollection>)Results),
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}
