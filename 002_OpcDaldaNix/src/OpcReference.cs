#region Using Directives

using Opc.Ua;

using System;
using System.Diagnostics;
using System.Collections.Generic;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a reference on an OPC UA node.
    /// </summary>
    public partial class OpcReference : IOpcContainer<IReference>, IOpcNodeReferenceAware
    {
        #region Private Fields

        /// <summary>
        /// Either a NodeStateReference built here or a reference passed in from the stack;
        /// TargetNode only works with the first kind.
        /// </summary>
        private readonly IReference m_content;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNode">The target node.</param>
        /// <param name="direction">The direction of the reference, either parent-to-child or child-to-parent.</param>
        /// <param name="type">The type of reference.</param>
        public OpcReference(IOpcNode targetNode, OpcReferenceDirection direction, OpcReferenceType type)
            : this(targetNode, direction, OpcReferenceTypes.GetNodeId(type))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNode">The target node.</param>
        /// <param name="direction">The direction of the reference, either parent-to-child or child-to-parent.</param>
        /// <param name="typeId">The type of reference.</param>
        public OpcReference(IOpcNode targetNode, OpcReferenceDirection direction, OpcNodeId typeId)
        {
            ArgumentValidator.NotNull(targetNode, nameof(targetNode), false);
            ArgumentValidator.NotNull(typeId, nameof(typeId), false);

            // A reference type ID that cannot be found as a container gives a null type.
            // ChildToParent becomes an inverse reference.
            m_content = new NodeStateReference(
                ContainerLookup.Find<IOpcContainer<NodeId>>(typeId)?.Content,
                direction == OpcReferenceDirection.ChildToParent,
                NodeStateBinder.ToNodeState(targetNode));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNodeId">The target node ID.</param>
        /// <param name="direction">The direction of the reference, either parent-to-child or child-to-parent.</param>
        /// <param name="type">The type of reference.</param>
        public OpcReference(OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcReferenceType type)
            : this(targetNodeId, direction, OpcReferenceTypes.GetNodeId(type))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference"/> class.
        /// </summary>
        /// <param name="targetNodeId">The target node ID.</param>
        /// <param name="direction">The direction of the reference, either parent-to-child or child-to-parent.</param>
        /// <param name="typeId">The type of reference.</param>
        public OpcReference(OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcNodeId typeId)
        {
            ArgumentValidator.NotNull(targetNodeId, nameof(targetNodeId), false);
            ArgumentValidator.NotNull(typeId, nameof(typeId), false);

            // Keeps only the target's ID, so TargetNode returns whatever NodeStateBinder gives
            // back for a reference without a target node state.
            m_content = new NodeStateReference(
                ContainerLookup.Find<IOpcContainer<NodeId>>(typeId)?.Content,
                direction == OpcReferenceDirection.ChildToParent,
                (ExpandedNodeId)ContainerLookup.Find<IOpcContainer<NodeId>>(targetNodeId)?.Content);
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReference" /> class.
        /// </summary>
        /// <param name="content">The content.</param>
        internal OpcReference(IReference content)
        {
            // Wraps a reference from the stack as it is, without copying it.
            ArgumentValidator.NotNull(content, nameof(content), false);

            m_content = content;
        }

        #endregion

        #region IOpcContainer<IReference> Members

        IReference IOpcContainer<IReference>.Content
        {
            get { return m_content; }
        }

        #endregion

        #region IOpcContainer Members

        object IOpcContainer.Content
        {
            get { return m_content; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the direction of the reference relative to its owner.
        /// </summary>
        public OpcReferenceDirection Direction
        {
            get
            {
                // An inverse reference points from child to parent.
                if (m_content.IsInverse)
                {
                    return OpcReferenceDirection.ChildToParent;
                }
                return OpcReferenceDirection.ParentToChild;
            }
        }

        /// <summary>
        /// Gets the reference node (node that is pointed by the reference).
        /// </summary>
        /// <value>
        /// A <see cref="IOpcNode"/> object or <b>null</b> dependend on the type
        /// <see cref="TargetNodeId"/> and describing node.
        /// </value>
        public IOpcNode TargetNode
        {
            get
            {
                // References of other IReference kinds carry no node, so they give null.
                var nodeStateReference = m_content as NodeStateReference;
                if (nodeStateReference == null)
                {
                    return null;
                }

                return NodeStateBinder.ToOpcNode(nodeStateReference.Target);
            }
        }

        /// <summary>
        /// Gets the reference node ID.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> object that represents the reference node ID (node that is pointed by the reference).
        /// </value>
        public OpcNodeId TargetNodeId
        {
            get { return (OpcNodeId)m_content.TargetId; }
        }

        /// <summary>
        /// Gets the type of the reference.
        /// </summary>
        /// <value>
        /// A <see cref="Nullable{OpcReferenceType}"/> object that represents the type
        /// of the reference or <b>null</b> if the reference isn't well known.
        /// </value>
        public OpcReferenceType? Type
        {
            get { return OpcReferenceTypes.GetReferenceType(this.TypeId); }
        }

        /// <summary>
        /// Gets the type of the reference.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> object that represents the type of the reference.
        /// </value>
        public OpcNodeId TypeId
        {
            get { return (OpcNodeId)m_content.ReferenceTypeId; }
        }

        #endregion

        #region Private Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string DirectionDebugInfo
        {
            get
            {
                // ">" marks parent-to-child and "<" child-to-parent in ToString.
                if (this.Direction == OpcReferenceDirection.ParentToChild)
                {
                    return ">";
                }
                else
                {
                    return "<";
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string TargetDebugInfo
        {
            // Throws if TargetNodeId is null.
            get { return @"""" + this.TargetNodeId.ToString(OpcNodeIdFormat.Foundation) + @""""; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string TypeDebugInfo
        {
            get
            {
                // Well-known types are shown by enum name, any other type by its quoted node ID.
                var type = this.Type;

                return (
                    type != null
                    ? Enum.GetName(typeof(OpcReferenceType), type.Value)
                    : @"""" + this.TypeId.ToString(OpcNodeIdFormat.Foundation) + @"""");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>Gets the references of this reference instance.</summary>
        /// <returns>
        ///   <para>Type: <see cref="IEnumerable{T}">IEnumerable</see><see cref="OpcNodeReference">&lt;OpcNodeReference&gt;</see></para>
        ///   <para>A collection of references that this node reference has.</para>
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences()
        {
            // Always empty, so both filtering overloads below also always return nothing.
            yield break;
        }

        /// <summary>Gets this reference instance's references that also has a specific target node.</summary>
        /// <param name="node">The target node of the references.</param>
        /// <returns>
        ///   <para>Type: <see cref="IEnumerable{T}">IEnumerable</see><see cref="OpcNodeReference">&lt;OpcNodeReference&gt;</see></para>
        ///   <para>A collection of references that this node reference has to the target node specified.</para>
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(IOpcNode node)
        {
            foreach (var reference in this.GetReferences())
            {
                // Compares references, not node identity by ID.
                if (reference.Target == node)
                {
                    yield return reference;
                }
            }
        }

        /// <summary>Gets this reference instance's references that also has a specific target node.</summary>
        /// <param name="nodeId">The target node ID of the references.</param>
        /// <returns>
        ///   <para>Type: <see cref="IEnumerable{T}">IEnumerable</see><see cref="OpcNodeReference">&lt;OpcNodeReference&gt;</see></para>
        ///   <para>A collection of references that this node reference has to the target node ID specified.</para>
        /// </returns>
        public IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId)
        {
            foreach (var reference in this.GetReferences())
            {
                if (reference.TargetId == nodeId)
                {
                    yield return reference;
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns a <see cref="string"/> that represents this <see cref="OpcReference"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this <see cref="OpcReference"/>.
        /// </returns>
        public override string ToString()
        {
            // Example form: HasComponent > "target-id".
            return this.TypeDebugInfo + " " + this.DirectionDebugInfo + " " + this.TargetDebugInfo;
        }

        #endregion
    }
}
