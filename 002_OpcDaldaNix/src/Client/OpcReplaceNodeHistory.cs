using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides information about a <see cref="HistoryServiceSet.Update" /> service command.
    /// </summary>
    [DebuggerDisplay("Replace.Node.History: NodeId = {NodeId}")]
    public class OpcReplaceNodeHistory : OpcUpdateNodeHistory
    {
        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            OpcNodeId nodeId,
            IEnumerable<OpcValue> values)
            : base(
                nodeId,
                values)
        {
            // Every constructor sets Replace after the base call, so the base class's default
            // update type never applies to this class.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            OpcNodeId nodeId,
            params OpcValue[] values)
            : base(
                nodeId,
                values)
        {
            // Same as the IEnumerable overload: the update kind is fixed to Replace.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            string nodeId,
            IEnumerable<OpcValue> values)
            : base(
                nodeId,
                values)
        {
            // A string node id is resolved later with the default namespace; the mode is still
            // Replace.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            string nodeId,
            params OpcValue[] values)
            : base(
                nodeId,
                values)
        {
            // Replace mode is forced here as in every other overload.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            int nodeId,
            IEnumerable<OpcValue> values)
            : base(
                nodeId,
                values)
        {
            // Numeric node ids follow the same Replace rule.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            int nodeId,
            params OpcValue[] values)
            : base(
                nodeId,
                values)
        {
            // Params form of the numeric-id overload; still Replace.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="namespaceIndex">
        ///     The OPC UA namespace index of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            string nodeId,
            int namespaceIndex,
            IEnumerable<OpcValue> values)
            : base(
                nodeId,
                namespaceIndex,
                values)
        {
            // With an explicit namespace index the update kind is still set to Replace here.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="namespaceIndex">
        ///     The OPC UA namespace index of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            string nodeId,
            int namespaceIndex,
            params OpcValue[] values)
            : base(
                nodeId,
                namespaceIndex,
                values)
        {
            // Params form of the namespaced string id; Replace is set the same way.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="namespaceIndex">
        ///     The OPC UA namespace index of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            int nodeId,
            int namespaceIndex,
            IEnumerable<OpcValue> values)
            : base(
                nodeId,
                namespaceIndex,
                values)
        {
            // A numeric id with a namespace is set to Replace the same way.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReplaceNodeHistory" />
        ///     class using the specified node identifier and value data to update.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to replace the historical data of.
        /// </param>
        /// <param name="namespaceIndex">
        ///     The OPC UA namespace index of the target node to replace the historical data of.
        /// </param>
        /// <param name="values">
        ///     The historical <see cref="OpcValue" /> collection any existing will be replaced with.
        /// </param>
        public OpcReplaceNodeHistory(
            int nodeId,
            int namespaceIndex,
            params OpcValue[] values)
            : base(
                nodeId,
                namespaceIndex,
                values)
        {
            // The last overload also forces Replace, so any new constructor must set it too.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        #endregion
    }
}
