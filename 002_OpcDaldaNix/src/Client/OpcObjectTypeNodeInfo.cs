/*
 * Object type node info that adds nothing to its type-node base; each internal constructor passes
 * its two arguments unchanged to the matching base constructor.
 */
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides information about a OPC UA server object type.
    /// </summary>
    public class OpcObjectTypeNodeInfo : OpcTypeNodeInfo
    {
        /// <summary>
        /// Variant taking a browse node context.
        /// </summary>
        internal OpcObjectTypeNodeInfo(
            OpcBrowseNodeContext context,
            OpcReferenceDescription referenceDescription)
            : base(
                context,
                referenceDescription)
        {
        }

        /// <summary>
        /// Variant taking an existing node info instead of a context.
        /// </summary>
        internal OpcObjectTypeNodeInfo(
            OpcNodeInfo other,
            OpcReferenceDescription referenceDescription)
            : base(
                other,
                referenceDescription)
        {
        }
    }
}
