using System;
using System.Collections.Generic;
using System.Linq;
using Opc;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient :
        OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
        IOpcNamespaceResolver
    {
        // HistoryRead

        private DateTime GetEarliestSourceTimestamp(OpcReadNodeHistoryDetails details, List<HistoryReadValueId> items)
        {
            // A null value means no qualifying value has been seen yet. The first match is
            // therefore always taken, whatever its timestamp.
            DateTime? startTime = null;

            // read the history from all nodes at once
            var results = ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(new OpcReadNodesHistoryRequest(details, items)).Results;
            // A null result list skips both the scan and the release step, so the method falls
            // through and returns DateTime.MinValue.
            if (results != null)
            {
                foreach (var result in results)
                {
                    // Results with a bad or uncertain status never contribute a timestamp, even
                    // when they carry data.
                    if (StatusCode.IsGood(result.StatusCode))
                    {
                        // The 'as' cast yields null for any encodeable other than HistoryData,
                        // such as modified-history data, so those results are skipped instead of
                        // throwing.
                        if ((ExtensionObject.ToEncodeable(result.HistoryData) as HistoryData) is { } historyData)
                        {
                            // check if we received an actual history value, otherwise skipping it
                            if (historyData.DataValues.Count == 1)
                            {
                                var sourceTimestamp = historyData.DataValues[0].SourceTimestamp;
                                // Keeps the earlier of the two timestamps, so the loop ends holding
                                // the earliest source timestamp in the batch. For example, values at
                                // 10:00 and 10:05 leave 10:00. An equal timestamp does not replace
                                // the one already stored.
                                if (!startTime.HasValue || startTime.Value > sourceTimestamp)
                                {
                                    startTime = sourceTimestamp;
                                }
                            }
                        }
                    }
                }

                // release the continuation points still held by the server
                if (items.Any(i => i.ContinuationPoint is { }))
                {
                    // The release request reuses the same details and items, so the server can
                    // match each continuation point to the node it was issued for.
                    var request = new OpcReadNodesHistoryRequest(details, items);
                    // With this flag set, the server frees the listed continuation points and
                    // returns no history. The response of this second call is not inspected.
                    request.ReleaseContinuationPoints = true;
                    ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(request);
                }
            }

            // DateTime.MinValue means no good single-value result was found. It sorts before every
            // real timestamp, so callers comparing against it need no null check.
            if (startTime == null) return DateTime.MinValue;
            return startTime.Value;
        }

        #region Public Methods - Reading Specific Modified History Values

        /// <summary>
        /// A single node is wrapped in a one-element array, so it shares the multi-node path and
        /// its paging navigator.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, OpcNodeId nodeId) =>
            ReadNodesHistoryModified(numberOfValues, new[] { nodeId });

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, OpcNodeId nodeId) =>
            ReadNodesHistoryModified(startTime, numberOfValues, new[] { nodeId });

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcNodeId nodeId) =>
            ReadNodesHistoryModified(startTime, endTime, numberOfValues, new[] { nodeId });

        /// <summary>
        /// The result is looked up by nodeId. When the read produced no history, the fallback empty
        /// Dictionary throws KeyNotFoundException here.
        /// </summary>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, OpcNodeId nodeId) =>
            ReadNodesHistoryModified(startTime, endTime, new[] { nodeId })[nodeId];


        /// <summary>
        /// String ids are wrapped in a command and go through the command overloads, which end at
        /// ReadNodesHistory rather than at the node-id path.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, string nodeId) =>
            ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, string nodeId) =>
            ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId) =>
            ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// This routes to the command overload, which looks up the result by the command's node id,
        /// not by the string passed here.
        /// </summary>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, string nodeId) =>
            ReadNodeHistoryModified(startTime, endTime, new OpcReadNodeHistory(nodeId));


        /// <summary>
        /// Numeric ids follow the same command route as string ids.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, int nodeId) =>
            ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, int nodeId) =>
            ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId) =>
            ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));

        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int nodeId) =>
            ReadNodeHistoryModified(startTime, endTime, new OpcReadNodeHistory(nodeId));


        /// <summary>
        /// The namespace index is stored in the command together with the id. The final lookup
        /// therefore uses the node id built by the command.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));

        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(startTime, endTime, new OpcReadNodeHistory(nodeId, namespaceIndex));


        /// <summary>
        /// Numeric id with a namespace index, routed through a command like the string form.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// The command is wrapped in a one-element array so that single-node reads share the
        /// multi-command path.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, OpcReadNodeHistory command) =>
            ReadNodesHistoryModified(numberOfValues, new[] { command });

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, OpcReadNodeHistory command) =>
            ReadNodesHistoryModified(startTime, numberOfValues, new[] { command });

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcReadNodeHistory command) =>
            ReadNodesHistoryModified(startTime, endTime, numberOfValues, new[] { command });

        /// <summary>
        /// The lookup key is command.NodeId, so the dictionary built from the commands must be
        /// keyed by each command's node id for this to find the values.
        /// </summary>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, OpcReadNodeHistory command) =>
            ReadNodesHistoryModified(startTime, endTime, new[] { command })[command.NodeId];

        #endregion

        #region Public Methods - Reading Modified History Values

        /// <summary>
        /// The count-limited variants return a navigator so the caller can page through results
        /// beyond numberOfValues.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, IEnumerable<OpcNodeId> nodeIds)
        {
            // Only the count is set, so neither end of the time window is bounded.
            var details = new OpcReadNodeHistoryModifiedDetails(numberOfValues);
            return HistoryReadModified(details, nodeIds);
        }

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds)
        {
            // Start time and count are set. The end of the window is left open.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, numberOfValues);
            return HistoryReadModified(details, nodeIds);
        }

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds)
        {
            // Both window bounds and the count are passed to the server.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime, numberOfValues);
            return HistoryReadModified(details, nodeIds);
        }

        /// <summary>
        /// With no value count, the whole window is returned at once as a dictionary, not as a
        /// navigator the caller pages through.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, IEnumerable<OpcNodeId> nodeIds)
        {
            // Only the window bounds are set here. No count is passed, so the server decides how
            // many values it returns per node.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime);
            var history = HistoryReadModified(details, nodeIds);
            // ToValuesDictionary collects the navigator's values per node. A null navigator is
            // replaced by an empty dictionary, so callers never receive null.
            return history?.ToValuesDictionary() ?? new Dictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>>();
        }

        // History Read -- Concrete

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, params OpcNodeId[] nodeIds) =>
            ReadNodesHistoryModified(numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);

        /// <summary>
        /// The cast to IEnumerable prevents this overload from calling itself, for the same reason
        /// as the count-only form above.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, params OpcNodeId[] nodeIds) =>
            ReadNodesHistoryModified(startTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);

        /// <summary>
        /// The cast routes to the IEnumerable overload rather than back into this params overload.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcNodeId[] nodeIds) =>
            ReadNodesHistoryModified(startTime, endTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);

        /// <summary>
        /// The cast routes to the IEnumerable overload that flattens the navigator into a
        /// dictionary, rather than recursing.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, params OpcNodeId[] nodeIds) =>
            ReadNodesHistoryModified(startTime, endTime, (IEnumerable<OpcNodeId>)nodeIds);

        // History Read - Modified - Commands

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, IEnumerable<OpcReadNodeHistory> commands)
        {
            // Count only, with no time bounds, as in the node-id variant.
            var details = new OpcReadNodeHistoryModifiedDetails(numberOfValues);
            return HistoryReadModified(details, commands);
        }

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands)
        {
            // Start time and count are set, and the end is left open.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, numberOfValues);
            return HistoryReadModified(details, commands);
        }

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands)
        {
            // Both bounds and the count are passed along with the commands.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime, numberOfValues);
            return HistoryReadModified(details, commands);
        }

        /// <summary>
        /// Command variant of the window-only read. It returns every node's values at once as a
        /// dictionary.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, IEnumerable<OpcReadNodeHistory> commands)
        {
            // No count is given, so only the time bounds limit the read.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime);
            var history = HistoryReadModified(details, commands);
            // Same null handling as the node-id variant: a null navigator becomes an empty
            // dictionary, never null.
            return history?.ToValuesDictionary() ?? new Dictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>>();
        }

        // History Read - Modified - Commands - Concrete

        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, params OpcReadNodeHistory[] commands) =>
            ReadNodesHistoryModified(numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);

        /// <summary>
        /// The cast keeps overload resolution off this params method so the call does not recurse.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, params OpcReadNodeHistory[] commands) =>
            ReadNodesHistoryModified(startTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);

        /// <summary>
        /// The cast routes to the IEnumerable command overload instead of recursing.
        /// </summary>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcReadNodeHistory[] commands) =>
            ReadNodesHistoryModified(startTime, endTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);

        /// <summary>
        /// The cast routes to the IEnumerable command overload that returns a dictionary, instead
        /// of recursing.
        /// </summary>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, params OpcReadNodeHistory[] commands) =>
            ReadNodesHistoryModified(startTime, endTime, (IEnumerable<OpcReadNodeHistory>)commands);

        #endregion

        #region Public Methods - Reading Processed History Values

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, OpcNodeId nodeId) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { nodeId })[nodeId];

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, OpcNodeId nodeId) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { nodeId })[nodeId];

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, OpcNodeId nodeId) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new[] { nodeId })[nodeId];

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, OpcNodeId nodeId) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new[] { nodeId })[nodeId];


        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, string nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, string nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, string nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, string nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));


        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, int nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, int nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, int nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, int nodeId) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, string nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="nodeId">The unique identifier for a history node to read.</param>
        /// <param name="namespaceIndex">The index of the namespace to which the <paramref name="nodeId"/> belongs to.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, int nodeId, int namespaceIndex) =>
            ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="command">The command to specify advanced options of the history read operation.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, OpcReadNodeHistory command) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { command })[command.NodeId];

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="command">The command to specify advanced options of the history read operation.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, OpcReadNodeHistory command) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { command })[command.NodeId];

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="command">The command to specify advanced options of the history read operation.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, OpcReadNodeHistory command) =>
            ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new[] { command })[command.NodeId];

        /// <summary>
        /// Reads the history of a single variable whose history is being archived by the server.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="aggregateInterval">The length of each time interval represented by an aggregated value.</param>
        /// <param name="command">The command to specify advanced options of the history read operation.</param>
        /// <returns>An enumerable collection of processed values within the specified <paramref name="startTime"/> and <paramref name="endTime"/> interval.</returns>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, OpcReadNodeHistory command) =>
            ReadNodeHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), aggregateInterval, command);

        /// <summary>
        /// Reads the history of multiple variables whose history is being archived by the server in a single request.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeIds">A collection of the unique identifiers for history nodes to read.</param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, IEnumerable<OpcNodeId> nodeIds)
        {
            // One aggregate id is repeated per node, so the aggregate list and the node list line
            // up by position. For example, three nodes give three copies of aggregateType. nodeIds
            // is counted here and enumerated again by the read, so it must yield the same nodes
            // both times or the two lists differ in length.
            var details = new OpcReadNodeHistoryProcessedDetails(startTime, endTime, Enumerable.Repeat(aggregateType, nodeIds.Count()));
            // The processed details carry the aggregates in node order. The read must keep nodeIds
            // in the same order for each node to get its aggregate.
            var history = ReadNodesHistory(details, nodeIds);
            // A null navigator gives an empty dictionary, so this method never returns null.
            // Single-node callers index this dictionary by node id. An empty Dictionary throws
            // KeyNotFoundException on that lookup instead of returning an empty sequence.
            return history?.ToValuesDictionary() ?? new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <summary>
        /// Reads the history of multiple variables whose history is being archived by the server in a single request.
        /// </summary>
        /// <param name="startTime">The beginning of the time interval to read.</param>
        /// <param name="endTime">The end of the time interval to read.</param>
        /// <param name="aggregateType">The aggregate type (processing mode) to use to calculate the requested values.</param>
        /// <param name="nodeIds">A collection of the unique identifiers for history nodes to read.</param>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, IEnumerable<OpcNodeId> nodeIds) =>
            ReadNodesHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), nodeIds);

        #endregion
    }
}
