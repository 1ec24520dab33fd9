using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the value of an attribute of a node.
    /// </summary>
    public interface IOpcNodeAttribute : IOpcNodeDescriptor
    {
        /// <summary>
        /// Gets the attribute.
        /// </summary>
        OpcAttribute Attribute { get; }

        /// <summary>
        /// Gets the identifier of the node.
        /// </summary>
        OpcNodeId NodeId { get; }
    }
}
