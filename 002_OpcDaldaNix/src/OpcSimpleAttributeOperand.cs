using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix;

/// <summary>
/// Provides a value for an element of the where clause that is based on an attribute of the node.
/// </summary>
public class OpcSimpleAttributeOperand : OpcFilterOperand, IOpcContainer<SimpleAttributeOperand>
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly SimpleAttributeOperand content;
    private OpcNamePath nodePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    /// <param name="nodeId">
    /// The identifier of the source node.
    /// </param>
    public OpcSimpleAttributeOperand(OpcNodeId nodeId) : this()
    {
        // The node id is checked before it is stored; the value attribute is the default until a
        // later constructor overrides it.
        ArgumentGuard.AssertNotNull(nodeId, nameof(nodeId), false);

        SetNodeId(nodeId);
        SetAttribute(OpcAttribute.Value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    /// <param name="nodeId">
    /// The identifier of the source node.
    /// </param>
    /// <param name="nodePathElements">
    /// The browse path that specifies a relative path from the source node.
    /// </param>
    public OpcSimpleAttributeOperand(OpcNodeId nodeId, params OpcName[] nodePathElements) :
        this(nodeId, OpcAttribute.Value, nodePathElements)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    /// <param name="nodeId">
    /// The identifier of the source node.
    /// </param>
    /// <param name="attribute">
    /// The source attribute of the source node.
    /// </param>
    public OpcSimpleAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute) : this(nodeId)
    {
        SetAttribute(attribute);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    /// <param name="nodeId">
    /// The identifier of the source node.
    /// </param>
    /// <param name="attribute">
    /// The source attribute of the source node.
    /// </param>
    /// <param name="nodePath">
    /// A browse path expressed as a sequence of qualified names.
    /// </param>
    public OpcSimpleAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, OpcNamePath nodePath) :
        this(nodeId, attribute)
    {
        // The path given here replaces the empty path that the private constructor set up.
        ArgumentGuard.AssertNotNull(nodePath, nameof(nodePath), false);

        this.nodePath = nodePath;
        content.BrowsePath = this.nodePath.ToQualifiedNameCollection();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    /// <param name="nodeId">
    /// The identifier of the source node.
    /// </param>
    /// <param name="attribute">
    /// The source attribute of the source node.
    /// </param>
    /// <param name="nodePathElements">
    /// A browse path expressed as a sequence of qualified names.
    /// </param>
    public OpcSimpleAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute,
    params OpcName[] nodePathElements) : this(nodeId, attribute)
    {
        // The trailing true argument passes an extra flag to the null check for the params array;
        // this overload keeps any elements the caller supplies.
        ArgumentGuard.AssertNotNull(nodePathElements, nameof(nodePathElements), true);

        nodePath = new OpcNamePath(nodePathElements);
        content.BrowsePath = nodePath.ToQualifiedNameCollection();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    /// <param name="content">
    /// The OPC UA specific content of this filter operand.
    /// </param>
    internal OpcSimpleAttributeOperand(SimpleAttributeOperand content) : base(content)
    {
        ArgumentGuard.AssertNotNull(content, nameof(content), false);

        this.content = content;
        // The wrapper path is built from the content's browse path, so both start out in
        // agreement.
        nodePath = new OpcNamePath(this.content.BrowsePath.Select(static p => new OpcName(p)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand"/> class.
    /// </summary>
    private OpcSimpleAttributeOperand() : this(new SimpleAttributeOperand())
    {
    }

    /// <summary>
    /// Identifies an attribute of a node.
    /// </summary>
    public OpcAttribute Attribute
    {
        // The attribute id is stored as a uint and converted through int into the enum.
        get => (OpcAttribute)(int)content.AttributeId;
    }

    private void SetAttribute(OpcAttribute value)
    {
        content.AttributeId = (uint)value;
    }

    /// <inheritdoc />
    SimpleAttributeOperand IOpcContainer<SimpleAttributeOperand>.Content => content;

    /// <summary>
    /// The identifier of the source node.
    /// </summary>
    public OpcNodeId NodeId
    {
        // The node id is stored in the operand's TypeDefinitionId field, so setting and reading it
        // both go through that field.
        get => (OpcNodeId)content.TypeDefinitionId;
    }

    private void SetNodeId(OpcNodeId value)
    {
        content.TypeDefinitionId = NodeIdExtensions.ToNodeId(value);
    }

    /// <summary>
    /// The browse path that specifies a relative path from the source node.
    /// </summary>
    public OpcNamePath NodePath => nodePath;
}
