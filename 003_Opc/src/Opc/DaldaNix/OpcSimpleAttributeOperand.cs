using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The attribute of the node to use when evaluating the SimpleAttributeOperand.
    /// </summary>
    public class OpcSimpleAttributeOperand : OpcFilterOperand, IOpcContainer<SimpleAttributeOperand>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SimpleAttributeOperand _content;

        /// <summary>
        /// Kept next to the wrapped BrowsePath so NodePath returns the caller's elements, not a
        /// rebuilt copy.
        /// </summary>
        private OpcNamePath _nodePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand" /> class.
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId of a node to use when evaluating a SimpleAttributeOperand.
        /// </param>
        public OpcSimpleAttributeOperand(OpcNodeId nodeId)
            : this()
        {
            // The private constructor has already built an empty operand; this only fills in the
            // type and attribute.
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            SetNodeId(nodeId);
            // Value is the default attribute; the overloads that take an attribute overwrite it
            // afterwards.
            SetAttribute(OpcAttribute.Value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand" /> class.
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId of a node to use when evaluating a SimpleAttributeOperand.
        /// </param>
        /// <param name="nodePathElements">
        /// The browse names of the browse path from the TypeDefinition to the instance declaration.
        /// An empty path indicates that the instance itself is the target of the operand.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="nodeId" /> is <see langword="null" />.</para>
        /// <para>-or-</para>
        /// <para><paramref name="nodePathElements" /> is <see langword="null" />.</para>
        /// </exception>
        public OpcSimpleAttributeOperand(OpcNodeId nodeId, params OpcName[] nodePathElements)
            : this(nodeId, OpcAttribute.Value, nodePathElements) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand" /> class.
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId of a node to use when evaluating a SimpleAttributeOperand.
        /// </param>
        /// <param name="attribute">
        /// The attribute of the node to use when evaluating the SimpleAttributeOperand.
        /// </param>
        public OpcSimpleAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute)
            : this(nodeId)
        {
            // Runs after this(nodeId) has already set Value, so the given attribute wins.
            SetAttribute(attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand" /> class.
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId of a node to use when evaluating a SimpleAttributeOperand.
        /// </param>
        /// <param name="attribute">
        /// The attribute of the node to use when evaluating the SimpleAttributeOperand.
        /// </param>
        /// <param name="nodePath">
        /// The browse names of the browse path from the TypeDefinition to the instance
        /// declaration. An empty path indicates that the instance itself is the target
        /// of the operand.
        /// </param>
        public OpcSimpleAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, OpcNamePath nodePath)
            : this(nodeId, attribute)
        {
            Guard.ThrowIfNullDeep(nodePath, nameof(nodePath), false);

            _nodePath = nodePath;
            // Both the wrapper path and the stack's BrowsePath are set together so they describe
            // the same path.
            _content.BrowsePath = _nodePath.ToQualifiedNames();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSimpleAttributeOperand" /> class.
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId of a node to use when evaluating a SimpleAttributeOperand.
        /// </param>
        /// <param name="attribute">
        /// The attribute of the node to use when evaluating the SimpleAttributeOperand.
        /// </param>
        /// <param name="nodePathElements">
        /// The browse names of the browse path from the TypeDefinition to the instance
        /// declaration. An empty path indicates that the instance itself is the target
        /// of the operand.
        /// </param>
        public OpcSimpleAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, params OpcName[] nodePathElements)
            : this(nodeId, attribute)
        {
            // Checked deeply, so a null element is rejected as well as a null array; an empty
            // array gives an empty path that targets the instance itself.
            Guard.ThrowIfNullDeep(nodePathElements, nameof(nodePathElements), true);

            _nodePath = new OpcNamePath(nodePathElements);
            _content.BrowsePath = _nodePath.ToQualifiedNames();
        }

        /// <summary>
        /// Used to wrap an existing stack operand; the browse path is converted once here, and
        /// later changes to the content are not reflected in NodePath.
        /// </summary>
        internal OpcSimpleAttributeOperand(SimpleAttributeOperand content)
            : base(content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            _content = content;
            // Assumes BrowsePath is not null; a fresh SimpleAttributeOperand is created by the
            // private constructor.
            _nodePath = new OpcNamePath(_content.BrowsePath.Select(value => new OpcName(value)));
        }

        private OpcSimpleAttributeOperand()
            : this(new SimpleAttributeOperand()) { }

        /// <summary>
        /// The attribute of the node to use when evaluating the SimpleAttributeOperand.
        /// </summary>
        public OpcAttribute Attribute
        {
            get { return (OpcAttribute)_content.AttributeId; }
        }

        private void SetAttribute(OpcAttribute value)
        {
            _content.AttributeId = (uint)value;
        }

        SimpleAttributeOperand IOpcContainer<SimpleAttributeOperand>.Content
        {
            get { return _content; }
        }

        /// <summary>
        /// The nodeId of a node to use when evaluating a SimpleAttributeOperand.
        /// </summary>
        public OpcNodeId NodeId
        {
            // The node id here is the operand's type definition id, not an instance id.
            get { return (OpcNodeId)_content.TypeDefinitionId; }
        }

        private void SetNodeId(OpcNodeId value)
        {
            _content.TypeDefinitionId = NodeIdConverter.ToNodeId(value);
        }

        /// <summary>
        /// The browse path from the TypeDefinition to the instance declaration.
        /// An empty path indicates that the instance itself is the target
        /// of the operand.
        /// </summary>
        public OpcNamePath NodePath
        {
            get { return _nodePath; }
        }
    }
}
