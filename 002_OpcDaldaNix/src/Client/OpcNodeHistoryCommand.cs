using System;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents the base class for all OPC node history command objects.
    /// </summary>
    public abstract class OpcNodeHistoryCommand : OpcNodeServiceCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class.
        /// </summary>
        protected OpcNodeHistoryCommand(OpcNodeId nodeId)
            : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class.
        /// </summary>
        protected OpcNodeHistoryCommand(String nodeId)
            : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class.
        /// </summary>
        protected OpcNodeHistoryCommand(Int32 nodeId)
            : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class.
        /// </summary>
        protected OpcNodeHistoryCommand(String nodeId, Int32 namespaceIndex)
            : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class.
        /// </summary>
        protected OpcNodeHistoryCommand(Int32 nodeId, Int32 namespaceIndex)
            : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// Each concrete history command builds its own update details, using the client for
        /// namespace and context data.
        /// </summary>
        internal abstract OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client);
    }
}
