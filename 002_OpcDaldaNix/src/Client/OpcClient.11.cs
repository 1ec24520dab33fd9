/*
 * Client-side helpers turn server replies into node ids and typed node infos. Both methods are
 * iterators, so the server call and the guard checks run only when enumeration starts, not when
 * the method is called. The browse path translation runs as one batched service call, then streams
 * its targets. Browse node infos are built from the session's node cache and are typed by node
 * class and type definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.DaldaNix.Services;
namespace Opc.DaldaNix.Client;
[DebuggerDisplay("ServerAddress = {ServerAddress}")]
public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver, IOpcAddNodesService, IOpcAddReferencesService, IOpcBrowseService, IOpcBrowseNextService, IOpcCallMethodsService, IOpcDeleteNodesService, IOpcDeleteReferencesService, IOpcReadNodesService, IOpcReadNodesHistoryService, IOpcRegisterNodesService, IOpcTranslatePathsService, IOpcUnregisterNodesService, IOpcUpdateNodesHistoryService, IOpcWriteNodesService {
    /// <summary>
    /// Yields the target node ids of every path that translated with a good status, in response
    /// order.
    /// </summary>
    IEnumerable<OpcNodeId> EnumerateBrowsePathResults(Opc.Ua.BrowsePathCollection browsePaths) {
        Opc.Ua.BrowsePathResultCollection browsePathResults = null;
        Opc.Ua.DiagnosticInfoCollection diagnosticInfos = null;
        // The collector stays open for the whole enumeration and is disposed only when iteration
        // finishes or the enumerator is disposed; it may be null when no client automatism is set.
        using(var collector = this.clientAutomatism?.CreateCollector()) {
            try {
                session.TranslateBrowsePathsToNodeIds(null, browsePaths, out browsePathResults, out diagnosticInfos);
                // Validation checks that the result and diagnostic counts match the number of
                // requested paths before any result is read.
                Opc.Ua.ClientBase.ValidateResponse(browsePathResults, browsePaths);
                Opc.Ua.ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
            }
            catch(Opc.Ua.ServiceResultException sre) {
                // Exceptions gathered by the collector during the call are attached as inner
                // exceptions so the caller sees the underlying causes.
                throw new OpcException(SystemContext, sre).WithInnerExceptions(collector?.GetExceptions());
            }
            foreach(var browsePathResult in browsePathResults) {
                // Failed paths are skipped silently, so a bad path simply contributes no ids
                // instead of failing the whole enumeration.
                if (!Opc.Ua.StatusCode.IsGood(browsePathResult.StatusCode)) continue;
                // Targets come back as expanded ids and are resolved to local node ids through the
                // session's namespace table.
                foreach(var browsePathTarget in browsePathResult.Targets) yield return (OpcNodeId)Opc.Ua.ExpandedNodeId.ToNodeId(browsePathTarget.TargetId, session.NamespaceUris);
            }
        }
    }

    IEnumerable<OpcNodeInfo> EnumerateBrowseNodeInfos(IEnumerable<OpcBrowseNode> browseNodes) {
        // These guards run on the first MoveNext, not at the call, because the method is an
        // iterator.
        ArgumentGuard.NotNull(browseNodes, StringResources.Lookup(414793846), false);
        DenyIfIsDisposed();
        DenyIfNotConnected();
        CheckLicense();
        foreach(var browseNode in browseNodes) {
            var nodeId = (Opc.Ua.NodeId)browseNode.NodeId;
            // A node that is missing from the cache leaves node null and falls through to the
            // generic OpcNodeInfo at the end.
            var node = session.NodeCache.Find(nodeId);
            var context = new OpcBrowseNodeContext(this, browseNode);
            var reference = OpcReferenceDescription.FromNode(node, nodeId);
            if (node != null && node.NodeClass == Opc.Ua.NodeClass.Method) {
                yield return new OpcMethodNodeInfo(context, reference);
            }
            else if (node != null && node.NodeClass == Opc.Ua.NodeClass.Object) {
                // Objects are narrowed by type definition: encoding and type-system objects get
                // dedicated infos, and all others get the plain object info.
                if (reference.TypeDefinitionId == (OpcNodeId)Opc.Ua.ObjectTypeIds.DataTypeEncodingType)
                    yield return new OpcDataTypeEncodingNodeInfo(context, reference);
                else if (reference.TypeDefinitionId == (OpcNodeId)Opc.Ua.ObjectTypeIds.DataTypeSystemType)
                    yield return new OpcDataTypeSystemNodeInfo(context, reference);
                else
                    yield return new OpcObjectNodeInfo(context, reference);
            }
            else if (node != null && node.NodeClass == Opc.Ua.NodeClass.Variable) {
                // Variables are matched in order against the analog item, data type description
                // and data type dictionary type ids, falling back to a plain variable info.
                if (reference.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                    yield return new OpcAnalogItemNodeInfo(context, reference);
                else if (reference.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                    yield return new OpcDataTypeDescriptionNodeInfo(context, reference);
                else if (reference.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                    yield return new OpcDataTypeDictionaryNodeInfo(context, reference);
                else
                    yield return new OpcVariableNodeInfo(context, reference);
            }
            else if (node != null && node.NodeClass == Opc.Ua.NodeClass.DataType) {
                yield return new OpcDataTypeNodeInfo(context, reference);
            }
            else if (node != null && node.NodeClass == Opc.Ua.NodeClass.ObjectType) {
                yield return new OpcObjectTypeNodeInfo(context, reference);
            }
            else if (node != null && node.NodeClass == Opc.Ua.NodeClass.VariableType) {
                yield return new OpcVariableTypeNodeInfo(context, reference);
            }
            else {
                // Reached for a missing node and for node classes not matched above, such as
                // references types or views.
                yield return new OpcNodeInfo(context, reference);
            }
        }
    }
}
