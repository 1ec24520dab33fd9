using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response via the request that discovers the references of
    /// a specified node.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcBrowseResponse : OpcServiceResponse<BrowseResultCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        [CLSCompliant(false)]
        public OpcBrowseResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        [CLSCompliant(false)]
        public OpcBrowseResponse(IOpcServiceResponseHeader header, BrowseResultCollection results)
            : this(header, results, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseResponse" /> class.
        /// </summary>
        /// <param name="header">The header of the response.</param>
        /// <param name="results">The items of the response.</param>
        /// <param name="diagnosticInfos">The diagnostic information reported with the response.</param>
        [CLSCompliant(false)]
        public OpcBrowseResponse(IOpcServiceResponseHeader header, BrowseResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        /// <summary>
        /// The browse results and diagnostics are taken over directly from the stack response
        /// without conversion.
        /// </summary>
        internal OpcBrowseResponse(BrowseResponse response)
            : base(response)
        {
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }

        /// <summary>
        /// Builds a stack response from its parts so this path shares the wrapping constructor.
        /// </summary>
        internal OpcBrowseResponse(ResponseHeader header, BrowseResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new BrowseResponse() { ResponseHeader = header, Results = results, DiagnosticInfos = diagnosticInfos })
        {
        }

        /// <summary>
        /// Reduces each browse result to its status code. Throws when Results is null, for example
        /// after the header-only constructor.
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

            return new BrowseResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(header),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos
            };
        }
    }
}
