using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class NodeBrowseEnumerator : IEnumerator<OpcNodeInfo>, IDisposable, IEnumerator {

    /// <summary>
    /// Creates an enumerable for all browse node informations grouped by batch.
    /// </summary>
    /// <returns>An enumerable for all browse node informations grouped by batch.</returns>
    internal IEnumerable<IEnumerable<(OpcNodeInfo sourceNode, OpcBrowseNode[] browseNodes)>> BrowseInBatches() {
        var context = this.a();
        var maxNodesPerBrowse = context.a();

        // Zero in the context means the limit has not been fetched yet; the value read is cached
        // below so the server is only queried once per context.
        if (maxNodesPerBrowse == 0) {
            var client = context.Client;
            maxNodesPerBrowse = client.ReadNode(VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse).As<uint>(0u);

            //
            // If the server does not support this value, they actually would have to support it because spec
            // says that it is a required property. So this is just a precaution that servers might have
            // not implemented this part correctly.
            if (maxNodesPerBrowse == 0) {
                // Also guards the division below against zero.
                maxNodesPerBrowse = 1000;
            }

            context.a(maxNodesPerBrowse);
        }

        var nodes = this.fcm();
        // Ceiling division in long avoids overflow: 2500 nodes with a limit of 1000 give 3
        // batches. Zero nodes give zero batches, so nothing is yielded.
        var batchCount = (nodes.Count + (long)maxNodesPerBrowse - 1) / (long)maxNodesPerBrowse;
        var referenceTypeIds = context.ReferenceTypeIds.ToArray();

        // A single batch is browsed directly, with no array copy.
        if (batchCount == 1) {
            yield return this.BrowseNodes(nodes, referenceTypeIds);
        }
        else {
            var allNodes = nodes.ToArray();

            //
            // Browse the nodes group by group.
            for (long batchIndex = 0; batchIndex < batchCount; batchIndex++) {
                // The last batch takes only the remainder: 2500 nodes give 1000, 1000, then 500.
                var batchSize = Math.Min(allNodes.Length - batchIndex * maxNodesPerBrowse, (long)maxNodesPerBrowse);
                var batch = new OpcNodeInfo[batchSize];

                Array.Copy(allNodes, batchIndex * maxNodesPerBrowse, batch, 0L, (long)batch.Length);
                // Batches are lazy; each node is browsed only when its batch is enumerated.
                yield return this.BrowseNodes(batch, referenceTypeIds);
            }
        }
    }

    IEnumerable<(OpcNodeInfo sourceNode, OpcBrowseNode[] browseNodes)> BrowseNodes(IEnumerable<OpcNodeInfo> nodes, OpcNodeId[] referenceTypeIds) {
        foreach (var node in nodes) {
            yield return this.a(node, referenceTypeIds);
        }
    }
}
