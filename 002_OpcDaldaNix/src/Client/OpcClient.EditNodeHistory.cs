/*
 * Implements the client's history-editing and write services. Every history edit (create, delete
 * by range, at a time or by modification, replace, update) takes the same path. The client must
 * not be disposed, must be connected and must pass the license check. Each command is then turned
 * into update details with this client as context, and the whole list goes to the
 * update-nodes-history service in one call. Single-command wrappers pick their entry from the
 * returned per-node dictionary by the command's node id. Writes funnel through WriteNodes into a
 * write batch, while the Invoke implementation builds the wire request and settles on a timestamp
 * source that it keeps in ResultConverter for later writes.
 */
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC client application.
    /// </summary>
    public partial class OpcClient
        : OpcApplicationInstance<OpcTransport, OpcClientSecurity>
        , IOpcNamespaceResolver
        , IOpcAddNodesService
        , IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>
        , IOpcAddReferencesService
        , IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>
        , IOpcBrowseService
        , IOpcService<OpcBrowseResponse, OpcBrowseRequest>
        , IOpcBrowseNextService
        , IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>
        , IOpcCallMethodsService
        , IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>
        , IOpcDeleteNodesService
        , IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>
        , IOpcDeleteReferencesService
        , IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>
        , IOpcReadNodesService
        , IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>
        , IOpcReadNodesHistoryService
        , IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>
        , IOpcRegisterNodesService
        , IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>
        , IOpcTranslatePathsService
        , IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>
        , IOpcUnregisterNodesService
        , IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>
        , IOpcUpdateNodesHistoryService
        , IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>
        , IOpcWriteNodesService
        , IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {
        // Convenience form that deletes history of a numeric node id in the given namespace from
        // startTime on; the command object decides how a null start is handled, and the call
        // continues through the single-command delete path.
        public OpcStatusCollection DeleteNodeHistory(int nodeId, int namespaceIndex, DateTime? startTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime);
            return DeleteNodeHistory(command);
        }

        // Same as the three-argument form but bounds the deleted range with endTime as well; both
        // bounds are nullable and passed unchanged to the command.
        public OpcStatusCollection DeleteNodeHistory(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime)
        {
            var command = new OpcDeleteNodeHistory(nodeId, namespaceIndex, startTime, endTime);
            return DeleteNodeHistory(command);
        }

        public OpcStatusCollection CreateNodeHistory(OpcCreateNodeHistory command)
        {
            // Wraps the command in a one-element array and takes its result from the returned
            // dictionary by command.NodeId; if the dictionary holds no entry for that id the
            // indexer throws instead of returning null.
            return CreateNodesHistory(new[] { command })[command.NodeId];
        }

        // Batch form of history creation; the shared pattern below is repeated by every other
        // history batch method in this class.
        public IDictionary<OpcNodeId, OpcStatusCollection> CreateNodesHistory(IEnumerable<OpcCreateNodeHistory> commands)
        {
            // The guards run before any command is touched, so a disposed or disconnected client
            // fails without converting a single command.
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var updateDetailsList = new List<OpcUpdateNodeHistoryDetails>();

            // Commands are all converted before anything is sent, so a null element anywhere in
            // the sequence throws here and no request reaches the server, even for the elements
            // before it.
            foreach (var command in commands)
            {
                ArgumentGuard.NotNull(command, nameof(command), false);

                // Each command builds its own update details; passing this client lets the command
                // use client state such as the namespace resolver while building them.
                updateDetailsList.Add(command.CreateUpdateDetails(this));
            }

            // Calls through the interface so the explicit IOpcUpdateNodesHistoryService
            // implementation handles the request, not one of this class's public overloads.
            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateDetailsList);
        }

        // The cast to IEnumerable forces the batch overload above; without it the call would
        // resolve back to this params overload and recurse.
        public IDictionary<OpcNodeId, OpcStatusCollection> CreateNodesHistory(params OpcCreateNodeHistory[] commands)
        {
            return CreateNodesHistory((IEnumerable<OpcCreateNodeHistory>)commands);
        }

        public OpcStatusCollection DeleteNodeHistory(OpcDeleteNodeHistory command)
        {
            // Same lookup-by-node-id pattern as CreateNodeHistory, so a missing entry throws from
            // the dictionary indexer.
            return DeleteNodesHistory(new[] { command })[command.NodeId];
        }

        // Identical guard, convert and send sequence as CreateNodesHistory, applied to range-based
        // delete commands.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistory(IEnumerable<OpcDeleteNodeHistory> commands)
        {
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var updateDetailsList = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                ArgumentGuard.NotNull(command, nameof(command), false);

                updateDetailsList.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateDetailsList);
        }

        // The cast selects the IEnumerable overload and keeps this params form from calling
        // itself.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistory(params OpcDeleteNodeHistory[] commands)
        {
            return DeleteNodesHistory((IEnumerable<OpcDeleteNodeHistory>)commands);
        }

        public OpcStatusCollection DeleteNodeHistoryAtTime(OpcDeleteNodeHistoryAtTime command)
        {
            // Single at-time delete, answered from the dictionary entry for command.NodeId.
            return DeleteNodesHistoryAtTime(new[] { command })[command.NodeId];
        }

        // Same sequence as the other history batches; only the command type and the details it
        // produces differ.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryAtTime(IEnumerable<OpcDeleteNodeHistoryAtTime> commands)
        {
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var updateDetailsList = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                ArgumentGuard.NotNull(command, nameof(command), false);

                updateDetailsList.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateDetailsList);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryAtTime(params OpcDeleteNodeHistoryAtTime[] commands)
        {
            return DeleteNodesHistoryAtTime((IEnumerable<OpcDeleteNodeHistoryAtTime>)commands);
        }

        public OpcStatusCollection DeleteNodeHistoryModified(OpcDeleteNodeHistoryModified command)
        {
            // Single delete of modified history, answered from the dictionary entry for
            // command.NodeId.
            return DeleteNodesHistoryModified(new[] { command })[command.NodeId];
        }

        // Same guard, convert and send sequence as the other history batch methods.
        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryModified(IEnumerable<OpcDeleteNodeHistoryModified> commands)
        {
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var updateDetailsList = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                ArgumentGuard.NotNull(command, nameof(command), false);

                updateDetailsList.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateDetailsList);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> DeleteNodesHistoryModified(params OpcDeleteNodeHistoryModified[] commands)
        {
            return DeleteNodesHistoryModified((IEnumerable<OpcDeleteNodeHistoryModified>)commands);
        }

        public OpcStatusCollection ReplaceNodeHistory(OpcReplaceNodeHistory command)
        {
            // Single replace command, answered from the dictionary entry for command.NodeId.
            return ReplaceNodesHistory(new[] { command })[command.NodeId];
        }

        // Same guard, convert and send sequence as the other history batch methods, for replace
        // commands.
        public IDictionary<OpcNodeId, OpcStatusCollection> ReplaceNodesHistory(IEnumerable<OpcReplaceNodeHistory> commands)
        {
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var updateDetailsList = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                ArgumentGuard.NotNull(command, nameof(command), false);

                updateDetailsList.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateDetailsList);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> ReplaceNodesHistory(params OpcReplaceNodeHistory[] commands)
        {
            return ReplaceNodesHistory((IEnumerable<OpcReplaceNodeHistory>)commands);
        }

        // Single update command, answered from the dictionary entry for command.NodeId.
        public OpcStatusCollection UpdateNodeHistory(OpcUpdateNodeHistory command)
        {
            return UpdateNodesHistory(new[] { command })[command.NodeId];
        }

        // Same guard, convert and send sequence as the other history batch methods, for update
        // commands.
        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(IEnumerable<OpcUpdateNodeHistory> commands)
        {
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var updateDetailsList = new List<OpcUpdateNodeHistoryDetails>();

            foreach (var command in commands)
            {
                ArgumentGuard.NotNull(command, nameof(command), false);

                updateDetailsList.Add(command.CreateUpdateDetails(this));
            }

            return ((IOpcUpdateNodesHistoryService)this).UpdateNodesHistory(updateDetailsList);
        }

        public IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(params OpcUpdateNodeHistory[] commands)
        {
            return UpdateNodesHistory((IEnumerable<OpcUpdateNodeHistory>)commands);
        }

        // Replaces one historic value; the one value is wrapped in an array and only the first
        // status is returned, or the type's default if the collection comes back empty.
        public OpcStatus ReplaceNodeHistory(OpcNodeId nodeId, OpcValue value)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        // Multi-value replace for an OpcNodeId; every value goes into one replace command, so the
        // caller gets the whole status collection of that node.
        public OpcStatusCollection ReplaceNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, values));
        }

        // The cast to IEnumerable routes to the collection overload instead of recursing into this
        // params form.
        public OpcStatusCollection ReplaceNodeHistory(OpcNodeId nodeId, params OpcValue[] values)
        {
            return ReplaceNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // String-id variant of the single-value replace; the string is handed to the command
        // constructor as is, and the command interprets it.
        public OpcStatus ReplaceNodeHistory(string nodeId, OpcValue value)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection ReplaceNodeHistory(string nodeId, IEnumerable<OpcValue> values)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, values));
        }

        public OpcStatusCollection ReplaceNodeHistory(string nodeId, params OpcValue[] values)
        {
            return ReplaceNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // Numeric-id variant of the single-value replace; no namespace index is given, so the
        // command's own default namespace applies.
        public OpcStatus ReplaceNodeHistory(int nodeId, OpcValue value)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection ReplaceNodeHistory(int nodeId, IEnumerable<OpcValue> values)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, values));
        }

        public OpcStatusCollection ReplaceNodeHistory(int nodeId, params OpcValue[] values)
        {
            return ReplaceNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // Single-value replace addressed by string id plus explicit namespace index, returning the
        // first status or the default.
        public OpcStatus ReplaceNodeHistory(string nodeId, int namespaceIndex, OpcValue value)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection ReplaceNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, values));
        }

        public OpcStatusCollection ReplaceNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values)
        {
            return ReplaceNodeHistory(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values);
        }

        // Single-value replace addressed by numeric id plus explicit namespace index, returning
        // the first status or the default.
        public OpcStatus ReplaceNodeHistory(int nodeId, int namespaceIndex, OpcValue value)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection ReplaceNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
        {
            return ReplaceNodeHistory(new OpcReplaceNodeHistory(nodeId, namespaceIndex, values));
        }

        // Updates one historic value; as with the replace forms, only the first status is
        // returned, or the default if none came back.
        public OpcStatus UpdateNodeHistory(OpcNodeId nodeId, OpcValue value)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection UpdateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, values));
        }

        // The cast routes to the IEnumerable overload; without it this params method would call
        // itself.
        public OpcStatusCollection UpdateNodeHistory(OpcNodeId nodeId, params OpcValue[] values)
        {
            return UpdateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // String-id single-value update; the string is handed unchanged to the command
        // constructor.
        public OpcStatus UpdateNodeHistory(string nodeId, OpcValue value)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection UpdateNodeHistory(string nodeId, IEnumerable<OpcValue> values)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, values));
        }

        public OpcStatusCollection UpdateNodeHistory(string nodeId, params OpcValue[] values)
        {
            return UpdateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // Numeric-id single-value update without a namespace index; the command supplies the
        // default namespace.
        public OpcStatus UpdateNodeHistory(int nodeId, OpcValue value)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection UpdateNodeHistory(int nodeId, IEnumerable<OpcValue> values)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, values));
        }

        public OpcStatusCollection UpdateNodeHistory(int nodeId, params OpcValue[] values)
        {
            return UpdateNodeHistory(nodeId, (IEnumerable<OpcValue>)values);
        }

        // Single-value update with string id and explicit namespace index.
        public OpcStatus UpdateNodeHistory(string nodeId, int namespaceIndex, OpcValue value)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, namespaceIndex, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection UpdateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, namespaceIndex, values));
        }

        public OpcStatusCollection UpdateNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values)
        {
            return UpdateNodeHistory(nodeId, namespaceIndex, (IEnumerable<OpcValue>)values);
        }

        // Single-value update with numeric id and explicit namespace index.
        public OpcStatus UpdateNodeHistory(int nodeId, int namespaceIndex, OpcValue value)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, namespaceIndex, new[] { value })).FirstOrDefault();
        }

        public OpcStatusCollection UpdateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
        {
            return UpdateNodeHistory(new OpcUpdateNodeHistory(nodeId, namespaceIndex, values));
        }

        // Backs the interface's configured limit with the maxNodesPerWrite field.
        uint? IOpcWriteNodesService.MaxNodesPerWrite
        {
            get
            {
                return maxNodesPerWrite;
            }
            set
            {
                maxNodesPerWrite = value;
            }
        }

        // Configured timestamp source. Invoke copies it into ResultConverter only while
        // ResultConverter has no value, so changing it after a source has been settled has no
        // effect on later writes.
        OpcTimestampSource? IOpcWriteNodesService.TimestampSource
        {
            get
            {
                return timestampSource;
            }
            set
            {
                timestampSource = value;
            }
        }

        uint? IOpcWriteNodesService.UsedMaxNodesPerWrite
        {
            get
            {
                return samplingIntervalValue;
            }
        }

        // Reports the timestamp source actually settled on, which is whatever Invoke or
        // InvokeWriteService stored in ResultConverter; it stays null until a write with a Value
        // attribute succeeds without a bad status or a configured source is copied in.
        OpcTimestampSource? IOpcWriteNodesService.UsedTimestampSource
        {
            get
            {
                return ResultConverter;
            }
        }

        // Builds one Write request from the commands. It picks the timestamp source, retries with
        // other sources if needed, validates the result and wraps it in a response.
        OpcWriteNodesResponse IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>.Invoke(OpcWriteNodesRequest request)
        {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            CheckLicense();

            var writeValues = new WriteValueCollection();
            var hasValueAttribute = false;

            // An indexed loop is used so that a null command can be reported with its position in
            // the request's command list.
            for (var i = 0; i < request.Commands.Count; ++i)
            {
                var command = request.Commands[i];
                ArgumentGuard.NotNull(command, string.Format(OpcSR.CommandArgNullEmpty0, nameof(OpcWriteNodesRequest.Commands), i), false);

                // Only writes to the Value attribute carry a source timestamp. Without at least
                // one such write the code never tries to detect a timestamp source.
                if (command.Attribute == OpcAttribute.Value)
                {
                    hasValueAttribute = true;
                }

                writeValues.Add(command.ToWriteValue(this));
            }

            // A configured TimestampSource is used only while no source has been settled yet. Once
            // copied, it also switches off the retry loop below.
            if (!ResultConverter.HasValue)
            {
                ResultConverter = this.timestampSource;
            }

            StatusCodeCollection statusCodes = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // The first attempt uses ResultConverter, or the enum's zero value when it is still
            // null. If that attempt succeeds, InvokeWriteService stores the source it used in
            // ResultConverter.
            var responseHeader = InvokeWriteService(ContainerUnwrapper.ContentOf<RequestHeader>(request.Header), writeValues, hasValueAttribute, ResultConverter.GetValueOrDefault(), ref statusCodes, ref diagnosticInfos);

            // For example, with nothing configured, suppose the first attempt returns a bad status
            // for one item. ResultConverter stays null, so the loop runs. Say the attempt with
            // UtcNow then comes back with no bad status: InvokeWriteService stores UtcNow and the
            // loop breaks, and later writes use UtcNow right away.
            if (!ResultConverter.HasValue && hasValueAttribute)
            {
                // Walks every declared OpcTimestampSource value except the first in declaration
                // order. Each retry resends the same writeValues after their timestamps have been
                // rewritten in place.
                foreach (var timestampSource in Enum.GetValues(typeof(OpcTimestampSource)).Cast<OpcTimestampSource>().Skip(1))
                {
                    // Try to resend the write requests with different timestamp source until the bad status code is gone.
                    responseHeader = InvokeWriteService(ContainerUnwrapper.ContentOf<RequestHeader>(request.Header), writeValues, hasValueAttribute, timestampSource, ref statusCodes, ref diagnosticInfos);

                    // ResultConverter is set only inside InvokeWriteService on an attempt with no
                    // bad status, so it serves as the success signal. If no source ever succeeds,
                    // the statuses of the last attempt are kept.
                    if (ResultConverter.HasValue)
                    {
                        // Stop looping when a valid timestamp source has been found.
                        break;
                    }
                }
            }

            // Validation of the final attempt only. A ServiceResultException from the SDK's
            // ClientBase helpers is rethrown as an OpcException tagged with the Write service type
            // and this client's system context.
            try
            {
                ClientBase.ValidateResponse(statusCodes, writeValues);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, writeValues);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(SystemContext, ex, ServiceType.Write);
            }

            return new OpcWriteNodesResponse(responseHeader, statusCodes, diagnosticInfos);
        }

        // Collects statuses from every response the batch yields, appended in the order the batch
        // returns them. The batch is disposed when enumeration ends, or when it throws.
        OpcStatusCollection IOpcWriteNodesService.WriteNodes(IEnumerable<OpcWriteNode> commands)
        {
            ArgumentGuard.NotNull(commands, nameof(commands), false);
            var results = new List<OpcStatus>();

            using (var dispatcher = new WriteNodesBatch(this, commands))
            {
                foreach (var response in dispatcher.Execute())
                {
                    results.AddRange(response.Results);
                }
            }

            return new OpcStatusCollection(results);
        }

        // Explicit params form; calls the public IEnumerable overload, which in turn goes back
        // through the interface.
        OpcStatusCollection IOpcWriteNodesService.WriteNodes(params OpcWriteNode[] commands)
        {
            return WriteNodes((IEnumerable<OpcWriteNode>)commands);
        }

        // Every WriteNode overload only builds an OpcWriteNode from its arguments and goes through
        // WriteNode(command). Forms without an attribute leave the attribute choice to the
        // OpcWriteNode constructor.
        public OpcStatus WriteNode(OpcNodeId nodeId, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, value));
        }

        public OpcStatus WriteNode(OpcNodeId nodeId, OpcAttribute attribute, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, attribute, value));
        }

        public OpcStatus WriteNode(string nodeId, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, value));
        }

        public OpcStatus WriteNode(string nodeId, OpcAttribute attribute, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, attribute, value));
        }

        public OpcStatus WriteNode(int nodeId, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, value));
        }

        public OpcStatus WriteNode(int nodeId, OpcAttribute attribute, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, attribute, value));
        }

        public OpcStatus WriteNode(string nodeId, int namespaceIndex, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, namespaceIndex, value));
        }

        public OpcStatus WriteNode(string nodeId, int namespaceIndex, OpcAttribute attribute, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, namespaceIndex, attribute, value));
        }

        public OpcStatus WriteNode(int nodeId, int namespaceIndex, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, namespaceIndex, value));
        }

        public OpcStatus WriteNode(int nodeId, int namespaceIndex, OpcAttribute attribute, object value)
        {
            return WriteNode(new OpcWriteNode(nodeId, namespaceIndex, attribute, value));
        }

        /// <summary>
        /// Writes the specified attribute values of the specified OPC node.
        /// </summary>
        /// <param name="command">
        /// The write command specifying the attribute values of the node to write.
        /// </param>
        /// <returns>
        /// An <see cref="OpcStatus"/> instance indicating the result of the write operation.
        /// </returns>
        public OpcStatus WriteNode(OpcWriteNode command)
        {
            // Sends the one command through the batch path and returns the first status, or the
            // type's default if none came back.
            return WriteNodes(new[] { command }).FirstOrDefault();
        }

        /// <summary>
        /// Writes the attribute values of the specified OPC nodes.
        /// </summary>
        /// <param name="commands">
        /// The write commands specifying the attribute values of the nodes to write.
        /// </param>
        /// <returns>
        /// An <see cref="OpcStatusCollection"/> instance indicating the result of the write operation.
        /// </returns>
        public OpcStatusCollection WriteNodes(IEnumerable<OpcWriteNode> commands)
        {
            // Delegates to the explicit interface implementation so both the public and interface
            // paths share one batch-based body.
            return ((IOpcWriteNodesService)this).WriteNodes(commands);
        }

        /// <summary>
        /// Writes the attribute values of the specified OPC nodes.
        /// </summary>
        /// <param name="commands">
        /// The write commands specifying the attribute values of the nodes to write.
        /// </param>
        /// <returns>
        /// An <see cref="OpcStatusCollection"/> instance indicating the result of the write operation.
        /// </returns>
        public OpcStatusCollection WriteNodes(params OpcWriteNode[] commands)
        {
            return WriteNodes((IEnumerable<OpcWriteNode>)commands);
        }

        /// <summary>
        /// Writes the specified value to the specified OPC node value instance.
        /// </summary>
        /// <param name="node">
        /// The node value which value should be changed.
        /// </param>
        /// <param name="value">
        /// The value to write to the OPC node value.
        /// </param>
        /// <returns>
        /// An <see cref="OpcStatus"/> instance indicating the result of the write operation.
        /// </returns>
        public OpcStatus WriteNodeValue(IOpcNodeValue node, object value)
        {
            // Writes on the server first, then updates the local node object with both the
            // resulting status and the value written.
            ArgumentGuard.NotNull(node, nameof(node), false);

            // The command is built from the node descriptor and the value to write. The value is
            // also used to update the local OpcValue afterwards.
            var command = OpcWriteNode.CreateFromDescriptorAndValue(node, value);
            var status = WriteNode(command);
            // Only nodes that are OpcValue instances get a local update. Other IOpcNodeValue
            // implementations are written but not touched afterwards.
            var valueNode = node as OpcValue;

            valueNode?.Update(status, value);

            return status;
        }

        /// <summary>
        /// Writes the specified values to the specified OPC node value instances.
        /// </summary>
        /// <param name="nodeValues">
        /// An enumerable of key/value pairs where the key specifies the node value
        /// instance which value should be changed and the value itself specifies
        /// the value to write to the OPC node value.
        /// </param>
        /// <returns>
        /// An <see cref="OpcStatusCollection"/> instance indicating the result of the write operation.
        /// </returns>
        public OpcStatusCollection WriteNodeValues(IEnumerable<OpcNodeValuePair> nodeValues)
        {
            // This guard passes true as its last argument, unlike the other guards in this file,
            // which pass false.
            ArgumentGuard.NotNull(nodeValues, nameof(nodeValues), true);

            // The pairs are materialized once, so the same sequence is used for building commands
            // and for the update loop that follows. A lazy source is then not enumerated twice.
            var nodeValuePairs = nodeValues.ToArray();

            var commands = OpcWriteNode.CreateFromPairArray(nodeValuePairs);
            var statusCollection = WriteNodes(commands);

            // Relies on the status collection holding one status per pair in the same order,
            // because status i is applied to pair i.
            for (var i = 0; i < nodeValuePairs.Length; ++i)
            {
                var (node, value) = nodeValuePairs[i];
                var valueNode = node as OpcValue;

                valueNode?.Update(statusCollection[i], value);
            }

            return statusCollection;
        }

        /// <summary>
        /// Writes the specified values to the specified OPC node value instances.
        /// </summary>
        /// <param name="nodeValues">
        /// An array of key/value pairs where the key specifies the node value
        /// instance which value should be changed and the value itself specifies
        /// the value to write to the OPC node value.
        /// </param>
        /// <returns>
        /// An <see cref="OpcStatusCollection"/> instance indicating the result of the write operation.
        /// </returns>
        public OpcStatusCollection WriteNodeValues(params OpcNodeValuePair[] nodeValues)
        {
            // The cast selects the IEnumerable overload instead of recursing into this params
            // form.
            return WriteNodeValues((IEnumerable<OpcNodeValuePair>)nodeValues);
        }

        // Rewrites the SourceTimestamp of each Value-attribute write in place. For the Value
        // source it returns without touching any timestamp.
        private static void ApplyTimestampSource(WriteValueCollection valuesToWrite, OpcTimestampSource timestampSource)
        {
            if (timestampSource == OpcTimestampSource.Value)
            {
                return;
            }

            // MinValue is the fallback: any source other than MaxValue, Now or UtcNow (and Value,
            // handled above) stamps DateTime.MinValue.
            var timestamp = DateTime.MinValue;

            if (timestampSource == OpcTimestampSource.MaxValue)
            {
                timestamp = DateTime.MaxValue;
            }
            else if (timestampSource == OpcTimestampSource.Now)
            {
                // Now is local time and UtcNow is UTC. All matching writes in one call get the
                // same instant, because the clock is read once before the loop.
                timestamp = DateTime.Now;
            }
            else if (timestampSource == OpcTimestampSource.UtcNow)
            {
                timestamp = DateTime.UtcNow;
            }

            var count = valuesToWrite.Count;

            for (var i = 0; i < count; ++i)
            {
                var valueToWrite = valuesToWrite[i];

                // Writes to attributes other than Value carry no source timestamp here and are
                // skipped. A write whose DataValue is null is skipped as well.
                if (valueToWrite.AttributeId != Attributes.Value)
                {
                    continue;
                }

                var value = valueToWrite.Value;

                if (value != null)
                {
                    value.SourceTimestamp = timestamp;
                }
            }
        }

        // Runs one Write call for a given timestamp source and hands its results back through the
        // ref parameters.
        private ResponseHeader InvokeWriteService(RequestHeader request, WriteValueCollection valuesToWrite, bool hasValueAttribute, OpcTimestampSource timestampSource, ref StatusCodeCollection results, ref DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection writeResults = null;
            DiagnosticInfoCollection writeDiagnosticInfos = null;

            // Timestamps are applied before sending and persist on the shared writeValues, so a
            // later retry starts from what this attempt left behind.
            ApplyTimestampSource(valuesToWrite, timestampSource);

            // The session call runs through InvokeSessionService tagged as a Write service call;
            // the lambda's out parameters fill the locals declared above.
            var responseHeader = InvokeSessionService(session => session.Write(
                request,
                valuesToWrite,
                out writeResults,
                out writeDiagnosticInfos), ServiceType.Write);

            // Settles the timestamp source only when none is set yet and the request held a
            // Value-attribute write. A write made up only of other attributes never fixes the
            // source, even if it succeeds.
            if (!ResultConverter.HasValue && hasValueAttribute)
            {
                // A single bad status in the batch rejects this source, even if every other item
                // succeeded.
                if (!writeResults.Any(statusCode => StatusCode.IsBad(statusCode)))
                {
                    ResultConverter = timestampSource;
                }
            }

            // Results are copied out whether or not the source was accepted, so the caller always
            // holds the most recent attempt's statuses.
            results = writeResults;
            diagnosticInfos = writeDiagnosticInfos;

            return responseHeader;
        }
    }
}
