using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {

    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver, IOpcAddNodesService, IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>, IOpcAddReferencesService, IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>, IOpcBrowseService, IOpcService<OpcBrowseResponse, OpcBrowseRequest>, IOpcBrowseNextService, IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>, IOpcCallMethodsService, IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>, IOpcDeleteNodesService, IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>, IOpcDeleteReferencesService, IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>, IOpcReadNodesService, IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>, IOpcReadNodesHistoryService, IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>, IOpcRegisterNodesService, IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>, IOpcTranslatePathsService, IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>, IOpcUnregisterNodesService, IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>, IOpcUpdateNodesHistoryService, IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>, IOpcWriteNodesService, IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest> {

        /// <summary>
        /// Synchronously reads the processed OPC UA data history values from
        /// one or more variable nodes identified by <paramref name="nodeId"/>.
        /// The semantics of an aggregate specified by <paramref name=
        /// "aggregateType"/> is defined in the OPC UA Specification
        /// Part 13: Aggregates.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the historical data query.
        /// </param>
        /// <param name="endTime">
        /// The end time of the historical data query.
        /// </param>
        /// <param name="aggregateType">
        /// The type of aggregate as described in the table 3.2.7 of the
        /// OPC UA Specification Part 13: Aggregates.
        /// </param>
        /// <param name="aggregateInterval">
        /// The sampling intervals of the historical values.
        /// </param>
        /// <param name="commands">
        /// The commands that identify the OPC UA variables whose historical
        /// values should be read.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, IEnumerable<OpcReadNodeHistory> commands) {
            // The enum is translated to its aggregate type node ID, after which all overloads
            // share the node-ID-based implementation.
            return ReadNodesHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), aggregateInterval, commands);
        }

        /// <summary>
        /// Synchronously reads the processed OPC UA data history values from
        /// one or more variable nodes identified by <paramref name="nodeId"/>.
        /// The semantics of an aggregate specified by <paramref name=
        /// "aggregateType"/> is defined in the OPC UA Specification
        /// Part 13: Aggregates.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the historical data query.
        /// </param>
        /// <param name="endTime">
        /// The end time of the historical data query.
        /// </param>
        /// <param name="aggregateType">
        /// The type ID node ID of an aggregate as described in the table 3.2.7
        /// of the OPC UA Specification Part 13: Aggregates.
        /// </param>
        /// <param name="commands">
        /// The commands that identify the OPC UA variables whose historical
        /// values should be read.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, params OpcReadNodeHistory[] commands) {
            // The array is cast to IEnumerable so overload resolution picks the collection
            // overload instead of recursing into this params overload.
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the processed OPC UA data history values from
        /// one or more variable nodes identified by <paramref name="nodeId"/>.
        /// The semantics of an aggregate specified by <paramref name=
        /// "aggregateType"/> is defined in the OPC UA Specification
        /// Part 13: Aggregates.
        /// </summary>
        /// <param name="startTime">
        /// The start time of the historical data query.
        /// </param>
        /// <param name="endTime">
        /// The end time of the historical data query.
        /// </param>
        /// <param name="aggregateType">
        /// The type of aggregate as described in the table 3.2.7 of the
        /// OPC UA Specification Part 13: Aggregates.
        /// </param>
        /// <param name="commands">
        /// The commands that identify the OPC UA variables whose historical
        /// values should be read.
        /// </param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the processed OPC UA data history values from
        /// one or more variable nodes identified by <paramref name="nodeId"/>.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the processed OPC UA data history values from
        /// one or more variable nodes identified by <paramref name="nodeId"/>.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, OpcNodeId nodeId) {
            return ReadNodesHistory(numberOfValues, new OpcNodeId[] { nodeId });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, OpcNodeId nodeId) {
            return ReadNodesHistory(startTime, numberOfValues, new OpcNodeId[] { nodeId });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcNodeId nodeId) {
            return ReadNodesHistory(startTime, endTime, numberOfValues, new OpcNodeId[] { nodeId });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, OpcNodeId nodeId) {
            // Results are keyed by node ID; if the server returns nothing for this node, an empty
            // array is returned instead of null.
            if (ReadNodesHistory(startTime, endTime, new OpcNodeId[] { nodeId }).TryGetValue(nodeId, out IEnumerable<OpcHistoryValue> values))
                return values;

            // Array.Empty avoids allocating a new empty array for each miss.
            return Array.Empty<OpcHistoryValue>();
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, string nodeId) {
            return ReadNodesHistory(numberOfValues, new OpcReadNodeHistory[] { new OpcReadNodeHistory(nodeId) });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, string nodeId) {
            return ReadNodesHistory(startTime, numberOfValues, new OpcReadNodeHistory[] { new OpcReadNodeHistory(nodeId) });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId) {
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, string nodeId) {
            return ReadNodeHistory(startTime, endTime, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, int nodeId) {
            return ReadNodeHistory(numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, int nodeId) {
            return ReadNodeHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId) {
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int nodeId) {
            return ReadNodeHistory(startTime, endTime, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, string nodeId, int namespaceIndex) {
            return ReadNodeHistory(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, string nodeId, int namespaceIndex) {
            return ReadNodeHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId, int namespaceIndex) {
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, string nodeId, int namespaceIndex) {
            return ReadNodeHistory(startTime, endTime, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, int nodeId, int namespaceIndex) {
            return ReadNodeHistory(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, int nodeId, int namespaceIndex) {
            return ReadNodeHistory(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId, int namespaceIndex) {
            return ReadNodeHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(int numberOfValues, OpcReadNodeHistory command) {
            return ReadNodesHistory(numberOfValues, new OpcReadNodeHistory[] { command });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, int numberOfValues, OpcReadNodeHistory command) {
            return ReadNodesHistory(startTime, numberOfValues, new OpcReadNodeHistory[] { command });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcReadNodeHistory command) {
            return ReadNodesHistory(startTime, endTime, numberOfValues, new OpcReadNodeHistory[] { command });
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from a variable
        /// node identified by <paramref name="nodeId"/>.
        /// </summary>
        public IEnumerable<OpcHistoryValue> ReadNodeHistory(DateTime? startTime, DateTime? endTime, OpcReadNodeHistory command) {
            // The lookup uses command.NodeId, so the command must not be null or this throws
            // NullReferenceException.
            if (ReadNodesHistory(startTime, endTime, new OpcReadNodeHistory[] { command }).TryGetValue(command.NodeId, out IEnumerable<OpcHistoryValue> values))
                return values;

            return Array.Empty<OpcHistoryValue>();
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, IEnumerable<OpcNodeId> nodeIds) {
            // Only a value count is given, with no time bounds; the navigator pages through the
            // history in chunks of that size.
            var details = new OpcReadNodeHistoryRawDetails(numberOfValues);

            return CreateHistoryNavigator(details, nodeIds);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds) {
            var details = new OpcReadNodeHistoryRawDetails(startTime, numberOfValues);

            return CreateHistoryNavigator(details, nodeIds);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds) {
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime, numberOfValues);

            return CreateHistoryNavigator(details, nodeIds);
        }

        /// <summary>
        /// Synchronously read the OPC UA history value from one or
        /// more variable node identified by <paramref name="nodeIds"/>.
        /// The read service will return all values if the number of values
        /// to retrieve is not specified.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, IEnumerable<OpcNodeId> nodeIds) {
            // Leaving out the number of values asks the read to return every value in the time
            // range.
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime);
            var navigator = CreateHistoryNavigator(details, nodeIds);

            // CreateHistoryNavigator may return null; in that case an empty dictionary is
            // returned, so callers never receive null.
            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, params OpcNodeId[] nodeIds) {
            return ReadNodesHistory(numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, params OpcNodeId[] nodeIds) {
            return ReadNodesHistory(startTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcNodeId[] nodeIds) {
            return ReadNodesHistory(startTime, endTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Synchronously reads the OPC UA history values from one or
        /// more variable node identified by <paramref name="nodeIds"/>.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, params OpcNodeId[] nodeIds) {
            return ReadNodesHistory(startTime, endTime, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, IEnumerable<OpcReadNodeHistory> commands) {
            var details = new OpcReadNodeHistoryRawDetails(numberOfValues);

            return CreateHistoryNavigator(details, commands);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands) {
            var details = new OpcReadNodeHistoryRawDetails(startTime, numberOfValues);

            return CreateHistoryNavigator(details, commands);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands) {
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime, numberOfValues);

            return CreateHistoryNavigator(details, commands);
        }

        /// <summary>
        /// Synchronously read the OPC UA history value from one or
        /// more variable node identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, IEnumerable<OpcReadNodeHistory> commands) {
            var details = new OpcReadNodeHistoryRawDetails(startTime, endTime);
            var navigator = CreateHistoryNavigator(details, commands);

            // A null navigator is mapped to an empty dictionary so callers can always enumerate
            // the result.
            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(int numberOfValues, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistory(numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, int numberOfValues, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistory(startTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the OPC UA data history values from one or
        /// more variable nodes identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcHistoryValue> ReadNodesHistory(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistory(startTime, endTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the OPC UA history value from one or
        /// more variable node identified by <paramref name="commands"
        /// />.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistory(DateTime? startTime, DateTime? endTime, params OpcReadNodeHistory[] commands) {
            return ReadNodesHistory(startTime, endTime, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <summary>
        /// Synchronously reads the value of the OPC UA variable node represented
        /// by the specified node <paramref name="node"/>.
        /// </summary>
        public OpcValue ReadNodeValue(IOpcNodeValue node) {
            // The node must not be null before it is turned into a read command.
            Guard.ThrowIfNullDeep(node, nameof(node), false);

            var command = OpcReadNode.FromDescriptor(node);
            var result = ReadNode(command);

            // Only an OpcValue passed in as the descriptor is updated in place; for any other
            // IOpcNodeValue the read result is only returned.
            if (node is OpcValue value)
                value.Assign(result);

            return result;
        }

        /// <summary>
        /// Synchronously reads the value of the OPC UA variable nodes represented
        /// by each node from the specified collection <paramref name="nodes"/>.
        /// </summary>
        public IEnumerable<OpcValue> ReadNodeValues(IEnumerable<IOpcNodeValue> nodes) {
            // The deep null check runs with its last argument true here, unlike the single-node
            // overload, which passes false; the flag changes how the check treats the collection's
            // elements.
            Guard.ThrowIfNullDeep(nodes, nameof(nodes), true);

            var nodesResolved = nodes.ToArray();
            // The descriptors are materialized once so the same array drives both the request and
            // the write-back loop; enumerating the source twice could yield different nodes and
            // misalign results with their value objects.
            var values = ReadNodes(OpcReadNode.FromDescriptors(nodesResolved));
            var results = values.ToArray();

            // Results are matched to nodes by position, so this relies on ReadNodes returning
            // exactly one value per descriptor in request order. A shorter result array would
            // throw IndexOutOfRangeException here.
            for (var i = 0; i < nodesResolved.Length; i++) {
                // Only descriptors that are themselves OpcValue instances receive the read result;
                // other IOpcNodeValue implementations are left untouched and only see the value
                // through the returned sequence.
                if (nodesResolved[i] is OpcValue value)
                    value.Assign(results[i]);
            }

            // The original sequence is returned rather than the array, so callers get the same
            // enumerable that ReadNodes produced.
            return values;
        }

        /// <summary>
        /// Synchronously reads the value of the OPC UA variable nodes represented
        /// by each node from the specified collection <paramref name="nodes"/>.
        /// </summary>
        public IEnumerable<OpcValue> ReadNodeValues(params IOpcNodeValue[] nodes) {
            // The cast selects the IEnumerable overload; without it this call would resolve back
            // to the params method and recurse forever.
            return ReadNodeValues((IEnumerable<IOpcNodeValue>)nodes);
        }

    }

    partial class OpcClient {

        OpcRegisterNodesResponse IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>.Invoke(OpcRegisterNodesRequest request) {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            // FillModel runs before any command resolves its node ID against this client, because
            // resolving may need the client's model state.
            FillModel();

            var responseHeader = default(ResponseHeader);
            var registeredNodes = default(NodeIdCollection);
            var nodesToRegister = new NodeIdCollection();

            for (var index = 0; index < request.Commands.Count; index++) {
                var command = request.Commands[index];

                // Each command is checked individually so a null entry is reported with its index,
                // e.g. "commands[2]", rather than failing later inside ResolveNodeId.
                Guard.ThrowIfNullDeep(command, $"commands[{index}]", false);

                // Node IDs are resolved on the client side, in command order, so the registered
                // IDs returned by the server line up by index with the commands.
                nodesToRegister.Add(command.ResolveNodeId(this));
            }

            // RegisterNodes fills registeredNodes through an out parameter inside the lambda, so
            // it is only meaningful after TryGetResult returns; the validation below depends on
            // that ordering.
            responseHeader = TryGetResult(session => session.RegisterNodes(default, nodesToRegister, out registeredNodes), ServiceId.RegisterNodes);

            try {
                // Checks that the server returned one registered node ID per requested node; a
                // count mismatch surfaces as ServiceResultException and is rewrapped below.
                ClientBase.ValidateResponse(registeredNodes, nodesToRegister);
            }
            catch (ServiceResultException ex) {
                // Wraps the stack exception so callers see the library's OpcException with the
                // RegisterNodes service id instead of a raw stack exception.
                throw new OpcException(SystemContext, ex, ServiceId.RegisterNodes);
            }

            return new OpcRegisterNodesResponse(responseHeader, registeredNodes);
        }

        OpcNodeIdCollection IOpcRegisterNodesService.RegisterNodes(IEnumerable<OpcRegisterNode> commands) {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            // The commands are wrapped into one request, so all nodes are registered with a single
            // service call.
            return ((IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>)this).Invoke(new OpcRegisterNodesRequest(commands)).Results;
        }

        OpcNodeIdCollection IOpcRegisterNodesService.RegisterNodes(OpcRegisterNode[] commands) {
            // The cast to IEnumerable routes to the collection overload and prevents this array
            // overload from calling itself.
            return ((IOpcRegisterNodesService)this).RegisterNodes((IEnumerable<OpcRegisterNode>)commands);
        }

        /// <summary>
        /// Synchronously registers the specified OPC UA variable node to get access to
        /// optimized access paths for recurring access to variables.
        /// </summary>
        public OpcNodeId RegisterNode(OpcRegisterNode command) {
            // An empty result yields null rather than throwing, because FirstOrDefault is used on
            // the returned collection.
            return RegisterNodes(new[] { command }).FirstOrDefault();
        }

        /// <summary>
        /// Synchronously registers the specified collection of OPC UA variable nodes to get
        /// access to optimized access paths for recurring access to variables.
        /// </summary>
        public OpcNodeIdCollection RegisterNodes(IEnumerable<OpcRegisterNode> commands) {
            return ((IOpcRegisterNodesService)this).RegisterNodes(commands);
        }

        /// <summary>
        /// Synchronously registers an OPC UA variable node from the specified
        /// collection of OPC UA variable nodes, to get access to optimized access paths for
        /// recurring access to variables.
        /// </summary>
        public OpcNodeIdCollection RegisterNodes(params OpcRegisterNode[] commands) {
            return RegisterNodes((IEnumerable<OpcRegisterNode>)commands);
        }

        /// <summary>
        /// Synchronously registers the specified OPC UA variable node identified by <paramref name=
        /// "nodeId"/> to get access to optimized access paths for recurring access to variables.
        /// </summary>
        public OpcNodeId RegisterNode(OpcNodeId nodeId) {
            return RegisterNode(new OpcRegisterNode(nodeId));
        }

        /// <summary>
        /// Synchronously registers the specified collection of OPC UA variable nodes identified by
        /// <paramref name="nodeIds"/> to get access to optimized access paths for recurring access
        /// to variables.
        /// </summary>
        public OpcNodeIdCollection RegisterNodes(IEnumerable<OpcNodeId> nodeIds) {
            Guard.ThrowIfNullDeep(nodeIds, nameof(nodeIds), false);

            var commands = new List<OpcRegisterNode>();
            // The input is materialized once so the index in a null-entry error message matches
            // the element position.
            var nodeIdsResolved = nodeIds.ToArray();

            for (var i = 0; i < nodeIdsResolved.Length; i++) {
                var nodeId = nodeIdsResolved[i];

                // A null node ID is rejected here with its index, e.g. "nodeIds[0]", before any
                // OpcRegisterNode is built from it.
                Guard.ThrowIfNullDeep(nodeId, $"{nameof(nodeIds)}[{i}]", false);

                commands.Add(new OpcRegisterNode(nodeId));
            }

            return RegisterNodes(commands);
        }

        /// <summary>
        /// Synchronously registers an OPC UA variable node from the specified
        /// collection of OPC UA variable nodes, to get access to optimized access paths for
        /// recurring access to variables.
        /// </summary>
        public OpcNodeIdCollection RegisterNodes(params OpcNodeId[] nodeIds) {
            return RegisterNodes((IEnumerable<OpcNodeId>)nodeIds);
        }

    }

    partial class OpcClient {

        uint? IOpcTranslatePathsService.MaxPathsPerTranslate {
            // This property reads and writes the defaultPriority field rather than a dedicated
            // field, so setting it also changes whatever else reads defaultPriority.
            get { return defaultPriority; }
            set { defaultPriority = value; }
        }

        uint? IOpcTranslatePathsService.UsedMaxPathsPerTranslate {
            // This value comes from defaultMonitoredItemQueueSize, not from the setter above, so a
            // value set through MaxPathsPerTranslate is not reflected here.
            get { return defaultMonitoredItemQueueSize; }
        }

        OpcTranslatePathsResponse IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>.Invoke(OpcTranslatePathsRequest request) {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            FillModel();

            var responseHeader = default(ResponseHeader);
            var results = default(BrowsePathResultCollection);
            var diagnosticInfos = default(DiagnosticInfoCollection);
            var browsePaths = new BrowsePathCollection();

            for (var index = 0; index < request.Commands.Count; index++) {
                var command = request.Commands[index];

                // A null command is reported with its position, e.g. "commands[1]", before it is
                // converted to a browse path.
                Guard.ThrowIfNullDeep(command, $"commands[{index}]", false);

                // Browse paths are built on the client side against this client, in command order,
                // so results map back to commands by index.
                browsePaths.Add(command.ToBrowsePath(this));
            }

            // results and diagnosticInfos are out parameters assigned only when the session call
            // runs; both are validated against browsePaths afterwards.
            responseHeader = TryGetResult(session => session.TranslateBrowsePathsToNodeIds(default, browsePaths, out results, out diagnosticInfos), ServiceId.TranslatePaths);

            try {
                // One BrowsePathResult is expected per browse path in request order; a mismatch
                // raises ServiceResultException, which is rewrapped below.
                ClientBase.ValidateResponse(results, browsePaths);
                // The diagnostic infos are validated against the same browse path list, so their
                // count must also agree with the request.
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
            }
            catch (ServiceResultException ex) {
                throw new OpcException(SystemContext, ex, ServiceId.TranslatePaths);
            }

            return new OpcTranslatePathsResponse(responseHeader, results, diagnosticInfos);
        }

        OpcTranslatePathResultCollection IOpcTranslatePathsService.TranslatePaths(IEnumerable<OpcTranslatePath> commands) {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            var results = new OpcTranslatePathResultCollection();

            // The enumerator is disposed even if a response throws part way, and results from each
            // response are appended in the order they arrive, so the combined list keeps command
            // order as long as responses come back in sequence.
            using (var enumerator = new TranslatePathsEnumerator(this, commands)) {
                foreach (var response in enumerator.GetResponses()) {
                    results.AddRange(response.Results);
                }
            }

            return results;
        }

        OpcTranslatePathResultCollection IOpcTranslatePathsService.TranslatePaths(OpcTranslatePath[] commands) {
            // AsEnumerable selects the IEnumerable overload so this array overload does not
            // recurse.
            return ((IOpcTranslatePathsService)this).TranslatePaths(commands.AsEnumerable());
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to the well-known
        /// Address Space node identified by the corresponding browse name, display name or
        /// node ID of each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(params OpcName[] pathElements) {
            var command = new OpcTranslatePath(pathElements);

            // The node ID of the single result is returned; no status of the translation is
            // checked here.
            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to the well-known
        /// Address Space node identified by the corresponding browse name, display name or
        /// node ID of each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(IEnumerable<OpcName> pathElements) {
            var command = new OpcTranslatePath(pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to a relative Address
        /// Space node identified by the corresponding browse name, display name or node ID of
        /// each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, params OpcName[] pathElements) {
            var command = new OpcTranslatePath(nodeId, pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to a relative Address
        /// Space node identified by the corresponding browse name, display name or node ID of
        /// each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, IEnumerable<OpcName> pathElements) {
            var command = new OpcTranslatePath(nodeId, pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to the well-known
        /// Address Space node identified by the corresponding ReferenceType or browse name, and
        /// target browse or display name of each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(params OpcRelativePathElement[] pathElements) {
            var command = new OpcTranslatePath(pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to the well-known
        /// Address Space node identified by the corresponding ReferenceType or browse name, and
        /// target browse or display name of each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(IEnumerable<OpcRelativePathElement> pathElements) {
            var command = new OpcTranslatePath(pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to a relative Address
        /// Space node identified by the corresponding ReferenceType or browse name, and target
        /// browse or display name of each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, params OpcRelativePathElement[] pathElements) {
            var command = new OpcTranslatePath(nodeId, pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified collection of path elements to a relative Address
        /// Space node identified by the corresponding ReferenceType or browse name, and target
        /// browse or display name of each path element, and returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, IEnumerable<OpcRelativePathElement> pathElements) {
            var command = new OpcTranslatePath(nodeId, pathElements);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified path to the well-known Address Space node
        /// identified by the browse name, display name or node ID of each path element, and
        /// returns the OPC UA node ID.
        /// </summary>
        public OpcNodeId TranslatePath(string path) {
            var command = new OpcTranslatePath(path);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified path to a relative Address Space node identified by
        /// the browse name, display name or node ID of each path element, and returns the OPC UA
        /// node ID.
        /// </summary>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, string path) {
            var command = new OpcTranslatePath(nodeId, path);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified path to a relative Address Space node identified by
        /// the browse name, display name or node ID of each path element, and returns the OPC UA
        /// node ID.
        /// </summary>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, OpcRelativePath path) {
            var command = new OpcTranslatePath(nodeId, path);

            return TranslatePath(command).NodeId;
        }

        /// <summary>
        /// Synchronously maps the specified path commands to Address Space nodes, and returns the
        /// target browse names and remaining path indices.
        /// </summary>
        public OpcTranslatePathResult TranslatePath(OpcTranslatePath command) {
            // An empty result collection yields null, so the overloads that read .NodeId on this
            // result throw NullReferenceException in that case.
            return TranslatePaths(new[] { command }).FirstOrDefault();
        }

    }
}
