using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the information about a node.
    /// </summary>
    public interface IOpcNodeInfo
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
        /// Gets the information about the parent node, or <c>null</c>.
        /// </summary>
        IOpcNodeInfo Parent { get; }

        /// <summary>
        /// Gets the symbolic name of the node.
        /// </summary>
        string SymbolicName { get; }

        /// <summary>
        /// Gets the attributes of the node that the current user may write.
        /// </summary>
        OpcAttributeWriteAccess UserWriteAccess { get; }

        /// <summary>
        /// Gets the attributes of the node that may be written.
        /// </summary>
        OpcAttributeWriteAccess WriteAccess { get; }

        /// <summary>
        /// Gets the value of the attribute specified.
        /// </summary>
        object AttributeValue(OpcAttribute attribute);

        /// <summary>
        /// Gets the value of the attribute specified as a value of the type <typeparamref name="T"/>.
        /// </summary>
        T AttributeValue<T>(OpcAttribute attribute);

        /// <summary>
        /// Gets the information about the child node whose browse name or display name is the name specified, or <c>null</c>.
        /// </summary>
        IOpcNodeInfo Child(string name);

        /// <summary>
        /// Gets the information about the child node of the name specified, or <c>null</c>.
        /// </summary>
        IOpcNodeInfo Child(OpcName name);

        /// <summary>
        /// Gets the information about the node at the path of names specified, or <c>null</c>.
        /// </summary>
        IOpcNodeInfo Child(OpcNamePath path);

        /// <summary>
        /// Gets the information about the child nodes.
        /// </summary>
        IEnumerable<IOpcNodeInfo> Children();

        /// <summary>
        /// Gets the references of the node.
        /// </summary>
        IEnumerable<OpcReference> References();
    }
}
