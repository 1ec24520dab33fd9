using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a node manager implementation that manages OPC UA nodes.
    /// </summary>
    public abstract partial class OpcNodeManager : IDisposable, IOpcNamespaceResolver
    {
        /// <summary>
        /// Enumerates the node sets for all namespaces with nodes managed by this manager.
        /// </summary>
        /// <returns>
        /// An enumerable collection with one node set for each namespace.
        /// </returns>
        protected IEnumerable<OpcNodeSet> EnumerateNodeSets()
        {
            // The context is fetched once and shared by every namespace that is exported.
            var systemContext = SystemContext.Implementation();
            var nodeGroups = Nodes.GroupBy(n => n.NamespaceIndex);
            foreach (var nodeGroup in nodeGroups)
            {
                // The namespace URI is looked up by the group's NamespaceIndex. Groups whose index
                // has no registered namespace are skipped without notice, so their nodes are not
                // exported.
                if (!nodeGroup.Any())
                {
                    continue;
                }

                var namespaceUri = namespaceList
                    .Where(n => n.Index == nodeGroup.Key)
                    .Select(n => n.Uri)
                    .FirstOrDefault();
                if (namespaceUri != null)
                {
                    yield return OpcNodeSet.Export(systemContext, namespaceUri, nodeGroup);
                }
            }
        }
    }
}
