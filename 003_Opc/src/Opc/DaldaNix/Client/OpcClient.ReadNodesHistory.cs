/*
 * Sends OPC UA HistoryRead requests for the client and builds navigators over the results. Every
 * read ends in the explicit IOpcService Invoke, which checks client state, applies the client-wide
 * timestamps setting, runs session.HistoryRead through PerformRequestMessage and turns validation
 * failures into OpcException. The CreateHistoryNavigator and CreateModifiedHistoryNavigator
 * overloads funnel identifiers into OpcReadNodeHistory commands, convert them to
 * HistoryReadValueId entries and pass them to HistoryNavigatorFactory together with a value
 * enumerator and a value counter. For a latest-values request, the start time is first replaced by
 * a boundary timestamp found with extra one-value reads, whose leftover continuation points are
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient
    {
        #region ReadNodesHistory

        /// <summary>
        /// Backed by defaultTimestampsToReturn; a null value means "no override", so Invoke keeps
        /// whatever TimestampsToReturn the request already carries.
        /// </summary>
        OpcTimestampsToReturn? IOpcReadNodesHistoryService.TimestampsToReturn
        {
            get
            {
                return defaultTimestampsToReturn;
            }
            set
            {
                defaultTimestampsToReturn = value;
            }
        }

        /// <summary>
        ///   <para>
        ///   Reads the values of the history of the nodes with the specified identifiers.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="request">
        /// The request to send.
        /// </param>
        /// 
        /// <returns>
        /// The response being received.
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
        OpcReadNodesHistoryResponse IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>.Invoke(OpcReadNodesHistoryRequest request)
        {
            // Disposal is checked before connection, and both before the subscription step, so a
            // disposed client fails with ObjectDisposedException even if it was never connected.
            DenyIfIsDisposed();
            DenyIfNotConnected();

            EnsureSubscriptionExists();

            // Filled only through the out parameters of session.HistoryRead inside the lambda
            // below and read after PerformRequestMessage returns.
            var readResults = default(Opc.Ua.HistoryReadResultCollection);
            var diagnosticInfos = default(Opc.Ua.DiagnosticInfoCollection);

            // The client-wide setting wins over the request: with the property null the request's
            // own value stays, with it set the request is overwritten before sending.
            request.TimestampsToReturn = ((IOpcReadNodesHistoryService)this).TimestampsToReturn ?? request.TimestampsToReturn;

            // The request holds its details in a wrapper; GetContent unwraps the stack's
            // HistoryReadDetails that HistoryRead needs.
            var details = ContainerExtensions.GetContent<Opc.Ua.HistoryReadDetails>(request.Details);

            // The same id is passed to PerformRequestMessage and to OpcException below, so
            // failures from sending and from validation are tagged with one operation.
            var operationId = ServiceId.ReadNodesHistory;
            var operationResponseResult = PerformRequestMessage(session => session.HistoryRead(request.RequestHeader,
                details, request.TimestampsToReturn, request.ReleaseContinuationPoints, request.Commands, out readResults, out diagnosticInfos),
                operationId);

            // The stack's ValidateResponse and ValidateDiagnosticInfos check the returned
            // collections against the commands sent, for example that there is one result per
            // command; later code indexes results by command position and relies on this.
            try
            {
                Opc.Ua.ClientBase.ValidateResponse(readResults, request.Commands);
                Opc.Ua.ClientBase.ValidateDiagnosticInfos(diagnosticInfos, request.Commands);
            }
            catch (Opc.Ua.ServiceResultException ex)
            {
                // Wraps the stack exception with the client's SystemContext and the operation id
                // so callers only see OpcException for status-code errors.
                var exception = new OpcException(SystemContext, ex, operationId);
                throw exception;
            }

            // Keeps results and diagnostics together; the ReadNodesHistory methods below return
            // only Results and drop the diagnostics.
            return new OpcReadNodesHistoryResponse(operationResponseResult, readResults, diagnosticInfos);
        }

        #endregion

        #region HistoryReadResultCollection: ReadNodesHistory

        /// <summary>
        ///   <para>
        ///   Reads the values of the history of the nodes with the specified identifiers.
        ///   </para>
        /// </summary>
        /// 
        /// <param name="details">
        /// The history read details.
        /// </param>
        /// 
        /// <param name="nodesToRead">
        /// The commands describing the history of the nodes to read.
        /// </param>
        /// 
        /// <returns>
        /// The dictionary mapping IDs of nodes to their OPC node history values.
        /// </returns>
        /// 
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="details"/> is <see langword="null"/>.
        /// -or-
        /// The specified <paramref name="nodesToRead"/> is <see langword="null"/>.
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
        Opc.Ua.HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistory(OpcReadHistoryDetails details, IEnumerable<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            // Both arguments are null-checked before Invoke, so a null argument fails with
            // ArgumentNullException before any client-state check.
            Guard.ThrowIfNullDeep(details, nameof(details), false);
            Guard.ThrowIfNullDeep(nodesToRead, nameof(nodesToRead), false);

            return ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(
                new OpcReadNodesHistoryRequest(details, nodesToRead)).Results;
        }

        /// <summary>
        /// The cast picks the IEnumerable overload; without it the call would resolve back to this
        /// array overload and recurse.
        /// </summary>
        Opc.Ua.HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistory(OpcReadHistoryDetails details, Opc.Ua.HistoryReadValueId[] nodesToRead)
        {
            return ((IOpcReadNodesHistoryService)this).ReadNodesHistory(details, (IEnumerable<Opc.Ua.HistoryReadValueId>)nodesToRead);
        }

        /// <summary>
        /// Same body as ReadNodesHistory: whether raw or modified values come back is decided only
        /// by the kind of details passed, not by this method.
        /// </summary>
        Opc.Ua.HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistoryModified(OpcReadHistoryDetails details, IEnumerable<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            Guard.ThrowIfNullDeep(details, nameof(details), false);
            Guard.ThrowIfNullDeep(nodesToRead, nameof(nodesToRead), false);

            return ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(
                new OpcReadNodesHistoryRequest(details, nodesToRead)).Results;
        }

        /// <summary>
        /// Cast for the same reason as the array overload of ReadNodesHistory: it routes to the
        /// IEnumerable overload instead of this one.
        /// </summary>
        Opc.Ua.HistoryReadResultCollection IOpcReadNodesHistoryService.ReadNodesHistoryModified(OpcReadHistoryDetails details, Opc.Ua.HistoryReadValueId[] nodesToRead)
        {
            return ((IOpcReadNodesHistoryService)this).ReadNodesHistoryModified(details, (IEnumerable<Opc.Ua.HistoryReadValueId>)nodesToRead);
        }

        #endregion

        #region OpcReadHistoryDetails, OpcNodeId

        /// <summary>
        /// These overloads only wrap one identifier form in an OpcReadNodeHistory and go through
        /// the single-command overload, so all identifier kinds reach the same collection path.
        /// </summary>
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, OpcNodeId nodeId)
        {
            return CreateHistoryNavigator(details, new OpcReadNodeHistory(nodeId));
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, string nodeId)
        {
            return CreateHistoryNavigator(details, new OpcReadNodeHistory(nodeId));
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, int nodeId)
        {
            return CreateHistoryNavigator(details, new OpcReadNodeHistory(nodeId));
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, string nodeId, int namespaceIndex)
        {
            return CreateHistoryNavigator(details, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, int nodeId, int namespaceIndex)
        {
            return CreateHistoryNavigator(details, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        #endregion

        #region OpcReadNodeHistory

        /// <summary>
        /// A one-element array binds to the array overload, which forwards to the IEnumerable
        /// overload doing the actual work.
        /// </summary>
        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, OpcReadNodeHistory command)
        {
            return CreateHistoryNavigator(details, new[] { command });
        }
        #endregion

        #region OpcNodeId[]

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, IEnumerable<OpcNodeId> nodeIds)
        {
            // Each element is checked as well, with "nodeIds.Item" as the parameter name, so a
            // null entry is reported separately from a null sequence; the list is filled
            // completely before any client-state check runs.
            Guard.ThrowIfNullDeep(nodeIds, nameof(nodeIds), false);

            var commands = new List<OpcReadNodeHistory>();
            foreach (var nodeId in nodeIds)
            {
                Guard.ThrowIfNullDeep(nodeId, "nodeIds.Item", false);
                commands.Add(new OpcReadNodeHistory(nodeId));
            }

            return CreateHistoryNavigator(details, commands);
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, OpcNodeId[] nodeIds)
        {
            return CreateHistoryNavigator(details, (IEnumerable<OpcNodeId>)nodeIds);
        }
        #endregion

        #region OpcReadNodeHistory[]

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, IEnumerable<OpcReadNodeHistory> commands)
        {
            // Arguments are checked before disposal and connection, so a null argument gives
            // ArgumentNullException regardless of client state.
            Guard.ThrowIfNullDeep(details, nameof(details), false);
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSubscriptionExists();

            // Entries are added in the enumeration order of commands; the loop at 1053 relies on
            // this order to match each entry with its command again.
            var nodesToRead = new List<Opc.Ua.HistoryReadValueId>();
            foreach (var command in commands)
            {
                Guard.ThrowIfNullDeep(command, "commands.Item", false);

                nodesToRead.Add(command.ToHistoryReadValueId(this));
            }

            // Only details of type OpcReadNodeHistoryDetails marked as a latest-values request are
            // changed; any other details go to the factory untouched. If no node returns a usable
            // boundary value, StartTime becomes DateTime.MinValue.
            var rawDetails = details as OpcReadNodeHistoryDetails;
            if (rawDetails != null && rawDetails.IsLatestValuesRequest())
            {
                rawDetails.StartTime = GetEarliestRawTimestamp(nodesToRead);
            }

            // commands is enumerated a second time here, so it must yield the same items in the
            // same order as in the first loop. Each entry's NodeId is replaced by the stack NodeId
            // held in the command's container, or null when Identity yields null.
            var index = 0;
            foreach (var command in commands)
            {
                nodesToRead[index++].NodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(command.NodeId)?.Content;
            }

            // The factory gets EnumerateHistoryValues to turn a HistoryReadResult into
            // OpcHistoryValue items and CountDataValues to count the values in a result.
            return HistoryNavigatorFactory<OpcHistoryValue>.Create(this, details, nodesToRead.ToArray(), EnumerateHistoryValues, CountDataValues);
        }

        internal IOpcNodeHistoryNavigator<OpcHistoryValue> CreateHistoryNavigator(OpcReadHistoryDetails details, OpcReadNodeHistory[] commands)
        {
            return CreateHistoryNavigator(details, (IEnumerable<OpcReadNodeHistory>)commands);
        }
        #endregion


        #region OpcReadHistoryDetails, OpcNodeId

        /// <summary>
        /// Mirrors the CreateHistoryNavigator overloads but ends in
        /// CreateModifiedHistoryNavigator2, which hands EnumerateModifiedHistoryValues to the
        /// factory.
        /// </summary>
        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, OpcNodeId nodeId)
        {
            return CreateModifiedHistoryNavigator(details, new OpcReadNodeHistory(nodeId));
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, string nodeId)
        {
            return CreateModifiedHistoryNavigator(details, new OpcReadNodeHistory(nodeId));
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, int nodeId)
        {
            return CreateModifiedHistoryNavigator(details, new OpcReadNodeHistory(nodeId));
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, string nodeId, int namespaceIndex)
        {
            return CreateModifiedHistoryNavigator(details, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, int nodeId, int namespaceIndex)
        {
            return CreateModifiedHistoryNavigator(details, new OpcReadNodeHistory(nodeId, namespaceIndex));
        }
        #endregion

        #region OpcReadNodeHistory

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, OpcReadNodeHistory command)
        {
            return CreateModifiedHistoryNavigator(details, new[] { command });
        }
        #endregion

        #region OpcNodeId[]

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, IEnumerable<OpcNodeId> nodeIds)
        {
            Guard.ThrowIfNullDeep(nodeIds, nameof(nodeIds), false);

            var commands = new List<OpcReadNodeHistory>();
            foreach (var nodeId in nodeIds)
            {
                Guard.ThrowIfNullDeep(nodeId, "nodeIds.Item", false);
                commands.Add(new OpcReadNodeHistory(nodeId));
            }

            // The command-sequence entry point exists only under the name
            // CreateModifiedHistoryNavigator2; the array overload at 1161 also forwards there.
            return CreateModifiedHistoryNavigator2(details, commands);
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, OpcNodeId[] nodeIds)
        {
            return CreateModifiedHistoryNavigator(details, (IEnumerable<OpcNodeId>)nodeIds);
        }
        #endregion

        #region OpcReadNodeHistory[]

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator2(OpcReadHistoryDetails details, IEnumerable<OpcReadNodeHistory> commands)
        {
            // Only commands is null-checked here; details is used as given by the as-cast at 1145
            // and by the factory.
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSubscriptionExists();

            var nodesToRead = new List<Opc.Ua.HistoryReadValueId>();
            foreach (var command in commands)
            {
                Guard.ThrowIfNullDeep(command, "commands.Item", false);

                nodesToRead.Add(command.ToHistoryReadValueId(this));
            }

            // Same latest-values handling as 1047, but the boundary read uses modified-history
            // details, so the start time comes from the earliest modified value.
            var modifiedDetails = details as OpcReadNodeHistoryDetails;
            if (modifiedDetails != null && modifiedDetails.IsLatestValuesRequest())
            {
                modifiedDetails.StartTime = GetEarliestModifiedTimestamp(nodesToRead);
            }

            // As at 1053, commands is enumerated again and must give the same order as the first
            // loop so each NodeId lands on its own entry.
            var index = 0;
            foreach (var command in commands)
            {
                nodesToRead[index++].NodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(command.NodeId)?.Content;
            }

            // Differs from 1059 only in the enumerator; counting is shared through
            // CountDataValues.
            return HistoryNavigatorFactory<OpcModifiedHistoryValue>.Create(this,
                details, nodesToRead.ToArray(), EnumerateModifiedHistoryValues, CountDataValues);
        }

        internal IOpcNodeHistoryNavigator<OpcModifiedHistoryValue> CreateModifiedHistoryNavigator(OpcReadHistoryDetails details, OpcReadNodeHistory[] commands)
        {
            return CreateModifiedHistoryNavigator2(details, (IEnumerable<OpcReadNodeHistory>)commands);
        }
        #endregion

        /// <summary>
        /// Decodes the ExtensionObject body; anything that is not HistoryData, including an empty
        /// body, counts as 0. In the stack HistoryModifiedData derives from HistoryData, so
        /// modified results are counted too.
        /// </summary>
        private static int CountDataValues(Opc.Ua.HistoryReadResult result)
        {
            var historyData = Opc.Ua.ExtensionObject.ToEncodeable(result.HistoryData)
                as Opc.Ua.HistoryData;

            if (historyData == null)
            {
                return 0;
            }

            return historyData.DataValues.Count;
        }

        /// <summary>
        /// Written with yield, so nothing is decoded until the sequence is enumerated, and each
        /// enumeration decodes the result again.
        /// </summary>
        private static IEnumerable<OpcHistoryValue> EnumerateHistoryValues(Opc.Ua.HistoryReadResult result)
        {
            foreach (var dataValue in OpcNodeHistoryNavigator<OpcModifiedHistoryValue>.ToHistoryDataValuesArray(result))
            {
                yield return OpcNodeHistoryValue.Current(dataValue);
            }
        }

        /// <summary>
        /// Not an iterator itself; it returns whatever sequence GetModifiedHistoryValues builds for
        /// the result.
        /// </summary>
        private static IEnumerable<OpcModifiedHistoryValue> EnumerateModifiedHistoryValues(Opc.Ua.HistoryReadResult result)
        {
            return OpcNodeHistoryNavigator<OpcModifiedHistoryValue>.GetModifiedHistoryValues(result);
        }

        private DateTime GetLatestRawTimestamp(List<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            // Asks for a single raw value between DateTime.MinValue and one day after the current
            // UTC time.
            var details = new OpcReadNodeHistoryRawDetails(DateTime.MinValue, DateTime.UtcNow.AddDays(1), 1);
            var sourceTimestamp = ReadBoundaryTimestamp(details, nodesToRead);
            // MinValue is the "nothing found" sentinel and is returned unchanged; a found time is
            // moved one second later, e.g. 10:00:00.5 becomes 10:00:01.5.
            if (sourceTimestamp != DateTime.MinValue)
            {
                sourceTimestamp = sourceTimestamp.AddSeconds(1);
            }
            return sourceTimestamp;
        }

        private DateTime GetLatestModifiedTimestamp(List<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            // Same as GetLatestRawTimestamp, but the single-value read uses modified-history
            // details.
            var details = new OpcReadNodeHistoryModifiedDetails(DateTime.MinValue, DateTime.UtcNow.AddDays(1), 1);
            var sourceTimestamp = ReadBoundaryTimestamp(details, nodesToRead);
            if (sourceTimestamp != DateTime.MinValue)
            {
                sourceTimestamp = sourceTimestamp.AddSeconds(1);
            }
            return sourceTimestamp;
        }

        private DateTime GetEarliestRawTimestamp(List<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            // With no end time the server reads forward from the start, so the one value returned
            // per node is its first after one second past the stack's TimeBase.
            var details = new OpcReadNodeHistoryRawDetails(Opc.Ua.Utils.TimeBase.AddSeconds(1), DateTime.MinValue, 1);
            return ReadEarliestBoundaryTimestamp(details, nodesToRead);
        }

        private DateTime GetEarliestModifiedTimestamp(List<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            // Same as GetEarliestRawTimestamp, but the forward single-value read uses
            // modified-history details.
            var details = new OpcReadNodeHistoryModifiedDetails(Opc.Ua.Utils.TimeBase.AddSeconds(1), DateTime.MinValue, 1);
            return ReadEarliestBoundaryTimestamp(details, nodesToRead);
        }

        /// <summary>
        /// Reads each node's boundary value on its own and returns the earliest of them, or
        /// DateTime.MinValue if no node gave a usable value.
        /// </summary>
        private DateTime ReadEarliestBoundaryTimestamp(OpcReadNodeHistoryDetails details, List<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            // MinValue doubles as "none yet"; a node's MinValue result is skipped instead of
            // winning the comparison. Example: node A gives 08:00, node B gives MinValue, node C
            // gives 07:30, so the result is 07:30.
            var earliest = DateTime.MinValue;
            foreach (var node in nodesToRead)
            {
                // One request per node, each with its own possible release call, because
                // ReadBoundaryTimestamp keeps the latest timestamp across all results of a request
                // and would not yield a minimum.
                var timestamp = ReadBoundaryTimestamp(details, new List<Opc.Ua.HistoryReadValueId> { node });
                if (timestamp != DateTime.MinValue && (earliest == DateTime.MinValue || timestamp < earliest))
                {
                    earliest = timestamp;
                }
            }
            return earliest;
        }

        /// <summary>
        /// Sends one request for all given nodes and keeps the latest SourceTimestamp among Good
        /// results holding exactly one value; results with zero or several values are ignored.
        /// </summary>
        private DateTime ReadBoundaryTimestamp(OpcReadNodeHistoryDetails details, List<Opc.Ua.HistoryReadValueId> nodesToRead)
        {
            DateTime? sourceTimestamp = null;
            var readResults = ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this)
                .Invoke(new OpcReadNodesHistoryRequest(details, nodesToRead)).Results;

            if (readResults != null)
            {
                foreach (var result in readResults)
                {
                    // A result with a non-Good status is skipped, but its continuation point is
                    // still considered for release below.
                    if (Opc.Ua.StatusCode.IsGood(result.StatusCode))
                    {
                        var historyData = Opc.Ua.ExtensionObject.ToEncodeable(result.HistoryData)
                            as Opc.Ua.HistoryData;

                        if (historyData != null && historyData.DataValues.Count == 1)
                        {
                            var resultSourceTimestamp = historyData.DataValues[0].SourceTimestamp;
                            // Keeps the maximum: an existing timestamp that is not earlier than
                            // the new one stays. Example: results of 09:00 then 08:00 leave 09:00.
                            if (sourceTimestamp != null && !(sourceTimestamp < resultSourceTimestamp))
                            {
                                continue;
                            }
                            else
                            {
                                sourceTimestamp = resultSourceTimestamp;
                            }
                        }
                    }
                }

                // Looks at the continuation points of the results and sends a release call for
                // them if any are set.
                var nodesToRelease = nodesToRead
                    .Select((it, i) => new Opc.Ua.HistoryReadValueId { NodeId = it.NodeId, ContinuationPoint = readResults[i].ContinuationPoint })
                    .Where(it => it.ContinuationPoint != null)
                    .ToList();
                // The read asks for only one value, so any continuation point the server still
                // holds is released with a second request; that request's response is discarded.
                // The Select above indexes readResults by node position, which relies on Invoke
                // having matched the result count to the request.
                if (nodesToRelease.Any())
                {
                    var request = new OpcReadNodesHistoryRequest(details, nodesToRelease)
                    {
                        ReleaseContinuationPoints = true
                    };

                    ((IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>)this).Invoke(request);
                }
            }
            // MinValue means no node produced a usable single value; callers treat it as "not
            // found".
            return sourceTimestamp ?? DateTime.MinValue;
        }
    }
}
