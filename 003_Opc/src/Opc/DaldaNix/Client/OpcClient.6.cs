namespace Opc.DaldaNix.Client {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Opc.Ua;
  using Opc.Ua.Client;
  using Opc.DaldaNix;
  using Opc.DaldaNix.Client;
  using Opc.DaldaNix.Services;

  /// <summary>
  ///     Provides an OPC UA client for communicating with a remote OPC UA server via underlying OPC UA services and monitoring OPC items.
  /// </summary>
  public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
                           IOpcNamespaceResolver,
                           IOpcAddNodesService,
                           IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>,
                           IOpcAddReferencesService,
                           IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>,
                           IOpcBrowseService ,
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
    #region TranslatePaths(...)

    public IEnumerable<OpcNodeId> TranslatePaths(params IEnumerable<OpcName>[] pathsElements) {
      // AsEnumerable turns the params array into an IEnumerable of element lists, so the call
      // binds to the overload that takes a sequence rather than back to this one.
      return TranslatePaths(pathsElements.AsEnumerable());
    }

    // With no start node given, paths are resolved from the RootFolder object of the server.
    public IEnumerable<OpcNodeId> TranslatePaths(IEnumerable<IEnumerable<OpcName>> pathsElements) {
      return TranslatePaths((OpcNodeId)ObjectIds.RootFolder, pathsElements);
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params IEnumerable<OpcName>[] pathsElements) {
      return TranslatePaths(nodeId, pathsElements.AsEnumerable());
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<IEnumerable<OpcName>> pathsElements) {
      // Every element list is checked here, before any command is built or sent to the server, so
      // a bad entry fails the whole call without a partial request.
      Guard.ThrowIfNullDeep(pathsElements, nameof(pathsElements), true);


      // The same start node is used for every element list, so all paths are resolved relative to
      // one node; a path meant for a different start node needs its own call.
      IEnumerable<OpcTranslatePath> commands = pathsElements //
        .Select(elements => new OpcTranslatePath(nodeId, elements));

      // One service call covers all commands; the command sequence above is lazy and is first
      // enumerated here.
      IEnumerable<OpcTranslatePathResult> results = TranslatePaths(commands);

      // Paths whose status is not good are dropped without an error, and every target of a good
      // path is added, so the result has no positional link to the input: three paths where the
      // second fails and the third has two targets give three ids, not three in order.
      return results //
        .Where(result => result.Status.IsGood) //
        .SelectMany(result => result.Paths, (result, path) => path.Target.NodeId) //
        .ToArray();
    }

    public IEnumerable<OpcNodeId> TranslatePaths(params IEnumerable<OpcRelativePathElement>[] pathsElements) {
      return TranslatePaths(pathsElements.AsEnumerable());
    }

    public IEnumerable<OpcNodeId> TranslatePaths(IEnumerable<IEnumerable<OpcRelativePathElement>> pathsElements) {
      // With no start node given, paths are resolved from the RootFolder object of the server.
      return TranslatePaths((OpcNodeId)ObjectIds.RootFolder, pathsElements);
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params IEnumerable<OpcRelativePathElement>[] pathsElements) {
      return TranslatePaths(nodeId, pathsElements.AsEnumerable());
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<IEnumerable<OpcRelativePathElement>> pathsElements) {
      // All element lists are checked before any request is built.
      Guard.ThrowIfNullDeep(pathsElements, nameof(pathsElements), true);


      // Each element list is paired with the one start node given by the caller.
      IEnumerable<OpcTranslatePath> commands = pathsElements //
        .Select(elements => new OpcTranslatePath(nodeId, elements));

      IEnumerable<OpcTranslatePathResult> results = TranslatePaths(commands);

      // Same filtering as for name paths: failed paths vanish, and a path with several targets
      // adds several ids.
      return results //
        .Where(result => result.Status.IsGood) //
        .SelectMany(result => result.Paths, (result, path) => path.Target.NodeId) //
        .ToArray();
    }

    public IEnumerable<OpcNodeId> TranslatePaths(params string[] paths) {
      return TranslatePaths(paths.AsEnumerable());
    }

    public IEnumerable<OpcNodeId> TranslatePaths(IEnumerable<string> paths) {
      // All strings are checked before the service is called.
      Guard.ThrowIfNullDeep(paths, nameof(paths), true);


      // Unlike the overloads that take a start node, this passes the string alone, so
      // OpcTranslatePath decides where resolution starts; RootFolder is not applied here.
      IEnumerable<OpcTranslatePath> commands = paths //
        .Select(browsePath => new OpcTranslatePath(browsePath));

      IEnumerable<OpcTranslatePathResult> results = TranslatePaths(commands);

      // Failed strings are dropped without an error and multi-target results are flattened, so the
      // output can be shorter or longer than the input.
      return results //
        .Where(result => result.Status.IsGood) //
        .SelectMany(result => result.Paths, (result, path) => path.Target.NodeId) //
        .ToArray();
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params string[] paths) {
      return TranslatePaths(nodeId, paths.AsEnumerable());
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<string> paths) {
      Guard.ThrowIfNullDeep(paths, nameof(paths), true);


      // Every string is resolved relative to the same start node.
      IEnumerable<OpcTranslatePath> commands = paths //
        .Select(browsePath => new OpcTranslatePath(nodeId, browsePath));

      IEnumerable<OpcTranslatePathResult> results = TranslatePaths(commands);

      // Failed paths are skipped and all targets of good paths are kept, so ids do not line up
      // with input positions.
      return results //
        .Where(result => result.Status.IsGood) //
        .SelectMany(result => result.Paths, (result, path) => path.Target.NodeId) //
        .ToArray();
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params OpcRelativePath[] paths) {
      return TranslatePaths(nodeId, paths.AsEnumerable());
    }

    public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<OpcRelativePath> paths) {
      // All relative paths are checked before any request is built.
      Guard.ThrowIfNullDeep(paths, nameof(paths), true);


      // Every relative path is resolved from the same start node.
      IEnumerable<OpcTranslatePath> commands = paths //
        .Select(browsePath => new OpcTranslatePath(nodeId, browsePath));

      IEnumerable<OpcTranslatePathResult> results = TranslatePaths(commands);

      // Failed paths are skipped and all targets of good paths are kept, so ids do not line up
      // with input positions.
      return results //
        .Where(result => result.Status.IsGood) //
        .SelectMany(result => result.Paths, (result, path) => path.Target.NodeId) //
        .ToArray();
    }

    // Casting to the interface is what reaches the explicit implementation; calling
    // TranslatePaths(commands) here would bind back to this same method and recurse forever.
    public OpcTranslatePathResultCollection TranslatePaths(IEnumerable<OpcTranslatePath> commands) {
      return ((IOpcTranslatePathsService)this).TranslatePaths(commands);
    }

    public OpcTranslatePathResultCollection TranslatePaths(params OpcTranslatePath[] commands) {
      // AsEnumerable picks the sequence overload instead of rebinding to this params one.
      return TranslatePaths(commands.AsEnumerable());
    }

    #endregion

    #region UnregisterNodes(...)
    // Explicit implementation of the unregister service. The public UnregisterNodes overloads all
    // end here by way of the interface.
    OpcUnregisterNodesResponse IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>.Invoke(OpcUnregisterNodesRequest request) {
      // Order matters: a disposed client is rejected before the connection is looked at, and both
      // come before the operation limits, which exist only once a server has been reached.
      DenyIfIsDisposed();
      DenyIfNotConnected();

      // Checked before any node id is resolved, so a call on a server that reported no operation
      // limits fails without doing work.
      ThrowIfServerDidntReportAnyOperationLimits();


      // The full list is built before the server is contacted; if any command is null or fails to
      // resolve, nothing is sent to the server.
      NodeIdCollection nodesToUnregister = new NodeIdCollection();
      for (Int32 i = 0; i < request.Commands.Count; i++) {
        OpcUnregisterNode command = request.Commands[i];
        // The reported name carries the index, as in "commands[2]", so the caller can see which
        // entry failed.
        Guard.ThrowIfNullDeep(command, $"commands[{i}]", false);

        // The client passes itself as the resolver, so namespace-based ids are mapped with this
        // client's view of the server namespace table.
        nodesToUnregister.Add(command.ResolveNodeId(this));
      }


      // The delegate gets the session only when InvokeService runs it, so the session used is the
      // one current at call time, not one caught earlier.
      Func<Session, ResponseHeader> service = session => {
        return session.UnregisterNodes(new RequestHeader(), nodesToUnregister);
      };
      // The server answers UnregisterNodes with a header only, so the response holds no per-node
      // results; an id the server did not register cannot be seen from here.
      ResponseHeader serverResponse = InvokeService(service, ServiceId.UnregisterNodes);

      return new OpcUnregisterNodesResponse(serverResponse);
    }

    // The sequence is checked at the entry point so a null argument fails before a request object
    // is made.
    void IOpcUnregisterNodesService.UnregisterNodes(IEnumerable<OpcUnregisterNode> commands) {
      Guard.ThrowIfNullDeep(commands, nameof(commands), false);


      // Going through the interface variable reaches the explicit Invoke above; the result is
      // thrown away because there are no per-node results to give back.
      IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest> service = this;
      OpcUnregisterNodesRequest request = new OpcUnregisterNodesRequest(commands);
      service.Invoke(request);
    }

    void IOpcUnregisterNodesService.UnregisterNodes(params OpcUnregisterNode[] commands) {
      ((IOpcUnregisterNodesService)this).UnregisterNodes((IEnumerable<OpcUnregisterNode>)commands);
    }

    /// <summary>
    ///     UNREGISTERS a single node described by the specified ID.
    /// </summary>
    public void UnregisterNode(OpcUnregisterNode command) {
      // A single command is wrapped in an array so it takes the same path, and the same checks, as
      // a batch.
      UnregisterNodes(new OpcUnregisterNode[] { command });
    }

    /// <summary>
    ///     UNREGISTERS multiple nodes described by the specified IDs.
    /// </summary>
    public void UnregisterNodes(IEnumerable<OpcUnregisterNode> commands) {
      ((IOpcUnregisterNodesService)this).UnregisterNodes(commands);
    }

    /// <summary>
    ///     UNREGISTERS multiple nodes described by the specified IDs.
    /// </summary>
    public void UnregisterNodes(params OpcUnregisterNode[] commands) {
      // The cast selects the sequence overload; without it this call would bind back to itself.
      UnregisterNodes((IEnumerable<OpcUnregisterNode>)commands);
    }

    /// <summary>
    ///     UNREGISTERS a single node described by the specified node ID.
    /// </summary>
    public void UnregisterNode(OpcNodeId nodeId) {
      // The node id is wrapped in a command so it goes through the same resolution and checks as
      // explicit commands.
      UnregisterNode(new OpcUnregisterNode(nodeId));
    }

    /// <summary>
    ///     UNREGISTERS multiple nodes described by the specified node IDs.
    /// </summary>
    public void UnregisterNodes(IEnumerable<OpcNodeId> nodeIds) {
      // This checks the sequence; the loop below checks each element again with its index.
      Guard.ThrowIfNullDeep(nodeIds, nameof(nodeIds), false);


      List<OpcUnregisterNode> commands = new List<OpcUnregisterNode>();

      // The sequence is copied once so it is enumerated only one time, and so the index in an
      // error message refers to a stable position.
      OpcNodeId[] nodeIdsArray = nodeIds.ToArray();
      for (int i = 0; i < nodeIdsArray.Length; i++) {
        OpcNodeId nodeId = nodeIdsArray[i];
        // A null entry fails with a name such as "nodeIds[3]", before any command reaches the
        // server.
        Guard.ThrowIfNullDeep(nodeId, $"{nameof(nodeIds)}[{i}]", false);


        commands.Add(new OpcUnregisterNode(nodeId));
      }

      // All nodes go to the server in one request through the command overload.
      UnregisterNodes(commands);
    }

    /// <summary>
    ///     UNREGISTERS multiple nodes described by the specified node IDs.
    /// </summary>
    public void UnregisterNodes(params OpcNodeId[] nodeIds) {
      // The cast selects the sequence overload; without it this call would bind back to itself.
      UnregisterNodes((IEnumerable<OpcNodeId>)nodeIds);
    }
    #endregion

    #region SubscribeNode(...)

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId) {
      // All of these short overloads only build a command and hand it to
      // SubscribeNode(OpcSubscribeNode), where all checks and the server call happen.
      return SubscribeNode(new OpcSubscribeNode(nodeId));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId) {
      return SubscribeNode(new OpcSubscribeNode(nodeId));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId) {
      return SubscribeNode(new OpcSubscribeNode(nodeId));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId) {
      return SubscribeNode(new OpcSubscribeNode(nodeId));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the string-based represenation as a text.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId) {
      return SubscribeNode(new OpcSubscribeNode(nodeId));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, Int32 namespaceIndex) {
      // The namespace index points into the namespace table of the server and is resolved when the
      // monitored item is built, not here.
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, Int32 namespaceIndex) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, Int32 namespaceIndex) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, Int32 namespaceIndex) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, Int32 namespaceIndex) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, Int32 namespaceIndex, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, OpcMonitoringFilter filter) {
      // The filter sets the conditions under which the server reports a change; without one, the
      // command uses its own default.
      return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, Int32 namespaceIndex, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, Int32 namespaceIndex, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, Int32 namespaceIndex, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, Int32 namespaceIndex, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, Int32 namespaceIndex, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
      // Every part of the command, id, namespace, attribute and filter, is held in the command and
      // used when the monitored item is built.
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, namespaceIndex, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID global namespace.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(OpcNodeId nodeId) {
      // An OpcNodeId already carries its namespace, so no index is passed; resolution still
      // happens when the monitored item is built.
      return SubscribeNode(new OpcSubscribeNode(nodeId));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(OpcNodeId nodeId, OpcAttribute attribute) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID global namespace.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(OpcNodeId nodeId, OpcMonitoringFilter filter) {
      return SubscribeNode(new OpcSubscribeNode(nodeId, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="filter">
    ///     The filter that determines the conditions and the way of data notification to apply to subscriber when a monitored item changed.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) {
      // Both attribute and filter go into the command; the filter decides when the server reports
      // a change of the chosen attribute.
      return SubscribeNode(new OpcSubscribeNode(nodeId, attribute, filter));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="command">
    ///     The command that describes the subscription configuration for a monitored item.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNode(OpcSubscribeNode command) {
      // Checked here so a null command fails with the name "command" rather than as an entry of
      // the wrapping array.
      Guard.ThrowIfNullDeep(command, nameof(command), false);


      // A single node still gets its own subscription, built by the same batch path as
      // SubscribeNodes.
      return SubscribeNodes(new OpcSubscribeNode[] { command });
    }

    /// <summary>
    ///     Subscribes to multiple node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="commands">
    ///     The commands that describes the subscription configuration for a collection of monitored item.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNodes(IEnumerable<OpcSubscribeNode> commands) {
      // Arguments are checked before the disposed and connected checks, so a bad argument is
      // reported even on a client that is not usable.
      Guard.ThrowIfNullDeep(commands, nameof(commands), true);
      DenyIfIsDisposed();
      DenyIfNotConnected();

      // Checked before any monitored item is built, so the call fails without work on a server
      // that reported no operation limits.
      ThrowIfServerDidntReportAnyOperationLimits();


      // Every command becomes one monitored item, and all of them end up in a single subscription;
      // to get separate subscriptions, call once per node.
      List<OpcMonitoredItem> monitoredItems = new List<OpcMonitoredItem>();
      foreach (OpcSubscribeNode command in commands) {
        // The client is passed so each command can resolve its node id against this client; if any
        // command throws, no subscription is created.
        monitoredItems.Add(command.ToMonitoredItem(this));
      }

      // The subscription is only created after every item was built, so a failure in the loop
      // leaves the server untouched.
      return CreateSubscription(monitoredItems);
    }

    /// <summary>
    ///     Subscribes to multiple node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="commands">
    ///     The commands that describes the subscription configuration for a collection of monitored item.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeNodes(params OpcSubscribeNode[] commands) {
      // The cast selects the sequence overload; without it this call would bind back to itself.
      return SubscribeNodes((IEnumerable<OpcSubscribeNode>)commands);
    }

    #endregion

    #region SubscribeDataChange(...)

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Byte[] nodeId, OpcDataChangeReceivedEventHandler received) {
      // OpcSubscribeDataChange is passed where an OpcSubscribeNode is expected, so data-change
      // subscriptions get the same null checks, connection checks and one-node subscription as
      // SubscribeNode.
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Guid nodeId, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Int32 nodeId, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(UInt32 nodeId, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the global namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(String nodeId, OpcDataChangeReceivedEventHandler received) {
      // The handler goes into the command, so it is tied to this subscription's monitored item and
      // not to the client.
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Byte[] nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
      // The attribute overloads monitor the given attribute instead of the default one of the
      // command; the rest of the path is the same as without an attribute.
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Guid nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Int32 nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(UInt32 nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="attribute">
    ///     The attribute to read from the specified node.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(String nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, attribute, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an array of bytes.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Byte[] nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) {
      // The namespace index is kept with the id in the command and resolved against this client
      // when the monitored item is built, so an index the server does not know fails at that
      // point, before the subscription exists.
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as a globally unique identifier.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Guid nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an signed integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(Int32 nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the algebraic represenation as an unsigned integer.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(UInt32 nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) {
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
    }

    /// <summary>
    ///     Subscribes to a single node described by the specified node ID in the specified namespace.
    /// </summary>
    /// <param name="nodeId">
    ///     The node ID in the specified namespace, in the string-based represenation as a text.
    /// </param>
    /// <param name="namespaceIndex">
    ///     The index in the server's namespace array table pointing to the namespace the specified node exists in.
    /// </param>
    /// <param name="received">
    ///     The delegate to execute each time the subscription has received notifications.
    /// </param>
    /// <returns>
    ///     An instance of the <see cref="OpcSubscription"/> class.
    /// </returns>
    public OpcSubscription SubscribeDataChange(String nodeId, Int32 namespaceIndex, OpcDataChangeReceivedEventHandler received) {
      // Like every overload here, this makes a new subscription per call; calling it twice for one
      // node gives two separate subscriptions, each calling its own handler.
      return SubscribeNode(new OpcSubscribeDataChange(nodeId, namespaceIndex, received));
    }
    #endregion
  }
}
