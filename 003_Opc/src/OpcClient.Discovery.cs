using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class BrowseBatchEnumerator : IEnumerator<OpcNodeInfo>
{
    /// <summary>
    /// Lazy: each node is browsed only when the caller advances to it, so the server is contacted
    /// during enumeration, not when this is called.
    /// </summary>
    private IEnumerable<(OpcNodeInfo, OpcBrowseNode[])> BrowseNodes(
            IEnumerable<OpcNodeInfo> nodes,
            OpcNodeId[] referenceTypeIds)
    {
        // Browse the references of each node one after another.
        foreach (OpcNodeInfo node in nodes)
            yield return this.BrowseNode(node, referenceTypeIds);
    }

    /// <summary>
    /// Yields batches of at most quota nodes, e.g. 2500 nodes with quota 1000 give 3 batches of
    /// 1000, 1000 and 500. With no nodes, iterations is 0 and no batch is yielded.
    /// </summary>
    private IEnumerable<IEnumerable<(OpcNodeInfo, OpcBrowseNode[])>> EnumerateBatches()
    {
        OpcBrowseNodeContext context = this.GetContext();

        // Use the cached quota value if known.
        uint quota = context.GetQuota();

        // A quota of 0 means none is cached yet. The server read runs only then, and a missing or
        // zero limit falls back to 1000 before caching.
        if (quota == 0)
        {
            // Read the max allowed nodes per browse.
            quota = context.Client.ReadNode(VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse).As<uint>(0);

            // Assume the value of 1000 when there is no quota specified.
            if (quota == 0)
                quota = 1000;

            // Cache the quota value.
            context.SetQuota(quota);
        }

        // Read all nodes under the browse path.
        IReadOnlyList<OpcNodeInfo> all = this.GetNodes();

        // Calculate the amount of iterations to get all items.
        long iterations = (all.Count + quota - 1) / quota;

        // We require the reference type IDs to browse.
        OpcNodeId[] referenceTypeIds = context.ReferenceTypeIds.ToArray();

        // Browse all nodes when there are less than the quota.
        if (iterations == 1)
        {
            // A single batch passes the list itself, skipping the array copy.
            yield return this.BrowseNodes(all, referenceTypeIds);
            yield break;
        }

        // Materialize the list at this point.
        OpcNodeInfo[] part = all.ToArray<OpcNodeInfo>();

        // Browse node references in chunks.
        for (long i = 0; i < iterations; ++i)
        {
            // Get the range of nodes that are going to be browsed.
            OpcNodeInfo[] current = new OpcNodeInfo[Math.Min(part.Length - (i * quota), quota)];

            // Copy the items from the all nodes to the current nodes.
            Array.Copy(part, i * quota, current, 0, current.Length);

            // Browse all references for the current nodes.
            yield return this.BrowseNodes(current, referenceTypeIds);
        }
    }
}
