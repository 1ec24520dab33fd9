using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that provides references of nodes.
    /// </summary>
    public interface IOpcNodeReferenceAware
    {
        /// <summary>
        /// Gets the references that apply to every node.
        /// </summary>
        IEnumerable<OpcNodeReference> GetReferences();

        /// <summary>
        /// Gets the references of the node specified.
        /// </summary>
        IEnumerable<OpcNodeReference> GetReferences(IOpcNode node);

        /// <summary>
        /// Gets the references of the node of the identifier specified.
        /// </summary>
        IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId);
    }
}
