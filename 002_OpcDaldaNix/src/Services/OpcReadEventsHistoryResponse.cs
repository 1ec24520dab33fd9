/*
 * Wraps a HistoryReadResponse of an event history read. The internal constructor copies its
 * results and diagnostics, and GetResults turns each result's status code into an OpcResult in
 * order. CreateContent builds a new stack response from the header and the collections held.
 */
using System;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents a response of the history read service that reads the event history of nodes.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcReadEventsHistoryResponse : OpcServiceResponse<HistoryReadResultCollection>
    {
        [CLSCompliant(false)]
        public OpcReadEventsHistoryResponse(IOpcServiceResponseHeader header, HistoryReadResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        internal OpcReadEventsHistoryResponse(HistoryReadResponse response)
            : base(response)
        {
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }

        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var result in this.Results)
            {
                // Only the status is kept; the history data and continuation point of each result
                // are left out.
                yield return new OpcResult(result.StatusCode);
            }
        }

        private protected override IServiceResponse CreateContent()
        {
            return new HistoryReadResponse
            {
                ResponseHeader = ContainerUnwrapper.ContentOrDefault(Header as OpcServiceResponseHeader),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}
