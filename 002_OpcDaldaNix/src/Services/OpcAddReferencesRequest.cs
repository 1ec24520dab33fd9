/*
 * Wraps the OPC UA AddReferences service in a request type and a response type that sit over stack
 * messages from Opc.Ua. Callers build the request from OpcAddReference commands and a header, and
 * CreateServiceRequest supplies the empty AddReferencesRequest the base works on.
 * WrapServiceResponse turns the matching stack reply into an OpcAddReferencesResponse. Incoming
 * stack messages take the reverse path: the internal constructors rewrap ReferencesToAdd as
 * commands and the Results status codes as an OpcStatusCollection tagged AddReferenceResult.
 * CreateUaResponse unwraps them again into a fresh AddReferencesResponse.
 */
using System.Collections.Generic;

using Opc.Ua;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request body of an OPC UA "AddReferences" service attempt.
    /// </summary>
    public class OpcAddReferencesRequest : OpcServiceRequest<OpcAddReference, OpcAddReferenceCollection>
    {
        /// <summary>
        /// Uses a new default request header, so callers that only have commands need not build
        /// one.
        /// </summary>
        public OpcAddReferencesRequest(IEnumerable<OpcAddReference> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {

        }
        /// <summary>
        /// The cast routes the array to the IEnumerable overload; without it the call would bind
        /// back to this same constructor.
        /// </summary>
        public OpcAddReferencesRequest(params OpcAddReference[] commands)
            : this(commands: (IEnumerable<OpcAddReference>)commands)
        {

        }
        public OpcAddReferencesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcAddReference> commands)
            : base(header, commands)
        {

        }
        public OpcAddReferencesRequest(IOpcServiceRequestHeader header, params OpcAddReference[] commands)
            : this(header, (IEnumerable<OpcAddReference>)commands)
        {

        }

        /// <summary>
        /// Rebuilds a request from a stack message. The commands are only replaced when
        /// ReferencesToAdd is non-null, so a message without references keeps whatever commands the
        /// base constructor left.
        /// </summary>
        internal OpcAddReferencesRequest(AddReferencesRequest request)
            : base(request)
        {
            AddReferencesItemCollection references = request.ReferencesToAdd;
            if (references != null)
            {
                Commands = new OpcAddReferenceCollection(references);
            }
        }
        /// <summary>
        /// Packs the loose header and items into a stack message first, so this path shares the
        /// unpacking done by the message constructor.
        /// </summary>
        internal OpcAddReferencesRequest(RequestHeader header, AddReferencesItemCollection references)
            : this(new AddReferencesRequest
            {
                RequestHeader = header,
                ReferencesToAdd = references,
            }) { }

        private protected override IServiceRequest CreateServiceRequest()
        {
            return new AddReferencesRequest();
        }
        /// <summary>
        /// Only an AddReferencesResponse is wrapped here; any other response type is handed to the
        /// base implementation.
        /// </summary>
        private protected override OpcServiceResponse WrapServiceResponse(IServiceResponse response)
        {
            AddReferencesResponse addReferencesResponse = response as AddReferencesResponse;
            if (addReferencesResponse != null)
            {
                return new OpcAddReferencesResponse(addReferencesResponse);
            }

            return base.WrapServiceResponse(response);
        }
    }

    /// <summary>
    /// Represents the response body of an OPC UA "AddReferences" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        public OpcAddReferencesResponse(IOpcServiceResponseHeader header)
            : this(header, results: null)
        {

        }
        public OpcAddReferencesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results)
            : this(header, results, diagnosticInfos: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcAddReferencesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {

        }

        /// <summary>
        /// Status codes are wrapped only when present; diagnostic infos are taken over as given,
        /// null included.
        /// </summary>
        internal OpcAddReferencesResponse(AddReferencesResponse response)
            : base(response)
        {
            StatusCodeCollection results = response.Results;
            if (results != null)
            {
                Results = new OpcStatusCollection(results, ServiceKind.AddReferenceResult);
            }

            DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcAddReferencesResponse(ResponseHeader header, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new AddReferencesResponse
            {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos,
            }) { }

        /// <summary>
        /// Returns an enumerator bound to this response through its owner field.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return new AddReferencesResultEnumerator(-2) { owner = this };
        }

        /// <summary>
        /// Header goes through an as cast, so a header of another IOpcServiceResponseHeader type
        /// reaches ContentOrDefault as null. Results is unwrapped from OpcStatusCollection back to
        /// the StatusCodeCollection the stack message expects.
        /// </summary>
        private protected override IServiceResponse CreateUaResponse()
        {
            return new AddReferencesResponse
            {
                ResponseHeader = OpcContainerExtensions.ContentOrDefault<ResponseHeader>((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)),
                Results = OpcContainerExtensions.ContentOrDefault<StatusCodeCollection>((IOpcContainer<StatusCodeCollection>)Results),
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}
