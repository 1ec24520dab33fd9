using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents information about an OPC object type node.
    /// </summary>
    public class OpcObjectTypeNodeInfo : OpcTypeNodeInfo
    {
        /// <summary>
        /// Created only inside the library from a browse context.
        /// </summary>
        internal OpcObjectTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
            : base(context, description)
        {
        }

        /// <summary>
        /// Created from a node that is already known plus a reference description.
        /// </summary>
        internal OpcObjectTypeNodeInfo(OpcNodeInfo reference, OpcReferenceDescription description)
            : base(reference, description)
        {
        }
    }
}
