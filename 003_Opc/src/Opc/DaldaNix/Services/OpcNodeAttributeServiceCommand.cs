using System;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides the base class for node related service commands that are operating on node attributes.
    /// </summary>
    public abstract class OpcNodeAttributeServiceCommand : OpcNodeServiceCommand
    {
        /// <summary>
        /// Set only through SetAttribute, so derived commands can change it while callers see it as
        /// read-only.
        /// </summary>
        OpcAttribute _attribute;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        protected OpcNodeAttributeServiceCommand(byte[] nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        protected OpcNodeAttributeServiceCommand(Guid nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        protected OpcNodeAttributeServiceCommand(int nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        protected OpcNodeAttributeServiceCommand(uint nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        protected OpcNodeAttributeServiceCommand(string nodeId)
            : this(OpcNodeId.FromStringIdentifier(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(byte[] nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(Guid nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(int nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(uint nodeId, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(string nodeId, OpcAttribute attribute)
            : this(OpcNodeId.FromStringIdentifier(nodeId), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeAttributeServiceCommand(byte[] nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeAttributeServiceCommand(Guid nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeAttributeServiceCommand(int nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeAttributeServiceCommand(uint nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeAttributeServiceCommand(string nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(byte[] nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(Guid nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(int nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(uint nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(string nodeId, int namespaceIndex, OpcAttribute attribute)
            : this(new OpcNodeId(nodeId, namespaceIndex), attribute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        protected OpcNodeAttributeServiceCommand(OpcNodeId nodeId)
            : this(nodeId, OpcAttribute.Value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which attributes should be handled.</param>
        /// <param name="attribute">The node attribute which should be handled.</param>
        protected OpcNodeAttributeServiceCommand(OpcNodeId nodeId, OpcAttribute attribute)
            : base(nodeId)
        {
            // Runs after the base constructor has already checked the node id, so a rejected id
            // never gets an attribute. Every public overload without an attribute ends up here
            // with the Value attribute as the default. Node ids built from a string identifier go
            // through FromStringIdentifier, while those with a namespace index use the constructor
            // taking the index.
            SetAttribute(attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttributeServiceCommand" /> class.
        /// </summary>
        private protected OpcNodeAttributeServiceCommand()
        {
        }

        /// <summary>
        /// Gets the node attribute which should be handled.
        /// </summary>
        public OpcAttribute Attribute
        {
            // Holds the default value of the type when the command was built through the
            // parameterless constructor and SetAttribute was never called.
            get { return _attribute; }
        }

        /// <summary>
        /// Private protected, so only derived types in this assembly can replace the attribute
        /// after construction.
        /// </summary>
        private protected void SetAttribute(OpcAttribute value)
        {
            _attribute = value;
        }
    }
}
