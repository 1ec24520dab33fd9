namespace Opc.DaldaNix.Client
{
    using Opc.Ua;
    using Opc.Ua.Client;
    using Opc.DaldaNix.Services;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;

    /// <summary>
    /// Represents an OPC UA client for a specific server endpoint.
    /// <para>
    /// An OPC UA client communicates to a specific OPC UA server by default OPC UA
    /// binary communication based on TCP/IP networking.
    /// </para>
    /// <para>
    /// The communication endpoint to an OPC UA server is declared as the server
    /// address specified by a URL, e.g. "<c>opc.tcp://localhost:44343</c>" or
    /// "<c>http://myserver:81/uaservice</c>".
    /// </para>
    /// <para>
    /// An OPC UA client has a set of associated <see cref="Security"/> modes, too, which are differently
    /// represented and applied depending on <see cref="Endpoint"/> because it determines the protocol and the message
    /// encoding, which is used for communicating with the server. Read the object documentation of
    /// <see cref="OpcClient.Security"/> if you want to learn more about security modes and endpoints.
    /// </para>
    /// <para>
    /// Setting up an OPC UA client and connecting it to an OPC UA server is easy: create a new OPC client
    /// instance and set its server address as a property, then call its <see cref="OpcClient.Connect"/> method.
    /// </para>
    /// The following example shows some basic source code:
    /// <code>
    /// var client = new OpcClient("opc.tcp://localhost:44343");
    /// client.Connect();
    /// </code>
    /// At this point the client will follow a sequence of contacts (transactions and discoveries) with the server identified by the specified server address. The client will connect
    /// to the server if successfully finishes all contacts. If otherwise one of the contacts fail, for
    /// example making a handshake with the server because of using wrong security credentials, then
    /// <see cref="OpcClient.Connect"/> will throw an <see cref="OpcException"/> telling about the protocol error.
    /// </summary>
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
        IOpcAddReferencesService,
        IOpcAddNodesService,
        IOpcBrowseService,
        IOpcBrowseNextService,
        IOpcCallMethodsService,
        IOpcDeleteReferencesService,
        IOpcDeleteNodesService,
        IOpcNamespaceResolver,
        IOpcReadNodesService,
        IOpcReadNodesHistoryService,
        IOpcRegisterNodesService,
        IOpcTranslatePathsService,
        IOpcUnregisterNodesService,
        IOpcUpdateNodesHistoryService,
        IOpcWriteNodesService
    {
        /// <summary>
        /// Picks the endpoint whose security mode and algorithm both equal the requested policy;
        /// the first exact match in array order wins. Returns null when nothing matches, or when
        /// upgrading is off and no exact match exists.
        /// </summary>
        static OpcEndpointDescription FindEndpointByPolicy(OpcEndpointDescription[] endpoints, OpcSecurityPolicy policy, bool autoUpgrade)
        {
            OpcEndpointDescription r = null;

            for (int i = 0; i < endpoints.Length; i++)
            {
                var ed = endpoints[i];
                var sm = ed.Policy.Mode;
                var sa = ed.Policy.Algorithm;

                if (sm == policy.Mode &&
                    sa == policy.Algorithm)
                {
                    r = ed;
                    break;
                }
            }

            // The upgrade pass runs only after an exact match failed. It takes the first endpoint
            // whose mode and algorithm are each greater than or equal to the request, so array
            // order decides between several stronger endpoints, not the strength of each one.
            if (r == null && autoUpgrade)
            {
                for (int i = 0; i < endpoints.Length; i++)
                {
                    var ed = endpoints[i];
                    var sm = ed.Policy.Mode;
                    var sa = ed.Policy.Algorithm;

                    // Both values must be at least the requested ones. An endpoint with a stronger
                    // mode but a weaker algorithm is never chosen.
                    if (sm >= policy.Mode &&
                        sa >= policy.Algorithm)
                    {
                        r = ed;
                        break;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// With no explicit endpoint policy, the choice falls to the generic selector driven by the
        /// secure-only and high-level flags. Otherwise the policy search is used, and it can return
        /// null.
        /// </summary>
        static OpcEndpointDescription FindEndpointForSecurity(OpcEndpointDescription[] endpoints, OpcClientSecurity security)
        {
            if (security.EndpointPolicy == null)
            {
                return SelectEndpoint(
                    endpoints,
                    security.UseOnlySecureEndpoints,
                    security.UseHighLevelEndpoint);
            }
            else
            {
                return FindEndpointByPolicy(
                    endpoints,
                    security.EndpointPolicy,
                    security.AutoUpgradeEndpointPolicy);
            }
        }

        /// <summary>
        /// Returns false and leaves nothing configured when the server address cannot be turned
        /// into a request. The explicit endpoint policy, locales, server interfaces and user name
        /// identity are copied in only when a request exists.
        /// </summary>
        static bool BuildSessionSetup(OpcClient client, out DiscoveryRequest request)
        {
            if (DiscoveryRequest.a(client.ServerAddress, out request))
            {
                request.a(client.CertificateStores);
                request.a(client.Security);
                request.a(client.Transport);

                var ci = client.Interfaces.DataAccess;

                request.a(ci.Organization);
                request.a(ci.SupportsBrowseTo);

                var se = client.Security.EndpointPolicy;

                if (se != null)
                {
                    // The explicit policy is added only when one is set, so a null policy never
                    // reaches the request's policy list.
                    request.elc().Add(se);
                }

                var lcs = request.elf();

                foreach (var x in client.localeCollection)
                {
                    lcs.Add(x);
                }

                {
                    var interfaces = request.ele();

                    foreach (var serverInterface in client.ServerInterfaces)
                    {
                        interfaces.Add(serverInterface);
                    }

                    // Only a user name and password identity is carried over, as a classic
                    // identity. Other identity kinds are not passed to the request.
                    var userIdentity = client.Security.UserIdentity as OpcClientIdentity;

                    if (userIdentity != null)
                    {
                        var classicIdentity = new Classic.OpcClassicIdentity(
                            userIdentity.UserName,
                            userIdentity.Password);

                        request.a(classicIdentity);
                    }
                }
            }

            // The out value decides the result, so a request that was created but is partly
            // configured still counts as success.
            return request != null;
        }

        /// <summary>
        /// Connects the client to the remote OPC UA Server.
        /// If the client was already connected, the method will do nothing. If the connection is broken, for
        /// example because of a lost network connection to the remote host, call <see cref="OpcClient.Disconnect"/>
        /// method before making a new attempt on connection to the remote host.
        /// </summary>
        /// <exception cref="InvalidOperationException">The <see cref="OpcClient.ServerAddress"/> is not set.</exception>
        public void Connect()
        {
            this.DenyIfIsDisposed();
            this.CheckLicense();

            // Connect, Disconnect, the type system getters, the namespace resolution and the
            // session service calls all hold this same lock, so they never run at the same time.
            lock (this.namespacesLock)
            {
                if (this.serverAddress == null)
                {
                    throw new InvalidOperationException(LocalizedStrings.GetResourceText3());
                }

                // The dynamic types are registered before any session exists, and the registration
                // repeats on every Connect call.
                OpcTypes.RegisterDynamicTypes();

                // Connect does nothing in any state other than the initial default or
                // Disconnected. A broken but still Connected or Reconnecting client has to be
                // disconnected first.
                if (this.clientState == default(OpcClientState) ||
                    this.clientState == OpcClientState.Disconnected)
                {
                    // Remembered so that a failed attempt puts the client back in the state it had
                    // before, rather than leaving it in Connecting.
                    var initialState = this.clientState;

                    using (var timeoutHandle = this.clientAutomatism?.CreateCollector())
                    {
                        try
                        {
                            // Change the state of client to Connecting state. By
                            // default the connect method should be a blocking call
                            // It should return control to the caller when it...
                            // - connected
                            // - disconnected because of failed handshake ... or
                            // - disconnected with connecting error

                            this.SetState(OpcClientState.Connecting);

                            var configuration = this.Configuration;
                            this.Setup(configuration);

                            // Then call the implementation of the derived client class
                            this.ConnectCore();

                            // How did the connection attempt turn out? Did we connect successfully, or was it failed?
                            if (this.session.Connected)
                            {
                                // Load type system for the connected Server.
                                if (this.UseDynamic)
                                {
                                    // Resolves the data type system and caches its types.
                                    this.ResolveDataTypeSystem().GetTypes();
                                }

                                // These run only after the data type system has been resolved, so
                                // the registration can see the types found on the server.
                                OpcData.RegisterEncodeableTypes(this);
                                OpcEvent.ResolveRegisteredNodeIds(this);

                                this.SetState(OpcClientState.Connected);
                            }
                            else
                            {
                                this.SetState(OpcClientState.Disconnected);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The state is restored before the exception is wrapped, so any state
                            // change handlers see the rollback before the caller gets the error.
                            this.SetState(initialState);

                            #region Handle service result exceptions.

                            if (ex is OpcException oe)
                            {
                                if (timeoutHandle != null)
                                {
                                    // When a timeout monitor was active, the exceptions it
                                    // gathered are attached to the thrown exception, so the caller
                                    // sees why the call ran out of time.
                                    throw oe.WithInnerExceptions(timeoutHandle.GetExceptions());
                                }

                                throw;
                            }

                            if (ex is Opc.Ua.ServiceResultException sres)
                            {
                                Opc.Ua.Utils.Trace(sres, LocalizedStrings.GetResourceText1());

                                // Stack service errors become an OpcException that carries the
                                // system context. The timeout exceptions are added only when a
                                // monitor exists.
                                throw new OpcException(this.SystemContext, sres).WithInnerExceptions(timeoutHandle?.GetExceptions());
                            }

                            // Any other exception is traced as a configuration error and then
                            // rethrown unchanged, so callers can get exception types that are not
                            // OpcException.
                            var sr = Opc.Ua.ServiceResult.Create(ex, Opc.Ua.StatusCodes.BadConfigurationError, LocalizedStrings.GetResourceText1());
                            Opc.Ua.Utils.Trace(Opc.Ua.Utils.TraceMasks.Error, sr.ToLongString());

                            throw;
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects the client from the remote OPC UA Server.
        /// </summary>
        public void Disconnect()
        {
            this.DenyIfIsDisposed();
            this.CheckLicense();

            lock (this.namespacesLock)
            {
                // Disconnect runs only from Connected, Reconnecting or Reconnected. In Connecting
                // or Disconnected it silently does nothing.
                if (this.clientState == OpcClientState.Connected ||
                    this.clientState == OpcClientState.Reconnecting ||
                    this.clientState == OpcClientState.Reconnected)
                {
                    var initialState = this.clientState;

                    using (var timeoutHandle = this.clientAutomatism?.CreateCollector())
                    {
                        try
                        {
                            this.SetState(OpcClientState.Disconnecting);

                            // File handles are closed before the session is torn down, while their
                            // close requests can still reach the server.
                            this.CloseFileHandles();

                            this.DisconnectCore();

                            this.SetState(OpcClientState.Disconnected);
                        }
                        catch (Exception ex)
                        {
                            // On failure the state goes back to what it was before Disconnecting,
                            // so the caller can try again.
                            this.SetState(initialState);

                            #region Handle service result exceptions.

                            if (ex is OpcException oe)
                            {
                                if (timeoutHandle != null)
                                {
                                    throw oe.WithInnerExceptions(timeoutHandle.GetExceptions());
                                }

                                throw;
                            }

                            if (ex is Opc.Ua.ServiceResultException sres)
                            {
                                Opc.Ua.Utils.Trace(sres, LocalizedStrings.GetResourceText2());

                                throw new OpcException(this.SystemContext, sres).WithInnerExceptions(timeoutHandle?.GetExceptions());
                            }

                            var sr = Opc.Ua.ServiceResult.Create(ex, Opc.Ua.StatusCodes.BadConfigurationError, LocalizedStrings.GetResourceText2());
                            Opc.Ua.Utils.Trace(Opc.Ua.Utils.TraceMasks.Error, sr.ToLongString());

                            throw;
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a data type information object for a specific node.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public OpcDataTypeInfo GetDataType(string name)
        {
            return this.GetDataTypeSystem().GetType(name);
        }

        /// <summary>
        /// Gets a data type information object for a specific node.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public OpcDataTypeInfo GetDataType(OpcName name)
        {
            return this.GetDataTypeSystem().GetType(name);
        }

        /// <summary>
        /// Gets a data type information object for a specific node.
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public OpcDataTypeInfo GetDataType(OpcNodeId typeId)
        {
            // The id is checked for null and then resolved against this client's namespaces, so
            // ids given in namespace URI form can match the type system.
            ArgumentGuard.a(typeId, nameof(typeId), false);

            typeId = typeId.Resolve(this);

            return this.GetDataTypeSystem().GetType(typeId);
        }

        /// <summary>
        /// Gets a data type information object for a specific node.
        /// </summary>
        /// <param name="underlyingType"></param>
        /// <returns></returns>
        public OpcDataTypeInfo GetDataType(Type underlyingType)
        {
            return this.GetDataTypeSystem().GetType(underlyingType);
        }

        /// <summary>
        /// Gets a data type information object for a specific node.
        /// </summary>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public OpcDataTypeInfo GetDataType(OpcEncoding encoding)
        {
            return this.GetDataTypeSystem().GetType(encoding);
        }

        /// <summary>
        /// Gets a data type information object for a specific node.
        /// </summary>
        /// <param name="xmlName"></param>
        /// <returns></returns>
        public OpcDataTypeInfo GetDataType(XmlQualifiedName xmlName)
        {
            return this.GetDataTypeSystem().GetType(xmlName);
        }

        /// <summary>
        /// Gets all available data type information objects.
        /// </summary>
        /// <returns></returns>
        public OpcDataTypeInfo[] GetDataTypes()
        {
            // If the type system is null, an empty array is returned instead of null.
            return this.GetDataTypeSystem()?.GetTypes() ?? Array.Empty<OpcDataTypeInfo>();
        }

        /// <summary>
        /// Gets the data type system.
        /// </summary>
        /// <returns></returns>
        public OpcDataTypeSystem GetDataTypeSystem()
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.CheckLicense();

            // The type system is created lazily inside the lock, so concurrent callers share a
            // single instance.
            lock (this.namespacesLock)
            {
                return this.ResolveDataTypeSystem();
            }
        }

        /// <summary>
        /// Gets a node type information object for a specific node.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public OpcNodeTypeInfo GetNodeType(string name)
        {
            return this.GetNodeTypeSystem().GetType(name);
        }

        /// <summary>
        /// Gets a node type information object for a specific node.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public OpcNodeTypeInfo GetNodeType(OpcName name)
        {
            return this.GetNodeTypeSystem().GetType(name);
        }

        /// <summary>
        /// Gets a node type information object for a specific node.
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public OpcNodeTypeInfo GetNodeType(OpcNodeId typeId)
        {
            ArgumentGuard.a(typeId, nameof(typeId), false);

            typeId = typeId.Resolve(this);

            return this.GetNodeTypeSystem().GetType(typeId);
        }

        /// <summary>
        /// Gets a node type information object for a specific node.
        /// </summary>
        /// <param name="underlyingType"></param>
        /// <returns></returns>
        public OpcNodeTypeInfo GetNodeType(Type underlyingType)
        {
            return this.GetNodeTypeSystem().GetType(underlyingType);
        }

        /// <summary>
        /// Gets all available node type information objects.
        /// </summary>
        /// <returns></returns>
        public OpcNodeTypeInfo[] GetNodeTypes()
        {
            return this.GetNodeTypeSystem()?.GetTypes() ?? Array.Empty<OpcNodeTypeInfo>();
        }

        /// <summary>
        /// Gets the node type system.
        /// </summary>
        /// <returns></returns>
        public OpcNodeTypeSystem GetNodeTypeSystem()
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.CheckLicense();

            lock (this.namespacesLock)
            {
                return this.ResolveNodeTypeSystem();
            }
        }

        /// <summary>
        /// Gets a generic type information object for a specific node.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IOpcType GetType(string name)
        {
            // A data type takes precedence over a node type with the same name; the node type
            // system is only asked when no data type matches.
            return this.GetDataType(name) as IOpcType ??
                   this.GetNodeType(name);
        }

        /// <summary>
        /// Gets a generic type information object for a specific node.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IOpcType GetType(OpcName name)
        {
            return this.GetDataType(name) as IOpcType ??
                   this.GetNodeType(name);
        }

        /// <summary>
        /// Gets a generic type information object for a specific node.
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public IOpcType GetType(OpcNodeId typeId)
        {
            ArgumentGuard.a(typeId, nameof(typeId), false);

            // Resolving here and again inside GetDataType and GetNodeType is harmless, because
            // those methods receive the id that is already resolved.
            typeId = typeId.Resolve(this);

            return this.GetDataType(typeId) as IOpcType ??
                   this.GetNodeType(typeId);
        }

        /// <summary>
        /// Gets a generic type information object for a specific node.
        /// </summary>
        /// <param name="underlyingType"></param>
        /// <returns></returns>
        public IOpcType GetType(Type underlyingType)
        {
            return this.GetDataType(underlyingType) as IOpcType ??
                   this.GetNodeType(underlyingType);
        }

        /// <summary>
        /// Gets all available node type information objects.
        /// </summary>
        /// <returns></returns>
        public IOpcType[] GetTypes()
        {
            // Data types come first, then node types. Names that occur in both are kept twice, not
            // merged.
            return this.GetDataTypes()
                .OfType<IOpcType>()
                .Concat(this.GetNodeTypes().OfType<IOpcType>())
                .ToArray();
        }

        /// <summary>
        /// Determines whether a specific node type is subtype of another one.
        /// </summary>
        /// <param name="subtypeId"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool IsSubtypeOf(OpcNodeId subtypeId, OpcNodeId typeId)
        {
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.CheckLicense();

            ArgumentGuard.a(subtypeId, nameof(subtypeId), false);
            ArgumentGuard.a(typeId, nameof(typeId), false);

            subtypeId = subtypeId.Resolve(this);
            typeId    = typeId.Resolve(this);

            // A type is reported as not being a subtype of itself, even though the type tree call
            // might say it is.
            if (subtypeId == typeId)
            {
                return false;
            }

            // This depends on the session's type tree, so it needs a connected session.
            // DenyIfNotConnected above guards that.
            return this.session.TypeTree.IsTypeOf(NodeIdConverter.a(subtypeId), NodeIdConverter.a(typeId));
        }

        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace value)
        {
            lock (this.namespacesLock)
            {
                // The namespace table is read under the connection lock, because attaching a
                // session replaces its URIs.
                return this.namespaceCollection.Resolve(value);
            }
        }

        int IOpcNamespaceResolver.ResolveIndex(string value)
        {
            lock (this.namespacesLock)
            {
                return this.namespaceCollection.ResolveIndex(value);
            }
        }

        string IOpcNamespaceResolver.ResolveValue(int index)
        {
            lock (this.namespacesLock)
            {
                return this.namespaceCollection.ResolveValue(index);
            }
        }

        internal OpcNodeId TranslateBrowsePath(OpcNodeId startingNode, OpcRelativePath path)
        {
            // Returns the first result, or the default when no result was produced.
            return ArrayHelpers.FirstElementOrDefault(this.TranslateBrowsePaths(
                new ValueTuple<OpcNodeId, OpcRelativePath>[]
                {
                    new ValueTuple<OpcNodeId, OpcRelativePath>(startingNode, path)
                }));
        }

        internal OpcNodeId[] TranslateBrowsePaths(ValueTuple<OpcNodeId, OpcRelativePath>[] paths)
        {
            var opcBrowsePaths = new BrowsePathCollection();

            for (int i = 0; i < paths.Length; i++)
            {
                var item = paths[i];

                var opcBrowsePath = new BrowsePath();
                // A starting node that does not wrap a native node id becomes a null starting
                // node, and no exception is thrown here.
                opcBrowsePath.StartingNode = (item.Item1 as IOpcContainer<Opc.Ua.NodeId>)?.Content;
                opcBrowsePath.RelativePath = item.Item2.ToNativePath();

                opcBrowsePaths.Add(opcBrowsePath);
            }

            return this.EnumerateBrowsePathResults(opcBrowsePaths).ToArray();
        }

        internal IEnumerable<OpcNodeId> EnumerateBrowsePathResults(BrowsePathCollection browsePaths)
        {
            // The iterator keeps a reference to the path collection it is given, not a copy,
            // despite the field name. Changing the collection before enumerating changes the
            // results.
            return new BrowsePathIterator(-2) { client = this, browsePathsCopy = browsePaths };
        }

        /// <summary>
        /// Returns true when either a registered CLR type or a mapped type id was found. The result
        /// is cached per node id, so the base-type walk happens only once for each id.
        /// </summary>
        internal bool TryGetRegisteredType(OpcNodeId nodeId, out ValueTuple<Type, OpcNodeId> result)
        {
            result = default(ValueTuple<Type, OpcNodeId>);

            lock (this.syncRoot)
            {
                // A cached remap is used first. Its target id is then resolved to a type in the
                // block below.
                if (!this.nodeIdRemap.TryGetValue(nodeId, out result.Item2))
                {
                    if (this.nodeTypeMap.TryGetValue(nodeId, out result.Item1))
                    {
                        result.Item2 = nodeId;
                        // A direct match maps to itself, so later lookups skip the type map
                        // search.
                        this.nodeIdRemap.Add(nodeId, nodeId);
                    }
                    else
                    {
                        // This gathers the whole base type chain, nearest base first. For A : B :
                        // C the list is [B, C], so the closest registered base wins.
                        var baseType = this.GetNodeType(nodeId)?.BaseType;
                        var baseTypeIds = new List<OpcNodeId>();

                        for (; baseType != null; baseType = baseType.BaseType)
                        {
                            baseTypeIds.Add(baseType.TypeId);
                        }

                        for (int i = 0; i < baseTypeIds.Count; i++)
                        {
                            var baseTypeId = baseTypeIds[i];

                            if (this.nodeTypeMap.TryGetValue(baseTypeId, out result.Item1))
                            {
                                result.Item2 = baseTypeId;
                                // Ids that have no registered base are not cached, so each later
                                // call walks the chain again.
                                this.nodeIdRemap.Add(nodeId, baseTypeId);
                                break;
                            }
                        }
                    }
                }

                // This fills in the CLR type for a remap that came from the cache, where only the
                // id was retrieved.
                if (result.Item1 == null && result.Item2 != null)
                {
                    this.nodeTypeMap.TryGetValue(result.Item2, out result.Item1);
                }
            }

            return result.Item1 != null || result.Item2 != null;
        }

        /// <summary>
        ///     Raises <see cref="OpcClient.CertificateJudgement"/> callback.
        /// </summary>
        internal bool RaiseCertificateJudgement(X509Certificate2 certificate, X509Certificate2 issuerCertificate, OpcCertificateImpeachment impeachment, OpcResult result)
        {
            var args = new OpcCertificateJudgementEventArgs(certificate, issuerCertificate, impeachment, result);

            this.OnCertificateJudgement(args);

            // Handlers set Dismiss to accept a certificate despite the impeachment. The default
            // value of the args is returned when no handler is attached.
            return args.Dismiss;
        }

        /// <summary>
        ///     Raises <see cref="OpcClient.DataChangeReceived"/> event.
        /// </summary>
        internal void RaiseDataChangeReceived(OpcDataChangeReceivedEventArgs e)
        {
            this.OnDataChangeReceived(e);
        }

        /// <summary>
        ///     Raises <see cref="OpcClient.EventReceived"/> event and, for unhandled dialog conditions,
        ///     <see cref="OpcClient.DialogRequested"/> event.
        /// </summary>
        internal void RaiseEventReceived(OpcEventReceivedEventArgs e)
        {
            this.OnEventReceived(e);

            // A dialog is offered to DialogRequested only when no EventReceived handler marked the
            // event as handled.
            if (e.Handled == false)
            {
                if (e.Event is OpcDialogCondition dialogCondition)
                {
                    var ea = new OpcDialogRequestedEventArgs(dialogCondition);

                    this.OnDialogRequested(ea);

                    var options    = dialogCondition.ResponseOptions;
                    int responseId = ea.SelectedResponse;

                    // A selection outside the bounds of the options, such as the -1 meaning no
                    // choice, sends no response to the server.
                    if (responseId >= 0 && responseId < options.Length)
                    {
                        dialogCondition.Respond(this, responseId);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a node access context to client.
        /// </summary>
        internal void RegisterNodeAccessContext(OpcNodeAccessContext context)
        {
            ArgumentGuard.a(context, nameof(context), false);

            lock (this.namespacesLock)
            {
                // unsubscribe previous, if any.
                this.UnregisterNodeAccessContext(context);

                // subscribe at the end of the list.
                this.contexts.Add(new WeakReference(context));
            }
        }

        /// <summary>
        /// Keeps track of a file handle, which will be closed if the file object
        /// won't close itself or the connection to the Server is lost.
        /// </summary>
        internal void RegisterFileHandle(SafeOpcFileHandle handle)
        {
            ArgumentGuard.a(handle, nameof(handle), false);

            lock (this.namespacesLock)
            {
                // The contains check keeps duplicates out, so CloseFileHandles closes each handle
                // only once.
                if (!this.fileHandles.Contains(handle))
                {
                    this.fileHandles.Add(handle);
                }
            }
        }

        /// <summary>
        /// Frees a file handle from keeping track in memory.
        /// </summary>
        internal void UnregisterFileHandle(SafeOpcFileHandle handle)
        {
            ArgumentGuard.a(handle, nameof(handle), false);

            lock (this.namespacesLock)
            {
                if (this.fileHandles.Contains(handle))
                {
                    this.fileHandles.Remove(handle);
                }
            }
        }

        /// <summary>
        /// Unsubscribes a node access context from client.
        /// </summary>
        internal void UnregisterNodeAccessContext(OpcNodeAccessContext context)
        {
            ArgumentGuard.a(context, nameof(context), false);

            lock (this.namespacesLock)
            {
                // Only the first entry that matches by reference is removed. Duplicates cannot
                // occur, because of the remove-then-add in RegisterNodeAccessContext.
                int index = this.contexts.FindIndex(w => ReferenceEquals(
                    w.Target, context));

                if (index != -1)
                {
                    this.contexts.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Establishes a working connection between the client and the server. Also, there will be
        /// an implicit handshake built-in, which enables encryption between the two applications
        /// during the communication to protect the security patterns being provided.
        /// </summary>
        protected virtual void ConnectCore()
        {
            // Setup client Session
            {
                // Cleared so that a converter from an earlier connection is not applied to the new
                // session.
                this.ResultConverter          = null;
                this.usedEndpointDescription  = this.ResolveEndpoint();
                this.endpointConfiguration    = OpcEndpointConfiguration.From(this.Configuration);
                var config = new ConfiguredSessionBuilder(new ConfiguredEndpoint(null,
                    ContainerUnwrapper.a<Opc.Ua.EndpointDescription>(this.usedEndpointDescription),
                    ContainerUnwrapper.a<Opc.Ua.EndpointConfiguration>(this.endpointConfiguration))
                {
                    EndpointUrlValue          = this.serverAddress.OriginalString,
                    UpdateBeforeConnect       = this.Security.EndpointPolicy == null
                });
                config.a(this.sessionTimeoutValue);
                config.a(this.Security.VerifyServersCertificateDomains);
                config.a(ContainerUnwrapper.a<Opc.Ua.IUserIdentity>(this.Security.UserIdentity));

                // A blank session name falls back to the application name from the configuration.
                string appName = StringExtensions.TrimToNull(this.sessionNameText);

                config.a(appName ?? this.Configuration.ApplicationName);

                var locales = config.ezc();

                foreach (var x in this.localeCollection)
                {
                    locales.Add(x);
                }

                var session = SessionFactory.a(this, config);

                // Attaching wires up the events, namespaces and default subscription. Connect then
                // checks session.Connected to decide the final state.
                this.AttachSession(session);
            }
        }

        protected sealed override OpcClientSecurity CreateSecurity()
        {
            return new OpcClientSecurity(this);
        }

        protected sealed override OpcTransport CreateTransport()
        {
            return new OpcTransport(this);
        }

        protected void DenyIfNotConnected()
        {
            // Connecting counts as connected, so services called during Connect itself, such as
            // resolving the type system, are allowed. Reconnecting is refused.
            var state = this.clientState;

            if (state != OpcClientState.Connecting &&
                state != OpcClientState.Connected &&
                state != OpcClientState.Reconnected)
            {
                throw new OpcException(this.SystemContext, OpcStatusCode.BadServerNotConnected);
            }
        }

        /// <summary>
        /// Closes connection and sets <see cref="OpcClientState"/> to <see cref="OpcClientState.Disconnected"/>;
        /// </summary>
        protected virtual void DisconnectCore()
        {
            // The reconnect handler is disposed before the session is detached, so a reconnect in
            // progress cannot attach a new session afterwards.
            this.DisposeReconnectHandler();
            this.DetachSession();
            // Subscriptions belong to the closed session, so they are dropped and listeners are
            // told of the change.
            this.subscriptionCollection.Clear();

            this.OnSubscriptionsChanged(EventArgs.Empty);

            this.clientAutomatism?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !base.IsDisposed())
            {
                try
                {
                    // Disconnect runs before the session is disposed, so the server gets a close
                    // request. Errors are swallowed, so that Dispose always reaches base.Dispose.
                    this.Disconnect();

                    this.session?.Dispose();
                    this.namespaceCollection?.Dispose();
                }
                catch
                {
                    // ignored
                }
            }

            base.Dispose(disposing);
        }

        [System.CLSCompliant(false)]
        protected virtual void OnBreakDetected(Opc.Ua.Client.KeepAliveEventArgs e)
        {
            this.breakDetectedHandler?.Invoke(this, e);
        }

        protected virtual void OnCertificateJudgement(OpcCertificateJudgementEventArgs e)
        {
            this.certificateJudgementHandler?.Invoke(this, e);
        }

        protected virtual void OnConnected(EventArgs e)
        {
            this.connectedHandler?.Invoke(this, e);
        }

        protected virtual void OnConnecting(EventArgs e)
        {
            this.connectingHandler?.Invoke(this, e);
        }

        protected virtual void OnDataChangeReceived(OpcDataChangeReceivedEventArgs e)
        {
            this.dataChangeHandler?.Invoke(this, e);
        }

        protected virtual void OnDialogRequested(OpcDialogRequestedEventArgs e)
        {
            this.dialogRequestedHandler?.Invoke(this, e);
        }

        protected virtual void OnDisconnected(EventArgs e)
        {
            this.disconnectedHandler?.Invoke(this, e);
        }

        protected virtual void OnDisconnecting(EventArgs e)
        {
            this.disconnectingHandler?.Invoke(this, e);
        }

        protected virtual void OnEventReceived(OpcEventReceivedEventArgs e)
        {
            this.eventReceivedHandler?.Invoke(this, e);
        }

        protected virtual void OnNotificationReceived(OpcNotificationReceivedEventArgs e)
        {
            this.notificationReceivedHandler?.Invoke(this, e);
        }

        protected virtual void OnReconnected(EventArgs e)
        {
            this.reconnectedHandler?.Invoke(this, e);
        }

        protected virtual void OnReconnecting(EventArgs e)
        {
            this.reconnectingHandler?.Invoke(this, e);
        }

        protected virtual void OnStateChanged(OpcClientStateChangedEventArgs e)
        {
            this.stateChangedHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Called when connect is done.
        /// </summary>
        void EnsureDefaultSubscription()
        {
            // On the first connect the session's default subscription is wrapped. On later
            // sessions the kept wrapper's subscription is put back on the new session, so that it
            // outlives a session swap.
            var session = this.session;

            if (this.currentDefaultSubscription == null)
            {
                if (session.DefaultSubscription != null)
                {
                    // Build a OPC UA Client API subscription object from the server provided object.
                    this.currentDefaultSubscription = new OpcSubscription(this, session.DefaultSubscription);
                }
            }
            else
            {
                // Apply source subscription to current session.
                session.DefaultSubscription = ContainerUnwrapper.a<Opc.Ua.Client.Subscription>(this.currentDefaultSubscription);
            }
        }

        void ConfigureTypeResolvers()
        {
            // The resolvers are installed only in dynamic mode. DetachSession clears them again so
            // the old session does not point back at this client.
            if (this.UseDynamic)
            {
                var context = this.session.MessageContext;

                context.ResolveTypeData         = this.ResolveTypeData;
                context.ResolveTypeDataExpanded = this.ResolveExpandedTypeData;
            }
        }

        /// <summary>
        /// Register session specific events handling events of underlying session.
        /// If a new Session is created all subscations have to be deleted because subscriptions
        ///   are served by the Session.
        /// It detects if the client has to reconnect the same Session and does not delete the subscriptions.
        /// </summary>
        void AttachSession(Opc.Ua.Client.Session session)
        {
            // Check if is the same session after a reconnect.
            if (!ReferenceEquals(this.session, session))
            {
                // Remove session related events.
                this.DetachSession();

                // Check first connect.
                if (this.session == null)
                {
                    // Keep the session in the client that has been connected.
                    this.session = session;

                    // Only a first attach, when no session was kept, sets these up. DetachSession
                    // above sets the session to null, so every new session passes through here.
                    this.namespaceCollection.BindNamespaceTable(this.session.NamespaceUris);
                    this.ConfigureTypeResolvers();

                    this.EnsureDefaultSubscription();

                    if (this.useBreakDetectionFlag)
                    {
                        // The handler is removed before it is added, so attaching again never
                        // registers it twice.
                        session.KeepAlive -= this.HandleKeepAlive;
                        session.KeepAlive += this.HandleKeepAlive;
                    }

                    session.Notification -= this.HandleNotification;
                    session.Notification += this.HandleNotification;
                }

                // Keep-alive monitoring restarts for every new session, but not when the same
                // session object comes back.
                this.keepAliveHandler.Subscribe();
            }
        }

        OpcDataTypeSystem LoadDataTypeSystem(OpcEncodingType encoding)
        {
            // The XML schema type system is the default. The binary one is used only for binary
            // encoding.
            var tsid = ObjectIds.XmlSchema_TypeSystem;

            if (encoding == OpcEncodingType.Binary)
            {
                tsid = ObjectIds.OPCBinarySchema_TypeSystem;
            }

            // Browse type system for hierarchy references of type dictionaries. Example: Opc.Ua, Opc.Ua.Di, etc...
            if (this.BrowseNode((OpcNodeId)tsid, new[] { OpcReferenceType.HasComponent }) is OpcDataTypeSystemNodeInfo tslist)
            {
                return new OpcBrowsedDataTypeSystem(tslist, encoding);
            }

            // Returns null when the browse result is not a data type system node.
            // ResolveDataTypeSystem then falls back to the built-in system.
            return null;
        }

        OpcNodeTypeSystem CreateNodeTypeSystem()
        {
            return new OpcClientNodeTypeSystem(this);
        }

        void CloseFileHandles()
        {
            lock (this.namespacesLock)
            {
                // Close all open file handles.
                for (int i = this.fileHandles.Count - 1; i >= 0; i--)
                {
                    this.fileHandles[i].Close();
                    this.fileHandles.RemoveAt(i);
                }
            }
        }

        void CheckLicense()
        {
            Licenser.EnforceLicense(this, Array.Empty<LicenseMessage>());
        }

        /// <summary>
        /// The encoding follows the endpoint configuration. A cached system is reused even if it
        /// was built for another encoding, until DetachSession clears it.
        /// </summary>
        OpcDataTypeSystem ResolveDataTypeSystem()
        {
            var xsEncoding = OpcEncodingType.Xml;
            var xsFallback = OpcDataTypeSystem.Xml;

            if (this.endpointConfiguration.UseBinaryEncoding)
            {
                xsEncoding = OpcEncodingType.Binary;
                xsFallback = OpcDataTypeSystem.Binary;
            }

            if (this.dataTypeSystem == null)
            {
                var nodeSet = this.NodeSet;

                if (nodeSet == null)
                {
                    this.dataTypeSystem = this.LoadDataTypeSystem(xsEncoding);
                }
                else
                {
                    this.dataTypeSystem = nodeSet.GetDataTypeSystem(xsEncoding);
                }
            }

            // If loading produced nothing, the built-in system is returned, but the field stays
            // null, so the next call tries to load again.
            return this.dataTypeSystem ?? xsFallback;
        }

        OpcNodeTypeSystem ResolveNodeTypeSystem()
        {
            if (this.nodeTypeSystem == null)
            {
                var nodeSet = this.NodeSet;

                if (nodeSet == null)
                {
                    this.nodeTypeSystem = this.CreateNodeTypeSystem();
                }
                else
                {
                    this.nodeTypeSystem = nodeSet.GetNodeTypeSystem();
                }
            }

            return this.nodeTypeSystem;
        }

        void HandleKeepAlive(Opc.Ua.Client.Session session, Opc.Ua.Client.KeepAliveEventArgs e)
        {
            // Events from a session other than the current one are ignored, such as a session left
            // over from before a reconnect.
            if (ReferenceEquals(this.session, session))
            {
                if (Opc.Ua.ServiceResult.IsBad(e.Status))
                {
                    lock (this.namespacesLock)
                    {
                        // A positive reconnect timeout starts a single background reconnect. A
                        // zero timeout disconnects at once and reports a break instead.
                        if (this.reconnectTimeoutValue > 0)
                        {
                            // While a reconnect is in progress, further bad keep-alives do not
                            // start another one.
                            if (this.reconnectHandler == null)
                            {
                                this.SetState(OpcClientState.Reconnecting);
                                this.CleanupNodeAccessContexts();

                                this.reconnectHandler = new Opc.Ua.Client.SessionReconnectHandler();
                                // If the keep alive is still bad and the handler is not busy we reconnect.
                                this.reconnectHandler.BeginReconnect(this.session, this.reconnectTimeoutValue, this.HandleReconnected);
                            }
                        }
                        else
                        {
                            this.SetState(OpcClientState.Disconnected);
                            this.OnBreakDetected(e);
                        }
                    }
                }
            }
        }

        void HandleNotification(Opc.Ua.Client.Session session, Opc.Ua.Client.NotificationEventArgs e)
        {
            if (ReferenceEquals(this.session, session))
            {
                var sid = e.Subscription.Id;
                // Notifications for subscriptions that this client does not know are dropped
                // without being reported.
                var opcSubscription = this.subscriptionCollection.FirstOrDefault(p => p.Id == sid);

                if (opcSubscription != null)
                {
                    var notification = new OpcNotification(e.NotificationMessage);
                    opcSubscription.DispatchNotification(notification);

                    var ea = new OpcNotificationReceivedEventArgs(opcSubscription, notification);
                    this.OnNotificationReceived(ea);
                }
            }
        }

        /// <summary>
        /// Called when reconnect is done.
        /// </summary>
        void HandleReconnected(object sender, EventArgs e)
        {
            // Callbacks from a reconnect handler that has already been disposed or replaced are
            // ignored.
            if (ReferenceEquals(this.reconnectHandler, sender))
            {
                lock (this.namespacesLock)
                {
                    // The session ids are compared by reference. A different id object means a new
                    // session was created, so the state becomes Connected. The same id means the
                    // old session was resumed, so the state becomes Reconnected.
                    bool reconnected = !ReferenceEquals(this.session.SessionId, this.reconnectHandler.Session.SessionId);

                    // This runs before DisposeReconnectHandler, because the new session is read
                    // from the handler.
                    this.AttachSession(this.reconnectHandler.Session);

                    this.DisposeReconnectHandler();

                    if (reconnected)
                    {
                        this.SetState(OpcClientState.Connected);
                    }
                    else
                    {
                        this.SetState(OpcClientState.Reconnected);
                    }

                    this.CleanupNodeAccessContexts();
                }
            }
        }

        Opc.Ua.ResponseHeader InvokeSessionService(Func<Opc.Ua.Client.Session, Opc.Ua.ResponseHeader> serviceCall, ServiceType serviceType)
        {
            Opc.Ua.ResponseHeader responseHeader = null;

            lock (this.namespacesLock)
            {
                var initialState  = this.clientState;
                var timeoutHandle = this.clientAutomatism?.CreateCollector();

                #region Invoke service synchronously.

                try
                {
                    // A call made while disconnected moves the state to Connecting for its
                    // duration. The finally block below then decides between Connected and
                    // Disconnected.
                    if (initialState == default(OpcClientState) ||
                        initialState == OpcClientState.Disconnected)
                    {
                        // Change the state of client to Connecting state. By
                        // default the connect method should be a blocking call
                        // It should return control to the caller when it...
                        // - connected
                        // - disconnected because of failed handshake ... or
                        // - disconnected with connecting error

                        this.SetState(OpcClientState.Connecting);
                    }

                    try
                    {
                        responseHeader = serviceCall(this.session);
                    }
                    catch (OpcException oe)
                    {
                        // The state is forced to Disconnected only when automatic reconnect is
                        // off. Otherwise the keep-alive path handles the break.
                        if (this.reconnectTimeoutValue == 0)
                        {
                            var ss = oe.Code;

                            if (ss == OpcStatusCode.BadConnectionClosed ||
                                ss == OpcStatusCode.BadConnectionRejected ||
                                ss == OpcStatusCode.BadNoCommunication ||
                                ss == OpcStatusCode.BadDisconnect ||
                                ss == OpcStatusCode.BadSecureChannelClosed ||
                                ss == OpcStatusCode.BadTcpInternalError)
                            {
                                this.SetState(OpcClientState.Disconnected);
                            }
                        }

                        if (timeoutHandle == null)
                        {
                            throw;
                        }

                        throw oe.WithInnerExceptions(timeoutHandle.GetExceptions());
                    }
                    catch (Opc.Ua.ServiceResultException sre)
                    {
                        if (this.reconnectTimeoutValue == 0)
                        {
                            var ss = sre.StatusCode;

                            if (ss == Opc.Ua.StatusCodes.BadConnectionClosed ||
                                ss == Opc.Ua.StatusCodes.BadConnectionRejected ||
                                ss == Opc.Ua.StatusCodes.BadNoCommunication ||
                                ss == Opc.Ua.StatusCodes.BadDisconnect ||
                                ss == Opc.Ua.StatusCodes.BadSecureChannelClosed ||
                                ss == Opc.Ua.StatusCodes.BadTcpInternalError)
                            {
                                this.SetState(OpcClientState.Disconnected);
                            }
                        }

                        throw new OpcException(this.SystemContext, sre, serviceType).WithInnerExceptions(timeoutHandle?.GetExceptions());
                    }
                    finally
                    {
                        var finalState = this.clientState;

                        // A call that started in Connecting or Connected settles to the real
                        // session state. Reconnecting states are left to the reconnect handler.
                        if (finalState == OpcClientState.Connecting ||
                            finalState == OpcClientState.Connected)
                        {
                            if (this.session.Connected)
                            {
                                this.SetState(OpcClientState.Connected);
                            }
                            else if (this.reconnectTimeoutValue == 0)
                            {
                                this.SetState(OpcClientState.Disconnected);
                            }
                        }
                    }
                }
                finally
                {
                    // The timeout handle is disposed on every path, including after the exceptions
                    // above.
                    timeoutHandle?.Dispose();
                }
                #endregion
            }

            #region  Return to caller.

            return responseHeader;
            #endregion
        }

        void DisposeReconnectHandler()
        {
            if (this.reconnectHandler != null)
            {
                this.reconnectHandler.Dispose();
                this.reconnectHandler = null;
            }
        }

        void DetachSession()
        {
            if (this.session != null)
            {
                // Keep-alive monitoring stops before the events are unhooked, so no break is
                // reported while the session is closing.
                this.keepAliveHandler.Unsubscribe();

                this.session.KeepAlive    -= this.HandleKeepAlive;
                this.session.Notification -= this.HandleNotification;

                var messageContext = this.session.MessageContext;

                if (messageContext != null)
                {
                    messageContext.ResolveTypeData         = null;
                    messageContext.ResolveTypeDataExpanded = null;
                }

                if (!this.session.Disposed)
                {
                    // Set state changed callback of connection to null.
                    if (this.session.TransportChannel is Opc.Ua.Bindings.UaSCUaBinaryChannel bc)
                    {
                        // The channel callback is cleared before the close, so closing the channel
                        // does not report a state change back into the client.
                        bc.SetStateChangedCallback(null);
                    }

                    // Close session before anything and send message that
                    // client session will be going to close explicitly.
                    this.session.Close(this.disconnectTimeoutValue);

                    // Because of disposing, client should no longer keep
                    // unnecessary references and session object is no-longer
                    // valid as well.
                    this.session.Dispose();
                }

                // The type systems are cached per session, so they are cleared here and rebuilt
                // from the next session.
                this.dataTypeSystem = null;
                this.nodeTypeSystem = null;
                this.session = null;

                this.priorityValue = null;
                this.samplingIntervalValue = null;
            }
        }

        OpcDataTypeInfo ResolveTypeData(Opc.Ua.NodeId encodingId)
        {
            var encodingType = OpcEncodingType.Xml;

            if (this.endpointConfiguration.UseBinaryEncoding)
            {
                encodingType = OpcEncodingType.Binary;
            }

            var encoding = new OpcEncoding((OpcNodeId)encodingId, encodingType);

            // Returns null when no data type system has been loaded yet, so the stack falls back
            // to its own handling.
            return this.dataTypeSystem?.GetType(encoding);
        }

        OpcDataTypeInfo ResolveExpandedTypeData(Opc.Ua.ExpandedNodeId expandedEncodingId)
        {
            // Returns null when no session or namespace table is available to map the expanded id.
            if (this.session?.NamespaceUris == null)
            {
                return null;
            }

            var encodingId = Opc.Ua.ExpandedNodeId.ToNodeId(expandedEncodingId, this.session.NamespaceUris);

            return this.ResolveTypeData(encodingId);
        }
    }
}
