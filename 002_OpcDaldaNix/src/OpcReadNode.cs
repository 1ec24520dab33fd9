#region Using Directives

using Opc.Ua;

using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

using Opc.DaldaNix.Services;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node to be read from the OPC UA server.
    /// </summary>
    [DebuggerDisplay("Read.Node: {NodeId}:{Attribute}")]
    public class OpcReadNode : OpcNodeAttributeServiceCommand
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The node ID to read.</param>
        public OpcReadNode(OpcNodeId nodeId)
            : this(nodeId, OpcAttribute.Value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The textual representation of the node ID to read.</param>
        public OpcReadNode(string nodeId)
            : this(OpcNodeId.FromText(nodeId))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The numeric identifier of the node to read.</param>
        public OpcReadNode(int nodeId)
            : this(new OpcNodeId(nodeId))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The string identifier of the node to read.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        public OpcReadNode(string nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The numeric identifier of the node to read.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        public OpcReadNode(int nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The node ID to read.</param>
        /// <param name="attribute">The attribute ID to read.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="attribute"/> argument is <b>null</b>.
        /// </exception>
        public OpcReadNode(OpcNodeId nodeId, OpcAttribute attribute)
            : base(nodeId, attribute)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The textual representation of the node ID to read.</param>
        /// <param name="attribute">The attribute ID to read.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="attribute"/> argument is <b>null</b>.
        /// </exception>
        public OpcReadNode(string nodeId, OpcAttribute attribute)
            : this(OpcNodeId.FromText(nodeId), attribute)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The numeric identifier of the node to read.</param>
        /// <param name="attribute">The attribute ID to read.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="attribute"/> argument is <b>null</b>.
        /// </exception>
        public OpcReadNode(int nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The string identifier of the node to read.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <param name="attribute">The attribute ID to read.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="attribute"/> argument is <b>null</b>.
        /// </exception>
        public OpcReadNode(string nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNode"/> class.
        /// </summary>
        /// <param name="nodeId">The numeric identifier of the node to read.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <param name="attribute">The attribute ID to read.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="attribute"/> argument is <b>null</b>.
        /// </exception>
        public OpcReadNode(int nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        { }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Builds a node from the stack's read request entry, keeping only its node ID and
        /// attribute ID.
        /// </summary>
        internal OpcReadNode(ReadValueId readValueId)
        {
            ArgumentValidator.NotNull(readValueId, nameof(readValueId), false);

            this.SetNodeId((OpcNodeId)readValueId.NodeId);
            this.SetAttribute((OpcAttribute)readValueId.AttributeId);
        }

        #endregion

        #region Internal Utilities

        /// <summary>
        /// Returns null for a null descriptor, so the arrays built from it can hold null entries.
        /// </summary>
        internal static OpcReadNode FromDescriptor(IOpcNodeDescriptor descriptor)
        {
            if (descriptor == null)
            {
                return null;
            }

            // A descriptor that also names an attribute keeps that attribute; any other descriptor
            // reads the Value attribute.
            var attribute = descriptor as IOpcNodeAttribute;

            if (attribute != null)
            {
                return new OpcReadNode(attribute.NodeId, attribute.Attribute);
            }

            return new OpcReadNode(descriptor.NodeId);
        }

        /// <summary>
        /// A null sequence gives an empty array instead of null.
        /// </summary>
        internal static OpcReadNode[] FromDescriptors(IEnumerable<IOpcNodeDescriptor> items)
        {
            if (items == null)
            {
                return Array.Empty<OpcReadNode>();
            }

            return items.Select(item => FromDescriptor(item)).ToArray();
        }

        internal static OpcReadNode[] FromDescriptorArray(IOpcNodeDescriptor[] items)
        {
            return FromDescriptors(items);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Turns this node into the stack's request entry; the node ID is first resolved against
        /// the namespaces of the resolver given.
        /// </summary>
        internal ReadValueId ToReadValueId(IOpcNamespaceResolver resolver)
        {
            // If the ID is null or is not found as a container, the request carries a null NodeId.
            return new ReadValueId
            {
                NodeId = this.NodeId == null
                    ? null
                    : ContainerLookup.Find<IOpcContainer<Opc.Ua.NodeId>>(this.NodeId.Resolve(resolver))?.Content,
                AttributeId = unchecked((UInt32)(Int32)this.Attribute)
            };
        }

        #endregion
    }
}
