/*
 * Wraps the stack's HistoryReadRequest. Public constructors take a details object plus
 * HistoryReadValueId commands, and by default use a header whose timeout hint is 10000. Internal
 * constructors start from a stack request and turn its extension-object details body back into one
 * of four details wrappers. ReleaseContinuationPoints and TimestampsToReturn read and write the
 * core request returned by GetCoreRequest, so they hold no copy of their own. WrapResponse turns a
 * HistoryReadResponse into OpcReadNodesHistoryResponse and passes any other response type to the
 * base class.
 */
using System;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public class OpcReadNodesHistoryRequest : OpcServiceRequest<HistoryReadValueId, HistoryReadValueIdCollection>
    {
        /// <summary>
        /// This is the only place the wrapper keeps the details. It stays null when the stack body
        /// is null or matches none of the four tested types.
        /// </summary>
        private readonly OpcReadHistoryDetails detailsCore;


        [CLSCompliant(false)]
        public OpcReadNodesHistoryRequest(OpcReadHistoryDetails details, IEnumerable<HistoryReadValueId> commands)
            : this(new OpcServiceRequestHeader { TimeoutHint = 10000L }, details, commands)
        {
        }

        [CLSCompliant(false)]
        public OpcReadNodesHistoryRequest(OpcReadHistoryDetails details, params HistoryReadValueId[] commands)
            : this(details, (IEnumerable<HistoryReadValueId>)commands)
        {
        }

        [CLSCompliant(false)]
        public OpcReadNodesHistoryRequest(IOpcServiceRequestHeader header, OpcReadHistoryDetails details, IEnumerable<HistoryReadValueId> commands)
            : base(header, commands)
        {
            this.detailsCore = details;
            // The public construction path always starts with both source and server timestamps
            // requested, whatever the header supplies.
            this.TimestampsToReturn = OpcTimestampsToReturn.Both;
        }

        [CLSCompliant(false)]
        public OpcReadNodesHistoryRequest(IOpcServiceRequestHeader header, OpcReadHistoryDetails details, params HistoryReadValueId[] commands)
            : this(header, details, (IEnumerable<HistoryReadValueId>)commands)
        {
        }

        internal OpcReadNodesHistoryRequest(HistoryReadRequest request)
            : base(request)
        {
            // The null-conditional gives null for a missing HistoryReadDetails as well as for a
            // missing body; both cases leave Details null.
            object detailsLock = request.HistoryReadDetails?.Body;

            if (detailsLock != null)
            {
                // Order matters: the first matching type test wins, so a ReadRawModifiedDetails
                // body becomes raw details unless IsReadModified is set, in which case the later
                // ReadRawModifiedDetails branch handles it.
                if (detailsLock is ReadRawModifiedDetails rawModifiedDetails && !rawModifiedDetails.IsReadModified)
                {
                    this.detailsCore = new OpcReadNodeHistoryRawDetails(rawModifiedDetails);
                }
                else if (detailsLock is ReadAtTimeDetails atTimeDetails)
                {
                    this.detailsCore = new OpcReadNodeHistoryAtTimeDetails(atTimeDetails);
                }
                else if (detailsLock is ReadProcessedDetails processedDetails)
                {
                    this.detailsCore = new OpcReadNodeHistoryProcessedDetails(processedDetails);
                }
                else if (detailsLock is ReadRawModifiedDetails modifiedDetails)
                {
                    this.detailsCore = new OpcReadNodeHistoryModifiedDetails(modifiedDetails);
                }
            }

            // NodesToRead is taken as is, including a null collection; it is not copied into a
            // wrapper collection.
            Commands = request.NodesToRead;
        }

        /// <summary>
        /// The details are wrapped in an ExtensionObject so that the request-based constructor
        /// finds them through Body and maps them back.
        /// </summary>
        internal OpcReadNodesHistoryRequest(RequestHeader header, HistoryReadDetails details, HistoryReadValueIdCollection commands)
            : this(new HistoryReadRequest { RequestHeader = header, HistoryReadDetails = new ExtensionObject(details), NodesToRead = commands })
        {
        }

        public OpcReadHistoryDetails Details
        {
            get { return this.detailsCore; }
        }

        public bool ReleaseContinuationPoints
        {
            // Every get and set goes through GetCoreRequest, so the value always reflects the
            // stack request this wrapper sends.
            get { return GetCoreRequest<HistoryReadRequest>().ReleaseContinuationPoints; }
            set { GetCoreRequest<HistoryReadRequest>().ReleaseContinuationPoints = value; }
        }

        public OpcTimestampsToReturn TimestampsToReturn
        {
            get { return (OpcTimestampsToReturn)GetCoreRequest<HistoryReadRequest>().TimestampsToReturn; }
            set { GetCoreRequest<HistoryReadRequest>().TimestampsToReturn = (TimestampsToReturn)value; }
        }

        // Protected

        private protected override IServiceRequest CreateEmptyRequest()
        {
            // These are the starting values for a fresh request; continuation points are kept
            // unless a caller sets ReleaseContinuationPoints.
            return new HistoryReadRequest
            {
                ReleaseContinuationPoints = false,
                TimestampsToReturn = Opc.Ua.TimestampsToReturn.Both
            };
        }

        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            var coreResponse = response as HistoryReadResponse;

            if (coreResponse != null)
                return new OpcReadNodesHistoryResponse(coreResponse);

            return base.WrapResponse(response);
        }
    }
}
