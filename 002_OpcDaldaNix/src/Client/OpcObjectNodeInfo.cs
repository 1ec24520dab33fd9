/*
 * Object node info that adds nothing to its instance-node base; each internal constructor passes
 * its two arguments unchanged to the matching base constructor.
 */
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides information about a OPC UA server object.
    /// </summary>
    public class OpcObjectNodeInfo : OpcInstanceNodeInfo
    {
        /// <summary>
        /// Variant taking a browse node context.
        /// </summary>
        internal OpcObjectNodeInfo(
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
        internal OpcObjectNodeInfo(
            OpcNodeInfo other,
            OpcReferenceDescription referenceDescription)
            : base(
                other,
                referenceDescription)
        {
        }
    }
}
