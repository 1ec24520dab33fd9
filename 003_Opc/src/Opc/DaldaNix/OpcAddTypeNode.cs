using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// This class represents the parameter of an add type (abstract class) operation.
    /// </summary>
    [DebuggerDisplay("Add.TypeNode: {Name} (Id = {NodeId})")]
    public abstract class OpcAddTypeNode : OpcAddNode {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddTypeNode"/> class.
        /// </summary>
        /// <param name="category">The node category.</param>
        /// <param name="superTypeId">The ID of the super type of this node type (see <see cref="OpcObjectTypes"/> -or- <see cref="OpcVariableTypes" />).</param>
        protected OpcAddTypeNode(
            OpcNodeCategory category,
            OpcNodeId superTypeId,
            OpcName name,
            OpcNodeId nodeId)
            : base(category, name, nodeId, superTypeId) {
        }

        /// <summary>
        /// Rebuilds a type node request from a wire item. The item's parent node ID becomes the
        /// super type, the same mapping SuperTypeId reads back.
        /// </summary>
        internal OpcAddTypeNode(AddNodesItem item)
            : base ((OpcNodeCategory)item.NodeClass
                  , (OpcName)item.BrowseName
                  , (OpcNodeId)item.RequestedNewNodeId
                  , (OpcNodeId)item.ParentNodeId) {

            // Attributes are applied only when the extension object body is NodeAttributes.
            // Otherwise the defaults from the base class stay in place.
            if(item.NodeAttributes?.Body is NodeAttributes _attributes) {
                SetAttributes(_attributes);
            }
        }

        /// <summary>
        /// Determines whether node type is 'abstract'.
        /// </summary>
        public abstract bool IsAbstract {
            get;
            set;
        }

        /// <summary>
        /// Gets the ID of the super type of this node type (see <see cref="OpcObjectTypes"/> -or- <see cref="OpcVariableTypes" />).
        /// </summary>
        public OpcNodeId SuperTypeId => ParentNodeId;

        /// <summary>
        /// A type always hangs below its super type through HasSubtype. This overrides whatever
        /// reference type the base class wrote into the item.
        /// </summary>
        internal override AddNodesItem ToServiceItem(IOpcNamespaceResolver namespaceResolver) {
            var result = base.ToServiceItem(namespaceResolver);
            result.ReferenceTypeId = ReferenceTypeIds.HasSubtype;

            return result;
        }
    }
}
