/*
 * Pairs a client with a file node's ID; OpcFileStream builds one to open that file.
 */
namespace Opc.DaldaNix.Client
{
    public class OpcFileNodeContext : OpcNodeAccessContext
    {
        /// <summary>
        /// Internal, so only this library creates it; the base rejects a null client or node ID.
        /// </summary>
        internal OpcFileNodeContext(OpcClient client, OpcNodeId fileNodeId) : base(client, fileNodeId)
        {
        }
    }
}
