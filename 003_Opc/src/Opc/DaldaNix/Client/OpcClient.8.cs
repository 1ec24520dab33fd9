/*
 * Adds history-editing calls to the client: inserting values, deleting history over a time range
 * or at given timestamps, deleting modified history, and replacing or updating history through
 * command objects. The public overloads build a command from a node id (OpcNodeId, string or int,
 * optionally with a namespace index) and pass it to a batch method. That batch method checks the
 * arguments and the client state, turns each command into OpcUpdateNodeHistoryDetails through
 * CreateUpdateDetails, and hands the list to the explicit UpdateNodesHistory. UpdateNodesHistory
 * sends one HistoryUpdate request through the explicit Invoke and regroups the results, which come
 * back by position, into a dictionary keyed by node id. Single-command overloads look up their own
 * node's entry in that dictionary, and most single-value overloads reduce that entry to its first
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
                             IOpcNamespaceResolver,
                             IOpcAddNodesService,
                             IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>,
                             IOpcAddReferencesService,
                             IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>,
                             IOpcBrowseService,
                             IOpcService<OpcBrowseResponse, OpcBrowseRequest>,
                             IOpcBrowseNextService,
                             IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>,
                             IOpcCallMethodsService,
                             IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>,
                             IOpcDeleteNodesService,
                             IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>,
                             IOpcDeleteReferencesService,
                             IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>,
                             IOpcReadNodesService,
                             IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>,
                             IOpcReadNodesHistoryService,
                             IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>,
                             IOpcRegisterNodesService,
                             IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>,
                             IOpcTranslatePathsService,
                             IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>,
                             IOpcUnregisterNodesService,
                             IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>,
                             IOpcUpdateNodesHistoryService,
                             IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>,
                             IOpcWriteNodesService,
                             IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {
        // Builds one insert command for the node given by the string id and runs it through
        // CreateNodeHistory(command), so the returned collection is that node's entry from the
        // batch result dictionary.
        public OpcStatusCollection CreateNodeHistory(string nodeId, IEnumerable<OpcValue> values)
        {
            var command = new OpcCreateNodeHistory(nodeId, values);
            return CreateNodeHistory(command);
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, params OpcValue[] values)
        {
            // The cast to IEnumerable<OpcValue> selects the sequence overload. Passed as a plain
            // array, the call would bind back to this params overload, because an exact array
            // match ranks higher, and it would recurse without end.
            return CreateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // Single-value form: wraps the value in a one-element array and returns only the first
        // status of the node's collection, or the default OpcStatus when that collection is empty.
        public OpcStatus CreateNodeHistory(int nodeId, OpcValue value)
        {
            var command = new OpcCreateNodeHistory(nodeId, new[] { value });
            return CreateNodeHistory(command).FirstOrDefault();
        }

        // Integer-id counterpart of the string form above; the command object decides how the int
        // becomes a node id.
        public OpcStatusCollection CreateNodeHistory(int nodeId, IEnumerable<OpcValue> values)
        {
            var command = new OpcCreateNodeHistory(nodeId, values);
            return CreateNodeHistory(command);
        }

        public OpcStatusCollection CreateNodeHistory(int nodeId, params OpcValue[] values)
        {
            return CreateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // The namespace index is passed to the command together with the string identifier, so the
        // pair, not the string alone, names the node.
        public OpcStatus CreateNodeHistory(string nodeId, int namespaceIndex, OpcValue value)
        {
            var command = new OpcCreateNodeHistory(nodeId, namespaceIndex, new[] { value });
            return CreateNodeHistory(command).FirstOrDefault();
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
        {
            var command = new OpcCreateNodeHistory(nodeId, namespaceIndex, values);
            return CreateNodeHistory(command);
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values)
        {
            return CreateNodeHistory(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values);
        }

        public OpcStatus CreateNodeHistory(int nodeId, int namespaceIndex, OpcValue value)
        {
            var command = new OpcCreateNodeHistory(nodeId, namespaceIndex, new[] { value });
            return CreateNodeHistory(command).FirstOrDefault();
        }

        // Same as the string-with-namespace form, with a numeric identifier.
        public OpcStatusCollection CreateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
        {
            var command = new OpcCreateNodeHistory(nodeId, namespaceIndex, values);
            return CreateNodeHistory(command);
        }

        // Single-command path: sends a one-element batch and reads the entry stored under
        // command.NodeId. The lookup finds it only when the NodeId recorded in the details built
        // by CreateUpdateDetails equals the command's own NodeId.
        public OpcStatusCollection CreateNodeHistory(OpcCreateNodeHistory command)
        {
            return CreateNodesHistory(new[] { command })[command.NodeId];
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> CreateNodesHistory(IEnumerable<OpcCreateNodeHistory> commands)
        {
            // The arguments are checked first. Then the client state is checked in a fixed order:
            // not disposed, connected, and a session in place. No request is built until all of
            // these checks have run.
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSession();

            // The input sequence is enumerated once here. Each command is converted with the
            // client itself as the argument of CreateUpdateDetails; the client also implements
            // IOpcNamespaceResolver.
            var updateCommands = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                // Items are checked one at a time during conversion, under the name
                // "commands.Item". A failing item stops the call before any HistoryUpdate request
                // is sent, even when earlier items were already converted.
                Guard.ThrowIfNullDeep(command, "commands.Item", false);
                updateCommands.Add(command.CreateUpdateDetails(this));
            }

            // The cast to the interface is needed because UpdateNodesHistory over
            // OpcUpdateNodeHistoryDetails is implemented explicitly, so it cannot be reached
            // through the class type.
            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateCommands);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> CreateNodesHistory(params OpcCreateNodeHistory[] commands)
        {
            // Casting the params array routes the call to the IEnumerable overload, which holds
            // the checks and the conversion.
            return CreateNodesHistory((IEnumerable<OpcCreateNodeHistory>)commands);
        }

        // Same one-element batch and node-id lookup as CreateNodeHistory(command), applied to a
        // delete command.
        public OpcStatusCollection DeleteNodeHistory(OpcDeleteNodeHistory command)
        {
            return DeleteNodesHistory(new[] { command })[command.NodeId];
        }

        // Same steps as CreateNodesHistory: argument and state checks, per-item conversion, one
        // shared request. Commands for different nodes travel in one HistoryUpdate call, and their
        // statuses are split apart again by node id.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistory(IEnumerable<OpcDeleteNodeHistory> commands)
        {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSession();

            var updateCommands = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                Guard.ThrowIfNullDeep(command, "commands.Item", false);
                updateCommands.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateCommands);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistory(params OpcDeleteNodeHistory[] commands)
        {
            return DeleteNodesHistory((IEnumerable<OpcDeleteNodeHistory>)commands);
        }

        // Reads back only the entry under command.NodeId from the one-element batch.
        public OpcStatusCollection DeleteNodeHistoryAtTime(OpcDeleteNodeHistoryAtTime command)
        {
            return DeleteNodesHistoryAtTime(new[] { command })[command.NodeId];
        }

        // The timestamp-based delete commands use the same check, convert and send sequence as the
        // other batch methods, so mixing them in one call still produces one request.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryAtTime(IEnumerable<OpcDeleteNodeHistoryAtTime> commands)
        {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSession();

            var updateCommands = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                Guard.ThrowIfNullDeep(command, "commands.Item", false);
                updateCommands.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateCommands);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryAtTime(params OpcDeleteNodeHistoryAtTime[] commands)
        {
            return DeleteNodesHistoryAtTime((IEnumerable<OpcDeleteNodeHistoryAtTime>)commands);
        }

        // One modified-history delete command, resolved to its node's status collection through
        // the batch method below.
        public OpcStatusCollection DeleteNodeHistoryModified(OpcDeleteNodeHistoryModified command)
        {
            return DeleteNodesHistoryModified(new[] { command })[command.NodeId];
        }

        // Converts each modified-history delete command with CreateUpdateDetails and sends them
        // all in one request, like the other batch methods.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryModified(IEnumerable<OpcDeleteNodeHistoryModified> commands)
        {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSession();

            var updateCommands = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                Guard.ThrowIfNullDeep(command, "commands.Item", false);
                updateCommands.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateCommands);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryModified(params OpcDeleteNodeHistoryModified[] commands)
        {
            return DeleteNodesHistoryModified((IEnumerable<OpcDeleteNodeHistoryModified>)commands);
        }

        // Sends every detail in one HistoryUpdate request with a null request header. The results
        // and diagnosticInfos variables start as default because they are only filled through the
        // out parameters when InvokeServiceRequest runs the lambda.
        OpcUpdateNodesHistoryResponse IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>.Invoke(OpcUpdateNodesHistoryRequest request)
        {
            var commands = request.Commands;

            // The state checks are repeated here because this explicit Invoke can be called
            // directly through the IOpcService interface, bypassing the public wrappers.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSession();

            var results = default(HistoryUpdateResultCollection);
            var diagnosticInfos = default(DiagnosticInfoCollection);

            // GetServiceRequest is called once per command in the request's order, and the
            // ExtensionObjectCollection keeps that order. HistoryUpdate returns one result per
            // entry in the same order.
            var details = commands.Select(x => x.GetServiceRequest()).ToArray();
            var updateDetails = new ExtensionObjectCollection(details);
            var header = InvokeServiceRequest(
                (x) => x.HistoryUpdate(
                    null,
                    updateDetails,
                    out results,
                    out diagnosticInfos),
                ServiceId.HistoryUpdate);

            try
            {
                // The OPC UA client library's ValidateResponse rejects a result list whose length
                // differs from the request list. ValidateDiagnosticInfos applies the same check to
                // a non-empty diagnostics list. These checks are what let UpdateNodesHistory read
                // the results by index.
                ClientBase.ValidateResponse(results, updateDetails);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, updateDetails);
            }
            catch (ServiceResultException ex)
            {
                // Validation failures from the library are rethrown as OpcException, carrying the
                // system context and the HistoryUpdate service id.
                throw new OpcException(SystemContext, ex, ServiceId.HistoryUpdate);
            }

            return new OpcUpdateNodesHistoryResponse(header, results, diagnosticInfos);
        }

        IDictionary<OpcNodeId, OpcStatusCollection> IOpcUpdateNodesHistoryService.UpdateNodesHistory(IEnumerable<OpcUpdateNodeHistoryDetails> details)
        {
            Guard.ThrowIfNullDeep(details, nameof(details), false);

            var resultDictionary = default(Dictionary<OpcNodeId, OpcStatusCollection>);
            var statuses = default(OpcStatusCollection);
            // ToArray fixes the order once: the same array is sent in the request and walked
            // below, so detailsToUpdate[i] and resultETags[i] always describe the same update.
            var detailsToUpdate = details.ToArray();
            var resultETags = ((IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>)this).Invoke(
                new OpcUpdateNodesHistoryRequest(detailsToUpdate)).Results;

            // When the response carries no result collection, the method returns null rather than
            // an empty dictionary.
            if (resultETags != null)
            {
                resultDictionary = new Dictionary<OpcNodeId, OpcStatusCollection>();

                int resultC;
                int resultIndex;
                OpcUpdateNodeHistoryDetails historyUpdateDetails;
                HistoryUpdateResult updateResult;

                for (resultIndex = 0; resultIndex < detailsToUpdate.Length; resultIndex++)
                {
                    historyUpdateDetails = detailsToUpdate[resultIndex];
                    updateResult = resultETags[resultIndex];
                    statuses = null;

                    // Several details can target the same node, so their statuses are appended to
                    // one shared collection instead of replacing it. Example: details for nodes A,
                    // B, A whose results carry 2, 0 and 1 operation results give A three statuses
                    // (2 then 1) and give B one, its overall StatusCode.
                    if (resultDictionary.ContainsKey(historyUpdateDetails.NodeId))
                    {
                        statuses = resultDictionary[historyUpdateDetails.NodeId];
                    }
                    else
                    {
                        statuses = new OpcStatusCollection();
                        resultDictionary.Add(historyUpdateDetails.NodeId, statuses);
                    }

                    var operationResults = updateResult.OperationResults;

                    // Each per-operation StatusCode becomes one OpcStatus tagged with the
                    // HistoryUpdate service id, in the order the server returned them.
                    for (resultC = 0; resultC < operationResults.Count; resultC++)
                        statuses.Add(new OpcStatus(
                            operationResults[resultC],
                            ServiceId.HistoryUpdate));

                    // The check reads this one result, not the merged collection. An entry with
                    // no operation results adds its overall status code, even when an earlier
                    // entry for the same node already added statuses.
                    if (operationResults.Count == 0)
                    {
                        statuses.Add(new OpcStatus(
                            updateResult.StatusCode,
                            ServiceId.HistoryUpdate));
                    }
                }
            }

            return resultDictionary;
        }

        IDictionary<OpcNodeId, OpcStatusCollection> IOpcUpdateNodesHistoryService.UpdateNodesHistory(params OpcUpdateNodeHistoryDetails[] details)
        {
            // The cast sends the array to the sequence overload instead of recursing into this
            // params overload.
            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory((IEnumerable<OpcUpdateNodeHistoryDetails>)details);
        }

        // Generic command form: passes the single command to the params overload and indexes the
        // result by its NodeId.
        public OpcStatusCollection UpdateNodeHistory(OpcNodeHistoryCommand command)
        {
            return UpdateNodesHistory(command)[command.NodeId];
        }

        // Accepts any OpcNodeHistoryCommand and relies on each command's CreateUpdateDetails to
        // produce the matching details, then follows the shared check, convert and send path.
        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(IEnumerable<OpcNodeHistoryCommand> commands)
        {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();
            EnsureSession();

            var updateCommands = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                Guard.ThrowIfNullDeep(command, "commands.Item", false);
                updateCommands.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateCommands);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(params OpcNodeHistoryCommand[] commands)
        {
            return UpdateNodesHistory((IEnumerable<OpcNodeHistoryCommand>)commands);
        }

        // Single-timestamp form: the command carries one time, and only the first status, or the
        // default, is returned.
        public OpcStatus DeleteNodeHistoryAtTime(OpcNodeId nodeId, DateTime time)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, time);
            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        // Several timestamps for one node go into a single command, so they share one entry in the
        // result dictionary.
        public OpcStatusCollection DeleteNodeHistoryAtTime(OpcNodeId nodeId, IEnumerable<DateTime> times)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, times);
            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(OpcNodeId nodeId, params DateTime[] times)
        {
            return DeleteNodeHistoryAtTime(nodeId, (IEnumerable<DateTime>)times);
        }

        public OpcStatus DeleteNodeHistoryAtTime(string nodeId, DateTime time)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, time);
            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, IEnumerable<DateTime> times)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, times);
            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, params DateTime[] times)
        {
            return DeleteNodeHistoryAtTime(nodeId, (IEnumerable<DateTime>)times);
        }

        // Unlike the OpcNodeId and string single-time overloads, this int form returns the whole
        // status collection instead of the first status.
        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, DateTime time)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, time);
            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, IEnumerable<DateTime> times)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, times);
            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, params DateTime[] times)
        {
            return DeleteNodeHistoryAtTime(nodeId, (IEnumerable<DateTime>)times);
        }

        // The namespace-qualified single-time forms return the first status, as the OpcNodeId and
        // string forms do.
        public OpcStatus DeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, DateTime time)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, time);
            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, IEnumerable<DateTime> times)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, times);
            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, params DateTime[] times)
        {
            return DeleteNodeHistoryAtTime(nodeId, namespaceIndex, (IEnumerable<DateTime>)times);
        }

        public OpcStatus DeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, DateTime time)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, time);
            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, IEnumerable<DateTime> times)
        {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, times);
            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, params DateTime[] times)
        {
            return DeleteNodeHistoryAtTime(nodeId, namespaceIndex, (IEnumerable<DateTime>)times);
        }

        // Without times, the command receives only the node; the range it then covers is set by
        // OpcDeleteNodeHistoryModified.
        public OpcStatusCollection DeleteNodeHistoryModified(OpcNodeId nodeId)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId);
            return DeleteNodeHistoryModified(command);
        }

        // The nullable bounds pass through unchanged, so a null start or end reaches the command
        // as null.
        public OpcStatusCollection DeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime, endTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime, endTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime, endTime);
            return DeleteNodeHistoryModified(command);
        }

        // String id plus namespace index; the int overloads below take the same three shapes: no
        // range, start only, and start and end.
        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, int namespaceIndex)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime, endTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, int namespaceIndex)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime);
            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime, endTime);
            return DeleteNodeHistoryModified(command);
        }

        // The delete family here mirrors the modified-history family above: node only, optional
        // start, optional start and end, each with or without a namespace index. Every one of
        // these overloads returns the node's whole status collection.
        public OpcStatusCollection DeleteNodeHistory(OpcNodeId nodeId)
        {
            var command = new OpcDeleteNodeHistory(nodeId);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, startTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, startTime, endTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId)
        {
            var command = new OpcDeleteNodeHistory(nodeId);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, startTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, startTime, endTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId)
        {
            var command = new OpcDeleteNodeHistory(nodeId);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, startTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, startTime, endTime);
            return DeleteNodeHistory(command);
        }

        // The namespace index joins the string identifier in the command, with the time bounds
        // left to the command.
        public OpcStatusCollection DeleteNodeHistory(string nodeId, int namespaceIndex)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, int namespaceIndex, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime, endTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, int namespaceIndex)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, int namespaceIndex, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime, endTime);
            return DeleteNodeHistory(command);
        }

        // Replace runs through ReplaceNodesHistory with a one-element array and picks the entry
        // stored under command.NodeId, like the other single-command forms.
        public OpcStatusCollection ReplaceNodeHistory(OpcReplaceNodeHistory command)
        {
            return ReplaceNodesHistory(new[] { command })[command.NodeId];
        }
    }
}
