using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the reference of a node to a target.
    /// </summary>
    [DebuggerDisplay("{DirectionDebugInfo} {TypeDebugInfo}-Reference {TargetDebugInfo}")]
    public partial class OpcReference : IOpcContainer<IReference>, IOpcNodeReferenceAware
    {
        #region Fields

        private readonly IReference content;

        #endregion
                
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNode">
        /// The target node.
        /// </param>
        /// <param name="direction">
        /// The direction of the reference.
        /// </param>
        /// <param name="type">
        /// The type of the reference.
        /// </param>
        public OpcReference(IOpcNode targetNode, OpcReferenceDirection direction, OpcReferenceType type) : this(targetNode, direction, OpcReferenceTypes.GetNodeId(type))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNode">
        /// The target node.
        /// </param>
        /// <param name="direction">
        /// The direction of the reference.
        /// </param>
        /// <param name="typeId">
        /// The node id of the type of the reference.
        /// </param>
        public OpcReference(IOpcNode targetNode, OpcReferenceDirection direction, OpcNodeId typeId)
        {
            Guard.ThrowIfNullDeep(targetNode, nameof(targetNode), false);
            Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);

            // ChildToParent is stored as IsInverse set to true, and Direction maps it back. A type
            // id that is not a NodeId container stores a null type.
            this.content = new NodeStateReference((typeId as IOpcContainer<NodeId>)?.Content, direction == OpcReferenceDirection.ChildToParent, NodeExtensions.ToNodeState(targetNode));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNodeId">
        /// The node id of the target node.
        /// </param>
        /// <param name="direction">
        /// The direction of the reference.
        /// </param>
        /// <param name="type">
        /// The type of the reference.
        /// </param>
        public OpcReference(OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcReferenceType type) : this(targetNodeId, direction, OpcReferenceTypes.GetNodeId(type))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNodeId">
        /// The node id of the target node.
        /// </param>
        /// <param name="direction">
        /// The direction of the reference.
        /// </param>
        /// <param name="typeId">
        /// The node id of the type of the reference.
        /// </param>
        public OpcReference(OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcNodeId typeId)
        {
            Guard.ThrowIfNullDeep(targetNodeId, nameof(targetNodeId), false);
            Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);

            // The target is stored by id only, with no node state attached.
            this.content = new NodeStateReference((typeId as IOpcContainer<NodeId>)?.Content, direction == OpcReferenceDirection.ChildToParent, (ExpandedNodeId)(targetNodeId as IOpcContainer<NodeId>)?.Content);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="content">
        /// The native node <see cref="IReference"/> to wrap.
        /// </param>
        internal OpcReference(IReference content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying node.
        /// </summary>
        /// <value>
        /// The underlying node.
        /// </value>
        IReference IOpcContainer<IReference>.Content => this.content;

        /// <summary>
        /// Gets the underlying node.
        /// </summary>
        /// <value>
        /// The underlying node.
        /// </value>
        Object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the reference direction.
        /// </summary>
        /// <value>
        /// An <see cref="OpcReferenceDirection"/> containing the direction of the reference.
        /// </value>
        public OpcReferenceDirection Direction
        {
            get
            {
                // Inverse references read back as ChildToParent; all other references read back as
                // ParentToChild.
                if (this.content.IsInverse)
                {
                    return OpcReferenceDirection.ChildToParent;
                }

                return OpcReferenceDirection.ParentToChild;
            }
        }

        /// <summary>
        /// Gets the target node of the reference.
        /// </summary>
        /// <value>
        /// An <see cref="IOpcNode"/> containing the target node of the reference.
        /// </value>
        public IOpcNode TargetNode => this.content is NodeStateReference reference ? NodeExtensions.ToOpcNode(reference.Target) : null;

        /// <summary>
        /// Gets the node id of the target node of the reference.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> containing the id of the target node of the reference.
        /// </value>
        public OpcNodeId TargetNodeId => this.content.TargetId;

        /// <summary>
        /// Gets the type of the reference.
        /// </summary>
        /// <value>
        /// An <see cref="OpcReferenceType"/> containing the type of the reference.
        /// </value>
        public OpcReferenceType? Type => OpcReferenceTypes.GetReferenceType(this.TypeId);

        /// <summary>
        /// Gets the node id of the type of the reference.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> containing the id of the type of the reference.
        /// </value>
        public OpcNodeId TypeId => this.content.ReferenceTypeId;

        #endregion

        #region Collections

        /// <summary>
        /// Gets an enumerable list of all references of this reference and in all the address
        ///     space recursively.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> of <see cref="OpcNodeReference"/> for all references of
        ///     this reference.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences()
        {
            return new AllReferencesEnumerator(-2);
        }

        /// <summary>
        /// Gets an enumerable list of references for references of this reference in the specified node.
        /// </summary>
        /// <param name="node">
        /// The node to lookup.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> of <see cref="OpcNodeReference"/> for references of this reference in the
        ///     specified node.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(IOpcNode node)
        {
            return new NodeReferencesEnumerator(-2){f = this, e = node};
        }

        /// <summary>
        /// Gets an enumerable list of references for references of this reference being associated with
        ///     specified node id.
        /// </summary>
        /// <param name="nodeId">
        /// The node id of the node to lookup.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> of <see cref="OpcNodeReference"/> for references of this reference being associated
        ///     with specified node id.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId)
        {
            return new NodeIdReferencesEnumerator(-2){f = this, e = nodeId};
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override String ToString()
        {
            // The order here is type, direction, target, which differs from the DebuggerDisplay
            // order of direction, type, target.
            return this.TypeDebugInfo + "-Reference " + this.DirectionDebugInfo + " " + this.TargetDebugInfo;
        }

        #endregion

        #region Internal/private properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal String DirectionDebugInfo => this.Direction == OpcReferenceDirection.ParentToChild ? "to" : "from";

        /// <summary>
        /// Hidden from the debugger view because DebuggerDisplay already composes these values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal String TargetDebugInfo => "'" + this.TargetNodeId.ToString(OpcNodeIdFormat.Foundation) + "'";

        /// <summary>
        /// Known reference types show their enum name; any other type shows its quoted node id.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal String TypeDebugInfo => this.Type.HasValue ? Enum.GetName(typeof(OpcReferenceType), this.Type.Value) : "'" + this.TypeId.ToString(OpcNodeIdFormat.Foundation) + "'";

        #endregion
    }
}
