using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC UA client.
    /// </summary>
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver, IOpcAddNodesService, IOpcAddReferencesService, IOpcBrowseService, IOpcBrowseNextService, IOpcCallMethodsService, IOpcDeleteNodesService, IOpcDeleteReferencesService, IOpcReadNodesService, IOpcReadNodesHistoryService, IOpcRegisterNodesService, IOpcTranslatePathsService, IOpcUnregisterNodesService, IOpcUpdateNodesHistoryService, IOpcWriteNodesService
    {
        #region IOpcTranslatePathsService

        /// <summary>
        /// The maximum number of relative paths to sent for a translate call.
        /// </summary>
        uint? IOpcTranslatePathsService.MaxPathsPerTranslate
        {
            get { return maxPathsPerTranslate; }
            set { maxPathsPerTranslate = value; }
        }
        uint? IOpcTranslatePathsService.UsedMaxPathsPerTranslate
        {
            get { return publishCountValue; }
        }
        /// <summary>
        /// This is the single-request entry point used by the batch. It performs no splitting, so
        /// the caller must keep the command count within what the server accepts.
        /// </summary>
        OpcTranslatePathsResponse IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>.Invoke(OpcTranslatePathsRequest request)
        {
            // The disposed and connected checks come before any conversion, so nothing is built
            // for a client that cannot send.
            DenyIfIsDisposed();
            DenyIfNotConnected();

            // The license check runs on every request, including each request of a batch.
            CheckLicense();

            // These are assigned by the out parameters of the service call, and the response is
            // built from them.
            var response = default(ResponseHeader);
            var results = default(BrowsePathResultCollection);
            var diagnostics = default(DiagnosticInfoCollection);
            var commands = new BrowsePathCollection();

            // Every command is converted before the service is called. A null entry stops the
            // whole request, and no partial request reaches the server.
            for (Int32 i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                ArgumentGuard.Validate(command, string.Format(SR.ServiceArgumentNull, nameof(commands), i), false);

                commands.Add(command.ToBrowsePath(this));
            }

            // Вызвать службу.
            response = InvokeSessionService(session => session.TranslateBrowsePathsToNodeIds(null, commands, out results, out diagnostics), ServiceType.TranslateBrowsePathsToNodeIds);

            // The stack checks that results and diagnostics line up with the sent paths. Any
            // mismatch is rethrown as OpcException tagged with this service type, so callers see
            // one exception type for both transport and response errors.
            try
            {
                // Дополнительные гарантии, что не было ошибок на стороне сервера.
                ClientBase.ValidateResponse(results, commands);
                ClientBase.ValidateDiagnosticInfos(diagnostics, commands);
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(SystemContext, exception, ServiceType.TranslateBrowsePathsToNodeIds);
            }

            // Сформировать ответ с данные ответа сервера.
            return new OpcTranslatePathsResponse(response, results, diagnostics);
        }
        /// <summary>
        /// The input is enumerated by the batch, so a lazy sequence is evaluated as the requests
        /// are built. Any exception from it surfaces from this call.
        /// </summary>
        OpcTranslatePathResultCollection IOpcTranslatePathsService.TranslatePaths(IEnumerable<OpcTranslatePath> commands)
        {
            ArgumentGuard.Validate(commands, nameof(commands), false);

            var resultes = new OpcTranslatePathResultCollection();

            // The batch splits the commands into requests the server can take and is disposed once
            // every response has been read. Results are appended in response order, so the
            // collection follows the order of the input paths.
            using (var batch = new TranslatePathsBatch(this, commands))
            {
                foreach (var response in batch.Execute())
                {
                    resultes.AddRange(response.Results);
                }
            }

            return resultes;
        }
        /// <summary>
        /// The array is forwarded as a sequence, so both overloads share the same batching.
        /// </summary>
        OpcTranslatePathResultCollection IOpcTranslatePathsService.TranslatePaths(params OpcTranslatePath[] commands)
        {
            return ((IOpcTranslatePathsService)this).TranslatePaths(commands.AsEnumerable());
        }
        /// <summary>
        /// Gets the node address for the specified object
        /// responsible for processing the method call.
        /// <para>This method send one <see cref="OpcTranslatePath"/> request.</para>
        /// </summary>
        /// <param name="pathElements">
        /// The collection of browse names that identifies the relationship path from the starting node.
        /// </param>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public OpcNodeId TranslatePath(params OpcName[] pathElements)
        {
            // Every single path overload builds one OpcTranslatePath and returns the first node id
            // of its result.
            return TranslatePath(new OpcTranslatePath(pathElements)).NodeId;
        }
        /// <summary>
        /// Gets the node address for the specified object
        /// responsible for processing the method call.
        /// <para>This method send one <see cref="OpcTranslatePath"/> request.</para>
        /// </summary>
        /// <param name="pathElements">
        /// The enumeration of browse names that identifies the relationship path from the starting node.
        /// </param>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public OpcNodeId TranslatePath(IEnumerable<OpcName> pathElements)
        {
            return TranslatePath(new OpcTranslatePath(pathElements)).NodeId;
        }
        /// <summary>
        /// Gets the node address for the specified object
        /// responsible for processing the method call.
        /// <para>This method send one <see cref="OpcTranslatePath"/> request.</para>
        /// </summary>
        /// <param name="nodeId">
        /// The address of the node object that is the start of the translation.
        /// </param>
        /// <param name="pathElements">
        /// The collection of browse names that identifies the relationship path from the starting node.
        /// </param>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, params OpcName[] pathElements)
        {
            return TranslatePath(new OpcTranslatePath(nodeId, pathElements)).NodeId;
        }
        /// <summary>
        /// Gets the node address for the specified object
        /// responsible for processing the method call.
        /// <para>This method send one <see cref="OpcTranslatePath"/> request.</para>
        /// </summary>
        /// <param name="nodeId">
        /// The address of the node object that is the start of the translation.
        /// </param>
        /// <param name="pathElements">
        /// The enumeration of browse names that identifies the relationship path from the starting node.
        /// </param>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public OpcNodeId TranslatePath(OpcNodeId nodeId, IEnumerable<OpcName> pathElements)
        {
            return TranslatePath(new OpcTranslatePath(nodeId, pathElements)).NodeId;
        }
        public OpcNodeId TranslatePath(params OpcRelativePathElement[] pathElements)
        {
            return TranslatePath(new OpcTranslatePath(pathElements)).NodeId;
        }
        public OpcNodeId TranslatePath(IEnumerable<OpcRelativePathElement> pathElements)
        {
            return TranslatePath(new OpcTranslatePath(pathElements)).NodeId;
        }
        public OpcNodeId TranslatePath(OpcNodeId nodeId, params OpcRelativePathElement[] pathElements)
        {
            return TranslatePath(new OpcTranslatePath(nodeId, pathElements)).NodeId;
        }
        public OpcNodeId TranslatePath(OpcNodeId nodeId, IEnumerable<OpcRelativePathElement> pathElements)
        {
            return TranslatePath(new OpcTranslatePath(nodeId, pathElements)).NodeId;
        }
        /// <summary>
        /// How the text is parsed, and which node it starts from, is decided by OpcTranslatePath.
        /// </summary>
        public OpcNodeId TranslatePath(String path)
        {
            return TranslatePath(new OpcTranslatePath(path)).NodeId;
        }
        public OpcNodeId TranslatePath(OpcNodeId nodeId, String path)
        {
            return TranslatePath(new OpcTranslatePath(nodeId, path)).NodeId;
        }
        public OpcNodeId TranslatePath(OpcNodeId nodeId, OpcRelativePath path)
        {
            return TranslatePath(new OpcTranslatePath(nodeId, path)).NodeId;
        }
        /// <summary>
        /// Gets the node address for the object that will be
        /// responsible for processing the method call.
        /// <para>This method send one <see cref="OpcTranslatePath"/> request.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="command"/> is <c>null</c>.
        /// </para>
        /// </exception>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public OpcTranslatePathResult TranslatePath(OpcTranslatePath command)
        {
            // Only one path is sent, so at most one result comes back. A path the server cannot
            // resolve is reported in that result's code and not by a null.
            return TranslatePaths(new OpcTranslatePath[] { command }).FirstOrDefault();
        }
        /// <summary>
        /// Gets the node address for the object that will be
        /// responsible for processing the method call.
        /// <para>This method send one or more <see cref="OpcTranslatePath"/> request if request paths
        /// count is greater than server resource limit.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="pathsElements"/> is <c>null</c>.
        /// </para>
        /// </exception>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public IEnumerable<OpcNodeId> TranslatePaths(params IEnumerable<OpcName>[] pathsElements)
        {
            return TranslatePaths(pathsElements.AsEnumerable());
        }
        /// <summary>
        /// Gets the node address for the object that will be
        /// responsible for processing the method call.
        /// <para>This method send one or more <see cref="OpcTranslatePath"/> request if request paths
        /// count is greater than server resource limit.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="pathsElements"/> is <c>null</c>.
        /// </para>
        /// </exception>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public IEnumerable<OpcNodeId> TranslatePaths(IEnumerable<IEnumerable<OpcName>> pathsElements)
        {
            // Paths given without a start node are resolved from the root folder.
            return TranslatePaths((OpcNodeId)ObjectIds.RootFolder, pathsElements);
        }
        /// <summary>
        /// Gets the node address for the object that will be
        /// responsible for processing the method call.
        /// <para>This method send one or more <see cref="OpcTranslatePath"/> request if request paths
        /// count is greater than server resource limit.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="pathsElements"/> is <c>null</c>.
        /// </para>
        /// </exception>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params IEnumerable<OpcName>[] pathsElements)
        {
            return TranslatePaths(nodeId, pathsElements.AsEnumerable());
        }
        /// <summary>
        /// Gets the node address for the object that will be
        /// responsible for processing the method call.
        /// <para>This method send one or more <see cref="OpcTranslatePath"/> request if request paths
        /// count is greater than server resource limit.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="pathsElements"/> is <c>null</c>.
        /// </para>
        /// </exception>
        /// <exception cref="OpcException">
        /// <para>
        /// The server returns bad status code.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The server does not contains specified path.
        /// </para>
        /// </exception>
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<IEnumerable<OpcName>> pathsElements)
        {
            // This check runs before any request is built. The commands below are a lazy query,
            // evaluated only when the batch enumerates them.
            ArgumentGuard.Validate(pathsElements, nameof(pathsElements), true);

            var commands = pathsElements.Select(elements => new OpcTranslatePath(nodeId, elements));
            // Only results with a good code contribute, and each contributes all of its node ids,
            // so the array has no fixed link to the input. One path can yield zero, one or several
            // ids, and a failed path yields none. For example, three paths where the second fails
            // and the third matches two nodes give three ids. None of them comes from the second
            // path.
            var results = TranslatePaths(commands)
                .Where(result => result.ResultCode.IsGood)
                .SelectMany(result => result.NodeIds, (a, b) => b)
                .ToArray();

            return results;
        }
        public IEnumerable<OpcNodeId> TranslatePaths(params IEnumerable<OpcRelativePathElement>[] pathsElements)
        {
            return TranslatePaths(pathsElements.AsEnumerable());
        }
        public IEnumerable<OpcNodeId> TranslatePaths(IEnumerable<IEnumerable<OpcRelativePathElement>> pathsElements)
        {
            // Paths given without a start node are resolved from the root folder.
            return TranslatePaths((OpcNodeId)ObjectIds.RootFolder, pathsElements);
        }
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params IEnumerable<OpcRelativePathElement>[] pathsElements)
        {
            return TranslatePaths(nodeId, pathsElements.AsEnumerable());
        }
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<IEnumerable<OpcRelativePathElement>> pathsElements)
        {
            ArgumentGuard.Validate(pathsElements, nameof(pathsElements), true);

            var commands = pathsElements.Select(elements => new OpcTranslatePath(nodeId, elements));
            // Same shaping as the browse name variant: failed paths are dropped silently and
            // multi-match results are flattened, so callers cannot index the output by input
            // position.
            var results = TranslatePaths(commands)
                .Where(result => result.ResultCode.IsGood)
                .SelectMany(result => result.NodeIds, (a, b) => b)
                .ToArray();

            return results;
        }
        public IEnumerable<OpcNodeId> TranslatePaths(params String[] paths)
        {
            return TranslatePaths(paths.AsEnumerable());
        }
        public IEnumerable<OpcNodeId> TranslatePaths(IEnumerable<String> paths)
        {
            // No start node is passed here, so each OpcTranslatePath picks its own starting point
            // from the text.
            ArgumentGuard.Validate(paths, nameof(paths), true);

            var commands = paths.Select(path => new OpcTranslatePath(path));
            // Failed paths are dropped and matches are flattened here too. A bad path shows up
            // only as a shorter array, not as an exception.
            var results = TranslatePaths(commands)
                .Where(result => result.ResultCode.IsGood)
                .SelectMany(result => result.NodeIds, (a, b) => b)
                .ToArray();

            return results;
        }
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params String[] paths)
        {
            return TranslatePaths(nodeId, paths.AsEnumerable());
        }
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, IEnumerable<String> paths)
        {
            ArgumentGuard.Validate(paths, nameof(paths), true);

            var commands = paths.Select(path => new OpcTranslatePath(nodeId, path));
            // Failed paths are dropped and matches are flattened here too. ToArray forces the
            // batch to run now, so server errors surface inside this call and not later during
            // enumeration.
            var results = TranslatePaths(commands)
                .Where(result => result.ResultCode.IsGood)
                .SelectMany(result => result.NodeIds, (a, b) => b)
                .ToArray();

            return results;
        }

        /// <summary>
        /// The array is forwarded as a sequence for a start node and whole relative paths.
        /// </summary>
        public IEnumerable<OpcNodeId> TranslatePaths(OpcNodeId nodeId, params OpcRelativePath[] paths)
        {
            return TranslatePaths(nodeId, paths.AsEnumerable());
        }

        #endregion

        #region Subscribe

        /// <summary>
        /// Subscribe the specified node.
        /// </summary>
        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeTrigger trigger, OpcDataChangeReceivedEventHandler received)
        {
            // Each call builds one subscribe description and creates a separate subscription for
            // it. Calling this twice for the same node gives two subscriptions and two callbacks.
            var node = new OpcSubscribeDataChange(nodeId, attribute, trigger, received);
            return SubscribeNode(node);
        }

        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcEventReceivedEventHandler received)
        {
            // The event overloads differ only in how the node id is given. Each one wraps its
            // arguments in an OpcSubscribeEvent and hands it to the same subscribe path.
            var node = new OpcSubscribeEvent(nodeId, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received)
        {
            // The namespace index qualifies the raw identifier. Overloads without it leave the
            // namespace to OpcSubscribeEvent.
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, Int32 namespaceIndex, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            // The filter is passed through unchanged. Overloads without it leave the choice of
            // filter to OpcSubscribeEvent.
            var node = new OpcSubscribeEvent(nodeId, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, Int32 namespaceIndex, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(byte[] nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Guid nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(Int32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(UInt32 nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(String nodeId, Int32 namespaceIndex, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, namespaceIndex, attribute, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcEventReceivedEventHandler received)
        {
            // These overloads take a ready node id, so no namespace index is needed.
            var node = new OpcSubscribeEvent(nodeId, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, filter, received);
            return SubscribeNode(node);
        }
        /// <summary>
        /// Subscribe the specified event.
        /// </summary>
        public OpcSubscription SubscribeEvent(OpcNodeId nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var node = new OpcSubscribeEvent(nodeId, attribute, filter, received);
            return SubscribeNode(node);
        }

        #endregion
    }
}
