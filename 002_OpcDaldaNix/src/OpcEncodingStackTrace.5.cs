namespace Opc.DaldaNix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Opc.Ua;

    /// <summary>
    ///   Represents the stack trace of the OPC UA encoding processor used to locate
    ///   the position in the encoded data where an error occured.
    /// </summary>
    public partial class OpcEncodingStackTrace : IEnumerable<OpcEncodingStackFrame>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcEncodingStackTrace"/> class.
        /// </summary>
        private OpcEncodingStackTrace(OpcEncodingType encodingType, IEnumerable<OpcEncodingStackFrame> frames)
        {
            ArgumentGuard.NotNull(frames, nameof(frames), allowNull: false);

            this._encodingType = encodingType;
            this._frames = frames;
        }

        /// <summary>
        ///   Gets an instance of the <see cref="OpcEncodingStackTrace"/> class representing
        ///   an empty stack trace.
        /// </summary>
        /// <value>
        ///   An empty <see cref="OpcEncodingStackTrace"/> instance.
        /// </value>
        public static OpcEncodingStackTrace Empty => new OpcEncodingStackTrace(OpcEncodingType.Binary, System.Array.Empty<OpcEncodingStackFrame>());

        /// <summary>
        ///   Gets or sets a value indicating whether the OPC UA processor should tache the
        ///   encoding stack trace for debugging or analyzing purposes.
        /// </summary>
        /// <value>
        ///   <see langword="true"/> to generate a stack trace during encoding and decoding of
        ///   messages; otherwise, <see langword="false"/>.
        /// </value>
        public static bool IsEnabled
        {
            get => EncodingProcessorExtensions.GenerateStackTrace;
            set => EncodingProcessorExtensions.GenerateStackTrace = value;
        }

        /// <summary>
        ///   Gets the total number of stack frames in this stack trace.
        /// </summary>
        /// <value>
        ///   The number of frames in the <see cref="OpcEncodingStackTrace"/> instance.
        /// </value>
        public int FrameCount
        {
            get
            {
                this.LoadCachedFrames();
                return this._cachedFrames.Length;
            }
        }

        /// <summary>
        /// This checks the source sequence directly and does not fill the frame cache.
        /// </summary>
        public bool IsEmpty => !this._frames.Any();

        internal static OpcEncodingStackTrace FromProcessor(IEncodingProcessor processor)
        {
            ArgumentGuard.NotNull(processor, nameof(processor), allowNull: false);

            OpcEncodingType encodingType = (OpcEncodingType)processor.EncodingType;
            IEnumerable<EncodingFrame> frames = processor.GetFrames();
            // This variable is never read.
            IDecoder tempDecoder = null;

            // The frame sequence stays lazy until it is cached, so frames are converted only when
            // they are first needed.
            var stack = new OpcEncodingStackTrace(
                encodingType, frames.Select(
                    delegate (EncodingFrame frame)
                    {
                        return new OpcEncodingStackFrame(frame);
                    }));

            return stack;
        }

        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator()
        {
            // Enumeration goes through the uncached source sequence, so a lazy source is walked
            // again on every enumeration.
            return this._frames.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._frames.GetEnumerator();
        }

        /// <summary>
        ///   Returns the encoding stack trace frame at the specified index.
        /// </summary>
        /// <param name="index">
        ///   The index of a stack trace frame.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcEncodingStackFrame"/> instance representing the trace frame
        ///   located at <paramref name="index"/>; otherwise, <see langword="null"/> if
        ///   <paramref name="index"/> is out of bounds.
        /// </returns>
        public OpcEncodingStackFrame GetFrame(int index)
        {
            this.LoadCachedFrames();

            if (index < 0 || index >= this._cachedFrames.Length)
            {
                return null;
            }
            return this._cachedFrames[index];
        }

        /// <summary>
        ///   Returns all frames of this encoding stack trace.
        /// </summary>
        /// <returns>
        ///   A array of <see cref="OpcEncodingStackFrame"/> objects representing all trace frames.
        /// </returns>
        public OpcEncodingStackFrame[] GetFrames()
        {
            this.LoadCachedFrames();
            // A copy is returned so that callers cannot change the cached array.
            return this._cachedFrames.ToArray();
        }

        /// <summary>
        ///   Returns a text representation of this encoding stack trace.
        /// </summary>
        /// <returns>
        ///   A <see cref="string"/> object representing this instance.
        /// </returns>
        public override string ToString()
        {
            // The text is built once and then reused; the cached frames never change after the
            // first load.
            if (this._cachedString == null)
            {
                OpcEncodingStackFrame[] frames = this.GetFrames();

                if (frames.Length == 0)
                {
                    this._cachedString = "No encoding stack trace found.";
                    return this._cachedString;
                }

                var message = String.Empty;
                var builder = new StringBuilder();

                for (int i = 0; i < frames.Length; ++i)
                {
                    // Only the first frame adds the header, which is the exception type and its
                    // message or the frame's own message. A frame list without any message gets no
                    // header and no "  + " prefix.
                    if (i == 0)
                    {
                        // Add one general exception message if available

                        Exception exception = frames[i].Exception;
                        if (exception != null)
                        {
                            builder.Append(exception.GetType().FullName);
                            builder.Append(": ");
                        }

                        string exceptionMessage = exception?.Message ?? frames[i].Message;

                        if (exceptionMessage != null)
                        {
                            builder.Append(exceptionMessage);
                            builder.AppendLine();
                            message = "  + ";
                        }
                    }

                    builder.Append(message);
                    builder.Append("File: at ");
                    builder.Append(frames[i].MethodName ?? "<unknown>");

                    // The relative type id is preferred, and the absolute one is used only when
                    // the relative one is missing.
                    OpcNodeId typeId = frames[i].TypeId ?? frames[i].TypeIdAbsolute;

                    if (typeId != null)
                    {
                        builder.Append('<');
                        builder.Append(typeId.ToString());
                        builder.Append('>');
                    }
                    builder.Append('(');
                    builder.Append(frames[i].FieldType?.Name ?? "<unknown>");
                    builder.Append(' ');
                    builder.Append(frames[i].FieldName ?? "<unknown>");

                    object instance = frames[i].Instance;

                    if (instance != null)
                    {
                        builder.Append(" {");
                        builder.Append(instance.ToString());
                        builder.Append('}');
                    }
                    builder.Append(')');
                    builder.Append(" in ");
                    builder.Append(this._encodingType);

                    // No newline is added after the last frame, so the text has no trailing line
                    // break.
                    if (i < frames.Length - 1)
                    {
                        builder.AppendLine();
                    }
                }
                this._cachedString = builder.ToString();
            }
            return this._cachedString;
        }

        private void LoadCachedFrames()
        {
            if (this._cachedFrames == null)
            {
                // The source is enumerated once for Any and once more for ToArray, so a lazy
                // source runs its projection twice.
                if (this._frames.Any())
                {
                    this._cachedFrames = this._frames.ToArray();
                    return;
                }
                this._cachedFrames = System.Array.Empty<OpcEncodingStackFrame>();
            }
        }
    }
}
