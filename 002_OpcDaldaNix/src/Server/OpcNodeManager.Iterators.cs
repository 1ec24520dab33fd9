/*
 * Three enumerable classes supply sequences to the node manager: two always yield nothing, and the
 * third exports the owner's nodes as one node set per namespace value. Enumeration is deferred, so
 * each GetEnumerator call reads the owner's nodes and context at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    public abstract partial class OpcNodeManager
    {
        #region Iterators

        /// <summary>
        /// The nodes the base implementation creates: none.
        /// </summary>
        private sealed class CreateNodesIterator : IEnumerable<IOpcNode>
        {
            /// <summary>
            /// The argument is ignored, so every instance behaves the same.
            /// </summary>
            internal CreateNodesIterator(int state)
            { }

            public IEnumerator<IOpcNode> GetEnumerator() => Enumerable.Empty<IOpcNode>().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// The node sets the base implementation imports: none.
        /// </summary>
        private sealed class EmptyNodeSetEnumerator : IEnumerable<OpcNodeSet>
        {
            internal EmptyNodeSetEnumerator(int state)
            { }

            public IEnumerator<OpcNodeSet> GetEnumerator() => Enumerable.Empty<OpcNodeSet>().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// Exports one node set for each namespace of the owner that holds nodes of the owner.
        /// </summary>
        private sealed class ExportNodesIterator : IEnumerable<OpcNodeSet>
        {
            /// <summary>
            /// Must be set before enumerating, since GetEnumerator dereferences it without a check.
            /// </summary>
            internal OpcNodeManager owner;
            /// <summary>
            /// Passed unchanged to every exported node set.
            /// </summary>
            internal OpcNodeExportOptions initialOptions;

            internal ExportNodesIterator(int state)
            { }

            public IEnumerator<OpcNodeSet> GetEnumerator()
            {
                // Fetched once per enumeration and shared by all groups.
                var systemContext = this.owner.SystemContext.ContentOrDefault();
                foreach (var nodeGroup in this.owner.Nodes.GroupBy(node => node.Namespace?.Value))
                {
                    // Nodes without a namespace share the null key and are left out, so nodes in
                    // namespace A plus unassigned nodes yield one node set, for A.
                    if (nodeGroup.Key != null)
                        yield return OpcNodeSet.ExportNodeSet(systemContext, nodeGroup.Key, nodeGroup, this.initialOptions);
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        #endregion
    }
}
