using System;
using System.Collections.Generic;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient
    {
        #region Int32: ReadNodeHistoryAtTime

        /// <summary>
        ///   <para>
        ///   Reads the values of the history of the node with the specified identifier at the specified times.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="times">
        /// The points in time to read.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, int nodeId)
        {
            // The int identifier is wrapped in a command with no namespace index, so the read goes
            // through the same command path as every other overload and the result is keyed by
            // that command's node identifier.
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }

        #endregion

        #region NamespaceIndex: ReadNodeHistoryAtTime

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the node with the specified identifier at the specified time.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="time">
        /// The point in time to read.
        /// </param>
        /// 
        /// <param name="nodeId">
        /// The identifier of the node to read.
        /// </param>
        /// 
        /// <param name="namespaceIndex">
        /// The index for the namespace that is used to qualify the specified node identifier.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, string nodeId, int namespaceIndex)
        {
            // Wraps the string identifier and namespace index in a command; the single-time path
            // below then picks this node's entry out of the dictionary returned for a one-element
            // batch.
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Array form of the string overload; it only differs from the IEnumerable form in which
        /// command overload resolves, and both end in the same multi-time read.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, string nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Passes the times through unchanged, so an empty sequence of times is handed to the
        /// details object as is and nothing here checks it.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, string nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Same as the string overload but with a numeric identifier; the namespace index qualifies
        /// the identifier the same way.
        /// </summary>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, int nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, int nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, int nodeId, int namespaceIndex)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        #endregion

        #region OpcReadNodeHistory: ReadNodeHistoryAtTime

        /// <summary>
        /// Reads the value of the history of the node described by the specified command.
        /// </summary>
        /// 
        /// <param name="time">
        /// The point in time to read.
        /// </param>
        /// 
        /// <param name="command">
        /// The command describing the history of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The OPC node history for the node with the specified identifier.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="command"/> is <see langword="null"/>.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public OpcHistoryValue ReadNodeHistoryAtTime(DateTime time, OpcReadNodeHistory command)
        {
            // The batch is always a single command, so the lookup uses that command's NodeId as
            // the key. If the navigator was not created the batch call returns an empty dictionary
            // and this indexer throws KeyNotFoundException rather than returning null.
            return ReadNodesHistoryAtTime(time, new[] { command })[command.NodeId];
        }
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(DateTime[] times, OpcReadNodeHistory command)
        {
            // Same single-command lookup as the single-time form, but the value is the sequence of
            // values for all requested times.
            return ReadNodesHistoryAtTime(times, new[] { command })[command.NodeId];
        }
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(IEnumerable<DateTime> times, OpcReadNodeHistory command)
        {
            // Indexing by command.NodeId dereferences the command before the batch guard can run,
            // so a null command fails here with a NullReferenceException instead of the documented
            // ArgumentNullException.
            return ReadNodesHistoryAtTime(times, new[] { command })[command.NodeId];
        } 
        #endregion

        #region OpcNodeId[]: ReadNodesHistoryAtTime

        /// <summary>
        ///   <para>
        ///   Reads the value of the history of the nodes with the specified identifiers.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="time">
        /// The point in time to read.
        /// </param>
        /// 
        /// <param name="nodeIds">
        /// The identifiers of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The dictionary mapping nodes with the specified identifiers to their OPC node history.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="nodeIds"/> is <see langword="null"/>.
        /// -or-
        /// The specified <paramref name="nodeIds"/> contains a <see langword="null"/> value.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, IEnumerable<OpcNodeId> nodeIds)
        {
            // Builds at-time details for one point; the server returns the value at or
            // interpolated for that timestamp, depending on its history configuration.
            var details = new OpcReadNodeHistoryAtTimeDetails(time);
            // CreateHistoryNavigator checks each identifier for null and the client state before
            // any request is sent.
            var navigator = CreateHistoryNavigator(details, nodeIds);
            // A null navigator is turned into an empty dictionary so callers always receive a
            // dictionary and never null.
            if (navigator != null)
            {
                // ToValueDictionary yields one value per node, matching the single requested time.
                return navigator.ToValueDictionary();
            }
            return new Dictionary<OpcNodeId, OpcHistoryValue>();
        }

        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, params OpcNodeId[] nodeIds)
        {
            // The cast selects the IEnumerable overload; without it the params call would resolve
            // back to this method and recurse.
            return ReadNodesHistoryAtTime(time, (IEnumerable<OpcNodeId>)nodeIds);
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, IEnumerable<OpcNodeId> nodeIds)
        {
            // Casting to IEnumerable<DateTime> routes the array into the general multi-time
            // overload instead of recursing into this one.
            return ReadNodesHistoryAtTime((IEnumerable<DateTime>)times, nodeIds);
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, params OpcNodeId[] nodeIds)
        {
            // Casting the params array to IEnumerable selects the IEnumerable overload and avoids
            // calling this method again.
            return ReadNodesHistoryAtTime(times, (IEnumerable<OpcNodeId>)nodeIds);
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, IEnumerable<OpcNodeId> nodeIds)
        {
            // All requested times go into one details object, so the server reads every time for
            // every node in a single request.
            var details = new OpcReadNodeHistoryAtTimeDetails(times);
            var navigator = CreateHistoryNavigator(details, nodeIds);
            if (navigator != null)
            {
                // ToValuesDictionary maps each node to its sequence of values, one entry per
                // requested time in the server's order.
                return navigator.ToValuesDictionary();
            }
            // An empty dictionary stands in for a navigator that was not created, so the return is
            // never null.
            return new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, params OpcNodeId[] nodeIds)
        {
            return ReadNodesHistoryAtTime(times, (IEnumerable<OpcNodeId>)nodeIds);
        }

        #endregion

        #region OpcReadNodeHistory[]: ReadNodesHistoryAtTime

        /// <summary>
        ///   <para>
        ///   Reads the values of the history of the nodes with the specified identifiers.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="time">
        /// The point in time to read.
        /// </param>
        /// 
        /// <param name="commands">
        /// The commands describing the history of the node to read.
        /// </param>
        /// 
        /// <returns>
        /// The dictionary mapping IDs of nodes to their OPC node history values.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="commands"/> is <see langword="null"/>.
        /// -or-
        /// The specified <paramref name="commands"/> contains a <see langword="null"/> value.
        /// </exception>
        /// 
        /// <exception cref="ObjectDisposedException">
        /// The client has already been disposed.
        /// </exception>
        /// 
        /// <exception cref="InvalidOperationException">
        /// The client is not connected to the server.
        /// -or-
        /// The client does not have a valid subscription.
        /// </exception>
        /// 
        /// <exception cref="OpcException">
        /// The communication with the server caused a native error reported through OPC UA status code.
        /// </exception>
        /// 
        /// <exception cref="Exception">
        /// The communication with the server failed.
        /// </exception>
        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, IEnumerable<OpcReadNodeHistory> commands)
        {
            // One at-time details object is shared by all commands, so every node is read at the
            // same instant.
            var details = new OpcReadNodeHistoryAtTimeDetails(time);
            var navigator = CreateHistoryNavigator(details, commands);
            if (navigator != null)
            {
                // One value per node, keyed by each command's node identifier.
                return navigator.ToValueDictionary();
            }
            return new Dictionary<OpcNodeId, OpcHistoryValue>();
        }

        public IDictionary<OpcNodeId, OpcHistoryValue> ReadNodesHistoryAtTime(DateTime time, params OpcReadNodeHistory[] commands)
        {
            // The cast prevents the params overload from resolving to itself.
            return ReadNodesHistoryAtTime(time, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, IEnumerable<OpcReadNodeHistory> commands)
        {
            // The cast routes the array into the general multi-time, multi-command overload.
            return ReadNodesHistoryAtTime((IEnumerable<DateTime>)times, commands);
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(DateTime[] times, params OpcReadNodeHistory[] commands)
        {
            // The cast to IEnumerable selects the general overload rather than recursing into this
            // one.
            return ReadNodesHistoryAtTime(times, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, IEnumerable<OpcReadNodeHistory> commands)
        {
            // All commands share the same list of times.
            var details = new OpcReadNodeHistoryAtTimeDetails(times);
            var navigator = CreateHistoryNavigator(details, commands);
            if (navigator != null)
            {
                // Each node maps to the values it has at the requested times.
                return navigator.ToValuesDictionary();
            }
            return new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryAtTime(IEnumerable<DateTime> times, params OpcReadNodeHistory[] commands)
        {
            // The cast to IEnumerable keeps the params call from recursing.
            return ReadNodesHistoryAtTime(times, (IEnumerable<OpcReadNodeHistory>)commands);
        }
        #endregion
    }
}
