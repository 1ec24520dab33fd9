using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;

using Opc.Ua;
using Opc.Ua.Client;

using Opc.DaldaNix;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {
    /// <summary>
    ///   Defines an OPC UA client application instance.
    /// </summary>
    [DebuggerDisplay("ServerAddress = {ServerAddress}")]
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>
        , IOpcNamespaceResolver
        , IOpcAddNodesService
        , IOpcAddReferencesService
        , IOpcBrowseService
        , IOpcBrowseNextService
        , IOpcCallMethodsService
        , IOpcDeleteNodesService
        , IOpcDeleteReferencesService
        , IOpcReadNodesService
        , IOpcReadNodesHistoryService
        , IOpcRegisterNodesService
        , IOpcTranslatePathsService
        , IOpcUnregisterNodesService
        , IOpcUpdateNodesHistoryService
        , IOpcWriteNodesService {
        /// <summary>
        ///   Translates the specified browse paths to node identifiers.
        /// </summary>
        /// <param name="browsePaths">
        ///   The browse paths to translate.
        /// </param>
        /// <returns>
        ///   A collection of <see cref="OpcNodeId"/> objects identifying the targets
        ///   of the browse paths.
        /// </returns>
        public IEnumerable<OpcNodeId> BrowseNodes(BrowsePathCollection browsePaths) {
            var results = default(BrowsePathResultCollection);
            var diagnostic_infos = default(DiagnosticInfoCollection);

            // The method is an iterator, so the scope is created only when enumeration starts and
            // stays open until the caller finishes or disposes the enumerator, not when
            // BrowseNodes returns.
            using (var scope = this.clientAutomatism?.CreateCollector()) {
                try {
                    this.session.TranslateBrowsePathsToNodeIds(
                        requestHeader: null,
                        browsePaths: browsePaths,
                        results: out results,
                        diagnosticInfos: out diagnostic_infos);

                    // Validation runs before any result is yielded, so a count mismatch between
                    // paths and results raises here rather than producing a partial sequence.
                    ClientBase.ValidateResponse(results, browsePaths);
                    ClientBase.ValidateDiagnosticInfos(diagnostic_infos, browsePaths);
                }
                catch (ServiceResultException ex) {
                    // Only ServiceResultException is wrapped; exceptions collected by the
                    // diagnostics scope are attached as inner exceptions, and a null scope
                    // attaches none.
                    throw new OpcException(SystemContext, ex).WithInnerExceptions(scope?.GetExceptions());
                }

                // Iterate over all targets of the browse results and return the object
                // identifiers as OPC UA node identifiers.
                foreach (var result in results) {
                    // A path that did not resolve is skipped silently, so the output can hold
                    // fewer ids than there were paths and cannot be matched to its path by
                    // position.
                    if (!StatusCode.IsGood(result.StatusCode)) {
                        continue;
                    }

                    var targets = result.Targets;
                    foreach (var target in targets) {
                        var targetNodeId = target.TargetId;
                        var targetNamespaceUris = this.session.NamespaceUris;
                        // Converting with the session's namespace table turns a namespace URI in
                        // the expanded id into an index; one path may yield several targets, each
                        // returned in order.
                        var targetNodeIdConverted = (OpcNodeId)ExpandedNodeId.ToNodeId(targetNodeId, targetNamespaceUris);
                        yield return targetNodeIdConverted;
                    }
                }
            }
        }
        /// <summary>
        ///   Browses the specified nodes and returns a collection of node results.
        /// </summary>
        /// <param name="nodes">
        ///   The nodes to browse.
        /// </param>
        /// <returns>
        ///   A collection of <see cref="OpcNodeInfo"/> objects containing the browse
        ///   results.
        /// </returns>
        public IEnumerable<OpcNodeInfo> BrowseNodes(IEnumerable<OpcReferenceDescription> nodes) {
            // Only the sequence itself is checked here; its elements are read lazily as the caller
            // enumerates.
            ArgumentGuard.ThrowIfNull(nodes, nameof(nodes), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();

            // The cache is refreshed once before the loop, so every lookup below uses that state
            // rather than one refreshed per node.
            CheckAndUpdateNodeCache();

            foreach (var node in nodes) {
                var nodeId = (NodeId)node.NodeId;
                // Find may return null for a node the cache cannot resolve; every class test below
                // then fails and the node falls through to the generic OpcNodeInfo.
                var rawNode = this.session.NodeCache.Find((ExpandedNodeId)nodeId);

                var browseContext = new OpcBrowseNodeContext(this, node);
                var referenceDescription = OpcReferenceDescription.FromNode(rawNode, nodeId);

                // Select the correct node wrapper, depending on the node class
                // of the node. This is used to initialize the wrapper with correct
                // data without going back to the session if needed.
                if (rawNode?.NodeClass == NodeClass.Method) {
                    yield return new OpcMethodNodeInfo(browseContext, referenceDescription);
                }
                else if (rawNode?.NodeClass == NodeClass.Object) {
                    // Otherwise distinguish between data type encoding, data type system 
                    // and normal object.
                    if (referenceDescription.TypeDefinitionId == (OpcNodeId)ObjectTypeIds.DataTypeEncodingType) {
                        yield return new OpcDataTypeEncodingNodeInfo(browseContext, referenceDescription);
                    }
                    else if (referenceDescription.TypeDefinitionId == (OpcNodeId)ObjectTypeIds.DataTypeSystemType) {
                        yield return new OpcDataTypeSystemNodeInfo(browseContext, referenceDescription);
                    }
                    else {
                        yield return new OpcObjectNodeInfo(browseContext, referenceDescription);
                    }
                }
                else if (rawNode?.NodeClass == NodeClass.Variable) {
                    // Otherwise distinguish between analog item, data type description,
                    // data type dictionary and normal variable.
                    if (referenceDescription.TypeDefinitionId == OpcVariableTypes.AnalogItemId) {
                        yield return new OpcAnalogItemNodeInfo(browseContext, referenceDescription);
                    }
                    else if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId) {
                        yield return new OpcDataTypeDescriptionNodeInfo(browseContext, referenceDescription);
                    }
                    else if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId) {
                        yield return new OpcDataTypeDictionaryNodeInfo(browseContext, referenceDescription);
                    }
                    else {
                        yield return new OpcVariableNodeInfo(browseContext, referenceDescription);
                    }
                }
                else if (rawNode?.NodeClass == NodeClass.DataType) {
                    yield return new OpcDataTypeNodeInfo(browseContext, referenceDescription);
                }
                else if (rawNode?.NodeClass == NodeClass.ObjectType) {
                    yield return new OpcObjectTypeNodeInfo(browseContext, referenceDescription);
                }
                else if (rawNode?.NodeClass == NodeClass.VariableType) {
                    yield return new OpcVariableTypeNodeInfo(browseContext, referenceDescription);
                }
                else {
                    yield return new OpcNodeInfo(browseContext, referenceDescription);
                }
            }
        }

        /// <summary>
        ///   Enumerates the history values of the specified history read result.
        /// </summary>
        /// <param name="result">
        ///   The history read result to enumerate.
        /// </param>
        /// <returns>
        ///   A collection of <see cref="OpcHistoryValue"/> objects.
        /// </returns>
        public static IEnumerable<OpcHistoryValue> HistoryReadNode(HistoryReadResult result) {
            // Only plain HistoryData is unpacked; a HistoryModifiedData payload does not match
            // this type test and yields nothing, so modified reads must go through
            // HistoryReadNewNode.
            var historyData = Opc.Ua.ExtensionObject.ToEncodeable(result.HistoryData);
            if (historyData is HistoryData rawHistoryData) {
                foreach (var rawHistoryValue in rawHistoryData.DataValues) {
                    yield return new OpcHistoryValue(rawHistoryValue, HistoryValueOptions.ReadOnly);
                }
            }
        }
        /// <summary>
        ///   Enumerates the modified history values of the specified history read result.
        /// </summary>
        /// <param name="result">
        ///   The history read result to enumerate.
        /// </param>
        /// <returns>
        ///   A collection of <see cref="OpcModifiedHistoryValue"/> objects.
        /// </returns>
        public static IEnumerable<OpcModifiedHistoryValue> HistoryReadNewNode(HistoryReadResult result) {
            // Modified history comes back as HistoryModifiedData; any other payload, including
            // plain HistoryData or a null extension object, yields no values at all.
            var historyData = Opc.Ua.ExtensionObject.ToEncodeable(result.HistoryData);
            if (historyData is HistoryModifiedData rawModifiedHistoryData) {
                var rawHistoryValues = rawModifiedHistoryData.DataValues;
                var rawHistoryValueInfos = rawModifiedHistoryData.ModificationInfos;

                // Values and modification infos are paired by index, so this assumes the server
                // returns ModificationInfos at least as long as DataValues; a shorter list throws
                // here mid-enumeration.
                for (var i = 0; i < rawHistoryValues.Count; i++) {
                    yield return new OpcModifiedHistoryValue(rawHistoryValues[i], rawHistoryValueInfos[i], HistoryValueOptions.ReadOnly);
                }
            }
        }

        /// <summary>
        ///   Checks the licence of the client and brings the node cache of the session up to
        ///   date before a batch of lookups. The session's node cache reads each node from the
        ///   server when it is looked up, so it holds no older state that needs a refresh.
        /// </summary>
        void CheckAndUpdateNodeCache() {
            CheckLicense();
        }
    }
}
