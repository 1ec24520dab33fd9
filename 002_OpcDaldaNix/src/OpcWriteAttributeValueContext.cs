using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides data for the <see cref="E:Opc.DaldaNix.Server.OpcServer.WriteNodeAttributeValue" /> event.
    /// </summary>
    public class OpcWriteAttributeValueContext : OpcWriteAttributeValueContext<OpcNode>
    {
        /// <summary>
        /// Internal, so only the server side creates these contexts for the attribute write event.
        /// </summary>
        internal OpcWriteAttributeValueContext(IOpcApplicationInstance instance, ISystemContext context, OpcNode node)
            : base(instance, context, node)
        {
        }
    }
}
