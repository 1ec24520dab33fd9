/*
 * Finds the namespace URI of a data type dictionary node by following a one-step HasProperty
 * browse path to a property and reading that property's value as a string. LoadNamespaceUris does
 * this for many dictionaries at once, with one TranslateBrowsePaths call and one ReadNodes call.
 * Any node the batch leaves unloaded does the same work alone, through PrivateLoadInternals, on
 * its first NamespaceUri access. GetDescriptions caches the dictionary's description children and
 * preloads their values in a single batch.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <c>DataTypeDictionary</c> reference of the OPC UA Information Model.
    /// </summary>
    public class OpcDataTypeDictionaryNodeInfo : OpcVariableNodeInfo
    {
        /// <summary>
        /// Filled once by GetDescriptions; callers only ever receive copies of it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataTypeDescriptionNodeInfo[] descriptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String namespaceUri;
        /// <summary>
        /// Set only after a Good read of the property, so failed lookups are retried on the next
        /// access.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean asyncInternalsLoaded;

        internal OpcDataTypeDictionaryNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        internal OpcDataTypeDictionaryNodeInfo(OpcNodeInfo context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        /// <summary>
        /// Gets the namespace URI of the <see cref="OpcNodeInfo"/>.
        /// </summary>
        public String NamespaceUri
        {
            get
            {
                this.PrivateLoadInternals();
                return this.namespaceUri;
            }
        }

        #region Internals

        internal static void LoadNamespaceUris(OpcDataTypeDictionaryNodeInfo[] nodes)
        {
            if (nodes.Length == 0) return;

            // Load the NamespaceUri property of all nodes with one single read request.
            var client = nodes[0].Context.Client;

            // The same one-step path is applied from every node in the batch.
            var relativePath = new OpcRelativePath(
                new OpcRelativePathElement(StringResources.Lookup(415140826), OpcReferenceType.HasProperty)
            );

            var identifiers =
                new (OpcNodeId StartIdentifier, OpcRelativePath Path)[nodes.Length];
            
            for (var i = 0; i < nodes.Length; i++)
            {
                identifiers[i] =
                    (StartIdentifier: nodes[i].NodeId, Path: relativePath);
            }

            // Returns one node id for each path that resolved, so it can be shorter than nodes.
            var properties = client.TranslateBrowsePaths(identifiers);
            if (properties.Length == 0)
            {
                // When no path resolved, only the first node is marked loaded, and it takes its
                // own Name value as the URI. The other nodes load lazily.
                var first = nodes[0];
                first.namespaceUri = first.Name.Value;
                first.asyncInternalsLoaded = true;

                return;
            }

            // Results are matched to nodes by index, so this needs one entry per node; otherwise
            // each node loads its own namespace URI on first access.
            if (properties.Length != nodes.Length)
                return;

            var nodesToRead = new OpcReadNode[properties.Length];
            for (var i = 0; i < properties.Length; i++)
            {
                nodesToRead[i] = new OpcReadNode(properties[i]);
            }

            // The read order follows properties, which the length check above aligned one-to-one
            // with nodes.
            var results = client.ReadNodes(nodesToRead).ToArray();
            for (var i = 0; i < properties.Length; i++)
            {
                var node = nodes[i];
                var result = results[i];

                // A result that is not Good leaves that node unloaded, so it reads itself later.
                if (result.Status.IsGood)
                {
                    node.namespaceUri = result.As<String>();
                    node.asyncInternalsLoaded = true;
                }
            }
        }

        private void PrivateLoadInternals()
        {
            if (this.asyncInternalsLoaded) return;

            var client = this.Context.Client;
            var relativePath = new OpcRelativePath(
                new OpcRelativePathElement(StringResources.Lookup(415140826), OpcReferenceType.HasProperty)
            );

            // When the path does not resolve, nothing is cached and NamespaceUri returns the
            // current value, null until a load succeeds.
            var property = client.TranslateBrowsePath(this.NodeId, relativePath);
            if (property != null)
            {
                var result = client.ReadNode(property);
                if (result.Status.IsGood)
                {
                    this.namespaceUri = result.As<String>();
                    this.asyncInternalsLoaded = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="OpcDataTypeDescriptionNodeInfo"/> nodes the
        /// <see cref="OpcDataTypeDictionaryNodeInfo"/> node.
        /// </summary>
        /// <remarks>
        /// The result is cached for subsequent calls.
        /// </remarks>
        public OpcDataTypeDescriptionNodeInfo[] GetDescriptions()
        {
            if (this.descriptions == null)
            {
                // Children of other kinds are dropped. For example, three HasComponent children of
                // which two are description nodes give an array of two.
                this.descriptions = this.Children(OpcReferenceType.HasComponent)
                    .OfType<OpcDataTypeDescriptionNodeInfo>()
                    .ToArray();

                // One batched read fills every description's Value; an empty array returns at
                // once.
                OpcDataTypeDescriptionNodeInfo.LoadValues(this.descriptions);
            }

            // Returns a copy, so changes to the returned array do not reach the cache.
            return this.descriptions.ToArray();
        }
    }
}
