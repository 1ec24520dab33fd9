/*
 * Both overloads give an empty sequence of node references. Because they are iterators, the
 * argument check only runs once enumeration starts.
 */
namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Represents a set of OPC UA node references.
    /// </summary>
    [DebuggerDisplay("References")]
    public class OpcNodeReferenceSet : IOpcNodeReferenceAware
    {
        internal IEnumerable<OpcNodeReference> EnumerateReferences(OpcNode node)
        {
            // A null node throws only when the caller first enumerates the result, not when the
            // method is called.
            Guard.ThrowIfNullDeep(node, "node", false);
            yield break;
        }

        internal IEnumerable<OpcNodeReference> EnumerateReferences(OpcNodeId nodeId)
        {
            Guard.ThrowIfNullDeep(nodeId, "nodeId", false);
            yield break;
        }
    }
}
