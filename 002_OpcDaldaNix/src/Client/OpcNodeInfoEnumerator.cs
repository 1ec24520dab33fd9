/*
 * Lazily browses the children (forward) or parents (inverse) of an OPC UA node and enumerates
 * them. On the first MoveNext it picks the nodes to browse: the node alone, its siblings, or its
 * whole generation. It splits them into batches sized by the server's browse limit and sends one
 * Browse call per batch, with one description per node and reference type. It retries descriptions
 * refused for lack of continuation points and follows continuation points with BrowseNext. Found
 * nodes are appended to each browsed node's child or parent list, requested attributes can then be
 * read in one call, and enumeration walks the start node's own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UaStatusCode = Opc.Ua.StatusCode;

namespace Opc.DaldaNix.Client
{
    internal class OpcNodeInfoEnumerator:
        IEnumerator<OpcNodeInfo>
    {
        /// <summary>
        /// Defaults to true unless the context leaves it unset and the options equal
        /// IncludeReferenceTypeId exactly.
        /// </summary>
        private readonly Boolean includeSubtypes;
        /// <summary>
        /// Always Unspecified here, so browse descriptions never filter by node class.
        /// </summary>
        private readonly OpcNodeCategory category;
        private readonly OpcBrowseOptions options;
        /// <summary>
        /// Position in the start node's child or parent list; -1 means browsing has not happened
        /// yet, and MoveNext uses that to trigger it.
        /// </summary>
        private Int32 index;

        //--------------------------------------------------------------------------------
        // Constructors
        public OpcNodeInfoEnumerator(OpcNodeInfo node, OpcBrowseDirection direction)
        {
            ThrowIf.Argument.IsNull(node, nameof(node));

            Node = node;
            Direction = direction;

            var context = node.Context;

            Context = context;
            this.category = OpcNodeCategory.Unspecified;
            this.options = context.Options;
            // An explicit IncludeSubtypes on the context wins over the options-derived default.
            this.includeSubtypes = context.IncludeSubtypes ?? (this.options != OpcBrowseOptions.IncludeReferenceTypeId);
            this.index = -1;
        }

        //--------------------------------------------------------------------------------
        // Properties
        public OpcBrowseNodeContext Context { get; }

        //--------------------------------------------------------------------------------
        // Enumerator
        public OpcNodeInfo Current
        {
            // Reads straight from the live list that browsing filled; nothing is cached in the
            // enumerator.
            get
            {
                try
                {
                    return GetNodesToEnumerate()[this.index];
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException)
                {
                    // An index of -1 (before the first MoveNext) or past the end comes out as
                    // InvalidOperationException, as IEnumerator requires.
                    throw new InvalidOperationException();
                }
            }
        }

        Object System.Collections.IEnumerator.Current => Current;

        //--------------------------------------------------------------------------------
        // Properties
        public OpcBrowseDirection Direction { get; }

        public OpcNodeInfo Node { get; }
        
        //--------------------------------------------------------------------------------
        // Enumerator: Methods
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public Boolean MoveNext()
        {
            // Browsing and attribute reading run once, on the first call, before the index moves
            // to 0.
            if (this.index == -1)
            {
                Browse();

                if (Context.Attributes != OpcAttributes.None)
                {
                    ReadAttributes();
                }
            }

            this.index += 1;
            // An empty browse result makes the very first call return false.
            return this.index < GetNodesToEnumerate().Count;
        }

        public void Reset()
        {
            this.index = -1;
            // Empties the start node's list so the next MoveNext browses again instead of
            // enumerating stale entries.
            GetNodesToEnumerate().Clear();
        }

        //--------------------------------------------------------------------------------
        // Methods
        protected virtual void Dispose(Boolean disposing)
        {
        }

        //--------------------------------------------------------------------------------
        // Browse
        private void Browse()
        {
            // Batches are produced lazily, so each batch's browse tasks are built just before that
            // batch is sent.
            var browseTasks = PartitionBrowse();

            foreach (var tasks in browseTasks)
            {
                Browse(tasks);
            }
        }

        private void Browse(IEnumerable<ValueTuple<OpcNodeInfo, OpcBrowseNode[]>> tasks)
        {
            // Each round re-sends only the descriptions that the previous round left unprocessed;
            // the loop ends once a round leaves none.
            while (tasks.Any())
            {
                var unprocessedTasks = new List<(OpcNodeInfo NodeInfo, OpcBrowseNode[] Nodes)>();
                Browse(tasks, unprocessedTasks);
                tasks = unprocessedTasks;
            }
        }

        private void Browse(IEnumerable<ValueTuple<OpcNodeInfo, OpcBrowseNode[]>> tasks, List<(OpcNodeInfo NodeInfo, OpcBrowseNode[] Nodes)> unprocessedTasks)
        {
            // All descriptions of all tasks go into one service call; the results come back in the
            // same flattened order.
            var actualNodesToBrowse = tasks.SelectMany(item => item.Item2);
            var actualBrowseResults = InitiateBrowsing(actualNodesToBrowse);

            var isForward = this.Direction == OpcBrowseDirection.Forward;
            var offset = 0;

            foreach (var (nodeToBrowse, currentNodesToBrowse) in tasks)
            {
                var actualNodesToProceed = new List<OpcBrowseNode>();

                for (var j = 0; j < currentNodesToBrowse.Length; j++)
                {
                    var nodeToBrowseItem = currentNodesToBrowse[j];
                    // offset is the start of this task's descriptions in the flattened results.
                    // With two nodes of three reference types each, node A uses results 0–2 and
                    // node B uses results 3–5.
                    var actualResult = actualBrowseResults[offset + j];

                    if (EvaluateBrowseResult(actualResult, out var isProcessed))
                    {
                        ExpandNode(nodeToBrowse, actualResult);
                    }
                    else if (!isProcessed)
                    {
                        // Only a description the server refused for lack of continuation points is
                        // queued for the next round; other failures are dropped.
                        actualNodesToProceed.Add(nodeToBrowseItem);
                    }

                    // The browsed flag is set for every description, whether it succeeded, failed
                    // or was queued again.
                    if (isForward)
                    {
                        nodeToBrowse.InternalChildrenBrowsed = true;
                    }
                    else
                    {
                        nodeToBrowse.InternalParentsBrowsed = true;
                    }
                }

                if (actualNodesToProceed.Count != 0)
                {
                    unprocessedTasks.Add(new ValueTuple<OpcNodeInfo, OpcBrowseNode[]>(nodeToBrowse, actualNodesToProceed.ToArray()));
                }

                // Advances past this task's descriptions even if some were queued, so the next
                // task lines up with its own results.
                offset += currentNodesToBrowse.Length;
            }
        }

        /// <summary>
        /// Chooses the node info type from the reference's node class, and for objects and
        /// variables also from the type definition. Forward browsing builds the node from the
        /// source node itself, while inverse browsing passes only the source's context. Node
        /// classes not handled here get a plain OpcNodeInfo.
        /// </summary>
        internal OpcNodeInfo CreateNode(OpcNodeInfo source, OpcReferenceDescription reference)
        {
            OpcNodeInfo node = null;

            switch (reference.Category)
            {
                case OpcNodeCategory.Method:

                    if (this.Direction == OpcBrowseDirection.Forward)
                    {
                        node = new OpcMethodNodeInfo(source, reference);
                    }
                    else
                    {
                        node = new OpcMethodNodeInfo(source.Context, reference);
                    }

                    break;

                case OpcNodeCategory.Object:

                    switch (reference.TypeDefinitionId)
                    {
                        case var id when id == (OpcNodeId)Opc.Ua.ObjectTypeIds.DataTypeEncodingType:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcDataTypeEncodingNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcDataTypeEncodingNodeInfo(source.Context, reference);
                            }

                            break;

                        case var id when id == (OpcNodeId)Opc.Ua.ObjectTypeIds.DataTypeSystemType:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcDataTypeSystemNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcDataTypeSystemNodeInfo(source.Context, reference);
                            }

                            break;

                        default:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcObjectNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcObjectNodeInfo(source.Context, reference);
                            }

                            break;
                    }

                    break;

                case OpcNodeCategory.Variable:

                    switch (reference.TypeDefinitionId)
                    {
                        case var id when id == OpcVariableTypes.AnalogItemId:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcAnalogItemNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcAnalogItemNodeInfo(source.Context, reference);
                            }

                            break;

                        case var id when id == OpcVariableTypes.DataTypeDescriptionId:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcDataTypeDescriptionNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcDataTypeDescriptionNodeInfo(source.Context, reference);
                            }

                            break;

                        case var id when id == OpcVariableTypes.DataTypeDictionaryId:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcDataTypeDictionaryNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcDataTypeDictionaryNodeInfo(source.Context, reference);
                            }

                            break;

                        default:

                            if (this.Direction == OpcBrowseDirection.Forward)
                            {
                                node = new OpcVariableNodeInfo(source, reference);
                            }
                            else
                            {
                                node = new OpcVariableNodeInfo(source.Context, reference);
                            }

                            break;
                    }

                    break;

                case OpcNodeCategory.DataType:

                    if (this.Direction == OpcBrowseDirection.Forward)
                    {
                        node = new OpcDataTypeNodeInfo(source, reference);
                    }
                    else
                    {
                        node = new OpcDataTypeNodeInfo(source.Context, reference);
                    }

                    break;

                case OpcNodeCategory.ObjectType:

                    if (this.Direction == OpcBrowseDirection.Forward)
                    {
                        node = new OpcObjectTypeNodeInfo(source, reference);
                    }
                    else
                    {
                        node = new OpcObjectTypeNodeInfo(source.Context, reference);
                    }

                    break;

                case OpcNodeCategory.VariableType:

                    if (this.Direction == OpcBrowseDirection.Forward)
                    {
                        node = new OpcVariableTypeNodeInfo(source, reference);
                    }
                    else
                    {
                        node = new OpcVariableTypeNodeInfo(source.Context, reference);
                    }

                    break;

                default:

                    if (this.Direction == OpcBrowseDirection.Forward)
                    {
                        node = new OpcNodeInfo(source, reference);
                    }
                    else
                    {
                        node = new OpcNodeInfo(source.Context, reference);
                    }

                    break;
            }

            return node;
        }

        private void ExpandNode(OpcNodeInfo nodeToBrowse, Opc.Ua.BrowseResult result)
        {
            // Requires a Good status; EvaluateBrowseResult only rules out Bad, so an uncertain
            // result with references is not expanded here.
            if (UaStatusCode.IsGood(result.StatusCode) && result.References.Count != 0)
            {
                // Children or parents are appended to the browsed node's own live list, which is
                // the list later enumerated or read.
                var nodesToExpand = GetNodesToExpand(nodeToBrowse);

                foreach (var reference in result.References)
                {
                    nodesToExpand.Add(CreateNode(nodeToBrowse, new OpcReferenceDescription(reference)));
                }

                // Dealing with continuation points (browsing partial results)
                var continuationPoint = result.ContinuationPoint;

                if (continuationPoint != null)
                {
                    // BrowseNext returns one result per continuation point passed in; each is
                    // expanded recursively, and the recursion continues while results carry
                    // further continuation points.
                    var nextResults = ProceedBrowsing(continuationPoint);

                    for (var i = 0; i < nextResults.Count; i++)
                    {
                        ExpandNode(nodeToBrowse, nextResults[i]);
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        // Browse: Methods
        private Int32 CalculateGeneration(OpcNodeInfo node, out OpcNodeInfo rootNode)
        {
            // Counts the hops along InternalSource. For root → A → B, calling with B gives 2 with
            // rootNode = root; a node with no source gives 0 and null.
            rootNode = null;

            var generation = 0;
            var currentNode = node.InternalSource;

            while (currentNode != null)
            {
                generation += 1;
                rootNode = currentNode;
                currentNode = currentNode.InternalSource;
            }

            return generation;
        }

        private IEnumerable<OpcNodeInfo> GetBrowsedNodes()
        {
            if (this.Direction == OpcBrowseDirection.Forward)
            {
                // After browsing, these are the nodes found under every browsed node, not only
                // under the start node; ReadAttributes uses them.
                return GetNodesToBrowse().SelectMany(nodes => nodes.InternalChildren, (nodes, child) => child);
            }

            return GetNodesToBrowse().SelectMany(nodes => nodes.InternalParents, (nodes, parent) => parent);
        }

        private IReadOnlyList<OpcNodeInfo> GetNodesToBrowse()
        {
            var node = this.Node;
            var parent = node.InternalSource;

            // A node without a source is always browsed alone, whatever the degree.
            if (parent != null)
            {
                // DESIGN: Get siblings of the current node depending on the node evaluation degree.
                var degree = node.Context.Degree;

                if (this.Direction == OpcBrowseDirection.Forward)
                {
                    if (degree == OpcBrowseNodeDegree.Sibling)
                    {
                        // Returns the parent's live child list, so every sibling, including this
                        // node, is browsed in one pass.
                        return parent.InternalChildren;
                    }

                    if (degree == OpcBrowseNodeDegree.Generation)
                    {
                        // Generation degree applies to forward browsing only; an inverse browse
                        // with that degree falls through to browsing the single node.
                        var generation = CalculateGeneration(node, out var rootNode);
                        return GetNodesOfGeneration(rootNode, generation);
                    }
                }
                else if (this.Direction == OpcBrowseDirection.Inverse)
                {
                    if (degree == OpcBrowseNodeDegree.Sibling)
                    {
                        return parent.InternalChildren;
                    }
                }
            }

            return new[]
            {
                node
            };
        }

        private List<OpcNodeInfo> GetNodesOfDirection(OpcNodeInfo node)
        {
            if (this.Direction == OpcBrowseDirection.Forward)
            {
                return node.InternalChildren;
            }

            return node.InternalParents;
        }

        private IReadOnlyList<OpcNodeInfo> GetNodesOfGeneration(OpcNodeInfo node, Int32 targetGeneration, Int32 currentGeneration = 0)
        {
            // Stops one level above the target and returns that level's live list. For target 2
            // from the root, each child c at level 1 returns c's children, and these are
            // concatenated.
            if (targetGeneration == currentGeneration + 1)
            {
                return GetNodesOfDirection(node);
            }

            IReadOnlyList<OpcNodeInfo> result = null;

            foreach (var child in GetNodesOfDirection(node))
            {
                var childNodes = GetNodesOfGeneration(child, targetGeneration, currentGeneration + 1);

                if (result == null)
                {
                    result = new List<OpcNodeInfo>(childNodes);
                }
                else
                {
                    ((List<OpcNodeInfo>)result).AddRange(childNodes);
                }
            }

            // Yields an empty array when no node exists at the requested depth.
            return result ?? Array.Empty<OpcNodeInfo>();
        }

        private IList<OpcNodeInfo> GetNodesToEnumerate()
        {
            return GetNodesOfDirection(Node);
        }

        private IList<OpcNodeInfo> GetNodesToExpand(OpcNodeInfo node)
        {
            return GetNodesOfDirection(node);
        }

        private void ReadAttributes()
        {
            // Reads are built node by node, each with every requested attribute. With 2 nodes and
            // 3 attributes there are 6 reads, and node 1's values sit at indexes 3–5.
            var attributes = Context.Attributes.GetAttributeValues().ToArray();
            var browseNodes = GetBrowsedNodes().ToArray();

            var nodesToRead = new List<OpcReadNode>(browseNodes.Length * attributes.Length);

            for (var i = 0; i < browseNodes.Length; i++)
            {
                var nodeId = browseNodes[i].NodeId;

                for (var j = 0; j < attributes.Length; j++)
                {
                    nodesToRead.Add(new OpcReadNode(nodeId, attributes[j]));
                }
            }

            var client = Context.Client;
            var k = 0;
            // All attributes of all found nodes are fetched in one read; k tracks where each
            // node's values begin.
            var values = client.ReadNodes(nodesToRead).ToArray();

            for (var i = 0; i < browseNodes.Length; i++)
            {
                var attributesInfo = browseNodes[i].InternalAttributes;

                for (var j = 0; j < attributes.Length; j++)
                {
                    var value = values[k + j];

                    // A node that lacks an attribute reports BadAttributeInvalid, and that
                    // attribute is left out; other bad values are still stored.
                    if (value.Status.IsBad && value.Status.Code == OpcStatusCode.BadAttributeInvalid)
                    {
                        continue;
                    }

                    var attribute = attributes[j];
                    attributesInfo.Add(new OpcAttributeInfo((Int32)attribute, value));
                }

                k = k + attributes.Length;
            }
        }

        private OpcBrowseNode CreateBrowseDescription(OpcNodeId nodeId, OpcNodeId referenceTypeId)
        {
            // Each description carries a single reference type, so a node with several requested
            // types is browsed once per type.
            return new OpcBrowseNode(nodeId, new[] { referenceTypeId })
            {
                Category = this.category,
                Direction = this.Direction,
                Options = this.options,
                IncludeSubtypes = this.includeSubtypes
            };
        }

        private (OpcNodeInfo NodeInfo, OpcBrowseNode[] browseNodes) CreateBrowseTask(OpcNodeInfo node, OpcNodeId[] referenceTypeIds)
        {
            // DESIGN: Current node is browsed for each found and requested reference type id.

            var nodesToBrowse = new OpcBrowseNode[referenceTypeIds.Length];

            for (var i = 0; i < referenceTypeIds.Length; i++)
            {
                var referenceTypeId = referenceTypeIds[i];
                var nodeToBrowse = CreateBrowseDescription(node.NodeId, referenceTypeId);

                nodesToBrowse[i] = nodeToBrowse;
            }

            return new ValueTuple<OpcNodeInfo, OpcBrowseNode[]>(node, nodesToBrowse);
        }

        /// <summary>
        /// Lazy: each enumeration rebuilds fresh descriptions for the same node infos, and Browse
        /// enumerates the sequence several times.
        /// </summary>
        private IEnumerable<(OpcNodeInfo, OpcBrowseNode[])> CreateBrowseTasks(IEnumerable<OpcNodeInfo> nodes, OpcNodeId[] referenceTypeIds)
        {
            foreach (var node in nodes)
            {
                yield return CreateBrowseTask(node, referenceTypeIds);
            }
        }

        private Boolean EvaluateBrowseResult(Opc.Ua.BrowseResult result, out Boolean isProcessed)
        {
            // Returns true only for a result that is not Bad and has references. isProcessed turns
            // false only for BadNoContinuationPoints, which marks the description for a later
            // round.
            isProcessed = true;

            if (UaStatusCode.IsBad(result.StatusCode) || result.References.Count == 0)
            {
                if (result.StatusCode == Opc.Ua.StatusCodes.BadNoContinuationPoints)
                {
                    isProcessed = false;
                }

                return false;
            }

            return isProcessed;
        }

        private Opc.Ua.BrowseResultCollection InitiateBrowsing(IEnumerable<OpcBrowseNode> nodesToBrowse)
        {
            var context = Context;

            return ((Opc.DaldaNix.Services.IOpcBrowseService)context.Client).Browse(context.View, nodesToBrowse);
        }

        private IEnumerable<IEnumerable<(OpcNodeInfo, OpcBrowseNode[])>> PartitionBrowse()
        {
            var context = Context;
            var maxNodesPerBrowse = context.MaxNodesPerBrowse;

            if (maxNodesPerBrowse == 0)
            {
                // When the context has no limit, the server's MaxNodesPerBrowse operation limit is
                // read; 0 there means no limit, so 1000 is used. The value is cached on the
                // context for later enumerators.
                maxNodesPerBrowse = context.Client.ReadNode((OpcNodeId)Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse).As<UInt32>(0);

                if (maxNodesPerBrowse == 0)
                {
                    maxNodesPerBrowse = 1000;
                }

                context.MaxNodesPerBrowse = maxNodesPerBrowse;
            }

            var nodesToBrowse = GetNodesToBrowse();
            // Ceiling division: 2500 nodes with a limit of 1000 give 3 batches of 1000, 1000 and
            // 500. The limit counts node infos, so each call holds nodes times reference types
            // descriptions.
            var numOfPartitions = (nodesToBrowse.Count + maxNodesPerBrowse - 1) / maxNodesPerBrowse;
            var referenceTypes = context.ReferenceTypeIds.ToArray();

            // A single batch reuses the list as it is; no nodes at all give zero batches.
            if (numOfPartitions == 1)
            {
                yield return CreateBrowseTasks(nodesToBrowse, referenceTypes);
                yield break;
            }

            var collectionToBrowse = nodesToBrowse.ToArray();

            for (var i = 0L; i < numOfPartitions; i++)
            {
                // Only the last batch can be shorter than the limit.
                var length = Math.Min(collectionToBrowse.Length - i * maxNodesPerBrowse, maxNodesPerBrowse);
                var nodesSubset = new OpcNodeInfo[length];
                Array.Copy(collectionToBrowse, i * maxNodesPerBrowse, nodesSubset, 0, length);

                yield return CreateBrowseTasks(nodesSubset, referenceTypes);
            }
        }

        private Opc.Ua.BrowseResultCollection ProceedBrowsing(Byte[] continuationPoint)
        {
            return ((Opc.DaldaNix.Services.IOpcBrowseNextService)Context.Client).BrowseNext(new[] { continuationPoint });
        }
    }
}
