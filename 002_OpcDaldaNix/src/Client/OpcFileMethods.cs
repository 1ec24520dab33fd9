using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides an easy access to the OPC UA Files specification for opening,
    ///     closing, reading and writing into a file.
    /// </summary>
    public static class OpcFileMethods
    {
        #region Private Fields

        /// <summary>
        /// Resolved method calls, cached per file node id and then per method name. All access goes
        /// through methodCallsLock.
        /// </summary>
        private static Dictionary<OpcNodeId, Dictionary<string, FileMethodCall>> methodCalls = new Dictionary<OpcNodeId, Dictionary<string, FileMethodCall>>();
        private static object methodCallsLock = new object();
        /// <summary>
        /// Browse results of file nodes, cached per node id for the lifetime of the process. All
        /// access goes through nodeInfosLock.
        /// </summary>
        private static Dictionary<OpcNodeId, OpcNodeInfo> nodeInfos = new Dictionary<OpcNodeId, OpcNodeInfo>();
        private static object nodeInfosLock = new object();

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="context">
        ///     The file context to close.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)"/>
        ///     method.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Close(OpcFileNodeContext context, uint fileHandle)
        {
            // The convenience overloads use VerifyAllOnce as their default options.
            Close(
                context,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="context">
        ///     The file context to close.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)"/>
        ///     method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Close(OpcFileNodeContext context, uint fileHandle, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(context, "context", false);

            FileMethodCall call = ResolveCloseMethod(context, options, true);

            context.Client.CallMethod(context.NodeId, call.GetNodeId(), new object[] { fileHandle });

            // Close has no output to check, so a call that does not throw is enough to mark the
            // Result step as verified.
            if (call.IsStepPending(VerificationSteps.Result))
                call.MarkStepVerified(VerificationSteps.Result);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)"/>
        ///     method.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Close(OpcClient client, OpcNodeId fileNodeId, uint fileHandle)
        {
            Close(
                client,
                fileNodeId,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)"/>
        ///     method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Close(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, OpcCallMethodOptions options)
        {
            Close(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                options);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)"/>
        ///     method.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcFileNodeContext context, uint fileHandle)
        {
            return GetPosition(
                context,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)"/>
        ///     method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcFileNodeContext context, uint fileHandle, OpcCallMethodOptions options)
        {
            ulong position = 0;

            ArgumentGuard.a(context, "context", false);

            FileMethodCall call = ResolveGetPositionMethod(context, options, true);

            object[] results = context.Client.CallMethod(context.NodeId, call.GetNodeId(), new object[] { fileHandle });

            // The result is type-checked only until the Result step is recorded. After that, a
            // malformed reply returns position 0 instead of throwing.
            if (call.IsStepPending(VerificationSteps.Result))
            {
                if (results.Length == 0)
                    throw new NotSupportedException(ErrorMessages.d());

                if (!(results[0] is ulong))
                    throw new NotSupportedException(ErrorMessages.c());

                call.MarkStepVerified(VerificationSteps.Result);
            }

            if (results.Length > 0)
            {
                object value = results[0];

                if (value is ulong)
                {
                    position = (ulong)value;
                }
            }

            return position;
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle)
        {
            return GetPosition(
                client,
                fileNodeId,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, OpcCallMethodOptions options)
        {
            return GetPosition(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                options);
        }
        /// <summary>
        ///     Returns a value indicating whether the specified node identifier represents
        ///     an OPC UA File object node.
        /// </summary>
        /// <param name="context">
        ///     The file context to check.
        /// </param>
        /// <returns>
        ///     <b>true</b>, if the specified node identifier represents an OPC UA File object node
        ///     otherwise, <b>false</b>.
        /// </returns>
        public static bool IsFileNode(OpcFileNodeContext context)
        {
            // Each file method is resolved with throwOnError false, so a node that is not a file
            // yields false instead of an exception. The Result step is ignored because no method
            // is actually invoked here.
            ArgumentGuard.a(context, "context", false);

            OpcCallMethodOptions options = OpcCallMethodOptions.VerifyAllOnce;

            bool throwOnError = false;

            // The checks stop at the first method that is missing or has mismatched arguments. The
            // remaining methods are then not browsed.
            if (!ResolveOpenMethod(context, options, throwOnError).AreStepsSatisfied(new VerificationSteps[] { VerificationSteps.Result }))
                return false;

            if (!ResolveCloseMethod(context, options, throwOnError).AreStepsSatisfied(new VerificationSteps[] { VerificationSteps.Result }))
                return false;

            if (!ResolveGetPositionMethod(context, options, throwOnError).AreStepsSatisfied(new VerificationSteps[] { VerificationSteps.Result }))
                return false;

            if (!ResolveSetPositionMethod(context, options, throwOnError).AreStepsSatisfied(new VerificationSteps[] { VerificationSteps.Result }))
                return false;

            if (!ResolveReadMethod(context, options, throwOnError).AreStepsSatisfied(new VerificationSteps[] { VerificationSteps.Result }))
                return false;

            if (!ResolveWriteMethod(context, options, throwOnError).AreStepsSatisfied(new VerificationSteps[] { VerificationSteps.Result }))
                return false;

            return true;
        }
        /// <summary>
        ///     Returns a value indicating whether the specified node identifier represents
        ///     an OPC UA File object node.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <returns>
        ///     <b>true</b>, if the specified node identifier represents an OPC UA File object node
        ///     otherwise, <b>false</b>.
        /// </returns>
        public static bool IsFileNode(OpcClient client, OpcNodeId fileNodeId)
        {
            return IsFileNode(new OpcFileNodeContext(client, fileNodeId));
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <returns>
        ///     A handle to identify the file within a method call made against the
        ///     same UA server.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcFileNodeContext context, OpcFileMode mode)
        {
            return Open(
                context,
                mode,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     A handle to identify the file within a method call made against the
        ///     same UA server.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcFileNodeContext context, OpcFileMode mode, OpcCallMethodOptions options)
        {
            uint handle = 0;

            ArgumentGuard.a(context, "context", false);

            FileMethodCall call = ResolveOpenMethod(context, options, true);

            // The mode is narrowed to a byte because ResolveOpenMethod verified that the server's
            // first input argument is a Byte.
            object[] results = context.Client.CallMethod(context.NodeId, call.GetNodeId(), new object[] { (byte)mode });

            // The shape of the result is verified only while the Result step is pending. After it
            // is cached as verified, later unexpected results are not rejected; they fall through
            // to the default handle 0.
            if (call.IsStepPending(VerificationSteps.Result))
            {
                if (results.Length == 0)
                    throw new NotSupportedException(ErrorMessages.g());

                if (!(results[0] is uint))
                    throw new NotSupportedException(ErrorMessages.f());

                call.MarkStepVerified(VerificationSteps.Result);
            }

            // A result that is missing or has the wrong type yields 0 here. This can only happen
            // when Result verification is off or already cached.
            if (results.Length > 0)
            {
                object value = results[0];

                if (value is uint)
                {
                    handle = (uint)value;
                }
            }

            return handle;
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <returns>
        ///     A handle to identify the file within a method call made against the
        ///     same UA server.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
        {
            return Open(
                client,
                fileNodeId,
                mode,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     A handle to identify the file within a method call made against the
        ///     same UA server.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode, OpcCallMethodOptions options)
        {
            return Open(
                new OpcFileNodeContext(client, fileNodeId),
                mode,
                options);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static byte[] Read(OpcFileNodeContext context, uint fileHandle, int length)
        {
            return Read(
                context,
                fileHandle,
                length,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static byte[] Read(OpcFileNodeContext context, uint fileHandle, int length, OpcCallMethodOptions options)
        {
            // Starts as an empty array, so callers never receive null from this method.
            byte[] result = Array.Empty<byte>();

            ArgumentGuard.a(context, "context", false);

            FileMethodCall call = ResolveReadMethod(context, options, true);

            object[] results = context.Client.CallMethod(context.NodeId, call.GetNodeId(), new object[] { fileHandle, length });

            // The result is verified only until the Result step is cached. Afterwards, a missing
            // or mistyped reply produces an empty array instead of an exception.
            if (call.IsStepPending(VerificationSteps.Result))
            {
                if (results.Length == 0)
                    throw new NotSupportedException(ErrorMessages.j());

                if (!(results[0] is ByteString))
                    throw new NotSupportedException(ErrorMessages.i());

                call.MarkStepVerified(VerificationSteps.Result);
            }

            if (results.Length > 0)
            {
                object value = results[0];

                if (value is ByteString)
                {
                    ByteString data = (ByteString)value;

                    result = (byte[])data;
                }
            }

            return result;
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static byte[] Read(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, int length)
        {
            return Read(
                client,
                fileNodeId,
                fileHandle,
                length,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static byte[] Read(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, int length, OpcCallMethodOptions options)
        {
            return Read(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                length,
                options);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void SetPosition(OpcFileNodeContext context, uint fileHandle, ulong position)
        {
            SetPosition(
                context,
                fileHandle,
                position,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void SetPosition(OpcFileNodeContext context, uint fileHandle, ulong position, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(context, "context", false);

            FileMethodCall call = ResolveSetPositionMethod(context, options, true);

            context.Client.CallMethod(context.NodeId, call.GetNodeId(), new object[] { fileHandle, position });

            // SetPosition has no output to check, so completing the call is enough to mark the
            // Result step as verified.
            if (call.IsStepPending(VerificationSteps.Result))
                call.MarkStepVerified(VerificationSteps.Result);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void SetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, ulong position)
        {
            SetPosition(
                client,
                fileNodeId,
                fileHandle,
                position,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void SetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, ulong position, OpcCallMethodOptions options)
        {
            SetPosition(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                position,
                options);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Write(OpcFileNodeContext context, uint fileHandle, byte[] data)
        {
            Write(
                context,
                fileHandle,
                data,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcFileNodeContext, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Write(OpcFileNodeContext context, uint fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(context, "context", false);

            FileMethodCall call = ResolveWriteMethod(context, options, true);

            // The caller's array is wrapped as a ByteString, because ResolveWriteMethod requires
            // that type for the second input argument.
            context.Client.CallMethod(context.NodeId, call.GetNodeId(), new object[] { fileHandle, new ByteString(data) });

            // Write has no output to check, so completing the call is enough to mark the Result
            // step as verified.
            if (call.IsStepPending(VerificationSteps.Result))
                call.MarkStepVerified(VerificationSteps.Result);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Write(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, byte[] data)
        {
            Write(
                client,
                fileNodeId,
                fileHandle,
                data,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the <see cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        ///     method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.Open(OpcClient, OpcNodeId, OpcFileMode)" />
        [CLSCompliant(false)]
        public static void Write(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            Write(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                data,
                options);
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Browses the file object node once per node id and keeps the result for the lifetime of
        /// the process, shared by all clients. Later calls for the same node id reuse the first
        /// browse result, even from a different client.
        /// </summary>
        internal static OpcNodeInfo GetNodeInfo(OpcFileNodeContext context)
        {
            ArgumentGuard.a(context, "context", false);

            OpcNodeInfo info = null;

            OpcNodeId key = context.NodeId;

            lock (nodeInfosLock)
            {
                if (nodeInfos.ContainsKey(key))
                {
                    info = nodeInfos[key];
                }
                else
                {
                    // The browse happens while nodeInfosLock is held, so concurrent first lookups
                    // of any node wait for this server call to finish.
                    info = context.Client.BrowseNode(key);

                    // A node that cannot be browsed is treated as an error rather than cached as
                    // missing, so a later call retries the browse.
                    if (info == null)
                        throw new InvalidOperationException(ErrorMessages.e());

                    nodeInfos.Add(key, info);
                }
            }

            return info;
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Checks that the Close method exists and that its first input argument is a UInt32
        /// handle. Close returns no value, so the output step passes as soon as the method node
        /// exists.
        /// </summary>
        private static FileMethodCall ResolveCloseMethod(OpcFileNodeContext context, OpcCallMethodOptions options, bool throwOnError)
        {
            FileMethodCall call = GetMethodCall(context, "Close", options);

            // When throwOnError is false, a failed step is simply left unverified. Callers such as
            // IsFileNode read that state through AreStepsSatisfied.
            if (call.IsStepPending(VerificationSteps.Existence))
            {
                if (!call.HasMethodNode())
                {
                    if (throwOnError)
                        throw new NotSupportedException(ErrorMessages.exn());
                }
                else
                {
                    call.MarkStepVerified(VerificationSteps.Existence);
                }
            }

            if (call.IsStepPending(VerificationSteps.InputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.exn());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] inputArgs = call.GetMethodNode().GetInputArguments();

                    // Only the first input argument is checked. Any further arguments declared on
                    // the server are not inspected.
                    if (inputArgs.Length == 0 || inputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.o());
                    }
                    else
                    {
                        call.MarkStepVerified(VerificationSteps.InputArguments);
                    }
                }
            }

            if (call.IsStepPending(VerificationSteps.OutputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.exn());

                if (call.HasMethodNode())
                    call.MarkStepVerified(VerificationSteps.OutputArguments);
            }

            return call;
        }
        /// <summary>
        /// Checks a UInt32 handle input and a UInt64 position output, matching the ulong returned
        /// by GetPosition.
        /// </summary>
        private static FileMethodCall ResolveGetPositionMethod(OpcFileNodeContext context, OpcCallMethodOptions options, bool throwOnError)
        {
            FileMethodCall call = GetMethodCall(context, "GetPosition", options);

            if (call.IsStepPending(VerificationSteps.Existence))
            {
                if (call.HasMethodNode())
                {
                    call.MarkStepVerified(VerificationSteps.Existence);
                }
                else
                {
                    if (throwOnError)
                        throw new NotSupportedException(ErrorMessages.b());
                }
            }

            if (call.IsStepPending(VerificationSteps.InputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.b());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] inputArgs = call.GetMethodNode().GetInputArguments();

                    if (inputArgs.Length == 0 || inputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.o());
                    }
                    else
                    {
                        call.MarkStepVerified(VerificationSteps.InputArguments);
                    }
                }
            }

            if (call.IsStepPending(VerificationSteps.OutputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.b());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] outputArgs = call.GetMethodNode().GetOutputArguments();

                    if (outputArgs.Length == 0 || outputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt64)
                    {
                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.u());
                    }
                    else
                    {
                        call.MarkStepVerified(VerificationSteps.OutputArguments);
                    }
                }
            }

            return call;
        }
        /// <summary>
        /// Returns the cached call for the file node and method name, or resolves it again by
        /// browsing the file node. This method never returns null. When the method node cannot be
        /// found, it returns an uncached call with no method node, and the Resolve methods then
        /// decide whether to throw.
        /// </summary>
        private static FileMethodCall GetMethodCall(OpcFileNodeContext context, string methodName, OpcCallMethodOptions options)
        {
            FileMethodCall call = null;

            Dictionary<string, FileMethodCall> dictionary = null;

            // Set when the options lack VerifyCached. In that case any cached entry is ignored and
            // the method node is looked up again on every call.
            bool ignoreCache = !((options & OpcCallMethodOptions.VerifyCached) == OpcCallMethodOptions.VerifyCached);

            lock (methodCallsLock)
            {
                if (methodCalls.ContainsKey(context.NodeId))
                {
                    dictionary = methodCalls[context.NodeId];

                    if (!ignoreCache && dictionary.ContainsKey(methodName))
                    {
                        call = dictionary[methodName];

                        // A cached entry is reused only when its own options also asked for
                        // caching. Otherwise it is discarded and rebuilt with the current options.
                        ignoreCache = call.NeedsRefresh();

                        if (ignoreCache)
                            call = null;
                    }
                }
                else
                {
                    // Each file node gets its own inner dictionary, keyed by method name, such as
                    // "Open" or "Read".
                    dictionary = new Dictionary<string, FileMethodCall>();

                    methodCalls.Add(context.NodeId, dictionary);
                }
            }

            // The browse runs outside methodCallsLock, so a slow server round trip does not block
            // lookups for other nodes. Two threads may resolve the same method at once, and the
            // last one to store its result wins.
            if (call == null)
            {
                OpcNodeInfo nodeInfo = GetNodeInfo(context);

                if (nodeInfo != null)
                {
                    OpcMethodNodeInfo info = nodeInfo.Child(methodName) as OpcMethodNodeInfo;

                    if (nodeInfo != null)
                        call = new FileMethodCall(info, options);
                }
            }

            // Stores the resolved call, or drops a stale entry when nothing was resolved, so the
            // next lookup tries again instead of reusing an empty result.
            lock (methodCallsLock)
            {
                if (call == null)
                {
                    dictionary.Remove(methodName);
                }
                else if (dictionary.ContainsKey(methodName))
                {
                    dictionary[methodName] = call;
                }
                else
                {
                    dictionary.Add(methodName, call);
                }
            }

            // Callers always get an object to query. With no method node, HasMethodNode is false
            // and GetNodeId returns OpcNodeId.Null.
            if (call == null)
                call = new FileMethodCall(null, options);

            return call;
        }
        /// <summary>
        /// Checks a Byte mode input and a UInt32 handle output. Open sends the mode as a byte to
        /// match this check.
        /// </summary>
        private static FileMethodCall ResolveOpenMethod(OpcFileNodeContext context, OpcCallMethodOptions options, bool throwOnError)
        {
            FileMethodCall call = GetMethodCall(context, "Open", options);

            if (call.IsStepPending(VerificationSteps.Existence))
            {
                if (call.HasMethodNode())
                {
                    call.MarkStepVerified(VerificationSteps.Existence);
                }
                else
                {
                    if (throwOnError)
                        throw new NotSupportedException(ErrorMessages.h());
                }
            }

            if (call.IsStepPending(VerificationSteps.InputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.h());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] inputArgs = call.GetMethodNode().GetInputArguments();

                    if (inputArgs.Length == 0 || inputArgs[0].DataType?.UnderlyingType != OpcDataType.Byte)
                    {
                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.q());
                    }
                    else
                    {
                        call.MarkStepVerified(VerificationSteps.InputArguments);
                    }
                }
            }

            if (call.IsStepPending(VerificationSteps.OutputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.h());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] outputArgs = call.GetMethodNode().GetOutputArguments();

                    if (outputArgs.Length == 0 || outputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.t());
                    }
                    else
                    {
                        call.MarkStepVerified(VerificationSteps.OutputArguments);
                    }
                }
            }

            return call;
        }
        /// <summary>
        /// Checks the UInt32 handle and Int32 length inputs and the ByteString output. Both inputs
        /// are tested, so with throwOnError false a failure in either one leaves the step
        /// unverified.
        /// </summary>
        private static FileMethodCall ResolveReadMethod(OpcFileNodeContext context, OpcCallMethodOptions options, bool throwOnError)
        {
            FileMethodCall call = GetMethodCall(context, "Read", options);

            if (call.IsStepPending(VerificationSteps.Existence))
            {
                if (call.HasMethodNode())
                {
                    call.MarkStepVerified(VerificationSteps.Existence);
                }
                else
                {
                    if (throwOnError)
                        throw new NotSupportedException(ErrorMessages.k());
                }
            }

            if (call.IsStepPending(VerificationSteps.InputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.k());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] inputArgs = call.GetMethodNode().GetInputArguments();

                    bool isValid = true;

                    if (inputArgs.Length == 0 || inputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        isValid = false;

                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.o());
                    }

                    if (inputArgs.Length < 2 || inputArgs[1].DataType?.UnderlyingType != OpcDataType.Int32)
                    {
                        isValid = false;

                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.p());
                    }

                    if (isValid)
                        call.MarkStepVerified(VerificationSteps.InputArguments);
                }
            }

            if (call.IsStepPending(VerificationSteps.OutputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.k());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] outputArgs = call.GetMethodNode().GetOutputArguments();

                    if (outputArgs.Length == 0 || outputArgs[0].DataType?.UnderlyingType != OpcDataType.ByteString)
                    {
                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.s());
                    }
                    else
                    {
                        call.MarkStepVerified(VerificationSteps.OutputArguments);
                    }
                }
            }

            return call;
        }
        /// <summary>
        /// Checks the UInt32 handle and UInt64 position inputs. SetPosition returns nothing, so any
        /// existing node passes the output step.
        /// </summary>
        private static FileMethodCall ResolveSetPositionMethod(OpcFileNodeContext context, OpcCallMethodOptions options, bool throwOnError)
        {
            FileMethodCall call = GetMethodCall(context, "SetPosition", options);

            if (call.IsStepPending(VerificationSteps.Existence))
            {
                if (call.HasMethodNode())
                {
                    call.MarkStepVerified(VerificationSteps.Existence);
                }
                else
                {
                    if (throwOnError)
                        throw new NotSupportedException(ErrorMessages.l());
                }
            }

            if (call.IsStepPending(VerificationSteps.InputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.l());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] inputArgs = call.GetMethodNode().GetInputArguments();

                    bool isValid = true;

                    if (inputArgs.Length == 0 || inputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        isValid = false;

                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.o());
                    }

                    if (inputArgs.Length < 2 || inputArgs[1].DataType?.UnderlyingType != OpcDataType.UInt64)
                    {
                        isValid = false;

                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.r());
                    }

                    if (isValid)
                        call.MarkStepVerified(VerificationSteps.InputArguments);
                }
            }

            if (call.IsStepPending(VerificationSteps.OutputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.l());

                if (call.HasMethodNode())
                    call.MarkStepVerified(VerificationSteps.OutputArguments);
            }

            return call;
        }
        /// <summary>
        /// Checks the UInt32 handle and ByteString data inputs, matching the ByteString that Write
        /// wraps around the caller's array.
        /// </summary>
        private static FileMethodCall ResolveWriteMethod(OpcFileNodeContext context, OpcCallMethodOptions options, bool throwOnError)
        {
            FileMethodCall call = GetMethodCall(context, "Write", options);

            if (call.IsStepPending(VerificationSteps.Existence))
            {
                if (call.HasMethodNode())
                {
                    call.MarkStepVerified(VerificationSteps.Existence);
                }
                else
                {
                    if (throwOnError)
                        throw new NotSupportedException(ErrorMessages.m());
                }
            }

            if (call.IsStepPending(VerificationSteps.InputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.m());

                if (call.HasMethodNode())
                {
                    OpcArgumentInfo[] inputArgs = call.GetMethodNode().GetInputArguments();

                    bool isValid = true;

                    if (inputArgs.Length == 0 || inputArgs[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        isValid = false;

                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.o());
                    }

                    if (inputArgs.Length < 2 || inputArgs[1].DataType?.UnderlyingType != OpcDataType.ByteString)
                    {
                        isValid = false;

                        if (throwOnError)
                            throw new NotSupportedException(ErrorMessages.n());
                    }

                    if (isValid)
                        call.MarkStepVerified(VerificationSteps.InputArguments);
                }
            }

            if (call.IsStepPending(VerificationSteps.OutputArguments))
            {
                if (!call.HasMethodNode() & throwOnError)
                    throw new NotSupportedException(ErrorMessages.m());

                if (call.HasMethodNode())
                    call.MarkStepVerified(VerificationSteps.OutputArguments);
            }

            return call;
        }

        #endregion Private Methods

        #region Secure Methods

        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureClose(SafeOpcFileHandle fileHandle)
        {
            SecureClose(
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureClose(SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            // The handle carries its own context, so this overload closes the file on the node it
            // was opened against.
            Close(
                fileHandle.Context,
                fileHandle.GetHandleValue(),
                options);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="context">
        ///     The file context to close.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureClose(OpcFileNodeContext context, SafeOpcFileHandle fileHandle)
        {
            SecureClose(
                context,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="context">
        ///     The file context to close.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureClose(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            // The context passed in is used instead of the handle's own context. The two must
            // refer to the same file node for the handle value to be meaningful.
            Close(
                context,
                fileHandle.GetHandleValue(),
                options);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="nodeId">
        ///     The node id of the object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static void SecureClose(OpcClient client, OpcNodeId nodeId, SafeOpcFileHandle fileHandle)
        {
            SecureClose(
                client,
                nodeId,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Closes a previously opened file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="nodeId">
        ///     The node id of the object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static void SecureClose(OpcClient client, OpcNodeId nodeId, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            SecureClose(
                new OpcFileNodeContext(client, nodeId),
                fileHandle,
                options);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static long SecureGetPosition(SafeOpcFileHandle fileHandle)
        {
            return SecureGetPosition(
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static long SecureGetPosition(SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            // The unsigned position is reinterpreted as signed. Values above long.MaxValue come
            // back negative; for example, 2^63 becomes -9223372036854775808.
            return (long)GetPosition(
                fileHandle.Context,
                fileHandle.GetHandleValue(),
                options);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static long SecureGetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle)
        {
            return SecureGetPosition(
                context,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static long SecureGetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            return (long)GetPosition(
                context,
                fileHandle.GetHandleValue(),
                options);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static long SecureGetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle)
        {
            return SecureGetPosition(
                client,
                fileNodeId,
                fileHandle,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The current read or write position of the file.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static long SecureGetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            return SecureGetPosition(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                options);
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <returns>
        ///     A secure handle to identify the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcFileNodeContext context, OpcFileMode mode)
        {
            return SecureOpen(
                context,
                mode,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     A secure handle to identify the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcFileNodeContext context, OpcFileMode mode, OpcCallMethodOptions options)
        {
            // The handle is created only after Open returns. If Open throws, there is nothing to
            // wrap or release.
            return new SafeOpcFileHandle(
                context,
                Open(
                    context,
                    mode,
                    options));
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <returns>
        ///     A secure handle to identify the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
        {
            return SecureOpen(
                client,
                fileNodeId,
                mode,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Opens the file with the specified file access mode.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="mode">
        ///     The file access mode to open the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     A secure handle to identify the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode, OpcCallMethodOptions options)
        {
            return SecureOpen(
                new OpcFileNodeContext(client, fileNodeId),
                mode,
                options);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static byte[] SecureRead(SafeOpcFileHandle fileHandle, int length)
        {
            return SecureRead(
                fileHandle,
                length,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static byte[] SecureRead(SafeOpcFileHandle fileHandle, int length, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            return Read(
                fileHandle.Context,
                fileHandle.GetHandleValue(),
                length,
                options);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static byte[] SecureRead(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, int length)
        {
            return SecureRead(
                context,
                fileHandle,
                length,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/>method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static byte[] SecureRead(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, int length, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            return Read(
                context,
                fileHandle.GetHandleValue(),
                length,
                options);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static byte[] SecureRead(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, int length)
        {
            return SecureRead(
                client,
                fileNodeId,
                fileHandle,
                length,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Returns the specified number of bytes from the opened file beginning
        ///     at the current read position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to return. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <returns>
        ///     The file content according to the specified number of bytes.
        /// </returns>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static byte[] SecureRead(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, int length, OpcCallMethodOptions options)
        {
            return SecureRead(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                length,
                options);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureSetPosition(SafeOpcFileHandle fileHandle, long position)
        {
            SecureSetPosition(
                fileHandle,
                position,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureSetPosition(SafeOpcFileHandle fileHandle, long position, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            SetPosition(
                fileHandle.Context,
                fileHandle.GetHandleValue(),
                (ulong)position,
                options);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureSetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, long position)
        {
            SecureSetPosition(
                context,
                fileHandle,
                position,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureSetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, long position, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            SetPosition(
                context,
                fileHandle.GetHandleValue(),
                (ulong)position,
                options);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static void SecureSetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, long position)
        {
            SecureSetPosition(
                client,
                fileNodeId,
                fileHandle,
                position,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Sets the current read or write position of the file.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="position">
        ///     the new read or write position of the file.
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static void SecureSetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, long position, OpcCallMethodOptions options)
        {
            SecureSetPosition(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                position,
                options);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureWrite(SafeOpcFileHandle fileHandle, byte[] data)
        {
            SecureWrite(
                fileHandle,
                data,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureWrite(SafeOpcFileHandle fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            Write(
                fileHandle.Context,
                fileHandle.GetHandleValue(),
                data,
                options);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureWrite(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, byte[] data)
        {
            SecureWrite(
                context,
                fileHandle,
                data,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="context">
        ///     The file context to use.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)"/> method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcFileNodeContext, OpcFileMode)" />
        public static void SecureWrite(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            ArgumentGuard.a(fileHandle, "fileHandle", false);

            Write(
                context,
                fileHandle.GetHandleValue(),
                data,
                options);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static void SecureWrite(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, byte[] data)
        {
            SecureWrite(
                client,
                fileNodeId,
                fileHandle,
                data,
                OpcCallMethodOptions.VerifyAllOnce);
        }
        /// <summary>
        ///     Writes the specified data into the opened file at the current position.
        /// </summary>
        /// <param name="client">
        ///     The client that has access to the file.
        /// </param>
        /// <param name="fileNodeId">
        ///     The node id of the file object node.
        /// </param>
        /// <param name="fileHandle">
        ///     The secure handle to identify the file, previously returned by the
        ///     <see cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)"/> method.
        /// </param>
        /// <param name="data">
        ///     The data to write into the opened file. 
        /// </param>
        /// <param name="options">
        ///     The options to configure the method call.
        /// </param>
        /// <seealso cref="OpcFileMethods.SecureOpen(OpcClient, OpcNodeId, OpcFileMode)" />
        public static void SecureWrite(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            SecureWrite(
                new OpcFileNodeContext(client, fileNodeId),
                fileHandle,
                data,
                options);
        }

        #endregion Secure Methods

        #region Specific

        /// <summary>
        /// Wraps the method node resolved for one file method together with the options it was
        /// resolved with, and tracks which verification steps have already passed. Verified steps
        /// persist only when the options include VerifyCached. Without that flag, every lookup
        /// builds a fresh instance, so every step is checked again.
        /// </summary>
        private sealed class FileMethodCall
        {
            #region Public Constructors

            public FileMethodCall(OpcMethodNodeInfo methodNode, OpcCallMethodOptions options)
            {
                this.methodNode = methodNode;
                this.options = options;
            }

            #endregion Public Constructors

            #region Public Methods

            public bool HasMethodNode()
            {
                return this.methodNode != null;
            }
            public OpcMethodNodeInfo GetMethodNode()
            {
                return methodNode;
            }
            /// <summary>
            /// Falls back to OpcNodeId.Null so that a call without a method node still produces a
            /// node id. Normally the Resolve methods have thrown before this point.
            /// </summary>
            public OpcNodeId GetNodeId()
            {
                if (methodNode == null)
                    return OpcNodeId.Null;

                return methodNode.NodeId;
            }
            public OpcCallMethodOptions GetOptions()
            {
                return options;
            }
            public OpcFileMethods.VerificationSteps GetVerifiedSteps()
            {
                return verifiedSteps;
            }
            /// <summary>
            /// This compares the options this call was built with. An entry cached under
            /// VerifyCached therefore never reports that it needs a refresh.
            /// </summary>
            public bool NeedsRefresh()
            {
                return !((options & OpcCallMethodOptions.VerifyCached) == OpcCallMethodOptions.VerifyCached);
            }
            /// <summary>
            /// True only when a method node exists and every requested step that is not listed in
            /// ignoredSteps has been verified. A step the options do not request counts as
            /// satisfied.
            /// </summary>
            public bool AreStepsSatisfied(VerificationSteps[] ignoredSteps)
            {
                if (!HasMethodNode())
                    return false;

                // Walks every enum value, including None. None (0) is never pending, so it never
                // fails this check.
                foreach (VerificationSteps step in Enum.GetValues(typeof(VerificationSteps)))
                {
                    bool found = false;

                    for (int index = 0; index < ignoredSteps.Length; index++)
                    {
                        if (ignoredSteps[index] == step)
                        {
                            found = true;

                            break;
                        }
                    }

                    if (!found && IsStepPending(step) && !IsStepVerified(step))
                        return false;
                }

                return true;
            }
            /// <summary>
            /// The step flags are single bits, so only one branch matches. A step counts as pending
            /// only if the options request it and it has not already been verified on this
            /// instance.
            /// </summary>
            public bool IsStepPending(VerificationSteps step)
            {
                bool result = false;

                if ((step & VerificationSteps.Existence) == VerificationSteps.Existence)
                {
                    result = ((options & OpcCallMethodOptions.VerifyExistence) == OpcCallMethodOptions.VerifyExistence);
                }
                else if ((step & VerificationSteps.InputArguments) == VerificationSteps.InputArguments)
                {
                    result = ((options & OpcCallMethodOptions.VerifyInputArguments) == OpcCallMethodOptions.VerifyInputArguments);
                }
                else if ((step & VerificationSteps.OutputArguments) == VerificationSteps.OutputArguments)
                {
                    result = ((options & OpcCallMethodOptions.VerifyOutputArguments) == OpcCallMethodOptions.VerifyOutputArguments);
                }
                else if ((step & VerificationSteps.Result) == VerificationSteps.Result)
                {
                    result = ((options & OpcCallMethodOptions.VerifyResult) == OpcCallMethodOptions.VerifyResult);
                }

                return (result && !IsStepVerified(step));
            }
            public bool IsStepVerified(VerificationSteps step)
            {
                return ((verifiedSteps & step) == step);
            }
            /// <summary>
            /// Without VerifyCached, nothing is recorded, so the same checks run again on the next
            /// call.
            /// </summary>
            public void MarkStepVerified(VerificationSteps step)
            {
                if ((options & OpcCallMethodOptions.VerifyCached) == OpcCallMethodOptions.VerifyCached)
                    verifiedSteps |= step;
            }

            #endregion Public Methods

            #region Private Fields

            private OpcMethodNodeInfo methodNode;
            private OpcCallMethodOptions options;

            #endregion Private Fields

            private VerificationSteps verifiedSteps;
        }

        /// <summary>
        /// Flag values, one bit each, so verified steps can be combined in a single field. For
        /// example, Existence | InputArguments is 0x03.
        /// </summary>
        private enum VerificationSteps
        {
            #region Private Fields

            None = 0,
            Existence = 0x01,
            InputArguments = 0x02,
            OutputArguments = 0x04,
            Result = 0x08

            #endregion Private Fields
        }

        #endregion Specific
    }
}
