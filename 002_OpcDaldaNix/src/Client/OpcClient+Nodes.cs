/*
 * Resolves browse paths to node ids through the client session, and wraps browse nodes in node
 * info objects chosen by node class and type definition. Both methods are iterators, so the
 * session call and the argument, disposal, connection and licence checks run only when the caller
 * starts enumerating. Each node info gets a context built from this client, which it later uses to
 * reach the server.
 */
using Opc.Ua;
using Opc.DaldaNix.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    [DebuggerDisplay("ServerAddress = {ServerAddress}")]
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
        IOpcNamespaceResolver,
        IOpcAddNodesService, IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>,
        IOpcAddReferencesService, IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>,
        IOpcBrowseService, IOpcService<OpcBrowseResponse, OpcBrowseRequest>,
        IOpcBrowseNextService, IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>,
        IOpcCallMethodsService, IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>,
        IOpcDeleteNodesService, IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>,
        IOpcDeleteReferencesService, IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>,
        IOpcReadNodesService, IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>,
        IOpcReadNodesHistoryService, IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>,
        IOpcRegisterNodesService, IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>,
        IOpcUnregisterNodesService, IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>,
        IOpcUpdateNodesHistoryService, IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>,
        IOpcWriteNodesService, IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {

        /// <summary>
        /// Only a path whose status is good adds results, and each of its targets becomes one node
        /// id through the session's namespace table. A path with a bad status adds nothing, and a
        /// path with several targets adds several ids.
        /// </summary>
        IEnumerable<OpcNodeId> TranslateBrowsePaths(BrowsePathCollection browsePaths)
        {
            // NOTE:
            //  Do not concat or mix up the error handling in this function.
            //  It's explicitely designed to throw the errors BEFORE the
            //  first item of the collection is enumerated!

            BrowsePathResultCollection browsePathResults = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // The loop stays outside this block because C# forbids yield return inside a try that
            // has a catch clause. Keeping the call here makes any failure surface on the first
            // MoveNext, before any id is yielded.
            try
            {
                session.TranslateBrowsePathsToNodeIds(
                    requestHeader: null,
                    browsePaths: browsePaths,
                    out browsePathResults,
                    out diagnosticInfos);

                // These checks throw a ServiceResultException when the response does not fit the
                // request, for example when the result count differs from the count of paths. The
                // catch below rethrows it as an OpcException.
                ClientBase.ValidateResponse(browsePathResults, browsePaths);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
            }
            catch (ServiceResultException exc)
            {
                throw new OpcException(exc);
            }

            for (var i = 0; i < browsePathResults.Count; i++)
            {
                if (StatusCode.IsGood(browsePathResults[i].StatusCode))
                {
                    BrowsePathTargetCollection browsePathTargets 
                        = browsePathResults[i].Targets;

                    for (var j = 0; j < browsePathTargets.Count; j++)
                    {
                        OpcNodeId nodeId = ExpandedNodeId.ToNodeId(
                            browsePathTargets[j].TargetId,
                            session.NamespaceUris);

                        yield return nodeId;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts each browse node by the class of its cached node, then by its type definition, and
        /// yields the most specific info type. For example, a Variable whose type definition is the
        /// analog item type becomes an OpcAnalogItemNodeInfo, while a Variable with any other
        /// definition becomes an OpcVariableNodeInfo. Each branch ends with continue, so every
        /// input node yields exactly one info, in input order.
        /// </summary>
        IEnumerable<OpcNodeInfo> TranslateNodeInfos(IEnumerable<OpcBrowseNode> nodes)
        {
            // These guards run on the first MoveNext, because an iterator body does not run before
            // enumeration starts.
            ArgumentGuard.AssertNotNull(nodes, nameof(nodes), false);

            DenyIfIsDisposed();
            DenyIfNotConnected();

            EnsureConnected();

            foreach (OpcBrowseNode node in nodes)
            {
                NodeId nodeId = (NodeId)node.NodeId;

                // A null result fails every class test below, so such a node yields the generic
                // OpcNodeInfo.
                INode referenceNode = session.NodeCache.Find(nodeId);
                // The context and description are built before the class is known because every
                // branch passes the same two values to its constructor.
                OpcBrowseNodeContext referenceContext = node.CreateContext(this);
                OpcReferenceDescription referenceDescription = OpcReferenceDescription.FromNode(referenceNode, nodeId);

                if (referenceNode != null && referenceNode.NodeClass == NodeClass.Method)
                {
                    yield return new OpcMethodNodeInfo(referenceContext, referenceDescription);
                    continue;
                }

                // An object node is tested against the data type encoding and type system
                // definitions first, and any other type definition yields an OpcObjectNodeInfo.
                if (referenceNode != null && referenceNode.NodeClass == NodeClass.Object)
                {
                    if (referenceDescription.TypeDefinitionId == ObjectTypeIds.DataTypeEncodingType)
                    {
                        yield return new OpcDataTypeEncodingNodeInfo(referenceContext, referenceDescription);
                        continue;
                    }

                    if (referenceDescription.TypeDefinitionId == ObjectTypeIds.DataTypeSystemType)
                    {
                        yield return new OpcDataTypeSystemNodeInfo(referenceContext, referenceDescription);
                        continue;
                    }

                    yield return new OpcObjectNodeInfo(referenceContext, referenceDescription);
                    continue;
                }

                if (referenceNode != null && referenceNode.NodeClass == NodeClass.Variable)
                {
                    if (referenceDescription.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                    {
                        yield return new OpcAnalogItemNodeInfo(referenceContext, referenceDescription);
                        continue;
                    }

                    if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                    {
                        yield return new OpcDataTypeDescriptionNodeInfo(referenceContext, referenceDescription);
                        continue;
                    }

                    if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                    {
                        yield return new OpcDataTypeDictionaryNodeInfo(referenceContext, referenceDescription);
                        continue;
                    }

                    yield return new OpcVariableNodeInfo(referenceContext, referenceDescription);
                    continue;
                }

                if (referenceNode != null && referenceNode.NodeClass == NodeClass.DataType)
                {
                    yield return new OpcDataTypeNodeInfo(referenceContext, referenceDescription);
                    continue;
                }

                // Object types and variable types share one info type. Any class not matched by
                // now, such as a reference type or a view, reaches the generic info below.
                if ((referenceNode != null && referenceNode.NodeClass == NodeClass.ObjectType) ||
                    (referenceNode != null && referenceNode.NodeClass == NodeClass.VariableType))
                {
                    yield return new OpcTypeNodeInfo(referenceContext, referenceDescription);
                    continue;
                }

                yield return new OpcNodeInfo(referenceContext, referenceDescription);
            }
        }

        /// <summary>
        /// Makes sure the connected client may use its session for the lookups that follow: the
        /// licence is checked here, the connection state by DenyIfNotConnected before.
        /// </summary>
        void EnsureConnected()
        {
            CheckLicense();
        }

    }

}
