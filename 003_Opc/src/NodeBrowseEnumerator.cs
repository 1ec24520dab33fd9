/*
 * Enumerates the nodes of an OPC UA address space reached from a start node, browsing forward to
 * children or inversely to parents through the start node's browse context. The first MoveNext
 * does all server work: GetBatchSequence splits the nodes to browse into request batches,
 * BrowseNodes and BrowseLevel send Browse calls pass by pass and retry targets answered with
 * BadNoContinuationPoints, AddReferences turns each returned reference into a typed node info and
 * follows continuation points, and ReadAttributes can then fetch requested attributes in one read.
 * Results collect in the start node's child or parent list, which Current indexes by position;
 * Reset clears that list so the next MoveNext browses again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Services;

internal sealed partial class NodeBrowseEnumerator : IEnumerator<OpcNodeInfo>
{
    /// <summary>
    /// True unless the context's options equal exactly IncludeReferenceTypeId; every browse
    /// description receives it as its include-subtypes flag.
    /// </summary>
    private readonly Boolean includeReferences;
    /// <summary>
    /// Set to Unspecified in the constructor and copied into every browse description as its
    /// category.
    /// </summary>
    private readonly OpcNodeCategory nodeCategory;
    private readonly OpcBrowseOptions browseOptions;
    /// <summary>
    /// -1 means no MoveNext yet; that value also triggers the one-time browse and is restored by
    /// Reset.
    /// </summary>
    private Int32 position;
    private readonly OpcBrowseNodeContext browseContext;
    private readonly OpcBrowseDirection direction;
    private readonly OpcNodeInfo startNode;

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="NodeBrowseEnumerator" /> Klasse.
    /// </summary>
    public NodeBrowseEnumerator(OpcNodeInfo node, OpcBrowseDirection direction)
    {
        // The node is checked by Guard before its Context is read below.
        Guard.ThrowIfNullDeep(node, nameof(node), false);

        this.startNode = node;
        this.direction = direction;

        var context = node.Context;
        this.browseContext = context;

        this.nodeCategory = OpcNodeCategory.Unspecified;
        this.browseOptions = context.Options;
        // Worked case: options equal to IncludeReferenceTypeId give false; any other value,
        // combined flags included, gives true.
        this.includeReferences = this.browseOptions != OpcBrowseOptions.IncludeReferenceTypeId;

        this.position = -1;
    }

    /// <summary>
    /// Gibt den dieser Enumeration zugehörigen Browse-Kontext zurück.
    /// </summary>
    public OpcBrowseNodeContext GetBrowseContext()
    {
        return this.browseContext;
    }

    /// <summary>
    /// Gibt die Suchrichtung dieser Enumeration zurück.
    /// </summary>
    public OpcBrowseDirection GetDirection()
    {
        return this.direction;
    }

    /// <summary>
    /// Gibt den zur Enumeration zugehörigen Knoten zurück.
    /// </summary>
    public OpcNodeInfo GetStartNode()
    {
        return this.startNode;
    }

    #region IDisposable

    /// <summary>
    /// Gibt alle von der aktuellen Instanz in Anspruch genommenen Ressourcen frei.
    /// </summary>
    public void Dispose()
    {
        DisposeCore(true);
        // DisposeCore releases nothing, so disposing only suppresses finalization.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gibt alle von der aktuellen Instanz in Anspruch genommenen Ressourcen frei.
    /// </summary>
    /// <param name="disposing">
    /// <see langword="true" />, um verwaltete und nicht verwaltete Ressourcen freizugeben;
    /// <see langword="false" />, um nur nicht verwaltete Ressourcen freizugeben.
    /// </param>
    protected void DisposeCore(Boolean disposing)
    {
    }

    #endregion

    #region IEnumerator<OpcNodeInfo>

    /// <summary>
    /// Gibt die Referenz des Knotens im aktuellen Index zurück.
    /// </summary>
    #nullable disable

    public OpcNodeInfo Current
    {
        get
        {
            try
            {
                // Reads the start node's child list (forward) or parent list (inverse) at the
                // current position.
                return GetResultNodes()[this.position];
            }
            catch (IndexOutOfRangeException)
            {
                // An IndexOutOfRangeException from the lookup is rethrown as
                // InvalidOperationException.
                throw new InvalidOperationException();
            }
        }
    }

    #nullable restore

    /// <summary>
    /// Gibt die Referenz des Knotens im aktuellen Index zurück.
    /// </summary>
    #nullable disable

    System.Object IEnumerator.Current => Current;

    #nullable restore

    /// <summary>
    /// Rückt die Enumeratorposition auf den nächsten Index vor.
    /// </summary>
    /// <returns>
    /// <see langword="true" />, wenn der Enumerator erfolgreich auf den nächsten
    /// Index vorrücken konnte., <see langword="false" />, wenn der Enumerator an
    /// das Ende der Enumeration angelangt ist.
    /// </returns>
    public Boolean MoveNext()
    {
        // Only the first call after construction or Reset browses the server; later calls just
        // advance the index.
        if (this.position == -1)
        {
            LoadBatches();

            // Attributes are read only when the context requests any, and only after all browsing
            // is finished.
            if (GetBrowseContext().Attributes != OpcAttributes.None)
            {
                ReadAttributes();
            }
        }

        this.position++;

        // With three result nodes, calls return true at positions 0, 1 and 2 and false at 3.
        return this.position < GetResultNodes().Count;
    }

    /// <summary>
    /// Setzt den Enumerator auf seine Anfangsposition zurück, bei welcher der Enumerator
    /// vor dem ersten Index positioniert ist.
    /// </summary>
    public void Reset()
    {
        this.position = -1;
        // Clearing the start node's list makes the next MoveNext rebuild it instead of appending
        // to stale entries.
        GetResultNodes().Clear();
    }

    #endregion

    private void LoadBatches()
    {
        // Batches are browsed one after another; each is complete, retries included, before the
        // next is drawn.
        foreach (var browseNodes in GetBatchSequence())
        {
            BrowseNodes(browseNodes);
        }
    }

    /// <summary>
    /// Browses one batch of (node, browse descriptions) pairs until no target needs retrying.
    /// </summary>
    private void BrowseNodes(IEnumerable<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)> browseNodes)
    {
        // Each pass browses one level of pending requests; only targets answered with
        // BadNoContinuationPoints are queued again, so the loop ends once a level yields none.
        while (browseNodes.Any())
        {
            // A new list per pass, so the next pass holds only this pass's retries.
            var targetNodesToBrowse = new List<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)>();

            BrowseLevel(browseNodes, targetNodesToBrowse);

            browseNodes = targetNodesToBrowse;
        }
    }

    private void BrowseLevel(IEnumerable<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)> browseNodes, List<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)> targetNodesToBrowse)
    {
        // All descriptions of all pairs are flattened into one Browse call; the results are
        // matched back by position.
        var targetNodes = browseNodes.SelectMany((browseNode) => browseNode.TargetNodes);
        var results = BrowseNodes(targetNodes);
        // Decides below whether the children or parents loaded flag is set.
        var forward = GetDirection() == OpcBrowseDirection.Forward;
        Int32 i = 0;

        foreach (var (Node, TargetNodes) in browseNodes)
        {
            OpcNodeInfo browseNode = Node;
            var nextTargetNodes = new List<OpcBrowseNode>();

            for (Int32 j = 0; j < TargetNodes.Length; j++)
            {
                var targetNode = TargetNodes[j];
                // i is the offset of this pair in the flat result list: with pairs of 2 and 3
                // targets, the second pair's j = 1 reads results[3].
                var result = results[i + j];

                // Usable results add references; results not done (BadNoContinuationPoints) are
                // queued for the next pass; everything else is dropped.
                if (ShouldFollowResult(result, out Boolean done))
                {
                    AddReferences(browseNode, result);
                }
                else if (!done)
                {
                    nextTargetNodes.Add(targetNode);
                }

                // The flag is set for each target whatever its outcome, including targets queued
                // for retry.
                if (forward)
                {
                    browseNode.SetChildrenLoaded(true);
                }
                else
                {
                    browseNode.SetParentsLoaded(true);
                }
            }

            if (nextTargetNodes.Count > 0)
            {
                // Only the targets that need retrying are sent again, still attached to the same
                // node.
                targetNodesToBrowse.Add(new(browseNode, nextTargetNodes.ToArray()));
            }

            // Moves the offset past this pair's results so the next pair starts at its own first
            // result.
            i += TargetNodes.Length;
        }
    }

    /// <summary>
    /// Picks the node info subclass from the reference's node category and, for objects and
    /// variables, its type definition id.
    /// </summary>
    private OpcNodeInfo CreateNodeInfo(OpcNodeInfo parentNode, OpcReferenceDescription reference)
    {
        OpcNodeInfo? node = null;

        switch (reference.Category)
        {
            case OpcNodeCategory.Method:
                // Forward browsing links the new node to its parent node; inverse browsing gives
                // it only the parent's context.
                if (GetDirection() == OpcBrowseDirection.Forward)
                {
                    node = new OpcMethodNodeInfo(parentNode, reference);
                }
                else
                {
                    node = new OpcMethodNodeInfo(parentNode.Context, reference);
                }

                break;
            case OpcNodeCategory.Object:
                // Objects typed DataTypeEncodingType or DataTypeSystemType get dedicated classes;
                // other objects fall through to OpcObjectNodeInfo.
                if (reference.TypeDefinitionId == ObjectTypeIds.DataTypeEncodingType)
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcDataTypeEncodingNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcDataTypeEncodingNodeInfo(parentNode.Context, reference);
                    }
                }
                else if (reference.TypeDefinitionId == ObjectTypeIds.DataTypeSystemType)
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcDataTypeSystemNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcDataTypeSystemNodeInfo(parentNode.Context, reference);
                    }
                }
                else
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcObjectNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcObjectNodeInfo(parentNode.Context, reference);
                    }
                }

                break;
            case OpcNodeCategory.Variable:
                // AnalogItem, DataTypeDescription and DataTypeDictionary variables get dedicated
                // classes; other variables become OpcVariableNodeInfo.
                if (reference.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcAnalogItemNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcAnalogItemNodeInfo(parentNode.Context, reference);
                    }
                }
                else if (reference.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcDataTypeDescriptionNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcDataTypeDescriptionNodeInfo(parentNode.Context, reference);
                    }
                }
                else if (reference.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcDataTypeDictionaryNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcDataTypeDictionaryNodeInfo(parentNode.Context, reference);
                    }
                }
                else
                {
                    if (GetDirection() == OpcBrowseDirection.Forward)
                    {
                        node = new OpcVariableNodeInfo(parentNode, reference);
                    }
                    else
                    {
                        node = new OpcVariableNodeInfo(parentNode.Context, reference);
                    }
                }

                break;
            case OpcNodeCategory.DataType:
                if (GetDirection() == OpcBrowseDirection.Forward)
                {
                    node = new OpcDataTypeNodeInfo(parentNode, reference);
                }
                else
                {
                    node = new OpcDataTypeNodeInfo(parentNode.Context, reference);
                }

                break;
            case OpcNodeCategory.ObjectType:
                if (GetDirection() == OpcBrowseDirection.Forward)
                {
                    node = new OpcObjectTypeNodeInfo(parentNode, reference);
                }
                else
                {
                    node = new OpcObjectTypeNodeInfo(parentNode.Context, reference);
                }

                break;
            case OpcNodeCategory.VariableType:
                if (GetDirection() == OpcBrowseDirection.Forward)
                {
                    node = new OpcVariableTypeNodeInfo(parentNode, reference);
                }
                else
                {
                    node = new OpcVariableTypeNodeInfo(parentNode.Context, reference);
                }

                break;
            // Any other category becomes a plain OpcNodeInfo.
            default:
                if (GetDirection() == OpcBrowseDirection.Forward)
                {
                    node = new OpcNodeInfo(parentNode, reference);
                }
                else
                {
                    node = new OpcNodeInfo(parentNode.Context, reference);
                }

                break;
        }

        return node;
    }

    /// <summary>
    /// Appends one node info per returned reference to the parent's child or parent list, then
    /// pages through continuation points.
    /// </summary>
    private void AddReferences(OpcNodeInfo parentNode, BrowseResult browseResult)
    {
        // Uncertain results pass ShouldFollowResult but add nothing here, because only good status
        // codes continue.
        if (!StatusCode.IsGood(browseResult.StatusCode))
        {
            return;
        }

        if (browseResult.References.Count == 0)
        {
            return;
        }

        var node = parentNode;
        // The list is chosen by direction: children for forward, parents for inverse.
        var nodes = GetReferenceList(node);

        foreach (var reference in browseResult.References)
        {
            var outputNode = CreateNodeInfo(node, new(reference));
            nodes.Add(outputNode);
        }

        // A continuation point means the server returned only part of the references; the rest is
        // fetched with BrowseNext.
        if (browseResult.ContinuationPoint != null)
        {
            var moreResults = BrowseNextPage(browseResult.ContinuationPoint);

            for (Int32 i = 0; i < moreResults.Count; i++)
            {
                // Each further page goes through the same checks and may carry another
                // continuation point, so paging recurses until none is left.
                AddReferences(node, moreResults[i]);
            }
        }
    }

    /// <summary>
    /// Walks the source-node chain upward: for C with source B and B with source A, the result is 2
    /// with root A; without a source it is 0 with root null.
    /// </summary>
    private Int32 CountAncestors(OpcNodeInfo node, out OpcNodeInfo root)
    {
        root = null!;

        var depth = 0;
        var parent = node.GetSourceNode();

        while (parent != null)
        {
            depth++;
            root = parent;

            parent = parent.GetSourceNode();
        }

        return depth;
    }

    /// <summary>
    /// Lists the nodes to be browsed: the child lists (forward) or parent lists (inverse) of every
    /// source node, evaluated lazily.
    /// </summary>
    private IEnumerable<OpcNodeInfo> GetTargetNodes()
    {
        if (GetDirection() == OpcBrowseDirection.Forward)
        {
            return this.GetSourceNodes().SelectMany((browseNode) => browseNode.EnsureChildren());
        }
        else
        {
            return this.GetSourceNodes().SelectMany((browseNode) => browseNode.EnsureParents());
        }
    }

    /// <summary>
    /// Picks which nodes serve as browse sources, based on the start node's source node and the
    /// context's degree.
    /// </summary>
    private IReadOnlyList<OpcNodeInfo> GetSourceNodes()
    {
        var node = GetStartNode();
        var parent = node.GetSourceNode();

        if (parent != null)
        {
            var degree = node.Context.Degree;

            if (GetDirection() == OpcBrowseDirection.Forward)
            {
                if (degree == OpcBrowseNodeDegree.Sibling)
                {
                    // Sibling degree: every child of the start node's source node, the start node
                    // included.
                    return parent.EnsureChildren();
                }
                else if (degree == OpcBrowseNodeDegree.Generation)
                {
                    // Generation degree: every node at the start node's depth below the topmost
                    // ancestor, cousins included.
                    Int32 depth = CountAncestors(node, out OpcNodeInfo root);
                    return CollectLevel(root, depth, 0);
                }
            }
            else if (GetDirection() == OpcBrowseDirection.Inverse && degree == OpcBrowseNodeDegree.Sibling)
            {
                // Inverse browsing with Sibling degree also starts from the source node's
                // children.
                return parent.EnsureChildren();
            }
        }

        // Without a source node, or for any other degree or direction, only the start node is
        // used.
        return new OpcNodeInfo[] { node };
    }

    /// <summary>
    /// Returns the node's child list for forward browsing and its parent list otherwise.
    /// </summary>
    private List<OpcNodeInfo> GetAdjacentNodes(OpcNodeInfo node)
    {
        if (GetDirection() == OpcBrowseDirection.Forward)
        {
            return node.EnsureChildren();
        }

        return node.EnsureParents();
    }

    /// <summary>
    /// Descends from node until reaching depth: for root A and depth 2, CollectLevel(A, 2, 0) calls
    /// CollectLevel(child, 2, 1) for each child, and each returns that child's children.
    /// </summary>
    private IReadOnlyList<OpcNodeInfo> CollectLevel(OpcNodeInfo node, Int32 depth, Int32 index)
    {
        // One level above the target depth, the adjacent list itself is the answer.
        if (depth == index + 1)
        {
            return GetAdjacentNodes(node);
        }

        IReadOnlyList<OpcNodeInfo>? output = default;
        var nodes = GetAdjacentNodes(node);

        foreach (var n in nodes)
        {
            var moreNodes = CollectLevel(n, depth, index + 1);

            if (output == null)
            {
                // The first subtree's nodes are copied into a new List; later subtrees are
                // appended to that same list.
                output = new List<OpcNodeInfo>(moreNodes);
            }
            else
            {
                output.As<List<OpcNodeInfo>>().AddRange(moreNodes);
            }
        }

        // A node without adjacent nodes yields an empty array instead of null.
        return output ?? Array.Empty<OpcNodeInfo>();
    }

    /// <summary>
    /// The result list is the start node's own child or parent list, so results and Current share
    /// one storage.
    /// </summary>
    private IList<OpcNodeInfo> GetResultNodes()
    {
        return GetAdjacentNodes(GetStartNode());
    }

    /// <summary>
    /// AddReferences appends into this list, so new references land directly in the node's child or
    /// parent list.
    /// </summary>
    private IList<OpcNodeInfo> GetReferenceList(OpcNodeInfo node)
    {
        return GetAdjacentNodes(node);
    }

    /// <summary>
    /// Reads every requested attribute of every browsed node in one read call and stores the values
    /// on each node.
    /// </summary>
    private void ReadAttributes()
    {
        var context = GetBrowseContext();
        var attributes = context.Attributes.EnumerateAttributes().ToArray();
        var nodes = GetTargetNodes().ToArray();
        // Requests are node-major: all attributes of the first node, then all of the second.
        var readNodes = new List<OpcReadNode>(nodes.Length * attributes.Length);

        for (var i = 0; i < nodes.Length; i++)
        {
            var nodeId = nodes[i].NodeId;

            for (var j = 0; j < attributes.Length; j++)
            {
                readNodes.Add(new(nodeId, attributes[j]));
            }
        }

        var client = context.Client;
        var n = 0;
        // Values come back in request order, which the loop below relies on.
        var results = client.ReadNodes(readNodes).ToArray();

        for (var i = 0; i < nodes.Length; i++)
        {
            var attrInfos = nodes[i].EnsureAttributes();

            for (Int32 j = 0; j < attributes.Length; j++)
            {
                // n is the node's offset: with 3 attributes, node 1 reads results[3] to
                // results[5].
                var value = results[n + j];

                // An attribute that does not apply to the node is skipped; other values, bad ones
                // included, are stored.
                if (value.Status.IsBad && value.Status.Code == OpcStatusCode.BadAttributeInvalid)
                {
                    continue;
                }

                var id = attributes[j];

                // The attribute id is stored as an Int32 next to its read value.
                attrInfos.Add(new((Int32)id, value));
            }

            // Moves the offset past this node's attribute results.
            n += attributes.Length;
        }
    }

    /// <summary>
    /// Builds one browse description from sourceNode toward a single target id, carrying direction,
    /// options, category and the include-subtypes flag.
    /// </summary>
    private OpcBrowseNode CreateBrowseNode(OpcNodeId sourceNode, OpcNodeId targetNodeId)
    {
        var targetNode = new OpcBrowseNode(sourceNode, new OpcNodeId[] { targetNodeId })
        {
            Category = this.nodeCategory
        };

        targetNode.SetBrowseDirection(GetDirection());
        targetNode.Options = this.browseOptions;
        targetNode.SetIncludeSubtypes(this.includeReferences);

        return targetNode;
    }

    /// <summary>
    /// Pairs a node with one browse description per target id, all using that node's id as source.
    /// </summary>
    private (OpcNodeInfo Node, OpcBrowseNode[] TargetNodes) CreateBrowseBatch(OpcNodeInfo node, OpcNodeId[] targetNodeIds)
    {
        var targetNodes = new OpcBrowseNode[targetNodeIds.Length];

        for (var i = 0; i < targetNodeIds.Length; i++)
        {
            var targetNodeId = targetNodeIds[i];
            var targetNode = CreateBrowseNode(node.NodeId, targetNodeId);

            targetNodes[i] = targetNode;
        }

        return (node, targetNodes);
    }

    /// <summary>
    /// Lazily yields one batch per source node, each built from the same target ids.
    /// </summary>
    private IEnumerable<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)> BrowseBatches(IEnumerable<OpcNodeInfo> sourceNodes, OpcNodeId[] targetNodeIds)
    {
        foreach (var node in sourceNodes)
        {
            yield return CreateBrowseBatch(node, targetNodeIds);
        }
    }

    /// <summary>
    /// Returns true only for a non-bad result with references; done is false only for
    /// BadNoContinuationPoints so that target is retried.
    /// </summary>
    private Boolean ShouldFollowResult(BrowseResult browseResult, out Boolean done)
    {
        done = true;

        if (StatusCode.IsBad(browseResult.StatusCode) || browseResult.References.Count == 0)
        {
            if (browseResult.StatusCode == StatusCodes.BadNoContinuationPoints)
            {
                done = false;
            }

            return false;
        }

        // done is still true here, so a usable result returns true.
        return done;
    }

    /// <summary>
    /// One Browse service call against the context's view for all given descriptions.
    /// </summary>
    private BrowseResultCollection BrowseNodes(IEnumerable<OpcBrowseNode> targetNodeIds)
    {
        var context = GetBrowseContext();
        IOpcBrowseService client = context.Client;

        return client.Browse(context.View, targetNodeIds);
    }

    /// <summary>
    /// Lazily yields groups of pairs for LoadBatches, bounded by the context's per-request node
    /// limit.
    /// </summary>
    private IEnumerable<IEnumerable<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)>> GetBatchSequence()
    {
        var context = GetBrowseContext();
        var maxNodesPerRequest = context.NodesPerRequestLimit;

        var browseNodes = this.GetTargetNodes();
        var browseNodesChunk = new List<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)>();

        foreach (var browseNode in browseNodes)
        {
            // AddTargetNodes may add the node to the current chunk and returns node ids that still
            // need browsing.
            var nodeIdsToBrowse = AddTargetNodes(maxNodesPerRequest, browseNodesChunk, browseNode);

            if (nodeIdsToBrowse.Count > 0)
            {
                // When ids come back, this node's entries are taken out of the chunk so its ids
                // are browsed only in the batches below.
                _ = browseNodesChunk.RemoveAll((chunkNode) => chunkNode.Node == browseNode);

                // A chunk emptied by RemoveAll is still yielded, but BrowseNodes makes no call for
                // an empty sequence.
                yield return browseNodesChunk;
                // A new list is started so the chunk already handed out gets no further entries.
                browseNodesChunk = new List<(OpcNodeInfo Node, OpcBrowseNode[] TargetNodes)>();

                foreach (var nodeIds in GetNodeIdGroups(maxNodesPerRequest, nodeIdsToBrowse))
                {
                    // Each id group from GetNodeIdGroups becomes its own batch with this node as
                    // the only pair.
                    yield return new[] { CreateBrowseBatch(browseNode, nodeIds) };
                }
            }
        }

        if (browseNodesChunk.Count > 0)
        {
            // Whatever was gathered after the last split is sent as the final batch.
            yield return browseNodesChunk;
        }
    }

    /// <summary>
    /// Requests the next page of references for a single continuation point.
    /// </summary>
    private BrowseResultCollection BrowseNextPage(byte[] continuationPoint)
    {
        var context = GetBrowseContext();
        IOpcBrowseNextService client = context.Client;

        return client.BrowseNext(new[] { continuationPoint });
    }
}
