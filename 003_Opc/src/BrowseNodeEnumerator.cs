/*
 * Splits the nodes to browse into batches no larger than the server's limit on nodes per browse
 * call, pairing each node with its browse descriptions for the context's reference types. The
 * limit is read from the server on first use and cached in maxNodesPerBrowse, so later calls reuse
 * it. Both methods are iterators, so nothing is read or copied until the caller enumerates.
 */
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class BrowseNodeEnumerator : IEnumerator<OpcNodeInfo>
{
    #region Methods

    private IEnumerable<(OpcNodeInfo nodeInfo, BrowseDescription[] browseDescription)> CreateNodeInfoSegment(IEnumerable<OpcNodeInfo> nodeInfos, OpcNodeId[] referenceTypeIds)
    {
        foreach (var nodeInfo in nodeInfos)
        {
            yield return CreateBrowseDescriptions(nodeInfo, referenceTypeIds);
        }
    }

    private IEnumerable<IEnumerable<(OpcNodeInfo nodeInfo, BrowseDescription[] browseDescription)>> CreateNodeInfoSegments()
    {
        var browseContext = GetBrowseNode().Context;
        var nodeInfos = GetNodeInfos();

        if (!this.maxNodesPerBrowse.HasValue)
        {
            var value = browseContext.Client.ReadNode(VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse).As<UInt32>();
            // A reported limit of 0 is treated as no limit, and 1000 is used instead.
            if (value == 0)
            {
                value = 1000;
            }
            this.maxNodesPerBrowse = value;
        }

        // Ceiling division, done in long so that it cannot overflow: 2500 nodes with a limit of
        // 1000 gives (2500 + 999) / 1000 = 3 segments, and no nodes gives 0 segments.
        var segmentCount = ((long)nodeInfos.Count + this.maxNodesPerBrowse.Value - 1) / this.maxNodesPerBrowse.Value;
        var referenceTypeIds = browseContext.ReferenceTypeIds.ToArray();

        // One segment passes the nodes through without copying them into an array.
        if (segmentCount == 1)
        {
            yield return CreateNodeInfoSegment(nodeInfos, referenceTypeIds);
            yield break;
        }

        var nodeInfoArray = nodeInfos.ToArray();
        var offset = 0L;

        while (offset < segmentCount)
        {
            // The last segment takes the remainder: for 2500 nodes, the third one has min(2500 -
            // 2000, 1000) = 500 nodes.
            var length = Math.Min(nodeInfoArray.Length - offset * this.maxNodesPerBrowse.Value, (long)this.maxNodesPerBrowse.Value);
            var segment = new OpcNodeInfo[length];
            Array.Copy(nodeInfoArray, offset * this.maxNodesPerBrowse.Value, segment, 0L, (long)segment.Length);

            yield return CreateNodeInfoSegment(segment, referenceTypeIds);

            offset++;
        }
    }

    #endregion
}
