using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>The OPC UA AddNodes service request.</summary>
    public class OpcAddNodesRequest : OpcServiceRequest<OpcAddNode, OpcAddNodeCollection>
    {
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddNodesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddNodesRequest(IEnumerable<OpcAddNode> commands) : this(new OpcServiceRequestHeader(), commands)
        {
        }
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddNodesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddNodesRequest(params OpcAddNode[] commands) : this((IEnumerable<OpcAddNode>)commands)
        {
        }
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddNodesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcAddNode> commands) : base(header, commands)
        {
        }
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddNodesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddNodesRequest(IOpcServiceRequestHeader header, params OpcAddNode[] commands) : this(header, (IEnumerable<OpcAddNode>)commands)
        {
        }
        internal OpcAddNodesRequest(AddNodesRequest request) : base(request)
        {
            // A request without NodesToAdd keeps whatever Commands the base set up; the collection
            // is not replaced with an empty one.
            AddNodesItemCollection nodesToAdd = request.NodesToAdd;
            if (nodesToAdd != null) {
                base.Commands = new OpcAddNodeCollection(nodesToAdd);
            }
        }
        internal OpcAddNodesRequest(RequestHeader header, AddNodesItemCollection nodesToAdd) : this(new AddNodesRequest
        {
            RequestHeader = header,
            NodesToAdd = nodesToAdd
        })
        {
        }
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new AddNodesRequest();
        }
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            int index;
            OpcAddNodeResultCollection results;
            if (response is AddNodesResponse addNodesResponse) {
                OpcAddNodesResponse wrapped = new OpcAddNodesResponse(addNodesResponse);
                OpcAddNodeCollection commands = this.Commands;
                results = wrapped.Results;
                // Results are matched to commands by position, and only when the counts are equal.
                // If they differ, no result is linked to a command, and the response is still
                // returned.
                if (commands.Count == results.Count) {
                    for (index = 0; index < results.Count; index++) {
                        results[index].Assign(commands[index]);
                    }
                }
                return wrapped;
            }
            return base.WrapResponse(response);
        }
    }
}
