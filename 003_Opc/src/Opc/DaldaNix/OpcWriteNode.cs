using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>The write node.</summary>
    [DebuggerDisplay("Write.Node: {NodeId}:{Attribute}")]
    public class OpcWriteNode : OpcNodeAttributeServiceCommand
    {
        private OpcValue value;
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode"/> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(OpcNodeId nodeId, object value) : this(nodeId, OpcAttribute.Value, value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(string nodeId, object value) : this(OpcNodeId.FromStringIdentifier(nodeId), value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode"/> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(int nodeId, object value) : this(new OpcNodeId(nodeId), value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode"/> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(string nodeId, int namespaceIndex, object value) : this(new OpcNodeId(nodeId, namespaceIndex), value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode"/> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(int nodeId, int namespaceIndex, object value) : this(new OpcNodeId(nodeId, namespaceIndex), value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(OpcNodeId nodeId, OpcAttribute attribute, object value) : base(nodeId, attribute)
        {
            // An OpcValue passed as the value is stored as the same instance, so later changes to
            // it affect this command. Any other object, null included, is wrapped in a new
            // OpcValue.
            OpcValue opcValue = value as OpcValue;
            if (opcValue == null) {
                opcValue = new OpcValue(value);
            }
            this.SetValue(opcValue);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(string nodeId, OpcAttribute attribute, object value) : this(OpcNodeId.FromStringIdentifier(nodeId), attribute, value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">The node ID.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(int nodeId, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId), attribute, value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">The node ID.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(string nodeId, int namespaceIndex, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNode" /> class.
        /// </summary>
        /// <param name="nodeId">The node ID.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        public OpcWriteNode(int nodeId, int namespaceIndex, OpcAttribute attribute, object value) : this(new OpcNodeId(nodeId, namespaceIndex), attribute, value)
        {
        }
        /// <summary>
        /// Rebuilds a command from a stack WriteValue. The numeric AttributeId is cast straight to
        /// OpcAttribute without validation.
        /// </summary>
        internal OpcWriteNode(WriteValue other)
        {
            Guard.ThrowIfNullDeep(other, "other", false);
            base.SetNodeId((OpcNodeId)other.NodeId);
            base.SetAttribute((OpcAttribute)((int)other.AttributeId));
            this.SetValue(new OpcValue(other.Value));
        }
        /// <summary>Gets the value to be written.</summary>
        /// <value>The value.</value>
        public OpcValue Value
        {
            get
            {
                return this.value;
            }
        }
        private void SetValue(OpcValue value)
        {
            this.value = value;
        }
        internal static OpcWriteNode FromDescriptor(IOpcNodeDescriptor descriptor)
        {
            // The descriptor is passed as its own value, so the descriptor object becomes the
            // value that is written.
            return OpcWriteNode.FromDescriptor(descriptor, descriptor);
        }
        internal static OpcWriteNode FromDescriptor(IOpcNodeDescriptor descriptor, object value)
        {
            IOpcNodeAttribute nodeAttribute;
            if (descriptor == null) {
                return null;
            }
            nodeAttribute = (object)descriptor as IOpcNodeAttribute;
            // A descriptor that also names an attribute writes to that attribute. Otherwise the
            // Value attribute is the target.
            if (nodeAttribute != null) {
                return new OpcWriteNode(nodeAttribute.NodeId, nodeAttribute.Attribute, value);
            }
            return new OpcWriteNode(descriptor.NodeId, value);
        }

        internal static OpcWriteNode[] FromDescriptors(IEnumerable<IOpcNodeDescriptor> descriptors)
        {
            if (descriptors == null) {
              // A null sequence gives an empty array, while a null element inside the sequence
              // gives a null entry from FromDescriptor.
              return Array.Empty<OpcWriteNode>();
            }
            return Enumerable.ToArray(Enumerable.Select(descriptors, descriptor => OpcWriteNode.FromDescriptor(descriptor)));
        }

        internal static OpcWriteNode[] FromDescriptors(IOpcNodeDescriptor[] descriptors)
        {
            return OpcWriteNode.FromDescriptors((IEnumerable<IOpcNodeDescriptor>)descriptors);
        }
        internal static OpcWriteNode FromPair(OpcNodeValuePair pair)
        {
            return OpcWriteNode.FromDescriptor(pair.Node, pair.Value);
        }
        internal static OpcWriteNode[] FromPairs(IEnumerable<OpcNodeValuePair> pairs)
        {
            if (pairs == null) {
                return Array.Empty<OpcWriteNode>();
            }
            return Enumerable.ToArray(Enumerable.Select(pairs, pair => OpcWriteNode.FromPair(pair)));
        }

        internal static OpcWriteNode[] FromPairs(OpcNodeValuePair[] pairs)
        {
            return OpcWriteNode.FromPairs((IEnumerable<OpcNodeValuePair>)pairs);
        }
        internal WriteValue ToWriteValue(IOpcNamespaceResolver resolver)
        {
            WriteValue writeValue = new WriteValue();
            WriteValue target = writeValue;
            OpcNodeId opcNodeId = this.NodeId;
            NodeId nodeId;
            if (opcNodeId == null) {
                nodeId = null;
            } else {
                // The node id is resolved against the namespace resolver. If the resolution comes
                // back null, the NodeId is left null instead of throwing.
                nodeId = ObjectExtensions.Identity((IOpcContainer<NodeId>)opcNodeId.Resolve(resolver))?.Content;
            }
            target.NodeId = nodeId;
            writeValue.AttributeId = (uint)((int)this.Attribute);
            // This reads Value directly, so writeValue.Value must be non-null for the next line to
            // work.
            writeValue.Value = ContainerExtensions.GetContent<DataValue>(this.Value);
            // A value that is itself a library container is unwrapped to its stack content, so the
            // stack encoder receives a type it knows.
            IOpcContainer container = writeValue.Value.Value as IOpcContainer;
            if (container != null) {
                writeValue.Value.Value = container.Content;
            }
            return writeValue;
        }
    }
    /// <summary>A collection of <see cref="T:Opc.DaldaNix.OpcWriteNode" />.</summary>
    public class OpcWriteNodeCollection : Collection<OpcWriteNode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcWriteNodeCollection" /> class.
        /// </summary>
        public OpcWriteNodeCollection()
        {
        }
        internal OpcWriteNodeCollection(WriteValueCollection list)
        {
            Guard.ThrowIfNullDeep(list, "list", false);
            foreach (WriteValue item in list) {
                Add(new OpcWriteNode(item));
            }
        }
    }
}
