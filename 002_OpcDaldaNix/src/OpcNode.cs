/*
 * Wraps an Opc.Ua NodeState so application code can work with resolved identities, attribute
 * callbacks and change events instead of the raw stack object. Construction resolves the parent,
 * browse name and node id, writes them into the node state, runs InitializeDefaults and an
 * optional initializer, and attaches at once when the parent is already attached. Flag bits on the
 * id and name record whether they were given or derived. Attach stores the context on the topmost
 * OpcNode ancestor, creates the node state from a per-type template when registered factories
 * supply one, clears change masks, then attaches or initializes the children. The provider
 * interface methods route DisplayName, Description and write-mask reads and writes through the
 * virtual Core methods to the user callbacks, turning exceptions into ServiceResult values. The
 * factory table and template cache are static, shared by every instance, and each has its own
 * lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Encapsulates an OPC UA node state object to provide additional application support.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    public partial class OpcNode : IOpcNode, IOpcNodeInfo, IStateBacked<NodeState>, IOpcContainer<NodeState>, IOpcContainer, INodeDisplayNameProvider, INodeDescriptionProvider, INodeUserWriteMaskProvider, INodeWriteMaskProvider, INodeConditionRefreshProvider, INodeChangeMaskObserver
    {
        /// <summary>
        /// Registered factories keyed by exact NodeState type, shared by every OpcNode and accessed
        /// only under factoryLock. AddFactory keeps the first registration for a type and ignores
        /// later ones, so replacing a factory needs RemoveFactory first.
        /// </summary>
        private static readonly Dictionary<Type, NodeFactory> nodeFactories =
            new Dictionary<Type, NodeFactory>();
        /// <summary>
        /// Guards nodeFactories. LoadNodeState takes this lock through TryGetFactory while already
        /// holding cacheLock, so code must not take cacheLock while holding this one, or the two
        /// paths could deadlock.
        /// </summary>
        private static readonly object factoryLock =
            new object();

        /// <summary>
        /// Template node states built by LoadNodeState, at most one per type, which CreateNode
        /// copies into new nodes. LoadNodeState is the only writer and nothing in this class
        /// removes entries, so a template stays in use after its factory is removed.
        /// </summary>
        private static readonly Dictionary<Type, NodeState> nodeCache =
            new Dictionary<Type, NodeState>();
        /// <summary>
        /// Held for the whole of LoadNodeState, including the factory and initializer calls it
        /// makes, so template construction for different types is serialized.
        /// </summary>
        private static readonly object cacheLock =
            new object();

        /// <summary>
        /// The wrapped stack node, set once in the constructor. Most properties read and write it
        /// directly, so it holds the authoritative attribute values, while the text, name and id
        /// fields below are caches refreshed from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly NodeState nodeState;
        /// <summary>
        /// Written by SetContext only on the topmost OpcNode of a parent chain; other nodes reach
        /// it through ResolveContext. It stays null until that root is attached, because SetContext
        /// is called only from Attach.
        /// </summary>
        private OpcContext context;
        /// <summary>
        /// Cached wrappers for the node state's Description and DisplayName. The getters rebuild
        /// them when the node state's value no longer matches, so a change made directly on the
        /// node state is not hidden.
        /// </summary>
        private OpcText descriptionText;
        private OpcText displayNameText;
        /// <summary>
        /// Created on first use of Descriptions or DisplayNames. While null, the provider Read
        /// methods pass values through unchanged; once created, they translate the value for the
        /// requesting context first.
        /// </summary>
        private OpcNodeGlobalization descriptionGlobalization;
        private OpcNodeGlobalization displayNameGlobalization;
        /// <summary>
        /// Resolved node id. Flag one marks an id the caller supplied. Flag two marks one derived
        /// from the browse name, which AssignNodeId replaces with an id from the context's
        /// NodeIdFactory when the node is created.
        /// </summary>
        private OpcNodeId nodeId;
        /// <summary>
        /// Becomes true at the end of the first Attach. This makes later Attach calls do nothing
        /// and lets nodes constructed under this one attach themselves in Construct.
        /// </summary>
        private bool isApplied;
        /// <summary>
        /// Resolved browse name. Flag one marks a name that was supplied or read from the node
        /// state, and the Name getter keeps that flag when it refreshes the value.
        /// </summary>
        private OpcName browseName;
        /// <summary>
        /// Set by Attach when this node's own namespace is the default one and the target namespace
        /// is not. Once set, it wins over the id's namespace in Namespace.
        /// </summary>
        private OpcNamespace namespaceOverride;
        /// <summary>
        /// Parent resolved at construction; ResolveContext and SetContext follow it upward for as
        /// long as it is an OpcNode.
        /// </summary>
        private IOpcNode parent;
        /// <summary>
        /// Invocation lists behind AfterApplyChanges and BeforeApplyChanges, replaced atomically by
        /// the event accessors rather than under a lock.
        /// </summary>
        private OpcNodeChangesEventHandler afterApplyChangesHandlers;
        private OpcNodeChangesEventHandler beforeApplyChangesHandlers;
        /// <summary>
        /// User callbacks consulted by QueryEventsCore and by ReadAttributeValueCore and
        /// WriteAttributeValueCore. A null callback leaves the value or event list as it arrived.
        /// </summary>
        private OpcQueryEventsCallback queryEventsCallback;
        private OpcReadAttributeValueCallback<OpcText> readDescriptionCallback;
        private OpcReadAttributeValueCallback<OpcText> readDisplayNameCallback;
        private OpcReadAttributeValueCallback<OpcAttributeWriteAccess> readUserWriteAccessCallback;
        private OpcReadAttributeValueCallback<OpcAttributeWriteAccess> readWriteAccessCallback;
        private object tag;
        private OpcWriteAttributeValueCallback<OpcText> writeDescriptionCallback;
        private OpcWriteAttributeValueCallback<OpcText> writeDisplayNameCallback;
        private OpcWriteAttributeValueCallback<OpcAttributeWriteAccess> writeUserWriteAccessCallback;
        private OpcWriteAttributeValueCallback<OpcAttributeWriteAccess> writeWriteAccessCallback;
        /// <summary>
        /// Snapshot of content.Initialized taken before Construct runs, so IsInitialized reflects
        /// the node state as it arrived, whatever Construct and Attach later do to it.
        /// </summary>
        private readonly bool wasInitialized;

        // ------------------------------------------------------------------------------------------------------------

        internal OpcNode(NodeState content)
            : this(content, content != null ? BrowseNameConverter.a(content.BrowseName) : null)
        { }

        /// <summary>
        /// Takes the id from the node state when the caller gives none. The content null test only
        /// keeps this argument expression from dereferencing a null reference.
        /// </summary>
        internal OpcNode(NodeState content, OpcName name)
            : this(content, name, content != null ? content.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Looks up the parent through the node state. If this yields null, ResolveParent tries the
        /// same lookup again and then the instance parent.
        /// </summary>
        internal OpcNode(NodeState content, OpcName name, OpcNodeId id)
            : this(content, content.GetParentNode(), name, id)
        { }

        internal OpcNode(NodeState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? content.NodeId.ToOpcNodeId() : null)
        { }

        internal OpcNode(NodeState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(content, parent, name, id, null)
        { }

        /// <summary>
        /// Main constructor that the others chain to. Parent is resolved before the name, and the
        /// name before the id, because ResolveNodeId can derive the id from the resolved name and
        /// the parent's Id. Construct then writes the results into the node state and may attach
        /// the node.
        /// </summary>
        internal OpcNode(NodeState content, IOpcNode parent, OpcName name, OpcNodeId id, Action<OpcNode> initializer)
        {
            ArgumentValidator.a(content, StringTable.a(414809105), false);

            this.nodeState = content;
            this.wasInitialized = content.Initialized;

            this.parent = OpcNode.ResolveParent(parent, this.nodeState);
            this.browseName = OpcNode.ResolveName(name, this.nodeState);
            this.nodeId = OpcNode.ResolveNodeId(id, this.nodeState, this.browseName, this.parent);

            Construct(initializer);
        }

        // ------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// Occurs after pending changes have been applied to the node.
        /// </summary>
        public event OpcNodeChangesEventHandler AfterApplyChanges
        {
            // Lock-free add: combine the value with a snapshot of the list, and publish the result
            // only if the field still holds that snapshot. If another thread changed the field in
            // between, the loop retries with the newer list, so no concurrent subscription is
            // lost.
            add
            {
                OpcNodeChangesEventHandler original;
                OpcNodeChangesEventHandler current = this.afterApplyChangesHandlers;
                do
                {
                    original = current;
                    OpcNodeChangesEventHandler updated = (OpcNodeChangesEventHandler)Delegate.Combine(original, value);
                    // CompareExchange returns the field's value from before the call; equality
                    // with original means the swap happened.
                    current = Interlocked.CompareExchange(ref this.afterApplyChangesHandlers, updated, original);
                }
                while (current != original);
            }
            // Same retry loop for removal. Delegate.Remove drops the last occurrence of the value.
            // When the value is not subscribed it returns the list unchanged, and the loop ends
            // after one swap.
            remove
            {
                OpcNodeChangesEventHandler original;
                OpcNodeChangesEventHandler current = this.afterApplyChangesHandlers;
                do
                {
                    original = current;
                    OpcNodeChangesEventHandler updated = (OpcNodeChangesEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.afterApplyChangesHandlers, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Occurs before pending changes are applied to the node.
        /// </summary>
        public event OpcNodeChangesEventHandler BeforeApplyChanges
        {
            // Same compare-and-swap pattern as AfterApplyChanges, applied to the before-apply
            // handlers.
            add
            {
                OpcNodeChangesEventHandler original;
                OpcNodeChangesEventHandler current = this.beforeApplyChangesHandlers;
                do
                {
                    original = current;
                    OpcNodeChangesEventHandler updated = (OpcNodeChangesEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.beforeApplyChangesHandlers, updated, original);
                }
                while (current != original);
            }
            remove
            {
                OpcNodeChangesEventHandler original;
                OpcNodeChangesEventHandler current = this.beforeApplyChangesHandlers;
                do
                {
                    original = current;
                    OpcNodeChangesEventHandler updated = (OpcNodeChangesEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.beforeApplyChangesHandlers, updated, original);
                }
                while (current != original);
            }
        }

        /// <inheritdoc />
        public OpcNodeCategory Category =>
            (OpcNodeCategory)this.nodeState.NodeClass;

        /// <inheritdoc />
        NodeState IOpcContainer<NodeState>.Content =>
            this.nodeState;

        /// <inheritdoc />
        object IOpcContainer.Content =>
            this.nodeState;

        /// <inheritdoc />
        public OpcText Description
        {
            get
            {
                // The inequality test detects a Description replaced on the node state by code
                // that bypasses this setter, and rebuilds the wrapper. While the two match, the
                // same OpcText instance is returned.
                if (this.descriptionText.ContentOrDefault() != this.nodeState.Description)
                {
                    this.descriptionText = (OpcText)this.nodeState.Description;
                }
                return this.descriptionText;
            }
            set
            {
                // Updates the cache and the node state together, so the next get finds them
                // matching and does not rebuild.
                this.descriptionText = value;
                this.nodeState.Description = value.ContentOrDefault();
            }
        }

        /// <inheritdoc />
        public OpcNodeGlobalization Descriptions
        {
            get
            {
                // Created lazily. Creating it switches INodeDescriptionProvider.Read from passing
                // values through to translating them.
                if (this.descriptionGlobalization == null)
                {
                    this.descriptionGlobalization = new OpcNodeGlobalization(this);
                }
                return this.descriptionGlobalization;
            }
        }

        /// <inheritdoc />
        public OpcText DisplayName
        {
            get
            {
                // Same refresh rule as Description: the cached wrapper is rebuilt only when the
                // node state's DisplayName was replaced elsewhere.
                if (this.displayNameText.ContentOrDefault() != this.nodeState.DisplayName)
                {
                    this.displayNameText = (OpcText)this.nodeState.DisplayName;
                }
                return this.displayNameText;
            }
            set
            {
                // Construction overwrites the node state's DisplayName with the browse name text.
                // A different display name therefore has to be set here afterward, or from
                // InitializeDefaults or the initializer.
                this.displayNameText = value;
                this.nodeState.DisplayName = value.ContentOrDefault();
            }
        }

        /// <inheritdoc />
        public OpcNodeGlobalization DisplayNames
        {
            get
            {
                // Created lazily. Creating it switches INodeDisplayNameProvider.Read to
                // translating values for the requesting context.
                if (this.displayNameGlobalization == null)
                {
                    this.displayNameGlobalization = new OpcNodeGlobalization(this);
                }
                return this.displayNameGlobalization;
            }
        }

        /// <inheritdoc />
        public bool HasPendingChanges => this.PendingChanges != 0;

        /// <inheritdoc/>
        public OpcNodeId Id
        {
            get
            {
                // When the node state's NodeId carries an OpcNodeId handle, that object replaces
                // the cached one, so the same wrapper object is shared.
                var idWrap = this.nodeState.NodeId.GetOpcNodeIdHandle();
                if (idWrap != null && (object)this.nodeId != idWrap)
                    this.nodeId = idWrap;

                // If the cached id no longer matches the node state's NodeId, it is rebuilt with a
                // conversion chosen by its flags. Flag one uses ToOpcNodeId, flag two alone uses
                // ToSecondaryOpcNodeId, and neither flag (or no cached id) uses the plain cast.
                if (this.nodeId.ContentOrDefault() != this.nodeState.NodeId)
                {
                    if (this.nodeId == null || !this.nodeId.IsFlagOneSet())
                    {
                        if (this.nodeId == null || !this.nodeId.IsFlagTwoSet())
                        {
                            this.nodeId = (OpcNodeId)this.nodeState.NodeId;
                        }
                        else
                        {
                            this.nodeId = this.nodeState.NodeId.ToSecondaryOpcNodeId();
                        }
                    }
                    else
                    {
                        this.nodeId = this.nodeState.NodeId.ToOpcNodeId();
                    }
                }
                return this.nodeId;
            }
        }

        /// <inheritdoc/>
        public OpcName Name
        {
            get
            {
                // Rebuilds the cached name when the node state's BrowseName was replaced. A name
                // carrying flag one is rebuilt with flag one set again, with a null browse name
                // becoming QualifiedName.Null. Otherwise the plain conversion is used, and a null
                // browse name maps to OpcName.Null.
                if (this.browseName.ContentOrDefault() != this.nodeState.BrowseName)
                {
                    if (this.browseName == null || !this.browseName.IsFlagOneSet())
                    {
                        var qualifiedName = this.nodeState.BrowseName;
                        this.browseName = (object)qualifiedName != null ? (OpcName)qualifiedName : OpcName.Null;
                    }
                    else
                    {
                        this.browseName = new OpcName(this.nodeState.BrowseName ?? QualifiedName.Null).SetFlagOne();
                    }
                }
                return this.browseName;
            }
            set
            {
                // A null value is cached as OpcName.Null, while the node state receives whatever
                // ContentOrDefault yields for the value given.
                this.browseName = value ?? OpcName.Null;
                this.nodeState.BrowseName = value.ContentOrDefault();
            }
        }

        /// <inheritdoc />
        public OpcNamespace Namespace =>
            this.namespaceOverride ?? this.nodeId.Namespace;

        /// <inheritdoc/>
        public virtual IOpcNode Parent =>
            this.parent;

        /// <inheritdoc />
        IOpcNodeInfo IOpcNodeInfo.Parent
        {
            get
            {
                // When no IOpcNode parent was resolved, falls back to the stack-level parent of an
                // instance state, wrapped in NodeStateInfo, or null if there is none.
                var parent = this.Parent;
                if (parent == null)
                {
                    if (this.nodeState is BaseInstanceState instance && instance.Parent is NodeState instanceParent)
                    {
                        return new NodeStateInfo(instanceParent);
                    }
                    return null;
                }
                // An OpcNode parent is returned as is, while other IOpcNode parents get a new
                // NodeInfoWrapper on each call, so repeated calls may return different wrapper
                // objects.
                return (IOpcNodeInfo)(parent as OpcNode) ?? new NodeInfoWrapper(parent);
            }
        }

        /// <inheritdoc/>
        public OpcNodeChanges PendingChanges =>
            (OpcNodeChanges)this.nodeState.ChangeMasks;

        /// <summary>
        /// Gets or sets the callback to support querying events for conditions, alarms, or other “event-aware” objects in OPC UA.
        /// </summary>
        public OpcQueryEventsCallback QueryEventsCallback
        {
            get
            {
                return this.queryEventsCallback;
            }
            set
            {
                // Invoked through QueryEventsCore when INodeConditionRefreshProvider.Process runs.
                this.queryEventsCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support reading OPC UA node <c>Description</c> attribute values.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcText> ReadDescriptionCallback
        {
            get
            {
                return this.readDescriptionCallback;
            }
            set
            {
                // Consulted by ReadAttributeValueCore for Description reads; the container it
                // returns replaces the value handed back to the requester.
                this.readDescriptionCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support reading OPC UA node <c>DisplayName</c> attribute values.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcText> ReadDisplayNameCallback
        {
            get
            {
                return this.readDisplayNameCallback;
            }
            set
            {
                this.readDisplayNameCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support reading OPC UA node <c>UserWriteAccess</c> attribute values.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcAttributeWriteAccess> ReadUserWriteAccessCallback
        {
            get
            {
                return this.readUserWriteAccessCallback;
            }
            set
            {
                this.readUserWriteAccessCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support reading OPC UA node <c>WriteAccess</c> attribute values.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcAttributeWriteAccess> ReadWriteAccessCallback
        {
            get
            {
                return this.readWriteAccessCallback;
            }
            set
            {
                this.readWriteAccessCallback = value;
            }
        }

        /// <inheritdoc/>
        public string SymbolicName
        {
            get
            {
                // Kept only on the node state. SyncToNodeState fills it with the browse name text
                // when it is empty at construction.
                return this.nodeState.SymbolicName;
            }
            set
            {
                this.nodeState.SymbolicName = value;
            }
        }

        /// <inheritdoc/>
        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                // Application data held by this wrapper alone; it is not written into the node
                // state.
                this.tag = value;
            }
        }

        /// <inheritdoc/>
        public OpcAttributeWriteAccess UserWriteAccess
        {
            get
            {
                // A direct cast between OpcAttributeWriteAccess and AttributeWriteMask, so the two
                // enums must share their bit values.
                return (OpcAttributeWriteAccess)this.nodeState.UserWriteMask;
            }
            set
            {
                this.nodeState.UserWriteMask = (AttributeWriteMask)value;
            }
        }

        /// <inheritdoc/>
        public OpcAttributeWriteAccess WriteAccess
        {
            get
            {
                return (OpcAttributeWriteAccess)this.nodeState.WriteMask;
            }
            set
            {
                this.nodeState.WriteMask = (AttributeWriteMask)value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support writing OPC UA node <c>Description</c> attribute values.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcText> WriteDescriptionCallback
        {
            get
            {
                return this.writeDescriptionCallback;
            }
            set
            {
                this.writeDescriptionCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support writing OPC UA node <c>DisplayName</c> attribute values.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcText> WriteDisplayNameCallback
        {
            get
            {
                return this.writeDisplayNameCallback;
            }
            set
            {
                this.writeDisplayNameCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support writing OPC UA node <c>UserWriteAccess</c> attribute values.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcAttributeWriteAccess> WriteUserWriteAccessCallback
        {
            get
            {
                return this.writeUserWriteAccessCallback;
            }
            set
            {
                this.writeUserWriteAccessCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the callback to support writing OPC UA node <c>WriteAccess</c> attribute values.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcAttributeWriteAccess> WriteWriteAccessCallback
        {
            get
            {
                return this.writeWriteAccessCallback;
            }
            set
            {
                this.writeWriteAccessCallback = value;
            }
        }

        /// <summary>
        /// Walks up through OpcNode parents and returns the context stored on the topmost one.
        /// Example: a grandchild asks its parent, which asks the root, and the root's field is
        /// returned. A parent that is not an OpcNode stops the walk, and that node's own field is
        /// used.
        /// </summary>
        internal OpcContext ResolveContext()
        {
            if (this.parent is OpcNode node)
                return node.ResolveContext();

            return this.context;
        }

        /// <summary>
        /// Mirrors ResolveContext: the write lands on the same topmost OpcNode that ResolveContext
        /// reads, so one context is shared by the whole chain.
        /// </summary>
        private void SetContext(OpcContext context)
        {
            if (this.parent is OpcNode node)
            {
                node.SetContext(context);
                return;
            }
            this.context = context;
        }

        internal bool IsApplied() =>
            this.isApplied;

        internal bool WasInitialized() =>
            this.wasInitialized;

        /// <summary>
        /// Returns the existing OpcNode when the node state converts to one, otherwise a
        /// NodeStateInfo view. AssignNodeId uses this so that NodeIdFactory receives an
        /// IOpcNodeInfo for plain child states too.
        /// </summary>
        internal static IOpcNodeInfo WrapNodeState(NodeState content)
        {
            if (content.ToOpcNode() is OpcNode node)
                return node;

            return new NodeStateInfo(content);
        }

        /// <summary>
        /// Returns null when no template exists for T.
        /// </summary>
        internal static T GetNodeState<T>(OpcContext context) where T : NodeState =>
            OpcNode.LoadNodeState(typeof(T), context) as T;

        /// <summary>
        /// Returns the cached template for the exact type, building it on first request. Building
        /// needs a factory registered for that exact type. The factories of the type and its base
        /// classes then run as initializers, from the most basic class down to the exact type, so a
        /// derived initializer can override base settings. When the factory is missing or returns
        /// null, nothing is cached and null is returned, so the next call tries again.
        /// </summary>
        internal static NodeState LoadNodeState(Type type, OpcContext context)
        {
            lock (cacheLock)
            {
                if (!nodeCache.TryGetValue(type, out var node))
                {
                    if (OpcNode.TryGetFactory(type, out var nodeFactory))
                    {
                        // The factory runs while cacheLock is held.
                        node = nodeFactory.Create(context);
                        if (node != null)
                        {
                            var types = new List<Type>();
                            var reflectedType = type;
                            // Collects the type and its base classes, stopping before object.
                            // Example: for C deriving from B deriving from NodeState, the list
                            // starts C, B, NodeState, followed by any bases NodeState has.
                            while (reflectedType != typeof(object))
                            {
                                types.Add(reflectedType);
                                reflectedType = reflectedType.BaseType;
                            }

                            // Walking the list backwards runs base initializers first: NodeState,
                            // then B, then C. Types without a factory are skipped, and a factory
                            // registered without an initializer does nothing here.
                            for (int i = types.Count - 1; i >= 0; i--)
                            {
                                if (OpcNode.TryGetFactory(types[i], out nodeFactory))
                                {
                                    nodeFactory.Initialize(context, node);
                                }
                            }
                            // Completes the template with its own id, browse name and display
                            // name; false is passed for assignNodeIds, so no new ids are
                            // generated.
                            node.Create(context.ContentOrDefault(), node.NodeId, node.BrowseName, node.DisplayName, false);
                            // Cannot collide, since TryGetValue failed under the same lock.
                            nodeCache.Add(type, node);
                        }
                    }
                }
                return node;
            }
        }

        /// <summary>
        /// Registers a factory with no initializer; ignored if T already has one.
        /// </summary>
        internal static void RegisterFactory<T>(Func<OpcContext, NodeState> factory)
            where T : NodeState =>
            OpcNode.AddFactory<T>(new NodeFactory(factory));

        internal static void RegisterFactoryWithInitializer<T>(Func<OpcContext, NodeState> factory, Action<OpcContext, NodeState> initializer)
            where T : NodeState =>
            OpcNode.AddFactory<T>(new NodeFactory(factory, initializer));

        /// <summary>
        /// A second registration for the same type is silently ignored; the first stays until
        /// RemoveFactory.
        /// </summary>
        internal static void AddFactory<T>(NodeFactory factory)
            where T : NodeState
        {
            lock (factoryLock)
            {
                var type = typeof(T);
                if (!nodeFactories.ContainsKey(type))
                {
                    nodeFactories.Add(type, factory);
                }
            }
        }

        /// <summary>
        /// Removes the factory only; a template already in nodeCache for T is still returned by
        /// LoadNodeState.
        /// </summary>
        internal static void RemoveFactory<T>()
            where T : NodeState
        {
            lock (factoryLock)
            {
                nodeFactories.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Picks the node id in three steps. With no id given, it takes the node state's NodeId, or
        /// the null id. A non-null given id without flag two gets flag one. Finally, a null id
        /// carrying neither flag is derived from the name, scoped under the parent's Id when that
        /// is non-null, and marked with flag two so AssignNodeId later replaces it. Example: no id,
        /// no NodeId on the state, name Pump and a parent with an Id gives OpcNodeId.Of(name,
        /// parent.Id) with flag two.
        /// </summary>
        private static OpcNodeId ResolveNodeId(OpcNodeId id, NodeState content, OpcName name, IOpcNode parent)
        {
            var nsNodeId = content.NodeId;
            if (id == null)
            {
                if (nsNodeId == null)
                {
                    id = OpcNodeId.Null;
                }
                else
                {
                    id = nsNodeId.ToOpcNodeId();
                }
            }
            else if (!id.IsNull && !id.IsFlagTwoSet())
            {
                id = id.SetFlagOne();
            }

            if (name != null && id.IsNull && !id.IsFlagOneSet() && !id.IsFlagTwoSet())
            {
                if (!OpcName.IsNullOrEmpty(name))
                {
                    if (parent == null || parent.Id.IsNull)
                    {
                        id = OpcNodeId.Of(name);
                    }
                    else
                    {
                        id = OpcNodeId.Of(name, parent.Id);
                    }
                }
                // Flag two is set even when the name is empty and the id stays null; AssignNodeId
                // treats a null id and a flag-two id the same way.
                id = id.SetFlagTwo();
            }

            return id;
        }

        /// <summary>
        /// With no name given, the node state's BrowseName is used and marked with flag one, or
        /// OpcName.Null if the state has none. A given non-null name without flag two is marked
        /// with flag one, while a null-valued name stays unflagged.
        /// </summary>
        private static OpcName ResolveName(OpcName name, NodeState content)
        {
            var nsNodeName = content.BrowseName;
            if (name == null)
            {
                if (nsNodeName == null)
                {
                    name = OpcName.Null;
                }
                else
                {
                    name = new OpcName(nsNodeName).SetFlagOne();
                }
            }
            else
            {
                if (!name.IsNull && !name.IsFlagTwoSet())
                {
                    name = name.SetFlagOne();
                }
            }
            return name;
        }

        /// <summary>
        /// Tries the given parent first, then the parent registered for the node state, then the
        /// stack-level Parent of an instance state converted to an OpcNode.
        /// </summary>
        private static IOpcNode ResolveParent(IOpcNode parent, NodeState content)
        {
            if (parent == null)
            {
                parent = content.GetParentNode();
            }
            if (parent == null && content is BaseInstanceState instance)
            {
                parent = instance.Parent.ToOpcNode();
            }
            return parent;
        }

        /// <summary>
        /// Exact-type lookup with no base-class fallback, so CreateNode finds no template for a
        /// type whose only factories belong to its bases.
        /// </summary>
        private static bool TryGetFactory(Type type, out NodeFactory factory)
        {
            lock (factoryLock)
            {
                return nodeFactories.TryGetValue(type, out factory);
            }
        }

        /// <inheritdoc/>
        public virtual void AddNotifier(OpcContext context, IOpcNode node)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);
            ArgumentValidator.a(node, StringTable.a(414793813), false);

            var target = node.ToNodeState();
            // Records HasEventSource on both nodes: the other node gets an inverse entry pointing
            // back to this node, and this node gets a forward entry to the other node.
            target.AddNotifier(context.ContentOrDefault(), ReferenceTypeIds.HasEventSource, true, this.nodeState);
            this.nodeState.AddNotifier(context.ContentOrDefault(), ReferenceTypeIds.HasEventSource, false, target);
        }

        /// <inheritdoc/>
        public virtual void ApplyChanges(OpcContext context) =>
            ApplyChanges(context, false);

        /// <inheritdoc/>
        public virtual void ApplyChanges(OpcContext context, bool recursive)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);

            // Passes recursive through to ClearChangeMasksDeep. Attach uses the non-recursive
            // overload right after creation and handles children separately through
            // InitializeChildren.
            this.nodeState.ClearChangeMasksDeep(context, recursive);
        }

        /// <inheritdoc/>
        public object AttributeValue(OpcAttribute attribute)
        {
            var value = new DataValue();
            // Reads with the empty context, NumericRange.Empty and no data encoding, independent
            // of whatever ResolveContext would return.
            this.nodeState.ReadAttribute(OpcContext.Empty.ContentOrDefault(), (uint)attribute, NumericRange.Empty, null, value);
            return new OpcValue(value).Value;
        }

        /// <inheritdoc/>
        public T AttributeValue<T>(OpcAttribute attribute)
        {
            var value = new DataValue();
            this.nodeState.ReadAttribute(OpcContext.Empty.ContentOrDefault(), (uint)attribute, NumericRange.Empty, null, value);
            // Same read, with the value converted to T through OpcValue.As, passing default(T).
            return new OpcValue(value).As<T>(default);
        }

        /// <inheritdoc/>
        public IOpcNode Child(OpcContext context, OpcName name)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);
            ArgumentValidator.a(name, StringTable.a(414796543), false);

            // FindChildNode searches the node state's children by browse name.
            return FindChildNode(context, name);
        }

        /// <inheritdoc />
        IOpcNodeInfo IOpcNodeInfo.Child(OpcName name) =>
            Child(ResolveContext() ?? OpcContext.Empty, name);

        /// <inheritdoc />
        IOpcNodeInfo IOpcNodeInfo.Child(OpcNamePath path)
        {
            ArgumentValidator.a(path, StringTable.a(414796522), false);

            // An empty path yields null rather than this node. Otherwise the path is walked one
            // segment at a time, and the first missing segment ends the walk with null. Example:
            // for path A/B the result is Child(A).Child(B).
            if (path.Length == 0)
                return null;

            var self = ContainerLookup.a<IOpcNodeInfo>(this);
            for (int i = 0; i < path.Length; i++)
            {
                self = self.Child(path[i]);
                if (self == null)
                    return null;
            }
            return self;
        }

        /// <inheritdoc/>
        public IEnumerable<IOpcNode> Children(OpcContext context)
        {
            // The base EnumerateChildNodes yields nothing, so children appear here only when a
            // derived class overrides it.
            return EnumerateChildNodes(context);
        }

        /// <inheritdoc />
        IOpcNodeInfo IOpcNodeInfo.Child(string name)
        {
            // Returns the first child whose browse name value or display name text equals name.
            // Because the null-conditional comparisons can produce null, a null name matches a
            // child whose Name or DisplayName, or its value, is null.
            foreach (var child in ((IOpcNodeInfo)this).Children())
            {
                if (child.Name?.Value == name || child.DisplayName?.Value == name)
                    return child;
            }
            return null;
        }

        /// <inheritdoc />
        IEnumerable<IOpcNodeInfo> IOpcNodeInfo.Children() =>
            Children(ResolveContext() ?? OpcContext.Empty);

        /// <inheritdoc />
        IEnumerable<OpcReference> IOpcNodeInfo.References()
        {
            // The iterator runs GetReferences with the empty context on first enumeration, and
            // again on each new enumeration.
            var references = new List<IReference>();
            this.nodeState.GetReferences(OpcContext.Empty.ContentOrDefault(), references);
            foreach (var reference in references)
                yield return new OpcReference(reference);
        }

        /// <inheritdoc/>
        public bool IsChangePending(OpcNodeChanges change) =>
            (this.PendingChanges & change) == change;

        /// <inheritdoc/>
        public virtual void RemoveNotifier(OpcContext context, IOpcNode node)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);
            ArgumentValidator.a(node, StringTable.a(414793813), false);

            // Counterpart to AddNotifier: asks this node state to drop its notifier entry for the
            // other node.
            var child = node.ToNodeState();
            this.nodeState.RemoveNotifier(context.ContentOrDefault(), child, true);
        }

        /// <summary>
        /// Reports the specified event object to the underlying node’s event notifier list.
        /// </summary>
        public void ReportEvent(OpcContext context, OpcEvent eventData)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);
            ArgumentValidator.a(eventData, StringTable.a(414794883), false);

            // Only events backed by an OpcEventNodeSnapshot can be reported; any other data store
            // raises ArgumentException.
            if (!(eventData.DataStore is OpcEventNodeSnapshot instance))
            {
                throw new ArgumentException();
            }

            // When events are not monitored on the node state, the event is dropped without error.
            if (this.nodeState.AreEventsMonitored)
            {
                this.nodeState.ReportEvent(context.ContentOrDefault(), instance.ContentOrDefault());
            }
        }

        /// <inheritdoc/>
        public void UpdateChanges(OpcContext context, OpcNodeChanges changes) =>
            UpdateChanges(context, changes, false);

        /// <inheritdoc/>
        public void UpdateChanges(OpcContext context, OpcNodeChanges changes, bool recursive)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);

            // Passes the change bits to PerformChangeMasksDeep with recursive forwarded; the
            // counterpart to ApplyChanges.
            this.nodeState.PerformChangeMasksDeep(context, changes, recursive);
        }

        /// <summary>
        /// Yields null when the node state is not a T.
        /// </summary>
        private protected T GetState<T>()
            where T : NodeState =>
            this.nodeState as T;

        private protected T GetContent<T>()
            where T : NodeState =>
            GetState<T>();

        /// <summary>
        /// True when the node was attached or its state arrived already initialized.
        /// </summary>
        private protected bool IsInitialized =>
            this.isApplied || this.wasInitialized;

        private protected IOpcNode ChildModel(QualifiedName browseName) =>
            this;

        /// <summary>
        /// A null child gives a null id.
        /// </summary>
        private protected OpcNodeId GetChildNodeId(NodeState child) =>
            child?.NodeId.ToOpcNodeId();

        /// <inheritdoc/>
        protected virtual void InitializeDefaults()
        { }

        /// <summary>
        /// Notifies the node changes have been applied.
        /// </summary>
        protected virtual void OnAfterApplyChanges(OpcNodeChangesEventArgs e) =>
            afterApplyChangesHandlers?.Invoke(this, e);

        /// <summary>
        /// Notifies the node changes are about to be applied.
        /// </summary>
        protected virtual void OnBeforeApplyChanges(OpcNodeChangesEventArgs e) =>
            beforeApplyChangesHandlers?.Invoke(this, e);

        /// <summary>
        /// Reads an OPC UA node attribute using the callback and container objects provided.
        /// </summary>
        protected virtual OpcAttributeValue<T> ReadAttributeValueCore<T>(OpcReadAttributeValueContext context, OpcAttributeValue<T> value)
        {
            // Selects the callback matching the attribute; other attributes pass through
            // unchanged. The callback is used only when T matches its type argument, so a
            // DisplayName read with T of OpcAttributeWriteAccess, for example, skips it. The
            // callback's return value replaces the container, and a null return leaves
            // ReadAttribute's value as it was.
            Delegate callback = null;
            switch (value.Attribute)
            {
                case OpcAttribute.DisplayName:
                    callback = ReadDisplayNameCallback;
                    break;

                case OpcAttribute.Description:
                    callback = ReadDescriptionCallback;
                    break;

                case OpcAttribute.UserWriteAccess:
                    callback = ReadUserWriteAccessCallback;
                    break;

                case OpcAttribute.WriteAccess:
                    callback = ReadWriteAccessCallback;
                    break;
            }

            if (callback != null)
            {
                var typedCallback = callback as OpcReadAttributeValueCallback<T>;
                if (typedCallback != null)
                {
                    value = typedCallback(context, value);
                }
            }
            return value;
        }

        /// <summary>
        /// Invokes the callback supporting event queries for this node.
        /// </summary>
        /// <remarks>
        /// Classes that derive from <see cref="OpcNode"/> can override the query behavior of this node by adding relevant
        /// event frames to the given collection.
        /// </remarks>
        protected virtual void QueryEventsCore(OpcNodeContext context, OpcEventCollection events) =>
            QueryEventsCallback?.Invoke(context, events);

        /// <summary>
        /// Writes an OPC UA node attribute using the callback and container objects provided.
        /// </summary>
        protected virtual OpcAttributeValue<T> WriteAttributeValueCore<T>(OpcWriteAttributeValueContext context, OpcAttributeValue<T> value)
        {
            // Mirror of ReadAttributeValueCore for writes, using the Write callbacks and the same
            // type-match rule.
            Delegate callback = null;
            switch (value.Attribute)
            {
                case OpcAttribute.DisplayName:
                    callback = WriteDisplayNameCallback;
                    break;

                case OpcAttribute.Description:
                    callback = WriteDescriptionCallback;
                    break;

                case OpcAttribute.UserWriteAccess:
                    callback = WriteUserWriteAccessCallback;
                    break;

                case OpcAttribute.WriteAccess:
                    callback = WriteWriteAccessCallback;
                    break;
            }

            if (callback != null)
            {
                var typedCallback = callback as OpcWriteAttributeValueCallback<T>;
                if (typedCallback != null)
                {
                    value = typedCallback(context, value);
                }
            }
            return value;
        }

        internal void AttachToOwnNamespace(OpcContext context)
        {
            // Attaches into Namespace, which is the override if set, otherwise the id's namespace.
            Attach(context, this.Namespace);
        }

        internal void Attach(OpcContext context, OpcNamespace @namespace)
        {
            ArgumentValidator.a(context, StringTable.a(414793879), false);
            ArgumentValidator.a(@namespace, StringTable.a(414781602), false);

            // Attach runs once. Later calls, including those from InitializeChildNodes for
            // children already attached, do nothing.
            if (!this.isApplied)
            {
                // Example: a node whose id is in the default namespace, attached with namespace N,
                // reports N from then on, and its children are attached with N.
                if (this.Namespace.IsDefault && !@namespace.IsDefault)
                {
                    this.namespaceOverride = @namespace;
                }

                // Order matters. The context is stored first so ResolveContext works during
                // creation, PreserveAndCreate builds the node state, and ApplyChanges clears the
                // masks left by creation. Children are attached only after that, and isApplied is
                // set last.
                SetContext(context);
                PreserveAndCreate(context);
                ApplyChanges(context);
                InitializeChildren(context);
                this.isApplied = true;
            }
        }

        void INodeChangeMaskObserver.AfterClearChangeMask()
        {
            // Packs whatever PendingChanges holds at the moment the observer is called into the
            // event arguments.
            var eventArgs = new OpcNodeChangesEventArgs(this.PendingChanges);
            OnAfterApplyChanges(eventArgs);
        }

        void INodeChangeMaskObserver.BeforeClearChangeMask()
        {
            var eventArgs = new OpcNodeChangesEventArgs(this.PendingChanges);
            OnBeforeApplyChanges(eventArgs);
        }

        void INodeConditionRefreshProvider.Process(ISystemContext systemContext, NodeState node, List<IFilterTarget> events)
        {
            // Converts the stack's filter targets into an OpcEventCollection and lets
            // QueryEventsCore add or change events. It then refills the caller's list in place
            // from the collection.
            var context = OpcContext.ForContext(systemContext);
            var eventCollection = new OpcEventCollection();
            eventCollection.AddFromTargets(context, events);

            var self = new OpcNodeContext(context.Owner, systemContext, this);
            QueryEventsCore(self, eventCollection);

            events.Clear();
            events.AddRange(eventCollection.GetFilterTargets());
        }

        ServiceResult INodeDescriptionProvider.Read(ISystemContext systemContext, NodeState node, ref LocalizedText value)
        {
            OpcText text = null;
            // A null incoming value skips translation, and the callback receives null text. Once
            // Descriptions has been created, the value is translated for the requesting context
            // before the callback sees it.
            if (value != null)
            {
                if (this.descriptionGlobalization == null)
                {
                    text = (OpcText)value;
                }
                else
                {
                    text = (OpcText)this.descriptionGlobalization.TranslateLocalized(systemContext, value);
                }
            }
            // If the callback throws, the result carries the error and value gets back the text as
            // it was before the callback.
            var result = ReadAttribute(systemContext, node, OpcAttribute.Description, ref text);
            value = (LocalizedText)text;
            return result;
        }

        ServiceResult INodeDisplayNameProvider.Read(ISystemContext systemContext, NodeState node, ref LocalizedText value)
        {
            OpcText text = null;
            if (value != null)
            {
                if (this.displayNameGlobalization == null)
                {
                    text = (OpcText)value;
                }
                else
                {
                    text = (OpcText)this.displayNameGlobalization.TranslateLocalized(systemContext, value);
                }
            }
            // Same flow as the Description read, using the DisplayNames globalization.
            var result = ReadAttribute(systemContext, node, OpcAttribute.DisplayName, ref text);
            value = (LocalizedText)text;
            return result;
        }

        ServiceResult INodeUserWriteMaskProvider.Read(ISystemContext systemContext, NodeState node, ref AttributeWriteMask value)
        {
            // Converts the stack's mask to OpcAttributeWriteAccess and back around the callback,
            // relying on the two enums sharing bit values.
            var propertyValue = (OpcAttributeWriteAccess)value;
            var result = ReadAttribute(systemContext, node, OpcAttribute.UserWriteAccess, ref propertyValue);
            value = (AttributeWriteMask)propertyValue;
            return result;
        }

        ServiceResult INodeWriteMaskProvider.Read(ISystemContext systemContext, NodeState node, ref AttributeWriteMask value)
        {
            var propertyValue = (OpcAttributeWriteAccess)value;
            var result = ReadAttribute(systemContext, node, OpcAttribute.WriteAccess, ref propertyValue);
            value = (AttributeWriteMask)propertyValue;
            return result;
        }

        /// <summary>
        /// Unlike Read, no globalization translation is applied; the callback sees the incoming
        /// text as is.
        /// </summary>
        ServiceResult INodeDescriptionProvider.Write(ISystemContext systemContext, NodeState node, ref LocalizedText value)
        {
            OpcText text = null;
            if (value != null)
            {
                text = (OpcText)value;
            }
            var result = WriteAttribute2(systemContext, node, OpcAttribute.Description, ref text);
            value = (LocalizedText)text;
            return result;
        }

        ServiceResult INodeDisplayNameProvider.Write(ISystemContext systemContext, NodeState node, ref LocalizedText value)
        {
            OpcText text = null;
            if (value != null)
            {
                text = (OpcText)value;
            }
            var result = WriteAttribute2(systemContext, node, OpcAttribute.DisplayName, ref text);
            value = (LocalizedText)text;
            return result;
        }

        ServiceResult INodeUserWriteMaskProvider.Write(ISystemContext systemContext, NodeState node, ref AttributeWriteMask value)
        {
            var propertyValue = (OpcAttributeWriteAccess)value;
            var result = WriteAttribute2(systemContext, node, OpcAttribute.UserWriteAccess, ref propertyValue);
            value = (AttributeWriteMask)propertyValue;
            return result;
        }

        ServiceResult INodeWriteMaskProvider.Write(ISystemContext systemContext, NodeState node, ref AttributeWriteMask value)
        {
            var propertyValue = (OpcAttributeWriteAccess)value;
            var result = WriteAttribute2(systemContext, node, OpcAttribute.WriteAccess, ref propertyValue);
            value = (AttributeWriteMask)propertyValue;
            return result;
        }

        /// <summary>
        /// Finds the child node matching the given name.
        /// </summary>
        private protected virtual IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Looks up the child by browse name in the node state and returns the wrapper obtained
            // through ToOpcNode.
            var child = (NodeState)this.nodeState.FindChild(context.ContentOrDefault(), name.ContentOrDefault());
            return child.ToOpcNode();
        }

        /// <summary>
        /// Finds an enumeration of child nodes for the requested node.
        /// </summary>
        private protected virtual IEnumerable<IOpcNode> EnumerateChildNodes(OpcContext context)
        {
            yield break;
        }

        /// <summary>
        /// Creates the node model while keeping its description and write masks.
        /// </summary>
        private protected virtual void PreserveAndCreate(OpcContext context)
        {
            // Runs only for a node state that is not yet initialized. Description and both write
            // masks are saved before creation and restored after it. This lets values set through
            // SyncToNodeState, InitializeDefaults or the initializer survive the template copy or
            // Create call.
            if (!this.nodeState.Initialized)
            {
                var description = this.nodeState.Description;
                var writeMask = this.nodeState.WriteMask;
                var userWriteMask = this.nodeState.UserWriteMask;

                CreateNode(context);

                this.nodeState.Description = description;
                this.nodeState.WriteMask = writeMask;
                this.nodeState.UserWriteMask = userWriteMask;
            }
        }

        /// <summary>
        /// Creates the node model from a registered template, if any, and assigns its node id.
        /// </summary>
        private protected virtual void CreateNode(OpcContext context)
        {
            // The template is looked up for the node state's exact runtime type. Without one,
            // OnCreating runs before Create, so its adjustments become part of the creation. With
            // one, OnCreating runs after the template copy, so the copy does not overwrite its
            // adjustments. Either way the node id is assigned afterward.
            var nodeType = nodeState.GetType();
            var cached = OpcNode.LoadNodeState(nodeType, context);
            if (cached == null)
            {
                OnCreating(context);
                this.nodeState.Create(context.ContentOrDefault(),
                    this.nodeState.NodeId,
                    this.nodeState.BrowseName,
                    this.nodeState.DisplayName, false);
            }
            else
            {
                this.nodeState.Create(context.ContentOrDefault(), cached);
                OnCreating(context);
            }

            AssignOwnNodeId(context);
        }

        /// <summary>
        /// Defines the adjustments made to the node model while it is created.
        /// </summary>
        private protected virtual void OnCreating(OpcContext context)
        {
        }

        /// <summary>
        /// Reads an OPC UA node attribute callback with containers specific to the node state instance provided.
        /// </summary>
        private protected ServiceResult ReadAttribute<T>(ISystemContext systemContext, NodeState node, OpcAttribute attribute, ref T value)
        {
            // Runs the attribute through ReadAttributeValueCore and converts any exception into a
            // ServiceResult. A ServiceResultException keeps its result, an OpcException supplies
            // the result it wraps, and anything else is wrapped in a new ServiceResult. value is
            // updated only when the call completes and returns a container.
            var result = ServiceResult.Good;
            try
            {
                var context = new OpcReadAttributeValueContext(OpcContext.ForContext(systemContext).Owner, systemContext, this);
                var container = new OpcAttributeValue<T>(attribute, value);

                container = ReadAttributeValueCore(context, container);
                if (container != null)
                {
                    value = container.Value;
                }
            }
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }
            catch (OpcException ex)
            {
                result = ex.Result.ContentOrDefault();
            }
            catch (Exception ex)
            {
                result = new ServiceResult(ex);
            }
            return result;
        }

        /// <summary>
        /// Writes an OPC UA node attribute callback with containers specific to the node state instance provided.
        /// </summary>
        private protected ServiceResult WriteAttribute2<T>(ISystemContext systemContext, NodeState node, OpcAttribute attribute, ref T value)
        {
            // Same error mapping as ReadAttribute, applied to writes through
            // WriteAttributeValueCore.
            var result = ServiceResult.Good;
            try
            {
                var context = new OpcWriteAttributeValueContext(OpcContext.ForContext(systemContext).Owner, systemContext, this);
                var container = new OpcAttributeValue<T>(attribute, value);

                container = WriteAttributeValueCore(context, container);
                if (container != null)
                {
                    value = container.Value;
                }
            }
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }
            catch (OpcException ex)
            {
                result = ex.Result.ContentOrDefault();
            }
            catch (Exception ex)
            {
                result = new ServiceResult(ex);
            }
            return result;
        }

        private void AssignOwnNodeId(OpcContext context)
        {
            AssignNodeId(context, this.nodeState);
        }

        private void AssignNodeId(OpcContext context, NodeState content)
        {
            // A missing, empty or name-derived (flag two) id is replaced by one from the context's
            // NodeIdFactory, created in this node's Namespace for a view of content. Any other id
            // is left as it is.
            var nodeId = content.NodeId.GetOpcNodeIdHandle();
            if (OpcNodeId.IsNullOrEmpty(nodeId) || nodeId.IsFlagTwoSet())
            {
                this.nodeId = context.NodeIdFactory.Create(context, this.Namespace, OpcNode.WrapNodeState(content));
                content.NodeId = ContainerLookup.a((IOpcContainer<NodeId>)this.nodeId)?.Content;
            }
        }

        private void InitializeChild(OpcContext context, NodeState content)
        {
            // The id is assigned before the masks are cleared, so the child ends with no pending
            // changes and is marked initialized before its own children are handled.
            AssignNodeId(context, content);

            content.ClearChangeMasks(context);
            content.Initialized = true;

            InitializeChildNodes(context, content);
        }

        private void InitializeChildren(OpcContext context)
        {
            InitializeChildNodes(context, this.nodeState);
        }

        private void InitializeChildNodes(OpcContext context, NodeState content)
        {
            // Children take this node's Namespace, read once before the loop.
            var childrenNamespace = Namespace;

            foreach (NodeState child in content.GetChildren())
            {
                // A child that has an OpcNode wrapper goes through its own Attach, which does
                // nothing if it is already attached. A plain node state is initialized here, and
                // its children are walked in turn.
                if (child.ToOpcNode() is OpcNode delegateNode)
                {
                    delegateNode.Attach(context, childrenNamespace);
                }
                else
                {
                    InitializeChild(context, child);
                }
            }
        }

        /// <summary>
        /// Pushes the resolved identity into the node state. DisplayName is overwritten with the
        /// browse name text, while SymbolicName and Description take that text only when empty.
        /// Example: browse name Pump1 on a state with no description gives DisplayName Pump1 and
        /// Description Pump1. Storing this wrapper in Handle links the node state back to it.
        /// </summary>
        private void SyncToNodeState()
        {
            this.nodeState.NodeId = ContainerLookup.a((IOpcContainer<NodeId>)this.nodeId)?.Content;

            this.nodeState.BrowseName = this.browseName.ContentOrDefault();

            string displayName = this.browseName.Value;
            this.nodeState.DisplayName = (LocalizedText)displayName;

            if (string.IsNullOrEmpty(this.nodeState.SymbolicName))
            {
                this.nodeState.SymbolicName = displayName;
            }

            if (LocalizedText.IsNullOrEmpty(this.nodeState.Description))
            {
                this.nodeState.Description = (LocalizedText)displayName;
            }

            this.nodeState.Handle = this;
        }

        private void Construct(Action<OpcNode> initializer)
        {
            // Values are synced first, so InitializeDefaults and the initializer see them and can
            // override them. InitializeDefaults is a virtual call made from the base constructor,
            // so an override runs before the derived constructor body. A node created under an
            // attached parent is attached right away with the parent's context and namespace.
            SyncToNodeState();

            InitializeDefaults();

            initializer?.Invoke(this);

            if (this.parent is OpcNode node && node.isApplied)
                Attach(node.ResolveContext(), node.Namespace);
        }

        /// <summary>
        /// Presents an IOpcNode that is not an OpcNode as IOpcNodeInfo by forwarding its members to
        /// it.
        /// </summary>
        private sealed class NodeInfoWrapper : IOpcNodeInfo
        {
            private readonly IOpcNode node;
            private NodeInfoWrapper cachedParent;

            internal NodeInfoWrapper(IOpcNode node)
            {
                ArgumentValidator.a(node, StringTable.a(414793813), false);
                this.node = node;
            }

            public OpcNodeCategory Category =>
                this.node.Category;

            public OpcText Description =>
                this.node.Description;

            public OpcText DisplayName =>
                this.node.DisplayName;

            public OpcNodeId Id =>
                this.node.Id;

            public OpcName Name =>
                this.node.Name;

            public IOpcNodeInfo Parent
            {
                get
                {
                    // An OpcNode keeps its own parent rules. For other nodes one wrapper is cached
                    // and rebuilt when the parent object changes, so repeated calls for the same
                    // parent return the same wrapper.
                    if (this.node is OpcNode opcNode)
                        return ((IOpcNodeInfo)opcNode).Parent;

                    var parent = this.node.Parent;
                    if (parent == null)
                        return null;

                    if (this.cachedParent == null || this.cachedParent.node != parent)
                        this.cachedParent = new NodeInfoWrapper(parent);

                    return this.cachedParent;
                }
            }

            public string SymbolicName =>
                this.node.SymbolicName;

            public OpcAttributeWriteAccess UserWriteAccess =>
                this.node.UserWriteAccess;

            public OpcAttributeWriteAccess WriteAccess =>
                this.node.WriteAccess;

            public object AttributeValue(OpcAttribute attribute) =>
                this.node.AttributeValue(attribute);

            public T AttributeValue<T>(OpcAttribute attribute) =>
                this.node.AttributeValue<T>(attribute);

            public IOpcNodeInfo Child(string name) =>
                this.node.Child(name);

            public IOpcNodeInfo Child(OpcName name) =>
                this.node.Child(name);

            public IOpcNodeInfo Child(OpcNamePath path)
            {
                ArgumentValidator.a(path, StringTable.a(414796522), false);

                // Same walk as OpcNode's path lookup: an empty path gives null, and the first
                // missing segment ends the walk with null.
                if (path.Length == 0)
                    return null;

                var self = ContainerLookup.a<IOpcNodeInfo>(this);
                for (int i = 0; i < path.Length; i++)
                {
                    self = self.Child(path[i]);
                    if (self == null)
                        return null;
                }
                return self;
            }

            public IEnumerable<IOpcNodeInfo> Children() =>
                this.node.Children();

            public IEnumerable<OpcReference> References() =>
                this.node.References();
        }

        /// <summary>
        /// Pairs the delegate that creates a template node state with an optional initializer.
        /// LoadNodeState calls Create for the exact type only, and Initialize for that type and for
        /// each base class that has a factory.
        /// </summary>
        internal sealed class NodeFactory
        {
            private readonly Func<OpcContext, NodeState> factory;
            private readonly Action<OpcContext, NodeState> initializer;

            internal NodeFactory(Func<OpcContext, NodeState> factory)
            {
                ArgumentValidator.a(factory, StringTable.a(414781568), false);
                this.factory = factory;
            }

            internal NodeFactory(Func<OpcContext, NodeState> factory, Action<OpcContext, NodeState> initializer)
                : this(factory)
            {
                ArgumentValidator.a(initializer, StringTable.a(414781629), false);
                this.initializer = initializer;
            }

            /// <summary>
            /// Called again on later lookups only while it returns null, since LoadNodeState caches
            /// a non-null result.
            /// </summary>
            public NodeState Create(OpcContext context) =>
                this.factory(context);

            /// <summary>
            /// Does nothing when the factory was registered without an initializer.
            /// </summary>
            public void Initialize(OpcContext context, NodeState node) =>
                this.initializer?.Invoke(context, node);
        }
    }
}
