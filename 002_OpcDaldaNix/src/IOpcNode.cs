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
        new OpcNodeCategory Category { get; }

        /// <summary>
        /// Gets the description of the node.
        /// </summary>
        new OpcText Description { get; }

        /// <summary>
        /// Gets the display name of the node.
        /// </summary>
        new OpcText DisplayName { get; }

        /// <summary>
        /// Gets the identifier of the node.
        /// </summary>
        new OpcNodeId Id { get; }

        /// <summary>
        /// Gets the (browse) name of the node.
        /// </summary>
        new OpcName Name { get; }

        /// <summary>
        /// Gets the namespace of the node.
        /// </summary>
        OpcNamespace Namespace { get; }

        /// <summary>
        /// Gets the namespace index of the node's identifier.
        /// </summary>
        int NamespaceIndex { get; }

        /// <summary>
        /// Gets the parent node of the node, or <c>null</c>.
        /// </summary>
        new IOpcNode Parent { get; }

        /// <summary>
        /// Gets the symbolic name of the node.
        /// </summary>
        new string SymbolicName { get; }
    }
}
