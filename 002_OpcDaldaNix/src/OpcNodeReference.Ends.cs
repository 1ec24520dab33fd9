using System.Linq;

namespace Opc.DaldaNix
{
    public partial class OpcNodeReference
    {
        #region Internal Properties

        /// <summary>
        /// Gets the node the references start at.
        /// </summary>
        internal IOpcNode Source => this.Node;

        /// <summary>
        /// Gets the identifier of the node the references start at.
        /// </summary>
        internal OpcNodeId SourceId => this.NodeId;

        /// <summary>
        /// Gets the node the first reference points to.
        /// </summary>
        internal IOpcNode Target => this.References.FirstOrDefault()?.TargetNode;

        /// <summary>
        /// Gets the identifier of the node the first reference points to.
        /// </summary>
        internal OpcNodeId TargetId => this.References.FirstOrDefault()?.TargetNodeId;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the references in the opposite direction: each target gets a reference of the same type back to the source.
        /// </summary>
        internal OpcNodeReference GetOppositeReference()
        {
            var reference = this.References.FirstOrDefault();
            if (reference == null)
                return this;

            var direction = reference.Direction == OpcReferenceDirection.ParentToChild
                ? OpcReferenceDirection.ChildToParent
                : OpcReferenceDirection.ParentToChild;

            var opposite = this.Node != null
                ? new OpcReference(this.Node, direction, reference.TypeId)
                : new OpcReference(this.NodeId, direction, reference.TypeId);

            return reference.TargetNode != null
                ? new OpcNodeReference(reference.TargetNode, opposite)
                : new OpcNodeReference(reference.TargetNodeId, opposite);
        }

        #endregion
    }
}
