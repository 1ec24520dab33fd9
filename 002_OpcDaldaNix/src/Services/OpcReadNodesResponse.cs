/*
 * Wraps the stack's ReadResponse. The DataValueCollection is converted into an OpcValueCollection
 * tagged with ServiceKind.Read, and diagnostics are kept as they are. BuildServiceResponse unwraps
 * the values back into a stack response through IOpcContainer.ToCore. GetResults gives one
 * OpcResult per read value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection>
    {
        [CLSCompliant(false)]
        public OpcReadNodesResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        [CLSCompliant(false)]
        public OpcReadNodesResponse(IOpcServiceResponseHeader header, OpcValueCollection results)
            : this(header, results, null)
        {
        }

        [CLSCompliant(false)]
        public OpcReadNodesResponse(IOpcServiceResponseHeader header, OpcValueCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        internal OpcReadNodesResponse(ReadResponse response)
            : base(response)
        {
            DataValueCollection results = response.Results;

            // A null result collection is left unconverted, so Results keeps what the base
            // constructor set.
            if (results != null)
                Results = new OpcValueCollection(results, ServiceKind.Read);

            DiagnosticInfos = response.DiagnosticInfos;
        }

        internal OpcReadNodesResponse(ResponseHeader header, DataValueCollection values, DiagnosticInfoCollection diagnosticInfos)
            : this(new ReadResponse { ResponseHeader = header, Results = values, DiagnosticInfos = diagnosticInfos })
        {
        }

        // Protected

        private protected override IServiceResponse BuildServiceResponse()
        {
            return new ReadResponse
            {
                ResponseHeader = ((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)).ToCore(),
                Results = ((IOpcContainer<DataValueCollection>)Results).ToCore(),
                DiagnosticInfos = DiagnosticInfos,
            };
        }

        // Public

        public override IEnumerable<OpcResult> GetResults()
        {
            // A null Results yields an empty sequence instead of failing inside the iterator.
            if (Results == null)
                yield break;

            // The iteration uses the stack DataValues because the status code is read from each
            // DataValue.
            DataValueCollection results = ((IOpcContainer<DataValueCollection>)Results).ToCore();

            ResultsIterator iterator = new ResultsIterator(results);
            // The index starts at -1 and is incremented before each yield, so the first result
            // gets 0. This matches the history response, which starts at 0 and increments after
            // each yield.
            int index = -1;

            while (iterator.Next())
            {
                index++;
                yield return new OpcResult
                (
                    new OpcStatusCode(iterator.Current.StatusCode.Code, iterator.HasCurrentDiagnosticInfo ? OpcStatusCodeMask.DiagnosticTextKnown : 0),
                    iterator.HasCurrentDiagnosticInfo ? (int?)index : (int?)null
                );
            }
        }
    }
}
