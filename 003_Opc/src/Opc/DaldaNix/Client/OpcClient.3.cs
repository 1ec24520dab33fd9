using System;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents an OPC UA client.
    /// </summary>
    public partial class OpcClient :
        OpcApplicationInstance<OpcTransport, OpcClientSecurity>,
        IOpcNamespaceResolver,

        IOpcAddNodesService,
        IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>,
        IOpcAddReferencesService,
        IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>,
        IOpcBrowseService,
        IOpcService<OpcBrowseResponse, OpcBrowseRequest>,
        IOpcBrowseNextService,
        IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>,
        IOpcCallMethodsService,
        IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>,
        IOpcDeleteNodesService,
        IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>,
        IOpcDeleteReferencesService,
        IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>,
        IOpcReadNodesService,
        IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>,
        IOpcReadNodesHistoryService,
        IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>,
        IOpcRegisterNodesService,
        IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>,
        IOpcTranslatePathsService,
        IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>,
        IOpcUnregisterNodesService,
        IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>,
        IOpcUpdateNodesHistoryService,
        IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>,
        IOpcWriteNodesService,
        IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {
        OpcCallMethodsResponse IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>.Invoke(OpcCallMethodsRequest request)
        {
            // The disposed check comes before the connected check. A disposed client reports
            // disposal rather than a missing connection.
            DenyIfIsDisposed();
            DenyIfNotConnected();

            // The hook runs after both guards and before any request item is built. It never fires
            // for a client that is disposed or not connected.
            OnBeforeInvoke();

            var results = default(CallMethodResultCollection);
            var diagnosticInfos = default(DiagnosticInfoCollection);

            var request2 = new CallMethodRequestCollection();

            for (var i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                // The element name is built as "commands[i]", so a null entry such as the third
                // one is reported as "commands[2]". Checking every entry before sending means no
                // partial request ever reaches the server.
                var commandName = "commands" + "[" + i + "]"; ArgumentGuard.ThrowIfNullDeep(command, commandName, false);

                // The command is converted to the stack's request type against this client.
                // Conversion may depend on this client's namespace table, so it has to run inside
                // an instance member.
                request2.Add(command.ToCodec(this));
            }

            // SafeInvoke runs the session call and tags any failure with the operation kind. The
            // out collections are assigned inside the lambda, so they are only meaningful after
            // this call returns without throwing.
            var responseHeader = SafeInvoke(session =>
                session.Call(requestHeader: null,
                    methodsToCall: request2,
                    results: out results,
                    diagnosticInfos: out diagnosticInfos),
                ServiceOperation.CallMethods);

            try
            {
                // Both validations compare counts against the caller's commands. A server reply
                // with a different number of results or diagnostics raises a
                // ServiceResultException, which is rewrapped below as an OpcException tagged with
                // the call-method operation.
                ClientBase.ValidateResponse(results, request.Commands);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, request.Commands);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(SystemContext, ex, ServiceOperation.CallMethods);
            }

            // The raw stack collections are handed on. Bad per-method statuses are not treated as
            // errors at this level; only count mismatches throw.
            return new OpcCallMethodsResponse(responseHeader, results, diagnosticInfos);
        }
        // This service-level entry returns raw per-method results without inspecting status codes.
        // The public CallMethods overloads add the Bad-status checks.
        CallMethodResultCollection IOpcCallMethodsService.CallMethods(System.Collections.Generic.IEnumerable<OpcCallMethod> commands)
        {
            ArgumentGuard.ThrowIfNullDeep(commands, "commands", false);

            // The explicit interface cast is required because Invoke is implemented only
            // explicitly and cannot be called by name on this.
            var response = ((IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>)this).Invoke(new OpcCallMethodsRequest(commands));

            return response.Results;
        }
        CallMethodResultCollection IOpcCallMethodsService.CallMethods(params OpcCallMethod[] commands)
            => ((IOpcCallMethodsService)this).CallMethods((System.Collections.Generic.IEnumerable<OpcCallMethod>)commands);

        /// <summary>
        /// Calls an object method and retrieves the results.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <returns>
        /// A collection of output parameter results provided by the method.
        /// </returns>
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId)
            => CallMethod(new OpcCallMethod(objectId, methodId));

        /// <summary>
        /// Calls an object method and retrieves the results.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameters">
        /// The input arguments required for the method invocation.
        /// </param>
        /// <returns>
        /// A collection of output parameter results provided by the method.
        /// </returns>
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId, System.Collections.Generic.IEnumerable<object> parameters)
            => CallMethod(new OpcCallMethod(objectId, methodId, parameters));

        /// <summary>
        /// Calls an object method and retrieves the results.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameters">
        /// The input arguments required for the method invocation.
        /// </param>
        /// <returns>
        /// A collection of output parameter results provided by the method.
        /// </returns>
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId, params object[] parameters)
            => CallMethod(new OpcCallMethod(objectId, methodId, parameters));

        /// <summary>
        /// Calls an object method and retrieves the results.
        /// </summary>
        /// <param name="command">
        /// The command to call the method.
        /// </param>
        /// <returns>
        /// A collection of output parameter results provided by the method.
        /// </returns>
        public object[] CallMethod(OpcCallMethod command)
        {
            // The single-command form goes through the batch path. It gets the same status checks
            // and exceptions as a batch of one.
            return EncodingSelector.GetFirst<object[]>(CallMethods(command));
        }

        /// <summary>
        /// Calls one or more object methods and retrieves the results.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands to call methods.
        /// </param>
        /// <returns>
        /// An array of collections of output parameter results provided by the methods.
        /// </returns>
        public object[][] CallMethods(System.Collections.Generic.IEnumerable<OpcCallMethod> commands)
        {
            // Deep null checking runs here before the disposed and connected checks. A null
            // command list is reported as an argument error even on a closed client.
            ArgumentGuard.ThrowIfNullDeep(commands, "commands", false);

            DenyIfIsDisposed();
            DenyIfNotConnected();

            OnBeforeInvoke();

            var response = ((IOpcCallMethodsService)this).CallMethods(commands);
            // The result array is sized from the caller's sequence while the loop runs over the
            // server's response. Slots the response does not fill stay null.
            var resultSize = commands.Count();
            var results = new object[resultSize][];

            for (var i = 0; i < response.Count; i++)
            {
                var result = response[i];
                // FirstOrDefault on a StatusCode sequence yields the default code when no entry
                // matches. The default is not Bad, so the check below passes when every input
                // argument was accepted or the list is empty.
                var resultStatus = result.InputArgumentResults.FirstOrDefault(StatusCode.IsBad);

                if (StatusCode.IsBad(resultStatus))
                {
                    throw new OpcException(SystemContext, resultStatus, ServiceOperation.CallMethods);
                }

                // The overall status of the call is checked only after all input arguments passed.
                // The first Bad command stops the loop, so no partial results are returned for
                // earlier commands that succeeded.
                resultStatus = result.StatusCode;

                if (StatusCode.IsBad(resultStatus))
                {
                    throw new OpcException(SystemContext, resultStatus, ServiceOperation.CallMethods);
                }

                // Output variants are unwrapped to plain CLR values. The caller gets object arrays
                // and never sees protocol variant types. A method without outputs yields an empty
                // array, not null.
                results[i] = response[i].OutputArguments.Select(OpcVariant.ToValue).ToArray();
            }

            return results;
        }

        /// <summary>
        /// Calls one or more object methods and retrieves the results.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands to call methods.
        /// </param>
        /// <returns>
        /// An array of collections of output parameter results provided by the methods.
        /// </returns>
        public object[][] CallMethods(params OpcCallMethod[] commands)
            => CallMethods((System.Collections.Generic.IEnumerable<OpcCallMethod>)commands);

        /// <summary>
        /// Invokes an object method that accepts no input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        public void CallAction(OpcNodeId objectId, OpcNodeId methodId) =>
            CallMethod(objectId, methodId);

        /// <summary>
        /// Invokes an object method that accepts one input argument
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter">
        /// The input argument required for the method invocation.
        /// </param>
        public void CallAction<T>(OpcNodeId objectId, OpcNodeId methodId, T parameter) =>
            CallMethod(objectId, methodId, parameter);

        /// <summary>
        /// Invokes an object method that accepts two input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2) =>
            CallMethod(objectId, methodId, parameter1, parameter2);

        /// <summary>
        /// Invokes an object method that accepts three input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2, T3>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3) =>
            CallMethod(objectId, methodId, parameter1, parameter2, parameter3);

        /// <summary>
        /// Invokes an object method that accepts four input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2, T3, T4>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4) =>
            CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4);

        /// <summary>
        /// Invokes an object method that accepts five input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2, T3, T4, T5>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5) =>
            CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5);

        /// <summary>
        /// Invokes an object method that accepts six input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter6">
        /// The sixth input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2, T3, T4, T5, T6>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6) =>
            CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6);

        /// <summary>
        /// Invokes an object method that accepts seven input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter6">
        /// The sixth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter7">
        /// The seventh input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2, T3, T4, T5, T6, T7>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7) =>
            CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7);

        /// <summary>
        /// Invokes an object method that accepts eight input arguments
        /// and returns no output values.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter6">
        /// The sixth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter7">
        /// The seventh input argument required for the method invocation.
        /// </param>
        /// <param name="parameter8">
        /// The eighth input argument required for the method invocation.
        /// </param>
        public void CallAction<T1, T2, T3, T4, T5, T6, T7, T8>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7, T8 parameter8) =>
            CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8);

        /// <summary>
        /// Invokes an object method that accepts no input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<TResult>(OpcNodeId objectId, OpcNodeId methodId) =>
            (TResult)CallMethod(objectId, methodId)[0];

        /// <summary>
        /// Invokes an object method that accepts one input argument
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter">
        /// The input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T, TResult>(OpcNodeId objectId, OpcNodeId methodId, T parameter) =>
            (TResult)CallMethod(objectId, methodId, parameter)[0];

        /// <summary>
        /// Invokes an object method that accepts two input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2)[0];

        /// <summary>
        /// Invokes an object method that accepts three input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2, parameter3)[0];

        /// <summary>
        /// Invokes an object method that accepts four input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4)[0];

        /// <summary>
        /// Invokes an object method that accepts five input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5)[0];

        /// <summary>
        /// Invokes an object method that accepts six input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter6">
        /// The sixth input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, T6, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6)[0];

        /// <summary>
        /// Invokes an object method that accepts seven input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter6">
        /// The sixth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter7">
        /// The seventh input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, T6, T7, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7)[0];

        /// <summary>
        /// Invokes an object method that accepts eight input arguments
        /// and returns one output value.
        /// </summary>
        /// <param name="objectId">
        /// The NodeId of the Object that provides the method.
        /// </param>
        /// <param name="methodId">
        /// The NodeId of the Method to invoke.
        /// </param>
        /// <param name="parameter1">
        /// The first input argument required for the method invocation.
        /// </param>
        /// <param name="parameter2">
        /// The second input argument required for the method invocation.
        /// </param>
        /// <param name="parameter3">
        /// The third input argument required for the method invocation.
        /// </param>
        /// <param name="parameter4">
        /// The fourth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter5">
        /// The fifth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter6">
        /// The sixth input argument required for the method invocation.
        /// </param>
        /// <param name="parameter7">
        /// The seventh input argument required for the method invocation.
        /// </param>
        /// <param name="parameter8">
        /// The eighth input argument required for the method invocation.
        /// </param>
        /// <returns>
        /// The output arguments required for the method invocation.
        /// </returns>
        public TResult CallFunc<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(OpcNodeId objectId, OpcNodeId methodId, T1 parameter1, T2 parameter2, T3 parameter3, T4 parameter4, T5 parameter5, T6 parameter6, T7 parameter7, T8 parameter8) =>
            (TResult)CallMethod(objectId, methodId, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6, parameter7, parameter8)[0];

        OpcDeleteNodesResponse IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>.Invoke(OpcDeleteNodesRequest request)
        {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            OnBeforeInvoke();

            // The out collections start as null and are only assigned when the session call
            // returns without throwing.
            var results = null as StatusCodeCollection;
            var diagnosticInfos = null as DiagnosticInfoCollection;

            var request2 = new DeleteNodesItemCollection();

            for (var i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                // Every command is checked before any item is built, so one null entry cancels the
                // whole delete and no node is removed.
                var commandName = "commands" + "[" + i + "]"; ArgumentGuard.ThrowIfNullDeep(command, commandName, false);

                // Each command becomes a stack item bound to this client. Item order matches
                // command order, which keeps results aligned by index.
                request2.Add(command.CreateDeleteNodesItem(this));
            }

            var responseHeader = SafeInvoke(session =>
                session.DeleteNodes(requestHeader: null,
                    nodesToDelete: request2,
                    results: out results,
                    diagnosticInfos: out diagnosticInfos),
                ServiceOperation.DeleteNodes);

            try
            {
                // These checks validate against the converted items, not the caller's commands.
                // The counts are equal because exactly one item is added per command above.
                ClientBase.ValidateResponse(results, request2);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, request2);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(SystemContext, ex, ServiceOperation.DeleteNodes);
            }

            // Per-node statuses may be Bad without an exception. Callers must inspect each status
            // to learn whether that node was deleted.
            return new OpcDeleteNodesResponse(responseHeader, results, diagnosticInfos);
        }
        // Null checks at this level reject a null sequence before any connection check or
        // conversion takes place.
        OpcStatusCollection IOpcDeleteNodesService.DeleteNodes(System.Collections.Generic.IEnumerable<OpcDeleteNode> commands)
        {
            ArgumentGuard.ThrowIfNullDeep(commands, "commands", false);

            var response = ((IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>)this).Invoke(new OpcDeleteNodesRequest(commands));

            return response.Results;
        }
        OpcStatusCollection IOpcDeleteNodesService.DeleteNodes(params OpcDeleteNode[] commands)
            => ((IOpcDeleteNodesService)this).DeleteNodes((System.Collections.Generic.IEnumerable<OpcDeleteNode>)commands);

        /// <summary>
        /// Deletes a node from the server's address space.
        /// </summary>
        /// <param name="command">
        /// The command to delete a node.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteNode(OpcDeleteNode command)
        {
            // FirstOrDefault returns the status for the single command. The response always
            // carries one status per command once validation passed.
            return DeleteNodes(command).FirstOrDefault();
        }

        /// <summary>
        /// Deletes one or more nodes from the server's address space.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands to delete nodes.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatusCollection DeleteNodes(System.Collections.Generic.IEnumerable<OpcDeleteNode> commands)
            => ((IOpcDeleteNodesService)this).DeleteNodes(commands);

        /// <summary>
        /// Deletes one or more nodes from the server's address space.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands to delete nodes.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatusCollection DeleteNodes(params OpcDeleteNode[] commands)
            => DeleteNodes((System.Collections.Generic.IEnumerable<OpcDeleteNode>)commands);

        /// <summary>
        /// Deletes a node from the server's address space.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeId of the node to delete.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteNode(OpcNodeId nodeId)
        {
            // Without the flag, the default of OpcDeleteNode decides how references of the node
            // are handled.
            return DeleteNode(new OpcDeleteNode(nodeId));
        }

        /// <summary>
        /// Deletes a node from the server's address space.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeId of the node to delete.
        /// </param>
        /// <param name="includeTargetReferences">
        /// <c>true</c> to delete all bidirectional references to or from the node,
        /// <c>false</c> to delete unidirectional references.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteNode(OpcNodeId nodeId, bool includeTargetReferences)
        {
            return DeleteNode(new OpcDeleteNode(nodeId, includeTargetReferences));
        }

        /// <summary>
        /// Deletes one or more nodes from the server's address space.
        /// </summary>
        /// <param name="nodeIds">
        /// The NodeId of each node to delete.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatusCollection DeleteNodes(System.Collections.Generic.IEnumerable<OpcNodeId> nodeIds)
        {
            ArgumentGuard.ThrowIfNullDeep(nodeIds, "nodeIds", false);

            var commands = new System.Collections.Generic.List<OpcDeleteNode>();
            // The sequence is snapshotted into an array once. A lazy or changing source is
            // enumerated only a single time and the indexes in error names match the snapshot.
            var nodeIds2 = nodeIds.ToArray();

            // Copy public collection into private collection for better thread-safety.
            for (var i = 0; i < nodeIds2.Length; i++)
            {
                var nodeId = nodeIds2[i];
                // The names take the form "nodeIds[i]", so a null in the second position reports
                // "nodeIds[1]".
                var nodeIdName = "nodeIds" + "[" + i + "]"; ArgumentGuard.ThrowIfNullDeep(nodeId, nodeIdName, false);

                commands.Add(new OpcDeleteNode(nodeId));
            }

            // The commands are built with default delete options. Deleting with target references
            // requires the OpcDeleteNode overloads.
            return DeleteNodes(commands);
        }

        /// <summary>
        /// Deletes one or more nodes from the server's address space.
        /// </summary>
        /// <param name="nodeIds">
        /// The NodeId of each node to delete.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatusCollection DeleteNodes(params OpcNodeId[] nodeIds)
            => DeleteNodes((System.Collections.Generic.IEnumerable<OpcNodeId>)nodeIds);

        OpcDeleteReferencesResponse IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>.Invoke(OpcDeleteReferencesRequest request)
        {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            OnBeforeInvoke();

            var results = null as StatusCodeCollection;
            var diagnosticInfos = null as DiagnosticInfoCollection;

            var request2 = new DeleteReferencesItemCollection();

            for (var i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                // A null entry stops the request before anything is sent, so no reference is
                // removed when any command is invalid.
                var commandName = "commands" + "[" + i + "]"; ArgumentGuard.ThrowIfNullDeep(command, commandName, false);

                request2.Add(command.CreateDeleteReferencesItem(this));
            }

            var responseHeader = SafeInvoke(session =>
                session.DeleteReferences(requestHeader: null,
                    referencesToDelete: request2,
                    results: out results,
                    diagnosticInfos: out diagnosticInfos),
                ServiceOperation.DeleteReferences);

            try
            {
                // The checks compare the reply against the converted items. A server reply with
                // too few statuses turns into an OpcException for the delete-references operation.
                ClientBase.ValidateResponse(results, request2);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, request2);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(SystemContext, ex, ServiceOperation.DeleteReferences);
            }

            // Bad statuses for individual references are returned, not thrown. The caller decides
            // how to treat a reference that could not be removed.
            return new OpcDeleteReferencesResponse(responseHeader, results, diagnosticInfos);
        }
        OpcStatusCollection IOpcDeleteReferencesService.DeleteReferences(System.Collections.Generic.IEnumerable<OpcDeleteReference> commands)
        {
            // The whole command list is checked here, and the per-entry checks in Invoke then name
            // the failing index.
            ArgumentGuard.ThrowIfNullDeep(commands, "commands", false);

            var response = ((IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>)this).Invoke(new OpcDeleteReferencesRequest(commands));

            return response.Results;
        }
        OpcStatusCollection IOpcDeleteReferencesService.DeleteReferences(params OpcDeleteReference[] commands)
            => ((IOpcDeleteReferencesService)this).DeleteReferences((System.Collections.Generic.IEnumerable<OpcDeleteReference>)commands);

        /// <summary>
        /// Deletes a reference to a node from the server's address space.
        /// </summary>
        /// <param name="command">
        /// The command to delete a reference.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteReference(OpcDeleteReference command)
        {
            // Only the first status is returned. With a single command that is the only status the
            // validated response can hold.
            return DeleteReferences(command).FirstOrDefault();
        }

        /// <summary>
        /// Deletes one or more references to nodes from the server's address space.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands to delete references.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatusCollection DeleteReferences(System.Collections.Generic.IEnumerable<OpcDeleteReference> commands)
            => ((IOpcDeleteReferencesService)this).DeleteReferences(commands);

        /// <summary>
        /// Deletes one or more references to nodes from the server's address space.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands to delete references.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatusCollection DeleteReferences(params OpcDeleteReference[] commands)
            => DeleteReferences((System.Collections.Generic.IEnumerable<OpcDeleteReference>)commands);

        /// <summary>
        /// Deletes a reference to a node from the server's address space.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeId of the node with the reference to delete.
        /// </param>
        /// <param name="targetNodeId">
        /// The NodeId of the node referenced by NodeId.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId)
        {
            // Direction and reference type are left to the defaults of OpcDeleteReference.
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId));
        }

        /// <summary>
        /// Deletes a reference to a node from the server's address space.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeId of the node with the reference to delete.
        /// </param>
        /// <param name="targetNodeId">
        /// The NodeId of the node referenced by NodeId.
        /// </param>
        /// <param name="direction">
        /// <c>null</c> if both forward and inverse references are requested.
        /// <c>OpcReferenceDirection.Forward</c> to browse forward.
        /// <c>OpcReferenceDirection.Inverse</c> to browse backward.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
        {
            // A null direction means both forward and inverse references, as described above.
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId, direction));
        }

        /// <summary>
        /// Deletes a reference to a node from the server's address space.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeId of the node with the reference to delete.
        /// </param>
        /// <param name="targetNodeId">
        /// The NodeId of the node referenced by NodeId.
        /// </param>
        /// <param name="direction">
        /// <c>null</c> if both forward and inverse references are requested.
        /// <c>OpcReferenceDirection.Forward</c> to browse forward.
        /// <c>OpcReferenceDirection.Inverse</c> to browse backward.
        /// </param>
        /// <param name="referenceType">
        /// The type of the references of interest; or <c>null</c> for all references.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
        {
            // The reference type is given as an object here, while the next overload takes its
            // node id. Both end in the same command type.
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId, direction, referenceType));
        }

        /// <summary>
        /// Deletes a reference to a node from the server's address space.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeId of the node with the reference to delete.
        /// </param>
        /// <param name="targetNodeId">
        /// The NodeId of the node referenced by NodeId.
        /// </param>
        /// <param name="direction">
        /// <c>null</c> if both forward and inverse references are requested.
        /// <c>OpcReferenceDirection.Forward</c> to browse forward.
        /// <c>OpcReferenceDirection.Inverse</c> to browse backward.
        /// </param>
        /// <param name="referenceTypeId">
        /// The NodeId of the type of the references of interest;
        /// or <c>null</c> for all references.
        /// </param>
        /// <returns>
        /// A collection of Good values if successful; otherwise, Bad.
        /// </returns>
        public OpcStatus DeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
        {
            return DeleteReference(new OpcDeleteReference(nodeId, targetNodeId, direction, referenceTypeId));
        }

        uint? IOpcReadNodesService.MaxNodesPerRead
        {
            get => maxNodesPerRead;
            set => maxNodesPerRead = value;
        }
        uint? IOpcReadNodesService.UsedMaxNodesPerRead => ResultHelper;

        OpcReadNodesResponse IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>.Invoke(OpcReadNodesRequest request)
        {
            DenyIfIsDisposed();
            DenyIfNotConnected();

            OnBeforeInvoke();

            // The result collections start as null and stay null unless the read completes.
            var results = null as DataValueCollection;
            var diagnosticInfos = null as DiagnosticInfoCollection;

            var request2 = new ReadValueIdCollection();

            for (var i = 0; i < request.Commands.Count; i++)
            {
                var command = request.Commands[i];
                var commandName = "commands" + "[" + i + "]"; ArgumentGuard.ThrowIfNullDeep(command, commandName, false);

                // Each command turns into a read value id for this client. Order is kept so the
                // value at index i belongs to command i.
                request2.Add(command.ToValueId(this));
            }

            var responseHeader = SafeInvoke(session =>
                session.Read(requestHeader: null,
                    nodesToRead: request2,
                    results: out results,
                    diagnosticInfos: out diagnosticInfos),
                ServiceOperation.ReadNodes);

            try
            {
                // The reply must hold exactly one data value per read item. Per-item Bad values
                // still come back as results, not exceptions.
                ClientBase.ValidateResponse(results, request2);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, request2);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(SystemContext, ex, ServiceOperation.ReadNodes);
            }

            return new OpcReadNodesResponse(responseHeader, results, diagnosticInfos);
        }
        System.Collections.Generic.IEnumerable<OpcValue> IOpcReadNodesService.ReadNodes(System.Collections.Generic.IEnumerable<OpcReadNode> commands)
        {
            // A null command sequence is rejected before the iterator starts, so no batch is sent
            // for an invalid call.
            ArgumentGuard.ThrowIfNullDeep(commands, "commands", false);

            var results = new System.Collections.Generic.List<OpcValue>();

            // The iterator is disposed after all responses are collected. Any resources it holds
            // are released even when a later batch throws.
            using (var iterator = new ReadNodesIterator(this, commands))
            {
                // Responses arrive per batch from the iterator. Appending each batch's results in
                // turn keeps the final list in the same order as the commands.
                foreach (var response in iterator.GetResponses())
                {
                    results.AddRange(response.Results);
                }
            }

            // The list is wrapped before return, so callers get a value collection rather than the
            // mutable list used for assembly.
            return new Opc.DaldaNix.OpcValueCollection(results);
        }
        System.Collections.Generic.IEnumerable<OpcValue> IOpcReadNodesService.ReadNodes(params OpcReadNode[] commands)
            => ((IOpcReadNodesService)this).ReadNodes((System.Collections.Generic.IEnumerable<OpcReadNode>)commands);

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// The Value attribute for the node if successful.
        /// </returns>
        public OpcValue ReadNode(OpcNodeId nodeId)
        {
            // Every single-node overload builds one OpcReadNode and funnels into
            // ReadNode(OpcReadNode). Defaults for the attribute and namespace are set by that
            // constructor.
            return ReadNode(new OpcReadNode(nodeId));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute identifier to read.
        /// </param>
        /// <returns>
        /// The attribute value of the node if successful.
        /// </returns>
        public OpcValue ReadNode(OpcNodeId nodeId, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, attribute));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier string of the node to read.
        /// </param>
        /// <returns>
        /// The Value attribute for the node if successful.
        /// </returns>
        public OpcValue ReadNode(string nodeId)
        {
            return ReadNode(new OpcReadNode(nodeId));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier string of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute identifier to read.
        /// </param>
        /// <returns>
        /// The attribute value of the node if successful.
        /// </returns>
        public OpcValue ReadNode(string nodeId, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, attribute));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The numeric identifier of the node to read.
        /// </param>
        /// <returns>
        /// The Value attribute for the node if successful.
        /// </returns>
        public OpcValue ReadNode(int nodeId)
        {
            return ReadNode(new OpcReadNode(nodeId));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The numeric identifier of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute identifier to read.
        /// </param>
        /// <returns>
        /// The attribute value of the node if successful.
        /// </returns>
        public OpcValue ReadNode(int nodeId, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, attribute));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier string of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace to read.
        /// </param>
        /// <returns>
        /// The Value attribute for the node if successful.
        /// </returns>
        public OpcValue ReadNode(string nodeId, int namespaceIndex)
        {
            // The namespace index is passed as an int and is interpreted by the read command, not
            // checked here.
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The identifier string of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The namespace index of the node to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute identifier to read.
        /// </param>
        /// <returns>
        /// The attribute value of the node if successful.
        /// </returns>
        public OpcValue ReadNode(string nodeId, int namespaceIndex, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The numeric identifier of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace to read.
        /// </param>
        /// <returns>
        /// The Value attribute for the node if successful.
        /// </returns>
        public OpcValue ReadNode(int nodeId, int namespaceIndex)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="nodeId">
        /// The numeric identifier of the node to read.
        /// </param>
        /// <param name="namespaceIndex">
        /// The index of the namespace to read.
        /// </param>
        /// <param name="attribute">
        /// The attribute identifier to read.
        /// </param>
        /// <returns>
        /// The attribute value of the node if successful.
        /// </returns>
        public OpcValue ReadNode(int nodeId, int namespaceIndex, OpcAttribute attribute)
        {
            return ReadNode(new OpcReadNode(nodeId, namespaceIndex, attribute));
        }

        /// <summary>
        /// Reads an attribute value for a node.
        /// </summary>
        /// <param name="command">
        /// The command that contains the node and its attribute.
        /// </param>
        /// <returns>
        /// The attribute value of the node if successful.
        /// </returns>
        public OpcValue ReadNode(OpcReadNode command)
        {
            // ReadNode goes through the batched path. A single read follows the same splitting and
            // validation as many reads, and FirstOrDefault picks its only value.
            return ReadNodes(command).FirstOrDefault();
        }

        /// <summary>
        /// Reads the Value attribute for one or more nodes.
        /// </summary>
        /// <param name="nodeIds">
        /// The NodeID of each node to read.
        /// </param>
        /// <returns>
        /// A collection of the Value attribute values for each node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcValue> ReadNodes(System.Collections.Generic.IEnumerable<OpcNodeId> nodeIds)
        {
            ArgumentGuard.ThrowIfNullDeep(nodeIds, "nodeIds", false);

            var commands = new System.Collections.Generic.List<OpcReadNode>();
            // The counter only builds element names for errors. foreach is used because the input
            // is any sequence, so it is enumerated once.
            var register = 0;

            foreach (var nodeId in nodeIds)
            {
                // The post-increment yields the zero-based index, so the first null reports
                // "nodeIds[0]".
                var nodeIdName = "nodeIds" + "[" + register++ + "]"; ArgumentGuard.ThrowIfNullDeep(nodeId, nodeIdName, false);

                // Without an attribute the read command targets the node's default attribute as
                // the command defines it.
                commands.Add(new OpcReadNode(nodeId));
            }

            return ReadNodes(commands);
        }

        /// <summary>
        /// Reads the Value attribute for one or more nodes.
        /// </summary>
        /// <param name="nodeIds">
        /// The NodeID of each node to read.
        /// </param>
        /// <returns>
        /// A collection of the Value attribute values for each node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcValue> ReadNodes(params OpcNodeId[] nodeIds)
            => ReadNodes((System.Collections.Generic.IEnumerable<OpcNodeId>)nodeIds);

        /// <summary>
        /// Reads the attribute value for one or more nodes.
        /// </summary>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        /// <param name="nodeIds">
        /// The NodeID of each node to read.
        /// </param>
        /// <returns>
        /// A collection with the attribute value for each node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcValue> ReadNodes(OpcAttribute attribute, System.Collections.Generic.IEnumerable<OpcNodeId> nodeIds)
        {
            ArgumentGuard.ThrowIfNullDeep(nodeIds, "nodeIds", false);

            var commands = new System.Collections.Generic.List<OpcReadNode>();
            var register = 0;

            foreach (var nodeId in nodeIds)
            {
                // Every node is read with the same attribute. Mixed attributes need the
                // OpcReadNode overloads.
                var nodeIdName = "nodeIds" + "[" + register++ + "]"; ArgumentGuard.ThrowIfNullDeep(nodeId, nodeIdName, false);

                commands.Add(new OpcReadNode(nodeId, attribute));
            }

            return ReadNodes(commands);
        }

        /// <summary>
        /// Reads the attribute value for one or more nodes.
        /// </summary>
        /// <param name="attribute">
        /// The attribute to read.
        /// </param>
        /// <param name="nodeIds">
        /// The NodeID of each node to read.
        /// </param>
        /// <returns>
        /// A collection with the attribute value for each node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcValue> ReadNodes(OpcAttribute attribute, params OpcNodeId[] nodeIds)
            => ReadNodes(attribute, (System.Collections.Generic.IEnumerable<OpcNodeId>)nodeIds);

        /// <summary>
        /// Reads an attribute value for one or more nodes.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands that contain the node and its attribute to read.
        /// </param>
        /// <returns>
        /// A collection with the attribute value for each node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcValue> ReadNodes(System.Collections.Generic.IEnumerable<OpcReadNode> commands)
            => ((IOpcReadNodesService)this).ReadNodes(commands);

        /// <summary>
        /// Reads an attribute value for one or more nodes.
        /// </summary>
        /// <param name="commands">
        /// A collection of commands that contain the node and its attribute to read.
        /// </param>
        /// <returns>
        /// A collection with the attribute value for each node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcValue> ReadNodes(params OpcReadNode[] commands)
            => ReadNodes((System.Collections.Generic.IEnumerable<OpcReadNode>)commands);

        /// <summary>
        /// Reads history data for a single node at a specified time.
        /// </summary>
        /// <param name="time">
        /// The data time to read.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public OpcHistoryValue ReadNodeHistoryAtTime(System.DateTime time, OpcNodeId nodeId)
        {
            // The result is indexed by the node id that was requested. That id has to act as a key
            // in the returned mapping for this lookup to find its entry.
            return ReadNodesHistoryAtTime(time, nodeId)[nodeId];
        }

        /// <summary>
        /// Reads history data for a single node at specified times.
        /// </summary>
        /// <param name="times">
        /// A collection of data times to read. <br />
        /// The requested times must be in ascending order.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(System.DateTime[] times, OpcNodeId nodeId)
        {
            // The times are passed as given. Their order is not checked here, so the ascending
            // order required in the docs rests on the caller.
            return ReadNodesHistoryAtTime(times, nodeId)[nodeId];
        }

        /// <summary>
        /// Reads history data for a single node at specified times.
        /// </summary>
        /// <param name="times">
        /// A collection of data times to read. <br />
        /// The requested times must be in ascending order.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(System.Collections.Generic.IEnumerable<System.DateTime> times, OpcNodeId nodeId)
        {
            return ReadNodesHistoryAtTime(times, nodeId)[nodeId];
        }

        /// <summary>
        /// Reads history data for a single node at a specified time.
        /// </summary>
        /// <param name="time">
        /// The data time to read.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public OpcHistoryValue ReadNodeHistoryAtTime(System.DateTime time, string nodeId)
        {
            // The string is wrapped in a history read command, and resolving it into a node id is
            // left to that command.
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads history data for a single node at specified times.
        /// </summary>
        /// <param name="times">
        /// A collection of data times to read. <br />
        /// The requested times must be in ascending order.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(System.DateTime[] times, string nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads history data for a single node at specified times.
        /// </summary>
        /// <param name="times">
        /// A collection of data times to read. <br />
        /// The requested times must be in ascending order.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(System.Collections.Generic.IEnumerable<System.DateTime> times, string nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads history data for a single node at a specified time.
        /// </summary>
        /// <param name="time">
        /// The data time to read.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public OpcHistoryValue ReadNodeHistoryAtTime(System.DateTime time, int nodeId)
        {
            // The numeric id follows the same route as the string form through a history read
            // command.
            return ReadNodeHistoryAtTime(time, new OpcReadNodeHistory(nodeId));
        }

        /// <summary>
        /// Reads history data for a single node at specified times.
        /// </summary>
        /// <param name="times">
        /// A collection of data times to read. <br />
        /// The requested times must be in ascending order.
        /// </param>
        /// <param name="nodeId">
        /// The NodeID of the node to read.
        /// </param>
        /// <returns>
        /// A collection with the history value for the node read.
        /// </returns>
        public System.Collections.Generic.IEnumerable<OpcHistoryValue> ReadNodeHistoryAtTime(System.DateTime[] times, int nodeId)
        {
            return ReadNodeHistoryAtTime(times, new OpcReadNodeHistory(nodeId));
        }
    }
}
