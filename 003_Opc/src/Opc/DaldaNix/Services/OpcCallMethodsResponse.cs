using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a request that contains the outcome of method calls.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcCallMethodsResponse : OpcServiceResponse<CallMethodResultCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        [CLSCompliant(false)]
        public OpcCallMethodsResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        [CLSCompliant(false)]
        public OpcCallMethodsResponse(IOpcServiceResponseHeader header, CallMethodResultCollection results)
            : this(header, results, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        /// <param name="diagnosticInfos">The diagnostic information reported with the response.</param>
        [CLSCompliant(false)]
        public OpcCallMethodsResponse(IOpcServiceResponseHeader header, CallMethodResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        /// <summary>
        /// The call results, with their output arguments, are taken over directly from the stack
        /// response.
        /// </summary>
        internal OpcCallMethodsResponse(CallResponse response)
            : base(response)
        {
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }

        /// <summary>
        /// Builds a stack response from its parts so this path shares the wrapping constructor.
        /// </summary>
        internal OpcCallMethodsResponse(ResponseHeader header, CallMethodResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new CallResponse() { ResponseHeader = header, Results = results, DiagnosticInfos = diagnosticInfos })
        {
        }

        /// <summary>
        /// Reduces each call result to its overall status code only. Throws when Results is null.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var result in Results)
                yield return new OpcResult(result.StatusCode);
        }
        
        /// <summary>
        /// A header that is not an OpcServiceResponseHeader becomes a null header in the rebuilt
        /// message.
        /// </summary>
        private protected override IServiceResponse CreateContent()
        {
            var header = Header as OpcServiceResponseHeader;

            return new CallResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(header),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos
            };
        }
    }
}
