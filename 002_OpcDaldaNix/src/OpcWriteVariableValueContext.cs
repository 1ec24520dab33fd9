/*
 * Fixes the generic variable write context to OpcVariableNode, and adds no members of its own.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides data for the <see cref="E:Opc.DaldaNix.Server.OpcServer.WriteVariableValue" /> event.
    /// </summary>
    public class OpcWriteVariableValueContext : OpcWriteVariableValueContext<OpcVariableNode>
    {
        /// <summary>
        /// Hands the node and range straight to the generic base.
        /// </summary>
        internal OpcWriteVariableValueContext(IOpcApplicationInstance instance, ISystemContext context, OpcVariableNode node, NumericRange range)
            : base(instance, context, node, range)
        {
        }
    }
}
