using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcNodeSet
    {
        #region Internal Methods

        /// <summary>
        /// Imports the nodes of the node set as node states. With <paramref name="useNonGenericNodeInstances"/>
        /// the objects and variables get the specific node classes of their type definitions (through the
        /// context's node state factory) rather than the generic ones.
        /// </summary>
        internal IEnumerable<NodeState> Import(ISystemContext context, bool useNonGenericNodeInstances)
        {
            context.ThrowIfNullOrEmpty(nameof(context));

            var nodes = new NodeStateCollection();
            this.exportedNodeSet.ImportRecursive(context, nodes, useNonGenericNodeInstances);
            return nodes;
        }

        #endregion
    }
}
