/*
 * Subclass of OpcInstanceNodeInfo whose two internal constructors pass their arguments unchanged
 * to the base and add no state or behaviour of their own.
 */
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents information about an OPC object node.
    /// </summary>
    public class OpcObjectNodeInfo : OpcInstanceNodeInfo
    {
        /// <summary>
        /// Being internal, both constructors let only code in this assembly create instances.
        /// </summary>
        internal OpcObjectNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
            : base(context, description)
        {
        }

        internal OpcObjectNodeInfo(OpcNodeInfo reference, OpcReferenceDescription description)
            : base(reference, description)
        {
        }
    }
}
