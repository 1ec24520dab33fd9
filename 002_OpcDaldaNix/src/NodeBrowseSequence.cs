/*
 * Enumerable view of the nodes reached by browsing from a start node in one direction. Each
 * GetEnumerator call creates a fresh OpcNodeInfoEnumerator, so the sequence can be walked
 * repeatedly, and the constructor itself browses nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

/// <summary>
/// Enumerates the nodes browsed from a start node in a given direction.
/// </summary>
internal sealed class NodeBrowseSequence : IEnumerable<OpcNodeInfo> {
    private readonly OpcBrowseDirection direction;
    private readonly OpcNodeInfo startNode;

    public NodeBrowseSequence(OpcNodeInfo startNode, OpcBrowseDirection direction) {
        // A null start node is rejected here rather than when enumeration begins.
        ArgumentGuard.NotNull(startNode, ResourceStringCache.Lookup(414793813), false);
        this.startNode = startNode;
        this.direction = direction;
    }

    public OpcBrowseDirection Direction() {
        return this.direction;
    }

    public OpcNodeInfo StartNode() {
        return this.startNode;
    }

    public IEnumerator<OpcNodeInfo> GetEnumerator() {
        return new OpcNodeInfoEnumerator(this.StartNode(), this.Direction());
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
    }
}
