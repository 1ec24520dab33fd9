using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the initial set of elements that must be passed to a where clause.
    /// </summary>
    public class OpcAttributeOperand 
        : OpcFilterOperand, IOpcContainer<Ua.AttributeOperand>
    {
        #region Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Ua.AttributeOperand _attribute;

        private readonly OpcRelativePath _nodePath;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </param>
        public OpcAttributeOperand(OpcNodeId nodeId) : this()
        {
            ArgumentValidator.AssertNotNull(nodeId, nameof(nodeId), false);

            // Without an explicit attribute, the operand targets the Value attribute.
            this.NodeId = nodeId;
            this.Attribute = OpcAttribute.Value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </param>
        /// <param name="nodePath">
        /// A <see cref="OpcRelativePath"/> with path to the target node.
        /// </param>
        public OpcAttributeOperand(OpcNodeId nodeId, OpcRelativePath nodePath) : this(nodeId)
        {
            ArgumentValidator.AssertNotNull(nodePath, nameof(nodePath), false);

            _nodePath = nodePath;
            // The native browse path is written from the wrapper path here, so the two describe
            // the same path.
            _attribute.BrowsePath = _nodePath.ToNativePath();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </param>
        /// <param name="nodePathElements">
        /// An array of <see cref="OpcName"/> holding the names of the nodes that 
        /// identify the target node.
        /// </param>
        public OpcAttributeOperand(OpcNodeId nodeId, params OpcName[] nodePathElements) : this(nodeId)
        {
            ArgumentValidator.AssertNotNull(nodePathElements, nameof(nodePathElements), true);

            // Each name becomes one element that follows Aggregates references. An empty array
            // gives an empty path.
            _nodePath = new OpcRelativePath(nodePathElements.Select(x => new OpcRelativePathElement(x, OpcReferenceType.Aggregates)));
            _attribute.BrowsePath = _nodePath.ToNativePath();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </param>
        /// <param name="attribute">
        /// The identifier of the target node's attribute.
        /// </param>
        public OpcAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute) : this(nodeId)
        {
            // Runs after this(nodeId) has already set Value, so the given attribute replaces that
            // default.
            Attribute = attribute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </param>
        /// <param name="attribute">
        /// The identifier of the target node's attribute.
        /// </param>
        /// <param name="nodePath">
        /// A <see cref="OpcRelativePath"/> with path to the target node.
        /// </param>
        public OpcAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, OpcRelativePath nodePath)
            : this(nodeId, attribute)
        {
            ArgumentValidator.AssertNotNull(nodePath, nameof(nodePath), false);

            _nodePath = nodePath;
            _attribute.BrowsePath = _nodePath.ToNativePath();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeOperand"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </param>
        /// <param name="attribute">
        /// The identifier of the target node's attribute.
        /// </param>
        /// <param name="nodePathElements">
        /// An array of <see cref="OpcName"/> holding the names of the nodes that 
        /// identify the target node.
        /// </param>
        public OpcAttributeOperand(OpcNodeId nodeId, OpcAttribute attribute, params OpcName[] nodePathElements)
            : this(nodeId, attribute)
        {
            ArgumentValidator.AssertNotNull(nodePathElements, nameof(nodePathElements), true);

            _nodePath = new OpcRelativePath(nodePathElements.Select(x => new OpcRelativePathElement(x, OpcReferenceType.Aggregates)));
            _attribute.BrowsePath = _nodePath.ToNativePath();
        }

        internal OpcAttributeOperand(Ua.AttributeOperand attribute) : base(attribute)
        {
            ArgumentValidator.AssertNotNull(attribute, nameof(attribute), false);

            _attribute = attribute;
            // The relative path is built from the native BrowsePath, which keeps NodePath
            // consistent with the wrapped operand.
            _nodePath = new OpcRelativePath(_attribute.BrowsePath);
        }

        /// <summary>
        /// Every public constructor chains here, so _attribute always exists before the NodeId,
        /// Attribute or BrowsePath assignments run.
        /// </summary>
        private OpcAttributeOperand() : this(new Ua.AttributeOperand()) 
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identifier of the target node's attribute.
        /// </summary>
        /// <value>
        /// The number that identifies the target node's attribute.
        /// </value>
        public OpcAttribute Attribute
        {
            // The value is cast through int in both directions; the native attribute id is a uint.
            get => (OpcAttribute)(int)_attribute.AttributeId;
            private set => _attribute.AttributeId = (uint)(int)value;
        }

        Ua.AttributeOperand IOpcContainer<Ua.AttributeOperand>.Content => _attribute;

        /// <summary>
        /// Gets the identifier of the target node.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> with the identifier of the target node.
        /// </value>
        public OpcNodeId NodeId
        {
            get => (OpcNodeId)_attribute.NodeId;
            // If the node id cannot be resolved to a native container, the native NodeId is set to
            // null.
            private set => _attribute.NodeId = ContainerLookup.Resolve<IOpcContainer<Ua.NodeId>>(value)?.Content;
        }

        /// <summary>
        /// Gets the path to the target node.
        /// </summary>
        /// <value>
        /// A collection holding the <see cref="OpcRelativePathElement"/> objects that 
        /// describe the path to the target node, beginning with the node identified by 
        /// <see cref="NodeId"/>.
        /// </value>
        public OpcRelativePath NodePath => _nodePath;

        #endregion
   }
}
