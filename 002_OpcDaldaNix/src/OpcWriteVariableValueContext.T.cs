/*
 * Adds the numeric range given with a variable value write to the node and contexts that the base
 * stores.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides data for the <see cref="E:Opc.DaldaNix.Server.OpcServer.WriteVariableValue" /> event.
    /// </summary>
    public class OpcWriteVariableValueContext<T> : OpcWriteAttributeValueContext<T>
        where T : OpcVariableNode
    {
        /// <summary>
        /// Readonly, so the range stays the one passed at construction for the whole life of the
        /// context.
        /// </summary>
        private readonly NumericRange _range;

        internal OpcWriteVariableValueContext(IOpcApplicationInstance instance, ISystemContext context, T node, NumericRange range)
            : base(instance, context, node)
        {
            // Stored as given, with no check against the node's array dimensions.
            _range = range;
        }

        /// <summary>
        ///     Gets the range.
        /// </summary>
        [CLSCompliant(false)]
        public NumericRange Range
        {
            get { return _range; }
        }
    }
}
