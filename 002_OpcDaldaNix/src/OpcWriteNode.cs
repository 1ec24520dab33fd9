using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents an OPC UA write request to write the value of one OPC UA node attribute.
    /// </summary>
    [DebuggerDisplay("Write.Node: {NodeId}:{Attribute}")]
    public class OpcWriteNode : OpcNodeAttributeServiceCommand
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        public OpcWriteNode(OpcNodeId nodeId, object value)
            : this(nodeId, OpcAttribute.Value, value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     Argument <paramref name="nodeId" /> is <see langword="null" />  or has <see cref="F:System.String.Empty" />
        ///     value.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="nodeId" /> is not convertible.</exception>
        public OpcWriteNode(string nodeId, object value)
            : this(OpcNodeId.FromText(nodeId), value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The numeric identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        public OpcWriteNode(int nodeId, object value)
            : this(new OpcNodeId(nodeId), value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The string identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="namespaceIndex">Index of the namespace where the <paramref name="nodeId" /> is defined.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="namespaceIndex" /> is outside valid range.</exception>
        public OpcWriteNode(string nodeId, int namespaceIndex, object value)
            : this(new OpcNodeId(nodeId, namespaceIndex), value)
        {
        }


        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The numeric identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="namespaceIndex">Index of the namespace where the <paramref name="nodeId" /> is defined.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="namespaceIndex" /> is outside valid range.</exception>
        public OpcWriteNode(int nodeId, int namespaceIndex, object value)
            : this(new OpcNodeId(nodeId, namespaceIndex), value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="attribute">The attribute identifier.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        public OpcWriteNode(OpcNodeId nodeId, OpcAttribute attribute, object value)
            : base(nodeId, attribute)
        {
            // An OpcValue is stored as given; any other object, including null, is wrapped in a
            // new OpcValue.
            if (!(value is OpcValue opcValue))
            {
                opcValue = new OpcValue(value);
            }
            _value = opcValue;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="attribute">The attribute identifier.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     Argument <paramref name="nodeId" /> is <see langword="null" />  or has <see cref="F:System.String.Empty" />
        ///     value.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="nodeId" /> is not convertible.</exception>
        public OpcWriteNode(string nodeId, OpcAttribute attribute, object value)
            : this(OpcNodeId.FromText(nodeId), attribute, value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The numeric identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="attribute">The attribute identifier.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        public OpcWriteNode(int nodeId, OpcAttribute attribute, object value)
            : this(new OpcNodeId(nodeId), attribute, value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The string identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="namespaceIndex">Index of the namespace where the <paramref name="nodeId" /> is defined.</param>
        /// <param name="attribute">The attribute identifier.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="namespaceIndex" /> is outside valid range.</exception>
        public OpcWriteNode(string nodeId, int namespaceIndex, OpcAttribute attribute, object value)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute, value)
        {
        }


        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">
        ///     The numeric identifier of the OPC UA node where a specific
        ///     attribute shall be written to.
        /// </param>
        /// <param name="namespaceIndex">Index of the namespace where the <paramref name="nodeId" /> is defined.</param>
        /// <param name="attribute">The attribute identifier.</param>
        /// <param name="value">
        ///     The value wbbich shall be written.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">Argument <paramref name="namespaceIndex" /> is outside valid range.</exception>
        public OpcWriteNode(int nodeId, int namespaceIndex, OpcAttribute attribute, object value)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute, value)
        {
        }

        /// <summary>
        /// Builds a write request from a stack WriteValue received from the wire.
        /// </summary>
        internal OpcWriteNode(WriteValue content)
        {
            // Non-null is required since its NodeId, AttributeId and Value are read below.
            ArgumentGuard.NotNull(content, nameof(content), false);

            SetNodeId((OpcNodeId)content.NodeId);
            // The numeric attribute id is cast directly, with no check that it names a known
            // attribute.
            SetAttribute((OpcAttribute)content.AttributeId);
            SetValue(new OpcValue(content.Value));
        }

        private OpcValue _value;

        /// <summary>
        ///     Gets the value.
        /// </summary>
        public OpcValue Value
        {
            get { return _value; }
        }

        private void SetValue(OpcValue value)
        {
            _value = value;
        }

        #region Static Methods

        /// <summary>
        /// The descriptor object itself is passed as the value to write.
        /// </summary>
        internal static OpcWriteNode CreateFromDescriptor(IOpcNodeDescriptor node)
        {
            return CreateFromDescriptorAndValue(node, node);
        }

        internal static OpcWriteNode CreateFromDescriptorAndValue(IOpcNodeDescriptor node, object value)
        {
            // A null descriptor produces a null entry rather than an exception, so the array
            // builders below can hold nulls.
            if (node == null)
            {
                return null;
            }

            // Descriptors that also carry an attribute keep it; others fall back to the Value
            // attribute.
            if (node is IOpcNodeAttribute nodeAttribute)
            {
                return new OpcWriteNode(nodeAttribute.NodeId, nodeAttribute.Attribute, value);
            }

            return new OpcWriteNode(node.NodeId, value);
        }

        internal static OpcWriteNode[] CreateFromDescriptors(IEnumerable<IOpcNodeDescriptor> nodes)
        {
            // A null sequence gives an empty array instead of null.
            return nodes?.Select(CreateFromDescriptor).ToArray() ?? Array.Empty<OpcWriteNode>();
        }

        internal static OpcWriteNode[] CreateFromDescriptorArray(IOpcNodeDescriptor[] nodes)
        {
            return CreateFromDescriptors(nodes);
        }

        internal static OpcWriteNode CreateFromPair(OpcNodeValuePair nodePair)
        {
            // Pairs go through the same path as descriptors, so a pair with a null node yields a
            // null entry.
            return CreateFromDescriptorAndValue(nodePair.Node, nodePair.Value);
        }

        internal static OpcWriteNode[] CreateFromPairs(IEnumerable<OpcNodeValuePair> nodePairs)
        {
            // A null sequence gives an empty array instead of null.
            return nodePairs?.Select(CreateFromPair).ToArray() ?? Array.Empty<OpcWriteNode>();
        }

        internal static OpcWriteNode[] CreateFromPairArray(OpcNodeValuePair[] nodePairs)
        {
            return CreateFromPairs(nodePairs);
        }

        #endregion

        #region Methods

        internal WriteValue ToWriteValue(IOpcNamespaceResolver resolver)
        {
            var content = new WriteValue();
            // The node id is resolved against the namespace resolver before unwrapping; a null
            // NodeId leaves the request's NodeId null.
            content.NodeId = NodeId is null ? null : ContainerUnwrapper.Get<IOpcContainer<Opc.Ua.NodeId>>(NodeId.Resolve(resolver))?.Content;
            // Attribute values map directly onto the numeric attribute ids of the stack.
            content.AttributeId = (uint)Attribute;
            content.Value = OpcContainerExtensions.ContentOrDefault<DataValue>(Value);
            // Library wrapper types are replaced by their stack content so the encoder receives
            // types it knows.
            if (content.Value.Value is IOpcContainer container)
            {
                content.Value.Value = container.Content;
            }

            return content;
        }

        #endregion
    }
}
