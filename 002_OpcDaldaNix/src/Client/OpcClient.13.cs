/*
 * Private helpers of the client that turn service results into library objects. Browse paths are
 * translated to node ids through the session's TranslateBrowsePathsToNodeIds service. Browse nodes
 * are mapped to node info objects according to the node class and type definition found in the
 * session's node cache. History read results are unpacked into plain or modified history values.
 * Each helper is a lazy iterator, so its argument checks, service call and decoding run only when
 * the caller starts enumerating, and again on every new enumeration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client {

    /// <summary>
    /// Represents an OPC client application instance that defines a communication endpoint,
    /// a session, and a set of services negotiated and performed at this endpoint.
    /// </summary>
    [DebuggerDisplay("ServerAddress = {ServerAddress}")]
    public partial class OpcClient
        : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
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

        /// <summary>
        /// Because this is an iterator, the scope and the service call are created on the first
        /// MoveNext, and the scope is disposed when enumeration ends or the enumerator is disposed.
        /// </summary>
        private IEnumerable<OpcNodeId> Translate(BrowsePathCollection paths) {
            // Creates a scope that collects the exceptions raised during this service operation.
            using (var context = this.ExceptionContext?.BeginScope()) {

                // Resolves all paths in terms of this service operation.
                var results = default(BrowsePathResultCollection);
                // Both collections are filled by the out parameters; if the call throws, the catch
                // rethrows, so the loop below never sees them unset.
                var diagnosticInfos = default(DiagnosticInfoCollection);
                try {
                    this.Client.TranslateBrowsePathsToNodeIds(null, paths, out results, out diagnosticInfos);

                    // Performs result validation to check that results are as expected.
                    ClientBase.ValidateResponse(results, paths);
                    // The ServiceResultException raised here is handled by the catch below, so a
                    // malformed response surfaces as an OpcException that carries the exceptions
                    // collected in this scope.
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, paths);
                }
                catch (ServiceResultException exp) {
                    // Throws exceptions only if any expected or unexpected errors occur.
                    throw new OpcException(this.SystemContext, exp).WithInnerExceptions(context?.Exceptions());
                }

                // Creates OPC node id instances out of the successful results of the service operation.
                for (var i = 0; i < results.Count; i++) {
                    // Results correspond by index to the requested paths, so a skipped result
                    // leaves no placeholder and the yielded ids cannot be matched back to their
                    // paths.
                    var resultPath = results[i];
                    if (!StatusCode.IsGood(resultPath.StatusCode)) {
                        // Skips any path result with a bad status code. This also means that a path
                        // could not be fully resolved to a single node.
                        continue;
                    }

                    // A good result with an empty Targets collection yields nothing, so one path
                    // can yield zero, one or several ids.
                    foreach (var target in resultPath.Targets) {
                        // A single result may contain multiple targets in case a path was resolved
                        // to multiple nodes.
                        yield return (OpcNodeId)ExpandedNodeId.ToNodeId(target.TargetId, this.Client.NamespaceUris);
                    }
                }
            }
        }

        /// <summary>
        /// Yields exactly one node info per input entry, in input order, choosing the most specific
        /// subclass it can.
        /// </summary>
        private IEnumerable<OpcNodeInfo> BrowseNodeInfos(IEnumerable<OpcBrowseNode> nodeIds) {
            ArgumentValidator.ThrowIfNull(nodeIds, LookupStrings.Get(925609502), false);

            // As an iterator, these guards and the null check above run on the first MoveNext
            // rather than when the method is called.
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.EnsureSessionReady();

            foreach (var currentReference in nodeIds) {
                var currentNodeId = (NodeId)currentReference.NodeId;
                // Find may return null for an unknown node; the null-conditional checks below then
                // send it to the generic OpcNodeInfo branch.
                var currentNode = this.Client.NodeCache.Find((ExpandedNodeId)currentNodeId);

                var browseNodeContext = new OpcBrowseNodeContext(this, currentReference);
                var referenceDescription = OpcReferenceDescription.Create(currentNode, currentNodeId);

                // Creates the most specific node info instance for the class and type of the node.
                if (currentNode?.NodeClass == NodeClass.Method) {
                    yield return new OpcMethodNodeInfo(browseNodeContext, referenceDescription);
                }
                else if (currentNode?.NodeClass == NodeClass.Object) {
                    // Object and Variable nodes are refined by their type definition, for example
                    // an Object typed DataTypeEncodingType yields OpcDataTypeEncodingNodeInfo,
                    // while any other Object type yields OpcObjectNodeInfo.
                    if (referenceDescription.TypeDefinitionId == (OpcNodeId)ObjectTypeIds.DataTypeEncodingType)
                        yield return new OpcDataTypeEncodingNodeInfo(browseNodeContext, referenceDescription);
                    else if (referenceDescription.TypeDefinitionId == (OpcNodeId)ObjectTypeIds.DataTypeSystemType)
                        yield return new OpcDataTypeSystemNodeInfo(browseNodeContext, referenceDescription);
                    else
                        yield return new OpcObjectNodeInfo(browseNodeContext, referenceDescription);
                }
                else if (currentNode?.NodeClass == NodeClass.Variable) {
                    // A Variable typed AnalogItemId yields OpcAnalogItemNodeInfo; a variable whose
                    // type definition matches none of the three ids falls back to
                    // OpcVariableNodeInfo.
                    if (referenceDescription.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                        yield return new OpcAnalogItemNodeInfo(browseNodeContext, referenceDescription);
                    else if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                        yield return new OpcDataTypeDescriptionNodeInfo(browseNodeContext, referenceDescription);
                    else if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                        yield return new OpcDataTypeDictionaryNodeInfo(browseNodeContext, referenceDescription);
                    else
                        yield return new OpcVariableNodeInfo(browseNodeContext, referenceDescription);
                }
                else if (currentNode?.NodeClass == NodeClass.DataType) {
                    yield return new OpcDataTypeNodeInfo(browseNodeContext, referenceDescription);
                }
                else if (currentNode?.NodeClass == NodeClass.ObjectType) {
                    yield return new OpcObjectTypeNodeInfo(browseNodeContext, referenceDescription);
                }
                else if (currentNode?.NodeClass == NodeClass.VariableType) {
                    yield return new OpcVariableTypeNodeInfo(browseNodeContext, referenceDescription);
                }
                else {
                    // Reached for node classes without a dedicated branch, such as View or
                    // ReferenceType, and for nodes missing from the cache.
                    yield return new OpcNodeInfo(browseNodeContext, referenceDescription);
                }
            }
        }

        private static IEnumerable<OpcHistoryValue> GetHistoryValues(HistoryReadResult historyReadRequest) {
            // The as cast gives null when the history payload holds another structure, such as
            // HistoryModifiedData, so such results yield no values here.
            var historyData = ExtensionObject.ToEncodeable(historyReadRequest.HistoryData) as HistoryData;

            if (historyData != null) {
                var dataValues = historyData.DataValues;

                // Every value is tagged as a HistoryRead operation, whatever its source.
                foreach (var currentDataValue in dataValues)
                    yield return new OpcHistoryValue(currentDataValue, OperationKind.HistoryRead);
            }
        }

        private static IEnumerable<OpcModifiedHistoryValue> GetModifiedHistoryValues(HistoryReadResult historyReadRequest) {
            // Only HistoryModifiedData payloads produce values; any other payload yields an empty
            // sequence.
            var modifiedHistoryData = ExtensionObject.ToEncodeable(historyReadRequest.HistoryData) as HistoryModifiedData;

            if (modifiedHistoryData != null) {
                var dataValues = modifiedHistoryData.DataValues;
                var modificationInfos = modifiedHistoryData.ModificationInfos;

                // Each data value is paired with the modification info at the same index, so
                // ModificationInfos must hold at least as many entries as DataValues, for example
                // three values need three infos.
                for (var valueIndex = 0; valueIndex < dataValues.Count; valueIndex++) {
                    yield return new OpcModifiedHistoryValue(
                            dataValues[valueIndex],
                            modificationInfos[valueIndex],
                            OperationKind.HistoryRead);
                }
            }
        }
    }
}
