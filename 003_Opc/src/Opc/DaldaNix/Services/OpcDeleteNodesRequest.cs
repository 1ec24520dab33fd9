using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request that contains a collection of nodes to be deleted from
    /// the server's address space.
    /// </summary>
    public class OpcDeleteNodesRequest : OpcServiceRequest<OpcDeleteNode, OpcDeleteNodeCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesRequest"/> class.
        /// </summary>
        /// <param name="commands">The collection of delete node commands.</param>
        public OpcDeleteNodesRequest(IEnumerable<OpcDeleteNode> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesRequest"/> class.
        /// </summary>
        /// <param name="commands">The collection of delete node commands.</param>
        public OpcDeleteNodesRequest(params OpcDeleteNode[] commands)
            : this((IEnumerable<OpcDeleteNode>)commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesRequest"/> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="commands">The collection of delete node commands.</param>
        public OpcDeleteNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcDeleteNode> commands)
            : base(header, commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodesRequest"/> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="commands">The collection of delete node commands.</param>
        public OpcDeleteNodesRequest(IOpcServiceRequestHeader header, params OpcDeleteNode[] commands)
            : this(header, (IEnumerable<OpcDeleteNode>)commands)
        {
        }

        /// <summary>
        /// Commands are only wrapped when the stack request carries a node list; otherwise they
        /// stay as set by the base.
        /// </summary>
        internal OpcDeleteNodesRequest(DeleteNodesRequest request)
            : base(request)
        {
            var commands = request.NodesToDelete;
            if (commands != null)
                Commands = new OpcDeleteNodeCollection(commands);
        }

        /// <summary>
        /// Builds a stack request from its parts and routes it through the wrapping constructor.
        /// </summary>
        internal OpcDeleteNodesRequest(RequestHeader header, DeleteNodesItemCollection commands)
            : this(new DeleteNodesRequest() { RequestHeader = header, NodesToDelete = commands })
        {
        }

        /// <summary>
        /// The template carries no preset values; the nodes to delete come from the command
        /// collection.
        /// </summary>
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new DeleteNodesRequest();
        }

        /// <summary>
        /// Only a DeleteNodesResponse gets the typed wrapper; other replies fall back to the base
        /// class.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is DeleteNodesResponse deleteResponse)
            {
                return new OpcDeleteNodesResponse(deleteResponse);
            }

            return base.WrapResponse(response);
        }
    }
}
