using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a request to alter the historical raw and modified data of an OPC UA
    /// information model node.
    /// </summary>
    /// <remarks>
    /// This class updates historical raw and modified data of an OPC UA information model
    /// node (non-Aggregating Historian).
    /// </remarks>
    [DebuggerDisplay("Update.Node.History: NodeId = {NodeId}")]
    public class OpcUpdateNodeHistory : OpcNodeHistoryCommand
    {
        private OpcHistoryUpdateType updateType;
        private IEnumerable<OpcValue> values;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID.
        /// </summary>
        /// <param name="nodeId">The unique ID of the node in the server's address space that
        /// is used to identify the history to be updated.</param>
        /// <param name="values">The list of values to insert, delete, replace, or update in
        /// the history of the node.</param>
        public OpcUpdateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : base(nodeId)
        {
            // The sequence is stored as given and is not copied; it is enumerated only when the
            // details are created, so changes made to it before then are included.
            ArgumentGuard.ThrowIfNullDeep(values, "values", false);

            this.values = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID.
        /// </summary>
        /// <param name="nodeId">The unique ID of the node in the server's address space that
        /// is used to identify the history to be updated.</param>
        /// <param name="values">The values to insert, delete, replace, or update in the history
        /// of the node.</param>
        public OpcUpdateNodeHistory(OpcNodeId nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID string.
        /// </summary>
        /// <param name="nodeId">The unique string value that identifies the history within
        /// the server to be updated.</param>
        /// <param name="values">The list of values to insert, delete, replace, or update in
        /// the history of the node.</param>
        public OpcUpdateNodeHistory(string nodeId, IEnumerable<OpcValue> values)
            : base(nodeId)
        {
            // The string ID overload keeps the same rules as the other overloads: the values must
            // not be null.
            ArgumentGuard.ThrowIfNullDeep(values, "values", false);

            this.values = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID string.
        /// </summary>
        /// <param name="nodeId">The unique string that identifies the history within the
        /// server to be updated.</param>
        /// <param name="values">The values to insert, delete, replace, or update in the history
        /// of the node.</param>
        public OpcUpdateNodeHistory(string nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID.
        /// </summary>
        /// <param name="nodeId">The unique numeric value that identifies the history within the
        /// server to be updated.</param>
        /// <param name="values">The list of values to insert, delete, replace, or update in the
        /// history of the node.</param>
        public OpcUpdateNodeHistory(int nodeId, IEnumerable<OpcValue> values)
            : base(nodeId)
        {
            // The numeric ID overload keeps the same rules as the other overloads: the values must
            // not be null.
            ArgumentGuard.ThrowIfNullDeep(values, "values", false);

            this.values = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID.
        /// </summary>
        /// <param name="nodeId">The unique numeric value that identifies the history within the
        /// server to be updated.</param>
        /// <param name="values">The values to insert, delete, replace, or update in the history
        /// of the node.</param>
        public OpcUpdateNodeHistory(int nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID string and index of the namespace where the node is located.
        /// </summary>
        /// <param name="nodeId">The unique string value that identifies the history within the
        /// server to be updated.</param>
        /// <param name="namespaceIndex">The index of the namespace where the node is located.
        /// </param>
        /// <param name="values">The list of values to insert, delete, replace, or update in the
        /// history of the node.</param>
        public OpcUpdateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
            : base(nodeId, namespaceIndex)
        {
            // The string ID and namespace overload keeps the same rules as the other overloads:
            // the values must not be null.
            ArgumentGuard.ThrowIfNullDeep(values, "values", false);

            this.values = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID string and index of the namespace where the node is located.
        /// </summary>
        /// <param name="nodeId">The unique string that identifies the history within the server
        /// to be updated.</param>
        /// <param name="namespaceIndex">The index of the namespace where the node is located.
        /// </param>
        /// <param name="values">The values to insert, delete, replace, or update in the history
        /// of the node.</param>
        public OpcUpdateNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values)
            : this(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID and index of the namespace where the node is located.
        /// </summary>
        /// <param name="nodeId">The unique numeric value that identifies the history within
        /// the server to be updated.</param>
        /// <param name="namespaceIndex">The index of the namespace where the node is located.
        /// </param>
        /// <param name="values">The list of values to insert, delete, replace, or update in
        /// the history of the node.</param>
        public OpcUpdateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
            : base(nodeId, namespaceIndex)
        {
            // The numeric ID and namespace overload keeps the same rules as the other overloads:
            // the values must not be null.
            ArgumentGuard.ThrowIfNullDeep(values, "values", false);

            this.values = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcUpdateNodeHistory"/> class that
        /// updates historical raw and modified values of the node described by the specified
        /// OPC UA node ID and index of the namespace where the node is located.
        /// </summary>
        /// <param name="nodeId">The unique numeric value that identifies the history within the
        /// server to be updated.</param>
        /// <param name="namespaceIndex">The index of the namespace where the node is located.
        /// </param>
        /// <param name="values">The values to insert, delete, replace, or update in the history
        /// of the node.</param>
        public OpcUpdateNodeHistory(int nodeId, int namespaceIndex, params OpcValue[] values)
            : this(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values)
        {
        }

        /// <summary>
        /// Gets the type of update operation to be performed on the node's history.
        /// </summary>
        public OpcHistoryUpdateType UpdateType
        {
            get { return updateType; }
            // Only subclasses can set the update type; while it keeps its default value, the
            // details keep whatever type they set themselves.
            protected set { updateType = value; }
        }

        internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client)
        {
            // The node ID is resolved against the client when the command runs, so a namespace
            // index is mapped through that client's session.
            var details = new OpcUpdateNodeHistoryDataDetails(NodeId?.Resolve(client), values);

            // The default value means no choice was made, so nothing is written over the details'
            // own setting.
            if (UpdateType != default(OpcHistoryUpdateType))
                details.UpdateType = UpdateType;

            return details;
        }
    }
}
