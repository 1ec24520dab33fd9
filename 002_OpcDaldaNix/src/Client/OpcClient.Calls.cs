using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Client;

using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient
    {
        #region Service Calls

        /// <summary>
        /// Holds the request, the details sent and the results of a history read, so that the
        /// session delegate can read and fill them.
        /// </summary>
        private sealed class ReadHistoryCall
        {
            public OpcReadNodesHistoryRequest Request;
            public HistoryReadDetails Details;
            public HistoryReadResultCollection Results;
            public DiagnosticInfoCollection Diagnostics;

            public ResponseHeader ExecuteReadHistory(Session session)
            {
                return session.HistoryRead(
                        null,
                        new ExtensionObject(this.Details),
                        (TimestampsToReturn)this.Request.TimestampsToReturn,
                        this.Request.ReleaseContinuationPoints,
                        this.Request.Commands,
                        out this.Results,
                        out this.Diagnostics);
            }
        }

        /// <summary>
        /// Holds the request, the node ids sent and the registered ids of a register call.
        /// </summary>
        private sealed class RegisterNodesCall
        {
            public OpcClient Client;
            public OpcRegisterNodesRequest Request;
            public NodeIdCollection Nodes;
            public NodeIdCollection Results;

            public ResponseHeader ExecuteRegisterNodes(Session session)
            {
                return session.RegisterNodes(null, this.Nodes, out this.Results);
            }
        }

        /// <summary>
        /// Holds the request and the node ids sent of an unregister call.
        /// </summary>
        private sealed class UnregisterNodesCall
        {
            public OpcClient Client;
            public OpcUnregisterNodesRequest Request;
            public NodeIdCollection Nodes;

            public ResponseHeader ExecuteUnregisterNodes(Session session)
            {
                return session.UnregisterNodes(null, this.Nodes);
            }
        }

        /// <summary>
        /// Holds the request, the details sent and the results of a history update.
        /// </summary>
        private sealed class UpdateHistoryCall
        {
            public OpcUpdateNodesHistoryRequest Request;
            public ExtensionObjectCollection Items;
            public HistoryUpdateResultCollection Results;
            public DiagnosticInfoCollection Diagnostics;

            public ResponseHeader ExecuteUpdateHistory(Session session)
            {
                // The items hold the client's update commands; the session is sent the stack
                // details that each command holds.
                var details = new ExtensionObjectCollection(this.Items.Select(item =>
                        item.Body is IOpcContainer<HistoryUpdateDetails> command ? new ExtensionObject(command.GetContent()) : item));

                return session.HistoryUpdate(null, details, out this.Results, out this.Diagnostics);
            }
        }

        /// <summary>
        /// Pairs a result of an add nodes call with the client, so that names of the added node's
        /// children can be resolved to their node ids once the node exists.
        /// </summary>
        private sealed class AddNodeResultResolver
        {
            public OpcClient Client;
            public OpcAddNodeResult AddNodeResult;

            /// <summary>
            /// Returns a resolver of a child's browse name to its node id (null when the added node
            /// has no such child).
            /// </summary>
            public Func<string, OpcNodeId> CreateChildResolver()
            {
                return name => this.Client
                        .TranslateBrowsePaths(new[] { (this.AddNodeResult.NodeId, new OpcRelativePath(name)) })
                        .FirstOrDefault();
            }
        }

        /// <summary>
        /// Translates the browse paths when enumeration starts and yields the target of every good
        /// result; a failed path is skipped, so callers may get fewer ids than paths.
        /// </summary>
        private sealed class BrowsePathIterator : IEnumerable<OpcNodeId>
        {
            public OpcClient client;
            public BrowsePathCollection browsePathsCopy;

            public BrowsePathIterator(int state)
            {
            }

            public IEnumerator<OpcNodeId> GetEnumerator()
            {
                var client = this.client;
                var browsePaths = this.browsePathsCopy;

                BrowsePathResultCollection browsePathResults = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                using (var collector = client.clientAutomatism?.CreateCollector()) {
                    try {
                        client.session.TranslateBrowsePathsToNodeIds(null, browsePaths, out browsePathResults, out diagnosticInfos);
                        ClientBase.ValidateResponse(browsePathResults, browsePaths);
                        ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
                    }
                    catch (ServiceResultException sre) {
                        throw new OpcException(client.SystemContext, sre).WithInnerExceptions(collector?.GetExceptions());
                    }

                    foreach (var browsePathResult in browsePathResults) {
                        if (!StatusCode.IsGood(browsePathResult.StatusCode))
                            continue;

                        foreach (var browsePathTarget in browsePathResult.Targets)
                            yield return (OpcNodeId)ExpandedNodeId.ToNodeId(browsePathTarget.TargetId, client.session.NamespaceUris);
                    }
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }

        #endregion
    }
}
