using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node of the address space of a server.
    /// </summary>
    public interface IOpcNode : IOpcNodeInfo
    {
        /// <summary>
        /// Gets the category of the node.
        /// </summary>
        OpcNodeCategory Category { get; }

        /// <summary>
        /// Gets the description of the node.
        /// </summary>
        OpcText Description { get; }

        /// <summary>
        /// Gets the display name of the node.
        /// </summary>
        OpcText DisplayName { get; }

        /// <summary>
        /// Gets the identifier of the node.
        /// </summary>
        OpcNodeId Id { get; }

        /// <summary>
        /// Gets the (browse) name of the node.
        /// </summary>
        OpcName Name { get; }

        /// <summary>
        /// Gets the namespace of the node.
        /// </summary>
        OpcNamespace Namespace { get; }

        /// <summary>
        /// Gets the parent node of the node, or <c>null</c>.
        /// </summary>
        IOpcNode Parent { get; }

        /// <summary>
        /// Gets the symbolic name of the node.
        /// </summary>
        string SymbolicName { get; }
    }
}
