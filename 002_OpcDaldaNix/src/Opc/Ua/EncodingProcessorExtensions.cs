using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Opc.Ua
{
    /// <summary>
    /// Provides extensions methods for working with encoders and decoders.
    /// </summary>
    internal static class EncodingProcessorExtensions
    {
        #region Static Constructor
        /// <summary>
        /// Initializes the static resources.
        /// </summary>
        static EncodingProcessorExtensions()
        {
            traceIdGenerator = new ObjectIDGenerator();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Indicates whether a stack trace should be generated while encoding or
        /// decoding.
        /// </summary>
        /// <value>
        /// <c>true</c> if a stack trace should be generated; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Enabling stack trace generation is expensive and should only be enabled
        /// when debugging problems.
        /// </remarks>
        public static bool GenerateStackTrace { get; set; }

        /// <summary>
        /// Hook being invoked to notify of a failure.
        /// </summary>
        public static Action<(IEncodingProcessor processor, EncodingType encoding, string fieldName, System.Type fieldType, object data, NodeId typeId, ExpandedNodeId typeIdAbsolute, (System.Type type, object instance, string message, Exception exception) composition)> Failed
        {
            // Only one handler is held, and it may be null. It runs synchronously on the thread
            // that reports the failure.
            get;
            set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Makes a seekable copy of the underlying stream.
        /// </summary>
        /// <param name="processor">The processor.</param>
        /// <returns>The seekable MemoryStream copy.</returns>
        /// <remarks>
        /// If the processor is neither a binary decoder nor a binary encoder, or if
        /// the underlying stream is not seekable, <c>null</c> is returned.
        /// </remarks>
        public static MemoryStream CopyStream(this IEncodingProcessor processor)
        {
            //Attempt to locate stream
            Stream stream = null;
            if (processor is BinaryDecoder decoder)
            {
                stream = decoder.Stream;
            }
            else if (processor is BinaryEncoder encoder)
            {
                stream = encoder.Stream;
            }   // Anything is null, the operation is not allowed

            if (stream != null && stream.CanSeek)
            {
                //Store current position and then seek to the beginning of the stream 
                var offset = stream.Position;
                // The copy always starts from byte 0 so offsets in the copy match those in the
                // original.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                // Set up the copy with a 1-to-1 storage allocation against the properlty
                // set decoding limit, considering the original allocated size as optimal. 
                var buffer = new byte[processor.Context.MaxByteStringLength];
                // The stream length is clamped before the cast because MemoryStream capacity is an
                // int and a longer stream would overflow.
                var ms = new MemoryStream((int)Math.Min(int.MaxValue, stream.Length));

                // Read the stream in 1-to-1 chunks and copy it to the buffer stream.
                var read = stream.Read(buffer, 0, buffer.Length);
                while (read > 0)
                {
                    ms.Write(buffer, 0, read);
                    read = stream.Read(buffer, 0, buffer.Length);
                }

                // Seek the original stream back before returning the copy.
                stream.Seek(offset, System.IO.SeekOrigin.Begin);
                // Both streams end at the original position. For example, a 100-byte stream read
                // up to 40 yields a 100-byte copy positioned at 40, and the source is back at 40.
                ms.Seek(offset, System.IO.SeekOrigin.Begin);
                return ms;
            }
            // A processor that is not a binary decoder or encoder, or a non-seekable stream, gives
            // null, so callers must handle it.
            return null;
        }
        /// <summary>
        /// Gets the stack frames for the current operation.
        /// </summary>
        /// <remarks>
        /// This method is only effective if stack traces are enabled.
        /// </remarks>
        public static IEnumerable<EncodingFrame> GetFrames(this IEncodingProcessor processor)
        {
            lock (tracesSyncRoot)
            {
                // The lock is taken when enumeration starts and held until it finishes or the
                // enumerator is disposed. GetId registers an unseen processor, so it yields
                // nothing on that first call.
                var id = traceIdGenerator.GetId(processor, out bool firstTime);
                if (!firstTime && traces.TryGetValue(id, out var stack))
                {
                    // Stack.ToArray lists the top first, so frames come innermost call first.
                    foreach (var frame in stack.ToArray())
                    {
                        yield return frame;
                    }
                }
            }
        }

        public static void ReportFailed(EncodingType encoding, Exception exception, string message = null)
        {
            // These static overloads have no processor, so hook handlers must accept a null
            // processor.
            Failed?.Invoke((null, encoding, default, default, default, default, default, (default, default, GetMessage(exception, message), exception)));
        }
        public static void ReportFailed(EncodingType encoding, string fieldName, System.Type fieldType, Exception exception, string message = null)
        {
            Failed?.Invoke((null, encoding, fieldName, fieldType, default, default, default, (default, default, GetMessage(exception, message), exception)));
        }

        public static void ReportFailed(
            EncodingType encoding,
            string fieldName = null,
            System.Type fieldType = null,
            object data = null,
            NodeId typeId = null,
            ExpandedNodeId typeIdAbsolute = null,

            System.Type type = null,
            object instance = null,
            string message = null,
            Exception exception = null)
        {
            Failed?.Invoke((null, encoding, fieldName, fieldType, data, typeId, typeIdAbsolute, (type, instance, GetMessage(exception, message), exception)));
        }
        /// <summary>
        /// Marks the processor as failed.
        /// </summary>
        public static void Fail(
            this IEncodingProcessor processor,
            string fieldName = null,
            System.Type fieldType = null,
            object data = null,
            NodeId typeId = null,
            ExpandedNodeId typeIdAbsolute = null,

            System.Type type = null,
            object instance = null,
            string message = null,
            Exception exception = null)
        {
            if (GenerateStackTrace)
            {
                lock (tracesSyncRoot)
                {
                    var id = traceIdGenerator.GetId(processor, out bool firstTime);

                    if (!firstTime && traces.TryGetValue(id, out var failStack) && failStack.Count > 0)
                    {
                        // Failure details go on the innermost open frame. This only happens after
                        // Enter has already seen this processor.
                        failStack.Peek().Composition = new EncodingFrame.Snap(
                            typeId,
                            typeIdAbsolute,
                            type,
                            data,
                            instance,
                            exception,
                            message);
                    }
                }
            }

            // The hook fires whether or not stack traces are enabled.
            Failed?.Invoke((processor,
                processor.EncodingType,
                fieldName,
                fieldType,
                data,
                typeId,
                typeIdAbsolute,
                (type, instance, GetMessage(exception, message), exception)));
        }
        /// <summary>
        /// Called when entering a method assigned to the processor and has it record the call.
        /// </summary>
        public static void Enter(this IEncodingProcessor processor, [CallerMemberName] string methodName = "")
        {
            if (GenerateStackTrace)
            {
                processor.Enter(null, methodName);
            }
        }

        /// <summary>
        /// Called when entering a method assigned to the processor and has it record the call and intent.
        /// </summary>
        public static void Enter(this IEncodingProcessor processor, string fieldName, [CallerMemberName] string methodName = "")
        {
            if (GenerateStackTrace)
            {
                processor.Enter(fieldName, null, methodName);
            }
        }

        /// <summary>
        /// Called when entering a method assigned to the processor and has it record the call and intent.
        /// </summary>
        public static void Enter<TFieldType>(this IEncodingProcessor processor, string fieldName, [CallerMemberName] string methodName = "")
        {
            if (GenerateStackTrace)
            {
                processor.Enter(fieldName, typeof(TFieldType), methodName);
            }
        }
        /// <summary>
        /// Called when entering a method assigned to the processor and has it record the call and intent.
        /// </summary>
        public static void Enter(this IEncodingProcessor processor, string fieldName, System.Type fieldType, [CallerMemberName] string methodName = "")
        {
            if (GenerateStackTrace)
            {
                lock (tracesSyncRoot)
                {
                    Stack<EncodingFrame> frames = null;

                    var id = traceIdGenerator.GetId(processor, out bool firstTime);

                    // A known processor may have no stack, because Exit drops empty stacks, so a
                    // new one is created then too.
                    if (firstTime || !traces.TryGetValue(id, out frames))
                    {
                        frames = new Stack<EncodingFrame>();
                        traces.Add(id, frames);
                    }
                    else
                    {
                        frames = traces[id];
                    }

                    // -1 is kept when the processor has no binary position to report.
                    int position = -1;

                    if (processor is BinaryDecoder decoder)
                    {
                        position = decoder.Position;
                    }

                    if (processor is BinaryEncoder encoder)
                    {
                        position = encoder.Position;
                    }


                    frames.Push(new EncodingFrame(methodName, position, fieldName, fieldType));
                }
            }
        }
        /// <summary>
        /// Called when exiting a method assigned to the processor and has it unwind the call stack.
        /// </summary>
        public static void Exit(this IEncodingProcessor processor)
        {
            if (GenerateStackTrace)
            {
                lock (tracesSyncRoot)
                {
                    var id = traceIdGenerator.GetId(processor, out bool firstTime);

                    if (!firstTime)
                    {
                        var frames = traces[id];
                        // Exit must pair with an earlier Enter on the same processor, or the stack
                        // is unwound out of step.
                        frames.Pop();

                        if (frames.Count == 0)
                        {
                            // Empty stacks are removed so finished processors leave no entries in
                            // the dictionary.
                            traces.Remove(id);
                            if (traces.Count == 0)
                            {
                                traceIdGenerator = new ObjectIDGenerator();
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region static Methods

        private static string GetMessage(Exception exception, string message)
        {
            // An explicit message always wins. Only for this status code with no message is the
            // fixed end-of-data text used. The result is null when both inputs are null.
            if (message == null && exception is ServiceResultException sre && sre.StatusCode == StatusCodes.BadEncodingLimitsExceeded)
            {
                message = "Unexpected end of data stream.";
            }
            return message ?? exception?.Message;
        }
        #endregion
        #region Private Fields
        private static ObjectIDGenerator traceIdGenerator;
        /// <summary>
        /// Stacks are keyed by the ID that traceIdGenerator gives each processor instance. This map
        /// and the generator are only touched under tracesSyncRoot.
        /// </summary>
        private static readonly Dictionary<long, Stack<EncodingFrame>> traces = new Dictionary<long, Stack<EncodingFrame>>();
        private static readonly object tracesSyncRoot = new object();
        #endregion
    }
}
