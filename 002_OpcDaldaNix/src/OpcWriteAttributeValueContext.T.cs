using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides data for the <see cref="E:Opc.DaldaNix.Server.OpcServer.WriteNodeAttributeValue" /> event.
    /// </summary>
    public class OpcWriteAttributeValueContext<T> : OpcNodeContext<T>
        where T : IOpcNode
    {
        /// <summary>
        /// Constrained to IOpcNode so the base context always receives a node.
        /// </summary>
        internal OpcWriteAttributeValueContext(IOpcApplicationInstance instance, ISystemContext context, T node)
            : base(instance, context, node)
        {
        }
    }
}
