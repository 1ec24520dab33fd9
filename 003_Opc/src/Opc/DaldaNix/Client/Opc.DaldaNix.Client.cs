/*
 * Wraps the OPC UA SDK client session for this library's own node and value types. BrowseNodes
 * turns browse commands into typed node-info objects. It looks each node up in the session's node
 * cache and picks a class from the node class and type definition. GetTargetNodeIds asks the
 * server to translate browse paths and streams back the resolved node ids. The two history helpers
 * decode one history-read result into value objects. All four methods are iterators, so their
 * checks and server calls run only as the caller enumerates.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    using Services;

    [DebuggerDisplay("ServerAddress = {ServerAddress}")]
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
        IOpcWriteNodesService
    {
        /// <summary>
        /// Yields ids only for paths the server resolved with a good status. Failed paths are
        /// dropped without error, so the output can be shorter than browsePaths and doesn't index
        /// back to its path.
        /// </summary>
        private IEnumerable<OpcNodeId> GetTargetNodeIds(BrowsePathCollection browsePaths)
        {
            BrowsePathResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;

            try
            {
                // SDK failures from the call or the response checks are rethrown as OpcException,
                // and nothing is yielded until this block succeeds.
                session.TranslateBrowsePathsToNodeIds(null, browsePaths, out results, out diagnosticInfos);

                ClientBase.ValidateResponse(results, browsePaths);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
            }
            catch (ServiceResultException error)
            {
                throw new OpcException(SystemContext, error);
            }

            for (var i = 0; i < results.Count; i++)
            {
                if (!StatusCode.IsGood(results[i].StatusCode))
                {
                    continue;
                }

                // A path that matches several nodes yields all of its targets, in the order the
                // server returned them.
                var targets = results[i].Targets;

                for (var j = 0; j < targets.Count; j++)
                {
                    var targetId = targets[j].TargetId;
                    // Expanded ids are converted to local NodeIds through the session's namespace
                    // table before the cast to OpcNodeId.
                    yield return (OpcNodeId)ExpandedNodeId.ToNodeId(targetId, session.NamespaceUris);
                }
            }
        }

        /// <summary>
        /// Produces one node-info per command, in command order, even when the node is unknown.
        /// </summary>
        public IEnumerable<OpcNodeInfo> BrowseNodes(IEnumerable<OpcBrowseNode> commands)
        {
            // Because the method is an iterator, these argument and state checks run at the first
            // MoveNext, not when BrowseNodes is called.
            ArgumentGuard.ThrowIfNullDeep(commands, nameof(commands), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();

            // Runs once per enumeration, before any command is handled.
            MapNamespaceUris();

            foreach (var command in commands)
            {
                var nodeId = (NodeId)command.NodeId;
                // A node missing from the cache gives null, which fails every class test below and
                // ends in the plain OpcNodeInfo.
                var node = session.NodeCache.Find(nodeId);

                var context = new OpcBrowseNodeContext(this, command);
                var descriptor = OpcReferenceDescription.FromNode(node, nodeId);

                if (node != null && node.NodeClass == NodeClass.Method)
                {
                    yield return new OpcMethodNodeInfo(context, descriptor);
                    continue;
                }

                if (node != null && node.NodeClass == NodeClass.Object)
                {
                    // Objects and variables are further split by type definition id. Any other
                    // type definition falls back to the general object or variable class.
                    if (descriptor.TypeDefinitionId == ObjectTypeIds.DataTypeEncodingType)
                    {
                        yield return new OpcDataTypeEncodingNodeInfo(context, descriptor);
                        continue;
                    }

                    if (descriptor.TypeDefinitionId == ObjectTypeIds.DataTypeSystemType)
                    {
                        yield return new OpcDataTypeSystemNodeInfo(context, descriptor);
                        continue;
                    }

                    yield return new OpcObjectNodeInfo(context, descriptor);
                    continue;
                }

                if (node != null && node.NodeClass == NodeClass.Variable)
                {
                    if (descriptor.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                    {
                        yield return new OpcAnalogItemNodeInfo(context, descriptor);
                        continue;
                    }

                    if (descriptor.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                    {
                        yield return new OpcDataTypeDescriptionNodeInfo(context, descriptor);
                        continue;
                    }

                    if (descriptor.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                    {
                        yield return new OpcDataTypeDictionaryNodeInfo(context, descriptor);
                        continue;
                    }

                    yield return new OpcVariableNodeInfo(context, descriptor);
                    continue;
                }

                if (node != null && node.NodeClass == NodeClass.DataType)
                {
                    yield return new OpcDataTypeNodeInfo(context, descriptor);
                    continue;
                }

                if (node != null && node.NodeClass == NodeClass.ObjectType)
                {
                    yield return new OpcObjectTypeNodeInfo(context, descriptor);
                    continue;
                }

                if (node != null && node.NodeClass == NodeClass.VariableType)
                {
                    yield return new OpcVariableTypeNodeInfo(context, descriptor);
                    continue;
                }

                // Reached for a null node and for node classes with no dedicated type, such as
                // reference types or views.
                yield return new OpcNodeInfo(context, descriptor);
            }
        }

        private static IEnumerable<OpcHistoryValue> ReadNodesHistory(HistoryReadResult historyResult)
        {
            // Any result whose payload doesn't decode to HistoryData, for instance one holding
            // modified data, yields an empty sequence instead of throwing.
            var uaHistoryData = ExtensionObject.ToEncodeable(historyResult.HistoryData) as HistoryData;

            if (uaHistoryData is null)
            {
                yield break;
            }

            var uaDataValues = uaHistoryData.DataValues;

            foreach (var uaDataValue in uaDataValues)
            {
                // Every value is tagged ServiceOperation.Insert.
                yield return new OpcHistoryValue(uaDataValue, ServiceOperation.Insert);
            }
        }

        private static IEnumerable<OpcModifiedHistoryValue> ReadNodesHistoryModified(HistoryReadResult historyResult)
        {
            var uaHistoryData = ExtensionObject.ToEncodeable(historyResult.HistoryData) as HistoryModifiedData;

            if (uaHistoryData is null)
            {
                yield break;
            }

            var uaDataValues = uaHistoryData.DataValues;
            var modificationInfo = uaHistoryData.ModificationInfos;

            // Values are paired with modification infos by index, and the loop runs over the
            // DataValues count.
            for (var i = 0; i < uaDataValues.Count; i++)
            {
                yield return new OpcModifiedHistoryValue(uaDataValues[i], modificationInfo[i], ServiceOperation.Insert);
            }
        }
    }
}
