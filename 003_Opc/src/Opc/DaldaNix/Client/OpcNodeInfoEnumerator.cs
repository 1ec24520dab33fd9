/*
 * Enumerates the children (forward) or parents (inverse) of a node, and it browses the server
 * lazily on the first MoveNext. The browse covers a set of nodes chosen by the context's degree:
 * the node alone, its siblings, or every node at its depth. That set is split into partitions no
 * larger than the server's per-browse limit, with one browse description per node and reference
 * type. Results become typed node infos and are appended to each browsed node's own child or
 * parent list; descriptions that failed for lack of continuation points are retried, and
 * continuation points are followed with BrowseNext. When the context asks for attributes, one
 * batched read fills them in, and enumeration then walks the start node's list by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Callers must call MoveNext before reading Current, because the browse and the attribute read
    /// happen only inside the first MoveNext.
    /// </summary>
    internal class OpcNodeInfoEnumerator : IEnumerator<OpcNodeInfo>
    {
        /// <summary>
        /// Sent with every browse description; it is false only when the context's options are
        /// exactly IncludeReferenceTypeId, and any other value keeps subtypes of the requested
        /// reference types.
        /// </summary>
        private readonly Boolean includeSubtypes;
        private readonly OpcNodeCategory category;
        private readonly OpcBrowseOptions options;

        /// <summary>
        /// Position in the start node's child or parent list; -1 means not started, and that same
        /// value tells MoveNext to browse.
        /// </summary>
        private Int32 index = -1;

        /// <summary>
        /// Options and the subtype flag are captured here once, while degree, attributes, reference
        /// types and the browse limit are read from the context only when MoveNext runs.
        /// </summary>
        public OpcNodeInfoEnumerator(OpcNodeInfo node, OpcBrowseDirection direction)
        {
            Validate.ArgumentNull(node, nameof(node));
        
            this.Node = node;
            this.Direction = direction;

            var context = node.Context;

            this.Context = context;
            this.category = OpcNodeCategory.Unspecified;
            this.options = context.Options;
            this.includeSubtypes = this.options != OpcBrowseOptions.IncludeReferenceTypeId;
        }

        public OpcBrowseNodeContext Context { get; }
        public OpcNodeInfo Current
        {
            get
            {
                try
                {
                    // Indexes straight into the start node's live child or parent list, which the
                    // browse has appended to; the list is not copied.
                    return GetNodesToEnumerate()[index];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        object IEnumerator.Current => Current;

        public OpcBrowseDirection Direction { get; }
        public OpcNodeInfo Node { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The first call (index -1) makes every server round trip, and later calls only advance
        /// the index. For example, with three children found, the calls return true at index 0, 1
        /// and 2 and false at 3.
        /// </summary>
        public Boolean MoveNext()
        {
            if (index == -1)
            {
                Browse();

                if (Context.Attributes != OpcAttributes.None)
                    ReadAttributes();
            }

            index++;

            return index < GetNodesToEnumerate().Count;
        }

        public void Reset()
        {
            // Going back to -1 makes the next MoveNext browse again, and clearing the start node's
            // list first means that browse starts from an empty list for it.
            index = -1;

            GetNodesToEnumerate().Clear();
        }

        /// <summary>
        /// Holds no resources; derived types can override it.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
        }

        private void Browse()
        {
            foreach (var tasks in PartitionBrowse())
                Browse(tasks);
        }

        /// <summary>
        /// Repeats the batched browse for one partition until no description is left to retry. Only
        /// descriptions answered with BadNoContinuationPoints come back in unprocessedTasks.
        /// </summary>
        private void Browse(IEnumerable<(OpcNodeInfo Node, OpcBrowseNode[] Nodes)> tasks)
        {
            while (tasks.Any())
            {
                var unprocessedTasks = new List<(OpcNodeInfo Node, OpcBrowseNode[] Nodes)>();

                Browse(tasks, unprocessedTasks);

                tasks = unprocessedTasks;
            }
        }

        /// <summary>
        /// Sends the descriptions of all tasks as one Browse request and maps the results back by
        /// position, since the service returns one result per description in request order.
        /// </summary>
        private void Browse(IEnumerable<(OpcNodeInfo Node, OpcBrowseNode[] Nodes)> tasks, List<(OpcNodeInfo Node, OpcBrowseNode[] Nodes)> unprocessedTasks)
        {
            var nodesToBrowse = tasks.SelectMany(item => item.Nodes);

            var results = InitiateBrowsing(nodesToBrowse);

            var forward = this.Direction == OpcBrowseDirection.Forward;

            // Start of the current task's slice in results. With two tasks of three reference
            // types each, the first reads results 0–2 and the second reads 3–5.
            Int32 offset = 0;

            foreach (var task in tasks)
            {
                var nodeToBrowse = task.Node;
                var nodes = task.Nodes;

                var unprocessedNodes = new List<OpcBrowseNode>();

                for (var i = 0; i < task.Nodes.Length; i++)
                {
                    var unprocessedNode = nodes[i];

                    var result = results[offset + i];

                    // A result with references adds nodes. A failed or empty result is dropped
                    // unless it failed with BadNoContinuationPoints, which queues its description
                    // for another round.
                    if (EvaluateBrowseResult(result, out var isProcessed))
                        ExpandNode(nodeToBrowse, result);
                    else if (!isProcessed)
                        unprocessedNodes.Add(unprocessedNode);

                    // The flag is set even when the result was empty, failed or queued for retry.
                    if (forward)
                        nodeToBrowse.InternalChildrenBrowsed = true;
                    else
                        nodeToBrowse.InternalParentsBrowsed = true;
                }

                // Only the descriptions that still need a retry are kept for this node, so the
                // next round does not re-send the ones that already succeeded.
                if (unprocessedNodes.Count != 0)
                    unprocessedTasks.Add((nodeToBrowse, unprocessedNodes.ToArray()));

                offset += task.Nodes.Length;
            }
        }

        /// <summary>
        /// Picks the node-info type from the reference's node class and, for objects and variables,
        /// from its type definition, and falls back to the plain type for other classes. Forward
        /// results are built with the browsed node as their source, which CalculateGeneration walks
        /// later; inverse results get only the context.
        /// </summary>
        private OpcNodeInfo CreateNode(OpcNodeInfo source, OpcReferenceDescription reference)
        {
            OpcNodeInfo node = null;

            switch (reference.Category)
            {
                case OpcNodeCategory.Method:
                    if (this.Direction == OpcBrowseDirection.Forward)
                        node = new OpcMethodNodeInfo(source, reference);
                    else
                        node = new OpcMethodNodeInfo(source.Context, reference);
                    break;
                case OpcNodeCategory.Object:
                    if (reference.TypeDefinitionId == ObjectTypeIds.DataTypeEncodingType)
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcDataTypeEncodingNodeInfo(source, reference);
                        else
                            node = new OpcDataTypeEncodingNodeInfo(source.Context, reference);
                    }
                    else if (reference.TypeDefinitionId == ObjectTypeIds.DataTypeSystemType)
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcDataTypeSystemNodeInfo(source, reference);
                        else
                            node = new OpcDataTypeSystemNodeInfo(source.Context, reference);
                    }
                    else
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcObjectNodeInfo(source, reference);
                        else
                            node = new OpcObjectNodeInfo(source.Context, reference);
                    }
                    break;
                case OpcNodeCategory.Variable:
                    if (reference.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcAnalogItemNodeInfo(source, reference);
                        else
                            node = new OpcAnalogItemNodeInfo(source.Context, reference);
                    }
                    else if (reference.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcDataTypeDescriptionNodeInfo(source, reference);
                        else
                            node = new OpcDataTypeDescriptionNodeInfo(source.Context, reference);
                    }
                    else if (reference.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcDataTypeDictionaryNodeInfo(source, reference);
                        else
                            node = new OpcDataTypeDictionaryNodeInfo(source.Context, reference);
                    }
                    else
                    {
                        if (this.Direction == OpcBrowseDirection.Forward)
                            node = new OpcVariableNodeInfo(source, reference);
                        else
                            node = new OpcVariableNodeInfo(source.Context, reference);
                    }
                    break;
                case OpcNodeCategory.DataType:
                    if (this.Direction == OpcBrowseDirection.Forward)
                        node = new OpcDataTypeNodeInfo(source, reference);
                    else
                        node = new OpcDataTypeNodeInfo(source.Context, reference);
                    break;
                case OpcNodeCategory.ObjectType:
                    if (this.Direction == OpcBrowseDirection.Forward)
                        node = new OpcObjectTypeNodeInfo(source, reference);
                    else
                        node = new OpcObjectTypeNodeInfo(source.Context, reference);
                    break;
                case OpcNodeCategory.VariableType:
                    if (this.Direction == OpcBrowseDirection.Forward)
                        node = new OpcVariableTypeNodeInfo(source, reference);
                    else
                        node = new OpcVariableTypeNodeInfo(source.Context, reference);
                    break;
                default:
                    if (this.Direction == OpcBrowseDirection.Forward)
                        node = new OpcNodeInfo(source, reference);
                    else
                        node = new OpcNodeInfo(source.Context, reference);
                    break;
            }

            return node;
        }

        /// <summary>
        /// Appends one node per returned reference to the browsed node's child or parent list. If
        /// the server returned a continuation point, it fetches the next batch and handles each of
        /// those results the same way, recursing until no continuation point remains.
        /// </summary>
        private void ExpandNode(OpcNodeInfo nodeToBrowse, BrowseResult result)
        {
            // This check is repeated here because continuation results reach this method without
            // passing EvaluateBrowseResult; it is stricter than that method's IsBad test, so
            // uncertain results add nothing.
            if (StatusCode.IsGood(result.StatusCode) && result.References.Count != 0)
            {
                var nodes = GetNodesToExpand(nodeToBrowse);

                foreach (var reference in result.References)
                    nodes.Add(CreateNode(nodeToBrowse, new OpcReferenceDescription(reference)));

                if (result.ContinuationPoint != null)
                {
                    var nextResults = ProceedBrowsing(result.ContinuationPoint);

                    for (int i = 0; i < nextResults.Count; i++)
                        ExpandNode(nodeToBrowse, nextResults[i]);
                }
            }
        }

        /// <summary>
        /// Counts source links up to the topmost ancestor and returns that ancestor through
        /// rootNode. For root→A→B called with B, the loop visits A and then root, so it returns 2
        /// with rootNode set to root; a node without a source gives 0 and null.
        /// </summary>
        private Int32 CalculateGeneration(OpcNodeInfo node, out OpcNodeInfo rootNode)
        {
            rootNode = null;

            Int32 generation = 0;

            var source = node.InternalSource;

            while (source != null)
            {
                generation++;

                rootNode = source;
                source = source.InternalSource;
            }

            return generation;
        }

        /// <summary>
        /// Flattens the child or parent lists of every browsed node, so attributes are read for all
        /// results, not only those of the start node.
        /// </summary>
        private IEnumerable<OpcNodeInfo> GetBrowsedNodes()
        {
            if (this.Direction == OpcBrowseDirection.Forward)
                return GetNodesToBrowse().SelectMany(nodes => nodes.InternalChildren, (nodes, child) => child);
            else
                return GetNodesToBrowse().SelectMany(nodes => nodes.InternalParents, (nodes, parent) => parent);
        }

        /// <summary>
        /// Decides which nodes share one browse. A node with a source and degree Sibling browses
        /// all of its source's children, and in the forward direction degree Generation browses
        /// every node at the same depth below the topmost ancestor. Every other case, including a
        /// node without a source, browses the node alone.
        /// </summary>
        private IReadOnlyList<OpcNodeInfo> GetNodesToBrowse()
        {
            var node = this.Node;
            var source = node.InternalSource;

            if (source != null)
            {
                var degree = node.Context.Degree;

                if (this.Direction == OpcBrowseDirection.Forward)
                {
                    if (degree == OpcBrowseNodeDegree.Sibling)
                        return source.InternalChildren;

                    if (degree == OpcBrowseNodeDegree.Generation)
                    {
                        Int32 generation = CalculateGeneration(node, out OpcNodeInfo rootNode);

                        return GetNodesOfGeneration(rootNode, generation);
                    }
                }
                else if (this.Direction == OpcBrowseDirection.Inverse)
                {
                    // In the inverse direction, siblings are still taken from the source's child
                    // list.
                    if (degree == OpcBrowseNodeDegree.Sibling)
                        return source.InternalChildren;
                }
            }

            return new OpcNodeInfo[] { node };
        }

        private List<OpcNodeInfo> GetNodesOfDirection(OpcNodeInfo node)
        {
            return this.Direction == OpcBrowseDirection.Forward
                ? node.InternalChildren
                : node.InternalParents;
        }

        /// <summary>
        /// Descends one level per call until the level just above the target and then returns that
        /// level's child or parent list. With the root and a target of 2, each child of the root
        /// returns its own list, and those lists are concatenated.
        /// </summary>
        private IReadOnlyList<OpcNodeInfo> GetNodesOfGeneration(OpcNodeInfo node, Int32 targetGeneration, Int32 currentGeneration = 0)
        {
            if (targetGeneration == currentGeneration + 1)
                return GetNodesOfDirection(node);

            IReadOnlyList<OpcNodeInfo> nodes = null;

            foreach (var current in GetNodesOfDirection(node))
            {
                var children = GetNodesOfGeneration(current, targetGeneration, currentGeneration + 1);

                // The first list is copied rather than used directly because it is a node's own
                // child or parent list, and AddRange on it would change that node.
                if (nodes == null)
                    nodes = new List<OpcNodeInfo>(children);
                else
                    ((List<OpcNodeInfo>)nodes).AddRange(children);
            }

            // nodes stays null only when this node has nothing in its list, which then gives an
            // empty result rather than null.
            return nodes ?? Array.Empty<OpcNodeInfo>();
        }

        /// <summary>
        /// Only the start node's list is enumerated, even when siblings or a whole generation were
        /// browsed with it.
        /// </summary>
        private IList<OpcNodeInfo> GetNodesToEnumerate()
        {
            return GetNodesOfDirection(this.Node);
        }

        private IList<OpcNodeInfo> GetNodesToExpand(OpcNodeInfo node)
        {
            return GetNodesOfDirection(node);
        }

        /// <summary>
        /// Reads all requested attributes of all browsed nodes in a single call, laid out node by
        /// node. With 2 nodes and 3 attributes, 6 reads are sent, and the second node's values sit
        /// at positions 3–5.
        /// </summary>
        private void ReadAttributes()
        {
            var context = this.Context;
            var attributes = context.Attributes.GetAttributeValues().ToArray();
            var nodes = GetBrowsedNodes().ToArray();

            var nodesToRead = new List<OpcReadNode>(nodes.Length * attributes.Length);

            for (int i = 0; i < nodes.Length; i++)
            {
                var nodeId = nodes[i].NodeId;

                for (int x = 0; x < attributes.Length; x++)
                    nodesToRead.Add(new OpcReadNode(nodeId, attributes[x]));
            }

            var client = context.Client;

            Int32 index = 0;

            var values = client.ReadNodes(nodesToRead).ToArray();

            for (var i = 0; i < nodes.Length; i++)
            {
                var current = nodes[i];
                var attributeInfos = current.InternalAttributes;

                for (var x = 0; x < attributes.Length; x++)
                {
                    // index marks the start of this node's block of values and moves on by the
                    // attribute count after each node.
                    var value = values[index + x];

                    // Attributes that the standard does not define for the node's class are left
                    // out, while values with any other bad status are still stored.
                    if (value.Status.IsBad &&
                        value.Status.Code == OpcStatusCode.BadAttributeInvalid)
                        continue;

                    var attribute = attributes[x];

                    attributeInfos.Add(new OpcAttributeInfo((Int32)attribute, value));
                }

                index += attributes.Length;
            }
        }

        /// <summary>
        /// Every description shares the enumerator's category, direction, options and subtype flag;
        /// only the node and the reference type vary.
        /// </summary>
        private OpcBrowseNode CreateBrowseDescription(OpcNodeId nodeId, OpcNodeId referenceTypeId)
        {
            return new OpcBrowseNode(nodeId, referenceTypeId)
            {
                Category = this.category,
                Direction = this.Direction,
                Options = this.options,
                IncludeSubtypes = this.includeSubtypes
            };
        }

        private (OpcNodeInfo Node, OpcBrowseNode[] Nodes) CreateBrowseTask(OpcNodeInfo node, OpcNodeId[] referenceTypeIds)
        {
            var descriptions = new OpcBrowseNode[referenceTypeIds.Length];

            for (int i = 0; i < referenceTypeIds.Length; i++)
            {
                var referenceTypeId = referenceTypeIds[i];
                var description = CreateBrowseDescription(node.NodeId, referenceTypeId);

                descriptions[i] = description;
            }

            return (node, descriptions);
        }

        /// <summary>
        /// The sequence is lazy, so each enumeration builds fresh description arrays, and
        /// Browse(tasks) enumerates it several times.
        /// </summary>
        private IEnumerable<(OpcNodeInfo, OpcBrowseNode[])> CreateBrowseTasks(IEnumerable<OpcNodeInfo> nodes, OpcNodeId[] referenceTypeIds)
        {
            foreach (var node in nodes)
                yield return CreateBrowseTask(node, referenceTypeIds);
        }

        /// <summary>
        /// Returns true only for a non-bad result that has at least one reference. isProcessed
        /// becomes false only for BadNoContinuationPoints, which tells the caller to browse that
        /// description again; every other failure or empty result counts as done.
        /// </summary>
        private Boolean EvaluateBrowseResult(BrowseResult result, out Boolean isProcessed)
        {
            isProcessed = true;

            if (StatusCode.IsBad(result.StatusCode) ||
                result.References.Count == 0)
            {
                if (result.StatusCode == StatusCodes.BadNoContinuationPoints)
                    isProcessed = false;

                return false;
            }

            return isProcessed;
        }

        /// <summary>
        /// Browses within the context's view.
        /// </summary>
        private BrowseResultCollection InitiateBrowsing(IEnumerable<OpcBrowseNode> nodesToBrowse)
        {
            var context = this.Context;

            return ((IOpcBrowseService)context.Client).Browse(context.View, nodesToBrowse);
        }

        /// <summary>
        /// Yields the browse set in slices no larger than the per-browse node limit. The limit is
        /// cached in the context, read from the server's operation limits the first time, and set
        /// to 1000 when the server reports 0. Each slice still carries one description per
        /// reference type for each of its nodes.
        /// </summary>
        private IEnumerable<IEnumerable<(OpcNodeInfo, OpcBrowseNode[])>> PartitionBrowse()
        {
            var context = this.Context ;

            var maxNodesPerBrowse = context.MaxNodesPerBrowse;

            if (maxNodesPerBrowse == 0)
            {
                var client = context.Client;

                var nodeId = Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse;
                maxNodesPerBrowse = client.ReadNode(nodeId).As<UInt32>(0);

                if (maxNodesPerBrowse == 0)
                    maxNodesPerBrowse = 1000;

                context.MaxNodesPerBrowse = maxNodesPerBrowse;
            }

            var nodesToBrowse = GetNodesToBrowse();

            // Ceiling division: 2500 nodes with a limit of 1000 give 3 partitions of 1000, 1000
            // and 500. An empty browse set gives 0, and the loop below then yields nothing.
            var numberOfPartitions = (nodesToBrowse.Count + maxNodesPerBrowse - 1) / maxNodesPerBrowse;

            var referenceTypeIds = context.ReferenceTypeIds.ToArray();

            // A single partition passes the list through without copying it.
            if (numberOfPartitions == 1)
            {
                yield return CreateBrowseTasks(nodesToBrowse, referenceTypeIds);
            }
            else
            {
                var nodes = nodesToBrowse.ToArray();

                for (long i = 0; i < numberOfPartitions; i++)
                {
                    // The last slice is shorter when the node count is not a multiple of the
                    // limit.
                    var nodeList = new OpcNodeInfo[Math.Min(nodes.Length - i * maxNodesPerBrowse, (long)maxNodesPerBrowse)];

                    Array.Copy(nodes, i * maxNodesPerBrowse, nodeList, 0, nodeList.Length);

                    yield return CreateBrowseTasks(nodeList, referenceTypeIds);
                }
            }
        }

        /// <summary>
        /// Asks for the next batch of references for one continuation point, and ExpandNode passes
        /// each returned result back through itself.
        /// </summary>
        private BrowseResultCollection ProceedBrowsing(Byte[] continuationPoint)
        {
            return ((IOpcBrowseNextService)this.Context.Client).BrowseNext(new Byte[][] { continuationPoint });
        }
    }
}
