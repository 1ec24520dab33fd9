using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a bidirectional reference that points to the target node 
    /// identified by the target address.
    /// </summary>
    /// <remarks>
    /// References are one-directional, but for convenience it is also possible 
    /// to specify a reverse reference that must be contained in the other direction.
    /// </remarks>
    public partial class OpcBidirectionalReference : IOpcNodeReferenceAware
    {
        #region Fields

        /// <summary>
        /// Only one of targetNodeId and target is set, depending on which constructor ran;
        /// TargetNodeId falls back to the node's Id.
        /// </summary>
        private readonly OpcNodeId  targetNodeId;
        private readonly IOpcNode target;
        private readonly OpcNodeId  typeId;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBidirectionalReference"/> class.
        /// </summary>
        /// <param name="targetNode">
        /// The target <see cref="IOpcNode"/> of the reference.
        /// </param>
        /// <param name="type">
        /// A <see cref="OpcReferenceType"/> identifies the type of the reference.
        /// </param>
        public OpcBidirectionalReference(IOpcNode targetNode, OpcReferenceType type)
            : this(targetNode, OpcReferenceTypes.GetNodeId(type))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBidirectionalReference"/> class.
        /// </summary>
        /// <param name="targetNode">
        /// The target <see cref="IOpcNode"/> of the reference.
        /// </param>
        /// <param name="typeId">
        /// A <see cref="OpcNodeId"/> identifies the type of the reference.
        /// </param>
        public OpcBidirectionalReference(IOpcNode targetNode, OpcNodeId typeId)
        {
            ArgumentValidator.AssertNotNull(targetNode, nameof(targetNode), false);
            ArgumentValidator.AssertNotNull(typeId,     nameof(typeId), false);

            this.target = targetNode;
            this.typeId = typeId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBidirectionalReference"/> class.
        /// </summary>
        /// <param name="targetNodeId">
        /// A <see cref="OpcNodeId"/> identifies the node containing the relevant reference.
        /// </param>
        /// <param name="type">
        /// A <see cref="OpcReferenceType"/> identifies the type of the reference.
        /// </param>
        public OpcBidirectionalReference(OpcNodeId targetNodeId, OpcReferenceType type)
            : this(targetNodeId, OpcReferenceTypes.GetNodeId(type))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBidirectionalReference"/> class.
        /// </summary>
        /// <param name="targetNodeId">
        /// A <see cref="OpcNodeId"/> identifies the node containing the relevant reference.
        /// </param>
        /// <param name="typeId">
        /// A <see cref="OpcNodeId"/> identifies the type of the reference.
        /// </param>
        public OpcBidirectionalReference(OpcNodeId targetNodeId, OpcNodeId typeId)
        {
            ArgumentValidator.AssertNotNull(targetNodeId, nameof(targetNodeId), false);
            ArgumentValidator.AssertNotNull(typeId, nameof(typeId), false);

            this.targetNodeId = targetNodeId;
            this.typeId = typeId;
        }

        /// <summary>
        /// Gets the target node to which this references points.
        /// </summary>
        /// <value>
        /// A <see cref="IOpcNode"/> containing the target node.
        /// </value>
        public IOpcNode TargetNode => this.target;

        /// <summary>
        /// Gets the id of the target node to which this references points.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> identifies the target node.
        /// </value>
        public OpcNodeId TargetNodeId => this.targetNodeId ?? this.TargetNode?.Id;

        /// <summary>
        /// Gets the <see cref="OpcReferenceType"/> that identifies the type of 
        /// this reference.
        /// </summary>
        /// <value>
        /// A <see cref="OpcReferenceType"/> identifies the type of this reference.
        /// </value>
        public OpcReferenceType? Type
            => OpcReferenceTypes.GetReferenceType(this.TypeId);

        /// <summary>
        /// Gets the node id of the <see cref="OpcReferenceType"/> that identifies 
        /// the type of this reference.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> identifies the type of this reference.
        /// </value>
        public OpcNodeId TypeId => this.typeId;

        #region Object Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string DirectionDebugInfo
        {
            get
            {
                return "~<->";
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string TargetDebugInfo
            => "\"" + this.TargetNodeId.ToString(OpcNodeIdFormat.Foundation) + "\"";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string TypeDebugInfo
        {
            get
            {
                var referenceType = this.Type;

                if (referenceType != null)
                {
                    return Enum.GetName(typeof(OpcReferenceType), referenceType.Value);
                }

                return "\"" + this.TypeId.ToString(OpcNodeIdFormat.Foundation) + "\"";
            }
        }

        #endregion

        #region IOpcNodeReferenceAware Members

        /// <summary>
        /// Gets an enumerator to access the references.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> to access the references.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences()
        {
            // Without a source node no pair can be formed, so this yields nothing.
            yield break;
        }

        /// <summary>
        /// Gets an enumerator to access the references with a reference to 
        /// the source node.
        /// </summary>
        /// <param name="node">
        /// An <see cref="IOpcNode"/> that provides a reference to the source node.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> to access the references.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(IOpcNode node)
        {
            var primary = this;

            // Yields the forward reference first and then the inverse one that points back at the
            // source.
            yield return new OpcNodeReference(node, new OpcReference(primary.TargetNodeId, OpcReferenceDirection.ParentToChild, this.TypeId));

            yield return new OpcNodeReference(primary.TargetNodeId, new OpcReference(node, OpcReferenceDirection.ChildToParent, primary.TypeId));
        }

        /// <summary>
        /// Gets an enumerator to access the references with a reference to 
        /// the source node.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> that identifies the source node.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> to access the references.
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId)
        {
            var primary = this;

            yield return new OpcNodeReference(nodeId, new OpcReference(primary.TargetNodeId, OpcReferenceDirection.ParentToChild, this.TypeId));

            // The inverse reference points back at the given source node id.
            yield return new OpcNodeReference(primary.TargetNodeId, new OpcReference(nodeId, OpcReferenceDirection.ChildToParent, primary.TypeId));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // The output takes the form Type{~<->}"target", for example
            // HasComponent{~<->}"ns=2;s=X".
            return this.TypeDebugInfo + "{" + this.DirectionDebugInfo + "}" + this.TargetDebugInfo;
        }

        #endregion
    }
}
