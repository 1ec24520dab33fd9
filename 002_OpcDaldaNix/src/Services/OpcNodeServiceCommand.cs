/*
 * Holds the target node of a service command and checks it once, at construction. Each public
 * overload builds an OpcNodeId from a raw identifier (bytes, Guid, int, uint or string), with or
 * without a namespace index or namespace. All of them chain to the OpcNodeId constructor. That
 * constructor rejects a null reference, stores the ID, and then rejects an ID whose IsNull is set,
 * unless a derived type returns true from SupportsNullNodeId. The parameterless constructor skips
 * every check, so NodeId stays unset until SetNodeId is called.
 */
using System;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    public abstract class OpcNodeServiceCommand : OpcServiceCommand
    {
        protected OpcNodeServiceCommand(OpcNodeId nodeId)
        {
            // The reference check comes first because SetNodeId and DenyNullIdentifier both assume
            // a non-null OpcNodeId.
            ArgumentValidator.NotNull(nodeId, "nodeId", false);

            this.SetNodeId(nodeId);

            // This virtual property is read while the base constructor runs, before the derived
            // constructor's body. An override must therefore return a value that does not depend
            // on fields set in the derived constructor.
            if (!SupportsNullNodeId)
                DenyNullIdentifier(nodeId, "nodeId");
        }

        protected OpcNodeServiceCommand(byte[] nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        protected OpcNodeServiceCommand(byte[] nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        protected OpcNodeServiceCommand(byte[] nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        protected OpcNodeServiceCommand(Guid nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        protected OpcNodeServiceCommand(Guid nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        protected OpcNodeServiceCommand(Guid nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        protected OpcNodeServiceCommand(int nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        protected OpcNodeServiceCommand(int nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        protected OpcNodeServiceCommand(int nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        protected OpcNodeServiceCommand(uint nodeId)
            : this(new OpcNodeId(nodeId))
        {
        }

        protected OpcNodeServiceCommand(uint nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        protected OpcNodeServiceCommand(uint nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// This overload passes the text to OpcNodeId.FromText. The two overloads below instead
        /// hand the string to the OpcNodeId constructor together with a namespace.
        /// </summary>
        protected OpcNodeServiceCommand(string nodeId)
            : this(OpcNodeId.FromText(nodeId))
        {
        }

        protected OpcNodeServiceCommand(string nodeId, int namespaceIndex)
            : this(new OpcNodeId(nodeId, namespaceIndex))
        {
        }

        protected OpcNodeServiceCommand(string nodeId, OpcNamespace nodeNamespace)
            : this(new OpcNodeId(nodeId, nodeNamespace))
        {
        }

        /// <summary>
        /// Derived types in this assembly use this constructor when the node is not known yet; they
        /// must call SetNodeId themselves, and no null check runs.
        /// </summary>
        private protected OpcNodeServiceCommand()
        {
        }

        private OpcNodeId nodeIdCore;

        public OpcNodeId NodeId
        {
            get { return this.nodeIdCore; }
        }

        private protected void SetNodeId(OpcNodeId nodeId)
        {
            this.nodeIdCore = nodeId;
        }


        /// <summary>
        /// Gets a value indicating whether the type of this service can take a null NodeId.
        /// </summary>
        protected virtual bool SupportsNullNodeId
        {
            get { return false; }
        }

        /// <summary>
        /// Throws only when the ID's IsNull flag is set, so a non-null reference is required. If
        /// valueName is null, the parameter name becomes empty and the message contains an empty
        /// name.
        /// </summary>
        protected void DenyNullIdentifier(OpcNodeId value, string valueName)
        {
            if (value.IsNull)
            {
                throw new ArgumentException("The " + valueName + " cannot be a null node ID.", valueName ?? string.Empty);
            }
        }
    }
}
