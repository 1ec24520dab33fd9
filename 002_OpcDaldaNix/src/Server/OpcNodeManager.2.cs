using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a default node manager that exposes modeled nodes and provides operations for managing them.
    /// </summary>
    public abstract partial class OpcNodeManager : IDisposable, IOpcNamespaceResolver
    {
        /// <summary>
        /// Creates the nodes to be provided by the current node manager.
        /// </summary>
        /// <returns>
        /// An enumerable collection of nodes; by default the collection is empty.
        /// </returns>
        protected virtual IEnumerable<IOpcNode> CreateNodes()
        {
            yield break;
        }

        /// <summary>
        /// Imports the node sets to be provided by the current node manager.
        /// </summary>
        /// <returns>
        /// An enumerable collection of node sets; by default the collection is empty.
        /// </returns>
        protected virtual IEnumerable<OpcNodeSet> ImportNodes()
        {
            yield break;
        }

        /// <summary>
        /// Yields one node set per namespace index; runs lazily, so nothing is checked or exported
        /// until the caller starts enumerating.
        /// </summary>
        internal IEnumerable<OpcNodeSet> ExportNodes(OpcNodeExportOptions options)
        {
            this.EnsureInitialized();

            // A null options argument falls back to the defaults instead of failing.
            if (options == null)
                options = OpcNodeExportOptions.Default;

            var systemContext = this.internalManager.SystemContext;

            // Grouping by namespace index keeps each exported set limited to the nodes of a single
            // namespace.
            foreach (var nodeGroup in this.Nodes.GroupBy(node => node.NodeId.NamespaceIndex))
            {
                if (!nodeGroup.Any())
                    continue;

                // Nodes whose index has no matching entry in the namespace list are skipped rather
                // than exported without a namespace.
                var nodeNamespace = this.namespaceList.Where(@namespace => @namespace.Index == nodeGroup.Key)
                    .Select(@namespace => @namespace.Value)
                    .FirstOrDefault();

                if (nodeNamespace != null)
                {
                    var nodeSet = OpcNodeSet.ExportNodeSet(systemContext, nodeNamespace, nodeGroup, options);

                    yield return nodeSet;
                }
            }
        }
    }
}
