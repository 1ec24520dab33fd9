using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents the context of a file object on an OPC server.
    /// </summary>
    public class OpcFileNodeContext : OpcNodeAccessContext
    {
        /// <summary>
        /// Internal, so file contexts are built only by library code that already holds a client
        /// and node id.
        /// </summary>
        internal OpcFileNodeContext(OpcClient client, OpcNodeId nodeId)
            : base(client, nodeId)
        {
        }
    }
}
