/*
 * Reads two kinds of node history from the server: modified values, and processed values built
 * with an aggregate. Single-node overloads take an int or string id, with an optional namespace
 * index, and build an OpcReadNodeHistory from it. They wrap that command, or an OpcNodeId, in a
 * one-element array and hand it to the multi-node overloads. Those overloads put the time range,
 * value count, aggregate and interval into a details object and pass it with the nodes to a
 * navigator factory. Overloads that take a count return that navigator for paging; the others turn
 * it into a dictionary keyed by node id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC UA Client for obtaining and sending OPC UA messages.
    /// </summary>
    public partial class OpcClient
    {
        #region Methods

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified (int numberOfValues, int nodeId) {
            // This overload builds a command from the numeric id alone, with no namespace index,
            // and forwards the count unchanged. Like the other id-based wrappers in this group, it
            // only adds the command wrapper, so any change to how modified history is read belongs
            // in the command and multi-node overloads below.
            return this.ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, int nodeId) {
            // The nullable start time is passed through as given. A null value reaches the details
            // constructor untouched, and this method does not check or replace it.
            return this.ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId) {
            // This is the full-range paged variant: start, end and count all end up in one details
            // object through the command overload below.
            return this.ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int nodeId) {
            // Without a count, the result is a plain sequence rather than a navigator. The command
            // overload pulls it from a dictionary of all history for that node.
            return this.ReadNodeHistoryModified(startTime, endTime, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified (int numberOfValues, string nodeId, int namespaceIndex) {
            // The string id and the namespace index together form the command. Both are passed to
            // the OpcReadNodeHistory constructor without being checked here.
            return this.ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, string nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, string nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, string nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryModified(startTime, endTime, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified (int numberOfValues, int nodeId, int namespaceIndex) {
            // This is the numeric-id twin of the string overload above. It takes the same route,
            // through a command built with an explicit namespace index.
            return this.ReadNodeHistoryModified(numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, int nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryModified(startTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, int nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryModified(startTime, endTime, numberOfValues, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(int numberOfValues, OpcReadNodeHistory command) {
            // The new array is typed OpcReadNodeHistory[], so overload resolution picks the
            // params-array overload, which casts it to a sequence and reaches the count-only
            // commands overload. That overload calls CreateModifiedHistoryNavigator2.
            return this.ReadNodesHistoryModified(numberOfValues, new[] { command });
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, int numberOfValues, OpcReadNodeHistory command) {
            // This takes the same route as the count-only case, but the start time is added to the
            // details. A null start time is allowed by the signature.
            return this.ReadNodesHistoryModified(startTime, numberOfValues, new[] { command });
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, OpcReadNodeHistory command) {
            return this.ReadNodesHistoryModified(startTime, endTime, numberOfValues, new[] { command });
        }

        /// <inheritdoc/>
        public IEnumerable<OpcModifiedHistoryValue> ReadNodeHistoryModified(DateTime? startTime, DateTime? endTime, OpcReadNodeHistory command) {
            // The lookup uses command.NodeId, so it relies on the result dictionary being keyed by
            // the same OpcNodeId. When the navigator is null, the fallback dictionary is empty,
            // and this lookup throws KeyNotFoundException.
            return this.ReadNodesHistoryModified(startTime, endTime, new[] { command })[command.NodeId];
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, IEnumerable<OpcNodeId> nodeIds) {
            // A details object built with only a count leaves both time bounds to its constructor.
            // The navigator is returned as-is, null included, and the caller pages through it.
            var details = new OpcReadNodeHistoryModifiedDetails(numberOfValues);

            // The OpcNodeId path uses CreateModifiedHistoryNavigator, while the command path
            // further down uses CreateModifiedHistoryNavigator2. Both receive the same kind of
            // details object.
            return this.CreateModifiedHistoryNavigator(details, nodeIds);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds) {
            // The start time and count go into the details. The end bound is left to that
            // constructor.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, numberOfValues);

            return this.CreateModifiedHistoryNavigator(details, nodeIds);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcNodeId> nodeIds) {
            // All three limits go into the details in one constructor call before the navigator is
            // created.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime, numberOfValues);
            
            return this.CreateModifiedHistoryNavigator(details, nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, IEnumerable<OpcNodeId> nodeIds) {
            // The two-argument constructor carries no count. This overload therefore reads the
            // whole range instead of returning a navigator to the caller.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime);
            // This navigator is used only locally, and is drained straight into a dictionary
            // below.
            var navigator = this.CreateModifiedHistoryNavigator(details, nodeIds);

            // A null navigator becomes an empty dictionary, so callers of this overload get no
            // entries rather than null. The single-node wrappers then fail on their key lookup in
            // that case.
            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>>();
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, params OpcNodeId[] nodeIds) {
            // The cast is required. Without it, an OpcNodeId[] argument binds to this params
            // overload itself, because the identity conversion beats the conversion to
            // IEnumerable, and the call recurses until the stack overflows.
            return this.ReadNodesHistoryModified(numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, params OpcNodeId[] nodeIds) {
            // This uses the same cast as above to reach the sequence overload with a start time.
            // Removing the cast would make the method call itself.
            return this.ReadNodesHistoryModified(startTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcNodeId[] nodeIds) {
            // The cast sends the call to the start, end and count overload that takes a sequence.
            return this.ReadNodesHistoryModified(startTime, endTime, numberOfValues, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, params OpcNodeId[] nodeIds) {
            // The cast sends the call to the dictionary-returning sequence overload.
            return this.ReadNodesHistoryModified(startTime, endTime, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, IEnumerable<OpcReadNodeHistory> commands) {
            // The commands path builds the same count-only details as the OpcNodeId path. Only the
            // factory it uses differs.
            var details = new OpcReadNodeHistoryModifiedDetails(numberOfValues);

            // CreateModifiedHistoryNavigator2 takes the commands rather than bare node ids. It
            // receives them without any check here.
            return this.CreateModifiedHistoryNavigator2(details, commands);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands) {
            // This mirrors the OpcNodeId overload with a start time, but uses the command-based
            // factory.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, numberOfValues);

            return this.CreateModifiedHistoryNavigator2(details, commands);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, IEnumerable<OpcReadNodeHistory> commands) {
            // This mirrors the full-range OpcNodeId overload, but uses the command-based factory.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime, numberOfValues);

            return this.CreateModifiedHistoryNavigator2(details, commands);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, IEnumerable<OpcReadNodeHistory> commands) {
            // The details carry only the time range, and the whole result is collected into a
            // dictionary below.
            var details = new OpcReadNodeHistoryModifiedDetails(startTime, endTime);
            var navigator = this.CreateModifiedHistoryNavigator2(details, commands);

            // This uses the same null fallback as the OpcNodeId variant: an empty dictionary
            // instead of null. The single-command overload indexes into it.
            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>>();
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(int numberOfValues, params OpcReadNodeHistory[] commands) {
            // The cast to IEnumerable is required here too. Otherwise the array argument binds to
            // this params overload itself and the call never ends.
            return this.ReadNodesHistoryModified(numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, int numberOfValues, params OpcReadNodeHistory[] commands) {
            // The cast sends the call to the start time and count overload that takes commands.
            return this.ReadNodesHistoryModified(startTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <inheritdoc/>
        public IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, int numberOfValues, params OpcReadNodeHistory[] commands) {
            // The cast sends the call to the full-range paged overload that takes commands.
            return this.ReadNodesHistoryModified(startTime, endTime, numberOfValues, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcModifiedHistoryValue>> ReadNodesHistoryModified(DateTime? startTime, DateTime? endTime, params OpcReadNodeHistory[] commands) {
            // The cast sends the call to the dictionary-returning overload that takes commands.
            return this.ReadNodesHistoryModified(startTime, endTime, (IEnumerable<OpcReadNodeHistory>)commands);
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, OpcNodeId nodeId) {
            // Processed reads take non-nullable times and always return a full sequence, never a
            // navigator. The one-element OpcNodeId array binds to the params overload, which
            // reaches the sequence overload. A null navigator there makes this lookup throw
            // KeyNotFoundException.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { nodeId })[nodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, OpcNodeId nodeId) {
            // The enum aggregate is routed through the params and sequence overloads, where
            // OpcAggregate.GetTypeId converts it to a node id.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { nodeId })[nodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, OpcNodeId nodeId) {
            // The aggregate interval travels with the single node to the sequence overload, which
            // sets it on the details.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new[] { nodeId })[nodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, OpcNodeId nodeId) {
            // This is the enum form of the interval overload. The conversion to a type id happens
            // further down the chain.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new[] { nodeId })[nodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, string nodeId) {
            // The string id becomes a command, so this read goes through the commands path rather
            // than the OpcNodeId path.
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, string nodeId) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, string nodeId) {
            // A command is built from the string id, and the read follows the command route with
            // the interval.
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, string nodeId) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, int nodeId) {
            // The numeric id becomes a command. The aggregate and the time range pass through
            // unchanged.
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, int nodeId) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, int nodeId) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, int nodeId) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, string nodeId, int namespaceIndex) {
            // The string id and the namespace index form the command. Aggregate handling is left
            // to the command overloads.
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, string nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, string nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, string nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, int nodeId, int namespaceIndex) {
            // This is the numeric-id twin of the overload above, using the same command route.
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, int nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, int nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, int nodeId, int namespaceIndex) {
            return this.ReadNodeHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, OpcReadNodeHistory command) {
            // No params overload takes commands for processed reads, so the array binds to the
            // sequence overload. That overload forwards an interval of 0.0. The result is then
            // looked up by the command's NodeId.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { command })[command.NodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, OpcReadNodeHistory command) {
            // The enum aggregate goes to the enum commands overload, which converts it to a type
            // id and then passes 0.0 as the interval.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, new[] { command })[command.NodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, OpcReadNodeHistory command) {
            // This goes straight to the commands overload that sets AggregateInterval from the
            // given value.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, new[] { command })[command.NodeId];
        }

        /// <inheritdoc/>
        public IEnumerable<OpcHistoryValue> ReadNodeHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, OpcReadNodeHistory command) {
            // Unlike its siblings, this overload converts the aggregate here and reuses the
            // OpcNodeId single-command overload above.
            return this.ReadNodeHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), aggregateInterval, command);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, IEnumerable<OpcNodeId> nodeIds) {
            // One aggregate id is repeated per node, so three node ids give three copies of the
            // same aggregateType. The sequence is enumerated once for Count() and again by the
            // factory, so both passes must yield the same items. AggregateInterval is left at
            // whatever the details constructor sets.
            var details = new OpcReadNodeHistoryProcessedDetails(startTime, endTime, Enumerable.Repeat(aggregateType, nodeIds.Count()));
            var navigator = this.CreateHistoryNavigator(details, nodeIds);

            // A null navigator gives an empty dictionary. The single-node overloads then throw
            // when they look up their key.
            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, IEnumerable<OpcNodeId> nodeIds) {
            // This only converts the enum to its type id with OpcAggregate.GetTypeId. Everything
            // else happens in the OpcNodeId overload.
            return this.ReadNodesHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, IEnumerable<OpcNodeId> nodeIds) {
            // The aggregate list is built the same way as above: one copy per node, counted with a
            // separate enumeration.
            var details = new OpcReadNodeHistoryProcessedDetails(startTime, endTime, Enumerable.Repeat(aggregateType, nodeIds.Count()));
            // The interval is set as a property after construction, because the constructor used
            // here takes no interval.
            details.AggregateInterval = aggregateInterval;
            var navigator = this.CreateHistoryNavigator(details, nodeIds);

            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, IEnumerable<OpcNodeId> nodeIds) {
            // The enum is converted and the call is forwarded to the OpcNodeId interval overload.
            return this.ReadNodesHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), aggregateInterval, nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, params OpcNodeId[] nodeIds) {
            // The cast avoids binding back to this params overload, which would recurse without
            // end.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, params OpcNodeId[] nodeIds) {
            // The cast reaches the enum sequence overload, which then converts the aggregate.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, params OpcNodeId[] nodeIds) {
            // The cast reaches the OpcNodeId interval overload that takes a sequence.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, double aggregateInterval, params OpcNodeId[] nodeIds) {
            // The cast reaches the enum interval overload that takes a sequence.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, aggregateInterval, (IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, IEnumerable<OpcReadNodeHistory> commands) {
            // The commands path passes 0.0 as the interval explicitly. The OpcNodeId path without
            // an interval instead leaves the details property untouched.
            return this.ReadNodesHistoryProcessed(startTime, endTime, aggregateType, 0.0, commands);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcAggregateType aggregateType, IEnumerable<OpcReadNodeHistory> commands) {
            // The enum is converted to its type id, and the call goes through the 0.0-interval
            // commands overload.
            return this.ReadNodesHistoryProcessed(startTime, endTime, OpcAggregate.GetTypeId(aggregateType), commands);
        }

        /// <inheritdoc/>
        public IDictionary<OpcNodeId, IEnumerable<OpcHistoryValue>> ReadNodesHistoryProcessed(DateTime startTime, DateTime endTime, OpcNodeId aggregateType, double aggregateInterval, IEnumerable<OpcReadNodeHistory> commands) {
            // One aggregate is built per command, counted by enumerating the commands once here.
            // The factory enumerates them again, so a sequence that changes between passes would
            // leave the counts mismatched.
            var details = new OpcReadNodeHistoryProcessedDetails(startTime, endTime, Enumerable.Repeat(aggregateType, commands.Count()));
            details.AggregateInterval = aggregateInterval;
            // CreateHistoryNavigator is used here with commands, while the OpcNodeId overloads
            // pass it bare node ids. Both receive the same kind of details object.
            var navigator = this.CreateHistoryNavigator(details, commands);

            // A null navigator gives an empty dictionary, so callers get either the dictionary
            // built from the navigator or an empty one, never null.
            return navigator != null ? navigator.ToValuesDictionary() : new Dictionary<OpcNodeId, IEnumerable<OpcHistoryValue>>();
        }

        #endregion
    }
}
