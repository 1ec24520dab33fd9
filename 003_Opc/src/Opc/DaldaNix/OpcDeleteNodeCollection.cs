using System.Collections.Generic;
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of server delete node operations.
    /// </summary>
    public class OpcDeleteNodeCollection : Collection<OpcDeleteNode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeCollection"/> class,
        /// which is empty.
        /// </summary>
        public OpcDeleteNodeCollection()
        {
        }

        // Internal API:

        internal OpcDeleteNodeCollection(DeleteNodesItemCollection deleteNodesItems) :
            this()
        {
            // Internal conversion of stack items back into commands; a null collection is
            // rejected.
            Guard.ThrowIfNullDeep(deleteNodesItems, "list", false);

            IEnumerator<DeleteNodesItem> deleteNodesEnum = deleteNodesItems.GetEnumerator();
            while (deleteNodesEnum.MoveNext())
            {
                DeleteNodesItem deleteNodesItem = deleteNodesEnum.Current;
                // Each stack item becomes one command, keeping its order and its target reference
                // flag.
                OpcDeleteNode deleteNode = new OpcDeleteNode(deleteNodesItem.NodeId, deleteNodesItem.DeleteTargetReferences);
                this.Add(deleteNode);
            }
        }
    }
}
