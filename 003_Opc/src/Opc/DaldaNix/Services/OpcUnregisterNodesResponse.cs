namespace Opc.DaldaNix.Services
{
    using System;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service response for the OPC service call to
    ///   unregister nodes.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcUnregisterNodesResponse
        : OpcServiceResponse
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUnregisterNodesResponse"/> class.
        /// </summary>
        /// <param name="header">The response header.</param>
        public OpcUnregisterNodesResponse(IOpcServiceResponseHeader header)
            : base(header)
        { }

        /// <summary>
        /// Only the header is taken from the stack response; unregistering returns no results or
        /// diagnostics.
        /// </summary>
        internal OpcUnregisterNodesResponse(UnregisterNodesResponse response)
            : base(response)
        {
        }

        internal OpcUnregisterNodesResponse(ResponseHeader responseHeader)
            : this(new UnregisterNodesResponse()
            {
                ResponseHeader = responseHeader
            })
        { }

        /// <summary>
        /// A header that is not the concrete header type yields a null stack header here.
        /// </summary>
        private protected override IServiceResponse CreateContent()
        {
            return new UnregisterNodesResponse()
            {
                ResponseHeader = ContainerExtensions.GetContent<ResponseHeader>(this.Header as OpcServiceResponseHeader)
            };
        }
    }
}
