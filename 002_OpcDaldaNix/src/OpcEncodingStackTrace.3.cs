/*
 * Turns the frames of an encoding processor into a stack trace that is built lazily and read from
 * cached data. FromProcessor wraps the processor's raw frames in a deferred Select that creates
 * each frame with the frame before it. EnsureFrameList turns that sequence into the frameList
 * array once, and the enumerators, FrameCount, IsEmpty, GetFrame and GetFrames all read that
 * array. ToString formats the frames into text on its first call and caches it. IsEnabled only
 * forwards to a static switch held by EncodingProcessorExtensions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcEncodingStackTrace : IEnumerable<OpcEncodingStackFrame>
    {
        private readonly OpcEncodingType encodingType;
        private readonly IEnumerable<OpcEncodingStackFrame> frames;
        /// <summary>
        /// This stays null until EnsureFrameList runs, and after that it holds every frame and is
        /// not rebuilt.
        /// </summary>
        private OpcEncodingStackFrame[] frameList;
        /// <summary>
        /// This holds the result of the first ToString call, or null before that call.
        /// </summary>
        private string stackTraceText;

        /// <summary>
        /// Reads and writes the static GenerateStackTrace flag, so the setting is process-wide and
        /// not tied to one trace.
        /// </summary>
        public static bool IsEnabled
        {
            get { return EncodingProcessorExtensions.GenerateStackTrace; }
            set { EncodingProcessorExtensions.GenerateStackTrace = value; }
        }

        internal static OpcEncodingStackTrace FromProcessor(IEncodingProcessor processor)
        {
            ArgumentCheck.NotNull(processor, nameof(processor), false);

            OpcEncodingType encodingType = (OpcEncodingType)processor.EncodingType;
            var encodingFrames = processor.GetFrames();
            // The lambda captures previousFrame and assigns each new frame to it, so frame n is
            // created with frame n-1 and the first frame gets null. The links are right because
            // EnsureFrameList enumerates the sequence only once.
            var previousFrame = default(OpcEncodingStackFrame);
            return new OpcEncodingStackTrace(encodingType, encodingFrames.Select(frame => previousFrame = OpcEncodingStackFrame.Create(encodingType, frame, previousFrame)));
        }

        private OpcEncodingStackTrace(OpcEncodingType encodingType, IEnumerable<OpcEncodingStackFrame> frames)
        {
            ArgumentCheck.NotNull(frames, nameof(frames), false);

            this.encodingType = encodingType;
            this.frames = frames;
        }

        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator()
        {
            // Both enumerators use the cached frameList, so the frames are built only once.
            EnsureFrameList();
            return ((IEnumerable<OpcEncodingStackFrame>)frameList).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            EnsureFrameList();
            return frameList.GetEnumerator();
        }

        public int FrameCount
        {
            get { EnsureFrameList(); return frameList.Length; }
        }

        public static OpcEncodingStackTrace Empty
        {
            // Each call returns a new empty trace marked Binary.
            get { return new OpcEncodingStackTrace(OpcEncodingType.Binary, Array.Empty<OpcEncodingStackFrame>()); }
        }

        public bool IsEmpty
        {
            // Looks at the cached array instead of running the lazy sequence again.
            get { EnsureFrameList(); return frameList.Length == 0; }
        }

        public OpcEncodingStackFrame GetFrame(int index)
        {
            // An index out of range returns null rather than throwing; with three frames,
            // GetFrame(3) is null.
            EnsureFrameList(); return (index >= 0 && index < frameList.Length) ? frameList[index] : null;
        }

        public OpcEncodingStackFrame[] GetFrames()
        {
            // Returns a copy, so callers cannot change the cached array.
            EnsureFrameList(); return frameList.ToArray();
        }

        public override string ToString()
        {
            if (stackTraceText == null)
            {
                var frames = GetFrames();

                if (frames.Length == 0)
                {
                    stackTraceText = "Empty encoding stack trace.";
                }
                else
                {
                    string indent = string.Empty;
                    var builder = new StringBuilder();

                    for (int i = 0; i < frames.Length; i++)
                    {
                        var frame = frames[i];

                        // The first frame adds a header of the exception type name and message, or
                        // the frame's own Message when there is no exception. Only when a message
                        // exists are the "at" lines, the first one included, indented by four
                        // spaces.
                        if (i == 0)
                        {
                            if (frame.Exception != null)
                            {
                                builder.Append(frame.Exception.GetType().FullName);
                                builder.Append(": ");
                            }

                            string message = frame.Exception?.Message ?? frame.Message;

                            if (message != null)
                            {
                                builder.Append(message);
                                builder.AppendLine();

                                indent = "    ";
                            }
                        }

                        builder.Append(indent);
                        builder.Append("at ");
                        builder.Append(frame.MethodName ?? "<Unknown>");

                        // Prefers TypeId and falls back to TypeIdAbsolute.
                        var frameTypeId = frame.TypeId ?? frame.TypeIdAbsolute;

                        if (frameTypeId != null)
                        {
                            builder.Append('<');
                            builder.Append(frameTypeId.ToString());
                            builder.Append('>');
                        }

                        builder.Append('(');
                        builder.Append(frame.FieldType?.GetFriendlyTypeName() ?? "<Unknown>");
                        builder.Append(' ');
                        builder.Append(frame.FieldName ?? "<NoName>");

                        // A line therefore reads like "at Method<id>(Type Field {value}) on
                        // Binary".
                        object value = frame.Instance;

                        if (value != null)
                        {
                            builder.Append(" {");
                            builder.Append(value.ToString());
                            builder.Append('}');
                        }

                        builder.Append(')');
                        builder.Append(" on ");
                        builder.Append(encodingType);

                        // No line break follows the last frame, so the text does not end with a
                        // newline.
                        if (i < frames.Length - 1)
                        {
                            builder.AppendLine();
                        }
                    }

                    stackTraceText = builder.ToString();
                }
            }

            return stackTraceText;
        }

        void EnsureFrameList()
        {
            if (frameList == null)
            {
                // ToArray() enumerates the lazy sequence once, so the trace is built once here.
                frameList = frames.ToArray();
            }
        }
    }
}
