/*
 * Wraps the stack's ReadRequest. Public constructors take OpcReadNode commands and a default
 * header. Internal constructors adopt a stack request and convert its NodesToRead into an
 * OpcReadNodeCollection when present. MaxAge and TimestampsToReturn pass straight through to the
 * core request. WrapResponse maps a ReadResponse to OpcReadNodesResponse.
 */
using System;
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public class OpcReadNodesRequest : OpcServiceRequest<OpcReadNode, OpcReadNodeCollection>
    {
        public OpcReadNodesRequest(IEnumerable<OpcReadNode> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {
        }

        public OpcReadNodesRequest(params OpcReadNode[] commands)
            : this((IEnumerable<OpcReadNode>)commands)
        {
        }

        public OpcReadNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcReadNode> commands)
            : base(header, commands)
        {
        }

        public OpcReadNodesRequest(IOpcServiceRequestHeader header, params OpcReadNode[] commands)
            : this(header, (IEnumerable<OpcReadNode>)commands)
        {
        }

        internal OpcReadNodesRequest(ReadRequest request)
            : base(request)
        {
            ReadValueIdCollection commands = request.NodesToRead;

            // When NodesToRead is null, Commands keeps whatever the base constructor gave it.
            if (commands != null)
                Commands = new OpcReadNodeCollection(commands);
        }

        internal OpcReadNodesRequest(RequestHeader header, ReadValueIdCollection commands)
            : this(new ReadRequest { RequestHeader = header, NodesToRead = commands })
        {
        }

        /// <summary>
        /// In OPC UA Read, MaxAge is in milliseconds. A value of 0 asks the server for a fresh
        /// value from the source.
        /// </summary>
        public double MaxAge
        {
            get { return GetCoreRequest<ReadRequest>().MaxAge; }
            set { GetCoreRequest<ReadRequest>().MaxAge = value; }
        }

        public OpcTimestampsToReturn TimestampsToReturn
        {
            get { return (OpcTimestampsToReturn)GetCoreRequest<ReadRequest>().TimestampsToReturn; }
            // The enum cast carries the numeric value unchanged, so both enums must keep the same
            // numbering.
            set { GetCoreRequest<ReadRequest>().TimestampsToReturn = (TimestampsToReturn)value; }
        }

        private protected override IServiceRequest CreateEmptyRequest()
        {
            // A new request asks for both timestamps by default. MaxAge keeps the stack default.
            return new ReadRequest
            {
                TimestampsToReturn = Opc.Ua.TimestampsToReturn.Both
            };
        }

        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            var coreResponse = response as ReadResponse;

            if (coreResponse != null)
                return new OpcReadNodesResponse(coreResponse);

            return base.WrapResponse(response);
        }
    }
}
