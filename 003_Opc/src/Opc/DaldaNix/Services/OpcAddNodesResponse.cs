using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>A service response for an <see cref="T:Opc.DaldaNix.Services.OpcAddNodesRequest" />.</summary>
    [CLSCompliant(false)]
    public class OpcAddNodesResponse : OpcServiceResponse<OpcAddNodeResultCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesResponse" /> class.
        /// </summary>
        /// <param name="header">A service response header returned by the server.</param>
        public OpcAddNodesResponse(IOpcServiceResponseHeader header) : this(header, null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesResponse" /> class.
        /// </summary>
        /// <param name="header">A service response header returned by the server.</param>
        /// <param name="results">The results.</param>
        public OpcAddNodesResponse(IOpcServiceResponseHeader header, OpcAddNodeResultCollection results) : this(header, results, null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesResponse" /> class.
        /// </summary>
        /// <param name="header">A service response header returned by the server.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfos">The diagnostic information.</param>
        [CLSCompliant(false)]
        public OpcAddNodesResponse(IOpcServiceResponseHeader header, OpcAddNodeResultCollection results, DiagnosticInfoCollection diagnosticInfos) : base(header, results, diagnosticInfos)
        {
        }
        internal OpcAddNodesResponse(AddNodesResponse response) : base(response)
        {
            // Null Results keep the base default, while DiagnosticInfos is always copied, even
            // when it is null.
            AddNodesResultCollection results = response.Results;
            if (results != null) {
                base.Results = new OpcAddNodeResultCollection(results);
            }
            base.DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcAddNodesResponse(ResponseHeader header, AddNodesResultCollection results, DiagnosticInfoCollection diagnosticInfos) : this(new AddNodesResponse
        {
            ResponseHeader = header,
            Results = results,
            DiagnosticInfos = diagnosticInfos
        })
        {
        }
        /// <summary>Gets the status codes from this response.</summary>
        /// <returns>The list of status codes contained in this response.</returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // Filters the result collection down to OpcResult items. If Results is null, the
            // enumeration fails when it is iterated.
            return Enumerable.OfType<OpcResult>(base.Results);
        }
        private protected override IServiceResponse CreateContent()
        {
            // Rebuilds the stack response from the wrapped parts. The header is cast with as, so a
            // header that is not an OpcServiceResponseHeader is passed on as null content.
            return new AddNodesResponse
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(base.Header as OpcServiceResponseHeader),
                Results = ContainerExtensions.GetContent<AddNodesResultCollection>(base.Results),
                DiagnosticInfos = base.DiagnosticInfos
            };
        }
    }
}
