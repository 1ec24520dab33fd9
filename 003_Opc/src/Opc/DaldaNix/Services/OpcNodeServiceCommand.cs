using System;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides the base class for node related service commands.
    /// </summary>
    public abstract class OpcNodeServiceCommand : OpcServiceCommand
    {
        /// <summary>
        /// Set only through SetNodeId, so derived commands can change it while callers see it as
        /// read-only.
        /// </summary>
        OpcNodeId _nodeId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        protected OpcNodeServiceCommand(OpcNodeId nodeId)
        {
            // Rejects a null node id before anything is stored. The false argument is passed
            // through to the guard unchanged.
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            // The id is stored before the null-identifier check, so the stored value is already in
            // place when that check throws.
            SetNodeId(nodeId);

            // SupportsNullNodeId is virtual and is read here during construction, so an override
            // runs before the derived constructor body. It must not depend on state set there.
            if (!SupportsNullNodeId)
            {
                // By default an id whose IsNull is true is refused. Only commands that override
                // SupportsNullNodeId to return true accept it.
                DenyNullIdentifier(nodeId, nameof(nodeId));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        protected OpcNodeServiceCommand(byte[] nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeServiceCommand(byte[] nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="nodeNamespace">The namespace of the node to create a node id for.</param>
        protected OpcNodeServiceCommand(byte[] nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        protected OpcNodeServiceCommand(Guid nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeServiceCommand(Guid nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="nodeNamespace">The namespace of the node to create a node id for.</param>
        protected OpcNodeServiceCommand(Guid nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        protected OpcNodeServiceCommand(int nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeServiceCommand(int nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="nodeNamespace">The namespace of the node to create a node id for.</param>
        protected OpcNodeServiceCommand(int nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        protected OpcNodeServiceCommand(uint nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeServiceCommand(uint nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="nodeNamespace">The namespace of the node to create a node id for.</param>
        protected OpcNodeServiceCommand(uint nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        protected OpcNodeServiceCommand(string nodeId)
            : this(OpcNodeId.FromStringIdentifier(nodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="namespaceIndex">The index of the urn namespace node to create a node id for.</param>
        protected OpcNodeServiceCommand(string nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        /// <param name="nodeId">The node id of the node which should be handled.</param>
        /// <param name="nodeNamespace">The namespace of the node to create a node id for.</param>
        protected OpcNodeServiceCommand(string nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeServiceCommand" /> class.
        /// </summary>
        private protected OpcNodeServiceCommand()
        {
        }

        /// <summary>
        /// Gets the node id of the node which should be handled.
        /// </summary>
        public OpcNodeId NodeId
        {
            // Stays null when the command was built through the parameterless constructor and
            // SetNodeId was never called.
            get { return _nodeId; }
        }

        /// <summary>
        /// Stores the value without checks. Unlike the public constructors, this does not enforce
        /// the null-identifier rule.
        /// </summary>
        private protected void SetNodeId(OpcNodeId value)
        {
            _nodeId = value;
        }

        /// <summary>
        /// Indicates whether or not this command supports the use of a null <see cref="OpcNodeId"/>.
        /// </summary>
        protected virtual bool SupportsNullNodeId
        {
            // Defaults to false, so every command refuses a null identifier unless a derived type
            // opts in.
            get { return false; }
        }

        /// <summary>
        /// Throws an exception, if a null <see cref="OpcNodeId"/> can not be specified.
        /// </summary>
        protected void DenyNullIdentifier(OpcNodeId value, string valueName)
        {
            // Reads IsNull directly, so the caller must already have ruled out a null reference.
            if (value.IsNull)
            {
                // The exception carries the value name as its parameter name; a null name is
                // replaced with an empty string.
                throw new ArgumentException($"The '{valueName}' can not be a null identifier (OpcNodeId.IsNull is equals true).", valueName ?? string.Empty);
            }
        }
    }
}
