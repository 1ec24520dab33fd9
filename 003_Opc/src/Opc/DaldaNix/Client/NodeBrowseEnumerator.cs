/*
 * Splits the enumerator's source nodes into pages no larger than a per-browse node limit, and
 * yields for each page a lazy sequence of per-node browse batches. The limit comes from the browse
 * context; if that is zero, it is read from the server's MaxNodesPerBrowse variable, falls back to
 * 1000, and is stored on the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client {
    internal sealed partial class NodeBrowseEnumerator : IEnumerator<OpcNodeInfo> {
        private IEnumerable<IEnumerable<(OpcNodeInfo, OpcBrowseNode[])>> BrowseBatchSequence() {
            var context = this.GetBrowseContext();
            var maxNodesPerBrowse = context.RefreshNode();

            if (maxNodesPerBrowse == 0u) {
                var client = context.Client;
                maxNodesPerBrowse = client.ReadNode((OpcNodeId)VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse).As<uint>(0u);
                if (maxNodesPerBrowse == 0u)
                    maxNodesPerBrowse = 1000u;
                context.SetVersion(maxNodesPerBrowse);
            }
            var nodeInfos = this.GetSourceNodes();

            // Ceiling division: 2500 nodes with a limit of 1000 gives 3 pages; no nodes gives 0
            // pages, so nothing is yielded.
            var pageCount = (nodeInfos.Count + (long)maxNodesPerBrowse - 1L) / (long)maxNodesPerBrowse;

            var referenceTypeIds = context.ReferenceTypeIds.ToArray();

            // A single page uses the source nodes as they are, without copying them.
            if (pageCount == 1) {
                yield return this.BrowseBatches(nodeInfos, referenceTypeIds);
            } else {
                var nodes = nodeInfos.ToArray();
                for (var i = 0L; i < pageCount; i++) {
                    // The last page takes the remainder: with 2500 nodes, page 2 gets min(500,
                    // 1000) = 500 nodes.
                    var pageNodes = new OpcNodeInfo[Math.Min(nodes.Length - i * maxNodesPerBrowse, (long)maxNodesPerBrowse)];
                    Array.Copy(nodes, i * maxNodesPerBrowse, pageNodes, 0L, pageNodes.Length);

                    yield return this.BrowseBatches(pageNodes, referenceTypeIds);
                }
            }
        }

        /// <summary>
        /// Runs lazily, so each batch is created only when the caller reaches it.
        /// </summary>
        private IEnumerable<(OpcNodeInfo, OpcBrowseNode[])> BrowseBatches(IEnumerable<OpcNodeInfo> nodes, OpcNodeId[] referenceTypeIds) {
            foreach (var node in nodes)
                yield return this.CreateBrowseBatch(node, referenceTypeIds);
        }
    }
}
