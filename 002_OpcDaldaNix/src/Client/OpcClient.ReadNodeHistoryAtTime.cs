using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Client;

using Opc.DaldaNix.Services;

using static System.FormattableString;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The simple client service of an OPC UA application that maintains a single server connection when used
    /// with the <see cref="OpcClient.Connect()"/> and <see cref="OpcClient.Disconnect"/> methods.
    /// </summary>
    /// <seealso cref="Opc.DaldaNix.OpcApplicationInstance{TTransport, TSecurity}" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcBrowseService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcCallMethodsService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcReadNodesService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcReadNodesHistoryService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcWriteNodesService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcRegisterNodesService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcTranslatePathsService" />
    /// <seealso cref="Opc.DaldaNix.Services.IOpcUnregisterNodesService" />
    public partial class OpcClient
        : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver
        , IOpcAddNodesService
        , IOpcAddReferencesService
        , IOpcBrowseService
        , IOpcBrowseNextService
        , IOpcCallMethodsService
        , IOpcDeleteNodesService
        , IOpcDeleteReferencesService
        , IOpcReadNodesService
        , IOpcReadNodesHistoryService
        , IOpcRegisterNodesService
        , IOpcTranslatePathsService
        , IOpcUnregisterNodesService
        , IOpcUpdateNodesHistoryService
        , IOpcWriteNodesService
    {
        #region IOpcReadNodesService Members

        /// <summary>
        /// Reads the value of an attribute of the specified node ids.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Using this method is simplified to reading only one attribute of multiple nodes.
        /// If you want to use different attributes and/or index ranges for each node to be read use
        /// the overloaded method with the various <see cref="OpcReadNode"/> commands:
        /// <code>
        /// OpcValue[] data = client.ReadNodes(
        ///     new OpcReadNode("ns=ns1id;NodeId1", OpcAttribute.Value),
        ///     new OpcReadNode("ns=ns2id;NodeId2", OpcAttribute.UserWriteMask));
        /// </code>
        /// </remarks>
        /// <param name="attribute">The node attribute that is read.</param>
        /// <param name="nodeIds">The node ids that are read.</param>
        /// <returns>
        /// All read results.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c> or
        /// one of the <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Assigned <paramref name="nodeIds"/> are no valid node ids.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcValue> ReadNodes(OpcAttribute attribute, IEnumerable<OpcNodeId> nodeIds) {
            ArgumentGuard.NotNull(nodeIds, nameof(nodeIds), false);

            // Prepare read commands out of specified node ids...
            var listOfReadCommands = new List<OpcReadNode>();

            int nodeIdIndex = 0;
            foreach (var nodeId in nodeIds) {
                // The index is counted only for entries reached so far, so the reported name
                // points at the first null entry. For example, a null third id reports nodeIds[2].
                ArgumentGuard.NotNull(nodeId, Invariant($"{nameof(nodeIds)}[{nodeIdIndex++}]"), false);
                listOfReadCommands.Add(new OpcReadNode(nodeId, attribute));
            }

            // Read nodes with read commands...
            return ReadNodes(listOfReadCommands);
        }
        /// <summary>
        /// Reads the value of an attribute of the specified node ids.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Using this method is simplified to reading only one attribute of multiple nodes.
        /// If you want to use different attributes and/or index ranges for each node to be read use
        /// the overloaded method with the various <see cref="OpcReadNode"/> commands:
        /// <code>
        /// OpcValue[] data = client.ReadNodes(
        ///     new OpcReadNode("ns=ns1id;NodeId1", OpcAttribute.Value),
        ///     new OpcReadNode("ns=ns2id;NodeId2", OpcAttribute.UserWriteMask));
        /// </code>
        /// </remarks>
        /// <param name="attribute">The node attribute that is read.</param>
        /// <param name="nodeIds">The node ids that are read.</param>
        /// <returns>
        /// All read results.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c> or
        /// one of the <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Assigned <paramref name="nodeIds"/> are no valid node ids.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcValue> ReadNodes(OpcAttribute attribute, params OpcNodeId[] nodeIds)
            => ReadNodes(attribute, (IEnumerable<OpcNodeId>)nodeIds);
        /// <summary>
        /// Reads the value of assigned nodes using the specified read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <remarks>
        /// For using this method you have to define <see cref="OpcReadNode"/> commands:
        /// <code>
        /// OpcValue[] data = client.ReadNodes(
        ///     new OpcReadNode("ns=ns1id;NodeId1", OpcAttribute.Value),
        ///     new OpcReadNode("ns=ns2id;NodeId2", OpcAttribute.UserWriteMask));
        /// </code>
        /// </remarks>
        /// <param name="commands">The read commands that specify which nodes are read and how the value is read.</param>
        /// <returns>
        /// All read results.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c> or
        /// one of the <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Assigned <paramref name="commands"/> are no valid read commands.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcValue> ReadNodes(IEnumerable<OpcReadNode> commands) {
            // The call goes through the interface so that every public overload ends up in the
            // same explicit service implementation.
            return ((IOpcReadNodesService)this).ReadNodes(commands);
        }
        /// <summary>
        /// Reads the value of assigned nodes using the specified read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <remarks>
        /// For using this method you have to define <see cref="OpcReadNode"/> commands:
        /// <code>
        /// OpcValue[] data = client.ReadNodes(
        ///     new OpcReadNode("ns=ns1id;NodeId1", OpcAttribute.Value),
        ///     new OpcReadNode("ns=ns2id;NodeId2", OpcAttribute.UserWriteMask));
        /// </code>
        /// </remarks>
        /// <param name="commands">The read commands that specify which nodes are read and how the value is read.</param>
        /// <returns>
        /// All read results.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c> or
        /// one of the <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Assigned <paramref name="commands"/> are no valid read commands.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcValue> ReadNodes(params OpcReadNode[] commands)
            => ReadNodes((IEnumerable<OpcReadNode>)commands);

        #endregion

        #region IOpcReadNodesHistoryService Members

        /// <summary>
        /// Reads the value of the specified node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time was value is read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The result of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, OpcNodeId nodeId)
        {
            // The node id doubles as the lookup key. If the result has no entry for it, the
            // dictionary indexer throws instead of returning null.
            var results = ReadNodesHistoryAtTime(time, new[] { nodeId });
            return results[nodeId];
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, OpcNodeId nodeId)
        {
            // The lookup by nodeId throws if the server returned no entry for that node.
            return ReadNodesHistoryAtTime(times, new[] { nodeId })[nodeId];
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, OpcNodeId nodeId)
        {
            return ReadNodesHistoryAtTime(times, new[] { nodeId })[nodeId];
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The result of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, string nodeId)
        {
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, string nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, string nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The result of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, int nodeId)
        {
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, int nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, int nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace in that the node identifier is located.</param>
        /// <returns>
        /// The result of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, string nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace in that the node identifier is located.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, string nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace in that the node identifier is located.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, string nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace in that the node identifier is located.</param>
        /// <returns>
        /// The result of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, int nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace in that the node identifier is located.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, int nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the value of the specified node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeId">The identifier of the history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace in that the node identifier is located.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, int nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the value of the specified history node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="command">The read command that specifies which node is read and how the value is read.</param>
        /// <returns>
        /// The result of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="command"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, OpcReadNodeHistory command)
        {
            // The result is keyed by command.NodeId, so the command must carry the same id the
            // navigator keys its results by.
            var results = ReadNodesHistoryAtTime(time, new[] { command });
            return results[command.NodeId];
        }
        /// <summary>
        /// Reads the value of the specified history node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="command">The read command that specifies which node is read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="command"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, OpcReadNodeHistory command)
        {
            return ReadNodesHistoryAtTime(times, new[] { command })[command.NodeId];
        }
        /// <summary>
        /// Reads the value of the specified history node for the given historical times.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="command">The read command that specifies which node is read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="command"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, OpcReadNodeHistory command)
        {
            return ReadNodesHistoryAtTime(times, new[] { command })[command.NodeId];
        }
        /// <summary>
        /// Reads the value of the specified history node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="nodeIds">The identifiers of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, IEnumerable<OpcNodeId> nodeIds)
        {
            var details = new OpcReadNodeHistoryAtTimeDetails(time);
            var navigator = ReadNodesHistory(details, nodeIds);

            // A null navigator gives an empty dictionary, so callers never receive null.
            return navigator?.ToValueDictionary() ?? new Dictionary<OpcNodeId, OpcHistoryValue>();
        }
        /// <summary>
        /// Reads the value of the specified history node for the given historical time.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="nodeIds">The identifiers of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, params OpcNodeId[] nodeIds)
            => ReadNodesHistoryAtTime(time, (IEnumerable<OpcNodeId>)nodeIds);
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeIds">The identifiers of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, IEnumerable<OpcNodeId> nodeIds)
        {
            // The array is passed on as a sequence. A null array reaches the details constructor
            // unchanged.
            return ReadNodesHistoryAtTime((IEnumerable<DateTime>)times, nodeIds);
        }
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeIds">The identifiers of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, params OpcNodeId[] nodeIds)
            => ReadNodesHistoryAtTime(times, (IEnumerable<OpcNodeId>)nodeIds);
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeIds">The identifiers of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, IEnumerable<OpcNodeId> nodeIds)
        {
            var details = new OpcReadNodeHistoryAtTimeDetails(times);
            var navigator = ReadNodesHistory(details, nodeIds);

            // A null navigator gives an empty dictionary here as well.
            return navigator?.ToValuesDictionary() ?? new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="nodeIds">The identifiers of the history node to read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeIds"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, params OpcNodeId[] nodeIds)
            => ReadNodesHistoryAtTime(times, (IEnumerable<OpcNodeId>)nodeIds);
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="commands">The read commands that specify which history nodes are read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// One of the <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, IEnumerable<OpcReadNodeHistory> commands)
        {
            var details = new OpcReadNodeHistoryAtTimeDetails(time);
            var navigator = ReadNodesHistory(details, commands);

            // A null navigator gives an empty dictionary, never null.
            return navigator?.ToValueDictionary() ?? new Dictionary<OpcNodeId, OpcHistoryValue>();
        }
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="time">The historical time from which the value is read.</param>
        /// <param name="commands">The read commands that specify which history nodes are read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// One of the <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, params OpcReadNodeHistory[] commands)
            => ReadNodesHistoryAtTime(time, (IEnumerable<OpcReadNodeHistory>)commands);
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="commands">The read commands that specify which history nodes are read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// One of the <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, IEnumerable<OpcReadNodeHistory> commands)
        {
            // The array is passed on as a sequence, exactly as the node-id overload does.
            return ReadNodesHistoryAtTime((IEnumerable<DateTime>)times, commands);
        }
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="commands">The read commands that specify which history nodes are read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// One of the <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, params OpcReadNodeHistory[] commands)
            => ReadNodesHistoryAtTime(times, (IEnumerable<OpcReadNodeHistory>)commands);
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="commands">The read commands that specify which history nodes are read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, IEnumerable<OpcReadNodeHistory> commands)
        {
            var details = new OpcReadNodeHistoryAtTimeDetails(times);
            var navigator = ReadNodesHistory(details, commands);

            // A null navigator gives an empty dictionary, never null.
            return navigator?.ToValuesDictionary() ?? new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }
        /// <summary>
        /// Reads the value of assigned history nodes using the specified history read commands.
        /// <para>
        /// Waits for completion of the read operation ("Fire and forget") and returns all results.
        /// </para>
        /// </summary>
        /// <param name="times">The historical times from which the values are read.</param>
        /// <param name="commands">The read commands that specify which history nodes are read and how the value is read.</param>
        /// <returns>
        /// The results of the read operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="times"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="OpcConnectionException">
        /// The service has not been connected to the OPC UA server.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// The service has been disposed.
        /// </exception>
        /// <exception cref="OpcException">
        /// Service response has bad status.
        /// </exception>
        /// <exception cref="Opc.DaldaNix.OpcException">
        /// The service operation or the server failed.
        /// <para>
        /// - or -
        /// </para>
        /// Validation operation of service response failed.
        /// </exception>
        /// <exception cref="Opc.Ua.ServiceResultException">
        /// Timeout waiting for task.
        /// </exception>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, params OpcReadNodeHistory[] commands)
            => ReadNodesHistoryAtTime(times, (IEnumerable<OpcReadNodeHistory>)commands);

        #endregion
        #region IOpcReadNodesHistoryService Members

        /// <summary>
        /// A null value means each request's own TimestampsToReturn is used unchanged.
        /// </summary>
        OpcTimestampsToReturn? IOpcReadNodesHistoryService.TimestampsToReturn
        {
            get { return timestampsToReturnValue; }
            set { timestampsToReturnValue = value; }
        }

        OpcReadNodesHistoryResponse IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>.Invoke(OpcReadNodesHistoryRequest request)
        {
            var call = new ReadHistoryCall();
            call.Request = request;

            // The checks run in a fixed order: disposal first, then connection, then licence. A
            // disposed client therefore reports ObjectDisposedException even when it is also
            // disconnected.
            DenyIfIsDisposed();
            DenyIfNotConnected();

            // The licence is checked on every invoke, after the state checks and before any server
            // traffic.
            CheckLicense();

            // Results and diagnostics start as null so that only what this service call produces
            // gets validated and returned.
            call.Results = null;
            call.Diagnostics = null;

            // Use timestamps to return if it is valid...
            request.TimestampsToReturn = timestampsToReturnValue ?? request.TimestampsToReturn;

            // Retrieve content of the history read details...
            call.Details = OpcContainerExtensions.ContentOrDefault<HistoryReadDetails>(request.Details);

            // Await response of node history service call...
            ResponseHeader responseHeader = InvokeSessionService(
                    new Func<Session, ResponseHeader>(call.ExecuteReadHistory),
                    ServiceType.ReadNodesHistory);

            try {
                // ValidateResponse and ValidateDiagnosticInfos throw ServiceResultException when
                // the server's lists do not match the commands sent. That exception is rethrown
                // below as OpcException tagged with the history service type.
                ClientBase.ValidateResponse(call.Results, request.Commands);
                ClientBase.ValidateDiagnosticInfos(call.Diagnostics, request.Commands);
            }
            catch (ServiceResultException sre) {
                throw new OpcException(SystemContext, sre, ServiceType.ReadNodesHistory);
            }

            // The header, results and diagnostics all come from this single session call.
            return new OpcReadNodesHistoryResponse(responseHeader, call.Results, call.Diagnostics);
        }

        /// <summary>
        /// Both arguments must be non-null. Connection, disposal and licence are checked later, in
        /// Invoke.
        /// </summary>
        HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistory(OpcReadHistoryDetails details, IEnumerable<HistoryReadValueId> nodesToRead)
        {
            ArgumentGuard.NotNull(details, nameof(details), false);
            ArgumentGuard.NotNull(nodesToRead, nameof(nodesToRead), false);

            // Only the results reach the caller. The response header and diagnostics are dropped
            // after validation.
            return ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(new OpcReadNodesHistoryRequest(
                details, nodesToRead)).Results;
        }
        HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistory(OpcReadHistoryDetails details, params HistoryReadValueId[] nodesToRead)
        {
            return ((IOpcReadNodesHistoryService)this).ReadNodesHistory(details, (IEnumerable<HistoryReadValueId>)nodesToRead);
        }

        HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistoryModified(OpcReadHistoryDetails details, IEnumerable<HistoryReadValueId> nodesToRead)
        {
            ArgumentGuard.NotNull(details, nameof(details), false);
            ArgumentGuard.NotNull(nodesToRead, nameof(nodesToRead), false);

            // This builds the same request as ReadNodesHistory. Whether raw or modified history
            // comes back depends only on the details passed in.
            return ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(new OpcReadNodesHistoryRequest(
                details, nodesToRead)).Results;
        }
        HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistoryModified(OpcReadHistoryDetails details, params HistoryReadValueId[] nodesToRead)
        {
            return ((IOpcReadNodesHistoryService)this).ReadNodesHistoryModified(details, (IEnumerable<HistoryReadValueId>)nodesToRead);
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, OpcNodeId nodeId)
        {
            var command = new OpcReadNodeHistory(nodeId);
            return ReadNodesHistory(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, string nodeId)
        {
            var command = new OpcReadNodeHistory(nodeId);
            return ReadNodesHistory(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, int nodeId)
        {
            var command = new OpcReadNodeHistory(nodeId);
            return ReadNodesHistory(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, string nodeId, int namespaceIndex)
        {
            var command = new OpcReadNodeHistory(nodeId, namespaceIndex);
            return ReadNodesHistory(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, int nodeId, int namespaceIndex)
        {
            var command = new OpcReadNodeHistory(nodeId, namespaceIndex);
            return ReadNodesHistory(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, OpcReadNodeHistory command)
        {
            return ReadNodesHistory(details, new[] { command });
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, IEnumerable<OpcNodeId> nodeIds)
        {
            // Null entries are rejected while the commands are built, so nothing is sent if any id
            // is null. The reported parameter name does not carry the entry's position.
            ArgumentGuard.NotNull(nodeIds, nameof(nodeIds), false);

            var commands = new List<OpcReadNodeHistory>();
            foreach (var nodeId in nodeIds) {
                ArgumentGuard.NotNull(nodeId, nameof(nodeIds), false);
                commands.Add(new OpcReadNodeHistory(nodeId));
            }

            return ReadNodesHistory(details, commands);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, OpcNodeId[] nodeIds)
        {
            return ReadNodesHistory(details, (IEnumerable<OpcNodeId>)nodeIds);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, IEnumerable<OpcReadNodeHistory> commands)
        {
            // The details, the list and each command are null-checked before any state or licence
            // check. A null argument therefore always reports ArgumentNullException first.
            ArgumentGuard.NotNull(details, nameof(details), false);
            ArgumentGuard.NotNull(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            // Prepare valid nodes to read for history read request...
            var nodesToReadIds = new List<HistoryReadValueId>();
            foreach (var command in commands) {
                // A null command fails here, before any server call. Commands that came earlier in
                // the list have already been converted by then.
                ArgumentGuard.NotNull(command, nameof(commands), false);

                // Get history node to read with attribute value...
                nodesToReadIds.Add(command.ToHistoryReadValueId(this));
            }

            // Only OpcReadNodeHistoryDetails can be open-ended. Any other details type passes
            // through unchanged.
            var actualDetails = details as OpcReadNodeHistoryDetails;
            if (actualDetails?.IsOpenEndedToday() == true) {
                // This changes the caller's details object in place. The start time becomes the
                // time of the first recorded value, found by an extra server read before the real
                // request. If that read finds nothing, the start time comes back as whatever
                // ReadNodesHistoryLatestValue returns for no value.
                actualDetails.StartTime = GetEarliestTime(nodesToReadIds);
            }

            // The command list is walked a second time here, so it must yield the same commands in
            // the same order both times. Each entry of nodesToReadIds is matched to its command
            // only by position.
            int nodeIndex = 0;
            foreach (var command in commands) {
                // This step comes after the earliest-time lookup, so that lookup used the ids
                // exactly as ToHistoryReadValueId built them. Each entry's NodeId is then
                // overwritten with the stack NodeId held by the command. A command whose NodeId is
                // null leaves a null NodeId in its entry.
                nodesToReadIds[nodeIndex++].NodeId = ((IOpcContainer<NodeId>)command.NodeId)?.Content;
            }

            // Return result as an enumerable read view object...
            return OpcNodeHistoryNavigator<OpcHistoryValue>.Create(this, details, nodesToReadIds.ToArray(), ProcessReadHistoryValuesResult, OnGetResultCount);
        }
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(OpcReadHistoryDetails details, OpcReadNodeHistory[] commands)
        {
            return ReadNodesHistory(details, (IEnumerable<OpcReadNodeHistory>)commands);
        }
        private static int OnGetResultCount(HistoryReadResult result)
        {
            // HistoryModifiedData derives from HistoryData in the stack, so this count also serves
            // modified reads. A result that decodes as neither counts as zero values.
            var details = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryData;
            if (details == null) {
                return 0;
            }

            return details.DataValues.Count;
        }
        /// <summary>
        /// This iterator is lazy. Each DataValue becomes an OpcHistoryValue only as the caller
        /// walks the sequence.
        /// </summary>
        private static IEnumerable<OpcHistoryValue> ProcessReadHistoryValuesResult(HistoryReadResult result)
        {
            // An undecodable or empty HistoryData gives zero values instead of throwing.
            var details = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryData;
            if (details == null) {
                yield break;
            }

            int dataValueIndex = 0;

            var dataValues = details.DataValues;
            // The count is taken once, so the loop covers exactly the values present when
            // enumeration starts.
            var dataValueCount = dataValues.Count;
            while (dataValueIndex < dataValueCount)
                yield return new OpcHistoryValue(dataValues[dataValueIndex++]);
        }
        /// <summary>
        /// This is an iterator, so decoding runs only when the navigator enumerates the result, not
        /// when the read is issued.
        /// </summary>
        private static IEnumerable<OpcModifiedHistoryValue> OnProcessReadModifiedHistoryValuesResult(HistoryReadResult result)
        {
            // A result that does not decode as HistoryModifiedData yields an empty sequence rather
            // than an error.
            var details = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryModifiedData;
            if (details == null) {
                yield break;
            }

            var dataValues = details.DataValues;
            var modificationInfos = details.ModificationInfos;

            // ModificationInfos is read at the same index as DataValues. The server must send one
            // modification info per data value, or the indexer throws while the sequence is being
            // enumerated.
            for (int valueIndex = 0; valueIndex < dataValues.Count; valueIndex++)
                yield return new OpcModifiedHistoryValue(dataValues[valueIndex], modificationInfos[valueIndex]);
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, OpcNodeId nodeId)
        {
            var command = new OpcReadNodeHistory(nodeId);
            return HistoryReadModified(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, string nodeId)
        {
            var command = new OpcReadNodeHistory(nodeId);
            return HistoryReadModified(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, int nodeId)
        {
            var command = new OpcReadNodeHistory(nodeId);
            return HistoryReadModified(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, string nodeId, int namespaceIndex)
        {
            var command = new OpcReadNodeHistory(nodeId, namespaceIndex);
            return HistoryReadModified(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, int nodeId, int namespaceIndex)
        {
            var command = new OpcReadNodeHistory(nodeId, namespaceIndex);
            return HistoryReadModified(details, command);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, OpcReadNodeHistory command)
        {
            return HistoryReadModified(details, new[] { command });
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, IEnumerable<OpcNodeId> nodeIds)
        {
            // Every id is null-checked and turned into a command before any client state is
            // checked.
            ArgumentGuard.NotNull(nodeIds, nameof(nodeIds), false);

            var commands = new List<OpcReadNodeHistory>();
            foreach (var nodeId in nodeIds) {
                ArgumentGuard.NotNull(nodeId, nameof(nodeIds), false);
                commands.Add(new OpcReadNodeHistory(nodeId));
            }

            return HistoryReadModified(details, commands);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, OpcNodeId[] nodeIds)
        {
            return HistoryReadModified(details, (IEnumerable<OpcNodeId>)nodeIds);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, IEnumerable<OpcReadNodeHistory> commands)
        {
            // The list and each command are checked for null before the client state and licence
            // checks.
            ArgumentGuard.NotNull(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            // Prepare valid nodes to read for history read request...
            var nodesToReadIds = new List<HistoryReadValueId>();
            foreach (var command in commands) {
                ArgumentGuard.NotNull(command, nameof(commands), false);

                // Get history node to read with attribute value...
                nodesToReadIds.Add(command.ToHistoryReadValueId(this));
            }

            var actualDetails = details as OpcReadNodeHistoryDetails;
            if (actualDetails?.IsOpenEndedToday() == true) {
                // The open-ended start is resolved against modified history rather than raw
                // history, so it can differ from the start a raw read would get.
                actualDetails.StartTime = GetEarliestModifiedTime(nodesToReadIds);
            }

            // The same positional pairing as in ReadNodesHistory applies. The commands must
            // enumerate identically on both passes.
            int nodeIndex = 0;
            foreach (var command in commands) {
                nodesToReadIds[nodeIndex++].NodeId = ((IOpcContainer<NodeId>)command.NodeId)?.Content;
            }

            // Return result as an enumerable read view object...
            return OpcNodeHistoryNavigator<OpcModifiedHistoryValue>.Create(this, details, nodesToReadIds.ToArray(), OnProcessReadModifiedHistoryValuesResult, OnGetResultCount);
        }
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> HistoryReadModified(OpcReadHistoryDetails details, OpcReadNodeHistory[] commands)
        {
            return HistoryReadModified(details, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        private DateTime GetLatestTime(List<HistoryReadValueId> nodesToRead)
        {
            // An unspecified (MinValue) start time with one value per node reads backward from the
            // end. That returns the newest entry stamped before one day past the current UTC time.
            var latestTimeDetails = new OpcReadNodeHistoryRawDetails(DateTime.MinValue, DateTime.UtcNow.AddDays(1), 1);
            var result = ReadNodesHistoryLatestValue(latestTimeDetails, nodesToRead);
            // MinValue stands for no value found and is returned untouched. Any real time is moved
            // one second later so that it can serve as a bound lying past the newest entry. For
            // example, 10:00:00 becomes 10:00:01.
            if (result != DateTime.MinValue) {
                result = result.AddSeconds(1);
            }

            return result;
        }
        private DateTime GetLatestModifiedTime(List<HistoryReadValueId> nodesToRead)
        {
            // This is the modified-history form of the latest-time lookup, with the same one-value
            // backward read and the same one-day margin.
            var latestTimeDetails = new OpcReadNodeHistoryModifiedDetails(DateTime.MinValue, DateTime.UtcNow.AddDays(1), 1);
            var result = ReadNodesHistoryLatestValue(latestTimeDetails, nodesToRead);
            // As in GetLatestTime, MinValue passes through, and a found time is moved one second
            // later.
            if (result != DateTime.MinValue) {
                result = result.AddSeconds(1);
            }

            return result;
        }

        private DateTime GetEarliestTime(List<HistoryReadValueId> nodesToRead)
        {
            // In OPC UA, an unspecified (MinValue) end time with one value per node reads forward
            // from the start. That returns the oldest entry after the stack time base. The extra
            // second keeps the time base itself out of the range.
            var earliestTimeDetails = new OpcReadNodeHistoryRawDetails(Utils.TimeBase.AddSeconds(1), DateTime.MinValue, 1);
            return ReadNodesHistoryLatestValue(earliestTimeDetails, nodesToRead, earliest: true);
        }
        private DateTime GetEarliestModifiedTime(List<HistoryReadValueId> nodesToRead)
        {
            // This is the modified-history form of the earliest-time lookup. It reads forward from
            // one second after the time base and returns at most one entry per node.
            var earliestTimeDetails = new OpcReadNodeHistoryModifiedDetails(Utils.TimeBase.AddSeconds(1), DateTime.MinValue, 1);
            return ReadNodesHistoryLatestValue(earliestTimeDetails, nodesToRead, earliest: true);
        }

        #endregion
    }
}
