/*
 * Hierarchy support for a single reference. With no argument it yields nothing. Given a node id or
 * a node, it yields one new OpcNodeReference that pairs that target with a one-element array
 * holding this reference, created again on each enumeration.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public partial class OpcReference : IOpcContainer<Opc.Ua.IReference>, IOpcContainer, IOpcNodeReferenceAware
    {
        IEnumerable<OpcNodeReference> GetHierarchy()
        {
            yield break;
        }

        IEnumerable<OpcNodeReference> GetHierarchy(OpcNodeId nodeId)
        {
            ArgumentGuard.IsNotNull(nodeId, nameof(nodeId), false);

            yield return new OpcNodeReference(nodeId, new OpcReference[] { this });
        }

        IEnumerable<OpcNodeReference> GetHierarchy(IOpcNode node)
        {
            ArgumentGuard.IsNotNull(node, nameof(node), false);

            yield return new OpcNodeReference(node, new OpcReference[] { this });
        }
    }
}
