using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Services;

// ReSharper disable once CheckNamespace
namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC UA client to connect to a single OPC UA server endpoint.
    /// </summary>
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, 
                                     IOpcNamespaceResolver,
                                     IOpcAddNodesService,
                                     IOpcAddReferencesService,
                                     IOpcBrowseService, 
                                     IOpcBrowseNextService,
                                     IOpcCallMethodsService,
                                     IOpcDeleteNodesService,
                                     IOpcDeleteReferencesService,
                                     IOpcReadNodesService, 
                                     IOpcReadNodesHistoryService,
                                     IOpcRegisterNodesService,
                                     IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>,
                                     IOpcTranslatePathsService, 
                                     IOpcUnregisterNodesService,
                                     IOpcUpdateNodesHistoryService, 
                                     IOpcWriteNodesService
    {
        #region Read History Values

        #region Read Nodes History (Processed)

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, IEnumerable<OpcNodeId> nodeIds)
        {
            // One aggregate id is repeated per node, so the aggregate list and the node list line
            // up by position; three node ids give three copies of the same aggregate id.
            // Enumerable.Count walks nodeIds here and ReadNodesHistory walks it again, so a lazy
            // sequence is enumerated twice and must give the same nodes in the same order both
            // times.
            var details = new OpcReadNodeHistoryProcessedDetails(startTime, endTime, Enumerable.Repeat(aggregateType, Enumerable.Count(nodeIds))) {
                // The interval is set after construction, so the one value applies to every node
                // in the request.
                AggregateInterval = aggregateInterval
            };

            // The node ids and the details are passed together, and the server pairs each node
            // with the aggregate at the same position.
            var response = ReadNodesHistory(details, nodeIds);
            // A null response is turned into an empty dictionary, so callers of this overload
            // never receive null.
            if (response != null)
            {
                // The navigator is flattened into one entry per node id. A node id given twice
                // ends up under a single key.
                return response.ToValuesDictionary();
            }

            // An empty dictionary means no response came back. It does not by itself show that a
            // node has no history.
            return new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, IEnumerable<OpcNodeId> nodeIds)
        {
            // The aggregate enum is mapped to its node id, and the call goes to the overload that
            // builds the request.
            return ReadNodesHistoryProcessed(
                startTime, 
                endTime, 
                OpcAggregate.GetTypeId(aggregateType),
                aggregateInterval, 
                nodeIds);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, params OpcNodeId[] nodeIds)
        {
            // This overload passes no interval. The call resolves to the overload that uses
            // commands instead, so this only compiles if the ids convert to OpcReadNodeHistory.
            // Check which overload is chosen before changing parameter types.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, params OpcNodeId[] nodeIds)
        {
            // This is forwarded without an interval, and overload resolution decides which target
            // runs. Renaming or retyping the target overloads can silently change which one this
            // calls.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, params OpcNodeId[] nodeIds)
        {
            // The cast to IEnumerable makes this call go to the node id overload that builds the
            // request, and stops it from recursing into this params overload.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, params OpcNodeId[] nodeIds)
        {
            // The cast stops this from calling itself and selects the IEnumerable overload with
            // the explicit interval.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, IEnumerable<OpcReadNodeHistory> commands)
        {
            // With no interval given, 0 is sent as the aggregate interval. Any meaning of 0 is
            // left to the server.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, 0d, commands);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, IEnumerable<OpcReadNodeHistory> commands)
        {
            // The enum is resolved to its aggregate node id here. The interval default of 0 is
            // then applied by the node id overload.
            return ReadNodesHistoryProcessed(
                startTime, 
                endTime, 
                OpcAggregate.GetTypeId(aggregateType),
                commands);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(
            DateTime startTime, 
            DateTime endTime,
            OpcNodeId aggregateType, 
            double aggregateInterval, 
            IEnumerable<OpcReadNodeHistory> commands)
        {
            // One aggregate id is created per command, so each command gets the same aggregate at
            // its own position; two commands give two copies. commands is counted here and
            // enumerated again below, so it must produce the same items in the same order both
            // times.
            var details = new OpcReadNodeHistoryProcessedDetails(startTime, endTime, Enumerable.Repeat(aggregateType, Enumerable.Count(commands))) {
                AggregateInterval = aggregateInterval
            };

            // The per command settings travel with the shared processed details in one request.
            var response = ReadNodesHistory(details, commands);
            // A null navigator gives an empty dictionary below rather than null.
            if (response != null)
            {
                // Results are keyed by node id. Two commands for the same node collapse into one
                // entry.
                return response.ToValuesDictionary();
            }

            // Callers can rely on a non null, possibly empty dictionary.
            return new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, IEnumerable<OpcReadNodeHistory> commands)
        {
            // This is the enum variant. Only the aggregate id lookup differs from the node id
            // overload.
            return ReadNodesHistoryProcessed(
                startTime, 
                endTime, 
                OpcAggregate.GetTypeId(aggregateType),
                aggregateInterval, 
                commands);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, params OpcReadNodeHistory[] commands)
        {
            // The cast avoids recursing into this params overload and selects the IEnumerable
            // command overload, where the interval defaults to 0.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, params OpcReadNodeHistory[] commands)
        {
            // The cast makes the call go to the IEnumerable command overload with the enum
            // aggregate.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The identifier of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(
            DateTime startTime, 
            DateTime endTime,
            OpcNodeId aggregateType, 
            double aggregateInterval, 
            params OpcReadNodeHistory[] commands)
        {
            // The cast selects the IEnumerable overload that builds the request.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Reads the historical values for a set of nodes with an aggregate filter.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the values to read.
        /// </param>
        /// <param name="endTime">
        /// The end time of the values to read.
        /// </param>
        /// <param name="aggregateType">
        /// The type of an aggregate function.
        /// </param>
        /// <param name="aggregateInterval">
        /// The interval between values, when aggregating historical values.
        /// </param>
        /// <param name="commands">
        /// A collection of read node history commands, which should be executed.
        /// </param>
        /// <returns>
        /// A dictionary containing the historical values read for each node id.
        /// </returns>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, params OpcReadNodeHistory[] commands)
        {
            // The cast selects the IEnumerable command overload with the enum aggregate and the
            // explicit interval.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        #endregion

        #region Read Node History

        /// <summary>
        /// Reads the last historical values for a single node.
        /// </summary>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, OpcNodeId nodeId)
        {
            // A single node is passed as a one element params array to the multi node variant. The
            // returned navigator can page through values in chunks of numberOfValues.
            return ReadNodesHistory(numberOfValues, nodeId);
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting at the specified time.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, OpcNodeId nodeId)
        {
            // A null startTime is passed through unchanged. The details then fall back to their
            // own StartTime.
            return ReadNodesHistory(startTime, numberOfValues, nodeId);
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcNodeId nodeId)
        {
            // Null times are forwarded as they are. The limit numberOfValues applies to each read
            // step, not to the total.
            return ReadNodesHistory(startTime, endTime, numberOfValues, nodeId);
        }

        /// <summary>
        /// Reads the raw historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, OpcNodeId nodeId)
        {
            // The result is looked up by the same node id that was requested. A node the server
            // answered with a bad status (one without history, an unknown node) throws with that
            // status; one that has no values gives an empty array.
            var history = ReadNodesHistory(startTime, endTime, nodeId);
            if (history is OpcNodeHistoryDictionary<IEnumerable<OpcHistoryValue>> nodeHistory && nodeHistory.TryGetBadStatus(nodeId, out var badStatus))
            {
                throw new OpcException(SystemContext, badStatus, ServiceType.ReadNodesHistory);
            }
            return history.TryGetValue(nodeId, out var historyValues) ? historyValues : Array.Empty<OpcHistoryValue>();
        }

        /// <summary>
        /// Reads the last historical values for a single node.
        /// </summary>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, string nodeId)
        {
            // The string is wrapped in a command so the node id is resolved on the command path
            // rather than through OpcNodeId overloads.
            return ReadNodesHistory(numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting at the specified time.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, string nodeId)
        {
            // The string id is wrapped as a command, and startTime is forwarded even when null.
            return ReadNodesHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId)
        {
            // This goes to the single command overload, which in turn calls the multi node read.
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the raw historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, string nodeId)
        {
            // An empty array comes back when no history exists for the node. The command's own
            // NodeId is used as the lookup key.
            return ReadNodeHistory(startTime, endTime, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the last historical values for a single node.
        /// </summary>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, int nodeId)
        {
            // The numeric id is wrapped as a command with no namespace index, so the command
            // decides which namespace it falls in.
            return ReadNodeHistory(numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting at the specified time.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, int nodeId)
        {
            // This is the numeric id variant. Null start handling is the same as in the other
            // overloads.
            return ReadNodeHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId)
        {
            // The numeric id is wrapped as a command before the range read.
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the raw historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int nodeId)
        {
            // This is the numeric id variant of the raw range read. It never returns null.
            return ReadNodeHistory(startTime, endTime, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads the last historical values for a single node.
        /// </summary>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, string nodeId, int namespaceIndex)
        {
            // The namespace index is bound into the command, so the id is only meaningful in that
            // namespace.
            return ReadNodeHistory(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting at the specified time.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, string nodeId, int namespaceIndex)
        {
            // The string id and the namespace index are combined into one command.
            return ReadNodeHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId, int namespaceIndex)
        {
            // The namespace index travels with the command and is not part of the details.
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the raw historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, string nodeId, int namespaceIndex)
        {
            // The result is found under the command's NodeId. That id includes the namespace, so
            // the string and index must match what the server reports back.
            return ReadNodeHistory(startTime, endTime, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the last historical values for a single node.
        /// </summary>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, int nodeId, int namespaceIndex)
        {
            // The numeric id and the namespace index are combined into one command.
            return ReadNodeHistory(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting at the specified time.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, int nodeId, int namespaceIndex)
        {
            // This is the numeric and namespace variant with only a start time.
            return ReadNodeHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the last historical values for a single node, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">The start time of the values to read.</param>
        /// <param name="endTime">The end time of the values to read.</param>
        /// <param name="numberOfValues">The maximum number of values to read.</param>
        /// <param name="nodeId">
        /// A node id, for which the historical values should be read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, in which the node id is understood.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId, int namespaceIndex)
        {
            // This is the numeric and namespace variant with both times and a per step limit.
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads the last historical values for a single node with a custom detail settings.
        /// </summary>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="command">
        /// The read history node command, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node with the specified node
        /// id.
        /// </returns>
        /// <seealso cref="OpcReadNodeHistory"/>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, OpcReadNodeHistory command)
        {
            // A single command is passed as a one element array. The command's own settings stay
            // as they are.
            return ReadNodesHistory(numberOfValues, command);
        }

        /// <summary>
        /// Reads the last historical values for a single node with a custom detail settings, starting at
        /// the specified time.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="command">
        /// The read history node command, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node with the specified node
        /// id.
        /// </returns>
        /// <seealso cref="OpcReadNodeHistory"/>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, OpcReadNodeHistory command)
        {
            // The explicit startTime goes into the shared details. A null value leaves the
            // StartTime default in effect.
            return ReadNodesHistory(startTime, numberOfValues, command);
        }

        /// <summary>
        /// Reads the last historical values for a single node with a custom detail settings, starting and
        /// ending at the specified times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="command">
        /// The read history node command, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the node with the specified node
        /// id.
        /// </returns>
        /// <seealso cref="OpcReadNodeHistory"/>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcReadNodeHistory command)
        {
            // The times and the limit form the raw details, and the command is sent with them.
            return ReadNodesHistory(startTime, endTime, numberOfValues, command);
        }

        /// <summary>
        /// Reads the raw historical values for a single node with a custom detail settings, starting and
        /// ending at the specified times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="command">
        /// The read history node command, which should be executed.
        /// </param>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, OpcReadNodeHistory command)
        {
            // command must not be null, because its NodeId is read after the call. A node the server
            // answered with a bad status throws with that status; a missing entry gives an empty
            // array.
            var history = ReadNodesHistory(startTime, endTime, command);
            if (history is OpcNodeHistoryDictionary<IEnumerable<OpcHistoryValue>> nodeHistory && nodeHistory.TryGetBadStatus(command.NodeId, out var badStatus))
            {
                throw new OpcException(SystemContext, badStatus, ServiceType.ReadNodesHistory);
            }
            return history.TryGetValue(command.NodeId, out var historyValues) ? historyValues : Array.Empty<OpcHistoryValue>();
        }

        #endregion

        #region Read Nodes History (Raw)

        /// <summary>
        /// Reads the last historical values for a set of nodes.
        /// </summary>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified node
        /// id's.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, IEnumerable<OpcNodeId> nodeIds)
        {
            // This uses the count only constructor, so the start and end times come from the
            // defaults of the raw details.
            var details = new OpcReadNodeHistoryRawDetails(numberOfValues);
            // The navigator is returned as is and is not flattened, so later reads can page on. A
            // null navigator is passed through to the caller.
            var navigator = ReadNodesHistory(details, nodeIds);

            // Unlike the dictionary overloads, this can return null if the inner read returns
            // null.
            return navigator;
        }

        /// <summary>
        /// Reads the last historical values for a set of nodes, starting at the specified time.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified node
        /// id's.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds)
        {
            // Only the start is fixed. The end and the paging still come from the raw details.
            var details = new OpcReadNodeHistoryRawDetails(startTime, numberOfValues);
            // The navigator is returned without a null check.
            var navigator = ReadNodesHistory(details, nodeIds);

            return navigator;
        }

        /// <summary>
        /// Reads the last historical values for a set of nodes, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified node
        /// id's.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds)
        {
            // Both times and the per step limit form the raw details.
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime, numberOfValues);
            var navigator = ReadNodesHistory(details, nodeIds);

            return navigator;
        }

        /// <summary>
        /// Reads the raw historical values for a set of nodes, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, IEnumerable<OpcNodeId> nodeIds)
        {
            // With no value count, the read is not limited to a number of values. The range alone
            // decides what is returned.
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime);
            var navigator = ReadNodesHistory(details, nodeIds);

            // A null navigator is mapped to an empty dictionary, so this overload never returns
            // null.
            if (navigator != null)
            {
                // All values of the navigator are collected into one dictionary keyed by node id.
                return navigator.ToValuesDictionary();
            }

            return new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Reads the last historical values for a set of nodes.
        /// </summary>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified node
        /// id's.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, params OpcNodeId[] nodeIds)
        {
            // The cast selects the IEnumerable overload and keeps this from calling itself.
            return ReadNodesHistory(numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the last historical values for a set of nodes, starting at the specified time.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified node
        /// id's.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, params OpcNodeId[] nodeIds)
        {
            // The cast selects the IEnumerable overload with a start time.
            return ReadNodesHistory(startTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the last historical values for a set of nodes, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified node
        /// id's.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcNodeId[] nodeIds)
        {
            // The cast selects the IEnumerable overload with both times.
            return ReadNodesHistory(startTime, endTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the raw historical values for a set of nodes, starting and ending at the specified
        /// times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="nodeIds">
        /// A collection of node id's, for which the historical values should be read.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, params OpcNodeId[] nodeIds)
        {
            // The cast selects the dictionary returning IEnumerable overload.
            return ReadNodesHistory(startTime, endTime, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Reads the last historical values with custom detail settings for a set of nodes.
        /// </summary>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="commands">
        /// A collection of read history node commands, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified
        /// read node history commands.
        /// </returns>
        /// <seealso cref="OpcReadNodeHistory"/>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, IEnumerable<OpcReadNodeHistory> commands)
        {
            // These are the same details as the node id variant, but each command brings its own
            // node settings.
            var details = new OpcReadNodeHistoryRawDetails(numberOfValues);
            // The navigator, which may be null, is returned unchanged.
            var navigator = ReadNodesHistory(details, commands);

            return navigator;
        }

        /// <summary>
        /// Reads the last historical values with custom detail settings for a set of nodes, starting at
        /// the specified time.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="commands">
        /// A collection of read history node commands, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified
        /// read node history commands.
        /// </returns>
        /// <seealso cref="OpcReadNodeHistory"/>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands)
        {
            // Only the start time is fixed in the shared details.
            var details = new OpcReadNodeHistoryRawDetails(startTime, numberOfValues);
            var navigator = ReadNodesHistory(details, commands);

            return navigator;
        }

        /// <summary>
        /// Reads the last historical values with custom detail settings for a set of nodes, starting and
        /// ending at the specified times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="commands">
        /// A collection of read history node commands, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified
        /// read node history commands.
        /// </returns>
        /// <seealso cref="OpcReadNodeHistory"/>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands)
        {
            // The same details are shared by every command in the set.
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime, numberOfValues);
            var navigator = ReadNodesHistory(details, commands);

            return navigator;
        }

        /// <summary>
        /// Reads the raw historical values with custom detail settings for a set of nodes, starting and
        /// ending at the specified times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="commands">
        /// A collection of read history node commands, which should be executed.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, IEnumerable<OpcReadNodeHistory> commands)
        {
            // This is a range only raw read without a value limit.
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime);
            var navigator = ReadNodesHistory(details, commands);

            // Null is turned into an empty dictionary so callers do not need a null check.
            if (navigator != null)
            {
                // Entries are keyed by node id. Duplicate commands for one node share one key.
                return navigator.ToValuesDictionary();
            }

            return new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Reads the last historical values with a custom detail settings for a set of nodes.
        /// </summary>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="commands">
        /// The read history node commands, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified
        /// read node history commands.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, params OpcReadNodeHistory[] commands)
        {
            // The cast avoids recursing into this params overload.
            return ReadNodesHistory(numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Reads the last historical values with a custom detail settings for a set of nodes, starting at
        /// the specified time.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="commands">
        /// The read history node commands, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified
        /// read node history commands.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, params OpcReadNodeHistory[] commands)
        {
            // The cast avoids recursing into this params overload.
            return ReadNodesHistory(startTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Reads the last historical values with a custom detail settings for a set of nodes, starting and
        /// ending at the specified times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="numberOfValues">
        /// The maximum number of values to read in a single iteration.
        /// </param>
        /// <param name="commands">
        /// The read history node commands, which should be executed.
        /// </param>
        /// <returns>
        /// An object that allows to navigate to the historical values for the nodes with the specified
        /// read node history commands.
        /// </returns>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcReadNodeHistory[] commands)
        {
            // The cast avoids recursing into this params overload.
            return ReadNodesHistory(startTime, endTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Reads the raw historical values with a custom detail settings for a set of nodes, starting and
        /// ending at the specified times.
        /// </summary>
        /// <param name="startTime">
        /// The time indicating where the values should start. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.StartTime"/> will be used.
        /// </param>
        /// <param name="endTime">
        /// The time indicating where the values should end. If not specified, this property
        /// <see cref="OpcReadHistoryDetails.EndTime"/> will be used.
        /// </param>
        /// <param name="commands">
        /// The read history node commands, which should be executed.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, params OpcReadNodeHistory[] commands)
        {
            // The cast avoids recursing into this params overload.
            return ReadNodesHistory(startTime, endTime, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        #endregion

        #endregion

        #region Read Node Values (Simple)

        /// <summary>
        /// Reads value of a single node.
        /// </summary>
        /// <param name="node">
        /// The node for which the value should be read.
        /// </param>
        /// <returns>
        /// The read value of the node from the server.
        /// </returns>
        public OpcValue ReadNodeValue(IOpcNodeValue node)
        {
            // A null node is rejected before any server call, so a missing argument never reaches
            // the server.
            ArgumentGuard.NotNull(node, nameof(node), false);

            // The read command is built from the node's descriptor, so the node's own id and
            // attribute decide what is read.
            var command = OpcReadNode.FromDescriptor(node);

            // The read happens before any local update. If the read throws, the node object is
            // left unchanged.
            var value = ReadNode(command);
            // Only nodes that are OpcValue instances are updated in place. Other IOpcNodeValue
            // implementations just get the value returned.
            if (node is OpcValue opcValue)
            {
                opcValue.Update(value);
            }
            
            return value;
        }

        /// <summary>
        /// Reads values of multiple nodes.
        /// </summary>
        /// <param name="nodes">
        /// The collection of nodes for which the values should be read.
        /// </param>
        /// <returns>
        /// The read values of the nodes from the server.
        /// </returns>
        public IEnumerable<OpcValue> ReadNodeValues(IEnumerable<IOpcNodeValue> nodes)
        {
            // The true flag passed here differs from the false used for single arguments. Its
            // meaning depends on ArgumentGuard.
            ArgumentGuard.NotNull(nodes, nameof(nodes), true);

            // The nodes are materialized once, so the commands and the update loop below see the
            // same items at the same indexes.
            var nodeArray = nodes.ToArray();
            // Commands are built in array order. Position i of the results is expected to belong
            // to nodeArray[i].
            var nodeCommands = OpcReadNode.FromDescriptorArray(nodeArray);

            // The update loop below assumes ReadNodes gives one value per command, in command
            // order.
            var values = ReadNodes(nodeCommands);
            // The results are copied to an array for indexed access while updating. A result
            // sequence shorter than the nodes would throw IndexOutOfRangeException in the loop.
            var valueArray = values.ToArray();

            // This pairs each node with its result by position, so reordering the nodes or the
            // commands would write values into the wrong objects.
            for (var i = 0; i < nodeArray.Length; i++)
            {
                // Entries that are not OpcValue instances are skipped, but their results still
                // count for the indexes of the entries after them.
                if (nodeArray[i] is OpcValue opcValue)
                {
                    opcValue.Update(valueArray[i]);
                }
            }
            
            // The sequence returned by ReadNodes is returned, not the copied array.
            return values;
        }

        /// <summary>
        /// Reads values of multiple nodes.
        /// </summary>
        /// <param name="nodes">
        /// The collection of nodes for which the values should be read.
        /// </param>
        /// <returns>
        /// The read values of the nodes from the server.
        /// </returns>
        public IEnumerable<OpcValue> ReadNodeValues(params IOpcNodeValue[] nodes)
        {
            return ReadNodeValues((IEnumerable<IOpcNodeValue>)nodes);
        }
        
        #endregion

        #region Register Nodes

        /// <summary>
        /// This is the core RegisterNodes service call. The public overloads all end here through
        /// the explicit interface.
        /// </summary>
        OpcRegisterNodesResponse IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>.Invoke(OpcRegisterNodesRequest request)
        {
            // The call object holds the request, the node ids sent and the results, so that the
            // session delegate can read and fill them.
            var call = new RegisterNodesCall();
            call.Client = this;
            call.Request = request;

            // The disposed, connection and license checks run before any node id is resolved, so a
            // closed client fails without touching the commands.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            // Results are cleared before the call, so the later validation only sees what this
            // invocation filled in.
            call.Results = null;
            call.Nodes = new Opc.Ua.NodeIdCollection();

            var commands = call.Request.Commands;
            // Each command is checked and resolved in order. The node list therefore matches the
            // command list by position.
            for (var index = 0; index < commands.Count; index++)
            {
                var command = commands[index];
                // A null command is reported by its index, for example commands[2]. This happens
                // before the service is called, so nothing is registered when an entry is null.
                ArgumentGuard.NotNull(command, $"{nameof(commands)}[{index}]", false);

                // Node ids are resolved against this client, which means namespace lookups can
                // depend on the current session.
                call.Nodes.Add(command.ResolveNodeId(this));
            }

            // The delegate is expected to set call.Results. The response header it returns is
            // passed back to the caller.
            var responseHeader = InvokeSessionService(call.ExecuteRegisterNodes, ServiceType.RegisterNodes);

            try
            {
                // This checks that the server returned a result for each node sent, with matching
                // counts.
                Opc.Ua.ClientBase.ValidateResponse(call.Results, call.Nodes);
            }
            catch (Opc.Ua.ServiceResultException ex)
            {
                // Stack exceptions are wrapped as OpcException tagged with RegisterNodes, so
                // callers see the library's own exception type and not the stack's.
                throw new OpcException(SystemContext, ex, (ServiceType?)ServiceType.RegisterNodes);
            }

            // Results keep the order of the commands, so the registered id at position i replaces
            // the node id of command i.
            return new OpcRegisterNodesResponse(responseHeader, call.Results);
        }

        OpcNodeIdCollection IOpcRegisterNodesService.RegisterNodes(IEnumerable<OpcRegisterNode> commands)
        {
            // This rejects a null collection before the request is built. Null entries are checked
            // later, by index.
            ArgumentGuard.NotNull(commands, nameof(commands), false);

            // The explicit interface cast routes the call through the service Invoke, so checks
            // and validation are shared by every RegisterNodes entry point.
            return ((IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>)this).Invoke(new OpcRegisterNodesRequest(commands)).Results;
        }

        OpcNodeIdCollection IOpcRegisterNodesService.RegisterNodes(params OpcRegisterNode[] commands)
        {
            // The cast selects the IEnumerable overload of the interface method.
            return ((IOpcRegisterNodesService)this).RegisterNodes((IEnumerable<OpcRegisterNode>)commands);
        }

        /// <summary>
        /// Registers a single node to perform frequent read or write operations on a node with less
        /// effort.
        /// </summary>
        /// <param name="command">
        /// The register node command.
        /// </param>
        /// <returns>
        /// The registered node, which should be used for any read and write operations.
        /// </returns>
        public OpcNodeId RegisterNode(OpcRegisterNode command)
        {
            // FirstOrDefault returns null instead of throwing if the result collection is empty.
            return RegisterNodes(command).FirstOrDefault();
        }

        /// <summary>
        /// Registers multiple nodes to perform frequent read or write operations on a node with less
        /// effort.
        /// </summary>
        /// <param name="commands">
        /// A collection of register node commands for which nodes should be registered.
        /// </param>
        /// <returns>
        /// A collection of registered nodes, which should be used for any read and write operations.
        /// </returns>
        public OpcNodeIdCollection RegisterNodes(IEnumerable<OpcRegisterNode> commands)
        {
            // The public method calls the explicit interface member, which adds the null check on
            // the collection.
            return ((IOpcRegisterNodesService)this).RegisterNodes(commands);
        }

        /// <summary>
        /// Registers multiple nodes to perform frequent read or write operations on a node with less
        /// effort.
        /// </summary>
        /// <param name="commands">
        /// A collection of register node commands for which nodes should be registered.
        /// </param>
        /// <returns>
        /// A collection of registered nodes, which should be used for any read and write operations.
        /// </returns>
        public OpcNodeIdCollection RegisterNodes(params OpcRegisterNode[] commands)
        {
            // The cast selects the IEnumerable command overload.
            return RegisterNodes((IEnumerable<OpcRegisterNode>)commands);
        }

        /// <summary>
        /// Registers a single node to perform frequent read or write operations on a node with less
        /// effort.
        /// </summary>
        /// <param name="nodeId">
        /// The node id of the node to register.
        /// </param>
        /// <returns>
        /// The registered node, which should be used for any read and write operations.
        /// </returns>
        public OpcNodeId RegisterNode(OpcNodeId nodeId)
        {
            // The node id is wrapped as a register command. Any null check is left to the code
            // further down.
            return RegisterNode(new OpcRegisterNode(nodeId));
        }

        /// <summary>
        /// Registers multiple nodes to perform frequent read or write operations on a node with less
        /// effort.
        /// </summary>
        /// <param name="nodeIds">
        /// A collection of node id's for which nodes should be registered.
        /// </param>
        /// <returns>
        /// A collection of registered nodes, which should be used for any read and write operations.
        /// </returns>
        public OpcNodeIdCollection RegisterNodes(IEnumerable<OpcNodeId> nodeIds)
        {
            // A null collection fails here, before it is enumerated.
            ArgumentGuard.NotNull(nodeIds, nameof(nodeIds), false);

            var commands = new List<OpcRegisterNode>();

            // The ids are materialized once, so a lazy source is enumerated only one time and the
            // error index refers to a stable position.
            var nodeIdArray = nodeIds.ToArray();
            for (var i = 0; i < nodeIdArray.Length; i++)
            {
                var nodeId = nodeIdArray[i];
                // A null id is reported by its index, for example nodeIds[1], and no request is
                // sent.
                ArgumentGuard.NotNull(nodeId, $"{nameof(nodeIds)}[{i}]", false);

                commands.Add(new OpcRegisterNode(nodeId));
            }

            // The command order matches the input order, so the result at position i is the
            // registered form of nodeIds[i].
            return RegisterNodes(commands);
        }

        /// <summary>
        /// Registers multiple nodes to perform frequent read or write operations on a node with less
        /// effort.
        /// </summary>
        /// <param name="nodeIds">
        /// A collection of node id's for which nodes should be registered.
        /// </param>
        /// <returns>
        /// A collection of registered nodes, which should be used for any read and write operations.
        /// </returns>
        public OpcNodeIdCollection RegisterNodes(params OpcNodeId[] nodeIds)
        {
            // The cast selects the IEnumerable node id overload and keeps this from calling
            // itself.
            return RegisterNodes((IEnumerable<OpcNodeId>)nodeIds);
        }

        #endregion

        #region Subscribe Nodes

        /// <summary>
        /// Subscribes to the specified node for receiving provided events and handling data change
        /// notifications.
        /// </summary>
        /// <param name="nodeId">The node id of the node to subscribe.</param>
        public OpcSubscription SubscribeNode(byte[] nodeId)
        {
            // The byte array is passed into the subscribe command unchanged.
            return SubscribeNode(new OpcSubscribeNode(nodeId));
        }

        /// <summary>
        /// Subscribes to the specified node for receiving provided events and handling data change
        /// notifications.
        /// </summary>
        /// <param name="nodeId">The node id of the node to subscribe.</param>
        public OpcSubscription SubscribeNode(Guid nodeId)
        {
            // The Guid id is wrapped in a subscribe command and goes to the command overload.
            return SubscribeNode(new OpcSubscribeNode(nodeId));
        }

        #endregion
    }
}
