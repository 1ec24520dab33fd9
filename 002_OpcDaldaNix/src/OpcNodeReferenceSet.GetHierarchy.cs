/*
 * Hierarchy lookups for a reference set: both overloads check their argument, then yield an empty
 * sequence. The argument check only fires once enumeration starts, not when the method is called.
 */
using Opc.Ua;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("References")]
    public partial class OpcNodeReferenceSet : IOpcNodeReferenceAware
    {
        IEnumerable<OpcNodeReference> GetHierarchy(OpcNodeId nodeId)
        {
            ArgumentGuard.IsNotNull(nodeId, nameof(nodeId), false);

            yield break;
        }

        IEnumerable<OpcNodeReference> GetHierarchy(IOpcNode node)
        {
            ArgumentGuard.IsNotNull(node, nameof(node), false);

            yield break;
        }
    }
}
