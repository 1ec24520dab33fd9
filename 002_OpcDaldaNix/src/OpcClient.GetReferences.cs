/*
 * Splits the enumerator's node infos into chunks no larger than the server's browse limit and
 * yields one lazy sequence of browse descriptions per chunk, built for the context's reference
 * types. The limit is read from the server only when the context has none, and it is then stored
 * in the context for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class NodeInfoEnumerator : IEnumerator<OpcNodeInfo>
{
    #region Methods
    /// <summary>
    /// Each node produces one pair through CreateBrowseDescription, and none is built until the
    /// chunk is enumerated.
    /// </summary>
    private IEnumerable<(OpcNodeInfo NodeInfo, BrowseDescription[] Descriptions)>
        CreateBrowseDescriptions(IEnumerable<OpcNodeInfo> nodeInfos,
        OpcNodeId[] referenceTypeIds)
    {
        foreach (var nodeInfo in nodeInfos) {
            yield return this.CreateBrowseDescription(nodeInfo, referenceTypeIds);
        }
    }

    private IEnumerable<IEnumerable<(OpcNodeInfo NodeInfo, BrowseDescription[] Descriptions)>>
        CreateBrowseDescriptions()
    {
        var context = this.GetContext();
        var nodeCount = context.GetMaxNodesPerBrowse();
        var nodeInfos = this.GetNodeInfos();

        // ask the server for its browse limit if none is known yet.
        if (nodeCount == 0u) {
            var maxNodesPerBrowse = context.Client.ReadNode(
                (OpcNodeId)VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse)
                .As<uint>(0u);

            // A reported limit of zero falls back to 1000 nodes per browse.
            if (maxNodesPerBrowse == 0u) {
                maxNodesPerBrowse = 1000u;
            }

            context.SetMaxNodesPerBrowse(maxNodesPerBrowse);
            nodeCount = maxNodesPerBrowse;
        }

        /* 
            determine the amount of chunks that need to be delivered to the server for processing
            for efficiency.
         */ 

        var totalChunks = (nodeInfos.Count + (long)nodeCount - 1L) / nodeCount;
        var referenceTypeIds = context.ReferenceTypeIds.ToArray();

        // Return only one chunk if it is required.
        if (totalChunks == 1L) {
            yield return  CreateBrowseDescriptions(nodeInfos, referenceTypeIds);
            yield break;
        }

        var nodes = nodeInfos.ToArray();

        for (long i = 0L; i < totalChunks; i++) {
            // The last chunk takes only what remains, so 2500 nodes are split into chunks of 1000,
            // 1000 and 500.
            var length = Math.Min(nodes.Length - i * nodeCount, (long)nodeCount);
            var request = new OpcNodeInfo[length];

            Array.Copy(nodes, i * nodeCount, request, 0L, request.Length);
            yield return CreateBrowseDescriptions(request, referenceTypeIds);
        }
    }
    #endregion
}
