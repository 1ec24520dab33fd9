using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Opc.Ua;

#nullable enable

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a stack trace of an OPC UA encoding problem which occurred
    /// during parsing a message as part of building, encoding or communicating
    /// an OPC UA message.
    /// </summary>
    public class OpcEncodingStackTrace : IEnumerable<OpcEncodingStackFrame>
    {
        private readonly OpcEncodingType _encodingType;
        /// <summary>
        /// May be a lazy sequence whose projection carries state between frames, so it is copied
        /// once into _frameArr before indexed access.
        /// </summary>
        private readonly IEnumerable<OpcEncodingStackFrame> _frames;
        /// <summary>
        /// Null until EnsureInitialized runs; FrameCount, GetFrame and GetFrames all call it before
        /// reading this field.
        /// </summary>
        private OpcEncodingStackFrame[]? _frameArr;
        /// <summary>
        /// Cached result of ToString; built once and returned unchanged on later calls.
        /// </summary>
        private string? _message;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEncodingStackTrace"/> class.
        /// </summary>
        /// <param name="encodingType">
        /// The OPC UA encoding which caused a parsing problem in this stack trace,
        /// for example, while building, encoding or communicating a specific OPC
        /// UA message.
        /// </param>
        /// <param name="frames">
        /// A collection of <see cref="OpcEncodingStackFrame"/> objects which represent
        /// the callstack at the time the parsing problem occurred.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="frames"/> is <see langword="null"/>.
        /// </exception>
        OpcEncodingStackTrace(OpcEncodingType encodingType, IEnumerable<OpcEncodingStackFrame> frames)
        {
            // Null frames throw here; an empty sequence is allowed and yields an empty trace.
            ArgumentValidator.NotNull(frames, nameof(frames), false);

            this._encodingType = encodingType;
            this._frames = frames;
        }

        /// <summary>
        /// Gets an empty, read-only <see cref="OpcEncodingStackTrace"/> instance.
        /// </summary>
        public static OpcEncodingStackTrace Empty
            => new OpcEncodingStackTrace(OpcEncodingType.Binary, new OpcEncodingStackFrame[0]);

        /// <summary>
        /// Gets or sets a Boolean value whether parsing problem tracing is enabled.
        /// </summary>
        public static bool IsEnabled
        {
            // Forwards to a static switch, so enabling or disabling affects every encoding
            // processor in the process.
            get => EncodingProcessorExtensions.GenerateStackTrace;
            set => EncodingProcessorExtensions.GenerateStackTrace = value;
        }

        /// <summary>
        /// Gets the total number of frames in the stack trace object.
        /// </summary>
        /// <returns>
        /// The total number of frames in the stack trace object.
        /// </returns>
        public int FrameCount
        {
            get
            {
                // Materializes the frames first, so the count always matches what GetFrame and
                // GetFrames see.
                EnsureInitialized();
                return _frameArr.Length;
            }
        }

        /// <summary>
        /// Gets a Boolean value that indicates whether a stack trace contains no frames.
        /// </summary>
        /// <value>
        /// Is true if the stack trace has no frames; otherwise false
        /// </value>
        public bool IsEmpty
            => FrameCount == 0;

        /// <summary>
        /// Creates a stack trace from the frames recorded by the specified
        /// encoding processor.
        /// </summary>
        /// <param name="processor">
        /// The encoding processor whose recorded frames are converted.
        /// </param>
        /// <returns>
        /// A new <see cref="OpcEncodingStackTrace"/> built from the frames of the
        /// encoding processor.
        /// </returns>
        internal static OpcEncodingStackTrace FromEncodingProcessor(IEncodingProcessor processor)
        {
            ArgumentValidator.NotNull(processor, nameof(processor), false);

            OpcEncodingType encodingType = (OpcEncodingType)processor.EncodingType;
            IEnumerable<EncodingFrame> frames = EncodingProcessorExtensions.GetFrames(processor);

            // Captured by the lambda, so each frame is created from its predecessor; the
            // projection is order dependent and rerunning it resets nothing, which is why the
            // result is cached in an array.
            OpcEncodingStackFrame? previousFrame = null;
            return new OpcEncodingStackTrace(
                encodingType,
                frames.Select(frame =>
                {
                    OpcEncodingStackFrame stackFrame = OpcEncodingStackFrame.Create(encodingType, frame, previousFrame);
                    previousFrame = stackFrame;
                    return stackFrame;
                }));
        }

        /// <summary>
        /// Returns an enumerator which can be used to iterate over all
        /// <see cref="OpcEncodingStackFrame"/> objects in the
        /// <see cref="OpcEncodingStackTrace"/> object.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{T}"/> instance which allows iterating over
        /// all <see cref="OpcEncodingStackFrame"/> objects in the
        /// <see cref="OpcEncodingStackTrace"/> object.
        /// </returns>
        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator()
            => ((IEnumerable<OpcEncodingStackFrame>)GetFrames()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
            => GetFrames().GetEnumerator();

        /// <summary>
        /// Returns the stack frame in the stack trace with the specified index.
        /// </summary>
        /// <param name="index">
        /// A zero-based index of the stack frame to retrieve.
        /// </param>
        /// <returns>
        /// The <see cref="OpcEncodingStackFrame"/> in the stack trace with the
        /// specificied index; or <see langword="null"/> if the index does not
        /// identify a valid stack frame.
        /// </returns>
        public OpcEncodingStackFrame? GetFrame(int index)
        {
            EnsureInitialized();

            // Out-of-range indexes, including negative ones, return null instead of throwing.
            if (index < 0 || index >= _frameArr.Length)
            {
                return null;
            }
            return _frameArr[index];
        }

        /// <summary>
        /// Returns the stack frames in the stack trace as array.
        /// </summary>
        /// <returns>
        /// The <see cref="OpcEncodingStackFrame"/> objects in the stack trace
        /// in an array.
        /// </returns>
        public OpcEncodingStackFrame[] GetFrames()
        {
            EnsureInitialized();
            // Returns a copy so callers cannot modify the cached array.
            return _frameArr.ToArray();
        }

        /// <summary>
        /// Returns a string representation of the stack trace and all its
        /// frames which can be for example logged for diagnostic and debugging
        /// purposes.
        /// </summary>
        /// <returns>
        /// The string representation of the stack trace and all its frames.
        /// </returns>
        public override string ToString()
        {
            if (_message == null)
            {
                OpcEncodingStackFrame[] frames = GetFrames();
                if (frames.Length == 0)
                {
                    _message = "An empty stack trace.";
                }
                else
                {
                    string indent = string.Empty;

                    StringBuilder builder = new StringBuilder();
                    for (int index = 0; index < frames.Length; index++)
                    {
                        OpcEncodingStackFrame frame = frames[index];

                        // Only the first frame contributes the header: exception type name and
                        // message, or the frame message when there is no exception.
                        if (index == 0)
                        {
                            Exception? exception = frame.Exception;
                            if (exception != null)
                            {
                                builder.Append(exception.GetType().FullName);
                                builder.Append(": ");
                            }
                            string? exceptionMessage = exception?.Message ?? frame.Message;
                            if (exceptionMessage != null)
                            {
                                builder.Append(exceptionMessage);
                                builder.AppendLine();
                                // Frame lines are indented only when a header line was written
                                // above them.
                                indent = "  ";
                            }
                        }

                        builder.Append(indent);
                        builder.Append("at ");
                        builder.Append(frame.MethodName ?? "<null>");

                        // Prefers the relative type id and falls back to the absolute one.
                        OpcNodeId? frameTypeId = frame.TypeId ?? frame.TypeIdAbsolute;
                        if (frameTypeId != null)
                        {
                            builder.Append('<');
                            builder.Append(frameTypeId.ToString());
                            builder.Append('>');
                        }

                        builder.Append('(');
                        // Example line: "at Encode<i=1>(Int32 Value {5}) building Binary".
                        builder.Append((frame.FieldType != null ? TypeTraversal.GetName(frame.FieldType) : null) ?? "<null>");
                        builder.Append(' ');
                        builder.Append(frame.FieldName ?? "<null>");
                        object? frameInstance = frame.Instance;
                        if (frameInstance != null)
                        {
                            builder.Append(" {");
                            builder.Append(frameInstance.ToString());
                            builder.Append('}');
                        }
                        builder.Append(')');

                        builder.Append(" building ");
                        builder.Append(_encodingType);

                        // No line break after the last frame, so the text ends without a trailing
                        // newline.
                        if (index < frames.Length - 1)
                        {
                            builder.AppendLine();
                        }
                    }

                    _message = builder.ToString();
                }
            }
            return _message;
        }

        /// <summary>
        /// Ensures that the frames of the stack trace are materialized into an
        /// array so that all further calls and property accessors work on the
        /// same set of frames.
        /// </summary>
        void EnsureInitialized()
        {
            if (_frameArr == null)
            {
                // Either branch leaves a non-null array, so later reads of _frameArr never see
                // null.
                OpcEncodingStackFrame[] frameArr = _frames.ToArray();
                if (frameArr.Length > 0)
                {
                    _frameArr = frameArr;
                }
                else
                {
                    _frameArr = new OpcEncodingStackFrame[0];
                }
            }
        }
    }
}
