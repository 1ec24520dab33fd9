namespace Opc.DaldaNix.Services {
    using System.Collections.Generic;
    using System.Linq;
    using Opc.Ua;

    /// <summary>
    /// Represents the response to an <see cref="OpcAddNodesRequest"/> request.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcAddNodesResponse : OpcServiceResponse<OpcAddNodeResultCollection> {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesResponse"/> class
        /// with the specified <paramref name="header"/>.
        /// </summary>
        /// <param name="header">A header with detailed information about the response.</param>
        public OpcAddNodesResponse(IOpcServiceResponseHeader header)
            : this(header, null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesResponse"/> class
        /// with the specified <paramref name="header"/> and <paramref name="results"/>.
        /// </summary>
        /// <param name="header">A header with detailed information about the response.</param>
        /// <param name="results">The add node results for all requested nodes.</param>
        public OpcAddNodesResponse(IOpcServiceResponseHeader header, OpcAddNodeResultCollection results)
            : this(header, results, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesResponse"/> class
        /// with the specified <paramref name="header"/>, <paramref name="results"/>
        /// and <paramref name="diagnosticInfos"/>
        /// </summary>
        /// <param name="header">A header with detailed information about the response.</param>
        /// <param name="results">The add node results for all requested nodes.</param>
        /// <param name="diagnosticInfos">The diagnostic info for all requested nodes.</param>
        [System.CLSCompliant(false)]
        public OpcAddNodesResponse(IOpcServiceResponseHeader header, OpcAddNodeResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos) { }

        /// <summary>
        /// Null Results leaves the base value in place, but DiagnosticInfos is always copied, even
        /// when it is null.
        /// </summary>
        internal OpcAddNodesResponse(AddNodesResponse response)
            : base(response) {
            var results = response.Results;
            if (results != null) {
                Results = new OpcAddNodeResultCollection(results);
            }
            DiagnosticInfos = response.DiagnosticInfos;
        }

        /// <summary>
        /// Assembles a stack response from its parts and then reuses the conversion constructor
        /// above.
        /// </summary>
        internal OpcAddNodesResponse(ResponseHeader header, AddNodesResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new AddNodesResponse {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos
            }) {
        }

        /// <inheritdoc />
        public override IEnumerable<OpcResult> GetResults() {
            // OfType also drops null items. This line assumes Results itself is not null.
            return Results.OfType<OpcResult>();
        }

        /// <summary>
        /// The null-conditional casts send null fields to the stack when the header is not an
        /// OpcServiceResponseHeader or Results is unset.
        /// </summary>
        private protected override IServiceResponse ToServiceResponse() {
            return new AddNodesResponse {
                ResponseHeader = ((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader))?.Content,
                Results = ((IOpcContainer<AddNodesResultCollection>)Results)?.Content,
                DiagnosticInfos = DiagnosticInfos
            };
        }
    }
}
