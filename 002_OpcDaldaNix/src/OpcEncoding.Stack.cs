using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a stack trace of the encoding and decoding process.
    /// </summary>
    public class OpcEncodingStackTrace: IEnumerable<OpcEncodingStackFrame>
    {
        /// <summary>
        /// The type drives the " in {encoding}" suffix that ToString appends to every frame line.
        /// </summary>
        private readonly OpcEncodingType encodingType;
        /// <summary>
        /// This may be a deferred sequence from FromProcessor, so each enumeration can rebuild the
        /// frame objects. Members that need a stable set go through frameCache.
        /// </summary>
        private readonly IEnumerable<OpcEncodingStackFrame> frames;
        /// <summary>
        /// This stays null until first needed. Once filled it is never replaced, so later changes
        /// to the source sequence are not seen here.
        /// </summary>
        private OpcEncodingStackFrame[] frameCache;
        /// <summary>
        /// The text is built once and then reused, because the frames cannot change after caching.
        /// </summary>
        private string textCache;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcEncodingStackTrace" /> class.
        /// </summary>
        /// <param name="encodingType">
        ///     The type of encoding the frames belong to.
        /// </param>
        /// <param name="frames"> 
        ///     The frames that are encapsulated by this instance. 
        /// </param>
        private OpcEncodingStackTrace(
            OpcEncodingType encodingType,
            IEnumerable<OpcEncodingStackFrame> frames)
        {
            // Null is rejected, but an empty sequence is accepted; Empty relies on that.
            ArgumentGuard.ThrowIfArgumentNull(frames, nameof(frames), false);

            this.encodingType = encodingType;
            this.frames = frames;
        }

        /// <summary>
        ///     Initializes a new empty instance of the <see cref="OpcEncodingStackTrace" /> class.
        /// </summary>
        public static OpcEncodingStackTrace Empty
            => new OpcEncodingStackTrace(OpcEncodingType.Binary, Array.Empty<OpcEncodingStackFrame>());

        /// <summary>
        ///     Gets or sets whether the encoding and decoding process can be tracked and otherwise prevents the
        ///     feature from being used. Use <see cref="OpcDecoder.GetStackTrace" />
        ///     or <see cref="OpcEncoder.GetStackTrace" />
        ///     to query the tracked <see cref="OpcEncodingStackTrace" />.
        /// </summary>
        public static bool IsEnabled
        {
            // This is a process-wide static switch, so changing it affects every encoder and
            // decoder, not just one instance.
            get => EncodingProcessorExtensions.GenerateStackTrace;
            set => EncodingProcessorExtensions.GenerateStackTrace = value;
        }

        /// <summary>
        ///     Gets the number of frames in this stack trace.
        /// </summary>
        public int FrameCount
        {
            get
            {
                // FrameCount forces the whole sequence to be materialized, even if only the count
                // is wanted.
                ToArrayOnDemand();
                return this.frameCache.Length;
            }
        }

        /// <summary>
        ///     Gets whether this instance is empty.
        /// </summary>
        public bool IsEmpty
            => !this.frames.Any();

        /// <summary>
        /// Builds a trace whose frames are created lazily from the processor's raw frames.
        /// </summary>
        internal static OpcEncodingStackTrace FromProcessor(
            IEncodingProcessor encodingProcessor)
        {
            ArgumentGuard.ThrowIfArgumentNull(encodingProcessor, nameof(encodingProcessor), false);

            var encodingType = (OpcEncodingType)encodingProcessor.EncodingType;
            var frames = encodingProcessor.GetFrames();

            // The local function below captures this variable, so each frame is bound to the frame
            // produced just before it.
            OpcEncodingStackFrame prev = null;

            OpcEncodingStackFrame BindOpcFrame(
                EncodingFrame frame)
            {
                // The link to the previous frame is only correct when frames are produced strictly
                // in sequence order, which Select guarantees within one enumeration.
                var opcFrame = OpcEncodingStackFrame.From(encodingType, frame, prev);
                prev = opcFrame;
                return opcFrame;
            }

            // Select is deferred, so no OpcEncodingStackFrame exists until the trace is first
            // enumerated or cached.
            var opcFrames = Enumerable.Repeat(0, 1).SelectMany(_ =>
            {
                // Each enumeration starts a new chain, so the first frame has no previous frame.
                prev = null;
                return frames.Select(BindOpcFrame);
            });
            return new OpcEncodingStackTrace(encodingType, opcFrames);
        }

        /// <summary>
        ///     Gets a stack trace enumerator.
        /// </summary>
        /// <returns>
        ///     The stack trace enumerator.
        /// </returns>
        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator()
            => this.frames.GetEnumerator();

        /// <summary>
        ///     Gets a stack trace enumerator.
        /// </summary>
        /// <returns>
        ///     The stack trace enumerator.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
            => this.frames.GetEnumerator();

        /// <summary>
        ///     Gets the frame at <paramref name="index" />.
        /// </summary>
        /// <param name="index">
        ///     The zero-based index of the requested frame.
        /// </param>
        /// <returns>
        ///     The frame at the given <paramref name="index" />.
        /// </returns>
        public OpcEncodingStackFrame GetFrame(int index)
        {
            // Out-of-range indexes, including negatives, return null rather than throwing.
            ToArrayOnDemand();

            if (index < 0 || index >= this.frameCache.Length)
                return null;
            return this.frameCache[index];
        }

        /// <summary>
        ///     Gets a snapshot of all contained frames as a new array.
        /// </summary>
        /// <returns>
        ///     The <see cref="Array" /> with all
        ///     <see cref="OpcEncodingStackFrame" /> objects in order.
        /// </returns>
        public OpcEncodingStackFrame[] GetFrames()
        {
            ToArrayOnDemand();
            // A copy is returned so callers cannot modify the cached array that FrameCount,
            // GetFrame and ToString share.
            return this.frameCache.ToArray();
        }

        /// <summary>
        ///     Returns an string representation of the current object.
        /// </summary>
        /// <returns>
        ///     The <see cref="String" /> representation of the current
        ///     object.
        /// </returns>
        public override string ToString()
        {
            if (this.textCache == null)
            {
                var frames = GetFrames();
                if (frames.Length == 0)
                {
                    this.textCache = "Stack trace empty";
                }
                else
                {
                    // The indent stays empty unless a header line is written. With a header, each
                    // frame line is indented by two spaces.
                    var toString = string.Empty;

                    var builder = new StringBuilder();
                    for (var i = 0; i < frames.Length; i++)
                    {
                        var frame = frames[i];
                        // Only the first frame contributes the header, built from its exception
                        // type and message. An exception message takes precedence over the frame's
                        // own message.
                        if (i == 0)
                        {
                            var exception = frame.Exception;
                            if (exception != null)
                            {
                                builder.Append(exception.GetType().FullName);
                                builder.Append(": ");
                            }

                            var message = exception?.Message ?? frame.Message;
                            if (message != null)
                            {
                                builder.Append(message);
                                builder.AppendLine();

                                // For example, a first frame holding an exception with message "x"
                                // produces "System.Exception: x", and every following line then
                                // starts with "  in ".
                                toString = "  ";
                            }
                        }

                        builder.Append(toString);

                        builder.Append("in ");
                        builder.Append(frame.MethodName ?? "(unknown)");

                        // The relative type id is preferred, and the absolute one is used only
                        // when the relative one is null.
                        var methodTypeId = frame.TypeId ?? frame.TypeIdAbsolute;
                        if (methodTypeId != null)
                        {
                            builder.Append('<');
                            builder.Append(methodTypeId.ToString());
                            builder.Append('>');
                        }

                        builder.Append('(');
                        var fieldType = frame.FieldType;
                        // When the field type is null, or has no resolvable name, "(null)" is
                        // printed.
                        builder.Append((fieldType != null ? TypeWalker.GetTypeName(fieldType) : null) ?? "(null)");

                        builder.Append(' ');
                        builder.Append(frame.FieldName ?? "(unknown)");

                        var frameInstance = frame.Instance;
                        if (frameInstance != null)
                        {
                            builder.Append(" {");
                            builder.Append(frameInstance.ToString());
                            builder.Append('}');
                        }

                        builder.Append(')');
                        builder.Append(" in ");
                        builder.Append(this.encodingType);

                        // No line break follows the last frame, so the text ends without a
                        // trailing newline.
                        if (i < frames.Length - 1)
                            builder.AppendLine();
                    }

                    this.textCache = builder.ToString();
                }
            }

            return this.textCache;
        }

        /// <summary>
        ///     Ensures the underlying <see cref="Array" /> is initialized.
        /// </summary>
        private void ToArrayOnDemand()
        {
            // Materializes the frames at most once, so every later member sees the same frame
            // instances and order.
            if (this.frameCache == null)
            {
                if (this.frames.Any())
                    this.frameCache = this.frames.ToArray();
                else
                    this.frameCache = Array.Empty<OpcEncodingStackFrame>();
            }
        }
    }
}
