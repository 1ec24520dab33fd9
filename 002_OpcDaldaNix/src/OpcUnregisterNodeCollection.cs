/*
 * Ordered list of unregister-node commands; the internal constructor builds one command per SDK
 * NodeId and keeps the input order.
 */
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    public class OpcUnregisterNodeCollection : Collection<OpcUnregisterNode>
    {
        public OpcUnregisterNodeCollection()
        {
        }

        internal OpcUnregisterNodeCollection(Opc.Ua.NodeIdCollection nodeIds)
        {
            ArgumentValidator.AssertArgument(nodeIds, nameof(nodeIds));

            foreach (var nodeId in nodeIds)
            {
                // Each SDK id is converted to OpcNodeId by cast.
                var updateNode = new OpcUnregisterNode((OpcNodeId)nodeId);
                this.Add(updateNode);
            }
        }
    }
}
