using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides an encoding stack trace.
    /// </summary>
    /// <seealso cref="IEnumerable{T}" />
    /// <seealso cref="OpcEncodingStackFrame" />
    public class OpcEncodingStackTrace : IEnumerable<OpcEncodingStackFrame>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcEncodingType encoding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEnumerable<OpcEncodingStackFrame> frames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcEncodingStackFrame[] framesAsArray;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string text;

        private OpcEncodingStackTrace(OpcEncodingType encoding, IEnumerable<OpcEncodingStackFrame> frames)
        {
            Opc.ThrowIfNull(frames, nameof(frames));

            this.encoding = encoding;
            this.frames = frames;
        }

        /// <summary>
        ///   Gets an empty stack trace.
        /// </summary>
        /// <value>
        ///   The empty stack trace <see cref="OpcEncodingStackTrace" />.
        /// </value>
        public static OpcEncodingStackTrace Empty =>
            new OpcEncodingStackTrace(OpcEncodingType.Binary, Array.Empty<OpcEncodingStackFrame>());

        /// <summary>
        ///   Gets or sets a value indicating whether the transport channel
        ///   should generate or obtain a stack trace from the channel,
        ///   if the operation exceptionally has been failed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the transport channel should generate or obtain
        ///   a stack trace from the channel, if the operation exceptionally
        ///   has been failed; otherwise, <c>false</c>.
        /// </value>
        public static bool IsEnabled
        {
            get => EncodingProcessorExtensions.GenerateStackTrace;
            set => EncodingProcessorExtensions.GenerateStackTrace = value;
        }

        /// <summary>
        ///   Gets the number of frames in the stack trace.
        /// </summary>
        /// <value>
        ///   The number of frames in the stack trace.
        /// </value>
        public int FrameCount
        {
            get
            {
                // The array is materialized once and cached, so later calls see the same frames
                // even if the underlying sequence would yield different ones.
                AssureFramesArrayExists();
                return framesAsArray.Length;
            }
        }

        /// <summary>
        ///   Gets a value indicating whether the stack trace is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the stack trace is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty => FrameCount == 0;

        /// <summary>
        /// The processor is read when this is called, but the frames themselves are only built once
        /// the sequence is enumerated.
        /// </summary>
        internal static OpcEncodingStackTrace Of(IEncodingProcessor processor)
        {
            Opc.ThrowIfNull(processor, nameof(processor));

            // The processor's encoding type is cast straight to the public enum, so both enums
            // must keep matching numeric values.
            var encoding = (OpcEncodingType) processor.EncodingType;
            var frames = processor.GetFrames();

            OpcEncodingStackFrame parentFrame = null;

            // The frames are projected lazily, and each frame is linked to the one produced just
            // before it through the captured parentFrame. Enumerating the sequence a second time
            // keeps the last frame of the previous pass as the parent of the first frame, so
            // callers should go through the cached array.
            return new OpcEncodingStackTrace(encoding, frames.Select(frameData => {
                var frame = OpcEncodingStackFrame.Of(encoding, frameData, parentFrame);
                parentFrame = frame;
                return frame;
            }));
        }

        /// <summary>
        /// Enumeration goes over the cached array, so the frame projection runs only once.
        /// </summary>
        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator()
        {
            AssureFramesArrayExists();
            return ((IEnumerable<OpcEncodingStackFrame>) framesAsArray).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            AssureFramesArrayExists();
            return framesAsArray.GetEnumerator();
        }

        /// <summary>
        ///   Returns the trace frame at the specified index.
        /// </summary>
        /// <param name="index">
        ///   The index of the desired trace frame.
        /// </param>
        /// <returns>
        ///   The trace frame at the specified index; or <c>null</c>, if no
        ///   such frame is available.
        /// </returns>
        public OpcEncodingStackFrame GetFrame(int index)
        {
            AssureFramesArrayExists();

            // An out-of-range index, negative included, yields null instead of throwing.
            if (index < 0 || index >= framesAsArray.Length)
                return null;

            return framesAsArray[index];
        }

        /// <summary>
        ///   Returns the full list of stack frames.
        /// </summary>
        /// <returns>
        ///   The full list of stack frames.
        /// </returns>
        public OpcEncodingStackFrame[] GetFrames()
        {
            AssureFramesArrayExists();
            // A copy is returned so callers cannot change the cached array that FrameCount and
            // GetFrame rely on.
            return framesAsArray.ToArray();
        }

        /// <summary>
        ///   Gets an encoding stack trace as text.
        /// </summary>
        /// <returns>
        ///   A text representation of the encoding stack trace.
        /// </returns>
        public override string ToString()
        {
            // The text is built once and then cached, since the frames cannot change after
            // construction.
            if (text != null)
                return text;

            var frames = GetFrames();

            // The empty text is cached as well, so the check above short-circuits on later calls.
            if (frames.Length == 0) {
                return text = "Empty Stack Trace";
            }

            var line = string.Empty;
            var builder = new StringBuilder();

            for (var i = 0; i < frames.Length; i++) {
                var trace = frames[i];

                // First item prints exception information.
                if (i == 0) {
                    var exception = trace.Exception;

                    if (exception != null) {
                        builder.Append(exception.GetType().FullName);
                        builder.Append(": ");
                    }

                    // The exception message takes precedence over the frame's own message. Only
                    // when some message is printed do the later lines get a three-space indent.
                    // Without a message the first frame starts at column zero.
                    if ((exception?.Message ?? trace.Message) is { } message) {
                        builder.Append(message);
                        builder.AppendLine();
                        line = "   ";
                    }
                }

                builder.Append(line);
                builder.Append("at ");
                builder.Append(trace.MethodName ?? "method");

                // The relative type id is preferred, and the absolute one is used only when the
                // relative one is null.
                var typeId = trace.TypeId ?? trace.TypeIdAbsolute;

                if (typeId != null) {
                    builder.Append('<');
                    builder.Append(typeId);
                    builder.Append('>');
                }

                builder.Append('(');
                builder.Append(trace.FieldType?.GetName() ?? "Unknown");
                builder.Append(' ');
                builder.Append(trace.FieldName ?? "fieldValue");

                if (trace.Instance is { } instance) {
                    builder.Append(" = {");
                    builder.Append(instance);
                    builder.Append('}');
                }

                builder.Append(')');
                builder.Append(" : ");
                builder.Append(encoding);

                // A line break is appended only between frames, so the text never ends with a
                // newline.
                if (i < frames.Length - 1) {
                    builder.AppendLine();
                }
            }

            return this.text = builder.ToString();
        }

        /// <summary>
        /// An empty sequence maps to the shared empty array instead of allocating a new one.
        /// </summary>
        private void AssureFramesArrayExists()
        {
            if (framesAsArray == null) {
                var array = frames.ToArray();

                if (array.Length > 0) {
                    framesAsArray = array;
                }
                else {
                    framesAsArray = Array.Empty<OpcEncodingStackFrame>();
                }
            }
        }
    }
}
