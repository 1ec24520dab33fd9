using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a request to read an attribute of a node.
    /// </summary>
    [DebuggerDisplay("Read.Node: {NodeId}:{Attribute}")]
    public class OpcReadNode : OpcNodeAttributeServiceCommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node.
        /// </param>
        public OpcReadNode(OpcNodeId nodeId) : this(nodeId, OpcAttribute.Value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as string.
        /// </param>
        public OpcReadNode(String nodeId) : this(OpcNodeId.FromStringIdentifier(nodeId)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as numeric value.
        /// </param>
        public OpcReadNode(Int32 nodeId) : this(new OpcNodeId(nodeId)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as string.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace of the node.
        /// </param>
        public OpcReadNode(String nodeId, Int32 namespaceIndex) : this(new OpcNodeId(nodeId, namespaceIndex)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as numeric value.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace of the node.
        /// </param>
        public OpcReadNode(Int32 nodeId, Int32 namespaceIndex) : this(new OpcNodeId(nodeId, namespaceIndex)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        public OpcReadNode(OpcNodeId nodeId, OpcAttribute attribute) : base(nodeId, attribute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as string.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        public OpcReadNode(String nodeId, OpcAttribute attribute) : this(OpcNodeId.FromStringIdentifier(nodeId), attribute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as numeric value.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        public OpcReadNode(Int32 nodeId, OpcAttribute attribute) : this(new OpcNodeId(nodeId), attribute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as string.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace of the node.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        public OpcReadNode(String nodeId, Int32 namespaceIndex, OpcAttribute attribute) : this(new OpcNodeId(nodeId, namespaceIndex), attribute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The id of the node as numeric value.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace of the node.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        public OpcReadNode(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute) : this(new OpcNodeId(nodeId, namespaceIndex), attribute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="other">
        /// The native <see cref="ReadValueId"/> to copy.
        /// </param>
        internal OpcReadNode(ReadValueId other)
        {
            // Node id and attribute id are copied. The attribute id is cast without a range check,
            // so an unknown id becomes an undefined enum value.
            Guard.ThrowIfNullDeep(other, nameof(other), false);

            this.SetNodeId(other.NodeId);
            this.SetAttribute((OpcAttribute)other.AttributeId);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// A null descriptor yields null rather than an exception, so FromDescriptors can return
        /// arrays with null entries. Descriptors that also carry an attribute keep it; all others
        /// read Value.
        /// </summary>
        internal static OpcReadNode FromDescriptor(IOpcNodeDescriptor source)
        {
            if (source == null)
            {
                return null;
            }

            if (source is IOpcNodeAttribute sourceNodeAttribute)
            {
                return new OpcReadNode(sourceNodeAttribute.NodeId, sourceNodeAttribute.Attribute);
            }

            return new OpcReadNode(source.NodeId);
        }

        internal static OpcReadNode[] FromDescriptors(IEnumerable<IOpcNodeDescriptor> source)
        {
            if (source == null)
            {
                // Null input gives an empty array, never null.
                return Array.Empty<OpcReadNode>();
            }

            return source.Select(sourceItem => FromDescriptor(sourceItem)).ToArray();
        }

        internal static OpcReadNode[] FromDescriptors(IOpcNodeDescriptor[] source)
        {
            // The cast selects the IEnumerable overload; without it this call would bind to itself
            // and recurse.
            return FromDescriptors((IEnumerable<IOpcNodeDescriptor>)source);
        }

        internal ReadValueId ToValueId(IOpcNamespaceResolver namespaceResolver)
        {
            // The node id is resolved against the namespace resolver. A null NodeId, or a result
            // that is not a NodeId container, sends a null NodeId in the request.
            return new ReadValueId
            {
                NodeId = (this.NodeId?.Resolve(namespaceResolver) as IOpcContainer<NodeId>)?.Content,
                AttributeId = (UInt32)this.Attribute
            };
        }

        #endregion
    }
}
