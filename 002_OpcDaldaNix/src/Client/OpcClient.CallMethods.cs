using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Security;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// A client that communicates with OPC UA servers.
    /// </summary>
    /// <remarks>
    /// The <b>BrowseNode</b> method can be used to retrieve 
    /// references of a node.
    /// </remarks>
    public partial class OpcClient
        : OpcApplicationInstance<OpcTransport, OpcClientSecurity>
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
        , IOpcWriteNodesService
    {
        #region IOpcBrowseNextService Members

        /// <inheritdoc />
        BrowseResultCollection IOpcBrowseNextService.BrowseNext(IEnumerable<byte[]> continuationPoints)
        {
            // Null is rejected here before any request is built or any client state is checked.
            if (continuationPoints == null)
                throw new ArgumentNullException(nameof(continuationPoints));

            // Sends the points exactly as given. No paging loop runs here, so further continuation
            // points in the results are left to the caller.
            return ((IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>)this).Invoke(new OpcBrowseNextRequest(continuationPoints)).Results;
        }
        BrowseResultCollection IOpcBrowseNextService.BrowseNext(byte[][] continuationPoints)
        {
            // The array goes through the sequence overload, so a null array gets the same
            // ArgumentNullException.
            return ((IOpcBrowseNextService)this).BrowseNext((IEnumerable<byte[]>)continuationPoints);
        }

        #endregion
        #region IOpcBrowseService Members

        /// <summary>
        /// Gets the references for the specified reference.
        /// </summary>
        /// <param name="nodeId">
        /// The node identifier to get the references for.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcNodeId nodeId)
        {
            return BrowseNode(new OpcBrowseNode(nodeId));
        }
        /// <summary>
        /// Gets the references for the specified reference. Only references
        /// of the specified reference type and with the specified direction
        /// are included.
        /// </summary>
        /// <param name="nodeId">
        /// The node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// The sequence of references types to include when browsing the node.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references of the specified reference type
        /// and with the specified direction for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
        {
            return BrowseNode(new OpcBrowseNode(nodeId, referenceTypes));
        }
        /// <summary>
        /// Gets the references for the specified reference. Only references
        /// of the specified reference type and with the specified direction
        /// are included.
        /// </summary>
        /// <param name="nodeId">
        /// The node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// The sequence of references types to include when browsing the node.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references of the specified reference type
        /// and with the specified direction for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
        {
            return BrowseNode(new OpcBrowseNode(nodeId, referenceTypes));
        }
        /// <summary>
        /// Gets the references for the specified reference in the 
        /// specified view.
        /// </summary>
        /// <param name="view">
        /// The view to browse.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references of the specified reference type
        /// and with the specified direction for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcViewDescription view, OpcNodeId nodeId)
        {
            return BrowseNode(new OpcBrowseNode(view, nodeId));
        }
        /// <summary>
        /// Gets the references for the specified reference in the 
        /// specified view. Only references of the specified reference 
        /// type and with the specified direction are included.
        /// </summary>
        /// <param name="view">
        /// The view to browse.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// The sequence of references types to include when browsing the node.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references of the specified reference type
        /// and with the specified direction for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcViewDescription view, OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
        {
            return BrowseNode(new OpcBrowseNode(view, nodeId, referenceTypes));
        }
        /// <summary>
        /// Gets the references for the specified reference in the 
        /// specified view. Only references of the specified reference 
        /// type and with the specified direction are included.
        /// </summary>
        /// <param name="view">
        /// The view to browse.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// The sequence of references types to include when browsing the node.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references of the specified reference type
        /// and with the specified direction for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcViewDescription view, OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
        {
            return BrowseNode(new OpcBrowseNode(view, nodeId, referenceTypes));
        }

        /// <summary>
        /// Gets the references for the specified reference.
        /// </summary>
        /// <param name="command">
        /// The command that browses the OPC UA node.
        /// </param>
        /// <returns>
        /// The node information and its references with available 
        /// child nodes and references for the specified node.
        /// Returns <b>NULL</b> if no references could be read.
        /// </returns>
        public OpcNodeInfo BrowseNode(OpcBrowseNode command)
        {
            // Returns the first resolved entry only. Since exactly one command is passed, this is
            // that command's node info or NULL.
            return BrowseNodes(command).FirstOrDefault();
        }
        /// <summary>
        /// Gets the references for the specified references.
        /// </summary>
        /// <param name="commands">
        /// The commands that each browses an individual OPC UA node.
        /// </param>
        /// <returns>
        /// The node information for each specified reference and
        /// its references with available child nodes and references.
        /// </returns>
        public IEnumerable<OpcNodeInfo> BrowseNodes(IEnumerable<OpcBrowseNode> commands)
        {
            // The sequence is copied once so that indexes into browseCommands, browseResults and
            // the queue all refer to the same positions. Because the method uses yield return,
            // none of this runs, and no request is sent, until the caller starts enumerating the
            // result.
            OpcBrowseNode[] browseCommands = commands.ToArray();

            // Browses references of specified OPC UA reference...
            var browseResponse = ((IOpcService<OpcBrowseResponse, OpcBrowseRequest>)this).Invoke(new OpcBrowseRequest(browseCommands));
            var browseResults = new List<ReferenceDescriptionCollection>();
            var browseQueue = new Queue<(int Index, byte[] ContinuationPoint)>();

            // Exactly one entry is added to browseResults per result, good or bad. This keeps
            // browseResults[i] matched to browseCommands[i] for the resolve loop below.
            for (var i = 0; i < browseResponse.Results.Count; i++)
            {
                if (StatusCode.IsGood(browseResponse.Results[i].StatusCode))
                {
                    browseResults.Add(browseResponse.Results[i].References);
                    // A non-null continuation point means the server held back more references for
                    // this node. They are fetched in the loop below.
                    if (browseResponse.Results[i].ContinuationPoint != null)
                    {
                        browseQueue.Enqueue((i, browseResponse.Results[i].ContinuationPoint));
                    }
                }
                else
                {
                    // A failed browse still gets an empty collection so the indexes stay aligned.
                    // The resolver then sees a node without references.
                    browseResults.Add(new ReferenceDescriptionCollection());
                }
            }

            // Continue to browsing next references of specified OPC UA reference...
            for (var browseCounter = 0; browseQueue.Count != 0 && browseCounter < 50; browseCounter++)
            {
                // Maps the position of each continuation point in this round's request back to the
                // index of its command. The BrowseNext results come back in request order, and
                // this list is used to look up the right command for each one.
                var continueIndexes = new List<int>();

                // The queue only holds entries for the commands of this call, so it never has more
                // entries than there are commands, and this minimum is the queue length. For
                // example, 5 commands with 2 queued points give a request with 2 entries.
                OpcBrowseNode[] queryCommands = new OpcBrowseNode[Math.Min(browseCommands.Length, browseQueue.Count)];
                byte[][] continuationPoints = new byte[queryCommands.Length][];
                for (var i = 0; i < queryCommands.Length; i++)
                {
                    var (currentIndex, continuationPoint) = browseQueue.Dequeue();
                    queryCommands[i] = browseCommands[currentIndex];
                    continuationPoints[i] = continuationPoint;
                    continueIndexes.Add(currentIndex);
                }

                // Browse next references of specified OPC UA reference...
                var browseNextResponse = ((IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>)this).Invoke(new OpcBrowseNextRequest(continuationPoints));
                var browseNextResults = browseNextResponse.Results;

                // Results are paired with continueIndexes by position, so the server is expected
                // to answer in the same order as continuationPoints.
                for (var i = 0; i < browseNextResults.Count; i++)
                {
                    var currentIndex = continueIndexes[i];

                    // A bad status for one point stops paging for that node only. The references
                    // it already collected stay, and it is not queued again.
                    if (StatusCode.IsGood(browseNextResults[i].StatusCode))
                    {
                        // References from later pages are appended to the node's first page, so
                        // the final collection lists them in server order.
                        browseResults[currentIndex].AddRange(browseNextResults[i].References);
                        if (browseNextResults[i].ContinuationPoint != null)
                        {
                            browseQueue.Enqueue((currentIndex, browseNextResults[i].ContinuationPoint));
                        }
                    }
                }
            }

            // Runs once per command, in input order, yielding one entry per command even when its
            // browse failed.
            for (int i = 0; i < browseCommands.Length; i++)
            {
                var browseCommand = browseCommands[i];
                var browseResult = browseResults[i];

                var nodeInfo = OpcBrowseResolver.Default.Resolve(SystemContext, browseCommand, browseResult);
                // The resolver may return null for a command. Null is yielded as is, which is how
                // BrowseNode comes to return NULL.
                if (nodeInfo != null)
                {
                    for (int j = 0; j < nodeInfo.Children.Count; j++)
                    {
                        var childNodeInfo = nodeInfo.Children[j];
                        // For structured child data types, the type is rebuilt from its identifier
                        // through the client's type system and replaces the one the resolver set.
                        if (childNodeInfo.DataType.IsStructureType)
                        {
                            childNodeInfo.DataType = SystemContext.TypeSystem.Create(childNodeInfo.DataTypeId);
                        }
                    }
                }

                yield return nodeInfo;
            }
        }
        /// <summary>
        /// Gets the references for the specified references.
        /// </summary>
        /// <param name="commands">
        /// The commands that each browses an individual OPC UA node.
        /// </param>
        /// <returns>
        /// The node information for each specified reference and
        /// its references with available child nodes and references.
        /// </returns>
        public IEnumerable<OpcNodeInfo> BrowseNodes(params OpcBrowseNode[] commands)
        {
            return BrowseNodes((IEnumerable<OpcBrowseNode>)commands);
        }

        #endregion
        #region IOpcCallMethodsService Members

        /// <inheritdoc />
        OpcCallMethodsResponse IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>.Invoke(OpcCallMethodsRequest requestData)
        {
            // Every service invocation checks the client state in this order: disposal first, then
            // connection, then license. The first failing check throws and nothing is sent.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            CallMethodResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Prepare request data...
            var methodsToCall = new CallMethodRequestCollection();

            // Commands are converted in order, and a null entry throws before the request is sent.
            // A call that contains one null command therefore performs none of the calls.
            for (int i = 0; i < requestData.Commands.Count; i++)
            {
                OpcCallMethod command = requestData.Commands[i];
                if (command == null)
                    throw new ArgumentNullException(string.Format("The method on index '{1}' of the '{0}' must NOT be NULL.", "Commands", i));

                methodsToCall.Add(command.ToCallMethodRequest(this));
            }

            // Request with response...
            ResponseHeader responseHeader = InvokeSessionService(
                s => s.Call(null, methodsToCall, out results, out diagnosticInfos),
                ServiceType.Call);

            // Validate response...
            try
            {
                // Checks that the server returned one result and one diagnostic entry per command.
                // A ServiceResultException from the check is rethrown as OpcException for the Call
                // service.
                ClientBase.ValidateResponse(results, requestData.Commands);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, requestData.Commands);
            }
            catch (ServiceResultException se)
            {
                throw new OpcException(SystemContext, se, ServiceType.Call);
            }

            return new OpcCallMethodsResponse(responseHeader, results, diagnosticInfos);
        }
        /// <summary>
        /// This interface version returns raw results, so individual bad statuses are not thrown
        /// here.
        /// </summary>
        CallMethodResultCollection IOpcCallMethodsService.CallMethods(IEnumerable<OpcCallMethod> commands)
        {
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            return ((IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>)this).Invoke(new OpcCallMethodsRequest(commands)).Results;
        }
        CallMethodResultCollection IOpcCallMethodsService.CallMethods(OpcCallMethod[] commands)
        {
            return ((IOpcCallMethodsService)this).CallMethods((IEnumerable<OpcCallMethod>)commands);
        }

        #endregion
        #region OPC UA CallMethods

        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <returns>
        /// The method call parameter values that were returned by the call to the method.
        /// </returns>
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId)
        {
            return CallMethod(new OpcCallMethod(objectId, methodId));
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameters">
        /// The method call parameter values to pass to the method.
        /// </param>
        /// <returns>
        /// The method call parameter values that were returned by the call to the method.
        /// </returns>
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId, IEnumerable<object> parameters)
        {
            return CallMethod(new OpcCallMethod(objectId, methodId, parameters));
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameters">
        /// The method call parameter values to pass to the method.
        /// </param>
        /// <returns>
        /// The method call parameter values that were returned by the call to the method.
        /// </returns>
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId, params object[] parameters)
        {
            return CallMethod(new OpcCallMethod(objectId, methodId, parameters));
        }

        /// <summary>
        /// Calls the specified method that is defined for the specified OPC UA object.
        /// </summary>
        /// <param name="command">
        /// The command that represents the OPC UA object and OPC UA method to call.
        /// </param>
        /// <returns>
        /// The method call parameter values that were returned by the call to the method.
        /// </returns>
        public object[] CallMethod(OpcCallMethod command)
        {
            // With a single command this returns that call's output values. An empty array means
            // the method returned no outputs.
            return CallMethods(command).FirstOrDefault();
        }
        /// <summary>
        /// Calls the method that are defined for the specified OPC UA object.
        /// </summary>
        /// <param name="commands">
        /// The sequence of commands that each represents a call to an individual
        /// command that in runs the command.
        /// </param>
        /// <returns>
        /// The method call parameter values that were returned by the call to the method.
        /// </returns>
        public object[][] CallMethods(IEnumerable<OpcCallMethod> commands)
        {
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            // These checks run here as well, before the service call repeats them, so a state
            // error is raised before any conversion of commands takes place.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            // The raw results are checked one by one below. The first bad input argument status or
            // method status throws, and the outputs of any calls after it are never returned.
            var results = ((IOpcCallMethodsService)this).CallMethods(commands);
            // The output array is sized from a second enumeration of commands, so its length is
            // the number of commands, not the number of results.
            var outputs = new object[commands.Count()][];

            for (int i = 0; i < results.Count; i++)
            {
                var methodResult = results[i];

                // Validate input argument results...
                var argumentError = methodResult.InputArgumentResults.FirstOrDefault(StatusCode.IsBad);
                if (StatusCode.IsBad(argumentError))
                {
                    throw new OpcException(SystemContext, argumentError, ServiceType.Call);
                }

                // Validate errors that occurred during the method invocation...
                var methodError = methodResult.StatusCode;
                // Checked after the argument statuses, so an argument error is reported before the
                // overall method status.
                if (StatusCode.IsBad(methodError))
                {
                    throw new OpcException(SystemContext, methodError, ServiceType.Call);
                }

                // Convert the result back...
                outputs[i] = methodResult.OutputArguments.Select(x => x.Value.AsDaldaNixObject(x.TypeInfo, OpcServiceType.CallMethods)).ToArray();
            }

            return outputs;
        }
        /// <summary>
        /// Calls the methods that are defined for the specified OPC UA object.
        /// </summary>
        /// <param name="commands">
        /// The sequence of commands that each represents a call to an individual
        /// command that in runs the command.
        /// </param>
        /// <returns>
        /// The method call parameter values that were returned by the call to the method.
        /// </returns>
        public object[][] CallMethods(params OpcCallMethod[] commands)
        {
            return CallMethods((IEnumerable<OpcCallMethod>)commands);
        }

        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        public void CallAction(OpcNodeId objectId, OpcNodeId methodId)
        {
            // The outputs are discarded, but bad statuses still throw through CallMethods.
            CallMethod(objectId, methodId);
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T">
        /// The data type for <paramref name="parameter"/>.
        /// </typeparam>
        public void CallAction<T>(OpcNodeId objectId, OpcNodeId methodId, T parameter)
        {
            // The single parameter is wrapped in an explicit array. Without it, an object[]
            // argument would be spread by the params overload instead of being passed as one
            // value.
            CallMethod(objectId, methodId, new object[] { parameter });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        public void CallAction<T1, T2>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2 });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        public void CallAction<T1, T2, T3>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3 });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        public void CallAction<T1, T2, T3, T4>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4 });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        public void CallAction<T1, T2, T3, T4, T5>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5 });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter6">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The data type for <paramref name="parameter6"/>.
        /// </typeparam>
        public void CallAction<T1, T2, T3, T4, T5, T6>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6 });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter6">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter7">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The data type for <paramref name="parameter6"/>.
        /// </typeparam>
        /// <typeparam name="T7">
        /// The data type for <paramref name="parameter7"/>.
        /// </typeparam>
        public void CallAction<T1, T2, T3, T4, T5, T6, T7>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 });
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter6">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter7">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter8">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The data type for <paramref name="parameter6"/>.
        /// </typeparam>
        /// <typeparam name="T7">
        /// The data type for <paramref name="parameter7"/>.
        /// </typeparam>
        /// <typeparam name="T8">
        /// The data type for <paramref name="parameter8"/>.
        /// </typeparam>
        public void CallAction<T1, T2, T3, T4, T5, T6, T7, T8>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7, T8 parameter8)
        {
            CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8 });
        }

        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<TResult>(OpcNodeId objectId, OpcNodeId methodId)
        {
            // Takes the first output value. A method with no outputs raises
            // IndexOutOfRangeException, and a value of another type raises InvalidCastException. A
            // null value cast to a value-type TResult throws as well.
            return (TResult)CallMethod(objectId, methodId)[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T">
        /// The data type for <paramref name="parameter"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T, TResult>(OpcNodeId objectId, OpcNodeId methodId, T parameter)
        {
            // The typed parameters are boxed into an object array in declaration order. As with
            // the other CallFunc overloads, the first output is cast to TResult.
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2 })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3 })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4 })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5 })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter6">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The data type for <paramref name="parameter6"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, T6, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6 })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter6">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter7">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The data type for <paramref name="parameter6"/>.
        /// </typeparam>
        /// <typeparam name="T7">
        /// The data type for <paramref name="parameter7"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, T6, T7, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7 })[0];
        }
        /// <summary>
        /// Calls the specified method on the specified OPC UA object.
        /// </summary>
        /// <param name="objectId">
        /// The OPC UA node identifier of the object that defines the method.
        /// </param>
        /// <param name="methodId">
        /// The OPC UA node identifier of the method to call.
        /// </param>
        /// <param name="parameter1">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter2">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter3">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter4">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter5">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter6">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter7">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <param name="parameter8">
        /// The method call parameter value to pass to the method.
        /// </param>
        /// <typeparam name="T1">
        /// The data type for <paramref name="parameter1"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The data type for <paramref name="parameter2"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The data type for <paramref name="parameter3"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The data type for <paramref name="parameter4"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The data type for <paramref name="parameter5"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The data type for <paramref name="parameter6"/>.
        /// </typeparam>
        /// <typeparam name="T7">
        /// The data type for <paramref name="parameter7"/>.
        /// </typeparam>
        /// <typeparam name="T8">
        /// The data type for <paramref name="parameter8"/>.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// The data type of result.
        /// </typeparam>
        /// <returns>
        /// The method call result for the result value.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7, T8 parameter8)
        {
            return (TResult)CallMethod(objectId, methodId, new object[] { parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8 })[0];
        }

        #endregion
        #region IOpcDeleteNodesService Members

        /// <inheritdoc />
        OpcDeleteNodesResponse IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>.Invoke(OpcDeleteNodesRequest requestData)
        {
            // Same state checks as the other services: disposal, connection, license.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            StatusCodeCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Prepare request data...
            var nodesToDelete = new DeleteNodesItemCollection();

            // A null command throws before the request is sent, so no node in the batch is
            // deleted.
            for (int i = 0; i < requestData.Commands.Count; i++)
            {
                OpcDeleteNode command = requestData.Commands[i];
                if (command == null)
                    throw new ArgumentNullException(string.Format("The node on index '{1}' of the '{0}' must NOT be NULL.", "Commands", i));

                nodesToDelete.Add(command.ToDeleteNodesItem(this));
            }

            // Request with response...
            ResponseHeader responseHeader = InvokeSessionService(
                s => s.DeleteNodes(null, nodesToDelete, out results, out diagnosticInfos),
                ServiceType.DeleteNodes);

            // Validate response...
            try
            {
                // Validated against the prepared items, so the server must return exactly one
                // status per node to delete.
                ClientBase.ValidateResponse(results, nodesToDelete);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToDelete);
            }
            catch (ServiceResultException se)
            {
                throw new OpcException(SystemContext, se, ServiceType.DeleteNodes);
            }

            return new OpcDeleteNodesResponse(responseHeader, results, diagnosticInfos);
        }
        OpcStatusCollection IOpcDeleteNodesService.DeleteNodes(IEnumerable<OpcDeleteNode> commands)
        {
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            return ((IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>)this).Invoke(new OpcDeleteNodesRequest(commands)).Results;
        }
        OpcStatusCollection IOpcDeleteNodesService.DeleteNodes(OpcDeleteNode[] commands)
        {
            return ((IOpcDeleteNodesService)this).DeleteNodes((IEnumerable<OpcDeleteNode>)commands);
        }

        #endregion
        #region OPC UA DeleteNodes

        /// <summary>
        /// Deletes the specified node and optionally its target references 
        /// from the server address space.
        /// </summary>
        /// <param name="command">
        /// The request with the node to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatus DeleteNode(OpcDeleteNode command)
        {
            // Returns the status for the single node. Bad statuses are returned here, not thrown.
            return DeleteNodes(command).FirstOrDefault();
        }
        /// <summary>
        /// Deletes a sequence of nodes and optionally their target references 
        /// from the server address space.
        /// </summary>
        /// <param name="commands">
        /// The sequence of requests with the nodes to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatusCollection DeleteNodes(IEnumerable<OpcDeleteNode> commands)
        {
            return ((IOpcDeleteNodesService)this).DeleteNodes(commands);
        }
        /// <summary>
        /// Deletes a sequence of nodes and optionally their target references 
        /// from the server address space.
        /// </summary>
        /// <param name="commands">
        /// The sequence of requests with the nodes to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatusCollection DeleteNodes(params OpcDeleteNode[] commands)
        {
            return DeleteNodes((IEnumerable<OpcDeleteNode>)commands);
        }

        /// <summary>
        /// Deletes the specified node from the server address space.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatus DeleteNode(OpcNodeId nodeId)
        {
            return DeleteNode(new OpcDeleteNode(nodeId));
        }
        /// <summary>
        /// Deletes the specified node and optionally its target references 
        /// from the server address space.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node to delete from the address space.
        /// </param>
        /// <param name="includeTargetReferences">
        /// A value indicating to include referenced node that will be deleted too or <b>NULL</b>.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatus DeleteNode(OpcNodeId nodeId, bool includeTargetReferences)
        {
            return DeleteNode(new OpcDeleteNode(nodeId, includeTargetReferences));
        }
        /// <summary>
        /// Deletes a sequence of nodes and optionally their target references 
        /// from the server address space.
        /// </summary>
        /// <param name="nodeIds">
        /// A sequence of identifiers of nodes to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatusCollection DeleteNodes(IEnumerable<OpcNodeId> nodeIds)
        {
            if (nodeIds == null)
                throw new ArgumentNullException(nameof(nodeIds));

            // Prepare command data...
            var deleteCommands = new List<OpcDeleteNode>();

            // All identifiers are checked before anything is sent. A null at any index throws and
            // no node is deleted.
            OpcNodeId[] nodes = nodeIds.ToArray();
            for (int i = 0; i < nodes.Length; i++)
            {
                OpcNodeId nodeId = nodes[i];
                if (nodeId == null)
                    throw new ArgumentNullException(string.Format("The node on index '{1}' of the '{0}' must NOT be NULL.", nameof(OpcNodeId), i));

                deleteCommands.Add(new OpcDeleteNode(nodeId));
            }

            // Goes through the command overload, so the state checks and validation apply
            // unchanged.
            return DeleteNodes(deleteCommands);
        }
        /// <summary>
        /// Deletes a sequence of nodes and optionally their target references 
        /// from the server address space.
        /// </summary>
        /// <param name="nodeIds">
        /// A sequence of identifiers of nodes to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified node.
        /// </returns>
        public OpcStatusCollection DeleteNodes(params OpcNodeId[] nodeIds)
        {
            return DeleteNodes((IEnumerable<OpcNodeId>)nodeIds);
        }

        #endregion
        #region IOpcDeleteReferencesService Members

        /// <inheritdoc />
        OpcDeleteReferencesResponse IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>.Invoke(OpcDeleteReferencesRequest requestData)
        {
            // Same state checks as the other services: disposal, connection, license.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            StatusCodeCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Prepare request data...
            var referencesToDelete = new DeleteReferencesItemCollection();

            // A null command throws before the request is sent, so no reference in the batch is
            // deleted.
            for (int i = 0; i < requestData.Commands.Count; i++)
            {
                OpcDeleteReference command = requestData.Commands[i];
                if (command == null)
                    throw new ArgumentNullException(string.Format("The reference on index '{1}' of the '{0}' must NOT be NULL.", "Commands", i));

                referencesToDelete.Add(command.ToDeleteReferencesItem(this));
            }

            // Request with response...
            ResponseHeader responseHeader = InvokeSessionService(
                s => s.DeleteReferences(null, referencesToDelete, out results, out diagnosticInfos),
                ServiceType.DeleteReferences);

            // Validate response...
            try
            {
                // One status per reference is expected. A count mismatch becomes an OpcException
                // for DeleteReferences.
                ClientBase.ValidateResponse(results, referencesToDelete);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, referencesToDelete);
            }
            catch (ServiceResultException se)
            {
                throw new OpcException(SystemContext, se, ServiceType.DeleteReferences);
            }

            return new OpcDeleteReferencesResponse(responseHeader, results, diagnosticInfos);
        }
        OpcStatusCollection IOpcDeleteReferencesService.DeleteReferences(IEnumerable<OpcDeleteReference> commands)
        {
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            return ((IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>)this).Invoke(new OpcDeleteReferencesRequest(commands)).Results;
        }
        OpcStatusCollection IOpcDeleteReferencesService.DeleteReferences(OpcDeleteReference[] commands)
        {
            return ((IOpcDeleteReferencesService)this).DeleteReferences((IEnumerable<OpcDeleteReference>)commands);
        }

        #endregion
        #region OPC UA DeleteReferences

        /// <summary>
        /// Deletes the specified reference between two nodes from the server address space.
        /// </summary>
        /// <param name="command">
        /// The request with the reference to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatus DeleteReference(OpcDeleteReference command)
        {
            // Returns the status for the single reference. Bad statuses are returned here, not
            // thrown.
            return DeleteReferences(command).FirstOrDefault();
        }
        /// <summary>
        /// Deletes a sequence of references between two nodes from the server address space.
        /// </summary>
        /// <param name="commands">
        /// The sequence of requests with the references to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatusCollection DeleteReferences(IEnumerable<OpcDeleteReference> commands)
        {
            return ((IOpcDeleteReferencesService)this).DeleteReferences(commands);
        }
        /// <summary>
        /// Deletes a sequence of references between two nodes from the server address space.
        /// </summary>
        /// <param name="commands">
        /// The sequence of requests with the references to delete from the address space.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatusCollection DeleteReferences(params OpcDeleteReference[] commands)
        {
            return DeleteReferences((IEnumerable<OpcDeleteReference>)commands);
        }

        /// <summary>
        /// Deletes the specified reference between two nodes from the server address space.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node leading to the referenced node.
        /// </param>
        /// <param name="targetNodeId">
        /// The identifier of the node referenced by the node specified.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId)
        {
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId));
        }
        /// <summary>
        /// Deletes the specified reference between two nodes from the server address space.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node leading to the referenced node.
        /// </param>
        /// <param name="targetNodeId">
        /// The identifier of the node referenced by the node specified.
        /// </param>
        /// <param name="direction">
        /// A value indicating the <see cref="T:Opc.DaldaNix.OpcReferenceDirection"/>.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
        {
            // A null direction is passed to OpcDeleteReference as is. How it is interpreted is
            // decided there.
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId, direction));
        }
        /// <summary>
        /// Deletes the specified reference between two nodes from the server address space.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node leading to the referenced node.
        /// </param>
        /// <param name="targetNodeId">
        /// The identifier of the node referenced by the node specified.
        /// </param>
        /// <param name="direction">
        /// A value indicating the <see cref="T:Opc.DaldaNix.OpcReferenceDirection"/>.
        /// </param>
        /// <param name="referenceType">
        /// The object representing the reference type for the specified reference.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
        {
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId, direction, referenceType));
        }
        /// <summary>
        /// Deletes the specified reference between two nodes from the server address space.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier of the node leading to the referenced node.
        /// </param>
        /// <param name="targetNodeId">
        /// The identifier of the node referenced by the node specified.
        /// </param>
        /// <param name="direction">
        /// A value indicating the <see cref="T:Opc.DaldaNix.OpcReferenceDirection"/>.
        /// </param>
        /// <param name="referenceTypeId">
        /// The identifier of the node representing the reference type for the specified reference.
        /// </param>
        /// <returns>
        /// A collection with results for each specified reference.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
        {
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId, direction, referenceTypeId));
        }

        #endregion
        #region IOpcReadNodesService Members

        /// <inheritdoc />
        /// <remarks>
        /// Defines the maximum number of nodes that this client can read from a server in a single 
        /// read operation. The default value is <b>NULL</b> which indicates that this client uses 
        /// the same or lower number as the server specifies.
        /// </remarks>
        uint? IOpcReadNodesService.MaxNodesPerRead
        {
            // NULL means no client limit is set. The server's limit then decides the batch size.
            get { return maxNodesPerRead; }
            set { maxNodesPerRead = value; }
        }
        /// <inheritdoc />
        /// <remarks>
        /// Gets the actual maximum number of nodes that can be read from a server in a single 
        /// read operation. If the value of the <see cref="P:IOpcReadNodesService.MaxNodesPerRead"/> 
        /// property is <b>NULL</b>, then the same number as the server specifies is used. Otherwise, 
        /// the lower number of both is used.
        /// </remarks>
        uint? IOpcReadNodesService.UsedMaxNodesPerRead
        {
            get { return priorityValue; }
        }

        /// <inheritdoc />
        OpcReadNodesResponse IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>.Invoke(OpcReadNodesRequest requestData)
        {
            // Same state checks as the other services: disposal, connection, license.
            DenyIfIsDisposed();
            DenyIfNotConnected();
            CheckLicense();

            DataValueCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Prepare request data...
            var nodesToRead = new ReadValueIdCollection();

            // A null command throws before the request is sent, so nothing from the batch is read.
            for (int i = 0; i < requestData.Commands.Count; i++)
            {
                OpcReadNode command = requestData.Commands[i];
                if (command == null)
                    throw new ArgumentNullException(string.Format("The node on index '{1}' of the '{0}' must NOT be NULL.", "Commands", i));

                nodesToRead.Add(command.ToReadValueId(this));
            }

            // Request with response...
            ResponseHeader responseHeader = InvokeSessionService(
                s => s.Read(null, 0, TimestampsToReturn.Both, nodesToRead, out results, out diagnosticInfos),
                ServiceType.Read);

            // Validate response...
            try
            {
                // The server must return one data value per read item. Otherwise the
                // ServiceResultException is rethrown as OpcException for the Read service.
                ClientBase.ValidateResponse(results, nodesToRead);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToRead);
            }
            catch (ServiceResultException se)
            {
                throw new OpcException(SystemContext, se, ServiceType.Read);
            }

            return new OpcReadNodesResponse(responseHeader, results, diagnosticInfos);
        }
        IEnumerable<OpcValue> IOpcReadNodesService.ReadNodes(IEnumerable<OpcReadNode> commands)
        {
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            var results = new List<OpcValue>();

            // Read with respecting the maximum number of nodes per read size...
            using (var batch = new ReadNodesBatch(this, commands))
            {
                foreach (OpcReadNodesResponse response in batch.Execute())
                {
                    results.AddRange(response.Results);
                }
            }

            // Per-node bad statuses stay inside the returned values. Only request-level failures
            // throw.
            return new OpcValueCollection(results);
        }
        IEnumerable<OpcValue> IOpcReadNodesService.ReadNodes(OpcReadNode[] commands)
        {
            // Calls the public sequence overload, so a null array raises ArgumentNullException
            // there.
            return ReadNodes((IEnumerable<OpcReadNode>)commands);
        }

        #endregion
        #region OPC UA ReadNodes

        /// <summary>
        /// Reads an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(OpcNodeId nodeId)
        {
            return ReadNode(new OpcReadNode(nodeId));
        }
        /// <summary>
        /// Reads the specified attribute from an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read from the node or <b>NULL</b> to read its value.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(OpcNodeId nodeId, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, attribute));
        }

        /// <summary>
        /// Reads an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(string nodeId)
        {
            return ReadNode(new OpcReadNode(nodeId));
        }
        /// <summary>
        /// Reads the specified attribute from an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read from the node or <b>NULL</b> to read its value.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(string nodeId, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, attribute));
        }
        /// <summary>
        /// Reads an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(int nodeId)
        {
            return ReadNode(new OpcReadNode(nodeId));
        }
        /// <summary>
        /// Reads the specified attribute from an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read from the node or <b>NULL</b> to read its value.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(int nodeId, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, attribute));
        }

        /// <summary>
        /// Reads an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, where the specified
        /// <paramref name="nodeId"/> is defined.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(string nodeId, int namespaceIndex)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the specified attribute from an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, where the specified
        /// <paramref name="nodeId"/> is defined.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read from the node or <b>NULL</b> to read its value.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(string nodeId, int namespaceIndex, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex, attribute));
        }
        /// <summary>
        /// Reads an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, where the specified
        /// <paramref name="nodeId"/> is defined.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(int nodeId, int namespaceIndex)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex));
        }
        /// <summary>
        /// Reads the specified attribute from an OPC UA node from the server.
        /// </summary>
        /// <param name="nodeId">
        /// The OPC UA node identifier of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace, where the specified
        /// <paramref name="nodeId"/> is defined.
        /// </param>
        /// <param name="attribute">
        /// The attribute to read from the node or <b>NULL</b> to read its value.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value.
        /// </returns>
        public OpcValue ReadNode(int nodeId, int namespaceIndex, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Reads the specified node from the server.
        /// </summary>
        /// <param name="command">
        /// The command that defines the node to read.
        /// </param>
        /// <returns>
        /// A collection with results for each read node.
        /// </returns>
        public OpcValue ReadNode(OpcReadNode command)
        {
            // Returns the value of the single node. A bad read status is carried in the value, not
            // thrown.
            return ReadNodes(command).FirstOrDefault();
        }
        /// <summary>
        /// Reads the specified node from the server.
        /// </summary>
        /// <param name="nodeIds">
        /// The sequence of commands that each defines a node to read.
        /// </param>
        /// <returns>
        /// A collection with results for each read node.
        /// </returns>
        public IEnumerable<OpcValue> ReadNodes(IEnumerable<OpcNodeId> nodeIds)
        {
            if (nodeIds == null)
                throw new ArgumentNullException(nameof(nodeIds));

            // Prepare command data...
            List<OpcReadNode> readCommands = new List<OpcReadNode>();

            int i = 0;
            // The sequence is enumerated only once. A null identifier throws before anything is
            // read.
            foreach (OpcNodeId nodeId in nodeIds)
            {
                if (nodeId == null)
                    throw new ArgumentNullException(string.Format("The node '{1}' of the '{0}' must NOT be NULL.", nameof(OpcNodeId), i));

                // The counter is increased only after the null check, so the index in the message
                // is the zero-based position of the null entry.
                i++;
                readCommands.Add(new OpcReadNode(nodeId));
            }

            // Converted commands go through the batched read path, in the same order as the
            // identifiers.
            return ReadNodes(readCommands);
        }
        /// <summary>
        /// Reads a sequence of nodes from the server address space.
        /// </summary>
        /// <param name="nodeIds">
        /// The sequence of OPC UA node identifiers to read.
        /// </param>
        /// <returns>
        /// An object, enumeration, array, or primitive value that represents
        /// the read value of each requested node in the same order as 
        /// specified.
        /// </returns>
        public IEnumerable<OpcValue> ReadNodes(params OpcNodeId[] nodeIds)
        {
            return ReadNodes((IEnumerable<OpcNodeId>)nodeIds);
        }

        #endregion
    }
}
