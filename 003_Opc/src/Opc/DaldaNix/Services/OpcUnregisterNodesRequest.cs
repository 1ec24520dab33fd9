namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service call to unregister nodes.
    /// </summary>
    public class OpcUnregisterNodesRequest
        : OpcServiceRequest<OpcUnregisterNode, OpcUnregisterNodeCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUnregisterNodesRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcUnregisterNodesRequest(IEnumerable<OpcUnregisterNode> commands)
            : this(new OpcServiceRequestHeader(), commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUnregisterNodesRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcUnregisterNodesRequest(params OpcUnregisterNode[] commands)
            : this((IEnumerable<OpcUnregisterNode>)commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUnregisterNodesRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        public OpcUnregisterNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcUnregisterNode> commands)
            : base(header, commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUnregisterNodesRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        public OpcUnregisterNodesRequest(IOpcServiceRequestHeader header, params OpcUnregisterNode[] commands)
            : this(header, (IEnumerable<OpcUnregisterNode>)commands)
        { }

        internal OpcUnregisterNodesRequest(UnregisterNodesRequest request)
            : base(request)
        {
            // When the request has no node list, Commands stays as the base class set it.
            var commands = request.NodesToUnregister;
            if (commands != null)
            {
                this.Commands = new OpcUnregisterNodeCollection(commands);
            }
        }

        /// <summary>
        /// Wraps the raw header and node list in a stack request so the same conversion path runs
        /// as for received requests.
        /// </summary>
        internal OpcUnregisterNodesRequest(RequestHeader requestHeader, NodeIdCollection nodesToUnregister)
            : this(new UnregisterNodesRequest()
            {
                RequestHeader = requestHeader,
                NodesToUnregister = nodesToUnregister
            })
        { }

        private protected override IServiceRequest CreateContentTemplate()
        {
            return new UnregisterNodesRequest();
        }

        /// <summary>
        /// Unregister responses carry no per-node results, so there is nothing to pair with the
        /// commands.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is UnregisterNodesResponse concreteResponse)
            {
                return new OpcUnregisterNodesResponse(concreteResponse);
            }

            return base.WrapResponse(response);
        }
    }
}
