/*
 * Wraps the OPC UA DeleteReferences service in request and response types over the matching Opc.Ua
 * stack messages. The request takes OpcDeleteReference commands, and a stack request has its
 * ReferencesToDelete turned into an OpcDeleteReferenceCollection. CreateServiceRequest supplies
 * the empty stack message for the base, and WrapServiceResponse wraps the matching stack reply.
 * The response holds its status codes as an OpcStatusCollection tagged DeleteReferenceResult, and
 * CreateUaResponse converts it back to a StatusCodeCollection for the stack.
 */
using System.Collections.Generic;

using Opc.Ua;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request body of an OPC UA "DeleteReferences" service attempt.
    /// </summary>
    public class OpcDeleteReferencesRequest : OpcServiceRequest<OpcDeleteReference, OpcDeleteReferenceCollection>
    {
        /// <summary>
        /// Pairs the commands with a new default header.
        /// </summary>
        public OpcDeleteReferencesRequest(IEnumerable<OpcDeleteReference> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {

        }
        /// <summary>
        /// The explicit IEnumerable cast sends the array to the overload above; otherwise this
        /// constructor would call itself.
        /// </summary>
        public OpcDeleteReferencesRequest(params OpcDeleteReference[] commands)
            : this(commands: (IEnumerable<OpcDeleteReference>)commands)
        {

        }
        public OpcDeleteReferencesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcDeleteReference> commands)
            : base(header, commands)
        {

        }
        public OpcDeleteReferencesRequest(IOpcServiceRequestHeader header, params OpcDeleteReference[] commands)
            : this(header, (IEnumerable<OpcDeleteReference>)commands)
        {

        }

        /// <summary>
        /// Commands are replaced only when the stack message lists references to delete.
        /// </summary>
        internal OpcDeleteReferencesRequest(DeleteReferencesRequest request)
            : base(request)
        {
            DeleteReferencesItemCollection references = request.ReferencesToDelete;
            if (references != null)
            {
                Commands = new OpcDeleteReferenceCollection(references);
            }
        }
        /// <summary>
        /// Wraps the header and items in a stack message so this path reuses the message
        /// constructor.
        /// </summary>
        internal OpcDeleteReferencesRequest(RequestHeader header, DeleteReferencesItemCollection references)
            : this(new DeleteReferencesRequest
            {
                RequestHeader = header,
                ReferencesToDelete = references,
            }) { }

        private protected override IServiceRequest CreateServiceRequest()
        {
            return new DeleteReferencesRequest();
        }
        /// <summary>
        /// A DeleteReferencesResponse is wrapped here; anything else goes to the base
        /// implementation.
        /// </summary>
        private protected override OpcServiceResponse WrapServiceResponse(IServiceResponse response)
        {
            DeleteReferencesResponse deleteReferencesResponse = response as DeleteReferencesResponse;
            if (deleteReferencesResponse != null)
            {
                return new OpcDeleteReferencesResponse(deleteReferencesResponse);
            }

            return base.WrapServiceResponse(response);
        }
    }

    /// <summary>
    /// Represents the response body of an OPC UA "DeleteReferences" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcDeleteReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        public OpcDeleteReferencesResponse(IOpcServiceResponseHeader header)
            : this(header, results: null)
        {

        }
        public OpcDeleteReferencesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results)
            : this(header, results, diagnosticInfos: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcDeleteReferencesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {

        }

        /// <summary>
        /// Status codes are wrapped with the DeleteReferenceResult kind only when present;
        /// diagnostic infos are copied as they are.
        /// </summary>
        internal OpcDeleteReferencesResponse(DeleteReferencesResponse response)
            : base(response)
        {
            StatusCodeCollection results = response.Results;
            if (results != null)
            {
                Results = new OpcStatusCollection(results, ServiceKind.DeleteReferenceResult);
            }

            DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcDeleteReferencesResponse(ResponseHeader header, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new DeleteReferencesResponse
            {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos,
            }) { }

        /// <summary>
        /// Hands back an enumerator whose owner field points at this response.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return new DeleteReferencesResultEnumerator(-2) { owner = this };
        }

        /// <summary>
        /// Both header and results are unwrapped. The header goes through an as cast, so a header
        /// of another type arrives at ContentOrDefault as null.
        /// </summary>
        private protected override IServiceResponse CreateUaResponse()
        {
            return new DeleteReferencesResponse
            {
                ResponseHeader = OpcContainerExtensions.ContentOrDefault<ResponseHeader>((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)),
                Results = OpcContainerExtensions.ContentOrDefault<StatusCodeCollection>((IOpcContainer<StatusCodeCollection>)Results),
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}
