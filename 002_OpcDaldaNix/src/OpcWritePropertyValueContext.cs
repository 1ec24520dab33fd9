/*
 * Fixes the generic property write context to OpcPropertyNode itself, and adds no members of its
 * own.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides data for the <see cref="E:Opc.DaldaNix.Server.OpcServer.WriteVariableValue" /> event.
    /// </summary>
    public class OpcWritePropertyValueContext : OpcWritePropertyValueContext<OpcPropertyNode>
    {
        /// <summary>
        /// Hands all four arguments to the generic base unchanged.
        /// </summary>
        internal OpcWritePropertyValueContext(IOpcApplicationInstance instance, ISystemContext context, OpcPropertyNode node, NumericRange range)
            : base(instance, context, node, range)
        {
        }
    }
}
