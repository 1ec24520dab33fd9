/*
 * Wraps the stack's HistoryReadResponse and keeps its Results and DiagnosticInfos collections
 * unchanged, without any wrapper collection. BuildServiceResponse puts the header and those same
 * collections back into a new stack response. GetResults turns each history result into an
 * OpcResult, attaching the result's position when diagnostic info exists for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public class OpcReadNodesHistoryResponse : OpcServiceResponse<HistoryReadResultCollection>
    {
        [CLSCompliant(false)]
        public OpcReadNodesHistoryResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        [CLSCompliant(false)]
        public OpcReadNodesHistoryResponse(IOpcServiceResponseHeader header, HistoryReadResultCollection results)
            : this(header, results, null)
        {
        }

        [CLSCompliant(false)]
        public OpcReadNodesHistoryResponse(IOpcServiceResponseHeader header, HistoryReadResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        internal OpcReadNodesHistoryResponse(HistoryReadResponse response)
            : base(response)
        {
            // The stack collections are assigned directly here, unlike the read response, which
            // converts its results.
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }

        internal OpcReadNodesHistoryResponse(ResponseHeader header, HistoryReadResultCollection values, DiagnosticInfoCollection diagnosticInfos)
            : this(new HistoryReadResponse { ResponseHeader = header, Results = values, DiagnosticInfos = diagnosticInfos })
        {
        }

        // Protected

        private protected override IServiceResponse BuildServiceResponse()
        {
            return new HistoryReadResponse
            {
                ResponseHeader = ((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)).ToCore(),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos,
            };
        }

        /// <summary>
        /// Results are produced lazily, one per history result. The index starts at 0 and grows
        /// after each yield, so it always equals the result's position. For example, if only the
        /// third result has diagnostic info, that result carries index 2 and the others carry null.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            HistoryReadResultCollection results = Results;
            ResultsIterator iterator = new ResultsIterator(results);
            int index = 0;

            while (iterator.Next())
            {
                // The DiagnosticTextKnown mask and the index appear together, and only when the
                // iterator reports diagnostic info for the current result.
                yield return new OpcResult
                (
                    new OpcStatusCode(iterator.Current.StatusCode.Code, iterator.HasCurrentDiagnosticInfo ? OpcStatusCodeMask.DiagnosticTextKnown : 0),
                    iterator.HasCurrentDiagnosticInfo ? (int?)index : (int?)null
                );

                index++;
            }
        }
    }
}
