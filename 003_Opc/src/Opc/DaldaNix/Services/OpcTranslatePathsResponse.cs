namespace Opc.DaldaNix.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service response for the OPC service call to
    ///   translate path objects into node identifiers.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcTranslatePathsResponse
        : OpcServiceResponse<OpcTranslatePathResultCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        [CLSCompliant(false)]
        public OpcTranslatePathsResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        /// <param name="results">The translate path results.</param>
        [CLSCompliant(false)]
        public OpcTranslatePathsResponse(IOpcServiceResponseHeader header, OpcTranslatePathResultCollection results)
            : this(header, results, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        /// <param name="results">The translate path results.</param>
        /// <param name="diagnosticInfos">The response diagnostic information.</param>
        [CLSCompliant(false)]
        public OpcTranslatePathsResponse(IOpcServiceResponseHeader header, OpcTranslatePathResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        { }

        /// <summary>
        /// Results stays null when the server sent none, since the base constructor used here
        /// creates no empty collection.
        /// </summary>
        internal OpcTranslatePathsResponse(TranslateBrowsePathsToNodeIdsResponse response)
            : base(response)
        {
            var results = response.Results;
            if (results != null)
            {
                this.Results = new OpcTranslatePathResultCollection(results);
            }

            // Diagnostics are taken as the same collection object as the stack response holds.
            this.DiagnosticInfos = response.DiagnosticInfos;
        }

        internal OpcTranslatePathsResponse(ResponseHeader responseHeader, BrowsePathResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new TranslateBrowsePathsToNodeIdsResponse()
            {
                ResponseHeader = responseHeader,
                Results = results,
                DiagnosticInfos = diagnosticInfos
            })
        { }

        /// <summary>
        ///   Gets the element results of the service call as an enumerable collection.
        /// </summary>
        /// <returns>
        ///   An <see cref="OpcResult"/> value representing the element results of
        ///   the service call as an enumerable collection.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // OfType drops any null entries from the sequence.
            return this.Results?.OfType<OpcResult>() ?? Enumerable.Empty<OpcResult>();
        }

        /// <summary>
        /// Rebuilds a stack response from the current header, results and diagnostics; a header
        /// that is not the concrete header type yields a null stack header.
        /// </summary>
        private protected override IServiceResponse CreateContent()
        {
            return new TranslateBrowsePathsToNodeIdsResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(this.Header as OpcServiceResponseHeader),
                Results = ContainerExtensions.GetContent<BrowsePathResultCollection>(this.Results),
                DiagnosticInfos = this.DiagnosticInfos
            };
        }
    }
}
