using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The implementation of the OPC UA File Transfer methods.
    /// </summary>
    public static class OpcFileMethods
    {

        /// <summary>
        /// Bit flags with values 1, 2, 4 and 8, so several verified steps can be OR-ed into one
        /// VerificationStep field. None is 0, so IsStepVerified(None) is always true and
        /// IsStepPending(None) is always false.
        /// </summary>
        private enum VerificationStep
        {

            /// <summary>
            /// No verification step.
            /// </summary>
            None = 0,

            /// <summary>
            /// The existence of the method.
            /// </summary>
            Existence = 1,

            /// <summary>
            /// The method input arguments.
            /// </summary>
            InputArguments = 2,

            /// <summary>
            /// The method output arguments.
            /// </summary>
            OutputArguments = 4,

            /// <summary>
            /// The method result.
            /// </summary>
            Result = 8

        }

        /// <summary>
        /// Represents the information and verification state of a method node on an OPC UA server.
        /// </summary>
        private sealed class VerifiedMethod
        {
            /// <summary>
            /// Null when the file node has no child of the requested name. HasMethod and
            /// GetMethodId report that state instead of throwing.
            /// </summary>
            private OpcMethodNodeInfo methodNode;
            /// <summary>
            /// Kept per instance because the options decide which steps are required, and whether
            /// MarkStepVerified records anything at all.
            /// </summary>
            private OpcCallMethodOptions callOptions;
            /// <summary>
            /// Collects only the steps marked while VerifyCached was set. It starts at None for
            /// every new instance.
            /// </summary>
            private VerificationStep verifiedSteps;

            /// <summary>
            /// Initializes a new instance of the <see cref="VerifiedMethod"/> class
            /// using the given method information.
            /// </summary>
            /// <param name="mi">The method information.</param>
            /// <param name="options">The options.</param>
            public VerifiedMethod(OpcMethodNodeInfo mi, OpcCallMethodOptions options)
            {
                // A null method info is accepted on purpose; GetMethod builds such an instance as
                // a placeholder for an absent method.
                methodNode = mi;
                callOptions = options;
            }

            /// <summary>
            /// Gets a value indicating whether this method is available.
            /// </summary>
            /// <returns>
            ///   <c>true</c> if this method is available; otherwise, <c>false</c>.
            /// </returns>
            public bool HasMethod()
            {
                // The existence check is based only on the browsed child being an
                // OpcMethodNodeInfo. A child of a different node kind yields null and counts as
                // missing.
                return methodNode != null;
            }

            /// <summary>
            /// Gets the method information or <see langword="null"/>.
            /// </summary>
            /// <returns>
            /// The method information or <see langword="null"/> if this method is not available.
            /// </returns>
            public OpcMethodNodeInfo GetMethodNode()
            {
                return methodNode;
            }

            /// <summary>
            /// Gets the method <see cref="OpcNodeId"/> or <see cref="OpcNodeId.Null"/>.
            /// </summary>
            /// <returns>
            /// The method <see cref="OpcNodeId"/> or <see cref="OpcNodeId.Null"/> if this method is not available.
            /// </returns>
            public OpcNodeId GetMethodId()
            {
                // Returns OpcNodeId.Null rather than throwing, so a call built from a missing
                // method still gets a node id argument.
                return methodNode == null ? OpcNodeId.Null : methodNode.NodeId;
            }

            /// <summary>
            /// Gets the call options that configures which aspects will be checked.
            /// </summary>
            /// <returns>
            /// The call options.
            /// </returns>
            public OpcCallMethodOptions GetOptions()
            {
                return callOptions;
            }

            /// <summary>
            /// Gets the verification steps already verified.
            /// </summary>
            /// <returns>
            /// The verified steps.
            /// </returns>
            public VerificationStep GetVerifiedSteps()
            {
                return verifiedSteps;
            }

            /// <summary>
            /// Gets a value indicating whether cached verification results are bypassed.
            /// </summary>
            /// <returns>
            ///   <see langword="true"/> if cached verification results are bypassed; otherwise, <see langword="false"/>.
            /// </returns>
            public bool IsCacheBypassed()
            {
                // The cache is in use only when the VerifyCached bit is present. Any option set
                // without that bit bypasses the cache, even if all the other Verify bits are set.
                return (callOptions & OpcCallMethodOptions.VerifyCached) != OpcCallMethodOptions.VerifyCached;
            }

            /// <summary>
            /// Gets a value indicating whether this method is available and all required steps,
            /// except the given ones, are verified.
            /// </summary>
            /// <param name="exceptions">The steps to ignore.</param>
            /// <returns>
            ///   <see langword="true"/> if this method is valid; otherwise, <see langword="false"/>.
            /// </returns>
            public bool MatchesSteps(VerificationStep[] exceptions)
            {
                // A missing method never matches, whatever the options and exceptions are.
                if (!this.HasMethod())
                {
                    return false;
                }

                // Enum.GetValues also returns None. None never fails the check because
                // IsStepPending(None) is false.
                var statuses = (VerificationStep[])Enum.GetValues(typeof(VerificationStep));

                foreach (var status in statuses)
                {
                    // The exceptions array is scanned linearly. It holds at most the four steps,
                    // so the cost stays small.
                    bool isException = false;

                    for (int i1 = 0; i1 < exceptions.Length; i1++)
                    {
                        if (exceptions[i1] == status)
                        {
                            isException = true;
                            break;
                        }
                    }

                    // A step blocks the match only if it is required by the options and has not
                    // been recorded as verified. Steps the options do not ask for always pass.
                    if (!isException && this.IsStepPending(status) && !this.IsStepVerified(status))
                    {
                        return false;
                    }
                }

                // When no step is required, for example with options that carry no Verify bits,
                // any existing method matches.
                return true;
            }

            /// <summary>
            /// Reports whether the options require the step and it is not yet verified. The bits
            /// are tested in the order Existence, InputArguments, OutputArguments, Result. For a
            /// combined value only the first present bit selects the option, while IsStepVerified
            /// still needs every bit. For example, Existence | Result is required when
            /// VerifyExistence is set, and is verified only once both bits are recorded.
            /// </summary>
            public bool IsStepPending(VerificationStep status)
            {
                // Stays false for None and for any value without a known bit, so such steps are
                // never pending.
                bool required = false;

                if ((status & VerificationStep.Existence) == VerificationStep.Existence)
                {
                    required = (callOptions & OpcCallMethodOptions.VerifyExistence) == OpcCallMethodOptions.VerifyExistence;
                }
                else if ((status & VerificationStep.InputArguments) == VerificationStep.InputArguments)
                {
                    required = (callOptions & OpcCallMethodOptions.VerifyInputArguments) == OpcCallMethodOptions.VerifyInputArguments;
                }
                else if ((status & VerificationStep.OutputArguments) == VerificationStep.OutputArguments)
                {
                    required = (callOptions & OpcCallMethodOptions.VerifyOutputArguments) == OpcCallMethodOptions.VerifyOutputArguments;
                }
                else if ((status & VerificationStep.Result) == VerificationStep.Result)
                {
                    required = (callOptions & OpcCallMethodOptions.VerifyResult) == OpcCallMethodOptions.VerifyResult;
                }

                // Because verification is remembered only with VerifyCached, a step without that
                // option stays pending on every call and is checked again each time.
                return required && !this.IsStepVerified(status);
            }

            /// <summary>
            /// Determines whether the specified step is already verified.
            /// </summary>
            /// <param name="status">The step.</param>
            /// <returns>
            ///   <c>true</c> if the step is verified; otherwise, <c>false</c>.
            /// </returns>
            public bool IsStepVerified(VerificationStep status)
            {
                // All bits of the given value must be set. For example, with verifiedSteps =
                // Existence | InputArguments (3), asking for InputArguments (2) gives 3 & 2 == 2,
                // which is true. Asking for Result (8) gives 0, which is false.
                return (verifiedSteps & status) == status;
            }

            /// <summary>
            /// Records the step only when VerifyCached is set. Without it the call has no effect,
            /// so the same VerifiedMethod reports the step as pending again on the next check.
            /// </summary>
            public void MarkStepVerified(VerificationStep status)
            {
                if ((callOptions & OpcCallMethodOptions.VerifyCached) == OpcCallMethodOptions.VerifyCached)
                {
                    // OR-ing keeps steps verified earlier. Nothing in this class clears a bit, so
                    // a step once verified stays verified for the lifetime of the instance.
                    verifiedSteps |= status;
                }
            }
        }

        /// <summary>
        /// Static and shared by all callers in the process. The outer key is only the file node id,
        /// so different clients that use the same node id share one entry per method name. The
        /// inner dictionary is guarded by methodCacheLock, just like the outer one.
        /// </summary>
        private static Dictionary<OpcNodeId, Dictionary<string, VerifiedMethod>> methodCache = new Dictionary<OpcNodeId, Dictionary<string, VerifiedMethod>>();
        /// <summary>
        /// Guards methodCache and every inner dictionary it holds. Reads and writes on them must
        /// both take this lock.
        /// </summary>
        private static object methodCacheLock = new object();
        /// <summary>
        /// Browse results keyed by node id alone. This file only adds entries and never removes
        /// them, so a node browsed once is reused for later calls with any client.
        /// </summary>
        private static Dictionary<OpcNodeId, OpcNodeInfo> nodeCache = new Dictionary<OpcNodeId, OpcNodeInfo>();
        /// <summary>
        /// A separate lock from methodCacheLock, so a slow browse does not hold the method cache.
        /// GetMethod never holds both locks at once.
        /// </summary>
        private static object nodeCacheLock = new object();

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        [CLSCompliant(false)]
        public static void Close(OpcFileNodeContext context, uint fileHandle)
        {
            // VerifyAllOnce is the default for every overload without options. Its exact bits are
            // defined by OpcCallMethodOptions.
            Close(context, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        [CLSCompliant(false)]
        public static void Close(OpcFileNodeContext context, uint fileHandle, OpcCallMethodOptions options)
        {
            // The third argument is passed as false here and in every other guard in this class;
            // its meaning is defined by Guard.
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Verify the available, arguments and result of the FileTransfer's Close method.
            var mi = GetMethodClose(context, options, true);
            // Invoke the Close method on the server and verifiy the result according the given options.
            context.Client.CallMethod(context.NodeId, mi.GetMethodId(), new object[] { fileHandle });

            // Close has no output value to inspect. The Result step counts as verified once
            // CallMethod returns without throwing.
            if (mi.IsStepPending(VerificationStep.Result))
            {
                mi.MarkStepVerified(VerificationStep.Result);
            }
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        [CLSCompliant(false)]
        public static void Close(OpcClient client, OpcNodeId fileNodeId, uint fileHandle)
        {
            Close(client, fileNodeId, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        [CLSCompliant(false)]
        public static void Close(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, OpcCallMethodOptions options)
        {
            Close(new OpcFileNodeContext(client, fileNodeId), fileHandle, options);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcFileNodeContext context, uint fileHandle)
        {
            return GetPosition(context, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient" /> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcFileNodeContext context, uint fileHandle, OpcCallMethodOptions options)
        {
            // Returned when the output is empty or of another type, and the Result step is not
            // pending, for example after it was verified and cached. In that case 0 is returned
            // instead of an exception.
            ulong position = 0x0000000000000000ul;

            // Must come before GetMethodGetPosition, which reads context.NodeId and
            // context.Client.
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Verify the available, arguments and result of the FileTransfer's GetPosition method.
            var mi = GetMethodGetPosition(context, options, true);
            // Invoke the GetPosition method on the server and verifiy the result according the given options.
            var output = context.Client.CallMethod(context.NodeId, mi.GetMethodId(), new object[] { fileHandle });

            // The output is checked only while the Result step is pending. With caching, only the
            // first successful call pays for the type checks.
            if (mi.IsStepPending(VerificationStep.Result))
            {
                // The empty check must come first, because output[0] on an empty array would throw
                // IndexOutOfRangeException instead of the NotSupportedException.
                if (output.Length == 0)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileGetPositionResultMissing());
                }
                else if (!(output[0] is ulong))
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileGetPositionResultWrongType());
                }

                mi.MarkStepVerified(VerificationStep.Result);
            }

            // Guarded again because the checks above may have been skipped. The pattern match
            // requires a boxed ulong exactly; another integer type yields the default 0.
            if (output.Length != 0 && output[0] is ulong result)
            {
                position = result;
            }

            return position;
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle)
        {
            return GetPosition(client, fileNodeId, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        [CLSCompliant(false)]
        public static ulong GetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, OpcCallMethodOptions options)
        {
            return GetPosition(new OpcFileNodeContext(client, fileNodeId), fileHandle, options);
        }

        /// <summary>
        /// Determines whether the given node belongs to a file node using the given context.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <returns>
        /// <c>true</c> if the given node belongs to a file node; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFileNode(OpcFileNodeContext context)
        {
            // Only the context is guarded. A null client or node id inside it is handled as
            // Guard.ThrowIfNullDeep defines for the context.
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Uses the same default options as the calls themselves, so checks cached here are
            // reused by later Open, Read or Write calls on the same node, and the other way round.
            var options = OpcCallMethodOptions.VerifyAllOnce;
            // With required false the GetMethod* helpers never throw for a missing method or a
            // mismatching signature. They only leave the step unverified, and MatchesSteps turns
            // that into false.
            var required = false;

            // Verify the available, arguments and result of FileTransferType's Open method.
            if (!GetMethodOpen(context, options, required).MatchesSteps(new[] { VerificationStep.Result }))
            {
                return false;
            }

            // Verify the available, arguments and result of FileTransferType's Close method.
            if (!GetMethodClose(context, options, required).MatchesSteps(new[] { VerificationStep.Result }))
            {
                return false;
            }

            // Verify the available, arguments and result of FileTransferType's GetPosition method.
            if (!GetMethodGetPosition(context, options, required).MatchesSteps(new[] { VerificationStep.Result }))
            {
                return false;
            }

            // Verify the available, arguments and result of FileTransferType's SetPosition method.
            if (!GetMethodSetPosition(context, options, required).MatchesSteps(new[] { VerificationStep.Result }))
            {
                return false;
            }

            // Verify the available, arguments and result of FileTransferType's Read method.
            if (!GetMethodRead(context, options, required).MatchesSteps(new[] { VerificationStep.Result }))
            {
                return false;
            }

            // Verify the available, arguments and result of FileTransferType's Write method.
            if (!GetMethodWrite(context, options, required).MatchesSteps(new[] { VerificationStep.Result }))
            {
                return false;
            }

            // Reached only when all six file transfer methods exist and their required argument
            // steps verified.
            return true;
        }

        /// <summary>
        /// Determines whether the given node belongs to a file node using the given context.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <returns>
        /// <c>true</c> if the given node belongs to a file node; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFileNode(OpcClient client, OpcNodeId fileNodeId)
        {
            return IsFileNode(new OpcFileNodeContext(client, fileNodeId));
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient" /> call.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcFileNodeContext context, OpcFileMode mode)
        {
            return Open(context, mode, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcFileNodeContext context, OpcFileMode mode, OpcCallMethodOptions options)
        {
            // Returned when the Result step was not pending and the output was empty or not a
            // uint.
            uint fileHandle = 0x00000000;

            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Verify the available, arguments and result of the FileTransfer's Open method.
            var mi = GetMethodOpen(context, options, true);
            // Invoke the Open method on the server and verifiy the result according the given options.
            var output = context.Client.CallMethod(context.NodeId, mi.GetMethodId(), new object[] { (byte)mode });

            // Same pattern as GetPosition: the result type is checked only while the step is
            // pending, and the step is marked only after both checks pass.
            if (mi.IsStepPending(VerificationStep.Result))
            {
                if (output.Length == 0)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileOpenResultMissing());
                }
                else if (!(output[0] is uint))
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileOpenResultWrongType());
                }

                mi.MarkStepVerified(VerificationStep.Result);
            }

            // Requires a boxed uint; any other type leaves the handle at 0.
            if (output.Length != 0 && output[0] is uint result)
            {
                fileHandle = result;
            }

            return fileHandle;
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
        {
            return Open(client, fileNodeId, mode, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        [CLSCompliant(false)]
        public static uint Open(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode, OpcCallMethodOptions options)
        {
            return Open(new OpcFileNodeContext(client, fileNodeId), mode, options);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient" /> call.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        [CLSCompliant(false)]
        public static byte[] Read(OpcFileNodeContext context, uint fileHandle, int length)
        {
            return Read(context, fileHandle, length, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient" /> call.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        [CLSCompliant(false)]
        public static byte[] Read(OpcFileNodeContext context, uint fileHandle, int length, OpcCallMethodOptions options)
        {
            // An empty array rather than null, so callers always get an array, even when the
            // checks are skipped and the output is missing or of another type.
            var data = Array.Empty<byte>();
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Verify the available, arguments and result of the FileTransfer's Read method.
            var mi = GetMethodRead(context, options, true);
            // Invoke the Read method on the server and verifiy the result according the given options.
            var output = context.Client.CallMethod(context.NodeId, mi.GetMethodId(), new object[] { fileHandle, length });

            if (mi.IsStepPending(VerificationStep.Result))
            {
                if (output.Length == 0)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileReadResultMissing());
                }
                else if (!(output[0] is ByteString))
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileReadResultWrongType());
                }

                mi.MarkStepVerified(VerificationStep.Result);
            }

            // Requires the output to be a ByteString, the type checked in GetMethodRead's output
            // step.
            if (output.Length != 0 && output[0] is ByteString result)
            {
                // Converts through ByteString's explicit operator to byte[]; how that treats an
                // empty or null ByteString is defined by ByteString.
                data = (byte[])result;
            }

            return data;
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        [CLSCompliant(false)]
        public static byte[] Read(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, int length)
        {
            return Read(client, fileNodeId, fileHandle, length, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        [CLSCompliant(false)]
        public static byte[] Read(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, int length, OpcCallMethodOptions options)
        {
            return Read(new OpcFileNodeContext(client, fileNodeId), fileHandle, length, options);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        [CLSCompliant(false)]
        public static void SetPosition(OpcFileNodeContext context, uint fileHandle, ulong position)
        {
            SetPosition(context, fileHandle, position, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        [CLSCompliant(false)]
        public static void SetPosition(OpcFileNodeContext context, uint fileHandle, ulong position, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Verify the available, arguments and result of the FileTransfer's SetPosition method.
            var mi = GetMethodSetPosition(context, options, true);
            // Invoke the SetPosition method on the server and verifiy the result according the given options.
            context.Client.CallMethod(context.NodeId, mi.GetMethodId(), new object[] { fileHandle, position });

            // SetPosition returns no value, so a call that does not throw is taken as a verified
            // result.
            if (mi.IsStepPending(VerificationStep.Result))
            {
                mi.MarkStepVerified(VerificationStep.Result);
            }
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        [CLSCompliant(false)]
        public static void SetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, ulong position)
        {
            SetPosition(client, fileNodeId, fileHandle, position, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        [CLSCompliant(false)]
        public static void SetPosition(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, ulong position, OpcCallMethodOptions options)
        {
            SetPosition(new OpcFileNodeContext(client, fileNodeId), fileHandle, position, options);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        [CLSCompliant(false)]
        public static void Write(OpcFileNodeContext context, uint fileHandle, byte[] data)
        {
            Write(context, fileHandle, data, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        [CLSCompliant(false)]
        public static void Write(OpcFileNodeContext context, uint fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // Verify the available, arguments and result of the FileTransfer's Write method.
            var mi = GetMethodWrite(context, options, true);
            // Invoke the Write method on the server and verifiy the result according the given options.
            context.Client.CallMethod(context.NodeId, mi.GetMethodId(), new object[] { fileHandle, new ByteString(data) });

            // Write returns no value, so a call that does not throw is taken as a verified result.
            if (mi.IsStepPending(VerificationStep.Result))
            {
                mi.MarkStepVerified(VerificationStep.Result);
            }
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        [CLSCompliant(false)]
        public static void Write(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, byte[] data)
        {
            Write(client, fileNodeId, fileHandle, data, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        [CLSCompliant(false)]
        public static void Write(OpcClient client, OpcNodeId fileNodeId, uint fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            Write(new OpcFileNodeContext(client, fileNodeId), fileHandle, data, options);
        }

        /// <summary>
        /// Browses the file node once per node id and serves later calls from nodeCache. A failed
        /// browse throws and stores nothing, so the next call browses again.
        /// </summary>
        internal static OpcNodeInfo GetNodeInfo(OpcFileNodeContext context)
        {
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            OpcNodeInfo node = null;
            OpcNodeId nodeId = context.NodeId;

            // The lock is held across BrowseNode, so concurrent first calls for the same node
            // browse only once. They also block callers asking for any other node until the browse
            // finishes.
            lock (nodeCacheLock)
            {
                // The cache key is the node id alone; the client in the context is used only on a
                // miss.
                if (nodeCache.ContainsKey(nodeId))
                {
                    node = nodeCache[nodeId];
                }
                else
                {
                    node = context.Client.BrowseNode(nodeId);

                    // A null browse result is turned into InvalidOperationException and is never
                    // cached.
                    if (node == null)
                    {
                        throw new InvalidOperationException(ErrorMessages.BrowseNodeFail());
                    }

                    nodeCache.Add(nodeId, node);
                }
            }

            return node;
        }

        /// <summary>
        /// Looks up Close and checks it as far as the options require. With required true, a
        /// missing method or a wrong signature throws NotSupportedException. With required false,
        /// the failing step just stays unverified. Steps already verified are skipped, so with
        /// caching each check runs once per node.
        /// </summary>
        private static VerifiedMethod GetMethodClose(OpcFileNodeContext context, OpcCallMethodOptions options, bool required)
        {
            // Always returns an instance; a missing method comes back with HasMethod() false.
            var mi = GetMethod(context, "Close", options);
            // Verify the availability of the method.
            if (mi.IsStepPending(VerificationStep.Existence))
            {
                if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.Existence);
                }
                else if (required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileCloseNotFound());
                }
            }

            // Only the first input argument is inspected: it must be the UInt32 file handle. Extra
            // arguments are not checked.
            if (mi.IsStepPending(VerificationStep.InputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileCloseNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetInputArguments();

                    // A null DataType makes the null-conditional produce null, which differs from
                    // UInt32, so a missing type counts as a mismatch. The length check comes first
                    // so that index 0 exists.
                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropFileHandleMissing());
                        }
                    }
                    else
                    {
                        mi.MarkStepVerified(VerificationStep.InputArguments);
                    }
                }
            }

            // Close has no output argument to check, so the step is marked as soon as the method
            // exists.
            if (mi.IsStepPending(VerificationStep.OutputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileCloseNotFound());
                }
                else if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.OutputArguments);
                }
            }

            return mi;
        }

        /// <summary>
        /// Same pattern as GetMethodClose. The input must start with the UInt32 handle, and the
        /// first output argument must be UInt64, the type GetPosition later expects in the output.
        /// </summary>
        private static VerifiedMethod GetMethodGetPosition(OpcFileNodeContext context, OpcCallMethodOptions options, bool required)
        {
            var mi = GetMethod(context, "GetPosition", options);
            // Verify the availability of the method.
            if (mi.IsStepPending(VerificationStep.Existence))
            {
                if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.Existence);
                }
                else if (required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileGetNotFound());
                }
            }

            if (mi.IsStepPending(VerificationStep.InputArguments))
            {
                // The thrown message names the method as missing, even when only this step is
                // pending because Existence was not required.
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileGetNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetInputArguments();

                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropFileHandleMissing());
                        }
                    }
                    else
                    {
                        mi.MarkStepVerified(VerificationStep.InputArguments);
                    }
                }
            }

            // Output arguments come from the method node's declared OutputArguments, not from a
            // call. So this check can pass before the method is ever invoked.
            if (mi.IsStepPending(VerificationStep.OutputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileGetNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetOutputArguments();

                    // A UInt64 output here matches the ulong pattern used in GetPosition when
                    // reading the result.
                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt64)
                    {
                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodFileGetPositionOutputMismatch());
                        }
                    }
                    else
                    {
                        mi.MarkStepVerified(VerificationStep.OutputArguments);
                    }
                }
            }

            return mi;
        }

        /// <summary>
        /// Returns the cached VerifiedMethod for the node and name when caching is on and the
        /// cached entry was itself created with VerifyCached. Otherwise it browses the node again
        /// and creates a new entry, which then replaces the cached one. The result is never null.
        /// </summary>
        private static VerifiedMethod GetMethod(OpcFileNodeContext context, string methodName, OpcCallMethodOptions options)
        {
            VerifiedMethod mi = null;
            Dictionary<string, VerifiedMethod> mis = null;
            // Read from the caller's options. A hit is also discarded when the stored entry was
            // made without VerifyCached.
            var bypassCache = (options & OpcCallMethodOptions.VerifyCached) != OpcCallMethodOptions.VerifyCached;

            // The first lock only reads the cache or creates the per-node dictionary. The browse
            // happens outside it, so method lookups for other nodes are not blocked by
            // GetNodeInfo.
            lock (methodCacheLock)
            {
                if (methodCache.ContainsKey(context.NodeId))
                {
                    mis = methodCache[context.NodeId];

                    if (!bypassCache && mis.ContainsKey(methodName))
                    {
                        mi = mis[methodName];
                        // Decided by the stored entry's own options. So an entry first created
                        // without VerifyCached is never reused, even by a caller that asks for
                        // caching.
                        bypassCache = mi.IsCacheBypassed();

                        if (bypassCache)
                        {
                            mi = null;
                        }
                    }
                }
                else
                {
                    // Created once per node id, so the second lock below can always write into mis
                    // without a null check.
                    mis = new Dictionary<string, VerifiedMethod>();
                    methodCache.Add(context.NodeId, mis);
                }
            }

            if (mi == null)
            {
                // GetNodeInfo throws when the browse fails, so this method then propagates
                // InvalidOperationException without touching the cache again.
                var node = GetNodeInfo(context);

                if (node != null)
                {
                    // A child that is missing, or that is not a method node, gives null.
                    // VerifiedMethod then reports it through HasMethod() false rather than by
                    // throwing.
                    var method = node.Child(methodName) as OpcMethodNodeInfo;

                    if (node != null)
                    {
                        mi = new VerifiedMethod(method, options);
                    }
                }
            }

            // Stores the instance that is being returned, so steps marked on it by the caller are
            // later found by calls that hit the cache. A fresh instance replaces any earlier one,
            // dropping that one's verified steps.
            lock (methodCacheLock)
            {
                if (mi == null)
                {
                    mis.Remove(methodName);
                }
                else if (mis.ContainsKey(methodName))
                {
                    mis[methodName] = mi;
                }
                else
                {
                    mis.Add(methodName, mi);
                }
            }

            // Keeps the contract that callers always get an instance. The placeholder is not
            // cached.
            if (mi == null)
            {
                mi = new VerifiedMethod(null, options);
            }

            return mi;
        }

        /// <summary>
        /// The input must start with a Byte (the mode), and the first output argument must be
        /// UInt32 (the handle). These are the types that Open sends and then reads back.
        /// </summary>
        private static VerifiedMethod GetMethodOpen(OpcFileNodeContext context, OpcCallMethodOptions options, bool required)
        {
            var mi = GetMethod(context, "Open", options);
            // Verify the availability of the method.
            if (mi.IsStepPending(VerificationStep.Existence))
            {
                if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.Existence);
                }
                else if (required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileOpenNotFound());
                }
            }

            if (mi.IsStepPending(VerificationStep.InputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileOpenNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetInputArguments();

                    // Only the first input argument is inspected; extra arguments are not checked.
                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.Byte)
                    {
                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodFileOpenInputMismatch());
                        }
                    }
                    else
                    {
                        mi.MarkStepVerified(VerificationStep.InputArguments);
                    }
                }
            }

            if (mi.IsStepPending(VerificationStep.OutputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileOpenNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetOutputArguments();

                    // A UInt32 output here matches the uint pattern used in Open when reading the
                    // handle.
                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodFileOpenOutputMismatch());
                        }
                    }
                    else
                    {
                        mi.MarkStepVerified(VerificationStep.OutputArguments);
                    }
                }
            }

            return mi;
        }

        /// <summary>
        /// The input must be the UInt32 handle followed by the Int32 length, and the first output
        /// argument must be a ByteString.
        /// </summary>
        private static VerifiedMethod GetMethodRead(OpcFileNodeContext context, OpcCallMethodOptions options, bool required)
        {
            var mi = GetMethod(context, "Read", options);
            // Verify the availability of the method.
            if (mi.IsStepPending(VerificationStep.Existence))
            {
                if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.Existence);
                }
                else if (required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileReadNotFound());
                }
            }

            if (mi.IsStepPending(VerificationStep.InputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileReadNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetInputArguments();
                    // Both argument checks run even after the first one fails, so with required
                    // false the step is marked only when both match.
                    var valid = true;

                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        valid = false;

                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropFileHandleMissing());
                        }
                    }

                    // Checks for at least two arguments before reading index 1, so a one-argument
                    // signature fails here rather than throwing IndexOutOfRangeException.
                    if (value.Length < 2 || value[1].DataType?.UnderlyingType != OpcDataType.Int32)
                    {
                        valid = false;

                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropLengthMissing());
                        }
                    }

                    if (valid)
                    {
                        mi.MarkStepVerified(VerificationStep.InputArguments);
                    }
                }
            }

            if (mi.IsStepPending(VerificationStep.OutputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileReadNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetOutputArguments();

                    // A ByteString output here matches the ByteString pattern used in Read.
                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.ByteString)
                    {
                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodFileReadOutputMismatch());
                        }
                    }
                    else
                    {
                        mi.MarkStepVerified(VerificationStep.OutputArguments);
                    }
                }
            }

            return mi;
        }

        /// <summary>
        /// Same pattern as GetMethodRead, with a UInt64 position as the second input argument.
        /// SetPosition has no output argument, so that step needs only the method to exist.
        /// </summary>
        private static VerifiedMethod GetMethodSetPosition(OpcFileNodeContext context, OpcCallMethodOptions options, bool required)
        {
            var mi = GetMethod(context, "SetPosition", options);
            // Verify the availability of the method.
            if (mi.IsStepPending(VerificationStep.Existence))
            {
                if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.Existence);
                }
                else if (required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileSetNotFound());
                }
            }

            if (mi.IsStepPending(VerificationStep.InputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileSetNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetInputArguments();
                    var valid = true;

                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        valid = false;

                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropFileHandleMissing());
                        }
                    }

                    if (value.Length < 2 || value[1].DataType?.UnderlyingType != OpcDataType.UInt64)
                    {
                        valid = false;

                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropPositionMissing());
                        }
                    }

                    if (valid)
                    {
                        mi.MarkStepVerified(VerificationStep.InputArguments);
                    }
                }
            }

            if (mi.IsStepPending(VerificationStep.OutputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileSetNotFound());
                }
                else if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.OutputArguments);
                }
            }

            return mi;
        }

        /// <summary>
        /// The input must be the UInt32 handle followed by a ByteString with the data. Write has no
        /// output argument, so that step needs only the method to exist.
        /// </summary>
        private static VerifiedMethod GetMethodWrite(OpcFileNodeContext context, OpcCallMethodOptions options, bool required)
        {
            var mi = GetMethod(context, "Write", options);
            // Verify the availability of the method.
            if (mi.IsStepPending(VerificationStep.Existence))
            {
                if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.Existence);
                }
                else if (required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileWriteNotFound());
                }
            }

            if (mi.IsStepPending(VerificationStep.InputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileWriteNotFound());
                }
                else if (mi.HasMethod())
                {
                    var value = mi.GetMethodNode().GetInputArguments();
                    // Both checks run before deciding, so with required false the step is marked
                    // only when both arguments match.
                    var valid = true;

                    if (value.Length == 0 || value[0].DataType?.UnderlyingType != OpcDataType.UInt32)
                    {
                        valid = false;

                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropFileHandleMissing());
                        }
                    }

                    if (value.Length < 2 || value[1].DataType?.UnderlyingType != OpcDataType.ByteString)
                    {
                        valid = false;

                        if (required)
                        {
                            throw new NotSupportedException(ErrorMessages.MethodPropDataMissing());
                        }
                    }

                    if (valid)
                    {
                        mi.MarkStepVerified(VerificationStep.InputArguments);
                    }
                }
            }

            // The output step is marked once the method exists, because no output argument is
            // expected.
            if (mi.IsStepPending(VerificationStep.OutputArguments))
            {
                if (!mi.HasMethod() && required)
                {
                    throw new NotSupportedException(ErrorMessages.MethodFileWriteNotFound());
                }
                else if (mi.HasMethod())
                {
                    mi.MarkStepVerified(VerificationStep.OutputArguments);
                }
            }

            return mi;
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="fileHandle">The handle of the file to close.</param>
        public static void SecureClose(SafeOpcFileHandle fileHandle)
        {
            SecureClose(fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="fileHandle">The handle of the file to close.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureClose(SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            // Both the handle's context and its value come from the SafeOpcFileHandle itself, so
            // this overload needs no separate node id.
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            Close(fileHandle.Context, fileHandle.GetHandleValue(), options);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        public static void SecureClose(OpcFileNodeContext context, SafeOpcFileHandle fileHandle)
        {
            SecureClose(context, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureClose(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // Uses the given context rather than fileHandle.Context. Only the handle value is
            // taken from the SafeOpcFileHandle, so the call goes to the node named by the given
            // context.
            Close(context, fileHandle.GetHandleValue(), options);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        public static void SecureClose(OpcClient client, OpcNodeId nodeId, SafeOpcFileHandle fileHandle)
        {
            SecureClose(client, nodeId, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Closes a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to close.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureClose(OpcClient client, OpcNodeId nodeId, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            // Builds a new context for the given client and node and passes the handle only for
            // its value.
            SecureClose(new OpcFileNodeContext(client, nodeId), fileHandle, options);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        public static long SecureGetPosition(SafeOpcFileHandle fileHandle)
        {
            return SecureGetPosition(fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        public static long SecureGetPosition(SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // Converts the ulong position to long with an unchecked cast. Values up to
            // long.MaxValue are unchanged, and 9223372036854775808 (2^63) becomes long.MinValue.
            return (long)GetPosition(fileHandle.Context, fileHandle.GetHandleValue(), options);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        public static long SecureGetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle)
        {
            return SecureGetPosition(context, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        public static long SecureGetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // The same unchecked ulong-to-long conversion, with the given context in place of the
            // handle's.
            return (long)GetPosition(context, fileHandle.GetHandleValue(), options);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        public static long SecureGetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle)
        {
            return SecureGetPosition(client, fileNodeId, fileHandle, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Gets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The current position of the file handle pointer.
        /// </returns>
        public static long SecureGetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, OpcCallMethodOptions options)
        {
            return SecureGetPosition(new OpcFileNodeContext(client, fileNodeId), fileHandle, options);
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcFileNodeContext context, OpcFileMode mode)
        {
            return SecureOpen(context, mode, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcFileNodeContext context, OpcFileMode mode, OpcCallMethodOptions options)
        {
            // Open runs first and may throw; the SafeOpcFileHandle is created only from a returned
            // handle value, tied to the same context.
            return new SafeOpcFileHandle(context, Open(context, mode, options));
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
        {
            return SecureOpen(client, fileNodeId, mode, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Opens a file on the server.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="mode">The mode to open the file.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The handle of the file.
        /// </returns>
        public static SafeOpcFileHandle SecureOpen(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode, OpcCallMethodOptions options)
        {
            return SecureOpen(new OpcFileNodeContext(client, fileNodeId), mode, options);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        public static byte[] SecureRead(SafeOpcFileHandle fileHandle, int length)
        {
            return SecureRead(fileHandle, length, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        public static byte[] SecureRead(SafeOpcFileHandle fileHandle, int length, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // Reads through the handle's own context, so this overload needs no separate node id.
            return Read(fileHandle.Context, fileHandle.GetHandleValue(), length, options);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        public static byte[] SecureRead(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, int length)
        {
            return SecureRead(context, fileHandle, length, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        public static byte[] SecureRead(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, int length, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // Uses the given context; only the handle value comes from the SafeOpcFileHandle.
            return Read(context, fileHandle.GetHandleValue(), length, options);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        public static byte[] SecureRead(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, int length)
        {
            return SecureRead(client, fileNodeId, fileHandle, length, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Reads an array of byte data from the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient" /> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId" /> of the <see cref="OpcNodeClass.Object" /> on the server.</param>
        /// <param name="fileHandle">The handle of the file to read.</param>
        /// <param name="length">The length of data to read.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions" /> for the method call.</param>
        /// <returns>
        /// The array of byte data to read.
        /// </returns>
        public static byte[] SecureRead(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, int length, OpcCallMethodOptions options)
        {
            return SecureRead(new OpcFileNodeContext(client, fileNodeId), fileHandle, length, options);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        public static void SecureSetPosition(SafeOpcFileHandle fileHandle, long position)
        {
            SecureSetPosition(fileHandle, position, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureSetPosition(SafeOpcFileHandle fileHandle, long position, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // The long position is converted to ulong with an unchecked cast. Non-negative values
            // are unchanged, and -1 becomes 18446744073709551615.
            SetPosition(fileHandle.Context, fileHandle.GetHandleValue(), (ulong)position, options);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        public static void SecureSetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, long position)
        {
            SecureSetPosition(context, fileHandle, position, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureSetPosition(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, long position, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // The same conversion as above, sent through the given context rather than the
            // handle's.
            SetPosition(context, fileHandle.GetHandleValue(), (ulong)position, options);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        public static void SecureSetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, long position)
        {
            SecureSetPosition(client, fileNodeId, fileHandle, position, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Sets the position of the file handle pointer.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file.</param>
        /// <param name="position">The position of the file handle pointer.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureSetPosition(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, long position, OpcCallMethodOptions options)
        {
            SecureSetPosition(new OpcFileNodeContext(client, fileNodeId), fileHandle, position, options);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        public static void SecureWrite(SafeOpcFileHandle fileHandle, byte[] data)
        {
            SecureWrite(fileHandle, data, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureWrite(SafeOpcFileHandle fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // Writes through the handle's own context; a null data array goes straight into the
            // ByteString constructor.
            Write(fileHandle.Context, fileHandle.GetHandleValue(), data, options);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        public static void SecureWrite(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, byte[] data)
        {
            SecureWrite(context, fileHandle, data, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="context">The client context for the <see cref="OpcClient"/> call.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureWrite(OpcFileNodeContext context, SafeOpcFileHandle fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            Guard.ThrowIfNullDeep(fileHandle, nameof(fileHandle), false);
            // Uses the given context; only the handle value comes from the SafeOpcFileHandle.
            Write(context, fileHandle.GetHandleValue(), data, options);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        public static void SecureWrite(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, byte[] data)
        {
            SecureWrite(client, fileNodeId, fileHandle, data, OpcCallMethodOptions.VerifyAllOnce);
        }

        /// <summary>
        /// Writes an array of byte data to the file at the current position of the file handle.
        /// </summary>
        /// <param name="client">The <see cref="OpcClient"/> to invoke the method call.</param>
        /// <param name="fileNodeId">The <see cref="OpcNodeId"/> of the <see cref="OpcNodeClass.Object"/> on the server.</param>
        /// <param name="fileHandle">The handle of the file to write.</param>
        /// <param name="data">The array of byte data to write.</param>
        /// <param name="options">The <see cref="OpcCallMethodOptions"/> for the method call.</param>
        public static void SecureWrite(OpcClient client, OpcNodeId fileNodeId, SafeOpcFileHandle fileHandle, byte[] data, OpcCallMethodOptions options)
        {
            SecureWrite(new OpcFileNodeContext(client, fileNodeId), fileHandle, data, options);
        }

    }

}
