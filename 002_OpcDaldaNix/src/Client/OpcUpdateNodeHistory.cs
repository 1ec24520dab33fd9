using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides a command object used to update historical data associated with a particular node.
    /// </summary>
    [DebuggerDisplay("Update.Node.History: NodeId = {" + nameof(NodeId) + "}")]
    public class OpcUpdateNodeHistory : OpcNodeHistoryCommand
    {
        /// <summary>
        /// Zero means no mode was chosen, so the mode set by the details object is kept.
        /// </summary>
        private OpcHistoryUpdateType updateType;
        /// <summary>
        /// The sequence is stored without being copied and is enumerated when the details are
        /// created, so later changes to its source take effect.
        /// </summary>
        private IEnumerable<OpcValue> values;

        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The node object id.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : base(nodeId)
        {
            // A null sequence is rejected here; an empty one is accepted.
            values.CheckArgumentNull(nameof(values));

            this.values = values;
        }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The node object id.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(OpcNodeId nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        { }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The path of the node object id.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(string nodeId, IEnumerable<OpcValue> values)
            : base(nodeId)
        {
            values.CheckArgumentNull(nameof(values));

            this.values = values;
        }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The path of the node object id.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(string nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        { }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The numeric identifier of the node object id.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(int nodeId, IEnumerable<OpcValue> values)
            : base(nodeId)
        {
            values.CheckArgumentNull(nameof(values));

            this.values = values;
        }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The numeric identifier of the node object id.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(int nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        { }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The path of the node object id.</param>
        /// <param name="namespaceIndex">The default namespace index.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
            : base(nodeId, namespaceIndex)
        {
            values.CheckArgumentNull(nameof(values));

            this.values = values;
        }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The path of the node object id.</param>
        /// <param name="namespaceIndex">The default namespace index.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values)
            : this(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values)
        { }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The numeric identifier of the node object id.</param>
        /// <param name="namespaceIndex">The default namespace index.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
            : base(nodeId, namespaceIndex)
        {
            values.CheckArgumentNull(nameof(values));

            this.values = values;
        }
        /// <summary>Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class.</summary>
        /// <param name="nodeId">The numeric identifier of the node object id.</param>
        /// <param name="namespaceIndex">The default namespace index.</param>
        /// <param name="values">The values to add to the historical data.</param>
        public OpcUpdateNodeHistory(int nodeId, int namespaceIndex, params OpcValue[] values)
            : this(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values)
        {}

        /// <summary>Gets the mode to use when updating the historical data.</summary>
        public OpcHistoryUpdateType UpdateType
        {
            get { return updateType; }
            // Derived commands set the mode; a zero value leaves the default of the details object
            // in place.
            protected set { updateType = value; }
        }

        /// <summary>
        /// Builds the request details when the command runs, resolving the node id against the
        /// given client.
        /// </summary>
        internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client)
        {
            // A null node id is passed through as null instead of being resolved.
            var details = new OpcUpdateNodeHistoryDataDetails(NodeId?.Resolve(client), values);

            // The mode is copied only when it is non-zero, so an unset value never overrides the
            // default of the details object.
            if (updateType != default(int))
            {
                details.UpdateType = updateType;
            }

            return details;
        }
    }
}
