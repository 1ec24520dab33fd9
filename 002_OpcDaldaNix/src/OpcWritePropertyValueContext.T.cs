/*
 * Narrows the variable write context so that its node must be an OpcPropertyNode or a subtype of
 * it.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides data for the <see cref="E:Opc.DaldaNix.Server.OpcServer.WritePropertyValue" /> event.
    /// </summary>
    public class OpcWritePropertyValueContext<T> : OpcWriteVariableValueContext<T>
        where T : OpcPropertyNode
    {
        /// <summary>
        /// Hands all four arguments to the base unchanged.
        /// </summary>
        internal OpcWritePropertyValueContext(IOpcApplicationInstance instance, ISystemContext context, T node, NumericRange range)
            : base(instance, context, node, range)
        {
        }
    }
}
