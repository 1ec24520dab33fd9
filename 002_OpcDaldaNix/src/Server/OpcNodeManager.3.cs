using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Controls the base behavior of a custom OPC UA node manager.
    /// </summary>
    public abstract partial class OpcNodeManager : IDisposable, IOpcNamespaceResolver
    {
        /// <summary>
        /// Returns an enumeration of nodes in the <see cref="OpcNodeManager"/>.
        /// </summary>
        /// <param name="references">
        /// The references to use when creating the nodes.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no nodes in the manager.
        /// </returns>
        public virtual IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            // The base manager creates no nodes; derived managers override this to yield theirs,
            // and the references collection is left untouched here.
            yield break;
        }

        /// <summary>
        /// Returns a sequence of package groups per namespace with nodes.
        /// </summary>
        /// <param name="exportOptions">
        /// The type to define the behavior when exporting a node.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{OpcNodeSet}"/> that acts as a data source for a query or
        /// an empty one if there are no nodes in the <see cref="OpcNodeManager.Nodes"/> collection.
        /// </returns>
        private IEnumerable<OpcNodeSet> CreateNodeSets(OpcNodeExportOptions exportOptions)
        {
            // Runs before any export so that the system context and the node list read below are
            // in place.
            this.EnsureInitialization();

            if (exportOptions == null)
            {
                // A null argument is treated as a request for the default export behaviour rather
                // than an error.
                exportOptions = OpcNodeExportOptions.Default;
            }

            var context = this.manager.SystemContext;
            var nodeDefinitions = this.Nodes;

            // Groups nodes based on their namespace index, so each namespace gets a node set of
            // its own.
            var nodeDefinitionsInNamespaces = nodeDefinitions.GroupBy(e => e.NamespaceIndex);
            foreach (var nodeDefinitionGroup in nodeDefinitionsInNamespaces)
            {
                // Ensure that the group contains nodes.
                if (nodeDefinitionGroup.Any() == false)
                {
                    // GroupBy never yields an empty group, so this check only guards against a
                    // changed grouping source.
                    continue;
                }

                // Get the URI of the namespace that has the same index as the group.
                var nodes = nodeDefinitionGroup;
                // Because this is a deferred iterator, the namespace lookup happens per group as
                // the caller enumerates, not when the method is called.
                var namespaceUri
                    = (from e in namespaces
                       where e.Index == nodeDefinitionGroup.Key
                       select e.Uri)
                      .FirstOrDefault();
                // Groups whose index matches no registered namespace are skipped silently, so
                // their nodes never appear in any exported set.
                if (namespaceUri != null)
                {
                    // Create a node set of all nodes of this group, using the
                    // same namespace URI as its annotation and yield it to the caller.
                    yield return OpcNodeSet.Create(context, namespaceUri, nodes, exportOptions);
                }
            }
        }

        /// <summary>
        /// Returns an enumeration of node sets provided by the <see cref="OpcNodeManager"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no node sets available.
        /// </returns>
        protected virtual IEnumerable<OpcNodeSet> ImportNodes()
        {
            // The base manager imports nothing; overrides supply node sets to load.
            yield break;
        }
    }
}
