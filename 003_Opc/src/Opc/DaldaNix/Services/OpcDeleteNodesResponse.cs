using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a request that contains a collection of deleted nodes from
    /// the server's address space.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcDeleteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        public OpcDeleteNodesResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        public OpcDeleteNodesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results)
            : this(header, results, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        /// <param name="diagnosticInfos">The diagnostic information reported with the response.</param>
        [CLSCompliant(false)]
        public OpcDeleteNodesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        /// <summary>
        /// Results stay unset when the server sent none, so the typed collection is built only from
        /// a non-null list.
        /// </summary>
        internal OpcDeleteNodesResponse(DeleteNodesResponse response)
            : base(response)
        {
            // The status codes are tagged with the DeleteNodes service id so each result can be
            // read against that service.
            var results = response.Results;
            if (results != null)
                Results = new OpcStatusCollection(results, ServiceId.DeleteNodes);

            DiagnosticInfos = response.DiagnosticInfos;
        }

        /// <summary>
        /// Builds a stack response from its parts so this path shares the wrapping constructor.
        /// </summary>
        internal OpcDeleteNodesResponse(ResponseHeader header, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new DeleteNodesResponse() { ResponseHeader = header, Results = results, DiagnosticInfos = diagnosticInfos })
        {
        }

        /// <summary>
        /// Each status of the collection is turned into an OpcResult of the service, in order.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return Results.Select(status => new OpcResult(status.Code, ServiceId.DeleteNodes));
        }
        
        /// <summary>
        /// A header that is not an OpcServiceResponseHeader becomes a null header in the rebuilt
        /// message.
        /// </summary>
        private protected override IServiceResponse CreateContent()
        {
            var header = Header as OpcServiceResponseHeader;
            
            return new DeleteNodesResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(header),
                Results = ContainerExtensions.GetContent<StatusCodeCollection>(Results),
                DiagnosticInfos = DiagnosticInfos
            };
        }
    }
}
