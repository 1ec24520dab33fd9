/*
 * Wraps the OPC UA Call service, which invokes methods on the server. The request is built from
 * OpcCallMethod commands over a stack CallRequest, and incoming stack requests have their
 * MethodsToCall rewrapped as an OpcCallMethodCollection. Replies keep the stack
 * CallMethodResultCollection. The response therefore moves Results and diagnostic infos between
 * OpcCallMethodsResponse and CallResponse without conversion, and only the header needs
 * unwrapping.
 */
using System.Collections.Generic;

using Opc.Ua;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request body of an OPC UA "Call" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcCallMethodsRequest : OpcServiceRequest<OpcCallMethod, OpcCallMethodCollection>
    {
        /// <summary>
        /// Supplies a new default header for callers that pass only commands.
        /// </summary>
        public OpcCallMethodsRequest(IEnumerable<OpcCallMethod> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {

        }
        /// <summary>
        /// The cast picks the IEnumerable overload; without it the call would resolve to this
        /// constructor itself.
        /// </summary>
        public OpcCallMethodsRequest(params OpcCallMethod[] commands)
            : this(commands: (IEnumerable<OpcCallMethod>)commands)
        {

        }
        public OpcCallMethodsRequest(IOpcServiceRequestHeader header, IEnumerable<OpcCallMethod> commands)
            : base(header, commands)
        {
            
        }
        public OpcCallMethodsRequest(IOpcServiceRequestHeader header, params OpcCallMethod[] commands)
            : this(header, (IEnumerable<OpcCallMethod>)commands)
        {

        }

        /// <summary>
        /// MethodsToCall is rewrapped only when non-null, otherwise the commands set up by the base
        /// stay in place.
        /// </summary>
        internal OpcCallMethodsRequest(CallRequest request)
            : base(request)
        {
            CallMethodRequestCollection methodsToCall = request.MethodsToCall;
            if (methodsToCall != null)
            {
                Commands = new OpcCallMethodCollection(methodsToCall);
            }
        }
        /// <summary>
        /// Routes the loose parts through a new CallRequest so both internal paths unpack the same
        /// way.
        /// </summary>
        internal OpcCallMethodsRequest(RequestHeader header, CallMethodRequestCollection methodsToCall)
            : this(new CallRequest
            {
                RequestHeader = header,
                MethodsToCall = methodsToCall,
            }) { }

        private protected override IServiceRequest CreateServiceRequest()
        {
            return new CallRequest();
        }
        /// <summary>
        /// A CallResponse becomes an OpcCallMethodsResponse; other reply types go to the base
        /// implementation.
        /// </summary>
        private protected override OpcServiceResponse WrapServiceResponse(IServiceResponse response)
        {
            CallResponse callResponse = response as CallResponse;
            if (callResponse != null)
            {
                return new OpcCallMethodsResponse(callResponse);
            }

            return base.WrapServiceResponse(response);
        }
    }

    /// <summary>
    /// Represents the response body of an OPC UA "Call" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcCallMethodsResponse : OpcServiceResponse<CallMethodResultCollection>
    {
        [System.CLSCompliant(false)]
        public OpcCallMethodsResponse(IOpcServiceResponseHeader header)
            : this(header, results: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcCallMethodsResponse(IOpcServiceResponseHeader header, CallMethodResultCollection results)
            : this(header, results, diagnosticInfos: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcCallMethodsResponse(IOpcServiceResponseHeader header, CallMethodResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
            
        }

        /// <summary>
        /// Results and diagnostic infos are copied by reference from the stack reply, without a
        /// null test.
        /// </summary>
        internal OpcCallMethodsResponse(CallResponse response)
            : base(response)
        {
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcCallMethodsResponse(ResponseHeader header, CallMethodResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new CallResponse
            {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos,
            }) { }

        /// <summary>
        /// The returned enumerator reaches this response through its owner field.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return new CallMethodResultEnumerator(-2) { owner = this };
        }

        /// <summary>
        /// Header is unwrapped with an as cast, so a header of another type reaches
        /// ContentOrDefault as null.
        /// </summary>
        private protected override IServiceResponse CreateUaResponse()
        {
            return new CallResponse
            {
                ResponseHeader = OpcContainerExtensions.ContentOrDefault<ResponseHeader>((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}
