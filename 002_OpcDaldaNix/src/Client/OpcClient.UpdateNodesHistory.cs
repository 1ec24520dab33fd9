/*
 * Turns convenience calls into batched OPC UA client requests. These cover resolving relative
 * paths to node ids, unregistering nodes, and creating, updating and deleting stored history of
 * node values. The public overloads build command objects and pass them inward. Each path ends at
 * an explicit interface `Invoke` that checks the client is not disposed, is connected and is
 * licensed. `Invoke` then fills a call object and runs it through `InvokeSessionService`. For
 * history updates, the per-command results come back in request order and are grouped into a map
 * keyed by node id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {
    public partial class OpcClient
        : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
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
          IOpcTranslatePathsService,
          IOpcUnregisterNodesService,
          IOpcUpdateNodesHistoryService,
          IOpcWriteNodesService {
        /// <summary>
        /// Pairs every relative path with the same start node and sends them all in one batch. From
        /// each result it keeps only the targets of its first path entry, and only when that entry
        /// succeeded. For example, two paths where the first resolves to two targets and the second
        /// fails yield two node ids. `ToArray` runs the filtering at once, so the caller gets a
        /// fixed array rather than a lazy query.
        /// </summary>
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<OpcRelativePath> paths) {
            if (paths == null) {
                throw new ArgumentNullException(nameof(paths));
            }

            IEnumerable<OpcTranslatePath> commands = paths.Select(path => new OpcTranslatePath(nodeId, path));

            return TranslatePaths(commands)
                   .Where(result => {
                               // The length test comes before indexing `[0]`, so a result with no
                               // path entries is dropped instead of throwing
                               // `IndexOutOfRangeException`.
                               return result.Paths.Length > 0
                                   && result.Paths[0].IsSuccess;
                           })
                   .SelectMany(result => {
                                   // Every target of a successful first entry contributes one id,
                                   // so one path can add several ids or none.
                                   return result.Paths[0].Targets;
                               },
                               (result, nodeRef) => {
                                   return nodeRef.TargetId;
                               })
                   .ToArray();
        }

        public OpcTranslatePathResultCollection TranslatePaths(IEnumerable<OpcTranslatePath> commands) {
            // The explicit interface implementation is only reachable through an interface-typed
            // reference. Calling `TranslatePaths(commands)` directly here would bind to this same
            // method and recurse forever.
            return ((IOpcTranslatePathsService)this).TranslatePaths(commands);
        }

        public OpcTranslatePathResultCollection TranslatePaths(params OpcTranslatePath[] commands) {
            // `AsEnumerable` makes the call bind to the sequence overload instead of to this
            // `params` overload itself.
            return TranslatePaths(commands.AsEnumerable());
        }

        /// <summary>
        /// Sends one UnregisterNodes request. Client state is checked before any node id is
        /// resolved, so a disposed or disconnected client fails with that error rather than a
        /// resolution error. Each command is resolved against this client, which also serves as the
        /// namespace resolver. The resolved ids are collected in request order into an
        /// `Opc.Ua.NodeIdCollection`.
        /// </summary>
        OpcUnregisterNodesResponse IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>.Invoke(OpcUnregisterNodesRequest request) {
            var call = new UnregisterNodesCall();
            call.Client = this;
            call.Request = request;

            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            call.Nodes = new Opc.Ua.NodeIdCollection();
            OpcUnregisterNodeCollection callCommands = call.Request.Commands;

            for (var i = 0; i < callCommands.Count; i++) {
                OpcUnregisterNode callCommand = callCommands[i];

                if (callCommand == null) {
                    // The parameter name carries the position of the bad entry, such as
                    // `commands[2]` for the third. The loop stops there, so no request is sent.
                    throw new ArgumentNullException($"commands[{i}]");
                }

                // `ResolveNodeId(this)` lets the command turn its identifier into a full node id
                // using this client's namespace information.
                call.Nodes.Add(callCommand.ResolveNodeId(this));
            }

            // The value returned by the session service for `ExecuteUnregisterNodes` is wrapped
            // unchanged in the response object.
            return new OpcUnregisterNodesResponse(InvokeSessionService(call.ExecuteUnregisterNodes, ServiceType.UnregisterNodes));
        }

        void IOpcUnregisterNodesService.UnregisterNodes(IEnumerable<OpcUnregisterNode> commands) {
            // The null check happens before the request object is built, so a null sequence never
            // reaches `Invoke`.
            _ = commands ?? throw new ArgumentNullException(nameof(commands));

            // The cast is needed to reach the explicitly implemented `Invoke`. The response is
            // discarded because unregistering returns nothing to the caller.
            _ = ((IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>)this).Invoke(
                new OpcUnregisterNodesRequest(commands)
            );
        }

        /// <summary>
        /// Casting the array to `IEnumerable` selects the interface's sequence member. Without it,
        /// the call would bind back to this array member and recurse.
        /// </summary>
        void IOpcUnregisterNodesService.UnregisterNodes(OpcUnregisterNode[] commands) {
            ((IOpcUnregisterNodesService)this).UnregisterNodes((IEnumerable<OpcUnregisterNode>)commands);
        }

        /// <summary>
        /// The single command is wrapped in a one-element array. A null command is not rejected
        /// here; it is caught later in `Invoke` and reported as `commands[0]`.
        /// </summary>
        public void UnregisterNode(OpcUnregisterNode command) {
            var commands = new[] {
                command
            };

            // An `OpcUnregisterNode[]` binds to the `params` array overload, which forwards it as
            // a sequence to the interface member.
            UnregisterNodes(commands);
        }

        public void UnregisterNodes(IEnumerable<OpcUnregisterNode> commands) {
            ((IOpcUnregisterNodesService)this).UnregisterNodes(commands);
        }

        public void UnregisterNodes(params OpcUnregisterNode[] commands) {
            // The cast makes the call bind to the sequence overload rather than to this `params`
            // overload.
            UnregisterNodes((IEnumerable<OpcUnregisterNode>)commands);
        }

        public void UnregisterNode(OpcNodeId nodeId) {
            UnregisterNode(new OpcUnregisterNode(nodeId));
        }

        /// <summary>
        /// Copies the ids into an array so the sequence is enumerated once. Every id is checked
        /// before anything is sent, so a null at index 1 throws naming `nodeIds[1]` and no request
        /// goes out.
        /// </summary>
        public void UnregisterNodes(IEnumerable<OpcNodeId> nodeIds) {
            if (nodeIds == null) {
                throw new ArgumentNullException(nameof(nodeIds));
            }

            var commands = new List<OpcUnregisterNode>();

            OpcNodeId[] nodeIdsArray = nodeIds.ToArray();

            for (var i = 0; i < nodeIdsArray.Length; i++) {
                OpcNodeId nodeId = nodeIdsArray[i];

                if (nodeId == null) {
                    throw new ArgumentNullException($"{nameof(nodeIds)}[{i}]");
                }

                commands.Add(new OpcUnregisterNode(nodeId));
            }

            // A `List` binds to the `IEnumerable<OpcUnregisterNode>` overload, reaching the
            // interface member without further copying.
            UnregisterNodes(commands);
        }

        public void UnregisterNodes(params OpcNodeId[] nodeIds) {
            UnregisterNodes((IEnumerable<OpcNodeId>)nodeIds);
        }

        /// <summary>
        /// The single value is wrapped in a one-element array. `FirstOrDefault` returns the first
        /// status of the resulting collection, or the default value when the collection is empty.
        /// </summary>
        public OpcStatus CreateNodeHistory(OpcNodeId nodeId, OpcValue value) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection CreateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, values));
        }

        /// <summary>
        /// The cast picks the sequence overload; passing the array as is would bind back to this
        /// `params` overload.
        /// </summary>
        public OpcStatusCollection CreateNodeHistory(OpcNodeId nodeId, params OpcValue[] values) {
            return CreateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        /// <summary>
        /// Same as the `OpcNodeId` form, but the command is built from a string identifier.
        /// </summary>
        public OpcStatus CreateNodeHistory(string nodeId, OpcValue value) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, IEnumerable<OpcValue> values) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, values));
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, params OpcValue[] values) {
            return CreateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        /// <summary>
        /// Same single-value pattern, with the command built from an integer identifier.
        /// </summary>
        public OpcStatus CreateNodeHistory(int nodeId, OpcValue value) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection CreateNodeHistory(int nodeId, IEnumerable<OpcValue> values) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, values));
        }

        public OpcStatusCollection CreateNodeHistory(int nodeId, params OpcValue[] values) {
            return CreateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        /// <summary>
        /// The namespace index is handed to the command constructor together with the identifier,
        /// instead of being part of a ready-made node id.
        /// </summary>
        public OpcStatus CreateNodeHistory(string nodeId, int namespaceIndex, OpcValue value) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, namespaceIndex, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, namespaceIndex, values));
        }

        public OpcStatusCollection CreateNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values) {
            return CreateNodeHistory(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values);
        }

        public OpcStatus CreateNodeHistory(int nodeId, int namespaceIndex, OpcValue value) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, namespaceIndex, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection CreateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values) {
            return CreateNodeHistory(new OpcCreateNodeHistory(nodeId, namespaceIndex, values));
        }

        /// <summary>
        /// Sends one UpdateHistory request. Each command is wrapped in an `Opc.Ua.ExtensionObject`,
        /// which is how the history update details are carried in the request. `Results` and
        /// `Diagnostics` are read back after the session call. `ValidateResponse` and
        /// `ValidateDiagnosticInfos` check them against the number of items sent. Any
        /// `ServiceResultException` from these checks is rethrown as `OpcException` with the
        /// UpdateNodesHistory service type.
        /// </summary>
        OpcUpdateNodesHistoryResponse IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>.Invoke(OpcUpdateNodesHistoryRequest request) {
            var call = new UpdateHistoryCall();
            call.Request = request;

            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            // Both fields are read once the session call returns, so they start cleared for this
            // call.
            call.Results = null;
            call.Diagnostics = null;

            // The collection is built from the commands in their request order. Later code relies
            // on that order to match each result to the command at the same index.
            var callRequests = new Opc.Ua.ExtensionObjectCollection(
                call.Request.Commands.Select(command => new Opc.Ua.ExtensionObject(command))
            );

            call.Items = callRequests;

            // The response header returned by the session service is kept and passed into the
            // response object together with the results.
            Opc.Ua.ResponseHeader responseHeader = InvokeSessionService(call.ExecuteUpdateHistory, ServiceType.UpdateNodesHistory);

            try {
                // This check against the items sent is what lets `UpdateNodesHistory` index
                // `results[i]` by command position.
                Opc.Ua.ClientBase.ValidateResponse(call.Results, call.Items);
                Opc.Ua.ClientBase.ValidateDiagnosticInfos(call.Diagnostics, call.Items);
            }
            catch (Opc.Ua.ServiceResultException ex) {
                throw new OpcException(SystemContext, ex, ServiceType.UpdateNodesHistory);
            }

            return new OpcUpdateNodesHistoryResponse(responseHeader, call.Results, call.Diagnostics);
        }

        /// <summary>
        /// Sends all details in one request, then folds the per-command results into a sorted map
        /// keyed by node id. Keys are compared with an `OpcNodeIdComparer` set to
        /// `IgnoreNamespaceUri`, so ids that comparer treats as equal share one status collection.
        /// Example: A (node 5, three codes), B (node 7, no codes, overall Good), C (node 5, two
        /// codes). This gives node 5 five statuses, A's three then C's two, and node 7 one status.
        /// When the response carries no results, null is returned instead of a map.
        /// </summary>
        IDictionary<OpcNodeId, OpcStatusCollection> Services.IOpcUpdateNodesHistoryService.UpdateNodesHistory(IEnumerable<OpcUpdateNodeHistoryDetails> commands) {
            if (commands == null) {
                throw new ArgumentNullException(nameof(commands));
            }

            // The sequence is copied once so the same array both builds the request and is indexed
            // in step with the results.
            OpcUpdateNodeHistoryDetails[] detailsArray = commands.ToArray();

            Opc.Ua.HistoryUpdateResultCollection results =
                ((IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>)this)
                    .Invoke(new OpcUpdateNodesHistoryRequest(detailsArray))
                    .Results;

            if (results == null) {
                return null;
            }

            var statusMap = new SortedDictionary<OpcNodeId, OpcStatusCollection>(new OpcNodeIdComparer(OpcNodeIdComparison.IgnoreNamespaceUri));

            for (var i = 0; i < detailsArray.Length; i++) {
                OpcUpdateNodeHistoryDetails details = detailsArray[i];
                // `results[i]` belongs to `detailsArray[i]` because the request was built from
                // this array in the same order.
                Opc.Ua.HistoryUpdateResult result = results[i];

                OpcStatusCollection statusCodes = null;

                // A second command for an already seen node appends its statuses to the existing
                // collection instead of replacing it.
                if (statusMap.ContainsKey(details.NodeId)) {
                    statusCodes = statusMap[details.NodeId];
                }
                else {
                    statusCodes = new OpcStatusCollection();
                    statusMap.Add(details.NodeId, statusCodes);
                }

                // Each per-value operation code becomes one status, in the order the server
                // returned them.
                Opc.Ua.StatusCodeCollection resultCodes = result.OperationResults;

                for (var j = 0; j < resultCodes.Count; j++) {
                    statusCodes.Add(new OpcStatus(resultCodes[j], ServiceType.UpdateNodesHistory));
                }

                // A result with no per-value codes still yields one status, taken from the overall
                // status of that command, also when earlier commands on the same node added codes.
                if (resultCodes.Count == 0) {
                    statusCodes.Add(new OpcStatus(result.StatusCode, ServiceType.UpdateNodesHistory));
                }
            }

            return statusMap;
        }

        /// <summary>
        /// `AsEnumerable` makes the call bind to the sequence member of the interface rather than
        /// back to this array member.
        /// </summary>
        IDictionary<OpcNodeId, OpcStatusCollection> Services.IOpcUpdateNodesHistoryService.UpdateNodesHistory(OpcUpdateNodeHistoryDetails[] commands) {
            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(commands.AsEnumerable());
        }

        /// <summary>
        /// Wraps one command, sends it, and looks up the status collection for the command's node
        /// id. The map is built with the namespace-ignoring comparer, so the lookup goes through
        /// that comparer too.
        /// </summary>
        public OpcStatusCollection UpdateNodeHistory(OpcNodeHistoryCommand command) {
            var commands = new[] {
                command
            };

            return UpdateNodesHistory(commands)[command.NodeId];
        }

        /// <summary>
        /// Client state is checked before the commands are converted. Conversion uses this client
        /// through `CreateUpdateDetails(this)`. A null entry throws with the name `commands` and no
        /// index, before any request is sent.
        /// </summary>
        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(IEnumerable<OpcNodeHistoryCommand> commands) {
            if (commands == null) {
                throw new ArgumentNullException(nameof(commands));
            }

            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            var values = new List<OpcUpdateNodeHistoryDetails>();

            foreach (OpcNodeHistoryCommand command in commands) {
                if (command == null) {
                    throw new ArgumentNullException(nameof(commands));
                }

                // Each command builds its own update details against this client, and they keep
                // the caller's order.
                values.Add(command.CreateUpdateDetails(this));
            }

            // A `List` of details binds to the interface's sequence member, which performs the
            // request and builds the map.
            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(values);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(params OpcNodeHistoryCommand[] commands) {
            return UpdateNodesHistory(commands.AsEnumerable());
        }

        /// <summary>
        /// Deletes history at one timestamp and returns the first status of the resulting
        /// collection, or the default value if that collection is empty.
        /// </summary>
        public OpcStatus DeleteNodeHistoryAtTime(OpcNodeId nodeId, DateTime time) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, time);

            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        /// <summary>
        /// All timestamps go into a single command, so they are sent as one history update for this
        /// node.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryAtTime(OpcNodeId nodeId, IEnumerable<DateTime> times) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, times);

            return DeleteNodeHistoryAtTime(command);
        }

        /// <summary>
        /// The cast selects the sequence overload; without it the call would bind back to this
        /// `params` overload.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryAtTime(OpcNodeId nodeId, params DateTime[] times) {
            return DeleteNodeHistoryAtTime(nodeId, (IEnumerable<DateTime>)times);
        }

        public OpcStatus DeleteNodeHistoryAtTime(string nodeId, DateTime time) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, time);

            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, IEnumerable<DateTime> times) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, times);

            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, params DateTime[] times) {
            return DeleteNodeHistoryAtTime(nodeId, (IEnumerable<DateTime>)times);
        }

        /// <summary>
        /// Unlike the other single-timestamp overloads, this one returns the whole status
        /// collection instead of its first status.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, DateTime time) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, time);

            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, IEnumerable<DateTime> times) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, times);

            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, params DateTime[] times) {
            return DeleteNodeHistoryAtTime(nodeId, (IEnumerable<DateTime>)times);
        }

        /// <summary>
        /// The namespace index and string identifier are passed to the command constructor, which
        /// builds the node reference from them.
        /// </summary>
        public OpcStatus DeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, DateTime time) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, time);

            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, IEnumerable<DateTime> times) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, times);

            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, params DateTime[] times) {
            return DeleteNodeHistoryAtTime(nodeId, namespaceIndex, (IEnumerable<DateTime>)times);
        }

        public OpcStatus DeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, DateTime time) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, time);

            return DeleteNodeHistoryAtTime(command).FirstOrDefault();
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, IEnumerable<DateTime> times) {
            var command = new OpcDeleteNodeHistoryAtTime(nodeId, namespaceIndex, times);

            return DeleteNodeHistoryAtTime(command);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, params DateTime[] times) {
            return DeleteNodeHistoryAtTime(nodeId, namespaceIndex, (IEnumerable<DateTime>)times);
        }

        /// <summary>
        /// Builds the command with only the node id and gives it no time bounds.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(OpcNodeId nodeId) {
            var command = new OpcDeleteNodeHistoryModified(nodeId);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// A null `startTime` is passed unchanged to the command constructor.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// Both bounds are nullable and reach the command as given; this method checks neither them
        /// nor their order.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime, endTime);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// String-identifier form of the unbounded modified-history delete.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId) {
            var command = new OpcDeleteNodeHistoryModified(nodeId);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, DateTime? startTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime, endTime);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// Integer-identifier form; the command is built from the number alone.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId) {
            var command = new OpcDeleteNodeHistoryModified(nodeId);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, DateTime? startTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, startTime, endTime);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// The namespace index is passed to the command constructor beside the string identifier.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, int namespaceIndex) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime, endTime);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, int namespaceIndex) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex);

            return DeleteNodeHistoryModified(command);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// Integer identifier, namespace index and both optional bounds all go to the command
        /// constructor unchanged.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistoryModified(nodeId, namespaceIndex, startTime, endTime);

            return DeleteNodeHistoryModified(command);
        }

        /// <summary>
        /// Builds the command from the node id alone and hands it to the overload that takes a
        /// ready-made command.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistory(OpcNodeId nodeId) {
            var command = new OpcDeleteNodeHistory(nodeId);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime) {
            var command = new OpcDeleteNodeHistory(nodeId, startTime);

            return DeleteNodeHistory(command);
        }

        /// <summary>
        /// Start and end times are nullable and forwarded unchanged; no ordering check is made
        /// here.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistory(nodeId, startTime, endTime);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId) {
            var command = new OpcDeleteNodeHistory(nodeId);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, DateTime? startTime) {
            var command = new OpcDeleteNodeHistory(nodeId, startTime);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistory(nodeId, startTime, endTime);

            return DeleteNodeHistory(command);
        }

        /// <summary>
        /// Integer-identifier form; the command is built from the number alone with no time bounds.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistory(int nodeId) {
            var command = new OpcDeleteNodeHistory(nodeId);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, DateTime? startTime) {
            var command = new OpcDeleteNodeHistory(nodeId, startTime);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(int nodeId, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistory(nodeId, startTime, endTime);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, int namespaceIndex) {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex);

            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection DeleteNodeHistory(string nodeId, int namespaceIndex, DateTime? startTime) {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime);

            return DeleteNodeHistory(command);
        }

        /// <summary>
        /// String identifier with namespace index and optional bounds, all given to the command
        /// constructor as is.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistory(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime, endTime);

            return DeleteNodeHistory(command);
        }

        /// <summary>
        /// Integer identifier with namespace index; the command receives no time bounds.
        /// </summary>
        public OpcStatusCollection DeleteNodeHistory(int nodeId, int namespaceIndex) {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex);

            return DeleteNodeHistory(command);
        }
    }
}
