using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {

    /// <summary>
    /// An OPC UA client application instance.
    /// </summary>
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
        IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest> {

        private OpcEndpointDescription ResolveEndpoint() {
            var serverAddress = this.serverAddress;
            DiscoveryRequest discoveryRequest;
            // Discovery is only set up when session setup yields a discovery request; the license
            // check runs only on that path.
            if (BuildSessionSetup(this, out discoveryRequest)) {
                Licenser.EnforceLicense<OpcClient>(this, new LicenseMessage[] { LicenseDefaults.GetFeature() });
                clientAutomatism = EndpointDiscoveryFactory.Create(discoveryRequest);
                if (clientAutomatism != null) {
                    serverAddress = clientAutomatism.GetServerUri();
                }
            }
            try {

                // Endpoints come from the discovery address when one was set up above, otherwise
                // from the configured server address; if no endpoint matches the chosen security,
                // a BadSecurityChecksFailed error is thrown.
                var description = FindEndpointForSecurity(FindEndpoints(serverAddress, Configuration), Security);
                if (description == null) {
                    var translationInfo = new TranslationInfo(StringResources.Lookup(414794708), StringResources.Lookup(415038473), LocalizedStrings.GetResourceText4());
                    var localizedText = new LocalizedText(translationInfo);
                    var serviceResult = new ServiceResult(StatusCodes.BadSecurityChecksFailed, StringResources.Lookup(414794708), StringResources.Lookup(415036394), localizedText);
                    throw new OpcException(SystemContext, new ServiceResultException(serviceResult));
                }
                return description;

            } catch {
                // clientAutomatism is a field, so an instance left over from an earlier call is
                // also disposed here even if this call created none.
                if (clientAutomatism != null) {
                    clientAutomatism.Dispose();
                }
                throw;
            }
        }

        private void CleanupNodeAccessContexts() {
            // Takes the same lock as subscription registration, so context cleanup and
            // subscription changes never interleave on this client.
            lock (namespacesLock) {
                // Walks the list from the end so that RemoveAt(i) never shifts an entry that has
                // not yet been visited; a forward loop would skip the element after each removal.
                for (var i = contexts.Count - 1; i >= 0; i -= 1) {
                    // Entries are weak handles: a null Target means the context was collected, so
                    // its slot is dropped; live contexts are refreshed in place.
                    var nodeAccessContext = contexts[i].Target as OpcNodeAccessContext;
                    if (nodeAccessContext != null) {
                        nodeAccessContext.Refresh();
                    } else {
                        contexts.RemoveAt(i);
                    }
                }
            }
        }

        #region Surrogate Types

        private static Type GetSurrogateType(NodeId typeId) {
            Type surrogateType = null;
            lock (staticLock) {
                // The cache is keyed by the type id and guarded by staticLock, so each type id
                // gets at most one generated type per process even when several clients resolve it
                // at once.
                if (!eventTypeMap.TryGetValue((OpcNodeId)typeId, out surrogateType)) {
                    surrogateType = CreateSurrogateType(typeId);
                    // When no type is produced, nothing is cached, so a later call for the same id
                    // tries to create it again and the caller receives null.
                    if (surrogateType != null) {
                        // What is cached and returned is the generic resolver closed over the
                        // generated type, not the generated type itself.
                        surrogateType = typeof(OpcDataSurrogate.Encoding<>).MakeGenericType(surrogateType);
                        eventTypeMap.Add((OpcNodeId)typeId, surrogateType);
                    }
                }
            }
            return surrogateType;
        }

        private static Type CreateSurrogateType(NodeId typeId) {
            // The dynamic module is created lazily once and shared by every surrogate type; it is
            // only touched under staticLock via GetSurrogateType, which keeps this
            // check-then-assign from racing.
            if (dynamicModule == null) {
                dynamicModule = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(StringResources.Lookup(414794739)), AssemblyBuilderAccess.Run).DefineDynamicModule(StringResources.Lookup(414794655));
            }
            var typeIdText = typeId.ToString();
            // The type id text is embedded in the type name, so two ids with the same ToString()
            // result would ask DefineType for the same name in the same module.
            var typeBuilder = dynamicModule.DefineType(StringResources.Lookup(414794632) + typeIdText + StringResources.Lookup(415044418), TypeAttributes.AnsiClass, typeof(OpcDataSurrogate));
            var constructorBuilder = typeBuilder.DefineConstructor(System.Reflection.MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes);
            // Binds to the non-public base constructor that takes a single string; if that
            // constructor's signature changes, this lookup returns null and the emitted call is
            // invalid.
            var baseConstructor = typeof(OpcDataSurrogate).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
            var generator = constructorBuilder.GetILGenerator();
            // The emitted constructor is equivalent to calling base(typeIdText): load this, push
            // the type id text as a constant, call the base constructor, return.
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldstr, typeIdText);
            generator.Emit(OpCodes.Call, baseConstructor);
            generator.Emit(OpCodes.Ret);
            // AssemblyBuilderAccess.Run keeps the generated types in memory only; they live as
            // long as the process and cannot be unloaded.
            return typeBuilder.CreateTypeInfo().AsType();
        }

        #endregion Surrogate Types

        #region Subscriptions

        /// <summary>
        /// Occurs when <see cref="P:Opc.DaldaNix.Client.OpcClient.Subscriptions" /> changes.
        /// </summary>
        public event EventHandler SubscriptionsChanged {
            add {
                EventHandler original;
                EventHandler current = this.subscriptionsChangedHandler;
                // Lock-free add: the handler list is rebuilt from the last seen value and
                // published with CompareExchange, and the loop retries whenever another thread
                // changed the field in between, so no concurrent subscription is lost.
                do {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.subscriptionsChangedHandler, updated, original);
                } while (current != (object)original);
            }
            remove {
                EventHandler original;
                EventHandler current = this.subscriptionsChangedHandler;
                // Same compare-and-swap retry loop as add, using Delegate.Remove; removing a
                // handler that was never added leaves the list unchanged.
                do {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.subscriptionsChangedHandler, updated, original);
                } while (current != (object)original);
            }
        }

        /// <summary>
        /// Gets or sets the default subscription.
        /// </summary>
        /// <value>The default subscription.</value>
        public OpcSubscription DefaultSubscription {
            get { return currentDefaultSubscription; }
            set {
                // The value is stored even without a session, so it can be applied to a session
                // later; with a session, the wrapped core subscription is pushed through at once.
                currentDefaultSubscription = value;
                if (session != null) {
                    if (currentDefaultSubscription == null) {
                        session.DefaultSubscription = null;
                    } else {
                        session.DefaultSubscription = ContainerUnwrapper.ContentOrDefault<Subscription>(currentDefaultSubscription);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the subscriptions managed by this OPC UA client. The subscriptions were created via the <see cref="CreateSubscription(IEnumerable{OpcMonitoredItem})" /> method.
        /// </summary>
        /// <value>The subscriptions.</value>
        public OpcSubscriptionReadOnlyCollection Subscriptions {
            get { return readOnlySubscriptions; }
        }

        internal bool RegisterSubscription(OpcSubscription subscription) {
            // Dereferences session without a null check, so this must only be called while a
            // session exists.
            ArgumentGuard.NotNull(subscription, StringResources.Lookup(414794685), false);
            lock (namespacesLock) {
                // The local collection is updated and the event raised only when the session
                // accepts the subscription, which keeps Subscriptions in step with the session's
                // own list.
                if (session.AddSubscription(ContainerUnwrapper.ContentOrDefault<Subscription>(subscription))) {
                    subscriptionCollection.Add(subscription);
                    OnSubscriptionsChanged(EventArgs.Empty);
                    return true;
                }
                return false;
            }
        }

        internal OpcSubscription CreateSubscription(IEnumerable<OpcMonitoredItem> monitoredItems) {
            var subscription = new OpcSubscription(this);
            subscription.AddMonitoredItem(monitoredItems);
            // Registers before creating on the server so the subscription is tracked during
            // creation; the return value is ignored, so a subscription the session rejected still
            // goes on to CreateOnServer.
            RegisterSubscription(subscription);
            try {

                subscription.CreateOnServer();

            } catch (OpcException) {
                UnregisterSubscription(subscription);
                throw;
            }
            return subscription;
        }

        internal bool UnregisterSubscription(OpcSubscription subscription) {
            ArgumentGuard.NotNull(subscription, StringResources.Lookup(414794685), false);
            lock (namespacesLock) {
                // Mirrors RegisterSubscription: the collection and the event change only if the
                // session actually removed the subscription.
                if (session.RemoveSubscription(ContainerUnwrapper.ContentOrDefault<Subscription>(subscription))) {
                    subscriptionCollection.Remove(subscription);
                    OnSubscriptionsChanged(EventArgs.Empty);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Raises when <see cref="P:Opc.DaldaNix.Client.OpcClient.Subscriptions" /> changes.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected virtual void OnSubscriptionsChanged(EventArgs e) {
            // Copies the field to a local first, so a concurrent remove that sets the field to
            // null between the check and the call cannot cause a null invocation.
            var handler = subscriptionsChangedHandler;
            if (handler != null) {
                handler(this, e);
            }
        }

        #endregion Subscriptions

        #region OpcAddNodes

        OpcAddNodesResponse IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>.Invoke(OpcAddNodesRequest command) {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();
            ResponseHeader responseHeader;
            AddNodesResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            var coreCommandCollection = new AddNodesItemCollection();
            // Each command is checked for null by index, so the error names the offending
            // position; conversion to the core type happens here, before any network call.
            for (var i = 0; i < command.Commands.Count; i += 1) {
                var commandCurrent = command.Commands[i];
                ArgumentGuard.NotNull(commandCurrent, string.Format(StringResources.Lookup(414794656), StringResources.Lookup(414793846), i), false);
                coreCommandCollection.Add(commandCurrent.ToServiceItem(this));
            }
            responseHeader = InvokeSessionService(currentSession => {
                return currentSession.AddNodes(null, coreCommandCollection, out results, out diagnosticInfos);
            }, ServiceType.AddNodes);
            try {
                // Checks that the server returned one result and one diagnostic entry per request
                // item; a count mismatch is rethrown as OpcException tagged with the service type.
                ClientBase.ValidateResponse(results, coreCommandCollection);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, coreCommandCollection);
            } catch (ServiceResultException e) {
                throw new OpcException(SystemContext, e, ServiceType.AddNodes);
            }
            return new OpcAddNodesResponse(responseHeader, results, diagnosticInfos);
        }

        /// <inheritdoc cref="IOpcAddNodesService.AddNodes(IEnumerable{OpcAddNode})" />
        OpcAddNodeResultCollection IOpcAddNodesService.AddNodes(IEnumerable<OpcAddNode> commands) {
            ArgumentGuard.NotNull(commands, StringResources.Lookup(414793846), false);

            var request = new OpcAddNodesRequest(commands);
            var requestCommands = request.Commands;

            var addNodeResults = ((IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>)this).Invoke(request).Results;

            var adds = new List<(OpcAddNodeResult, OpcAddNode[])>();
            var writes = new List<(OpcAddNodeResult, OpcWriteNode[])>();

            // Results are paired with request commands by index, so this relies on the validated
            // one-to-one result order from the Invoke call.
            for (var i = 0; i < addNodeResults.Count; i += 1) {
                var resolver = new AddNodeResultResolver { Client = this, AddNodeResult = addNodeResults[i] };
                var addNodeResult = resolver.AddNodeResult;

                // The result must be mapped from its request before surrogate node ids can be
                // replaced, since that step reads from the mapped request.
                addNodeResult.Assign(requestCommands[i]);

                // Only good results are followed up; failed adds contribute no child adds or
                // property writes.
                if (addNodeResult.IsGood) {
                    var (children, properties) = addNodeResult.GetDeferredNodes(resolver.CreateChildResolver);
                    // Empty arrays are skipped so DistributeResults receives only results with
                    // work; each tuple keeps its own command count for later slicing.
                    if (children.Length != 0) {
                        adds.Add((addNodeResult, children));
                    }
                    if (properties.Length != 0) {
                        writes.Add((addNodeResult, properties));
                    }
                }
            }

            // All child adds from every result go out in one batched AddNodes call, and the flat
            // result list is then handed back to each parent result in order.
            DistributeResults<OpcAddNodeResult, OpcAddNode, OpcAddNodeResult>(adds, AddNodes);
            // Property writes run after the child adds, so writes can target nodes that were only
            // created in the previous step.
            WriteNodeStatuses<OpcAddNodeResult, OpcWriteNode>(writes, WriteNodes);

            return addNodeResults;
        }

        /// <inheritdoc cref="IOpcAddNodesService.AddNodes(OpcAddNode[])" />
        OpcAddNodeResultCollection IOpcAddNodesService.AddNodes(params OpcAddNode[] commands) {
            return (this as IOpcAddNodesService).AddNodes((IEnumerable<OpcAddNode>)commands);
        }

        /// <summary>
        /// Adds a queryable node to a defined <see cref="OpcReferenceType.Aggregates"/> parent of the address space.
        /// </summary>
        /// <param name="command">The <see cref="OpcAddNode"/> to add to the address space.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="command"/>.</returns>
        public OpcAddNodeResult AddNode(OpcAddNode command) {
            // FirstOrDefault returns null if the server sends back an empty result collection
            // instead of one entry.
            return AddNodes(new OpcAddNode[] { command }).FirstOrDefault();
        }

        /// <summary>
        /// Adds queryable nodes to defined <see cref="OpcReferenceType.Aggregates"/> parent of the address space.
        /// </summary>
        /// <param name="commands">The <see cref="OpcAddNode"/> objects to add to the address space.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> objects of the specified node add <paramref name="commands"/>.</returns>
        public OpcAddNodeResultCollection AddNodes(IEnumerable<OpcAddNode> commands) {
            return (this as IOpcAddNodesService).AddNodes(commands);
        }

        /// <summary>
        /// Adds queryable nodes to defined <see cref="OpcReferenceType.Aggregates"/> parent of the address space.
        /// </summary>
        /// <param name="commands">The <see cref="OpcAddNode"/> objects to add to the address space.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> objects of the specified node add <paramref name="commands"/>.</returns>
        public OpcAddNodeResultCollection AddNodes(params OpcAddNode[] commands) {
            return AddNodes((IEnumerable<OpcAddNode>)commands);
        }

        // Wraps a write call that yields statuses so DistributeResults can treat it like any other
        // batched call; the results are materialised into an array once.
        static void WriteNodeStatuses<TResult, TCommand>(List<(TResult addNodeResult, TCommand[] commands)> writes, Func<TCommand[], IEnumerable<OpcStatus>> nodeCommand)
            where TResult : OpcAddNodeResult
            where TCommand : OpcNodeServiceCommand {

            DistributeResults<TResult, TCommand, OpcResult>(writes, (commands) => {
                return nodeCommand(commands).ToArray();
            });
        }

        // Flattens the commands of all entries into one batch, issues a single call, then gives
        // each entry back its slice of the results in the same order.
        static void DistributeResults<TResult, TCommand, TCommandResult>(List<(TResult addNodeResult, TCommand[] commands)> writes, Func<TCommand[], IEnumerable<TCommandResult>> nodeCommand)
            where TResult : OpcAddNodeResult
            where TCommand : OpcNodeServiceCommand
            where TCommandResult : OpcResult {

            // With nothing to do, no service call is made at all.
            if (writes.Count == 0) {
                return;
            }

            // The order of this flat array defines the result order, so entries must keep the same
            // order in the slicing loop below.
            var commands = writes.SelectMany(write => write.commands).ToArray();

            var first = 0;
            var results = nodeCommand(commands).ToArray();

            for (var i = 0; i < writes.Count; i += 1) {
                var (addNodeResult, currentCommands) = writes[i];

                // Each entry owns the half-open range [first, first + count). For example, with
                // entries holding 2 and 3 commands, the first maps results 0 to 2 and the second 2
                // to 5.
                addNodeResult.AddResults(results, first, first + currentCommands.Length);

                // Moves the offset past the current entry's commands so the next entry starts
                // right after them.
                first = first + currentCommands.Length;
            }
        }

        // Distributes the statuses of a batched write call: each status is handed on as the result
        // of a write.
        static void DistributeResults<TResult, TCommand, TCommandResult>(List<(TResult addNodeResult, TCommand[] commands)> writes, Func<TCommand[], OpcStatus[]> nodeCommand)
            where TResult : OpcAddNodeResult
            where TCommand : OpcNodeServiceCommand
            where TCommandResult : OpcResult {

            DistributeResults<TResult, TCommand, OpcResult>(writes, (commands) => {
                return nodeCommand(commands).Select(status => new OpcResult(status.Code, ServiceKind.Write));
            });
        }

        #endregion OpcAddNodes

        #region OpcAddNodes Extensions

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node with default settings to the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node with default settings to the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="children">The child instance of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, params OpcAddInstanceNode[] children) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, children));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="children">The child instance of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, children));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, parentNodeId));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="children">The child instance of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, parentNodeId, children));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceType">The type of the reference of the hierarchical reference between parent node and the added node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, parentNodeId, referenceType));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceType">The type of the reference of the hierarchical reference between parent node and the added node.</param>
        /// <param name="children">The child instance of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, parentNodeId, referenceType, children));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceTypeId">The identifier of the reference type of the hierarchical reference between parent node and the added node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, parentNodeId, referenceTypeId));
        }

        /// <summary>
        /// Adds an <see cref="OpcObjectType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the object node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceTypeId">The identifier of the reference type of the hierarchical reference between parent node and the added node.</param>
        /// <param name="children">The child instance of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddObjectNode(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children) {
            return AddNode(new OpcAddObjectNode.ObjectNodeRequest(type, name, nodeId, parentNodeId, referenceTypeId, children));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node with default settings to the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node with default settings to the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, object value) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, value));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="value">The value of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, value));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="value">The value of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, value));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceType">The type of the reference of the hierarchical reference between parent node and the added node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceType));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceType">The type of the reference of the hierarchical reference between parent node and the added node.</param>
        /// <param name="value">The value of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceType, value));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceTypeId">The identifier of the reference type of the hierarchical reference between parent node and the added node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceTypeId));
        }

        /// <summary>
        /// Adds an <see cref="OpcVariableType"/> node to the specified parent of the address space.
        /// </summary>
        /// <param name="type">The type of the variable node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="nodeId">The identifier of the node to add.</param>
        /// <param name="parentNodeId">The identifier of the node's parent.</param>
        /// <param name="referenceTypeId">The identifier of the reference type of the hierarchical reference between parent node and the added node.</param>
        /// <param name="value">The value of the node.</param>
        /// <returns>The <see cref="OpcAddNodeResult"/> of the specified node add <paramref name="name" />, if the command succeeded; otherwise <c>null</c>.</returns>
        public OpcAddNodeResult AddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value) {
            return AddNode(new OpcAddVariableNode.CustomVariableNode(type, name, nodeId, parentNodeId, referenceTypeId, value));
        }

        #endregion OpcAddNodes Extensions

        #region OpcAddReferences

        OpcAddReferencesResponse IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>.Invoke(OpcAddReferencesRequest command) {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();
            ResponseHeader responseHeader;
            StatusCodeCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            var coreCommandCollection = new AddReferencesItemCollection();
            for (var i = 0; i < command.Commands.Count; i += 1) {
                var commandCurrent = command.Commands[i];
                ArgumentGuard.NotNull(commandCurrent, string.Format(StringResources.Lookup(414794656), StringResources.Lookup(414793846), i), false);
                coreCommandCollection.Add(commandCurrent.ToReferencesItem(this));
            }
            responseHeader = InvokeSessionService(currentSession => {
                return currentSession.AddReferences(null, coreCommandCollection, out results, out diagnosticInfos);
            }, ServiceType.AddReferences);
            try {
                ClientBase.ValidateResponse(results, coreCommandCollection);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, coreCommandCollection);
            } catch (ServiceResultException e) {
                throw new OpcException(SystemContext, e, ServiceType.AddReferences);
            }
            return new OpcAddReferencesResponse(responseHeader, results, diagnosticInfos);
        }

        /// <inheritdoc cref="IOpcAddReferencesService.AddReferences(IEnumerable{OpcAddReference})" />
        OpcStatusCollection IOpcAddReferencesService.AddReferences(IEnumerable<OpcAddReference> commands) {
            ArgumentGuard.NotNull(commands, StringResources.Lookup(414793846), false);
            return ((IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>)this).Invoke(new OpcAddReferencesRequest(commands)).Results;
        }

        /// <inheritdoc cref="IOpcAddReferencesService.AddReferences(OpcAddReference[])" />
        OpcStatusCollection IOpcAddReferencesService.AddReferences(params OpcAddReference[] commands) {
            return (this as IOpcAddReferencesService).AddReferences((IEnumerable<OpcAddReference>)commands);
        }

        /// <summary>
        /// Adds a relationship between two nodes in the address space using a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="command">The <see cref="OpcAddReference" /> to add to the address space.</param>
        /// <returns>The <see cref="OpcStatus" /> of the specified reference add <paramref name="command" />.</returns>
        public OpcStatus AddReference(OpcAddReference command) {
            return AddReferences(new OpcAddReference[] { command }).FirstOrDefault();
        }

        /// <summary>
        /// Adds relationships between two nodes in the address space using a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="commands">A collection of <see cref="OpcAddReference" /> objects that specify the characteristics of the reference to add.</param>
        /// <returns>The <see cref="OpcStatus" /> objects of the specified reference add <paramref name="commands" />.</returns>
        public OpcStatusCollection AddReferences(IEnumerable<OpcAddReference> commands) {
            return (this as IOpcAddReferencesService).AddReferences(commands);
        }

        /// <summary>
        /// Adds relationships between two nodes in the address space using a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="commands">A collection of <see cref="OpcAddReference" /> objects that specify the characteristics of the reference to add.</param>
        /// <returns>The <see cref="OpcStatus" /> objects of the specified reference add <paramref name="commands" />.</returns>
        public OpcStatusCollection AddReferences(params OpcAddReference[] commands) {
            return AddReferences((IEnumerable<OpcAddReference>)commands);
        }

        #endregion OpcAddReferences

        #region OpcAddReferences Extensions

        /// <summary>
        /// Adds a relationship between two nodes in the address space using a <see cref="OpcReferenceDirection.Forward" /> direction and a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="nodeId">The identifier of the root node of the reference.</param>
        /// <param name="targetNodeId">The identifier of the target node of the reference.</param>
        /// <param name="targetNodeCategory">The category of the target node.</param>
        /// <returns>The <see cref="OpcStatus" /> of the specified reference add <paramref name="nodeId"/> to <paramref name="targetNodeId"/>.</returns>
        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory) {
            return AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory));
        }

        /// <summary>
        /// Adds a relationship between two nodes in the address space using a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="nodeId">The identifier of the root node of the reference.</param>
        /// <param name="targetNodeId">The identifier of the target node of the reference.</param>
        /// <param name="targetNodeCategory">The category of the target node.</param>
        /// <param name="direction">The direction of the reference to add.</param>
        /// <returns>The <see cref="OpcStatus" /> of the specified reference add <paramref name="nodeId"/> to <paramref name="targetNodeId"/>.</returns>
        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory, OpcReferenceDirection direction) {
            return AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory, direction));
        }

        /// <summary>
        /// Adds a relationship between two nodes in the address space using a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="nodeId">The identifier of the root node of the reference.</param>
        /// <param name="targetNodeId">The identifier of the target node of the reference.</param>
        /// <param name="targetNodeCategory">The category of the target node.</param>
        /// <param name="direction">The direction of the reference to add.</param>
        /// <param name="referenceType">The type of the reference to add.</param>
        /// <returns>The <see cref="OpcStatus" /> of the specified reference add <paramref name="nodeId"/> to <paramref name="targetNodeId"/>.</returns>
        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory, OpcReferenceDirection direction, OpcReferenceType referenceType) {
            return AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory, direction, referenceType));
        }

        /// <summary>
        /// Adds a relationship between two nodes in the address space using a <see cref="OpcReferenceType.Aggregates" /> reference type.
        /// </summary>
        /// <param name="nodeId">The identifier of the root node of the reference.</param>
        /// <param name="targetNodeId">The identifier of the target node of the reference.</param>
        /// <param name="targetNodeCategory">The category of the target node.</param>
        /// <param name="direction">The direction of the reference to add.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to add.</param>
        /// <returns>The <see cref="OpcStatus" /> of the specified reference add <paramref name="nodeId"/> to <paramref name="targetNodeId"/>.</returns>
        public OpcStatus AddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory, OpcReferenceDirection direction, OpcNodeId referenceTypeId) {
            return AddReference(new OpcAddReference(nodeId, targetNodeId, targetNodeCategory, direction, referenceTypeId));
        }

        #endregion OpcAddReferences Extensions

        #region OpcBrowse

        uint? IOpcBrowseService.MaxNodesPerBrowse {
            // MaxNodesPerBrowse is stored in keepAliveCountValue and UsedMaxNodesPerBrowse is read
            // from lifetimeCountValue; the value set here is not the one read back by the second
            // property.
            get { return keepAliveCountValue; }
            set { keepAliveCountValue = value; }
        }

        uint? IOpcBrowseService.UsedMaxNodesPerBrowse {
            get { return lifetimeCountValue; }
        }

        OpcBrowseResponse IOpcService<OpcBrowseResponse, OpcBrowseRequest>.Invoke(OpcBrowseRequest command) {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();
            ResponseHeader responseHeader;
            BrowseResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            var coreCommandCollection = new BrowseDescriptionCollection();
            for (var i = 0; i < command.Commands.Count; i += 1) {
                var commandCurrent = command.Commands[i];
                ArgumentGuard.NotNull(commandCurrent, string.Format(StringResources.Lookup(414794656), StringResources.Lookup(414793846), i), false);
                // Browse commands are converted with ToBrowseDescription instead of ToCore, but
                // the same per-index null check applies.
                coreCommandCollection.Add(commandCurrent.ToBrowseDescription(this));
            }
            responseHeader = InvokeSessionService(currentSession => {
                // The first two nulls and the 0 pass no request header and no view, and 0 sets no
                // per-node reference limit in the request itself.
                return currentSession.Browse(null, null, 0, coreCommandCollection, out results, out diagnosticInfos);
            }, ServiceType.Browse);
            try {
                // Validation counts against the caller's command list, not the converted
                // collection; both have the same length because every command is converted.
                ClientBase.ValidateResponse(results, command.Commands);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, command.Commands);
            } catch (ServiceResultException e) {
                throw new OpcException(SystemContext, e, ServiceType.Browse);
            }
            return new OpcBrowseResponse(responseHeader, results, diagnosticInfos);
        }

        /// <inheritdoc cref="IOpcBrowseService.Browse(IEnumerable{OpcBrowseNode})" />
        BrowseResultCollection IOpcBrowseService.Browse(IEnumerable<OpcBrowseNode> commands) {
            ArgumentGuard.NotNull(commands, StringResources.Lookup(414793846), false);

            var references = new BrowseResultCollection();
            // The enumerator may send several Browse requests for one call, so the results of all
            // responses are concatenated in order into a single collection.
            using (var splitter = new BrowseEnumerator(this, commands)) {
                foreach (var response in splitter.Execute()) {
                    references.AddRange(response.Results);
                }
            }
            return references;
        }

        /// <inheritdoc cref="IOpcBrowseService.Browse(OpcBrowseNode[])" />
        BrowseResultCollection IOpcBrowseService.Browse(params OpcBrowseNode[] commands) {
            return (this as IOpcBrowseService).Browse((IEnumerable<OpcBrowseNode>)commands);
        }

        /// <inheritdoc cref="IOpcBrowseService.Browse(OpcViewDescription, IEnumerable{OpcBrowseNode})" />
        BrowseResultCollection IOpcBrowseService.Browse(OpcViewDescription view, IEnumerable<OpcBrowseNode> commands) {
            var references = new BrowseResultCollection();
            using (var splitter = new BrowseEnumerator(this, view, commands)) {
                foreach (var response in splitter.Execute()) {
                    references.AddRange(response.Results);
                }
            }
            return references;
        }

        /// <inheritdoc cref="IOpcBrowseService.Browse(OpcViewDescription, OpcBrowseNode[])" />
        BrowseResultCollection IOpcBrowseService.Browse(OpcViewDescription view, params OpcBrowseNode[] commands) {
            return (this as IOpcBrowseService).Browse(view, (IEnumerable<OpcBrowseNode>)commands);
        }

        #endregion OpcBrowse

        #region OpcBrowseNext

        OpcBrowseNextResponse IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>.Invoke(OpcBrowseNextRequest command) {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();
            ResponseHeader responseHeader;
            BrowseResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            responseHeader = InvokeSessionService(currentSession => {
                // The false flag asks the server to continue browsing from each continuation point
                // rather than release it.
                return currentSession.BrowseNext(null, false, command.ContinuationPoints, out results, out diagnosticInfos);
            }, ServiceType.BrowseNext);
            try {
                // One result and one diagnostic entry are expected per continuation point sent.
                ClientBase.ValidateResponse(results, command.ContinuationPoints);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, command.ContinuationPoints);
            } catch (ServiceResultException e) {
                throw new OpcException(SystemContext, e, ServiceType.BrowseNext);
            }
            return new OpcBrowseNextResponse(responseHeader, results, diagnosticInfos);
        }

        #endregion OpcBrowseNext
    }
}
