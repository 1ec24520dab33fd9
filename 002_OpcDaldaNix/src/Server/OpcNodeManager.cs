using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a base implementation of a node manager in an OPC Unified Architecture (UA) server.
    /// </summary>
    /// <remarks>
    /// The <see cref="OpcNodeManager"/> implementation does not associate nodes in any way.
    /// The <b>Nodes</b> property of the <see cref="OpcNodeManager"/> instance provides only read-only access to associated nodes of a concrete <see cref="OpcNodeManager"/> implementation, if any.
    /// An <see cref="OpcNodeManager"/> implementation is free to determine the associated node storage, e.g. using a memory cache or a persistency mechanism.
    /// Furhtermore, the nodes of an <see cref="OpcNodeManager"/> implementation are additionally linked in the node manager address space of the UA Server.
    /// </remarks>
    public abstract partial class OpcNodeManager : IOpcNamespaceResolver, IDisposable
    {
        #region Private Fields

        private readonly List<OpcNamespace> namespaceList;
        private OpcNodeIdFactory customNodeIdFactory;
        private OpcNodeManagerProxy internalManager;

        private OpcContext currentContext;

        private OpcNodeAccessEventHandler afterReadHandler;
        private OpcNodeAccessEventHandler afterWriteHandler;
        private OpcNodeAccessEventHandler beforeReadHandler;
        private OpcNodeAccessEventHandler beforeWriteHandler;

        private OpcMonitoredItemEventHandler monitoredItemCreatedHandler;
        private OpcMonitoredItemEventHandler monitoredItemDeletedHandler;
        private OpcMonitoredItemEventHandler monitoredItemModifiedHandler;

        private OpcMonitoredItemsEventHandler monitoredItemsCreatedHandler;
        private OpcMonitoredItemsEventHandler monitoredItemsDeletedHandler;
        private OpcMonitoredItemsEventHandler monitoredItemsModifiedHandler;

        private OpcNamespace currentDefaultNamespace;
        private readonly OpcReadOnlyNamespaceCollection namespaceCollection;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeManager"/> class.
        /// </summary>
        /// <param name="defaultNamespace">
        /// The default <see cref="OpcNamespace"/> of the <see cref="OpcNodeManager"/>.
        /// </param>
        /// <param name="namespaces">
        /// Additional namespaces for the <see cref="OpcNodeManager"/>.
        /// </param>
        protected OpcNodeManager(OpcNamespace defaultNamespace, params OpcNamespace[] namespaces)
            : this()
        {
            ArgumentValidator.IsNotNull(defaultNamespace, nameof(defaultNamespace), false);
            ArgumentValidator.IsNotNull(namespaces, nameof(namespaces), true);

            // Only namespaces that are not yet registered are accepted here, which means an index
            // of zero or below. Real indices are assigned later when the namespaces are resolved
            // against the server.
            if (defaultNamespace.Index > 0)
            {
                throw new ArgumentException(ResourceStrings.GetDefaultMessage());
            }

            if (namespaces.Any(item => item.Index > 0))
            {
                throw new ArgumentException(ResourceStrings.GetDefaultMessage());
            }

            SetDefaultNamespace(defaultNamespace);
            // The default namespace is always added first. ResolveNamespaces depends on this,
            // because it takes element zero as the default again.
            namespaceList.Add(DefaultNamespace);

            for (var i = 0; i < namespaces.Length; i++)
            {
                var opcNamespace = namespaces[i];
                // Duplicates are skipped, including a repeat of the default namespace, so each
                // namespace appears only once in Namespaces.
                if (!namespaceList.Contains(opcNamespace))
                {
                    namespaceList.Add(opcNamespace);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeManager"/> class.
        /// </summary>
        /// <param name="defaultNamespace">
        /// The default <see cref="OpcNamespace"/> of the <see cref="OpcNodeManager"/>.
        /// </param>
        /// <param name="namespaces">
        /// Additional namespaces for the <see cref="OpcNodeManager"/>.
        /// </param>
        protected OpcNodeManager(string defaultNamespace, params string[] namespaces)
            : this()
        {
            ArgumentValidator.IsNotNull(defaultNamespace, nameof(defaultNamespace));

            SetDefaultNamespace(OpcNamespace.Get(defaultNamespace));
            namespaceList.Add(DefaultNamespace);

            for (var i = 0; i < namespaces.Length; i++)
            {
                var value = namespaces[i];
                // Each entry is checked on its own, so a null entry is reported under its own
                // position, for example "namespaces[2]".
                ArgumentValidator.IsNotNull(value, $"namespaces[{i}]");

                var opcNamespace = OpcNamespace.Get(value);
                if (!namespaceList.Contains(opcNamespace))
                {
                    namespaceList.Add(opcNamespace);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeManager"/> class.
        /// </summary>
        /// <param name="defaultNamespaceUri">
        /// The default <see cref="Uri"/> of the <see cref="OpcNodeManager"/>.
        /// </param>
        /// <param name="namespaceUris">
        /// Additional namespace <see cref="Uri"/>s for the <see cref="OpcNodeManager"/>.
        /// </param>
        protected OpcNodeManager(Uri defaultNamespaceUri, params Uri[] namespaceUris)
            : this()
        {
            ArgumentValidator.IsNotNull(defaultNamespaceUri, nameof(defaultNamespaceUri), false);
            ArgumentValidator.IsNotNull(namespaceUris, nameof(namespaceUris), true);

            SetDefaultNamespace(OpcNamespace.Get(defaultNamespaceUri));
            namespaceList.Add(DefaultNamespace);

            for (var i = 0; i < namespaceUris.Length; i++)
            {
                var opcNamespace = OpcNamespace.Get(namespaceUris[i]);
                if (!namespaceList.Contains(opcNamespace))
                {
                    namespaceList.Add(opcNamespace);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeManager"/> class.
        /// </summary>
        private OpcNodeManager()
        {
            // The read-only collection wraps this same list, so later additions and resolved
            // replacements show up through Namespaces without building the wrapper again.
            namespaceList = new List<OpcNamespace>();
            namespaceCollection = new OpcReadOnlyNamespaceCollection(namespaceList);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a node, after it has been read.
        /// </summary>
        /// <remarks>
        /// Be sure to take thread-safety issues into account when performing access to the node.
        /// All access should occur in a lock with the <see cref="SyncRoot"/> object, not via the <see cref="Nodes"/> collection.
        /// The <see cref="Nodes"/> property enumerator is not thread-safe.
        /// Adding and removing nodes to and from the <see cref="Nodes"/> collection is not allowed.
        /// </remarks>
        public event OpcNodeAccessEventHandler AfterRead
        {
            add
            {
                OpcNodeAccessEventHandler original;

                var current = afterReadHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Combine(original, value);

                    // Lock-free subscribe: combine the new handler with the snapshot and publish
                    // it only if the field still holds that snapshot. If another thread changed
                    // the field in between, CompareExchange returns the newer list and the loop
                    // retries on it, so no concurrent add or remove is lost.
                    current = Interlocked.CompareExchange(ref afterReadHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcNodeAccessEventHandler original;

                var current = afterReadHandler;

                do
                {
                    original = current;

                    // Delegate.Remove drops the last matching entry from the invocation list. It
                    // returns the list unchanged if the handler is absent, and null when the last
                    // handler is removed.
                    var updated = (OpcNodeAccessEventHandler)Delegate.Remove(original, value);

                    // Same compare-and-swap retry as in add, so an unsubscribe that races with a
                    // subscribe neither wins over nor drops the other.
                    current = Interlocked.CompareExchange(ref afterReadHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs after a node has been written.
        /// </summary>
        /// <remarks>
        /// Be sure to take thread-safety issues into account when performing access to the node.
        /// All access should occur in a lock with the <see cref="SyncRoot"/> object, not via the <see cref="Nodes"/> collection.
        /// The <see cref="Nodes"/> property enumerator is not thread-safe.
        /// Adding and removing nodes to and from the <see cref="Nodes"/> collection is not allowed.
        /// </remarks>
        public event OpcNodeAccessEventHandler AfterWrite
        {
            add
            {
                OpcNodeAccessEventHandler original;

                var current = afterWriteHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref afterWriteHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcNodeAccessEventHandler original;

                var current = afterWriteHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref afterWriteHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when a node is about to be read.
        /// </summary>
        /// <remarks>
        /// Be sure to take thread-safety issues into account when performing access to the node.
        /// All access should occur in a lock with the <see cref="SyncRoot"/> object, not via the <see cref="Nodes"/> collection.
        /// The <see cref="Nodes"/> property enumerator is not thread-safe.
        /// Adding and removing nodes to and from the <see cref="Nodes"/> collection is not allowed.
        /// </remarks>
        public event OpcNodeAccessEventHandler BeforeRead
        {
            add
            {
                OpcNodeAccessEventHandler original;

                var current = beforeReadHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref beforeReadHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcNodeAccessEventHandler original;

                var current = beforeReadHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref beforeReadHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when a node is about to be written.
        /// </summary>
        public event OpcNodeAccessEventHandler BeforeWrite
        {
            add
            {
                OpcNodeAccessEventHandler original;

                var current = beforeWriteHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref beforeWriteHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcNodeAccessEventHandler original;

                var current = beforeWriteHandler;

                do
                {
                    original = current;

                    var updated = (OpcNodeAccessEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref beforeWriteHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when a monitored item is created on a node.
        /// </summary>
        public event OpcMonitoredItemEventHandler MonitoredItemCreated
        {
            add
            {
                OpcMonitoredItemEventHandler original;

                var current = monitoredItemCreatedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemCreatedHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcMonitoredItemEventHandler original;

                var current = monitoredItemCreatedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemCreatedHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when a monitored item is deleted from a node.
        /// </summary>
        public event OpcMonitoredItemEventHandler MonitoredItemDeleted
        {
            add
            {
                OpcMonitoredItemEventHandler original;

                var current = monitoredItemDeletedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemDeletedHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcMonitoredItemEventHandler original;

                var current = monitoredItemDeletedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemDeletedHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when a parameter of a monitored item is modified on a node.
        /// </summary>
        public event OpcMonitoredItemEventHandler MonitoredItemModified
        {
            add
            {
                OpcMonitoredItemEventHandler original;

                var current = monitoredItemModifiedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemModifiedHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcMonitoredItemEventHandler original;

                var current = monitoredItemModifiedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemModifiedHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when monitored items are created on a node.
        /// </summary>
        public event OpcMonitoredItemsEventHandler MonitoredItemsCreated
        {
            add
            {
                OpcMonitoredItemsEventHandler original;

                var current = monitoredItemsCreatedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemsEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemsCreatedHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcMonitoredItemsEventHandler original;

                var current = monitoredItemsCreatedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemsEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemsCreatedHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when monitored items are deleted from a node.
        /// </summary>
        public event OpcMonitoredItemsEventHandler MonitoredItemsDeleted
        {
            add
            {
                OpcMonitoredItemsEventHandler original;

                var current = monitoredItemsDeletedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemsEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemsDeletedHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcMonitoredItemsEventHandler original;

                var current = monitoredItemsDeletedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemsEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemsDeletedHandler, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs when parameters of monitored items are modified on a node.
        /// </summary>
        public event OpcMonitoredItemsEventHandler MonitoredItemsModified
        {
            add
            {
                OpcMonitoredItemsEventHandler original;

                var current = monitoredItemsModifiedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemsEventHandler)Delegate.Combine(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemsModifiedHandler, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcMonitoredItemsEventHandler original;

                var current = monitoredItemsModifiedHandler;

                do
                {
                    original = current;

                    var updated = (OpcMonitoredItemsEventHandler)Delegate.Remove(original, value);

                    current = Interlocked.CompareExchange(ref monitoredItemsModifiedHandler, updated, original);
                }
                while (current != original);
            }
        }

        #endregion

        #region Public Properties

        #region DefaultNamespace

        /// <summary>
        /// Gets the default namespace of the node manager.
        /// </summary>
        public OpcNamespace DefaultNamespace
        {
            get => currentDefaultNamespace;
        }

        #endregion

        private void SetDefaultNamespace(OpcNamespace value)
        {
            currentDefaultNamespace = value;
        }

        #region DefaultNamespaceIndex

        /// <summary>
        /// Gets the zero-based index of the <see cref="DefaultNamespace"/> of the node manager.
        /// </summary>
        /// <returns>
        /// The zero-based index of the <see cref="DefaultNamespace"/>; otherwise, zero when no <see cref="OpcNamespace"/> instance exists.
        /// </returns>
        public int DefaultNamespaceIndex => DefaultNamespace?.Index ?? default;

        #endregion

        #region DefaultNamespaceUri

        /// <summary>
        /// Gets the URI of the <see cref="DefaultNamespace"/> of the node manager.
        /// </summary>
        public Uri DefaultNamespaceUri => DefaultNamespace?.Uri;

        #endregion

        #region DefaultNamespaceValue

        /// <summary>
        /// Gets the value of the <see cref="DefaultNamespace"/> of the node manager.
        /// </summary>
        public string DefaultNamespaceValue => DefaultNamespace?.Value;

        #endregion

        #region Namespaces

        /// <summary>
        /// Gets a namespaces of the node manager.
        /// </summary>
        public OpcReadOnlyNamespaceCollection Namespaces => namespaceCollection;

        #endregion

        #region Nodes

        /// <summary>
        /// Gets read-only collection of nodes which associated with content of a concrete <see cref="OpcNodeManager"/> implementation.
        /// </summary>
        public OpcReadOnlyNodeCollection Nodes
        {
            get
            {
                // The collection is built lazily on first access after initialization. Before an
                // internal manager exists, or after SetNodeCollection(null), an empty collection
                // is returned instead of null.
                if (nodeCollection == null && internalManager != null && internalManager.PredefinedNodes != null)
                {
                    nodeCollection = new OpcReadOnlyNodeCollection(internalManager.PredefinedNodes);
                }

                return nodeCollection ?? OpcReadOnlyNodeCollection.Empty;
            }
        }

        #endregion

        internal void SetNodeCollection(OpcReadOnlyNodeCollection collection)
        {
            nodeCollection = collection;
        }

        #region NotifierNodes

        /// <summary>
        /// Gets read-only collection of notifier nodes managed by a concrete <see cref="OpcNodeManager"/> implementation.
        /// </summary>
        public OpcReadOnlyNodeCollection NotifierNodes => notifierNodeCollection ?? OpcReadOnlyNodeCollection.Empty;

        #endregion

        internal void SetNotifierNodeCollection(OpcReadOnlyNodeCollection collection)
        {
            notifierNodeCollection = collection;
        }

        #region NodeIdFactory

        /// <summary>
        /// Gets or sets a factory which used to create instances of <see cref="OpcNodeId"/> for <see cref="IOpcNode"/> instances.
        /// </summary>
        protected internal virtual OpcNodeIdFactory NodeIdFactory
        {
            // When no custom factory is set, or it is set to null, the shared OpcNodeId.Factory is
            // used, so the getter never returns null from this base implementation.
            get => customNodeIdFactory ?? OpcNodeId.Factory;
            set => customNodeIdFactory = value;
        }

        #endregion

        /// <summary>
        /// Gets a synchronization object.
        /// </summary>
        protected object SyncRoot => internalManager.Lock;

        #region SystemContext

        /// <summary>
        /// Gets context of a concrete <see cref="OpcNodeManager"/> implementation.
        /// </summary>
        protected internal OpcContext SystemContext => currentContext;

        #endregion

        private void SetSystemContext(OpcContext context)
        {
            currentContext = context;
        }

        #endregion

        #region Internal Methods

        #region GetInternalManager()

        internal OpcNodeManagerProxy GetInternalManager()
        {
            return internalManager;
        }

        #endregion

        /// <summary>
        /// The system context always follows the internal manager: it is cleared with it, and
        /// otherwise it is rebuilt from the manager's context and application.
        /// </summary>
        private void SetInternalManager(OpcNodeManagerProxy value)
        {
            internalManager = value;
            if (internalManager == null)
            {
                SetSystemContext(null);
            }
            else
            {
                SetSystemContext(OpcContext.GetOrCreate(internalManager.SystemContext, internalManager.Owner));
            }
        }

        #endregion

        #region Public Methods

        #region Dispose()

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region ExportNodes()

        /// <summary>
        /// Returns an enumerator that iterates through all exported node sets of the node manager.
        /// </summary>
        /// <returns>
        /// An enumerator that iterates through all exported node sets of the node manager.
        /// </returns>
        public IEnumerable<OpcNodeSet> ExportNodes() => ExportNodes(OpcNodeExportOptions.Default);

        #endregion

        #region ExportNodes(OpcNodeExportOptions)

        /// <summary>
        /// Returns an enumerator that iterates through all nodes of the node manager using the specified <paramref name="options"/> to set conditions of the export.
        /// </summary>
        /// <param name="options">
        /// A collection of flags that define if metadata is included with the nodes.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through all exported node sets the node manager using the specified <paramref name="options"/>.
        /// </returns>
        public IEnumerable<OpcNodeSet> ExportNodes(OpcNodeExportOptions options)
        {
            return new ExportNodesIterator(-2) { owner = this, initialOptions = options };
        }

        #endregion

        #region GetNode(string)

        /// <summary>
        /// Gets an <see cref="IOpcNode"/> with the specified node path.
        /// </summary>
        /// <param name="nodePath">
        /// The path to the node.
        /// </param>
        /// <returns>
        /// An <see cref="IOpcNode"/> with the specified node path; otherwise, <b>null</b>.
        /// </returns>
        public IOpcNode GetNode(string nodePath)
        {
            ArgumentValidator.IsNotNull(nodePath, nameof(nodePath));

            // The search starts from all predefined nodes, not only root nodes, so the first
            // segment can name any predefined node.
            var source = internalManager.PredefinedNodes.Values.AsEnumerable();

            Opc.Ua.NodeState nodeState = null;

            // Path segments are split on "/" with empty entries dropped, so "/A//B/" resolves the
            // same as "A/B".
            var pathSegments = nodePath.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < pathSegments.Length; i++)
            {
                var browseName = pathSegments[i];

                Func<Opc.Ua.NodeState, bool> predicate;
                // A segment with a colon that parses as a qualified name is matched on the browse
                // name including its namespace, for example "2:Temperature". Any other segment is
                // matched on the symbolic name alone.
                if (browseName.Contains(':') && OpcName.TryParse(browseName, out var opcName))
                {
                    predicate = (Opc.Ua.NodeState node) => node.BrowseName == ContainerUnwrapper.ContentOrDefault<Opc.Ua.QualifiedName>(opcName);
                }
                else
                {
                    predicate = (Opc.Ua.NodeState node) => node.SymbolicName == browseName;
                }

                // At each level the first match wins. When several siblings share a name, later
                // ones can never be reached by path.
                nodeState = source.Where(predicate).FirstOrDefault();
                // Stops at the first segment that has no match, leaving nodeState null, so a
                // partly matching path returns the same result as no match.
                if (nodeState == null)
                {
                    break;
                }
                // Children are only fetched when more segments follow. The last segment keeps the
                // matched node itself.
                if (i < pathSegments.Length - 1)
                {
                    source = nodeState.GetChildren();
                }
            }

            return NodeStateBinder.ToOpcNode(nodeState);
        }

        #endregion

        #region GetNode(OpcNodeId)

        /// <summary>
        /// Gets an <see cref="IOpcNode"/> with the specified node identifier.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node to get.
        /// </param>
        /// <returns>
        /// An <see cref="IOpcNode"/> with the specified node identifier; otherwise, <b>null</b>.
        /// </returns>
        public IOpcNode GetNode(OpcNodeId nodeId)
        {
            ArgumentValidator.IsNotNull(nodeId, nameof(nodeId), false);

            EnsureInitialized();

            IOpcNode opcNode = null;

            // The node id is unwrapped to the stack's NodeId and looked up directly among the
            // predefined nodes.
            var content = ContainerLookup.Resolve<IOpcContainer<Opc.Ua.NodeId>>(nodeId)?.Content;
            if (internalManager.PredefinedNodes.TryGetValue(content, out Opc.Ua.NodeState nodeState))
            {
                opcNode = NodeStateBinder.ToOpcNode(nodeState);
            }

            // When no predefined node matches, the lookup falls back to QueryNode, which derived
            // managers can override to supply nodes from their own storage. The base version
            // returns null.
            return opcNode ?? QueryNode(nodeId);
        }

        #endregion

        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace opcNamespace)
        {
            return internalManager?.Resolve(opcNamespace);
        }

        int IOpcNamespaceResolver.ResolveIndex(string value)
        {
            // Returns -1 while the manager is not attached, so an unknown value and an unattached
            // manager give the same answer.
            return internalManager?.ResolveIndex(value) ?? -1;
        }

        string IOpcNamespaceResolver.ResolveValue(int index)
        {
            return internalManager?.ResolveValue(index);
        }

        #region Initialize(IServerInternal, ApplicationConfiguration, IOpcNamespaceResolver)

        internal void RegisterNode(IOpcNode node)
        {
            internalManager?.AssignNamespace(node);
        }

        internal void Initialize(IServerInternal server, ApplicationConfiguration configuration, IOpcNamespaceResolver namespaceResolver)
        {
            // The internal manager is created through an overridable factory, so derived types can
            // supply a specialized manager. The system context is set as a side effect.
            SetInternalManager(CreateInternalManager(server, configuration, namespaceResolver));
        }

        #endregion

        internal void RaiseMonitoredItemCreated(OpcContext context, OpcMonitoredItem monitoredItem, IOpcNode node)
        {
            // Notifications for monitored items without a resolved node are dropped silently. The
            // plural variants pass their arrays through without this check.
            if (node == null)
            {
                return;
            }
            var opcMonitoredItemEventArgs = new OpcMonitoredItemEventArgs(context, monitoredItem, node);
            OnMonitoredItemCreated(opcMonitoredItemEventArgs);
        }

        internal void RaiseMonitoredItemDeleted(OpcContext context, OpcMonitoredItem monitoredItem, IOpcNode node)
        {
            if (node == null)
            {
                return;
            }
            var opcMonitoredItemEventArgs = new OpcMonitoredItemEventArgs(context, monitoredItem, node);
            OnMonitoredItemDeleted(opcMonitoredItemEventArgs);
        }

        internal void RaiseMonitoredItemModified(OpcContext context, OpcMonitoredItem monitoredItem, IOpcNode node)
        {
            if (node == null)
            {
                return;
            }
            var opcMonitoredItemEventArgs = new OpcMonitoredItemEventArgs(context, monitoredItem, node);
            OnMonitoredItemModified(opcMonitoredItemEventArgs);
        }

        internal void RaiseMonitoredItemsCreated(OpcContext context, OpcMonitoredItem[] monitoredItems, IOpcNode[] nodes)
        {
            var opcMonitoredItemsEventArgs = new OpcMonitoredItemsEventArgs(context, monitoredItems, nodes);
            OnMonitoredItemsCreated(opcMonitoredItemsEventArgs);
        }

        internal void RaiseMonitoredItemsDeleted(OpcContext context, OpcMonitoredItem[] monitoredItems, IOpcNode[] nodes)
        {
            var opcMonitoredItemsEventArgs = new OpcMonitoredItemsEventArgs(context, monitoredItems, nodes);
            OnMonitoredItemsDeleted(opcMonitoredItemsEventArgs);
        }

        internal void RaiseMonitoredItemsModified(OpcContext context, OpcMonitoredItem[] monitoredItems, IOpcNode[] nodes)
        {
            var opcMonitoredItemsEventArgs = new OpcMonitoredItemsEventArgs(context, monitoredItems, nodes);
            OnMonitoredItemsModified(opcMonitoredItemsEventArgs);
        }

        #region ResolveNamespaces(IOpcNamespaceResolver)

        /// <summary>
        /// Each namespace is replaced by the resolver's registered instance, which carries the
        /// server-assigned index. Entries the resolver cannot resolve (null) are kept as they were.
        /// </summary>
        internal void ResolveNamespaces(IOpcNamespaceResolver resolver)
        {
            for (var i = 0; i < namespaceList.Count; i++)
            {
                var opcNamespace = resolver.Resolve(namespaceList[i]);
                if (opcNamespace != null)
                {
                    namespaceList[i] = opcNamespace;
                }
            }

            // The default is set again from element zero, so it points to the resolved instance.
            // If the list were reordered, the default would change with it.
            SetDefaultNamespace(namespaceList.FirstOrDefault());
        }

        #endregion

        #region AddNode()

        /// <summary>
        /// Adds a node to the node manager.
        /// </summary>
        /// <param name="node">
        /// The node to add to the node manager.
        /// </param>
        protected void AddNode(IOpcNode node)
        {
            EnsureInitialized();

            AddNode(SystemContext, node);
        }

        #endregion

        #region AddNode(IOpcNode, IEnumerable<IOpcNodeReferenceAware>)

        /// <summary>
        /// Adds a node to the node manager using the specified node references.
        /// </summary>
        /// <param name="node">
        /// The node which added to the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="IOpcNodeReferenceAware"/> instances used as references of the added <see cref="IOpcNode"/>.
        /// </param>
        protected void AddNode(IOpcNode node, IEnumerable<IOpcNodeReferenceAware> references)
        {
            EnsureInitialized();

            AddNode(SystemContext, node, references);
        }

        #endregion

        #region AddNode(IOpcNode, IOpcNodeReferenceAware[])

        /// <summary>
        /// Adds a node to the node manager using the specified node references.
        /// </summary>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="IOpcNodeReferenceAware"/> instances used as references of the added <see cref="IOpcNode"/>.
        /// </param>
        protected void AddNode(IOpcNode node, params IOpcNodeReferenceAware[] references)
        {
            EnsureInitialized();

            AddNode(SystemContext, node, references);
        }

        #endregion

        #region AddNode(IOpcNode, OpcNodeReferenceCollection)

        /// <summary>
        /// Adds a node added to the node manager using the specified node references.
        /// </summary>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="OpcNodeReference"/> instances used as references of the added <see cref="IOpcNode"/>.
        /// </param>
        protected void AddNode(IOpcNode node, OpcNodeReferenceCollection references)
        {
            EnsureInitialized();

            AddNode(SystemContext, node, references);
        }

        #endregion

        #region AddNode(OpcContext, IOpcNode)

        /// <summary>
        /// Adds a node to the node manager.
        /// </summary>
        /// <param name="context">
        /// The context used to add the node to the node manager.
        /// </param>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        protected internal void AddNode(OpcContext context, IOpcNode node) => AddNode(context, node, Array.Empty<IOpcNodeReferenceAware>());

        #endregion

        #region AddNode(OpcContext, IOpcNode, IEnumerable<IOpcNodeReferenceAware>)

        /// <summary>
        /// Adds a node to the node manager using the specified context and node references.
        /// </summary>
        /// <param name="context">
        /// The context used to add the node to the node manager.
        /// </param>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="IOpcNodeReferenceAware"/> instances used as references of the added <see cref="IOpcNode"/>.
        /// </param>
        protected virtual void AddNode(OpcContext context, IOpcNode node, IEnumerable<IOpcNodeReferenceAware> references)
        {
            // The references and the node are captured in a context object so that the reference
            // map is built later, when the internal manager asks for it, not at the time of this
            // call.
            var referenceContext = new NodeReferenceContext();
            referenceContext.References = references;
            referenceContext.Node = node;

            ArgumentValidator.IsNotNull(context, nameof(context), false);
            ArgumentValidator.IsNotNull(referenceContext.Node, nameof(node), false);
            ArgumentValidator.IsNotNull(referenceContext.References, nameof(references), false);

            EnsureInitialized();

            // The map provider is a deferred callback. Validation above therefore catches null
            // inputs before the internal manager ever calls BuildReferenceMap.
            var referenceMapProvider = new OpcNodeReference.ReferenceMapProvider(referenceContext.BuildReferenceMap);
            internalManager.AddNode(context, referenceContext.Node, referenceMapProvider);
        }

        #endregion

        #region AddNode(OpcContext, IOpcNode, IOpcNodeReferenceAware[])

        /// <summary>
        /// Adds a node to the node manager using the specified context and node references.
        /// </summary>
        /// <param name="context">
        /// The context used to add the node the node manager.
        /// </param>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="IOpcNodeReferenceAware"/> instances used as references of the added <see cref="IOpcNode"/>.
        /// </param>
        protected void AddNode(OpcContext context, IOpcNode node, params IOpcNodeReferenceAware[] references)
        {
            // The array is cast explicitly so that this call binds to the IEnumerable overload and
            // does not recurse into itself.
            AddNode(context, node, (IEnumerable<IOpcNodeReferenceAware>)references);
        }

        #endregion

        #region AddNode(OpcContext, IOpcNode, OpcNodeReferenceCollection)

        /// <summary>
        /// Adds a node to the node manager using the specified context and node references.
        /// </summary>
        /// <param name="context">
        /// The context used to add the node to the node manager.
        /// </param>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="OpcNodeReference"/> instances used as references of the added <see cref="IOpcNode"/>.
        /// </param>
        protected virtual void AddNode(OpcContext context, IOpcNode node, OpcNodeReferenceCollection references)
        {
            ArgumentValidator.IsNotNull(context, nameof(context), false);
            ArgumentValidator.IsNotNull(node, nameof(node), false);
            ArgumentValidator.IsNotNull(references, nameof(references), false);

            EnsureInitialized();

            // Unlike the IEnumerable overload, the reference map here comes straight from the
            // collection's own export.
            internalManager.AddNode(context, node, new OpcNodeReference.ReferenceMapProvider(references.ExportReferences));
        }

        #endregion

        #region AddNotifierNode(IOpcNode)

        /// <summary>
        /// Adds the specified node as a notifier node to the node manager allowing events to propagate through the user interface of an application.
        /// </summary>
        /// <param name="node">
        /// The node added to the node manager.
        /// </param>
        protected void AddNotifierNode(IOpcNode node)
        {
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            EnsureInitialized();

            internalManager.AddNotifierNode(node);
        }

        #endregion

        #region Browse()

        /// <summary>
        /// Gets the child nodes referenced by a node.
        /// </summary>
        /// <param name="context">
        /// The context of the browse operation.
        /// </param>
        /// <param name="browsePoint">
        /// Returns a continuation point for a next call of the Browse() method.
        /// </param>
        /// <param name="references">
        /// An array of node descriptors for the targets of all the references meeting the browse filter criteria.
        /// </param>
        protected internal virtual OpcBrowsePoint Browse(OpcContext context, OpcBrowsePoint browsePoint, OpcReferenceDescriptionCollection references)
        {
            // The operation context is looked for first on the unwrapped context itself, and then
            // on the SystemContext that carries it. It stays null if neither holds one.
            var operationContext = ContainerUnwrapper.ContentOrDefault<ISystemContext>(context) as Opc.Ua.Server.OperationContext;
            if (operationContext == null && ContainerUnwrapper.ContentOrDefault<ISystemContext>(context) is Opc.Ua.SystemContext systemContext)
            {
                operationContext = systemContext.OperationContext as Opc.Ua.Server.OperationContext;
            }

            ContinuationPoint continuationPoint = null;
            if (browsePoint != null)
            {
                continuationPoint = ContainerUnwrapper.ContentOrDefault<ContinuationPoint>(browsePoint);
            }

            var referenceDescriptions = new List<ReferenceDescription>();
            foreach (var reference in references)
            {
                referenceDescriptions.Add(ContainerUnwrapper.ContentOrDefault<ReferenceDescription>(reference));
            }

            // The continuation point is passed by reference. The internal manager sets it to null
            // when browsing is complete, and otherwise to the point from which a later call
            // continues.
            internalManager.BrowseCore(operationContext, ref continuationPoint, referenceDescriptions);
            if (continuationPoint == null)
            {
                browsePoint = null;
            }
            else
            {
                browsePoint = new OpcBrowsePoint(continuationPoint);
            }

            // The caller's collection is refilled in place with the browse results, so the
            // references passed in act both as input and as output.
            references.Clear();
            foreach (var referenceDescription in referenceDescriptions)
            {
                references.Add(new OpcReferenceDescription(referenceDescription));
            }

            return browsePoint;
        }

        #endregion

        #region CreateNodes()

        /// <summary>
        /// Creates a collection of nodes from the specified <see cref="OpcNodeReferenceCollection"/>.
        /// </summary>
        /// <param name="references">
        /// A collection of <see cref="OpcNodeReference"/> instances used to create the nodes.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the nodes created from the references.
        /// </returns>
        protected internal virtual IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            return new CreateNodesIterator(-2);
        }

        #endregion

        #region DeleteNodes()

        /// <summary>
        /// Implements the removal of nodes in a concrete <see cref="OpcNodeManager"/> implementation.
        /// </summary>
        protected internal virtual void DeleteNodes()
        {
        }

        #endregion

        #region Dispose(bool)

        /// <summary>
        /// Releases the resources used by this <see cref="OpcNodeManager"/> object.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.
        /// </param>
        protected internal virtual void Dispose(bool disposing)
        {
        }

        #endregion

        #region ImplementNode(IOpcNode node)

        /// <summary>
        /// Adds a node to the node manager address space so that it is visible by using browse services.
        /// </summary>
        /// <param name="node">
        /// The node implemented by the node manager.
        /// </param>
        protected internal virtual void ImplementNode(IOpcNode node)
        {
            internalManager.ImplementNode(node);
        }

        #endregion

        #region ImportNodes()

        /// <summary>
        /// Returns an enumerator that iterates through the node sets imported by the node manager.
        /// </summary>
        /// <returns>
        /// An enumerator that iterates through the node sets imported by the node manager.
        /// </returns>
        protected internal virtual IEnumerable<OpcNodeSet> ImportNodes()
        {
            return new EmptyNodeSetEnumerator(-2);
        }

        #endregion

        #region IsNodeAccessible(OpcContext, OpcNodeId, IOpcNodeInfo)

        /// <summary>
        /// Determines whether the specified node is accessible in the specified view.
        /// </summary>
        /// <param name="context">
        /// The context for the access.
        /// </param>
        /// <param name="viewId">
        /// The current view.
        /// </param>
        /// <param name="node">
        /// An <see cref="IOpcNodeInfo"/> instance to test access to.
        /// </param>
        /// <returns>
        /// <b>true</b> if the node is accessible; otherwise, <b>false</b>.
        /// </returns>
        protected internal virtual bool IsNodeAccessible(OpcContext context, OpcNodeId viewId, IOpcNodeInfo node)
        {
            ArgumentValidator.IsNotNull(context, nameof(context), false);
            ArgumentValidator.IsNotNull(viewId, nameof(viewId), false);
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            var variableNode = node as OpcVariableNode;

            // Non-variable nodes are always accessible. A variable is hidden only when both its
            // access level and its user access level are zero.
            return variableNode == null || (variableNode.AccessLevel | variableNode.UserAccessLevel) != 0;
        }

        #endregion

        #region OnAfterRead(OpcNodeAccessEventArgs)

        /// <summary>
        /// Raises the <see cref="AfterRead"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnAfterRead(OpcNodeAccessEventArgs e)
        {
            // The handler field is read once into the null-conditional call, so a handler list
            // that becomes null while this runs is never invoked.
            afterReadHandler?.Invoke(this, e);
        }

        #endregion

        #region OnAfterWrite(OpcNodeAccessEventArgs)

        /// <summary>
        /// Raises the <see cref="AfterWrite"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnAfterWrite(OpcNodeAccessEventArgs e)
        {
            afterWriteHandler?.Invoke(this, e);
        }

        #endregion

        #region OnBeforeRead(OpcNodeAccessEventArgs)

        /// <summary>
        /// Raises the <see cref="BeforeRead"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnBeforeRead(OpcNodeAccessEventArgs e)
        {
            beforeReadHandler?.Invoke(this, e);
        }

        #endregion

        #region OnBeforeWrite(OpcNodeAccessEventArgs)

        /// <summary>
        /// Raises the <see cref="BeforeWrite"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnBeforeWrite(OpcNodeAccessEventArgs e)
        {
            beforeWriteHandler?.Invoke(this, e);
        }

        #endregion

        #region OnMonitoredItemCreated(OpcMonitoredItemEventArgs)

        /// <summary>
        /// Raises the <see cref="MonitoredItemCreated"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnMonitoredItemCreated(OpcMonitoredItemEventArgs e)
        {
            monitoredItemCreatedHandler?.Invoke(this, e);
        }

        #endregion

        #region OnMonitoredItemDeleted(OpcMonitoredItemEventArgs)

        /// <summary>
        /// Raises the <see cref="MonitoredItemDeleted"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnMonitoredItemDeleted(OpcMonitoredItemEventArgs e)
        {
            monitoredItemDeletedHandler?.Invoke(this, e);
        }

        #endregion

        #region OnMonitoredItemModified(OpcMonitoredItemEventArgs)

        /// <summary>
        /// Raises the <see cref="MonitoredItemModified"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnMonitoredItemModified(OpcMonitoredItemEventArgs e)
        {
            monitoredItemModifiedHandler?.Invoke(this, e);
        }

        #endregion

        #region OnMonitoredItemsCreated(OpcMonitoredItemsEventArgs)

        /// <summary>
        /// Raises the <see cref="MonitoredItemsCreated"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnMonitoredItemsCreated(OpcMonitoredItemsEventArgs e)
        {
            monitoredItemsCreatedHandler?.Invoke(this, e);
        }

        #endregion

        #region OnMonitoredItemsDeleted(OpcMonitoredItemsEventArgs)

        /// <summary>
        /// Raises the <see cref="MonitoredItemsDeleted"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnMonitoredItemsDeleted(OpcMonitoredItemsEventArgs e)
        {
            monitoredItemsDeletedHandler?.Invoke(this, e);
        }

        #endregion

        #region OnMonitoredItemsModified(OpcMonitoredItemsEventArgs)

        /// <summary>
        /// Raises the <see cref="MonitoredItemsModified"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnMonitoredItemsModified(OpcMonitoredItemsEventArgs e)
        {
            monitoredItemsModifiedHandler?.Invoke(this, e);
        }

        #endregion

        #region QueryNode(OpcNodeId)

        /// <summary>
        /// Gets an <see cref="IOpcNode"/> with the specified node identifier.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node to get.
        /// </param>
        /// <returns>
        /// An <see cref="IOpcNode"/> with the specified node identifier; otherwise, <b>null</b>.
        /// </returns>
        protected internal virtual IOpcNode QueryNode(OpcNodeId nodeId)
        {
            return null;
        }

        #endregion

        #region Read()

        /// <summary>
        /// Reads the attributes of the nodes in the token collection.
        /// </summary>
        /// <param name="context">
        /// The context for the operation.
        /// </param>
        /// <param name="tokens">
        /// A collection of node tokens to read.
        /// </param>
        protected internal virtual void Read(OpcContext context, OpcNodeAccessTokenCollection tokens)
        {
            var serverInternal = internalManager.Server.ResourceManager;

            // BeforeRead is raised once for the whole batch, before any attribute is read, so
            // handlers can still prepare or adjust the node values.
            OnBeforeRead(new OpcNodeAccessEventArgs(context, tokens));
            // The finally block makes sure AfterRead is raised even when a token's read throws, so
            // Before and After always come in pairs.
            try
            {
                var systemContext = ContainerUnwrapper.ContentOrDefault<ISystemContext>(context);

                for (var i = 0; i < tokens.Count; i++)
                {
                    var memo = tokens[i];

                    var serverNodeHandle = memo.Handle;

                    // Each node is locked on its own state object for just one attribute read, so
                    // a concurrent write to the same node cannot interleave with it. Locks are
                    // never held across tokens.
                    lock (serverNodeHandle.Node)
                    {
                        var dataValue = ContainerUnwrapper.ContentOrDefault<DataValue>(memo.Value);

                        // The read fills the DataValue held by the token in place. The token's
                        // Value therefore carries the result back without being reassigned.
                        var statusCode = serverNodeHandle.Node.ReadAttribute(systemContext, (uint)memo.Attribute, memo.IndexRange, ContainerUnwrapper.ContentOrDefault<QualifiedName>(memo.Encoding), dataValue);
                        // Only good localized text is translated, into the caller's preferred
                        // locales. Bad results and other value types pass through as they are.
                        if (ServiceResult.IsGood(statusCode) && dataValue.Value is LocalizedText localizedText)
                        {
                            var source = serverInternal.Translate(context.PreferredLocales, localizedText);
                            dataValue.Value = source;
                        }

                        // The status code is also translated per locale, so every token gets a
                        // result whether or not the read succeeded.
                        memo.Result = (OpcResult)serverInternal.Translate(systemContext.PreferredLocales, statusCode);
                    }
                }
            }
            finally
            {
                OnAfterRead(new OpcNodeAccessEventArgs(context, tokens));
            }
        }

        #endregion

        #region RemoveNode(IOpcNode)

        /// <summary>
        /// Removes the specified node from the node manager.
        /// </summary>
        /// <param name="node">
        /// The node to remove from the node manager.
        /// </param>
        protected void RemoveNode(IOpcNode node)
        {
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            EnsureInitialized();

            // Delegates with an empty local reference collection, so only the node itself is
            // removed.
            RemoveNode(SystemContext, node);
        }

        #endregion

        #region RemoveNode(IOpcNode, OpcLocalReferenceCollection)

        /// <summary>
        /// Removes the specified node and references from the node manager.
        /// </summary>
        /// <param name="node">
        /// The node to remove from the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="IOpcNodeReferenceAware"/> instances to remove from the node manager.
        /// </param>
        protected void RemoveNode(IOpcNode node, OpcLocalReferenceCollection references)
        {
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            EnsureInitialized();

            RemoveNode(SystemContext, node, references);
        }

        #endregion

        #region RemoveNode(OpcContext, IOpcNode)

        /// <summary>
        /// Removes the specified node from the node manager.
        /// </summary>
        /// <param name="context">
        /// The context used to remove the node from the node manager.
        /// </param>
        /// <param name="node">
        /// The node to remove from the node manager.
        /// </param>
        protected void RemoveNode(OpcContext context, IOpcNode node) => RemoveNode(context, node, new OpcLocalReferenceCollection());

        #endregion

        #region RemoveNode(OpcContext, IOpcNode, OpcLocalReferenceCollection)

        /// <summary>
        /// Removes the specified node and references from the node manager.
        /// </summary>
        /// <param name="context">
        /// The context used to remove the node and references from the node manager.
        /// </param>
        /// <param name="node">
        /// The node to remove from the node manager.
        /// </param>
        /// <param name="references">
        /// A collection of <see cref="OpcLocalReference"/> instances to remove from the node manager.
        /// </param>
        protected internal virtual void RemoveNode(OpcContext context, IOpcNode node, OpcLocalReferenceCollection references)
        {
            ArgumentValidator.IsNotNull(context, nameof(context), false);
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            EnsureInitialized();

            internalManager.RemoveNode(context, node, references);
        }

        #endregion

        #region RemoveNotifierNode(IOpcNode)

        /// <summary>
        /// Removes the specified notifier node from the node manager.
        /// </summary>
        /// <param name="node">
        /// The notifier node to remove from the node manager.
        /// </param>
        protected void RemoveNotifierNode(IOpcNode node)
        {
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            EnsureInitialized();

            internalManager.RemoveNotifierNode(node);
        }

        #endregion

        #region ReplaceNode(IOpcNode)

        /// <summary>
        /// Removes the specified node using the underlying node and replace it with the <see cref="IOpcNode"/> instance.
        /// </summary>
        /// <param name="node">
        /// The node to remove from the node manager.
        /// </param>
        protected void ReplaceNode(IOpcNode node)
        {
            ArgumentValidator.IsNotNull(node, nameof(node), false);

            EnsureInitialized();

            internalManager.ReplaceNode(node);
        }

        #endregion

        #region RetrieveNodeHistoryProvider(IOpcNode)

        /// <summary>
        /// Gets the <see cref="IOpcNodeHistoryProvider"/> instance of the specified node.
        /// </summary>
        /// <param name="node">
        /// The node to retrieve the <see cref="IOpcNodeHistoryProvider"/> instance for.
        /// </param>
        /// <returns>
        /// The <see cref="IOpcNodeHistoryProvider"/> instance of the node. This can be <b>null</b> if the nodes does not implement the <see cref="IOpcNodeHistoryProvider"/> interface.
        /// </returns>
        protected virtual IOpcNodeHistoryProvider RetrieveNodeHistoryProvider(IOpcNode node)
        {
            // The default resolves history support from the node itself. Override this to serve
            // history for nodes from a separate store.
            return node as IOpcNodeHistoryProvider;
        }

        #endregion

        #region Write()

        /// <summary>
        /// Writes the attributes of the nodes in the token collection.
        /// </summary>
        /// <param name="context">
        /// The context for the operation.
        /// </param>
        /// <param name="tokens">
        /// A collection of node tokens to write.
        /// </param>
        protected internal virtual void Write(OpcContext context, OpcNodeAccessTokenCollection tokens)
        {
            // Raised before any token is applied. The paired AfterWrite in the finally block runs
            // even if a write throws part-way.
            OnBeforeWrite(new OpcNodeAccessEventArgs(context, tokens));
            try
            {
                var systemContext = ContainerUnwrapper.ContentOrDefault<ISystemContext>(context);

                for (var i = 0; i < tokens.Count; i++)
                {
                    var memo = tokens[i];

                    var serverNodeHandle = memo.Handle;

                    // The property's current value is captured before the write, so the change
                    // report below can pass both the old and the new value.
                    object writeValue = null;
                    var propertyState = serverNodeHandle.Node as PropertyState;
                    if (propertyState != null)
                    {
                        // ExtensionObject wrappers are unpacked so that the old and new values are
                        // compared by their bodies rather than by their wrappers.
                        if (propertyState.Value is ExtensionObject extensionObject)
                        {
                            writeValue = extensionObject.Body;
                        }
                        else
                        {
                            writeValue = propertyState.Value;
                        }
                    }


                    // The write alone is done under the node lock. Change reporting and clearing
                    // the change masks run outside it.
                    lock (serverNodeHandle.Node)
                    {
                        memo.Result = (OpcResult)serverNodeHandle.Node.WriteAttribute(systemContext, (uint)memo.Attribute, memo.IndexRange, ((IOpcContainer<DataValue>)memo.Value).Content);
                    }

                    // Only property nodes produce a property-change report. Other node kinds just
                    // have their change masks cleared.
                    if (propertyState != null)
                    {
                        var value = memo.Value.Value;
                        if (value is ExtensionObject extensionValue)
                        {
                            value = extensionValue.Body;
                        }

                        internalManager.CheckIfSemanticsHaveChanged(systemContext, propertyState, writeValue, value);
                    }

                    // Change masks are cleared after every token, whatever the write result, so
                    // the next write starts with no pending change flags.
                    serverNodeHandle.Node.ClearChangeMasks(systemContext, false);
                }
            }
            finally
            {
                OnAfterWrite(new OpcNodeAccessEventArgs(context, tokens));
            }
        }

        #endregion

        #region Private Methods

        #region CreateInternalManager(IServerInternal, ApplicationConfiguration, IOpcNamespaceResolver)

        private protected virtual OpcNodeManagerProxy CreateInternalManager(IServerInternal server, ApplicationConfiguration configuration, IOpcNamespaceResolver namespaceResolver)
        {
            return new OpcNodeManagerProxy(this, server, configuration, namespaceResolver);
        }

        #endregion

        #region EnsureInitialized()

        /// <summary>
        /// Ensures that the node manager is attached to a server manager.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The node manager is currently not attached to a server manager instance.
        /// </exception>
        private void EnsureInitialized()
        {
            if (internalManager == null)
            {
                throw new InvalidOperationException("The node manager is currently not attached to a server manager instance.");
            }
        }

        #endregion

        #endregion

        #region History and Events

        #region CreateHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values)
        /// <summary>
        /// Creates a historical state for the node using the specified <see cref="OpcHistoryModificationInfo"/> and values.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="modificationInfo">
        /// The modification type that resulted in the history update. Some node managers can store historical events differently depending on the modification type.
        /// </param>
        /// <param name="values">
        /// An enumerator that iterates through the collection of values to write.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of status codes for each value in <paramref name="values"/>.
        /// </returns>
        protected internal virtual OpcStatusCollection CreateHistory(
            IOpcNode node,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                // Without a provider, the result holds one BadHistoryOperationUnsupported status
                // per value, so a request for 3 values gets back 3 statuses that line up with the
                // input.
                return new OpcStatusCollection(Enumerable.Repeat(new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported), values.Count));
            }

            return nodeHistoryProvider.CreateHistory(this.SystemContext, modificationInfo, values);
        }
        #endregion

        #region DeleteHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, IEnumerable<DateTime> times) 
        /// <summary>
        /// Deletes a historical state for the node at the specified times.
        /// </summary>
        /// <param name="node">
        /// An <see cref="IOpcNode"/> instance to delete.
        /// </param>
        /// <param name="modificationInfo">
        /// The modification type that resulted in the history update. Some node managers can store historical events differently depending on the modification type.
        /// </param>
        /// <param name="times">
        /// The timestamps of the entries to delete.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of status codes indicating the results of each delete operation.
        /// </returns>
        protected internal virtual OpcStatusCollection DeleteHistory(
            IOpcNode node,
            OpcHistoryModificationInfo modificationInfo,
            IEnumerable<DateTime> times)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                // Count() enumerates the times once just to size the result. Lazy sequences are
                // evaluated here.
                return new OpcStatusCollection(Enumerable.Repeat(new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported), times.Count()));
            }

            return nodeHistoryProvider.DeleteHistory(this.SystemContext, modificationInfo, times);
        }
        #endregion

        #region DeleteHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values)
        /// <summary>
        /// Deletes a historical state for the node using the specified <see cref="OpcHistoryModificationInfo"/> and values.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="modificationInfo">
        /// The modification type that resulted in the history update. Some node managers can store historical events differently depending on the modification type.
        /// </param>
        /// <param name="values">
        /// An enumerator that iterates through the collection of values to delete.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of status codes for each value in <paramref name="values"/>.
        /// </returns>
        protected internal virtual OpcStatusCollection DeleteHistory(
            IOpcNode node,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                return new OpcStatusCollection(Enumerable.Repeat(new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported), values.Count));
            }

            return nodeHistoryProvider.DeleteHistory(this.SystemContext, modificationInfo, values);
        }
        #endregion

        #region DeleteHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, DateTime? startTime, DateTime? endTime, OpcDeleteHistoryOptions options)
        /// <summary>
        /// Deletes a historical state for the node using the specified <see cref="OpcHistoryModificationInfo"/> and parameters.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="modificationInfo">
        /// The modification type that resulted in the history update. Some node managers can store historical events differently depending on the modification type.
        /// </param>
        /// <param name="startTime">
        /// The DateTime at which the query is to start.
        /// If not specified, DateTime.MinValue is used.
        /// </param>
        /// <param name="endTime">
        /// The DateTime at which the query is to end. If not specified, DateTime.MaxValue is used.
        /// </param>
        /// <param name="options">
        /// Additional options for the operation.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of status codes indicating the results of each delete operation.
        /// </returns>
        protected internal virtual OpcStatusCollection DeleteHistory(
            IOpcNode node,
            OpcHistoryModificationInfo modificationInfo,
            DateTime? startTime,
            DateTime? endTime,
            OpcDeleteHistoryOptions options)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                // A range delete has no per-item inputs, so it reports a single unsupported
                // status.
                return new OpcStatusCollection(Enumerable.Repeat(new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported), 1));
            }

            return nodeHistoryProvider.DeleteHistory(this.SystemContext, modificationInfo, startTime, endTime, options);
        }
        #endregion

        #region ReadHistory(IOpcNode node, DateTime? startTime, DateTime? endTime, OpcReadHistoryOptions options)
        /// <summary>
        /// Returns an enumerator that iterates through the collection of values of the node using the specified parameters.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="startTime">
        /// The DateTime at which the query is to start.
        /// If not specified, DateTime.MinValue is used.
        /// </param>
        /// <param name="endTime">
        /// The DateTime at which the query is to end. If not specified, DateTime.MaxValue is used.
        /// </param>
        /// <param name="options">
        /// Additional options for the operation.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of the node values.
        /// </returns>
        protected internal virtual IEnumerable<OpcHistoryValue> ReadHistory(
            IOpcNode node,
            DateTime? startTime,
            DateTime? endTime,
            OpcReadHistoryOptions options)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                // Read requests return null, not an empty sequence, when the node has no history
                // provider. Callers must tell the two apart.
                return null;
            }

            return nodeHistoryProvider.ReadHistory(this.SystemContext, startTime, endTime, options);
        }
        #endregion

        #region ReplaceHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values)
        /// <summary>
        /// Replaces a historical state for the node using the specified <see cref="OpcHistoryModificationInfo"/> and values.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="modificationInfo">
        /// The modification type that resulted in the history update. Some node managers can store historical events differently depending on the modification type.
        /// </param>
        /// <param name="values">
        /// An enumerator that iterates through the collection of values to write.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of status codes indicating the results of each replace operation.
        /// </returns>
        protected internal virtual OpcStatusCollection ReplaceHistory(
            IOpcNode node,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                return new OpcStatusCollection(Enumerable.Repeat(new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported), values.Count));
            }

            return nodeHistoryProvider.ReplaceHistory(this.SystemContext, modificationInfo, values);
        }
        #endregion

        #region UpdateHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values)
        /// <summary>
        /// Updates a historical state for the node using the specified <see cref="OpcHistoryModificationInfo"/> and values.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="modificationInfo">
        /// The modification type that resulted in the history update. Some node managers can store historical events differently depending on the modification type.
        /// </param>
        /// <param name="values">
        /// An enumerator that iterates through the collection of values to write.
        /// </param>
        /// <returns>
        /// An enumerator that iterates through the collection of status codes indicating the results of each update operation.
        /// </returns>
        protected internal virtual OpcStatusCollection UpdateHistory(
            IOpcNode node,
            OpcHistoryModificationInfo modificationInfo,
            OpcValueCollection values)
        {
            var nodeHistoryProvider = RetrieveNodeHistoryProvider(node);
            if (nodeHistoryProvider == null)
            {
                return new OpcStatusCollection(Enumerable.Repeat(new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported), values.Count));
            }

            return nodeHistoryProvider.UpdateHistory(this.SystemContext, modificationInfo, values);
        }
        #endregion

        /// <summary>
        /// Reports the event node to the server's event subscribers. Pending changes are applied
        /// first, so the reported snapshot holds the current field values.
        /// </summary>
        public void ReportEvent(OpcEventNode eventNode)
        {
            ArgumentValidator.IsNotNull(eventNode, nameof(eventNode), false);

            EnsureInitialized();

            eventNode.ApplyChanges(this.SystemContext, true);

            var monitoredItemCreateRequest = eventNode.CreateEvent(this.SystemContext);
            // Only snapshot-backed events can be forwarded. Any other data store ends the call
            // quietly without reporting anything.
            if (!(monitoredItemCreateRequest.DataStore is OpcInstanceNodeSnapshot))
            {
                return;
            }

            var serverInternal = this.internalManager.InternalData;
            try
            {
                serverInternal.ReportEvent(((IOpcContainer<InstanceStateSnapshot>)monitoredItemCreateRequest.DataStore).Content);
            }
            catch (ServiceResultException ex)
            {
                // Stack service errors are wrapped as OpcException with their status preserved. An
                // OpcException is rethrown unchanged, and anything else becomes a generic Bad
                // status.
                throw new OpcException(this.SystemContext, ex);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new OpcException(this.SystemContext, OpcStatusCode.Bad, ex);
            }
        }

        #region ReportEvent(OpcEventSeverity severity, OpcText message)
        /// <summary>
        /// Reports the specified event using the event severity and event message.
        /// </summary>
        /// <param name="severity">
        /// The event severity to report.
        /// </param>
        /// <param name="message">
        /// The event message to report.
        /// </param>
        public void ReportEvent(OpcEventSeverity severity, OpcText message)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            EnsureInitialized();

            // A fresh event node is created for each call, so concurrent reports do not share
            // severity or message state.
            var opcEventNode = OpcServer.CreateEventNode(this.SystemContext);
            opcEventNode.Severity = severity;
            opcEventNode.Message = message;

            ReportEvent(opcEventNode);
        }
        #endregion

        #region ReportEvent(OpcEventSeverity severity, OpcText message, params object[] arguments)
        /// <summary>
        /// Reports the specified event using the event severity and a formatted event message.
        /// </summary>
        /// <param name="severity">
        /// The event severity to report.
        /// </param>
        /// <param name="message">
        /// The formatted event message to report using the specified <paramref name="arguments"/>.
        /// </param>
        /// <param name="arguments">
        /// The arguments used to format the message.
        /// </param>
        public void ReportEvent(OpcEventSeverity severity, OpcText message, params object[] arguments)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            EnsureInitialized();

            // The message is formatted before it is delegated, so the reported text already
            // contains the arguments.
            ReportEvent(severity, message.Format(arguments));
        }
        #endregion

        #region ReportEvent(OpcNodeId sourceNodeId, string sourceName, OpcEventSeverity severity, OpcText message)
        /// <summary>
        /// Reports the specified event using the supplied source, event severity, and event message.
        /// </summary>
        /// <param name="sourceNodeId">
        /// The <see cref="OpcNodeId"/> which identifies the event.
        /// </param>
        /// <param name="sourceName">
        /// The source name to associate with the event.
        /// </param>
        /// <param name="severity">
        /// The event severity to report.
        /// </param>
        /// <param name="message">
        /// The event message to report.
        /// </param>
        public void ReportEvent(OpcNodeId sourceNodeId, string sourceName, OpcEventSeverity severity, OpcText message)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            EnsureInitialized();

            var opcEventNode = OpcServer.CreateEventNode(this.SystemContext);
            opcEventNode.SourceNodeId = sourceNodeId;
            opcEventNode.SourceName = sourceName;
            opcEventNode.Severity = severity;
            opcEventNode.Message = message;

            this.ReportEvent(opcEventNode);
        }
        #endregion

        #region ReportEvent(OpcNodeId sourceNodeId, string sourceName, OpcEventSeverity severity, OpcText message, params object[] arguments)
        /// <summary>
        /// Reports the specified event using the supplied source, event severity, and a formatted event message.
        /// </summary>
        /// <param name="sourceNodeId">
        /// The <see cref="OpcNodeId"/> which identifies the event.
        /// </param>
        /// <param name="sourceName">
        /// The source name to associate with the event.
        /// </param>
        /// <param name="severity">
        /// The event severity to report.
        /// </param>
        /// <param name="message">
        /// The formatted event message to report using the specified <paramref name="arguments"/>.
        /// </param>
        /// <param name="arguments">
        /// The arguments used to format the message.
        /// </param>
        public void ReportEvent(OpcNodeId sourceNodeId, string sourceName, OpcEventSeverity severity, OpcText message, params object[] arguments)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            EnsureInitialized();

            this.ReportEvent(sourceNodeId, sourceName, severity, message.Format(arguments));
        }
        #endregion

        #region ReportEvent(IOpcNode source, OpcEventSeverity severity, OpcText message)
        /// <summary>
        /// Reports the specified event using the supplied source node, event severity, and event message.
        /// </summary>
        /// <param name="source">
        /// An <see cref="IOpcNode"/> which identifies the event source.
        /// </param>
        /// <param name="severity">
        /// The event severity to report.
        /// </param>
        /// <param name="message">
        /// The event message to report.
        /// </param>
        public void ReportEvent(IOpcNode source, OpcEventSeverity severity, OpcText message)
        {
            ArgumentValidator.IsNotNull(source, nameof(source), false);
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            EnsureInitialized();

            var opcEventNode = OpcServer.CreateEventNode(this.SystemContext);
            opcEventNode.Severity = severity;
            opcEventNode.Message = message;
            opcEventNode.SourceNodeId = source.Id;
            // The source name is taken from the node's symbolic name, not from its display name.
            opcEventNode.SourceName = source.SymbolicName;

            this.ReportEvent(opcEventNode);
        }
        #endregion

        #region ReportEvent(IOpcNode source, OpcEventSeverity severity, OpcText message, params object[] arguments)
        /// <summary>
        /// Reports the specified event using the supplied source node, event severity, and a formatted event message.
        /// </summary>
        /// <param name="source">
        /// An <see cref="IOpcNode"/> which identifies the event source.
        /// </param>
        /// <param name="severity">
        /// The event severity to report.
        /// </param>
        /// <param name="message">
        /// The formatted event message to report using the specified <paramref name="arguments"/>.
        /// </param>
        /// <param name="arguments">
        /// The arguments used to format the message.
        /// </param>
        public void ReportEvent(IOpcNode source, OpcEventSeverity severity, OpcText message, params object[] arguments)
        {
            ArgumentValidator.IsNotNull(source, nameof(source), false);
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            EnsureInitialized();

            this.ReportEvent(source, severity, message.Format(arguments));
        }
        #endregion
        
        #endregion
        #endregion

        #region Nested Types

        [Serializable]
        private sealed class ExportCache
        {
            /// <summary>
            /// These delegate fields start out null and are not assigned here. Only the instance
            /// methods below hold the filtering logic.
            /// </summary>
            public static Func<OpcNamespace, bool> NonDefaultNamespaceFilter;
            public static Func<IOpcNode, int> NodeNamespaceIndexSelector;
            public static Func<OpcNamespace, string> NamespaceValueSelector;
            public static readonly ExportCache Instance = new ExportCache();

            internal bool IsNonDefaultNamespace(OpcNamespace opcNamespace)
            {
                // Namespaces with an index above zero count as non-default, so index zero is
                // excluded.
                return opcNamespace.Index > 0;
            }

            internal int GetNodeNamespaceIndex(IOpcNode node)
            {
                return node.Id.NamespaceIndex;
            }

            internal string GetNamespaceValue(OpcNamespace opcNamespace)
            {
                return opcNamespace.Value;
            }
        }

        private sealed class NodeGroup
        {
            public IGrouping<int, IOpcNode> NodeGroup2;

            internal bool MatchesGroupIndex(OpcNamespace opcNamespace)
            {
                // Matches a namespace to a group of nodes keyed by namespace index, which pairs
                // each exported node set with its namespace.
                return opcNamespace.Index == NodeGroup2.Key;
            }
        }

        private sealed class NodeReferenceContext
        {
            public IEnumerable<IOpcNodeReferenceAware> References;
            public IOpcNode Node;

            internal IDictionary<Opc.Ua.NodeId, IList<Opc.Ua.IReference>> BuildReferenceMap()
            {
                // Called lazily through the reference map provider. It reads the fields set at the
                // time of AddNode.
                return OpcNodeReferenceCollection.BuildReferenceDictionary(References, Node);
            }
        }

        #endregion
    }
}
