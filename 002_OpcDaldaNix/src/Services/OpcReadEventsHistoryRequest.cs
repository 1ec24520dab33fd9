/*
 * Wraps a history read request that reads event history. The constructors set a header timeout
 * hint of 10000 and ask for both timestamps. The details stay in a field of their own, and the two
 * flag properties read and write the HistoryReadRequest that GetContent returns. A
 * HistoryReadResponse that comes back is wrapped as an OpcReadEventsHistoryResponse.
 */
using System;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents a request of the history read service that reads the event history of nodes.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcReadEventsHistoryRequest : OpcServiceRequest<HistoryReadValueId, HistoryReadValueIdCollection>
    {
        private readonly OpcReadEventHistoryDetails detailsCore;

        [CLSCompliant(false)]
        public OpcReadEventsHistoryRequest(OpcReadEventHistoryDetails details, IEnumerable<HistoryReadValueId> commands)
            : base(new OpcServiceRequestHeader { TimeoutHint = 10000L }, commands)
        {
            this.detailsCore = details;
            this.TimestampsToReturn = OpcTimestampsToReturn.Both;
        }

        /// <summary>
        /// The cast sends the array to the enumerable constructor; without it, the array would
        /// match this constructor again.
        /// </summary>
        [CLSCompliant(false)]
        public OpcReadEventsHistoryRequest(OpcReadEventHistoryDetails details, params HistoryReadValueId[] commands)
            : this(details, (IEnumerable<HistoryReadValueId>)commands)
        {
        }

        public OpcReadEventHistoryDetails Details
        {
            get { return this.detailsCore; }
        }

        public bool ReleaseContinuationPoints
        {
            get { return GetContent<HistoryReadRequest>().ReleaseContinuationPoints; }
            set { GetContent<HistoryReadRequest>().ReleaseContinuationPoints = value; }
        }

        public OpcTimestampsToReturn TimestampsToReturn
        {
            // The casts keep the numeric value, so both enums must give each choice the same
            // number.
            get { return (OpcTimestampsToReturn)GetContent<HistoryReadRequest>().TimestampsToReturn; }
            set { GetContent<HistoryReadRequest>().TimestampsToReturn = (TimestampsToReturn)value; }
        }

        /// <summary>
        /// These are the defaults of a new request's content: continuation points are not released
        /// and both timestamps are returned.
        /// </summary>
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new HistoryReadRequest
            {
                ReleaseContinuationPoints = false,
                TimestampsToReturn = Opc.Ua.TimestampsToReturn.Both
            };
        }

        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            var coreResponse = response as HistoryReadResponse;

            // Any other response, or a null one, goes to the base wrapper.
            if (coreResponse != null)
                return new OpcReadEventsHistoryResponse(coreResponse);

            return base.WrapResponse(response);
        }
    }
}
