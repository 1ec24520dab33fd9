/*
 * Wraps the frames that an encoding processor reports in an enumerable, indexable stack trace that
 * formats like an exception stack trace. Capture projects the processor frames lazily and links
 * each new frame to the one created before it as its parent. Every reader goes through
 * EnsureFramesMaterialized, which runs that projection once and keeps the resulting array.
 * ToString builds its text from that array on the first call and caches it. Whether processors
 * generate frames at all is controlled by one static switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Opc.Ua;

namespace Opc.DaldaNix {

    /// <summary>
    ///   Represents a stack trace of an encoding operation.
    /// </summary>
    public partial class OpcEncodingStackTrace : IEnumerable<OpcEncodingStackFrame> {
        /// <summary>
        /// The frames may be a lazy sequence; it stays unevaluated until a member needs the frames.
        /// </summary>
        private OpcEncodingStackTrace(OpcEncodingType encodingType, IEnumerable<OpcEncodingStackFrame> frames) {
            ArgumentGuard.RequiredObject(frames, nameof(frames), false);

            this.EncodingType = encodingType;
            this.m_frames = frames;
        }

        /// <summary>
        ///   Returns an empty encoding stack trace.
        /// </summary>
        public static OpcEncodingStackTrace Empty {
            // Each read builds a new instance with no frames, reported as binary encoding.
            get { return new OpcEncodingStackTrace(OpcEncodingType.Binary, Array.Empty<OpcEncodingStackFrame>()); }
        }

        /// <summary>
        ///   Determines whether a stack trace is generated and exposed when encoding errors occur.
        /// </summary>
        public static bool IsEnabled {
            // This reads and writes a static setting on EncodingProcessorExtensions, so a change
            // affects every use of that setting, not just one trace.
            get { return EncodingProcessorExtensions.GenerateStackTrace; }
            set { EncodingProcessorExtensions.GenerateStackTrace = value; }
        }

        /// <summary>
        ///   Gets the number of frames in the stack trace.
        /// </summary>
        public int FrameCount {
            get {
                this.EnsureFramesMaterialized();
                return this.m_materializedFrames.Length;
            }
        }

        /// <summary>
        ///   Returns a value indicating whether the encoding stack trace contains frames.
        /// </summary>
        public bool IsEmpty {
            // Reads the materialized array, so a lazy Capture sequence is not run again.
            get { return this.FrameCount == 0; }
        }

        internal static OpcEncodingStackTrace Capture(IEncodingProcessor processor) {
            ArgumentGuard.RequiredObject(processor, nameof(processor), false);

            // The cast converts the processor's encoding type by its numeric value.
            OpcEncodingType encodingType = (OpcEncodingType) processor.EncodingType;
            IEnumerable<EncodingFrame> encodingFrames = processor.GetFrames();

            // CreateFrame captures parentFrame, which advances as the Select runs, so each frame's
            // parent is the frame produced just before it. A second enumeration of the projection
            // would start with the previous run's last frame as parent, which is why readers use
            // the materialized array.
            OpcEncodingStackFrame parentFrame = null;
            IEnumerable<OpcEncodingStackFrame> encodingStackFrames = encodingFrames.Select(CreateFrame);
            return new OpcEncodingStackTrace(encodingType, encodingStackFrames);

            OpcEncodingStackFrame CreateFrame(EncodingFrame f) {
                OpcEncodingStackFrame encodingStackFrame = OpcEncodingStackFrame.Create(encodingType, f, parentFrame);
                parentFrame = encodingStackFrame;
                return encodingStackFrame;
            }
        }

        /// <summary>
        /// Enumeration goes over the materialized array, so the frame projection runs only once.
        /// </summary>
        IEnumerator<OpcEncodingStackFrame> IEnumerable<OpcEncodingStackFrame>.GetEnumerator() {
            this.EnsureFramesMaterialized();
            return ((IEnumerable<OpcEncodingStackFrame>) this.m_materializedFrames).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            this.EnsureFramesMaterialized();
            return this.m_materializedFrames.GetEnumerator();
        }

        /// <summary>
        ///   Returns the frame with the specified index in the stack trace.
        /// </summary>
        public OpcEncodingStackFrame GetFrame(int index) {
            this.EnsureFramesMaterialized();

            // An out-of-range index returns null instead of throwing; for a three-frame trace,
            // only indexes 0 to 2 return a frame.
            if (index < 0 || index >= this.m_materializedFrames.Length)
                return null;

            return this.m_materializedFrames[index];
        }

        /// <summary>
        ///   Returns an array of stack trace frames.
        /// </summary>
        public OpcEncodingStackFrame[] GetFrames() {
            this.EnsureFramesMaterialized();
            // A copy is returned so callers cannot alter the cached array.
            return this.m_materializedFrames.ToArray();
        }

        /// <summary>
        ///   Returns a string that represents the encoding stack trace.
        /// </summary>
        public override string ToString() {
            // The text is built once and cached; the materialized frames do not change afterwards,
            // so the cached text stays valid.
            if (this.m_stackTraceText == null) {
                OpcEncodingStackFrame[] stackFrames = this.GetFrames();

                if (stackFrames.Length == 0) {
                    this.m_stackTraceText = "No frames available.";
                }
                else {
                    string stackTraceLinePrefix = String.Empty;
                    StringBuilder stackTraceBuilder = new StringBuilder();

                    for (int i = 0; i < stackFrames.Length; i++) {
                        OpcEncodingStackFrame stackFrame = stackFrames[i];

                        // Only the first frame supplies a header: the exception type name, then
                        // the exception message or, when there is no exception, the frame message.
                        if (i == 0) {
                            Exception frameException = stackFrame.Exception;

                            if (frameException != null) {
                                stackTraceBuilder.Append(frameException.GetType().FullName);
                                stackTraceBuilder.Append(": ");
                            }

                            string frameExceptionMessage = frameException?.Message ?? stackFrame.Message;

                            if (frameExceptionMessage != null) {
                                stackTraceBuilder.Append(frameExceptionMessage);
                                stackTraceBuilder.AppendLine();

                                // Frame lines are indented only when a header line was written.
                                stackTraceLinePrefix = "   ";
                            }
                        }

                        // With a first-frame message Bad value, method Encode, field Count and
                        // binary encoding, the text is Bad value, a line break, then four spaces
                        // followed by at Encode(typename Count) in Binary.
                        stackTraceBuilder.Append(stackTraceLinePrefix);
                        stackTraceBuilder.Append(" at ");
                        stackTraceBuilder.Append(stackFrame.MethodName ?? "anonymous_method");

                        // The relative type id is preferred; the absolute one is used only when it
                        // is null.
                        OpcNodeId frameTypeId = stackFrame.TypeId ?? stackFrame.TypeIdAbsolute;

                        if (frameTypeId != null) {
                            stackTraceBuilder.Append('<');
                            stackTraceBuilder.Append(frameTypeId.ToString());
                            stackTraceBuilder.Append('>');
                        }

                        stackTraceBuilder.Append('(');
                        Type frameFieldType = stackFrame.FieldType;
                        stackTraceBuilder.Append((frameFieldType != null ? UaTypeConverter.GetTypeDisplayName(frameFieldType) : null) ?? "unknown_list");
                        stackTraceBuilder.Append(' ');
                        stackTraceBuilder.Append(stackFrame.FieldName ?? "anonymous_field");

                        object frameInstance = stackFrame.Instance;

                        if (frameInstance != null) {
                            stackTraceBuilder.Append(" {");
                            stackTraceBuilder.Append(frameInstance.ToString());
                            stackTraceBuilder.Append('}');
                        }

                        stackTraceBuilder.Append(')');
                        stackTraceBuilder.Append(" in ");
                        stackTraceBuilder.Append(this.EncodingType);

                        // No line break follows the last frame, so the text has no trailing
                        // newline.
                        if (i < stackFrames.Length - 1)
                            stackTraceBuilder.AppendLine();
                    }

                    this.m_stackTraceText = stackTraceBuilder.ToString();
                }
            }

            return this.m_stackTraceText;
        }

        private void EnsureFramesMaterialized() {
            if (this.m_materializedFrames == null) {
                OpcEncodingStackFrame[] frames = this.m_frames.ToArray();

                // An empty projection is replaced by the shared empty array.
                if (frames.Length == 0) {
                    this.m_materializedFrames = Array.Empty<OpcEncodingStackFrame>();
                }
                else {
                    this.m_materializedFrames = frames;
                }
            }
        }
    }
}
