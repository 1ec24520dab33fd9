namespace Opc.DaldaNix.Services
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service call to write node attributes.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcWriteNodesRequest
        : OpcServiceRequest<OpcWriteNode, OpcWriteNodeCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcWriteNodesRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcWriteNodesRequest(IEnumerable<OpcWriteNode> commands)
            : this(new OpcServiceRequestHeader(), commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcWriteNodesRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcWriteNodesRequest(params OpcWriteNode[] commands)
            : this((IEnumerable<OpcWriteNode>)commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcWriteNodesRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        public OpcWriteNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcWriteNode> commands)
            : base(header, commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcWriteNodesRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        public OpcWriteNodesRequest(IOpcServiceRequestHeader header, params OpcWriteNode[] commands)
            : this(header, (IEnumerable<OpcWriteNode>)commands)
        { }

        internal OpcWriteNodesRequest(WriteRequest request)
            : base(request)
        {
            // A request without values to write leaves Commands as the base class created them.
            var commands = request.NodesToWrite;
            if (commands != null)
            {
                this.Commands = new OpcWriteNodeCollection(commands);
            }
        }

        /// <summary>
        /// Builds a stack write request from raw parts and reuses the conversion constructor above.
        /// </summary>
        internal OpcWriteNodesRequest(RequestHeader requestHeader, WriteValueCollection valuesToWrite)
            : this(new WriteRequest()
            {
                RequestHeader = requestHeader,
                NodesToWrite = valuesToWrite
            })
        { }

        private protected override IServiceRequest CreateContentTemplate()
        {
            return new WriteRequest();
        }

        /// <summary>
        /// Write results are not paired with their commands here, unlike translated paths.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is WriteResponse concreteResponse)
            {
                return new OpcWriteNodesResponse(concreteResponse);
            }

            return base.WrapResponse(response);
        }
    }
}
