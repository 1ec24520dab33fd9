/*
 * Implements the client's subscription bookkeeping and its node-management and browse services.
 * Each service follows one pattern: an explicit IOpcService Invoke checks that the client is
 * usable, converts each command to the stack's item type, sends it through Send, checks that the
 * result counts match and wraps stack errors in OpcException. The public and interface overloads
 * all funnel down to that Invoke. AddNodes then post-processes good results, sends follow-up add
 * and write batches, and slices their results back to each parent. Subscription registration keeps
 * the session's subscription list and the client's collection in step under syncRoot2 and raises
 * SubscriptionsChanged after each change.
 */
namespace Opc.DaldaNix.Client
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Opc.Ua;
    using Opc.Ua.Client;
    using Opc.DaldaNix;
    using Opc.DaldaNix.Services;

    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver, IOpcAddNodesService, IOpcAddReferencesService, IOpcBrowseService, IOpcBrowseNextService, IOpcCallMethodsService, IOpcDeleteNodesService, IOpcDeleteReferencesService, IOpcReadNodesService, IOpcReadNodesHistoryService, IOpcRegisterNodesService, IOpcTranslatePathsService, IOpcUnregisterNodesService, IOpcUpdateNodesHistoryService, IOpcWriteNodesService
    {
        /// <summary>
        /// These custom accessors update the backing delegate without a lock, so a handler can be
        /// added or removed from any thread while OnSubscriptionsChanged reads the field.
        /// </summary>
        public event EventHandler SubscriptionsChanged
        {
            add
            {
                // Delegates are immutable, so adding a handler means building a new combined
                // delegate and swapping it in; the value read here is the snapshot to build from.
                EventHandler current = this.subscriptionsChanged;
                EventHandler original;

                do
                {
                    original = current;
                    var combined = (EventHandler)Delegate.Combine(original, value);
                    // The exchange swaps only if the field still holds the snapshot, and it
                    // returns what the field actually held. Example: threads A and B both read
                    // null, and A stores its handler first. B's exchange then returns A's handler,
                    // which differs from B's snapshot, so B loops and combines onto A's handler
                    // instead of overwriting it.
                    current = Interlocked.CompareExchange(ref this.subscriptionsChanged, combined, original);
                }
                while (current != original);
            }
            remove
            {
                EventHandler current = this.subscriptionsChanged;
                EventHandler original;

                do
                {
                    original = current;
                    // This uses the same retry loop as add. Delegate.Remove returns the original
                    // unchanged when the handler is not in the list, and null once the last
                    // handler is removed.
                    var reduced = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.subscriptionsChanged, reduced, original);
                }
                while (current != original);
            }
        }

        public OpcSubscription DefaultSubscription
        {
            get => this.defaultSubscription;
            // The value is stored even when there is no session, and it is pushed to the session
            // only when one exists; null also clears the session's default.
            set
            {
                this.defaultSubscription = value;

                if (this.session != null)
                {
                    if (this.defaultSubscription == null)
                    {
                        this.session.DefaultSubscription = null;
                    }
                    else
                    {
                        // The session works with the stack's Subscription, so the wrapped content
                        // is handed over instead of the OpcSubscription itself.
                        this.session.DefaultSubscription = ContainerExtensions.GetContent<Subscription>(this.defaultSubscription);
                    }
                }
            }
        }

        public OpcSubscriptionReadOnlyCollection Subscriptions => this.readOnlySubscriptions!;

        /// <summary>
        /// Adds the subscription to the session first and to the client's collection only if the
        /// session accepted it, so the collection never holds a subscription the session refused.
        /// Returns whether the session accepted it.
        /// </summary>
        internal bool RegisterSubscription(OpcSubscription subscription)
        {
            Guard.ThrowIfNullDeep(subscription, nameof(subscription), false);

            // syncRoot2 serialises register and unregister, so the session list, the collection
            // and the order of raised events stay consistent.
            lock (this.syncRoot2)
            {
                if (this.session!.AddSubscription(ContainerExtensions.GetContent<Subscription>(subscription)))
                {
                    this.subscriptionCollection!.Add(subscription);
                    // The event is raised inside the lock, so handlers run while syncRoot2 is
                    // held.
                    this.OnSubscriptionsChanged(EventArgs.Empty);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a subscription holding the given monitored items, registers it with the session
        /// and collection, and only then creates it on the server.
        /// </summary>
        internal OpcSubscription CreateSubscription(IEnumerable<OpcMonitoredItem> monitoredItems)
        {
            var subscription = new OpcSubscription(this);
            subscription.AddMonitoredItem(monitoredItems);

            this.RegisterSubscription(subscription);

            try
            {
                subscription.CreateOnServer();
            }
            catch (OpcException)
            {
                // Rolls back the registration so a failed server create leaves no entry in the
                // session or the collection, then rethrows with throw; to keep the original stack
                // trace.
                this.UnregisterSubscription(subscription);
                throw;
            }
            return subscription;
        }

        /// <summary>
        /// Mirrors RegisterSubscription: the collection changes and the event fires only when the
        /// session reports that it removed the subscription.
        /// </summary>
        internal bool UnregisterSubscription(OpcSubscription subscription)
        {
            Guard.ThrowIfNullDeep(subscription, nameof(subscription), false);

            lock (this.syncRoot2)
            {
                if (this.session!.RemoveSubscription(ContainerExtensions.GetContent<Subscription>(subscription)))
                {
                    this.subscriptionCollection!.Remove(subscription);
                    this.OnSubscriptionsChanged(EventArgs.Empty);
                    return true;
                }
                return false;
            }
        }

        protected virtual void OnSubscriptionsChanged(EventArgs e)
        {
            // Reading the field once through ?. means a handler removed concurrently cannot make
            // it null between the check and the call.
            this.subscriptionsChanged?.Invoke(this, e);
        }
    }

    public partial class OpcClient
    {
        OpcAddNodesResponse IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>.Invoke(OpcAddNodesRequest request)
        {
            // Every Invoke below starts the same way: it rejects a disposed or disconnected client
            // and calls LockSession before building the request.
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.LockSession();

            AddNodeResultCollection? results = null;
            DiagnosticInfoCollection? diagnosticInfos = null;

            var collection = new AddNodesItemCollection();
            for (int i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                // The parameter name carries the index, such as commands[2], so a null entry is
                // reported by its position; conversion stops at the first bad command, before
                // anything is sent.
                Guard.ThrowIfNullDeep(command, $"commands[{i}]", false);

                collection.Add(command.ToServiceItem(this));
            }

            // results and diagnosticInfos are assigned inside the lambda when Send runs it, which
            // is why they are declared nullable and read with ! afterwards.
            ResponseHeader header = this.Send(session => {

                // The request header argument is null.
                ResponseHeader response = session.AddNodes(null, collection, out results, out diagnosticInfos);

                return response;
            }, ServiceId.AddNodes);

            try
            {
                // ValidateResponse and ValidateDiagnosticInfos throw ServiceResultException when
                // the returned lists do not match the request list. That exception is translated
                // into OpcException tagged with the service id, so callers see one exception type.
                ClientBase.ValidateResponse(results!, collection);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos!, collection);
            }
            catch (ServiceResultException e)
            {
                throw new OpcException(this.SystemContext, e, ServiceId.AddNodes);
            }

            return new OpcAddNodesResponse(header, results!, diagnosticInfos!);
        }

        /// <summary>
        /// The results come back index-aligned with request.Commands, which lets the loop pair
        /// command i with result i.
        /// </summary>
        OpcAddNodeResultCollection IOpcAddNodesService.AddNodes(IEnumerable<OpcAddNode> commands)
        {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            var request = new OpcAddNodesRequest(commands);

            var commandCollection = request.Commands;
            var resultCollection = ((IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>)this).Invoke(request).Results;

            var resultWithVariableMethodCommandsList = new List<(OpcAddNodeResult Result, OpcAddNode[] Commands)>();
            var resultWithWriteCommandsList = new List<(OpcAddNodeResult Result, OpcWriteNode[] Commands)>();

            for (int i = 0; i < resultCollection.Count; i++)
            {
                var command = commandCollection[i];
                var result = resultCollection[i];

                // Every result is configured from its command, whether good or bad; only good
                // results go on to the follow-up steps.
                result.Configure(command);

                if (result.IsGood)
                {
                    // For a good result, the second Configure returns further add commands and
                    // write commands tied to that result. The lambda supplies a converter built
                    // from the command and this client.
                    var (commandsAdditional, commandsWrite) = result.Configure(() => command.AsStringNodeIdConverter(this));

                    // Results with nothing to follow up are left out, so the batches below carry
                    // only real work.
                    if (commandsAdditional.Length != 0)
                    {
                        resultWithVariableMethodCommandsList.Add((result, commandsAdditional));
                    }
                    if (commandsWrite.Length != 0)
                    {
                        resultWithWriteCommandsList.Add((result, commandsWrite));
                    }
                }
            }

            // All follow-up adds go in one batch through the public AddNodes, which runs this same
            // method. Nested follow-ups are therefore handled recursively until a level yields
            // none. All writes go in one WriteNodes batch.
            VerifyCommandResults<OpcAddNodeResult, OpcAddNode, OpcAddNodeResult>(resultWithVariableMethodCommandsList, this.AddNodes);
            VerifyCommandStatuses<OpcAddNodeResult, OpcWriteNode>(resultWithWriteCommandsList, this.WriteNodes);

            return resultCollection;
        }

        /// <summary>
        /// Flattens the commands of every entry into one array, sends it with a single delegate
        /// call, then gives each entry its slice of the results using a running offset. Example:
        /// entry A with 2 commands and entry B with 3 send 5 commands, and A receives results 0 up
        /// to 2 while B receives 2 up to 5. The delegate must return one result per command in the
        /// same order, or the slices shift.
        /// </summary>
        private static void VerifyCommandResults<TResult, TCommand, TCommandResult>(
            List<(TResult Result, TCommand[] Commands)> commandsWithTargetResults,
            Func<TCommand[], IEnumerable<TCommandResult>> commandDelegate)
            where TResult : OpcAddNodeResult
            where TCommand : OpcNodeServiceCommand
            where TCommandResult : OpcResult
        {
            // An empty list sends nothing, so no service call is made.
            if (commandsWithTargetResults.Count != 0)
            {
                var commandsAdditional = commandsWithTargetResults.SelectMany(item => item.Commands).ToArray();

                var commandIndex = 0;
                var commandResultsAdditional = commandDelegate(commandsAdditional).ToArray();

                for (int i = 0; i < commandsWithTargetResults.Count; i++)
                {
                    var result = commandsWithTargetResults[i];

                    var resultCommmands = result.Commands;
                    // Passes the slice's start index and the start plus the entry's command count.
                    result.Result.AddResults(commandResultsAdditional, commandIndex, commandIndex + resultCommmands.Length);
                    commandIndex += resultCommmands.Length;
                }
            }
        }

        /// <summary>
        /// Adapter for services that return OpcStatus. The delegate is passed on as a Func
        /// returning IEnumerable&lt;OpcResult&gt;, which compiles through delegate and IEnumerable
        /// covariance because OpcStatus converts to OpcResult.
        /// </summary>
        private static void VerifyCommandStatuses<TResult, TCommand>(
            List<(TResult Result, TCommand[] Commands)> commandsWithTargetResults,
            Func<TCommand[], IEnumerable<OpcStatus>> commandDelegate)
            where TResult : OpcAddNodeResult
            where TCommand : OpcNodeServiceCommand
        {
            VerifyCommandResults<TResult, TCommand, OpcResult>(commandsWithTargetResults, commandDelegate);
        }

        OpcAddNodeResultCollection IOpcAddNodesService.AddNodes(params OpcAddNode[] commands)
           => this.AddNodes(commands);

        /// <summary>
        /// Wraps one command in a one-element batch; FirstOrDefault yields the default if the
        /// result collection is empty.
        /// </summary>
        public OpcAddNodeResult AddNode(OpcAddNode command)
            => this.AddNodes(new OpcAddNode[] { command }).FirstOrDefault();

        public OpcAddNodeResultCollection AddNodes(IEnumerable<OpcAddNode> commands)
            => ((IOpcAddNodesService)this).AddNodes(commands);

        /// <summary>
        /// The cast selects the IEnumerable overload; without it the call would resolve back to
        /// this params overload and recurse.
        /// </summary>
        public OpcAddNodeResultCollection AddNodes(params OpcAddNode[] commands)
            => this.AddNodes((IEnumerable<OpcAddNode>)commands);

        /// <summary>
        /// Each AddObjectNode overload only builds a node command from its arguments and sends it
        /// as a single-command AddNodes.
        /// </summary>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, params OpcAddInstanceNode[] children)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, children));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, children));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, parentNodeId));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, parentNodeId, children));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, parentNodeId, referenceType));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, parentNodeId, referenceType, children));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, parentNodeId, referenceTypeId));

        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children)
            => this.AddNode(new OpcAddObjectNode.ImportedObjectNode(type, name, nodeId, parentNodeId, referenceTypeId, children));

        /// <summary>
        /// Each AddVariableNode overload likewise builds one node command, with an optional initial
        /// value, and sends it through AddNode.
        /// </summary>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, object value)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, value));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, value));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, value));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceType));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceType, value));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceTypeId));

        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            => this.AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceTypeId, value));
    }

    public partial class OpcClient
    {
        /// <summary>
        ///   Invokes a service to add references between nodes in the server's address space.
        /// </summary>
        /// <returns>
        ///   The <see cref="OpcAddReferencesResponse"/> object that represents a response
        ///   for AddReferences service, which contains the result and diagnostic information.
        /// </returns>
        OpcAddReferencesResponse IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>.Invoke(OpcAddReferencesRequest request)
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.LockSession();

            StatusCodeCollection? results = null;
            DiagnosticInfoCollection? diagnosticInfos = null;

            var collection = new AddReferencesItemCollection();
            for (int i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                Guard.ThrowIfNullDeep(command, $"commands[{i}]", false);

                // Follows the same conversion, send and validation pattern as AddNodes, converting
                // each reference command through ToReferencesItem.
                collection.Add(command.ToReferencesItem(this));
            }

            ResponseHeader header = this.Send(session => {

                ResponseHeader response = session.AddReferences(null, collection, out results, out diagnosticInfos);

                return response;
            }, ServiceId.AddReferences);

            try
            {
                ClientBase.ValidateResponse(results!, collection);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos!, collection);
            }
            catch (ServiceResultException e)
            {
                // A stack ServiceResultException raised during validation becomes an OpcException
                // tagged AddReferences.
                throw new OpcException(this.SystemContext, e, ServiceId.AddReferences);
            }

            return new OpcAddReferencesResponse(header, results!, diagnosticInfos!);
        }

        /// <summary>
        ///   Adds references between nodes in the server's address space.
        /// </summary>
        /// <returns>
        ///   A collection of results that operation was executed. A result can indicates
        ///   that operation was bad, and can contain further information about the error.
        /// </returns>
        OpcStatusCollection IOpcAddReferencesService.AddReferences(IEnumerable<OpcAddReference> commands)
        {
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            // Returns only the status for each command, in command order, and drops the header and
            // diagnostics.
            return
                ((IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>)this).Invoke(new OpcAddReferencesRequest(commands))
                    .Results;
        }

        OpcStatusCollection IOpcAddReferencesService.AddReferences(params OpcAddReference[] commands)
            => ((IOpcAddReferencesService)this).AddReferences((IEnumerable<OpcAddReference>)commands);

        /// <summary>
        /// A single reference becomes a one-element batch; an empty result yields the default
        /// status.
        /// </summary>
        public OpcStatus AddReference(OpcAddReference command)
            => AddReferences(new OpcAddReference[] { command }).FirstOrDefault();

        public OpcStatusCollection AddReferences(IEnumerable<OpcAddReference> commands)
            => ((IOpcAddReferencesService)this).AddReferences(commands);

        public OpcStatusCollection AddReferences(params OpcAddReference[] commands)
            => this.AddReferences((IEnumerable<OpcAddReference>)commands);

        /// <summary>
        /// These overloads only build an OpcAddReference from their arguments and send it through
        /// AddReference.
        /// </summary>
        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory)
            => this.AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory));

        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory, OpcReferenceDirection direction)
            => this.AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory, direction));

        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory, OpcReferenceDirection direction, OpcReferenceType referenceType)
            => this.AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory, direction, referenceType));

        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory, OpcReferenceDirection direction, OpcNodeId referenceTypeId)
            => this.AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory, direction, referenceTypeId));
    }

    public partial class OpcClient
    {
        uint? IOpcBrowseService.MaxNodesPerBrowse { get => this.defaultPublishingInterval; set => this.defaultPublishingInterval = value; }

        uint? IOpcBrowseService.UsedMaxNodesPerBrowse => this.defaultLifetimeCount;

        /// <summary>
        ///   Invokes a service that get immediates references from the server.
        /// </summary>
        /// <returns>
        ///   The <see cref="OpcBrowseResponse"/> object that represents a response
        ///   for Browse service, which contains the results for each node specified.
        /// </returns>
        OpcBrowseResponse IOpcService<OpcBrowseResponse, OpcBrowseRequest>.Invoke(OpcBrowseRequest request)
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.LockSession();

            BrowseResultCollection? results = null;
            DiagnosticInfoCollection? diagnosticInfos = null;

            var descriptions = new BrowseDescriptionCollection();
            for (int i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                Guard.ThrowIfNullDeep(command, $"commands[{i}]", false);

                descriptions.Add(command.ToBrowseDescription(this));
            }

            ResponseHeader header = this.Send(session => {

                // The arguments are a null request header, a null view,
                // request.UsedMaxNodesPerBrowse, and then the converted descriptions.
                ResponseHeader response = session.Browse(
                        null,
                        null,
                        request.UsedMaxNodesPerBrowse,
                        descriptions,
                        out results,
                        out diagnosticInfos
                    );

                return response;

            }, ServiceId.Browse);

            try
            {
                // Validation runs against request.Commands, which has one entry for each
                // description sent.
                ClientBase.ValidateResponse(results!, request.Commands);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos!, request.Commands);
            }
            catch (ServiceResultException e)
            {
                throw new OpcException(this.SystemContext, e, ServiceId.Browse);
            }

            return new OpcBrowseResponse(header, results!, diagnosticInfos!);
        }

        /// <summary>
        ///   Browses one or more nodes in the server address space.
        /// </summary>
        /// <returns>
        ///   A collection of results with the results of the Browse operation.
        /// </returns>
        BrowseResultCollection IOpcBrowseService.Browse(IEnumerable<OpcBrowseNode> commands)
        {
            // Appends the results of every response the operation produces, in order. The using
            // var declaration disposes the operation when the method returns, after all responses
            // have been read.
            Guard.ThrowIfNullDeep(commands, nameof(commands), false);

            var results = new BrowseResultCollection();
            using var command = new BrowseNodesOperation(this, commands);

            foreach (var response in command.GetResponses())
            {
                results.AddRange(response.Results);
            }

            return results;
        }

        BrowseResultCollection IOpcBrowseService.Browse(params OpcBrowseNode[] commands)
            => ((IOpcBrowseService)this).Browse((IEnumerable<OpcBrowseNode>)commands);

        BrowseResultCollection IOpcBrowseService.Browse(OpcViewDescription view, IEnumerable<OpcBrowseNode> commands)
        {
            // Works like the overload above, with the view handed to the operation.
            var results = new BrowseResultCollection();
            using var command = new BrowseNodesOperation(this, view, commands);

            foreach (var response in command.GetResponses())
            {
                results.AddRange(response.Results);
            }

            return results;
        }

        BrowseResultCollection IOpcBrowseService.Browse(OpcViewDescription view, params OpcBrowseNode[] commands)
            => ((IOpcBrowseService)this).Browse(view, (IEnumerable<OpcBrowseNode>)commands);
    }

    public partial class OpcClient
    {
        /// <summary>
        ///   Invokes a service that continues a browse operation with a larger set of results.
        /// </summary>
        /// <returns>
        ///   The <see cref="OpcBrowseNextResponse"/> object that represents a response
        ///   for BrowseNext service, which contains the results from the browse operation.
        /// </returns>
        OpcBrowseNextResponse IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>.Invoke(OpcBrowseNextRequest request)
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.LockSession();

            BrowseResultCollection? results = null;
            DiagnosticInfoCollection? diagnosticInfos = null;

            ResponseHeader header = this.Send(session => {

                // Passing false for releaseContinuationPoints asks the server for the next results
                // instead of freeing the points.
                ResponseHeader response = session.BrowseNext(
                        null,
                        false,
                        request.ContinuationPoints,
                        out results,
                        out diagnosticInfos);

                return response;

            }, ServiceId.BrowseNext);

            try
            {
                // One result is expected for each continuation point sent.
                ClientBase.ValidateResponse(results!, request.ContinuationPoints);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos!, request.ContinuationPoints);
            }
            catch (ServiceResultException e)
            {
                throw new OpcException(this.SystemContext, e, ServiceId.BrowseNext);
            }

            return new OpcBrowseNextResponse(header, results!, diagnosticInfos!);
        }

        /// <summary>
        ///   Continues one or more previous browse operations.
        /// </summary>
        /// <returns>
        ///   The results from the browse operation.
        /// </returns>
        BrowseResultCollection IOpcBrowseNextService.BrowseNext(IEnumerable<byte[]> continuationPoints)
        {
            // Each continuation point is an opaque byte array taken from an earlier browse result.
            Guard.ThrowIfNullDeep(continuationPoints, nameof(continuationPoints), false);

            return
                ((IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>)this).Invoke(new OpcBrowseNextRequest(continuationPoints))
                    .Results;
        }

        BrowseResultCollection IOpcBrowseNextService.BrowseNext(params byte[][] continuationPoints)
            => ((IOpcBrowseNextService)this).BrowseNext((IEnumerable<byte[]>)continuationPoints);
    }

    public partial class OpcClient
    {
        /// <summary>
        /// Each BrowseNode overload builds one OpcBrowseNode and returns the first result of
        /// BrowseNodes.
        /// </summary>
        public OpcNodeInfo BrowseNode(OpcNodeId nodeId)
            => this.BrowseNode(new OpcBrowseNode(nodeId));

        public OpcNodeInfo BrowseNode(OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
            => this.BrowseNode(new OpcBrowseNode(nodeId, referenceTypes));

        public OpcNodeInfo BrowseNode(OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
            => this.BrowseNode(new OpcBrowseNode(nodeId, referenceTypes));

        public OpcNodeInfo BrowseNode(OpcViewDescription view, OpcNodeId nodeId)
            => this.BrowseNode(new OpcBrowseNode(view, nodeId));

        public OpcNodeInfo BrowseNode(OpcViewDescription view, OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
            => this.BrowseNode(new OpcBrowseNode(view, nodeId, referenceTypes));

        public OpcNodeInfo BrowseNode(OpcViewDescription view, OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
            => this.BrowseNode(new OpcBrowseNode(view, nodeId, referenceTypes));

        /// <summary>
        /// FirstOrDefault stops after the first item and disposes the iterator, which also disposes
        /// the helper early; an empty result yields the default.
        /// </summary>
        public OpcNodeInfo BrowseNode(OpcBrowseNode command)
            => this.BrowseNodes(new OpcBrowseNode[] { command }).FirstOrDefault();

        /// <summary>
        /// This is an iterator, so nothing is sent until the caller enumerates, and the helper
        /// lives until enumeration ends or the enumerator is disposed. Within each response,
        /// results are paired with that response's commands by index.
        /// </summary>
        public IEnumerable<OpcNodeInfo> BrowseNodes(IEnumerable<OpcBrowseNode> commands)
        {
            using var helper = new OpcBrowseNodeHelper(this, commands);

            foreach (var response in helper.Invoke())
            {
                var responseCommands = response.Commands;
                var responseResults = response.Results;

                for (int i = 0; i < responseCommands.Count; i++)
                {
                    var command = responseCommands[i];
                    var result = responseResults[i];

                    // Configure attaches the command to its result before the result is yielded.
                    result.Configure(command);

                    yield return result;
                }
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable overload so this params overload does not call itself.
        /// </summary>
        public IEnumerable<OpcNodeInfo> BrowseNodes(params OpcBrowseNode[] commands)
            => this.BrowseNodes((IEnumerable<OpcBrowseNode>)commands);
    }
}
