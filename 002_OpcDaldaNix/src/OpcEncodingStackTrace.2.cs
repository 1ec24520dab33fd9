using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Opc.Ua;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the methods and properties to exchange encoding stack trace
    /// information between a client and a server.
    /// </summary>
    public class OpcEncodingStackTrace : IEnumerable<OpcEncodingStackFrame>
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcEncodingType encoding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEnumerable<OpcEncodingStackFrame> frames;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcEncodingStackFrame[] framesAsArray;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string text;

        #endregion

        #region Constructors

        /// <summary>
        /// Frames may be a lazy sequence. Index-based access goes through a cached array built on
        /// first use.
        /// </summary>
        private OpcEncodingStackTrace(OpcEncodingType encoding, IEnumerable<OpcEncodingStackFrame> frames)
        {
            frames.ThrowIfNull(nameof(frames));

            this.encoding = encoding;
            this.frames = frames;
        }

        #endregion



        /// <summary>
        /// Gets a value that represents an empty encoding stack trace, i.e. an encoding stack
        /// trace that has no frames.
        /// </summary>
        public static OpcEncodingStackTrace Empty =>
            new OpcEncodingStackTrace(OpcEncodingType.Binary, Array.Empty<OpcEncodingStackFrame>());

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether
        /// <see cref="OpcEncoder"/> and <see cref="OpcDecoder"/> can
        /// generate stack traces.
        /// </summary>
        public static bool IsEnabled
        {
            // Process-wide switch that applies to every encoder and decoder, not to a single
            // trace.
            get => EncodingProcessorExtensions.GenerateStackTrace;
            set => EncodingProcessorExtensions.GenerateStackTrace = value;
        }

        /// <summary>
        /// Gets the number of stack trace frames.
        /// </summary>
        public int FrameCount
        {
            get
            {
                // Materializes the frames on first use, which runs any pending frame construction.
                AssureFramesArrayExists();
                return framesAsArray.Length;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the encoding stack trace is empty, i.e. the stack
        /// trace has no frames.
        /// </summary>
        public bool IsEmpty =>
            !frames.Any();

        #region Methods

        /// <summary>
        /// Frames are created lazily as the sequence is enumerated. Each frame's parent is the one
        /// produced just before it, so the first frame has no parent.
        /// </summary>
        internal static OpcEncodingStackTrace Of(IEncodingProcessor processor)
        {
            processor.ThrowIfNull(nameof(processor));

            var encoding = (OpcEncodingType)processor.EncodingType;
            var framesData = processor.GetFrames();

            OpcEncodingStackFrame parentFrame = null;

            return new OpcEncodingStackTrace(encoding, framesData.Select((frameData, index) =>
            {
                if (index == 0)
                {
                    parentFrame = null;
                }

                var frame = OpcEncodingStackFrame.Of(encoding, frameData, parentFrame);
                parentFrame = frame;
                return frame;
            }));
        }

        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator() =>
            frames.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
            frames.GetEnumerator();

        /// <summary>
        /// Gets the stack trace frame at the specified index.
        /// </summary>
        /// <param name="index">The index of the frame to retrieve.</param>
        /// <returns>
        /// The <see cref="OpcEncodingStackFrame"/> that represents the frame at the specified
        /// index.
        /// -or-
        /// <see langword="null"/> if <paramref name="index"/> is negative or index is greater
        /// than the number of frames minus 1.
        /// </returns>
        public OpcEncodingStackFrame GetFrame(int index)
        {
            AssureFramesArrayExists();

            // An index out of range yields null rather than an exception.
            if (index < 0 || index >= framesAsArray.Length)
            {
                return null;
            }

            return framesAsArray[index];
        }

        /// <summary>
        /// Gets all the stack trace frames.
        /// </summary>
        /// <returns>
        /// An array of <see cref="OpcEncodingStackFrame"/> that represents the stack trace frames.
        /// </returns>
        public OpcEncodingStackFrame[] GetFrames()
        {
            AssureFramesArrayExists();

            // Returns a copy, so callers cannot change the cached array.
            return framesAsArray.ToArray();
        }

        /// <summary>
        /// Returns a string representation of the current encoding stack trace.
        /// </summary>
        /// <returns>A string representation of the current encoding stack trace.</returns>
        public override string ToString()
        {
            // The text is built once and cached. Later calls return the same string.
            if (text == null)
            {
                var framesArray = GetFrames();

                if (framesArray.Length == 0)
                {
                    text = "No stack trace available.";
                }
                else
                {
                    // This local holds only the indent for frame lines. It shadows the cached
                    // field, which is assigned after the loop.
                    var text = string.Empty;
                    var builder = new StringBuilder();

                    for (var i = 0; i < framesArray.Length; i++)
                    {
                        var frame = framesArray[i];

                        if (i == 0)
                        {
                            // Exception is only available for the first frame.

                            var exception = frame.Exception;

                            if (exception != null)
                            {
                                builder.Append(exception.GetType().FullName);
                                builder.Append(": ");
                            }

                            // A message line is written only for the first frame, e.g.
                            // "System.FormatException: message". Frames that follow are indented
                            // by two spaces only when this line exists.
                            var exceptionMessage = exception?.Message ?? frame.Message;

                            if (exceptionMessage != null)
                            {
                                builder.Append(exceptionMessage);
                                builder.AppendLine();

                                // Add indent for frame for exception message.
                                text = "  ";
                            }
                        }

                        // Each frame line has the form "at Method<typeId>(FieldType FieldName
                        // {instance}) by Binary", with placeholders for missing parts.
                        builder.Append(text);
                        builder.Append("at ");

                        builder.Append(frame.MethodName ?? "<unknown method>");

                        // The relative type id is preferred over the absolute one.
                        var typeId = frame.TypeId ?? frame.TypeIdAbsolute;

                        if (typeId != null)
                        {
                            builder.Append('<');
                            builder.Append(typeId.ToString());
                            builder.Append('>');
                        }

                        builder.Append('(');
                        builder.Append(frame.FieldType?.GetName() ?? "<missing type>");
                        builder.Append(' ');

                        builder.Append(frame.FieldName ?? "<unknown field>");

                        var fieldValue = frame.Instance;

                        if (fieldValue != null)
                        {
                            builder.Append(" {");
                            builder.Append(fieldValue.ToString());
                            builder.Append('}');
                        }

                        builder.Append(')');

                        builder.Append(" by ");
                        builder.Append(this.encoding);

                        // Only add new line to the end of
                        // each frame text, but not to the
                        // end of the whole text.
                        if (i < framesArray.Length - 1)
                        {
                            builder.AppendLine();
                        }
                    }

                    this.text = builder.ToString();
                }
            }

            return text;
        }

        private void AssureFramesArrayExists()
        {
            if (framesAsArray == null)
            {
                if (frames.Any())
                {
                    framesAsArray = frames.ToArray();
                }
                else
                {
                    framesAsArray = Array.Empty<OpcEncodingStackFrame>();
                }
            }
        }

        #endregion
    }
}
