using System.Collections.Generic;

namespace Opc.DaldaNix {

    public partial class OpcEncodingStackTrace {
        /// <summary>
        /// The frames as given to the constructor, possibly a lazy sequence.
        /// </summary>
        private readonly IEnumerable<OpcEncodingStackFrame> m_frames;

        /// <summary>
        /// The frames as an array, made on first use.
        /// </summary>
        private OpcEncodingStackFrame[] m_materializedFrames;

        /// <summary>
        /// The text of the stack trace, made on first use.
        /// </summary>
        private string m_stackTraceText;

        /// <summary>
        ///   Gets the encoding of the operation the stack trace was captured in.
        /// </summary>
        public OpcEncodingType EncodingType { get; }
    }
}
