using System;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA command item composing a node that should be deleted.
    /// </summary>
    [DebuggerDisplay("Delete.Node: {NodeId}")]
    public class OpcDeleteNode
        : OpcNodeServiceCommand
    {
        private readonly bool includeTargetReferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNode"/> class using it's name
        /// and reference between nodes to delete.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to delete.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> cannot be <c>null</c>.
        /// </exception>
        public OpcDeleteNode(OpcNodeId nodeId)
            : this(nodeId, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNode"/> class using it's name
        /// and reference between nodes to delete and if the reference should be included to the target.
        /// </summary>
        /// <param name="nodeId">The identifier of the node to delete.</param>
        /// <param name="includeTargetReferences">Include the references to the target nodes if true otherwise not.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeId"/> cannot be <c>null</c>.
        /// </exception>
        public OpcDeleteNode(OpcNodeId nodeId, bool includeTargetReferences)
            : base(nodeId)
        {
            // The single-argument constructor passes true, so by default references pointing at
            // the deleted node are removed too.
            this.includeTargetReferences = includeTargetReferences;
        }

        /// <summary>
        /// Gets if references to target nodes should be deleted and included in the command.
        /// </summary>
        public bool IncludeTargetReferences
        {
            get { return includeTargetReferences; }
        }

        /// <summary>
        /// Converts the node to delete to an internal OPC UA structure.
        /// </summary>
        /// <returns>The internal node to delete.</returns>
        internal Opc.Ua.DeleteNodesItem ToDeleteNodesItem(IOpcNamespaceResolver resolver)
        {
            var result = new Opc.Ua.DeleteNodesItem();
            var nodeId = NodeId;
            // Resolving through the namespace resolver turns the identifier into a stack NodeId. A
            // null NodeId is passed through as null instead of failing.
            result.NodeId = (object)nodeId == null
                ? null
                : ContainerUnwrapper.Unwrap((IOpcContainer<Opc.Ua.NodeId>)nodeId.Resolve(resolver))?.Content;
            result.DeleteTargetReferences = IncludeTargetReferences;
            return result;
        }
    }
}
