/*
 * Wraps the stack's RegisterNodesResponse. The registered node IDs become an OpcNodeIdCollection,
 * and BuildServiceResponse unwraps them again. GetResults reports success once per returned ID,
 * because this response type carries no per-node status codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public class OpcRegisterNodesResponse : OpcServiceResponse<OpcNodeIdCollection>
    {
        public OpcRegisterNodesResponse(IOpcServiceResponseHeader header)
            : this(header, null)
        {
        }

        public OpcRegisterNodesResponse(IOpcServiceResponseHeader header, OpcNodeIdCollection results)
            : this(header, results, null)
        {
        }

        [CLSCompliant(false)]
        public OpcRegisterNodesResponse(IOpcServiceResponseHeader header, OpcNodeIdCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {
        }

        internal OpcRegisterNodesResponse(RegisterNodesResponse response)
            : base(response)
        {
            // Only RegisteredNodeIds is read from the stack response. DiagnosticInfos is not taken
            // over on this path.
            NodeIdCollection results = response.RegisteredNodeIds;

            if (results != null)
                Results = new OpcNodeIdCollection(results);
        }

        internal OpcRegisterNodesResponse(ResponseHeader header, NodeIdCollection results)
            : this(new RegisterNodesResponse { ResponseHeader = header, RegisteredNodeIds = results })
        {
        }

        // Protected

        private protected override IServiceResponse BuildServiceResponse()
        {
            return new RegisterNodesResponse
            {
                ResponseHeader = ((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)).ToCore(),
                RegisteredNodeIds = ((IOpcContainer<NodeIdCollection>)Results).ToCore()
            };
        }

        // Public

        public override IEnumerable<OpcResult> GetResults()
        {
            // Each registered ID yields the same Good result. For example, three returned IDs give
            // three identical results, and a null Results gives none.
            return Enumerable.Repeat<OpcResult>(new OpcResult(OpcStatusCode.Good, ServiceKind.RegisterNodes), Results?.Count ?? 0);
        }
    }
}
