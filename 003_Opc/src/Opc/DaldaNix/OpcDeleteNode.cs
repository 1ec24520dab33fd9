using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an operation to delete an existing OPC server node.
    /// </summary>
    [DebuggerDisplay("Delete.Node: {NodeId}")]
    public class OpcDeleteNode :
        OpcNodeServiceCommand
    {
        /// <summary>
        /// Readonly; the deletion mode is fixed for the lifetime of the command.
        /// </summary>
        private readonly bool _includeTargetReferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNode"/>
        /// class, with the identifier of the node to delete.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node to
        /// delete.</param>
        public OpcDeleteNode(OpcNodeId nodeId) :
            this(nodeId, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNode"/>
        /// class, with the identifier of the node to delete and an indication
        /// of whether target references should be removed or not.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the node to
        /// delete.</param>
        /// <param name="includeTargetReferences"><c>true</c> if the server
        /// should remove references to the deleted node from other target
        /// nodes as well; <c>false</c> to specifically exclude removing any
        /// target references.</param>
        public OpcDeleteNode(OpcNodeId nodeId, bool includeTargetReferences) :
            base(nodeId)
        {
            _includeTargetReferences = includeTargetReferences;
        }

        // Public API:

        /// <summary>
        /// Gets a value indicating whether target references should be removed or not.
        /// </summary>
        public bool IncludeTargetReferences
        {
            get { return _includeTargetReferences; }
        }

        // Internal API:

        internal DeleteNodesItem CreateDeleteNodesItem(IOpcNamespaceResolver resolver)
        {
            DeleteNodesItem deleteNodesItem = new DeleteNodesItem();
            // The identifier is resolved against the resolver's namespaces first; a null node
            // identifier leaves the item's NodeId null.
            deleteNodesItem.NodeId = ((IOpcContainer<Opc.Ua.NodeId>)(this.NodeId?.Resolve(resolver)))?.Content;
            deleteNodesItem.DeleteTargetReferences = this.IncludeTargetReferences;
            return deleteNodesItem;
        }
    }
}
