using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;

using Opc.DaldaNix.Services;
using Opc.DaldaNix;
using Opc.DaldaNix.Security;

namespace Opc.DaldaNix.Client {
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
        IOpcNamespaceResolver,
        IOpcAddNodesService,
        IOpcAddReferencesService,
        IOpcBrowseService,
        IOpcBrowseNextService,
        IOpcCallMethodsService,
        IOpcDeleteNodesService,
        IOpcDeleteReferencesService,
        IOpcReadNodesService,
        IOpcReadNodesHistoryService,
        IOpcRegisterNodesService,
        IOpcTranslatePathsService,
        IOpcUnregisterNodesService,
        IOpcUpdateNodesHistoryService,
        IOpcWriteNodesService {

        #region (Method) IOpcBrowseService.Browse

        /// <summary>
        /// Splits a browse over many nodes into batched requests. The batch limit and the batch
        /// size in use are both kept on the client, so every browse operation shares them.
        /// </summary>
        private sealed class BrowseNodesOperation :
            BatchedServiceOperation<OpcBrowseNode, IOpcBrowseService, OpcBrowseRequest, OpcBrowseResponse> {
            private readonly OpcClient client;
            private readonly OpcViewDescription viewDescription;

            
            /// <summary>
            /// No view description is stored here, so CreateRequest builds requests without a view.
            /// </summary>
            public BrowseNodesOperation(OpcClient client, IEnumerable<OpcBrowseNode> nodes) : base(client, nodes) {
                this.client = client;
            }

            public BrowseNodesOperation(
                OpcClient client,
                OpcViewDescription viewDescription,
                IEnumerable<OpcBrowseNode> nodes) : this(client, nodes) {
                // The view is applied to every batch this operation sends, not only the first.
                this.viewDescription = viewDescription;
            }

            /// <summary>
            /// Caller-set upper bound for nodes per browse request. Null leaves the bound to the
            /// server limit read through MaxBatchSizeNodeId.
            /// </summary>
            public override uint? MaxBatchSize() {
                return this.client.defaultPublishingInterval;
            }
            /// <summary>
            /// Server variable holding the browse operation limit.
            /// </summary>
            public override OpcNodeId MaxBatchSizeNodeId() {
                return Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse;
            }
            /// <summary>
            /// Batch size already worked out by an earlier browse operation on this client, or null
            /// if none has run.
            /// </summary>
            public override uint? DefaultBatchSize() {
                return this.client.defaultLifetimeCount;
            }
            /// <summary>
            /// Stores the batch size on the client so the next browse operation starts from it
            /// instead of working it out again.
            /// </summary>
            protected override void ApplyBatchSize(uint? value) {
                this.client.defaultLifetimeCount = value;
            }

            
            /// <summary>
            /// A null view description picks the request constructor without a view, so no view
            /// element is sent.
            /// </summary>
            protected override OpcBrowseRequest CreateRequest(IEnumerable<OpcBrowseNode> nodes) {
                if (this.viewDescription == null) {
                    return new OpcBrowseRequest(nodes);
                }

                return new OpcBrowseRequest(this.viewDescription, nodes);
            }
        }
        #endregion (Method) IOpcBrowseService.Browse


        #region (Method) IOpcReadNodesService.ReadNodes

        /// <summary>
        /// Splits a read over many nodes into batched requests. The limit and the batch size in use
        /// are stored on the client, so every read operation shares them.
        /// </summary>
        private sealed class ReadNodesIterator :
            BatchedServiceOperation<OpcReadNode, IOpcReadNodesService, OpcReadNodesRequest, OpcReadNodesResponse> {
            private readonly OpcClient client;

            public ReadNodesIterator(OpcClient client, IEnumerable<OpcReadNode> nodes) : base(client, nodes) {
                this.client = client;
            }

            /// <summary>
            /// Caller-set upper bound for nodes per read request. Null leaves the bound to the
            /// server limit.
            /// </summary>
            public override uint? MaxBatchSize() {
                return this.client.maxNodesPerRead;
            }
            /// <summary>
            /// Server variable holding the read operation limit.
            /// </summary>
            public override OpcNodeId MaxBatchSizeNodeId() {
                return Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead;
            }
            /// <summary>
            /// Batch size kept from an earlier read operation on this client, or null before the
            /// first one.
            /// </summary>
            public override uint? DefaultBatchSize() {
                return this.client.ResultHelper;
            }
            /// <summary>
            /// Keeps the batch size on the client, so later reads reuse it.
            /// </summary>
            protected override void ApplyBatchSize(uint? value) {
                this.client.ResultHelper = value;
            }

            protected override OpcReadNodesRequest CreateRequest(IEnumerable<OpcReadNode> nodes) {
                return new OpcReadNodesRequest(nodes);
            }
        }
        #endregion (Method) IOpcReadNodesService.ReadNodes


        #region (Method) IOpcTranslatePathsService.TranslatePaths

        /// <summary>
        /// Splits a translate-paths call into batched requests. The limit and the batch size in use
        /// are stored on the client, so every translate operation shares them.
        /// </summary>
        private sealed class TranslatePathsEnumerator :
            BatchedServiceOperation<OpcTranslatePath, IOpcTranslatePathsService, OpcTranslatePathsRequest,
                OpcTranslatePathsResponse> {
            private readonly OpcClient client;

            public TranslatePathsEnumerator(OpcClient client, IEnumerable<OpcTranslatePath> paths) : base(client, paths) {
                this.client = client;
            }

            /// <summary>
            /// Caller-set upper bound for paths per translate request. Null leaves the bound to the
            /// server limit.
            /// </summary>
            public override uint? MaxBatchSize() {
                return this.client.defaultPriority;
            }
            /// <summary>
            /// Server variable holding the translate browse paths operation limit.
            /// </summary>
            public override OpcNodeId MaxBatchSizeNodeId() {
                return Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerTranslateBrowsePathsToNodeIds;
            }
            /// <summary>
            /// Batch size kept from an earlier translate operation on this client, or null before
            /// the first one.
            /// </summary>
            public override uint? DefaultBatchSize() {
                return this.client.defaultMonitoredItemQueueSize;
            }
            /// <summary>
            /// Keeps the batch size on the client, so later translate operations reuse it.
            /// </summary>
            protected override void ApplyBatchSize(uint? value) {
                this.client.defaultMonitoredItemQueueSize = value;
            }

            
            protected override OpcTranslatePathsRequest CreateRequest(
                IEnumerable<OpcTranslatePath> paths) {
                return new OpcTranslatePathsRequest(paths);
            }
        }
        #endregion (Method) IOpcTranslatePathsService.TranslatePaths


        #region (Method) IOpcWriteNodesService.WriteNodes
        
        /// <summary>
        /// Backed by the same field that WriteNodesOperation.MaxBatchSize returns. Setting it
        /// changes the upper bound for every later batched write.
        /// </summary>
        uint? IOpcWriteNodesService.MaxNodesPerWrite {
            get { return this.defaultSamplingInterval; }
            set { this.defaultSamplingInterval = value; }
        }

        /// <summary>
        /// Read-only view of the batch size that WriteNodesOperation last stored on the client. It
        /// is null until a batched write has run.
        /// </summary>
        uint? IOpcWriteNodesService.UsedMaxNodesPerWrite => this.defaultDeadbandCount;
        
        /// <summary>
        /// Caller's preferred timestamp source. It is only copied into the source in use while that
        /// one is still unknown.
        /// </summary>
        OpcTimestampSource? IOpcWriteNodesService.TimestampSource {
            get { return this.defaultTimestampSource; }
            set { this.defaultTimestampSource = value; }
        }

        /// <summary>
        /// Source that has been seen to work, or the caller's preference copied in by Invoke. It
        /// stays null until a write settles it.
        /// </summary>
        OpcTimestampSource? IOpcWriteNodesService.UsedTimestampSource => this.defaultReturnTimestampSource;

        /// <summary>
        /// Sends one batch of writes. While no timestamp source is known and the batch writes a
        /// Value attribute, it tries sources in turn until the server accepts one.
        /// </summary>
        OpcWriteNodesResponse IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>.Invoke(
            OpcWriteNodesRequest request) {
            // The disposed and connected checks come before any command is converted, so a closed
            // client fails without touching the commands.
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.d();

            WriteValueCollection writeValues;

            bool hasValueAttribute;
            StatusCodeCollection statusCodes = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            hasValueAttribute = false;
            writeValues = new WriteValueCollection();
            // A null command fails with its index in the parameter name, for example
            // "commands[3]", so the caller can find it in the batch.
            for (var i = 0; i < request.Commands.Count; i++) {
                var command = request.Commands[i];
                ArgumentGuard.a(command, $"commands[{i}]", false);

                // Timestamp probing only matters when at least one command writes the Value
                // attribute. Writes to other attributes carry no source timestamp.
                if (command.Attribute == OpcAttribute.Value) {
                    hasValueAttribute = true;
                }

                // Conversion goes through the client, so the command can use the client's
                // namespace context. The list order matches request.Commands, and the returned
                // status codes are matched to commands by that order.
                writeValues.Add(command.ToWriteValue(this));
            }

            // The caller's preference is tried first. When both values are null, GetValueOrDefault
            // below sends the enum default, and ApplyTimestampSource leaves that batch's
            // timestamps as built.
            if (!this.defaultReturnTimestampSource.HasValue) {
                this.defaultReturnTimestampSource = this.defaultTimestampSource;
            }

            // First attempt. If it succeeds while the source is still unknown and a Value was
            // written, InvokeWrite records the source it used.
            var header = this.InvokeWrite(
                ContainerUnwrapper.a((IOpcContainer<RequestHeader>)request.Header),
                writeValues,
                hasValueAttribute,
                this.defaultReturnTimestampSource.GetValueOrDefault(),
                ref statusCodes,
                ref diagnosticInfos);

            // Still unknown after the first attempt means the server gave a matching bad status.
            // Each remaining enum member after the first declared one is tried in declaration
            // order.
            if (!this.defaultReturnTimestampSource.HasValue && hasValueAttribute) {
                // Skip(1) drops the first declared member, the one the first attempt sent when no
                // preference was set.
                var values = Enum.GetValues(typeof(OpcTimestampSource)).Cast<OpcTimestampSource>().Skip(1);
                foreach (var value in values) {
                    // Each retry sends the whole batch to the server again. statusCodes and
                    // diagnosticInfos are overwritten, so only the last attempt's results are
                    // validated and returned.
                    header = this.InvokeWrite(
                        ContainerUnwrapper.a((IOpcContainer<RequestHeader>)request.Header),
                        writeValues,
                        true,
                        value,
                        ref statusCodes,
                        ref diagnosticInfos);

                    // InvokeWrite sets the source on the first attempt that comes back clean.
                    // Later members are not tried after that.
                    if (this.defaultReturnTimestampSource.HasValue) {
                        break;
                    }
                }
            }
            
            // Runs after all attempts, against the final result set only. A count mismatch or
            // malformed diagnostics surface here as an OpcException.
            try {
                ClientBase.ValidateResponse(statusCodes, writeValues);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, writeValues);
            }
            catch (ServiceResultException e) {
                // The stack's exception is wrapped with the system context and the Write operation
                // tag, so callers only have to handle OpcException.
                throw new OpcException(this.SystemContext, e, ServiceOperation.Write);
            }

            return new OpcWriteNodesResponse(header, statusCodes, diagnosticInfos);
        }

        /// <summary>
        /// Splits the commands into server-sized batches and joins their statuses. The joined list
        /// follows command order, one status per command, provided each batch returns one status
        /// per command.
        /// </summary>
        OpcStatusCollection IOpcWriteNodesService.WriteNodes(IEnumerable<OpcWriteNode> commands) {
            // A null collection is rejected before the operation is created. Whether an empty
            // collection sends any request is up to GetResponses.
            ArgumentGuard.a(commands, nameof(commands), false);

            List<OpcStatus> results = new List<OpcStatus>();

            var operation = new WriteNodesOperation(this, commands);
            // The using block disposes the operation even if a batch throws midway. In that case
            // statuses from the batches already written are lost to the caller.
            using (operation) {
                foreach (OpcWriteNodesResponse response in operation.GetResponses()) {
                    results.AddRange(response.Results);
                }
            }

            return new OpcStatusCollection(results);
        }

        /// <summary>
        /// Forwards the array as an enumerable, so both overloads share the same batching.
        /// </summary>
        OpcStatusCollection IOpcWriteNodesService.WriteNodes(OpcWriteNode[] commands) {
            return this.WriteNodes(commands.AsEnumerable());
        }

        /// <summary>
        /// Writes the value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed value.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(OpcNodeId nodeId, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, value));
        }

        /// <summary>
        /// Writes the property value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed property value.</param>
        /// <param name="attribute">The node property to modify.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(OpcNodeId nodeId, OpcAttribute attribute, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, attribute, value));
        }

        /// <summary>
        /// Writes the value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed value.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(string nodeId, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, value));
        }

        /// <summary>
        /// Writes the property value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed property value.</param>
        /// <param name="attribute">The node property to modify.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(string nodeId, OpcAttribute attribute, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, attribute, value));
        }

        /// <summary>
        /// Writes the value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed value.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(int nodeId, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, value));
        }

        /// <summary>
        /// Writes the property value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed property value.</param>
        /// <param name="attribute">The node property to modify.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(int nodeId, OpcAttribute attribute, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, attribute, value));
        }

        /// <summary>
        /// Writes the value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed value.</param>
        /// <param name="namespaceIndex">
        /// The index of the namespace the node ID was assigned to. The index can be resolved using the
        /// <see cref="ResolveNamespace(string)"/> method.
        /// </param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(string nodeId, int namespaceIndex, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, namespaceIndex, value));
        }

        /// <summary>
        /// Writes the property value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed property value.</param>
        /// <param name="namespaceIndex">
        /// The index of the namespace the node ID was assigned to. The index can be resolved using the
        /// <see cref="ResolveNamespace(string)"/> method.
        /// </param>
        /// <param name="attribute">The node property to modify.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(string nodeId, int namespaceIndex, OpcAttribute attribute, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, namespaceIndex, attribute, value));
        }

        /// <summary>
        /// Writes the value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed value.</param>
        /// <param name="namespaceIndex">
        /// The index of the namespace the node ID was assigned to. The index can be resolved using the
        /// <see cref="ResolveNamespace(string)"/> method.
        /// </param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(int nodeId, int namespaceIndex, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, namespaceIndex, value));
        }

        /// <summary>
        /// Writes the property value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="nodeId">The ID of the node to save the passed property value.</param>
        /// <param name="namespaceIndex">
        /// The index of the namespace the node ID was assigned to. The index can be resolved using the
        /// <see cref="ResolveNamespace(string)"/> method.
        /// </param>
        /// <param name="attribute">The node property to modify.</param>
        /// <param name="value">The value to save in the node.</param>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(int nodeId, int namespaceIndex, OpcAttribute attribute, object value) {
            return this.WriteNode(new OpcWriteNode(nodeId, namespaceIndex, attribute, value));
        }

        /// <summary>
        /// Writes the value of an OPC UA node on the connected server.
        /// </summary>
        /// <param name="command">The operation command.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="command" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNode(OpcWriteNode command) {
            // Wraps the single command in an array so it takes the batched path. FirstOrDefault
            // gives the default OpcStatus if no status comes back.
            return this.WriteNodes(new OpcWriteNode[] {command}).FirstOrDefault();
        }

        /// <summary>
        /// Writes the values of multiple OPC UA nodes on the connected server.
        /// </summary>
        /// <param name="commands">The operation commands.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatusCollection WriteNodes(IEnumerable<OpcWriteNode> commands) {
            // The explicit interface cast picks the IEnumerable implementation and avoids calling
            // this overload again.
            return ((IOpcWriteNodesService)this).WriteNodes(commands);
        }

        /// <summary>
        /// Writes the values of multiple OPC UA nodes on the connected server.
        /// </summary>
        /// <param name="commands">The operation commands.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatusCollection WriteNodes(params OpcWriteNode[] commands) {
            // AsEnumerable makes the call bind to the IEnumerable overload, not back to this
            // params one.
            return this.WriteNodes(commands.AsEnumerable());
        }

        #endregion (Method) IOpcWriteNodesService.WriteNodes

        // Timestamp
        private static void ApplyTimestampSource(WriteValueCollection writeValues, OpcTimestampSource source) {
            // The default member means "leave timestamps as built". The batch goes out with
            // whatever source timestamps the commands produced.
            if (source == default(OpcTimestampSource)) {
                return;
            }

            // Members other than MaxValue, Now and UtcNow stamp DateTime.MinValue.
            var timestamp = DateTime.MinValue;
            if (source == OpcTimestampSource.MaxValue) {
                timestamp = DateTime.MaxValue;
            }
            else if (source == OpcTimestampSource.Now) {
                // Local time, with Kind Local, as opposed to the UtcNow branch below.
                timestamp = DateTime.Now;
            }
            else if (source == OpcTimestampSource.UtcNow) {
                timestamp = DateTime.UtcNow;
            }

            // One timestamp is taken before the loop, so all Value writes in the batch share the
            // same instant.
            var count = writeValues.Count;
            for (var i = 0; i < count; i++) {
                var wv = writeValues[i];
                // Only Value writes carry a source timestamp. Every other attribute is left as it
                // is.
                if (wv.AttributeId != Attributes.Value) {
                    continue;
                }

                var value = wv.Value;
                // Writes with no DataValue are skipped and not given an empty one.
                if (value == null) {
                    continue;
                }

                // This changes the DataValue inside the collection in place. A retry overwrites
                // the timestamp the previous attempt set, so each attempt sends only its own
                // source.
                value.SourceTimestamp = timestamp;
            }
        }

        /// <summary>
        /// Sends one write attempt with the given timestamp source. The source is recorded as the
        /// one in use only when it is still unknown, a Value was written and no status matches the
        /// specific bad status.
        /// </summary>
        private ResponseHeader InvokeWrite(
            RequestHeader requestHeader,
            WriteValueCollection writeValues,
            bool hasValueAttribute,
            OpcTimestampSource source,
            ref StatusCodeCollection results,
            ref DiagnosticInfoCollection diagnostics) {
            // Locals are used because the out parameters cannot be captured by the lambda below.
            // They are copied to the ref parameters only after the call returns.
            StatusCodeCollection statusCodes = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Timestamps are stamped before sending, and they stay on writeValues after this
            // method returns.
            OpcClient.ApplyTimestampSource(writeValues, source);

            var header = this.a(currentSession => this.session.Write(
                requestHeader, writeValues,
                out statusCodes, out diagnosticInfos), ServiceOperation.Write);

            // Once a source is recorded, later calls never change it. A batch without Value writes
            // proves nothing about timestamps, so it never records one.
            if (!this.defaultReturnTimestampSource.HasValue && hasValueAttribute
                && !statusCodes.Any(CachedDelegates.Instance.IsSpecificBadStatus)) {
                this.defaultReturnTimestampSource = source;
            }

            // The ref parameters are overwritten on every attempt, so the caller always sees the
            // latest attempt's results.
            results = statusCodes;
            diagnostics = diagnosticInfos;
            return header;
        }

        /// <summary>
        /// Writes the value to the specified node.
        /// </summary>
        /// <param name="node">The node to the passed node value.</param>
        /// <param name="value">The value to save in the specified node.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="node" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        /// <exception cref="OpcException">
        /// The operation failed on the connected server.
        /// </exception>
        public OpcStatus WriteNodeValue(IOpcNodeValue node, object value) {
            // A null node throws before any command is built.
            ArgumentGuard.a(node, nameof(node), false);

            // The command comes from the node descriptor and the value to write. value is also
            // passed to Assign below.
            var command = OpcWriteNode.FromDescriptor(node, value);
            var status = this.WriteNode(command);

            // Only OpcValue instances take back the status and value. Other IOpcNodeValue
            // implementations are written but not updated.
            var node1 = node as OpcValue;
            node1?.Assign(status, value);

            return status;
        }

        /// <summary>
        /// Writes the values to the associated nodes.
        /// </summary>
        /// <param name="nodeValues">The value and their associated OPC UA nodes.</param>
        public OpcStatusCollection WriteNodeValues(IEnumerable<OpcNodeValuePair> nodeValues) {
            // The guard is called here with true, unlike the false used for the other collections
            // in this file.
            ArgumentGuard.a(nodeValues, nameof(nodeValues), true);

            // Materialised once, so the pairs are enumerated a single time and can be indexed to
            // match statuses.
            var nodeValues1 = nodeValues.ToArray();
            var commands = OpcWriteNode.FromPairs(nodeValues1);
            var statuses = this.WriteNodes(commands);

            // statuses[i] belongs to nodeValues1[i]. This depends on WriteNodes returning statuses
            // in command order with one status per pair.
            for (var i = 0; i < nodeValues1.Length; i++) {
                (IOpcNodeValue node, object value) = nodeValues1[i];

                var node1 = node as OpcValue;
                node1?.Assign(statuses[i], value);
            }

            return statuses;
        }

        /// <summary>
        /// Writes the values to the associated nodes.
        /// </summary>
        /// <param name="nodeValues">The value and their associated OPC UA nodes.</param>
        public OpcStatusCollection WriteNodeValues(params OpcNodeValuePair[] nodeValues) {
            return this.WriteNodeValues(nodeValues.AsEnumerable());
        }

        #region (Method) IOpcUpdateNodesHistoryService.UpdateNodesHistory

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="commands">A collection of commands that will be executed.</param>
        /// <returns>An <see cref="IDictionary{TKey,TValue}" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public IDictionary<OpcNodeId, OpcStatusCollection> ReplaceNodesHistory(
            IEnumerable<OpcReplaceNodeHistory> commands) {
            // Checks run in this order: argument, disposed, connected. A null collection fails
            // even on a disposed client.
            ArgumentGuard.a(commands, nameof(commands), false);
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.d();

            var details = new List<OpcUpdateNodeHistoryDetails>();
            // Each command is turned into update details before anything is sent, so a null item
            // rejects the whole call.
            foreach (var command in commands) {
                // A null item is reported as "commands.Item" without its position.
                ArgumentGuard.a(command, $"{nameof(commands)}.Item", false);
                // Details are built with the client, which gives access to its context.
                details.Add(command.CreateUpdateDetails(this));
            }

            // Replace and update share the same history update path, which differs only in the
            // details each command builds.
            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(details);
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="commands">A collection of commands that will be executed.</param>
        /// <returns>An <see cref="IDictionary{TKey,TValue}" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public IDictionary<OpcNodeId, OpcStatusCollection> ReplaceNodesHistory(params OpcReplaceNodeHistory[] commands) {
            // The cast makes the call bind to the IEnumerable overload, not recurse into this
            // params one.
            return this.ReplaceNodesHistory((IEnumerable<OpcReplaceNodeHistory>) commands);
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="command">The command that will be executed.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="command" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(OpcUpdateNodeHistory command) {
            // The result is looked up by the command's NodeId in the dictionary for the
            // single-command call.
            return this.UpdateNodesHistory(command)[command.NodeId];
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="commands">A collection of commands that will be executed.</param>
        /// <returns>An <see cref="IDictionary{TKey,TValue}" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(
            IEnumerable<OpcUpdateNodeHistory> commands) {
            // The same check order as ReplaceNodesHistory: argument, disposed, connected.
            ArgumentGuard.a(commands, nameof(commands), false);
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.d();

            var details = new List<OpcUpdateNodeHistoryDetails>();
            foreach (var command in commands) {
                // A null item is reported as "commands.Item" without its position.
                ArgumentGuard.a(command, $"{nameof(commands)}.Item", false);
                details.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(details);
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="commands">A collection of commands that will be executed.</param>
        /// <returns>An <see cref="IDictionary{TKey,TValue}" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="commands" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(params OpcUpdateNodeHistory[] commands) {
            // The cast picks the IEnumerable overload, not this params one.
            return this.UpdateNodesHistory((IEnumerable<OpcUpdateNodeHistory>) commands);
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="value">A OPC UA value that specifies a data value to replace the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus ReplaceNodeHistory(OpcNodeId nodeId, OpcValue value) {
            // FirstOrDefault gives the status for the single value, or the default if none came
            // back.
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, value)).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, values));
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(OpcNodeId nodeId, params OpcValue[] values) {
            // AsEnumerable makes the call bind to the IEnumerable overload.
            return this.ReplaceNodeHistory(nodeId, values.AsEnumerable());
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="value">A OPC UA value that specifies a data value to replace the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus ReplaceNodeHistory(string nodeId, OpcValue value) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, value)).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(string nodeId, IEnumerable<OpcValue> values) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, values));
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(string nodeId, params OpcValue[] values) {
            return this.ReplaceNodeHistory(nodeId, values.AsEnumerable());
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="value">A OPC UA value that specifies a data value to replace the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status results.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus ReplaceNodeHistory(int nodeId, OpcValue value) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, value)).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(int nodeId, IEnumerable<OpcValue> values) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, values));
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to replace the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(int nodeId, params OpcValue[] values) {
            return this.ReplaceNodeHistory(nodeId, values.AsEnumerable());
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to replace the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="value">A OPC UA value that specifies a data value to replace the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus ReplaceNodeHistory(string nodeId, int namespaceIndex, OpcValue value) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, value)).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to replace the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, values));
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to replace the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values) {
            return this.ReplaceNodeHistory(nodeId, namespaceIndex, values.AsEnumerable());
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to replace the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="value">A OPC UA value that specifies a data value to replace the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus ReplaceNodeHistory(int nodeId, int namespaceIndex, OpcValue value) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, value)).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to replace the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="values">A collection of OPC UA values that specify data values to replace the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection ReplaceNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values) {
            return this.ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, values));
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="value">A OPC UA value that specifies a data value to update the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus UpdateNodeHistory(OpcNodeId nodeId, OpcValue value) {
            var command = new OpcUpdateNodeHistory(nodeId, value);
            // Only the first status is returned for the single value.
            return this.UpdateNodeHistory(command).FirstOrDefault();
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status result.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values) {
            var command = new OpcUpdateNodeHistory(nodeId, values);
            return this.UpdateNodeHistory(command);
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(OpcNodeId nodeId, params OpcValue[] values) {
            return this.UpdateNodeHistory(nodeId, values.AsEnumerable());
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="value">A OPC UA value that specifies a data value to update the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus UpdateNodeHistory(string nodeId, OpcValue value) {
            var command = new OpcUpdateNodeHistory(nodeId, value);
            return this.UpdateNodeHistory(command).FirstOrDefault();
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(string nodeId, IEnumerable<OpcValue> values) {
            var command = new OpcUpdateNodeHistory(nodeId, values);
            return this.UpdateNodeHistory(command);
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(string nodeId, params OpcValue[] values) {
            return this.UpdateNodeHistory(nodeId, values.AsEnumerable());
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="value">A OPC UA value that specifies a data value to update the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus UpdateNodeHistory(int nodeId, OpcValue value) {
            var command = new OpcUpdateNodeHistory(nodeId, value);
            return this.UpdateNodeHistory(command).FirstOrDefault();
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status result.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(int nodeId, IEnumerable<OpcValue> values) {
            var command = new OpcUpdateNodeHistory(nodeId, values);
            return this.UpdateNodeHistory(command);
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">A specified node identifier (attribute Nodeid) to update the history.</param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(int nodeId, params OpcValue[] values) {
            return this.UpdateNodeHistory(nodeId, values.AsEnumerable());
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to update the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="value">A OPC UA value that specifies a data value to update the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus UpdateNodeHistory(string nodeId, int namespaceIndex, OpcValue value) {
            var command = new OpcUpdateNodeHistory(nodeId, namespaceIndex, value);
            return this.UpdateNodeHistory(command).FirstOrDefault();
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to update the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values) {
            var command = new OpcUpdateNodeHistory(nodeId, namespaceIndex, values);
            return this.UpdateNodeHistory(command);
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to update the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(
            string nodeId,
            int namespaceIndex,
            params OpcValue[] values) {
            return this.UpdateNodeHistory(nodeId, namespaceIndex, values.AsEnumerable());
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to update the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="value">A OPC UA value that specifies a data value to update the history.</param>
        /// <returns>A <see cref="OpcStatus" /> object that contains the status result.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatus UpdateNodeHistory(int nodeId, int namespaceIndex, OpcValue value) {
            var command = new OpcUpdateNodeHistory(nodeId, namespaceIndex, value);
            return this.UpdateNodeHistory(command).FirstOrDefault();
        }

        /// <summary>
        /// Updates the history for a specified node on the connected server, and returns the results of the operation.
        /// </summary>
        /// <param name="nodeId">
        /// A specified node identifier (attribute Nodeid) in a namespace specified by the
        /// <paramref name="namespaceIndex" /> parameter to update the history.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of a namespace. This value specifies the namespace in which the specified <paramref name="nodeId" />
        /// is located.
        /// </param>
        /// <param name="values">A collection of OPC UA values that specify data values to update the history.</param>
        /// <returns>An <see cref="OpcStatusCollection" /> object that contains the status results.</returns>
        /// <exception cref="InvalidOperationException">
        /// No active session.
        /// </exception>
        public OpcStatusCollection UpdateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values) {
            var command = new OpcUpdateNodeHistory(nodeId, namespaceIndex, values);
            return this.UpdateNodeHistory(command);
        }

        #endregion (Method) IOpcUpdateNodesHistoryService.UpdateNodesHistory


        #region (Method) IOpcWriteNodesService.WriteNodes

        /// <summary>
        /// Splits a write over many commands into batched requests. The limit and the batch size in
        /// use are stored on the client and exposed through MaxNodesPerWrite and
        /// UsedMaxNodesPerWrite.
        /// </summary>
        private sealed class WriteNodesOperation :
            BatchedServiceOperation<OpcWriteNode, IOpcWriteNodesService, OpcWriteNodesRequest,
                OpcWriteNodesResponse> {
            private readonly OpcClient client;

            public WriteNodesOperation(OpcClient client, IEnumerable<OpcWriteNode> commands) : base(client, commands) {
                this.client = client;
            }

            /// <summary>
            /// The same field the MaxNodesPerWrite property gets and sets.
            /// </summary>
            public override uint? MaxBatchSize() {
                return this.client.defaultSamplingInterval;
            }

            /// <summary>
            /// Server variable holding the write operation limit.
            /// </summary>
            public override OpcNodeId MaxBatchSizeNodeId() {
                return Opc.Ua.VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerWrite;
            }

            /// <summary>
            /// The same field UsedMaxNodesPerWrite reports. It is null before the first batched
            /// write.
            /// </summary>
            public override uint? DefaultBatchSize() {
                return this.client.defaultDeadbandCount;
            }
            /// <summary>
            /// Stored on the client, so the next write operation and UsedMaxNodesPerWrite see it.
            /// </summary>
            protected override void ApplyBatchSize(uint? value) {
                this.client.defaultDeadbandCount = value;
            }

            /// <summary>
            /// Each batch becomes its own request. Timestamp probing in Invoke therefore runs per
            /// batch until a source is recorded.
            /// </summary>
            protected override OpcWriteNodesRequest CreateRequest(IEnumerable<OpcWriteNode> commands) {
                return new OpcWriteNodesRequest(commands);
            }
        }

        #endregion (Method) IOpcWriteNodesService.WriteNodes
    }
}
