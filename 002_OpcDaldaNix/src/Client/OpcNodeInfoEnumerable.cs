/*
 * Stores a start node, which must not be null, and a browse direction, so that every enumeration
 * builds a new OpcNodeInfoEnumerator from them.
 */
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    class OpcNodeInfoEnumerable : IEnumerable<OpcNodeInfo>
    {
        public OpcNodeInfoEnumerable(OpcNodeInfo node, OpcBrowseDirection direction)
        {
            node.ThrowIfArgumentNull(nameof(node));
            this.Node = node;
            this.Direction = direction;
        }

        public OpcBrowseDirection Direction { get; }
        public OpcNodeInfo Node { get; }

        public IEnumerator<OpcNodeInfo> GetEnumerator()
        {
            return new OpcNodeInfoEnumerator(Node, Direction);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
