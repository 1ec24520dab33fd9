using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a request that contains the collection of added references
    /// on a server address space.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReferencesResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        public OpcAddReferencesResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReferencesResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        public OpcAddReferencesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results)
            : this(header, results, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReferencesResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        /// <param name="diagnosticInfos">The diagnostic information reported with the response.</param>
        [CLSCompliant(false)]
        public OpcAddReferencesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        /// <summary>
        /// Wraps a stack response received from the server. Results stay unset when the server sent
        /// none, so the typed collection is built only from a non-null list.
        /// </summary>
        internal OpcAddReferencesResponse(AddReferencesResponse response)
            : base(response)
        {
            // The raw status codes are tagged with the AddReferences service id so each result can
            // be read in the context of the service that produced it.
            var results = response.Results;
            if (results != null)
                Results = new OpcStatusCollection(results, ServiceId.AddReferences);

            // Diagnostic infos are passed through as-is; they may be null when the server returned
            // none.
            DiagnosticInfos = response.DiagnosticInfos;
        }

        /// <summary>
        /// Builds a stack response from its parts and routes it through the wrapping constructor,
        /// so both paths share the same conversion.
        /// </summary>
        internal OpcAddReferencesResponse(ResponseHeader header, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new AddReferencesResponse() { ResponseHeader = header, Results = results, DiagnosticInfos = diagnosticInfos })
        {
        }

        /// <summary>
        /// Each status of the collection is turned into an OpcResult of the service, in order.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return System.Linq.Enumerable.Select(Results, status => new OpcResult(status.Code, ServiceId.AddReferences));
        }
        
        /// <summary>
        /// Rebuilds the stack message from the wrapped parts. A header of another
        /// IOpcServiceResponseHeader type turns into null here.
        /// </summary>
        private protected override IServiceResponse CreateContent()
        {
            var header = Header as OpcServiceResponseHeader;
            
            return new AddReferencesResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(header),
                Results = ContainerExtensions.GetContent<StatusCodeCollection>(Results),
                DiagnosticInfos = DiagnosticInfos
            };
        }
    }
}
