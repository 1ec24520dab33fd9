/*
 * Splits the nodes to browse into batches no larger than the server's per-browse node limit. Each
 * batch is yielded as a lazy sequence that browses one node at a time through Q.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class NodeBrowseEnumerator : IEnumerator<OpcNodeInfo>
{
    private IEnumerable<(OpcNodeInfo, OpcBrowseNode[])> BrowseNodes(IEnumerable<OpcNodeInfo> nodes, OpcNodeId[] referenceTypeIds)
    {
        foreach(var node in nodes)
        {
            yield return Q(node, referenceTypeIds);
        }
    }

    private IEnumerable<IEnumerable<(OpcNodeInfo, OpcBrowseNode[])>> BrowseBatches()
    {
        var context = Q();
        var batchSize = context.Q();
        // The batch size is cached on the context. When it is unset, it is read from the server's
        // MaxNodesPerBrowse operation limit, and 0 is used if that value cannot be read as a uint.
        if(batchSize == 0u)
        {
            var client = context.Client;
            batchSize = client.ReadNode(VariableIds
                    .Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse)
                    .As<uint>(0u);

            // A zero limit falls back to 1000 nodes per batch.
            if(batchSize == 0u)
            {
                batchSize = 1000u;
            }

            // Storing the size means later calls skip the server read.
            context.Q(batchSize);
        }

        var nodes = ess();
        // Ceiling division done in long: 2500 nodes with size 1000 gives (2500 + 999) / 1000 = 3
        // batches, and 0 nodes gives 0 batches.
        var batchCount = (nodes.Count + (long)batchSize - 1L) / batchSize;
        var referenceTypeIds = context.ReferenceTypeIds.ToArray();

        // A single batch browses the original collection without copying it.
        if(batchCount == 1L)
        {
            yield return BrowseNodes(nodes, referenceTypeIds);
            yield break;
        }

        var allNodes = nodes.ToArray();
        for(var index = 0L; index < batchCount; index++)
        {
            // The last batch may be short: for 2500 nodes, index 2 gets Math.Min(500, 1000) = 500
            // nodes.
            var batch = new OpcNodeInfo[Math.Min(allNodes.Length - index * batchSize, (long)batchSize)];
            Array.Copy(allNodes, index * batchSize, batch, 0L, batch.LongLength);
            yield return BrowseNodes(batch, referenceTypeIds);
        }
    }
}
