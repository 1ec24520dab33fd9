/*
 * Part of OpcNodeReference's hierarchy support. The parameterless form yields only this reference.
 * The forms taking a node id or a node check the argument, then yield nothing. Since these are
 * iterators, the checks run on first MoveNext, not at the call.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public partial class OpcNodeReference : IOpcNodeReferenceAware
    {
        IEnumerable<OpcNodeReference> GetHierarchy()
        {
            yield return this;
        }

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
