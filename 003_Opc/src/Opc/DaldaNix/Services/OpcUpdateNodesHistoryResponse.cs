namespace Opc.DaldaNix.Services
{
    using System;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service response for the OPC service call to
    ///   update node history details.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcUpdateNodesHistoryResponse
        : OpcServiceResponse<HistoryUpdateResultCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        [CLSCompliant(false)]
        public OpcUpdateNodesHistoryResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        /// <param name="results">The history update results.</param>
        [CLSCompliant(false)]
        public OpcUpdateNodesHistoryResponse(IOpcServiceResponseHeader header, HistoryUpdateResultCollection results)
            : this(header, results, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        /// <param name="results">The history update results.</param>
        /// <param name="diagnosticInfos">The response diagnostic information.</param>
        [CLSCompliant(false)]
        public OpcUpdateNodesHistoryResponse(IOpcServiceResponseHeader header, HistoryUpdateResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        internal OpcUpdateNodesHistoryResponse(HistoryUpdateResponse response)
            : base(response)
        {
            // Results and diagnostics are the stack response's own collections, not copies;
            // Results may be null if the server sent none.
            this.Results = response.Results;
            this.DiagnosticInfos = response.DiagnosticInfos;
        }

        internal OpcUpdateNodesHistoryResponse(ResponseHeader responseHeader, HistoryUpdateResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new HistoryUpdateResponse()
            {
                ResponseHeader = responseHeader,
                Results = results,
                DiagnosticInfos = diagnosticInfos
            })
        { }

        /// <summary>
        /// Returns the results collection itself, so later changes to it show in the rebuilt stack
        /// response.
        /// </summary>
        private protected override IServiceResponse CreateContent()
        {
            return new HistoryUpdateResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(this.Header as OpcServiceResponseHeader),
                Results = this.Results,
                DiagnosticInfos = this.DiagnosticInfos
            };
        }
    }
}
