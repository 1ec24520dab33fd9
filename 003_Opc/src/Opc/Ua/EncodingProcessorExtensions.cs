/*
 * Keeps, for each encoder or decoder object, a stack of frames recording which method and field is
 * being processed and at what stream position, so that failures can be reported with context.
 * Enter pushes a frame and Exit pops it, and both do so only while GenerateStackTrace is true.
 * Fail attaches a snapshot of the failure to the top frame and then raises the Failed callback.
 * Processors are keyed by ids from an ObjectIDGenerator, and one lock guards the generator and the
 * map of stacks. CopyStream snapshots the stream of a binary encoder or decoder, and EncryptedData
 * is a plain holder for an algorithm name and bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    /// <summary>
    /// One entry on a processor's trace stack, built by Enter from the caller's method name, the
    /// field and the stream position at entry.
    /// </summary>
    internal class EncodingFrame
    {
        internal EncodingFrame(string methodName, long position, string fieldName, Type fieldType)
        {
            MethodName = methodName;
            Position = position;
            FieldName = fieldName;
            FieldType = fieldType;
        }

        public string FieldName { get; }

        public Type FieldType { get; }

        public string MethodName { get; }

        public long Position { get; }

        /// <summary>
        /// Set by Fail on the top frame. A later failure in the same frame replaces the earlier
        /// snapshot.
        /// </summary>
        public Snap Composition { get; set; }

        /// <summary>
        /// Immutable record of the arguments passed to Fail.
        /// </summary>
        public class Snap
        {
            public Snap(
                NodeId typeId = null,
                ExpandedNodeId typeIdAbsolute = null,
                Type type = null,
                object data = null,
                object instance = null,
                Exception exception = null,
                string message = null)
            {
                TypeId = typeId;
                TypeIdAbsolute = typeIdAbsolute;
                Type = type;
                Data = data;
                Instance = instance;
                Exception = exception;
                Message = message;
            }

            public NodeId TypeId { get; }

            public ExpandedNodeId TypeIdAbsolute { get; }

            public object Data { get; }

            public object Instance { get; }

            /// <summary>
            /// Type is not checked here, so a Snap that holds only a Type still counts as empty.
            /// </summary>
            public bool IsEmpty => TypeId == null && TypeIdAbsolute == null && Data == null && Instance == null && Exception == null && Message == null;
            public Exception Exception { get; }

            public string Message { get; }

            public Type Type { get; }
        }
    }

    internal static class EncodingProcessorExtensions
    {
        static EncodingProcessorExtensions()
        {
            traces = new Dictionary<long, Stack<EncodingFrame>>();
            tracesSyncRoot = new object();
            traceIdGenerator = new ObjectIDGenerator();
        }

        /// <summary>
        /// Gives each processor object a stable long id while tracing. It is replaced once no
        /// stacks remain, which drops the references it holds to processors it has already seen.
        /// </summary>
        private static ObjectIDGenerator traceIdGenerator;

        /// <summary>
        /// Maps a processor id to its frame stack. An entry is removed as soon as its stack becomes
        /// empty.
        /// </summary>
        private static Dictionary<long, Stack<EncodingFrame>> traces;

        private static object tracesSyncRoot;

        /// <summary>
        /// Enter and Exit only touch the stacks while this is true, so it should not change between
        /// a matching Enter and Exit.
        /// </summary>
        public static bool GenerateStackTrace { get; set; }

        /// <summary>
        /// Receives every failure report. The processor element is null when the report comes from
        /// ReportFailed rather than Fail.
        /// </summary>
        public static Action<(IEncodingProcessor processor, EncodingType encoding,
            string fieldName, Type fieldType, object data, NodeId typeId, ExpandedNodeId typeIdAbsolute,
            (Type type, object instance, string message, Exception exception)
            )> Failed { get; set; }

        /// <summary>
        /// Works only for BinaryDecoder or BinaryEncoder over a seekable stream, and returns null
        /// otherwise. The whole stream is copied from its start, and then both streams are
        /// positioned where the original stood, so the copy lines up with the failure point.
        /// </summary>
        public static MemoryStream CopyStream(this IEncodingProcessor processor)
        {
            Stream stream = null;
            if (processor is BinaryDecoder decoder)
            {
                stream = decoder.Stream;
            }
            else if (processor is BinaryEncoder encoder)
            {
                stream = encoder.Stream;
            }

            MemoryStream memoryStream = null;
            if (stream != null && stream.CanSeek)
            {
                var position = stream.Position;

                // copy.
                stream.Seek(0, SeekOrigin.Begin);
                // The chunk size is the context's byte string limit. If that limit is zero, the
                // first Read asks for zero bytes and returns zero, so the copy stays empty.
                var buffer = new byte[processor.Context.MaxByteStringLength];
                // MemoryStream capacity is an int, so a longer stream only caps the initial
                // capacity at Int32.MaxValue.
                memoryStream = new MemoryStream((int)Math.Min((long)Int32.MaxValue, stream.Length));
                int bytesRead = stream.Read(buffer, 0, buffer.Length);
                while (bytesRead > 0)
                {
                    memoryStream.Write(buffer, 0, bytesRead);
                    bytesRead = stream.Read(buffer, 0, buffer.Length);
                }

                stream.Seek(position, SeekOrigin.Begin);
                memoryStream.Seek(position, SeekOrigin.Begin);
            }

            return memoryStream;
        }

        /// <summary>
        /// Yields the frames innermost first, because Stack.ToArray lists them in pop order.
        /// Nothing is yielded for a processor the generator has not seen before.
        /// </summary>
        public static IEnumerable<EncodingFrame> GetFrames(this IEncodingProcessor processor)
        {
            lock (tracesSyncRoot)
            {
                long traceId = traceIdGenerator.GetId(processor, out bool firstTime);

                if (!firstTime && traces.TryGetValue(traceId, out var stack))
                {
                    var frames = stack.ToArray();

                    for (int i = 0; i < frames.Length; i++)
                    {
                        yield return frames[i];
                    }
                }
            }
        }

        /// <summary>
        /// Used where no processor is at hand, so only the encoding and the exception or message
        /// reach Failed.
        /// </summary>
        public static void ReportFailed(EncodingType encoding,
            Exception exception, string message = null)
        {
            Failed?.Invoke((null, encoding,
                null, null, null, null, null,
                (null, null, GetMessage(exception, message), exception)));
        }

        public static void ReportFailed(EncodingType encoding,
            string fieldName, Type fieldType, Exception exception, string message = null)
        {
            Failed?.Invoke((null, encoding,
                fieldName, fieldType, null, null, null,
                (null, null, GetMessage(exception, message), exception)));
        }

        public static void ReportFailed(EncodingType encoding,
            string fieldName = null,
            Type fieldType = null,
            object data = null,
            NodeId typeId = null,
            ExpandedNodeId typeIdAbsolute = null,
            Type type = null, object instance = null, string message = null, Exception exception = null)
        {
            Failed?.Invoke((null, encoding,
                fieldName, fieldType, data, typeId, typeIdAbsolute,
                (type, instance, GetMessage(exception, message), exception)));
        }

        /// <summary>
        /// The snapshot is recorded only when tracing is on and the processor has a non-empty
        /// stack. Failed is raised in every case.
        /// </summary>
        public static void Fail(this IEncodingProcessor processor,
            string fieldName = null,
            Type fieldType = null, object data = null,
            NodeId typeId = null, ExpandedNodeId typeIdAbsolute = null,
            Type type = null, object instance = null, string message = null, Exception exception = null)
        {
            if (GenerateStackTrace)
            {
                lock (tracesSyncRoot)
                {
                    long traceId = traceIdGenerator.GetId(processor, out bool firstTime);

                    if (!firstTime && traces.TryGetValue(traceId, out var failStack) && failStack.Count > 0)
                    {
                        failStack.Peek().Composition = new EncodingFrame.Snap(typeId, typeIdAbsolute, type, data, instance, exception, message);
                    }
                }
            }

            Failed?.Invoke((processor, processor.EncodingType,
                fieldName, fieldType, data, typeId, typeIdAbsolute,
                (type, instance, GetMessage(exception, message), exception)));
        }

        /// <summary>
        /// CallerMemberName fills methodName with the calling member, so call sites pass nothing.
        /// Each overload forwards to the four-argument form.
        /// </summary>
        public static void Enter(this IEncodingProcessor processor, [CallerMemberName]string methodName = "")
        {
            if (GenerateStackTrace)
            {
                Enter(processor, null, methodName);
            }
        }

        public static void Enter(this IEncodingProcessor processor, string fieldName, [CallerMemberName]string methodName = "")
        {
            if (GenerateStackTrace)
            {
                Enter(processor, fieldName, null, methodName);
            }
        }

        public static void Enter<TFieldType>(this IEncodingProcessor processor, string fieldName, [CallerMemberName]string methodName = "")
        {
            if (GenerateStackTrace)
            {
                Enter(processor, fieldName, typeof(TFieldType), methodName);
            }
        }

        /// <summary>
        /// Must be paired with a later Exit on the same processor so that the frames nest.
        /// </summary>
        public static void Enter(this IEncodingProcessor processor, string fieldName, Type fieldType, [CallerMemberName]string methodName = "")
        {
            if (GenerateStackTrace)
            {
                lock (tracesSyncRoot)
                {
                    Stack<EncodingFrame> stack = null;
                    long traceId = traceIdGenerator.GetId(processor, out bool firstTime);

                    // A first-seen id, or an id whose stack was removed by Exit, gets a fresh
                    // stack.
                    if (firstTime || !traces.TryGetValue(traceId, out stack))
                    {
                        stack = new Stack<EncodingFrame>();
                        traces.Add(traceId, stack);
                    }

                    else
                    {
                        stack = traces[traceId];
                    }

                    // Stays -1 for processors that are neither a BinaryDecoder nor a
                    // BinaryEncoder.
                    long position = -1;

                    if (processor is BinaryDecoder decoder)
                    {
                        position = decoder.Position;
                    }

                    if (processor is BinaryEncoder encoder)
                    {
                        position = encoder.Position;
                    }

                    stack.Push(new EncodingFrame(methodName, position, fieldName, fieldType));
                }
            }
        }

        /// <summary>
        /// Pops the innermost frame. It relies on an earlier Enter having created this processor's
        /// stack.
        /// </summary>
        public static void Exit(this IEncodingProcessor processor)
        {
            if (GenerateStackTrace)
            {
                lock (tracesSyncRoot)
                {
                    long traceId = traceIdGenerator.GetId(processor, out bool firstTime);

                    if (!firstTime)
                    {
                        var stack = traces[traceId];
                        stack.Pop();

                        // The stack is dropped once it empties, so the next Enter on this
                        // processor starts a new one.
                        if (stack.Count == 0)
                        {
                            traces.Remove(traceId);
                            if (traces.Count == 0)
                            {
                                // With nothing left in traces, a fresh generator restarts ids and
                                // stops holding the old processors.
                                traceIdGenerator = new ObjectIDGenerator();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An explicit message always wins. Without one, BadEncodingLimitsExceeded gets a fixed
        /// text and any other exception supplies its own Message. The result is null if both
        /// arguments are null.
        /// </summary>
        private static string GetMessage(Exception exception, string message)
        {
            if (message == null)
            {
                if (exception is ServiceResultException se && se.StatusCode == StatusCodes.BadEncodingLimitsExceeded)
                {
                    message = "Transport limits not satisfied.";
                }
            }

            return message ?? exception?.Message;
        }
    }

    /// <summary>
    /// Plain holder for encrypted bytes and the name of the algorithm used, with no checks on
    /// either value.
    /// </summary>
    public class EncryptedData
    {
        private string m_algorithm;
        private byte[] m_data;

        public EncryptedData() { }

        public string Algorithm { get => m_algorithm; set => m_algorithm = value; }

        public byte[] Data { get => m_data; set => m_data = value; }
    }
}
