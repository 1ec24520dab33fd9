/*
 * Splits client-side node lists into batched Browse, Read, TranslateBrowsePaths and Write requests
 * by subclassing NodeBatchBase. Each nested class gives the base a server-side count read from an
 * OpcClient field, the node id of the matching server OperationLimits variable, a getter and
 * setter pair for a max-nodes value kept on the owning client, and a factory that wraps a list of
 * items in the service's request type. Because the max-nodes values live in client fields and not
 * in the batch, a value stored through SetMaxNodes is visible to every later batch of the same
 * kind on that client.
 */
using System.Collections.Generic;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC UA client.
    /// </summary>
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver,
                             IOpcAddNodesService, IOpcAddReferencesService, IOpcBrowseService, IOpcBrowseNextService,
                             IOpcCallMethodsService, IOpcDeleteNodesService, IOpcDeleteReferencesService, IOpcReadNodesService,
                             IOpcReadNodesHistoryService, IOpcRegisterNodesService, IOpcTranslatePathsService, IOpcUnregisterNodesService,
                             IOpcUpdateNodesHistoryService, IOpcWriteNodesService
    {
        #region Browse Services

        /// <summary>
        /// Batches browse nodes, optionally restricted to a view.
        /// </summary>
        private sealed class BrowseEnumerator : NodeBatchBase<OpcBrowseNode, IOpcBrowseService, OpcBrowseRequest, OpcBrowseResponse>
        {
            /// <summary>
            /// Owning client whose fields hold the browse limits; also passed to the base
            /// constructor.
            /// </summary>
            private readonly OpcClient Client;
            /// <summary>
            /// Null unless the view overload was used; CreateRequest branches on it.
            /// </summary>
            private readonly OpcViewDescription View;

            public BrowseEnumerator(OpcClient client, IEnumerable<OpcBrowseNode> nodes)
                : base(client, nodes)
            {
                this.Client = client;
            }

            /// <summary>
            /// Chains to the two-argument constructor so Client is assigned before View.
            /// </summary>
            public BrowseEnumerator(OpcClient client, OpcViewDescription view, IEnumerable<OpcBrowseNode> nodes)
                : this(client, nodes)
            {
                this.View = view;
            }

            public override uint? GetServerMaxNodes()
            {
                // Reads keepAliveCountValue from the owning client as the server-side count for
                // browse batches.
                return this.Client.keepAliveCountValue;
            }

            public override OpcNodeId GetMaxNodesLimitNodeId()
            {
                // Identifies the server's MaxNodesPerBrowse operation limit variable.
                return (OpcNodeId)Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse;
            }

            public override uint? GetMaxNodes()
            {
                // Shared with SetMaxNodes through the client's lifetimeCountValue field.
                return this.Client.lifetimeCountValue;
            }

            protected override void SetMaxNodes(uint? value)
            {
                this.Client.lifetimeCountValue = value;
            }

            protected override OpcBrowseRequest CreateRequest(IEnumerable<OpcBrowseNode> nodes)
            {
                // Without a view, the request is built from the nodes alone; otherwise the view is
                // passed along with them.
                if (this.View == null)
                    return new OpcBrowseRequest(nodes);

                return new OpcBrowseRequest(this.View, nodes);
            }
        }

        #endregion
        #region Read Services

        /// <summary>
        /// Batches read nodes; it has no extra state beyond the client.
        /// </summary>
        private sealed class ReadNodesBatch : NodeBatchBase<OpcReadNode, IOpcReadNodesService, OpcReadNodesRequest, OpcReadNodesResponse>
        {
            private readonly OpcClient Client;

            public ReadNodesBatch(OpcClient client, IEnumerable<OpcReadNode> nodes)
                : base(client, nodes)
            {
                this.Client = client;
            }

            public override uint? GetServerMaxNodes()
            {
                // Server-side count comes from the client's maxNodesPerRead field.
                return this.Client.maxNodesPerRead;
            }

            public override OpcNodeId GetMaxNodesLimitNodeId()
            {
                return (OpcNodeId)Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead;
            }

            public override uint? GetMaxNodes()
            {
                // The read limit is stored in the client's priorityValue field, which SetMaxNodes
                // also writes.
                return this.Client.priorityValue;
            }

            protected override void SetMaxNodes(uint? value)
            {
                this.Client.priorityValue = value;
            }

            protected override OpcReadNodesRequest CreateRequest(IEnumerable<OpcReadNode> nodes)
            {
                return new OpcReadNodesRequest(nodes);
            }
        }

        #endregion
        #region TranslatePath Services

        /// <summary>
        /// Batches browse paths for the TranslateBrowsePathsToNodeIds service.
        /// </summary>
        private sealed class TranslatePathsBatch : NodeBatchBase<OpcTranslatePath, IOpcTranslatePathsService, OpcTranslatePathsRequest, OpcTranslatePathsResponse>
        {
            private readonly OpcClient Client;

            public TranslatePathsBatch(OpcClient client, IEnumerable<OpcTranslatePath> paths)
                : base(client, paths)
            {
                this.Client = client;
            }

            public override uint? GetServerMaxNodes()
            {
                // Server-side count comes from the client's maxPathsPerTranslate field.
                return this.Client.maxPathsPerTranslate;
            }

            public override OpcNodeId GetMaxNodesLimitNodeId()
            {
                return (OpcNodeId)Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerTranslateBrowsePathsToNodeIds;
            }

            public override uint? GetMaxNodes()
            {
                // The translate limit is stored in the client's publishCountValue field and read
                // back here.
                return this.Client.publishCountValue;
            }

            protected override void SetMaxNodes(uint? value)
            {
                this.Client.publishCountValue = value;
            }

            protected override OpcTranslatePathsRequest CreateRequest(IEnumerable<OpcTranslatePath> paths)
            {
                return new OpcTranslatePathsRequest(paths);
            }
        }

        #endregion
        #region Write Services

        /// <summary>
        /// Batches write nodes, following the same pattern as the read batch.
        /// </summary>
        private sealed class WriteNodesBatch : NodeBatchBase<OpcWriteNode, IOpcWriteNodesService, OpcWriteNodesRequest, OpcWriteNodesResponse>
        {
            private readonly OpcClient Client;

            public WriteNodesBatch(OpcClient client, IEnumerable<OpcWriteNode> nodes)
                : base(client, nodes)
            {
                this.Client = client;
            }

            public override uint? GetServerMaxNodes()
            {
                // Server-side count comes from the client's maxNodesPerWrite field.
                return this.Client.maxNodesPerWrite;
            }

            public override OpcNodeId GetMaxNodesLimitNodeId()
            {
                return (OpcNodeId)Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerWrite;
            }

            public override uint? GetMaxNodes()
            {
                // The write limit is stored in the client's samplingIntervalValue field, paired
                // with SetMaxNodes.
                return this.Client.samplingIntervalValue;
            }

            protected override void SetMaxNodes(uint? value)
            {
                this.Client.samplingIntervalValue = value;
            }

            protected override OpcWriteNodesRequest CreateRequest(IEnumerable<OpcWriteNode> nodes)
            {
                return new OpcWriteNodesRequest(nodes);
            }
        }

        #endregion
    }
}
