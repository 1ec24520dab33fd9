namespace Opc.DaldaNix;

using Opc.Ua;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel;

/// <summary>
/// Represents an attribute value of a node.
/// </summary>
public class OpcAttributeOperand : OpcFilterOperand, IOpcContainer<AttributeOperand>
{
    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    private readonly AttributeOperand m_content;

    private readonly OpcRelativePath m_browsePath;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class
    /// describing the <see cref="OpcAttribute.Value"/> of a event Source.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the event Source's node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="nodeId"/> is <see langword="null"/>.
    /// </exception>
    public OpcAttributeOperand(OpcNodeId nodeId)
        : this()
    {
        // Checked after the chained private constructor has already created an empty
        // AttributeOperand.
        Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

        SetNodeId(nodeId);
        // Every public constructor starts with the Value attribute; the overloads that take an
        // attribute overwrite it afterwards.
        SetAttribute(OpcAttribute.Value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class
    /// describing the <see cref="OpcAttribute.Value"/> of a event Source.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the event Source's node.
    /// </param>
    /// <param name="nodePath">
    /// The relative path from a root node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodePath"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcAttributeOperand(OpcNodeId nodeId, OpcRelativePath nodePath)
        : this(nodeId)
    {
        Guard.ThrowIfNullDeep(nodePath, nameof(nodePath), false);

        // The wrapper keeps the caller's path object, while the service model receives its own
        // copy from CopyContent.
        m_browsePath = nodePath;
        m_content.BrowsePath = m_browsePath.CopyContent();
    }

    #region "OpcAttributeOperand(OpcNodeId, OpcName[])"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class
    /// describing the <see cref="OpcAttribute.Value"/> of a event Source.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the event Source's node.
    /// </param>
    /// <param name="nodePathElements">
    /// The node path elements from root child to target node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodePathElements"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcAttributeOperand(OpcNodeId nodeId, params OpcName[] nodePathElements)
        : this(nodeId)
    {
        // Passing true also checks the array's elements, not just the array itself.
        Guard.ThrowIfNullDeep(nodePathElements, nameof(nodePathElements), true);

        // Every name becomes one path step that follows Aggregates references, so the names must
        // list the children in order from the source node to the target.
        m_browsePath = new OpcRelativePath(nodePathElements.Select(o => new OpcRelativePathElement(o, OpcReferenceType.Aggregates)));
        m_content.BrowsePath = m_browsePath.CopyContent();
    }

    #endregion "OpcAttributeOperand(OpcNodeId, OpcName[])"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class
    /// describing a single <see cref="OpcAttribute"/>.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the event Source's node.
    /// </param>
    /// <param name="attribute">
    /// The <see cref="OpcAttribute"/> of an event Source's node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="nodeId"/> is <see langword="null"/>.
    /// </exception>
    public OpcAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute)
        : this(nodeId)
    {
        // Runs after the chained constructor set Value, so the attribute passed here wins.
        SetAttribute(attribute);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class
    /// describing the <see cref="OpcAttribute.Value"/> of a root's <see cref="OpcAttribute"/> child.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the event Source's node.
    /// </param>
    /// <param name="attribute">
    /// The <see cref="OpcAttribute"/> of an event Source's node.
    /// </param>
    /// <param name="nodePath">
    /// The relative path from a root node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodePath"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, OpcRelativePath nodePath)
        : this(nodeId, attribute)
    {
        // Checked only after the attribute is set; the object is discarded anyway when this
        // throws.
        Guard.ThrowIfNullDeep(nodePath, nameof(nodePath), false);

        m_browsePath = nodePath;
        m_content.BrowsePath = m_browsePath.CopyContent();
    }

    #region "OpcAttributeOperand(OpcNodeId, OpcAttribute, OpcName[])"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class
    /// describing the <see cref="OpcAttribute.Value"/> of a root's <see cref="OpcAttribute"/> child.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the event Source's node.
    /// </param>
    /// <param name="attribute">
    /// The <see cref="OpcAttribute"/> of an event Source's node.
    /// </param>
    /// <param name="nodePathElements">
    /// The node path elements from root child to target node.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodePathElements"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, params OpcName[] nodePathElements)
        : this(nodeId, attribute)
    {
        Guard.ThrowIfNullDeep(nodePathElements, nameof(nodePathElements), true);

        m_browsePath = new OpcRelativePath(nodePathElements.Select(o => new OpcRelativePathElement(o, OpcReferenceType.Aggregates)));
        m_content.BrowsePath = m_browsePath.CopyContent();
    }

    #endregion "OpcAttributeOperand(OpcNodeId, OpcAttribute, OpcName[])"

    internal OpcAttributeOperand(AttributeOperand content)
        : base(content)
    {
        Guard.ThrowIfNullDeep(content, nameof(content), false);

        m_content = content;
        // Rebuilds the wrapper path from the operand's own BrowsePath, so NodePath is defined even
        // for the private empty operand.
        m_browsePath = new OpcRelativePath(m_content.BrowsePath);
    }

    /// <summary>
    /// Starts every public constructor from a fresh empty AttributeOperand that the later steps
    /// fill in.
    /// </summary>
    private OpcAttributeOperand()
        : this(new AttributeOperand())
    {
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the <see cref="OpcAttribute"/> of an event Source's <see cref="OpcNodeId"/>.
    /// </summary>
    /// <value>
    /// An <see cref="OpcAttribute"/>.
    /// </value>
    public OpcAttribute Attribute => (OpcAttribute)m_content.AttributeId;

    private void SetAttribute(OpcAttribute value)
    {
        // The cast relies on the OpcAttribute values matching the numeric attribute ids of the
        // service model.
        m_content.AttributeId = (UInt32)value;
    }

    AttributeOperand IOpcContainer<AttributeOperand>.Content => m_content;

    /// <summary>
    /// Gets the <see cref="OpcNodeId"/> of an event Source node.
    /// </summary>
    /// <value>
    /// An <see cref="OpcNodeId"/>.
    /// </value>
    public OpcNodeId NodeId => (OpcNodeId)m_content.NodeId;

    private void SetNodeId(OpcNodeId value)
    {
        // The id is unwrapped to the stack's NodeId held inside it; a null value stores null.
        m_content.NodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(value)?.Content;
    }

    /// <summary>
    /// Gets the relative path <see cref="OpcRelativePathElement"/> from an event Source node
    /// to the target event or attribute.
    /// </summary>
    /// <value>
    /// An <see cref="OpcRelativePath"/>.
    /// </value>
    public OpcRelativePath NodePath => m_browsePath;

    #endregion Properties
}
