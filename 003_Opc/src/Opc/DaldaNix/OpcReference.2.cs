/*
 * The RetrieveNodes overloads wrap this reference as the single element of an OpcNodeReference
 * built for a node id or node info. The parameterless overload yields nothing.
 */
using System.Collections.Generic;
using Opc.DaldaNix;
using StatusCodes = Opc.Ua.StatusCodes;

namespace Opc.DaldaNix
{
    public partial class OpcReference : IOpcContainer<Opc.Ua.IReference>, IOpcContainer, IOpcNodeReferenceAware
    {
        private IEnumerable<OpcNodeReference> RetrieveNodes()
        {
            yield break;
        }

        private IEnumerable<OpcNodeReference> RetrieveNodes(OpcNodeId nodeId)
        {
            // Iterator bodies run lazily, so this null check fires on the first MoveNext, not when
            // the method is called.
            Guard.ThrowIfNullDeep(nodeId, "nodeId", false);
            yield return new OpcNodeReference(nodeId, new OpcReference[]
            {
                        this
            });
            yield break;
        }

        private IEnumerable<OpcNodeReference> RetrieveNodes(OpcNodeIdInfo node)
        {
            Guard.ThrowIfNullDeep(node, "node", false);
            yield return new OpcNodeReference(node, new OpcReference[]
            {
                        this
            });
            yield break;
        }
    }
}
