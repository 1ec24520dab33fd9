namespace Opc.DaldaNix.Services {
    using System;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>
    /// Adds one or more nodes to the server address space.
    /// </summary>
    public class OpcAddNodesRequest : OpcServiceRequest<OpcAddNode, OpcAddNodeCollection> {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesRequest"/> class.
        /// </summary>
        public OpcAddNodesRequest(IEnumerable<OpcAddNode> commands)
            : this(new OpcServiceRequestHeader(), commands) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesRequest"/> class.
        /// </summary>
        public OpcAddNodesRequest(params OpcAddNode[] commands)
            : this((IEnumerable<OpcAddNode>)commands) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesRequest"/> class.
        /// </summary>
        public OpcAddNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcAddNode> commands)
            : base(header, commands) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddNodesRequest"/> class.
        /// </summary>
        public OpcAddNodesRequest(IOpcServiceRequestHeader header, params OpcAddNode[] commands)
            : this(header, (IEnumerable<OpcAddNode>)commands) {
        }

        /// <summary>
        /// A request with null NodesToAdd keeps whatever Commands the base constructor set.
        /// </summary>
        internal OpcAddNodesRequest(AddNodesRequest request)
            : base(request) {
            var nodesToAdd = request.NodesToAdd;
            if (nodesToAdd != null) {
                Commands = new OpcAddNodeCollection(nodesToAdd);
            }
        }

        /// <summary>
        /// Builds a stack request from its parts and then reuses the conversion constructor above.
        /// </summary>
        internal OpcAddNodesRequest(RequestHeader header, AddNodesItemCollection nodesToAdd)
            : this(new AddNodesRequest {
                RequestHeader = header,
                NodesToAdd = nodesToAdd
            }) {
        }

        /// <summary>
        /// Returns an empty stack request. The base class presumably fills in the header and
        /// commands.
        /// </summary>
        private protected override IServiceRequest CreateServiceRequest() {
            return new AddNodesRequest();
        }

        /// <summary>
        /// Any response that is not an AddNodesResponse is handed to the base wrapper.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response) {
            var addNodesResponse = response as AddNodesResponse;

            if (addNodesResponse != null) {
                var result = new OpcAddNodesResponse(addNodesResponse);
                int n;
                var commands = Commands;
                var results = result.Results;

                // Results are paired with commands by position only when the counts match. On a
                // mismatch no result gets its command rather than a wrong one. This assumes the
                // server returns results in request order.
                if (commands.Count == results.Count) {
                    for (n = 0; n < results.Count; n++) {
                        results[n].AssignCommand(commands[n]);
                    }
                }

                return result;
            }

            return base.WrapResponse(response);
        }
    }
}
