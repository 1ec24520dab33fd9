/*
 * Splits the enumerator's nodes into browse batches no larger than the server's MaxNodesPerBrowse
 * limit and pairs each node with its browse nodes through CreateBrowseItem. Batches and items are
 * produced lazily, so the limit is resolved only once enumeration begins.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class BrowseNodeEnumerator : IEnumerator<OpcNodeInfo>
{
    private IEnumerable<(OpcNodeInfo, OpcBrowseNode[])> EnumerateBrowseBatch(
            IEnumerable<OpcNodeInfo> source,
            OpcNodeId[] referenceTypeIds)
    {
        foreach (var node in source)
            yield return this.CreateBrowseItem(node, referenceTypeIds);
    }

    private IEnumerable<IEnumerable<(OpcNodeInfo, OpcBrowseNode[])>> EnumerateBrowseBatches()
    {
        var context = this.GetBrowseContext();
        // A zero from Refresh means no limit is known yet, so the limit is read from the server's
        // operation limits. If the server also reports zero, 1000 is used, and the result is
        // stored through SetVersion.
        var maxNodesPerBrowse = context.Refresh();

        if (maxNodesPerBrowse == 0u) {
            var client = context.Client;
            var limitNodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse;

            maxNodesPerBrowse = client.ReadNode((OpcNodeId)limitNodeId).As<uint>(0u);

            if (maxNodesPerBrowse == 0u)
                maxNodesPerBrowse = 1000u;

            context.SetVersion(maxNodesPerBrowse);
        }

        var nodeInfos = this.GetNodes();
        // This is ceiling division in long arithmetic: 2500 nodes with a limit of 1000 give (2500
        // + 999) / 1000 = 3 batches of 1000, 1000 and 500. An empty node list gives zero batches.
        var batchCount = (nodeInfos.Count + (long)maxNodesPerBrowse - 1L) / maxNodesPerBrowse;
        var referenceTypeIds = context.ReferenceTypeIds.ToArray<OpcNodeId>();

        // A single batch uses the node list directly, without copying it into an array.
        if (batchCount == 1L) {
            yield return this.EnumerateBrowseBatch(nodeInfos, referenceTypeIds);
            yield break;
        }

        var nodes = nodeInfos.ToArray();

        for (long batchIndex = 0L; batchIndex < batchCount; batchIndex++) {
            var batch = new OpcNodeInfo[Math.Min(
                    nodes.Length - batchIndex * maxNodesPerBrowse,
                    (long)maxNodesPerBrowse)];

            Array.Copy(nodes, batchIndex * maxNodesPerBrowse, batch, 0L, batch.Length);
            yield return this.EnumerateBrowseBatch(batch, referenceTypeIds);
        }
    }
}
