/*
 * Turns node identifiers and browse paths into richer client results, and unwraps history read
 * results into value objects. BrowseNodeInfo looks each requested node up in the session's node
 * cache and picks a node info subtype from the node class and then the type definition.
 * BrowseNodeId asks the server to translate browse paths and yields the targets of the paths that
 * succeeded. Both public methods are iterators, so their checks and server calls run only when the
 * caller starts enumerating, not when the method is called.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    using Opc.DaldaNix.Services;

    /// <summary>
    ///   Represents an OPC UA client to communicate with an OPC UA server.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay(@"ServerAddress = {ServerAddress}")]
    public partial class OpcClient :
        OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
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
        ///   Enumerates the raw history values contained in the specified history read result.
        /// </summary>
        private static IEnumerable<OpcHistoryValue> GetHistoryValues(HistoryReadResult result)
        {
            // The extension object is converted and then cast with as, so a result carrying any
            // other encodeable type, or none, leaves historyData null and the sequence empty.
            var historyData = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryData;

            if (historyData == null)
                yield break;

            // Each raw DataValue is wrapped one to one and tagged ResultKind.History.
            foreach (var value in historyData.DataValues)
                yield return new OpcHistoryValue(value, ResultKind.History);
        }

        /// <summary>
        ///   Enumerates the modified history values contained in the specified history read result.
        /// </summary>
        private static IEnumerable<OpcModifiedHistoryValue> GetModifiedHistoryValues(HistoryReadResult result)
        {
            // Only HistoryModifiedData is accepted here; a plain HistoryData payload makes the
            // cast fail and yields nothing.
            var historyData = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryModifiedData;

            if (historyData == null)
                yield break;

            var values = historyData.DataValues;
            var modifications = historyData.ModificationInfos;

            // Values and modification infos are paired by position, so entry i of
            // ModificationInfos describes entry i of DataValues; the loop runs over
            // DataValues.Count.
            for (var index = 0; index < values.Count; index++)
                yield return new OpcModifiedHistoryValue(values[index], modifications[index], ResultKind.History);
        }

        /// <summary>
        ///   Creates the detail information of the specified nodes.
        /// </summary>
        /// <returns>
        ///   The detail information of each node.
        /// </returns>
        public IEnumerable<OpcNodeInfo> BrowseNodeInfo(IEnumerable<OpcBrowseNode> nodes)
        {
            ArgumentCheck.Q(nodes, ResourceStrings.Q(231890241), false);

            // Because this is an iterator, these checks run on the first MoveNext, not when
            // BrowseNodeInfo is called; an unenumerated result never throws here.
            this.DenyIfIsDisposed();
            this.DenyIfNotConnected();
            this.CheckLicense();

            foreach (var browseNode in nodes)
            {
                NodeId nodeId = (NodeId)browseNode.NodeId;

                // This lookup goes through the session's node cache and may return null when the
                // node cannot be resolved.
                var node = this.session.NodeCache.Find(nodeId);
                var context = new OpcBrowseNodeContext(this, browseNode);
                // The description is built before the null test, so even an unresolved node still
                // produces a result that carries its requested identifier.
                var referenceDescription = OpcReferenceDescription.FromNode(node, nodeId);

                // Dispatch is by NodeClass first and type definition second; for example, a
                // Variable whose type definition is AnalogItemId yields OpcAnalogItemNodeInfo,
                // while classes with no branch, such as ReferenceType, fall through to the plain
                // OpcNodeInfo.
                if (node != null)
                {
                    if (node.NodeClass == NodeClass.Method)
                        yield return new OpcMethodNodeInfo(context, referenceDescription);

                    else if (node.NodeClass == NodeClass.Object)
                    {
                        // Object nodes whose type definition is the data type encoding type or the
                        // data type system type get specialised infos; any other object gets
                        // OpcObjectNodeInfo.
                        if (referenceDescription.TypeDefinitionId == ObjectTypeIds.DataTypeEncodingType)
                            yield return new OpcDataTypeEncodingNodeInfo(context, referenceDescription);

                        else if (referenceDescription.TypeDefinitionId == ObjectTypeIds.DataTypeSystemType)
                            yield return new OpcDataTypeSystemNodeInfo(context, referenceDescription);

                        else
                            yield return new OpcObjectNodeInfo(context, referenceDescription);
                    }
                    else if (node.NodeClass == NodeClass.Variable)
                    {
                        // Variables are matched against three variable type ids in turn, with
                        // OpcVariableNodeInfo as the default.
                        if (referenceDescription.TypeDefinitionId == OpcVariableTypes.AnalogItemId)
                            yield return new OpcAnalogItemNodeInfo(context, referenceDescription);

                        else if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDescriptionId)
                            yield return new OpcDataTypeDescriptionNodeInfo(context, referenceDescription);

                        else if (referenceDescription.TypeDefinitionId == OpcVariableTypes.DataTypeDictionaryId)
                            yield return new OpcDataTypeDictionaryNodeInfo(context, referenceDescription);

                        else
                            yield return new OpcVariableNodeInfo(context, referenceDescription);
                    }

                    else if (node.NodeClass == NodeClass.DataType)
                        yield return new OpcDataTypeNodeInfo(context, referenceDescription);

                    else if (node.NodeClass == NodeClass.ObjectType)
                        yield return new OpcObjectTypeNodeInfo(context, referenceDescription);

                    else if (node.NodeClass == NodeClass.VariableType)
                        yield return new OpcVariableTypeNodeInfo(context, referenceDescription);

                    else
                        yield return new OpcNodeInfo(context, referenceDescription);
                }
                else
                {
                    // An unresolved node still yields exactly one item, so the output keeps one
                    // entry per input node.
                    yield return new OpcNodeInfo(context, referenceDescription);
                }
            }
        }

        /// <summary>
        ///   Translates the specified browse paths into the identifiers of their targets.
        /// </summary>
        /// <returns>
        ///   The identifiers of the targets found.
        /// </returns>
        public IEnumerable<OpcNodeId> BrowseNodeId(BrowsePathCollection browsePaths)
        {
            // TRANSLATE BROWSE PATHS RESPONSE
            //
            BrowsePathResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;

            // When clientAutomatism is null, scope is null too; the using statement accepts that
            // and scope?.GetExceptions() then passes null. The scope stays open across every yield
            // until enumeration ends or is disposed.
            using (var scope = this.clientAutomatism?.CreateCollector())
            {
                try
                {
                    // The null request header lets the session fill in a default header.
                    this.session.TranslateBrowsePathsToNodeIds(null, browsePaths, out results, out diagnosticInfos);

                    // Both validations are inside the try, so a count mismatch between results and
                    // requested paths surfaces as the wrapped OpcException rather than a raw
                    // ServiceResultException.
                    ClientBase.ValidateResponse(results, browsePaths);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);
                }
                catch (ServiceResultException exception)
                {
                    // The collected exceptions from the scope are attached as inner exceptions of
                    // the wrapper.
                    throw new OpcException(this.SystemContext, exception)
                            .WithInnerExceptions(scope?.GetExceptions());
                }

                // ITERATE OVER EACH BROWSE PATH
                for (var i = 0; i < results.Count; i++)
                {
                    // CHECK RESULT STATUS CODE OF CURRENT BROWSE PATH
                    var result = results[i];

                    // A failed path is skipped silently, so the output is not index-aligned with
                    // browsePaths; two paths with two and zero targets yield two ids in total.
                    if (StatusCode.IsGood(result.StatusCode) == false)
                        continue;

                    // ITERATE OVER EACH FOUND TARGET
                    var targets = result.Targets;

                    for (var j = 0; j < targets.Count; j++)
                    {
                        // GET NODE ID OF CURRENT TARGET
                        var target = targets[j];

                        // The session's namespace table is needed to turn each expanded target id
                        // into a NodeId.
                        yield return ExpandedNodeId.ToNodeId(target.TargetId, this.session.NamespaceUris);
                    }
                }
            }
        }
    }
}
