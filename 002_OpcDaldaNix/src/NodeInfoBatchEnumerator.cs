/*
 * Splits the nodes to browse into batches no larger than MaxNodesPerBrowse and turns each node
 * into browse descriptions for the context's reference types. The limit is taken from the browse
 * context, then read from the server's operation-limits variable, then set to a default of 1000.
 * It is stored back in the context so later calls reuse it. Each batch is a lazy sequence that is
 * only built when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class NodeInfoBatchEnumerator : IEnumerator<OpcNodeInfo>
{
    #region Methods
    private IEnumerable<(OpcNodeInfo, BrowseDescription[])> CreateBrowseDescriptions(
        IEnumerable<OpcNodeInfo> nodes,
        OpcNodeId[] referenceTypeIds)
    {
        foreach (var node in nodes)
        {
            yield return this.CreateBrowseDescription(node, referenceTypeIds);
        }
    }

    private IEnumerable<IEnumerable<(OpcNodeInfo, BrowseDescription[])>> CreateBrowseBatches()
    {
        var browseContext = this.GetBrowseContext();
        UInt32 maxNodesPerBrowse = browseContext.GetMaxNodesPerBrowse();
        var nodes = this.GetNodesToBrowse();

        if (maxNodesPerBrowse == 0)
        {
            var client = browseContext.Client;
            var maxNodesPerBrowseNodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse;

            // A read that gives 0 also means the server states no limit, so the default below
            // applies.
            maxNodesPerBrowse = client.ReadNode((OpcNodeId)maxNodesPerBrowseNodeId).As<UInt32>(0u);

            if (maxNodesPerBrowse == 0)
            {
                maxNodesPerBrowse = 1000;
            }

            browseContext.SetMaxNodesPerBrowse(maxNodesPerBrowse);
        }

        // This is ceiling division in Int64. For example, 2500 nodes with a limit of 1000 give
        // (2500 + 999) / 1000 = 3 batches, and 0 nodes give no batches.
        Int64 batchCount = (nodes.Count + (Int64)maxNodesPerBrowse - 1) / maxNodesPerBrowse;
        OpcNodeId[] referenceTypeIds = browseContext.ReferenceTypeIds.ToArray();

        // A single batch uses the node collection directly, without copying it into an array.
        if (batchCount == 1)
        {
            yield return this.CreateBrowseDescriptions(nodes, referenceTypeIds);
            yield break;
        }

        OpcNodeInfo[] nodeArray = nodes.ToArray();

        for (Int64 batch = 0; batch < batchCount; batch++)
        {
            // The last batch takes the remainder. With 2500 nodes and a limit of 1000, batch 2
            // holds min(2500 - 2000, 1000) = 500 nodes.
            Int64 batchSize = Math.Min(nodeArray.Length - batch * maxNodesPerBrowse, (Int64)maxNodesPerBrowse);
            var batchNodes = new OpcNodeInfo[batchSize];

            Array.Copy(nodeArray, batch * maxNodesPerBrowse, batchNodes, 0L, batchNodes.Length);

            yield return this.CreateBrowseDescriptions(batchNodes, referenceTypeIds);
        }
    }
    #endregion
}
