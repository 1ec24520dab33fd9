using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix;
using Opc.DaldaNix.Server;

/// <summary>
/// The node manager of the stack behind an <see cref="OpcNodeManager"/>: it holds the states of the
/// nodes the <see cref="OpcNodeManager"/> creates and links them into the address space of the server.
/// </summary>
internal sealed partial class NodeHistoryManager : CustomNodeManager2, IOpcNamespaceResolver
{
    #region Private Fields

    private readonly OpcNodeManager owner;
    private readonly IOpcNamespaceResolver namespaceResolver;
    private IDictionary<NodeId, IList<IReference>> pendingReferences;

    #endregion

    #region Constructors

    internal NodeHistoryManager(OpcNodeManager owner, IServerInternal server, ApplicationConfiguration configuration, IOpcNamespaceResolver namespaceResolver)
        : base(server, configuration)
    {
        this.owner = owner;
        this.namespaceResolver = namespaceResolver;

        this.SetNamespaces(owner.Namespaces.Select(item => item.Value).ToArray());
        owner.ResolveNamespaces(namespaceResolver);
    }

    #endregion

    #region Internal Properties

    /// <summary>
    /// Gets the node manager the manager works for.
    /// </summary>
    internal OpcNodeManager Target => this.owner;

    #endregion

    #region Internal Methods

    /// <summary>
    /// Gets the application instance that owns the manager.
    /// </summary>
    internal IOpcApplicationInstance GetApplication() => this.namespaceResolver as IOpcApplicationInstance;

    /// <summary>
    /// Gets the application instance that resolves the namespaces of the manager.
    /// </summary>
    internal IOpcApplicationInstance ProvideResolver() => this.GetApplication();

    /// <summary>
    /// Gets the server the manager is part of.
    /// </summary>
    internal IServerInternal GetServerInternal() => this.Server;

    /// <summary>
    /// Attaches the node to the namespace of the manager.
    /// </summary>
    internal void RegisterNode(IOpcNode node)
    {
        if (node is OpcNode opcNode)
            opcNode.Attach(this.owner.SystemContext, node.Namespace.IsDefault ? this.owner.DefaultNamespace : node.Namespace);
    }

    /// <summary>
    /// Adds the node with its children and links the references the provider supplies.
    /// </summary>
    internal void AddNode(OpcContext context, IOpcNode node, OpcNodeReference.ReferenceMapProvider referenceMapProvider)
    {
        this.RegisterNode(node);

        var nodeState = GetNodeState(node);
        if (nodeState == null)
            return;

        lock (this.Lock)
            this.AddPredefinedNode(this.SystemContext, nodeState);

        var references = referenceMapProvider?.Invoke();
        if (references != null)
            this.LinkReferences(references);
    }

    /// <summary>
    /// Links the node as notifier to the Server object.
    /// </summary>
    internal void AddNotifierNode(IOpcNode node)
    {
        var nodeState = GetNodeState(node);
        if (nodeState != null)
            this.AddRootNotifier(nodeState);
    }

    /// <summary>
    /// Adds the node if it is not yet part of the manager.
    /// </summary>
    internal void ImplementNode(IOpcNode node)
    {
        var nodeState = GetNodeState(node);
        if (nodeState != null && this.Find(nodeState.NodeId) == null)
            this.AddNode(this.owner.SystemContext, node, null);
    }

    /// <summary>
    /// Removes the node with its children; the references it had go into the collection.
    /// </summary>
    internal void RemoveNode(OpcContext context, IOpcNode node, OpcLocalReferenceCollection references)
    {
        var nodeState = GetNodeState(node);
        if (nodeState == null)
            return;

        var referencesToRemove = new List<LocalReference>();
        this.RemovePredefinedNode(this.SystemContext, nodeState, referencesToRemove);

        if (references != null)
        {
            foreach (var reference in referencesToRemove)
                references.Add(new OpcLocalReference(reference));
        }
    }

    /// <summary>
    /// Removes the link of the notifier from the Server object.
    /// </summary>
    internal void RemoveNotifierNode(IOpcNode node)
    {
        var nodeState = GetNodeState(node);
        if (nodeState != null)
            this.RemoveRootNotifier(nodeState);
    }

    /// <summary>
    /// Replaces the node of the same id by the node.
    /// </summary>
    internal void ReplaceNode(IOpcNode node)
    {
        var nodeState = GetNodeState(node);
        if (nodeState == null)
            return;

        lock (this.Lock)
        {
            if (this.Find(nodeState.NodeId) is NodeState existing && existing != nodeState)
                this.RemovePredefinedNode(this.SystemContext, existing, new List<LocalReference>());

            this.AddPredefinedNode(this.SystemContext, nodeState);
        }
    }

    /// <summary>
    /// Reports the new value of the property to the items that monitor it.
    /// </summary>
    internal void ReportPropertyChange(ISystemContext systemContext, PropertyState property, object oldValue, object newValue)
    {
        if (!Utils.IsEqual(oldValue, newValue))
            property.ClearChangeMasks(systemContext, false);
    }

    #endregion

    #region Address Space

    /// <inheritdoc />
    public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
    {
        base.CreateAddressSpace(externalReferences);

        this.pendingReferences = externalReferences;
        try
        {
            var nodeSets = (this.owner.ImportNodes() ?? Enumerable.Empty<OpcNodeSet>()).ToArray();
            foreach (var nodeSet in nodeSets)
            {
                foreach (var state in nodeSet.ImportNodeStates(this.SystemContext))
                    this.AddPredefinedNode(this.SystemContext, state);
            }
            if (nodeSets.Length > 0)
                this.AddReverseReferences(externalReferences);

            var references = new OpcNodeReferenceCollection();
            var nodes = (this.owner.CreateNodes(references) ?? Enumerable.Empty<IOpcNode>()).ToArray();

            foreach (var node in nodes)
                this.AddNode(this.owner.SystemContext, node, null);

            this.LinkReferences(references.ExportReferences());
        }
        finally
        {
            this.pendingReferences = null;
        }
    }

    #endregion

    #region IOpcNamespaceResolver

    public OpcNamespace Resolve(OpcNamespace @namespace) => this.namespaceResolver.Resolve(@namespace);

    public int ResolveIndex(string uri) => this.namespaceResolver.ResolveIndex(uri);

    public string ResolveValue(int index) => this.namespaceResolver.ResolveValue(index);

    #endregion

    #region Private Methods

    /// <summary>
    /// Adds the references whose source is a node of the manager; the others go to the table of the
    /// server while the address space is created, and to the master node manager later.
    /// </summary>
    private void LinkReferences(IDictionary<NodeId, IList<IReference>> references)
    {
        this.AddReferences(references);
        if (references.Count == 0)
            return;

        if (this.pendingReferences == null)
        {
            foreach (var entry in references)
                this.Server.NodeManager?.AddReferences(entry.Key, entry.Value);
            return;
        }

        foreach (var entry in references)
        {
            if (!this.pendingReferences.TryGetValue(entry.Key, out var list))
                this.pendingReferences[entry.Key] = list = new List<IReference>();

            foreach (var reference in entry.Value)
                list.Add(reference);
        }
    }

    private static NodeState GetNodeState(IOpcNode node) =>
        (node as IOpcContainer<NodeState>)?.Content;

    #endregion
}
