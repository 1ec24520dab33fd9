namespace Opc.DaldaNix;

using Opc.Ua;

using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Represents a reference from an <see cref="IOpcNode"/> to one or more other nodes.
/// </summary>
public class OpcBidirectionalReference : IOpcNodeReferenceAware
{
    #region Fields

    /// <summary>
    /// Only one of explicitTargetId and targetNodeRef is set, depending on which constructor ran.
    /// </summary>
    private readonly OpcNodeId explicitTargetId;
    private readonly IOpcNode targetNodeRef;
    private readonly OpcNodeId referenceTypeId;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBidirectionalReference"/> class for a standard
    /// <see cref="OpcReferenceType"/> to a specified target node.
    /// </summary>
    /// <param name="targetNode">
    /// The <see cref="IOpcNode"/> node referenced as a target.
    /// </param>
    /// <param name="type">
    /// The <see cref="OpcReferenceType"/> of the reference from the node on in relative to the target node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="targetNode"/> is <see langword="null"/>.
    /// </exception>
    public OpcBidirectionalReference(IOpcNode targetNode, OpcReferenceType type)
        : this(targetNode, OpcReferenceTypes.GetNodeId(type))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBidirectionalReference"/> class
    /// to a specified target node.
    /// </summary>
    /// <param name="targetNode">
    /// The <see cref="IOpcNode"/> node referenced as a target.
    /// </param>
    /// <param name="typeId">
    /// The <see cref="OpcReferenceType"/> of the reference from the node on in relative to the target node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="targetNode"/> is <see langword="null"/>.
    /// </exception>
    public OpcBidirectionalReference(IOpcNode targetNode, OpcNodeId typeId)
    {
        // The reference type id is checked too, even though the documentation names only
        // targetNode.
        Guard.ThrowIfNullDeep(targetNode, nameof(targetNode), false);
        Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);

        // The node object is kept so its Id is read each time TargetNodeId is read rather than
        // fixed at construction.
        targetNodeRef = targetNode;
        referenceTypeId = typeId;
    }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="OpcBidirectionalReference"/> class for a standard type with
    /// a specified <see cref="OpcReferenceType"/> to a specified target node.
    /// </summary>
    /// <param name="targetNodeId">
    /// The <see cref="OpcNodeId"/> of the node referenced as a target.
    /// </param>
    /// <param name="type">
    /// The <see cref="OpcReferenceType"/> of the reference from the node on in relative to the target node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="targetNodeId"/> is <see langword="null"/>.
    /// </exception>
    public OpcBidirectionalReference(OpcNodeId targetNodeId, OpcReferenceType type)
        : this(targetNodeId, OpcReferenceTypes.GetNodeId(type))
    {
    }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="OpcBidirectionalReference"/> class with a specified
    /// <paramref name="typeId"/> to a specified target node.
    /// </summary>
    /// <param name="targetNodeId">
    /// The <see cref="OpcNodeId"/> of the node referenced as a target.
    /// </param>
    /// <param name="typeId">
    /// The <see cref="OpcReferenceType"/> of the reference from the node on in relative to the target node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="targetNodeId"/> is <see langword="null"/>.
    /// </exception>
    public OpcBidirectionalReference(OpcNodeId targetNodeId, OpcNodeId typeId)
    {
        Guard.ThrowIfNullDeep(targetNodeId, nameof(targetNodeId), false);
        Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);

        explicitTargetId = targetNodeId;
        referenceTypeId = typeId;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the <see cref="IOpcNode"/> of the target node.
    /// </summary>
    /// <value>
    /// An <see cref="IOpcNode"/> object; or <see langword="null"/> if not known.
    /// </value>
    /// <remarks>
    /// If the value of <see cref="TargetNode" /> is  <see langword="null" />, get
    /// the value from <see cref="TargetNodeId" />.
    /// </remarks>
    public IOpcNode? TargetNode => targetNodeRef;

    /// <summary>
    /// Gets the <see cref="OpcNodeId"/> of the target node.
    /// </summary>
    /// <value>
    /// An <see cref="OpcNodeId"/> object; or <see langword="null"/> if not known.
    /// </value>
    public OpcNodeId? TargetNodeId => explicitTargetId ?? TargetNode?.Id;

    /// <summary>
    /// Gets the relative type of the reference from the node on which the reference exists.
    /// </summary>
    /// <value>
    /// An <see cref="OpcReferenceType"/> object; or <see langword="null"/> if not known.
    /// </value>
    public OpcReferenceType? Type => OpcReferenceTypes.GetReferenceType(this.TypeId);

    /// <summary>
    /// Gets the relative type of the reference from the node on which the reference exists.
    /// </summary>
    /// <value>
    /// An <see cref="OpcNodeId"/> object.
    /// </value>
    public OpcNodeId TypeId => referenceTypeId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private String DirectionDebugInfo => "from / to";

    /// <summary>
    /// The '!' assumes a target id is always available, which holds because each constructor
    /// requires either a node or an id.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private String TargetDebugInfo => $"'{this.TargetNodeId!.ToString(OpcNodeIdFormat.Foundation)}'";

    /// <summary>
    /// A known reference type prints by its enum name; an unknown type id falls back to its quoted
    /// node id.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private String TypeDebugInfo => this.Type.HasValue ? Enum.GetName(typeof(OpcReferenceType), this.Type.Value)! : $"'{this.TypeId.ToString(OpcNodeIdFormat.Foundation)}'";

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns a sequence of node references.
    /// </summary>
    /// <returns>
    /// An <see cref="IEnumerable{T}"/> object that contains an <see cref="OpcNodeReference"/>.
    /// </returns>
    public IEnumerable<OpcNodeReference> GetReferences()
    {
        // Returns an empty sequence; no references are produced from this object.
        yield break;
    }

    /// <summary>
    /// Returns a sequence of node references from an incoming node.
    /// </summary>
    /// <param name="node">
    /// A node reference for the returned pair.
    /// </param>
    /// <returns>
    /// An <see cref="IEnumerable{T}"/> object that contains an <see cref="OpcNodeReference"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="node"/> is <see langword="null"/>.
    /// </exception>
    public IEnumerable<OpcNodeReference> GetReferences(IOpcNode node)
    {
        // Because of yield, this check runs only when the sequence is first enumerated, not when
        // the method is called.
        Guard.ThrowIfNullDeep(node, nameof(node), false);

        yield break;
    }

    /// <summary>
    /// Returns a sequence of node references from an incoming <see cref="OpcNodeId"/>.
    /// </summary>
    /// <param name="nodeId">
    /// A <see cref="OpcNodeId"/> for the returned pair.
    /// </param>
    /// <returns>
    /// An <see cref="IEnumerable{T}"/> object that contains an <see cref="OpcNodeReference"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="nodeId"/> is <see langword="null"/>.
    /// </exception>
    public IEnumerable<OpcNodeReference> GetReferences(OpcNodeId nodeId)
    {
        // As above, the null check is deferred until enumeration starts.
        Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

        yield break;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the
    /// current <see cref="OpcBidirectionalReference"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="OpcBidirectionalReference"/>.
    /// </returns>
    public override String ToString() => $"{this.TypeDebugInfo}-Reference {this.DirectionDebugInfo} {this.TargetDebugInfo}";

    #endregion Methods
}
