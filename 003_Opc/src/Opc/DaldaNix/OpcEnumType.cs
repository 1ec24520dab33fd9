using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies what the model spans.
    /// </summary>
    public enum OpcEnumType
    {
        /// <summary>
        /// The text format. Decides the model on the values adding strings.
        /// </summary>
        Default = 0x0000,

        /// <summary>
        /// The values only format. Ignores all strings and span the model over the values.
        /// </summary>
        Values = 0x0001,

        /// <summary>
        /// The text only format. Span the model over the strings and let the values strim.
        /// </summary>
        Strings = 0x0002,

        /// <summary>
        /// The flags format. The values are bits that combine.
        /// </summary>
        Flags = 0x0004,

        /// <summary>
        /// The numeric format. The values are numbers.
        /// </summary>
        Numeric = 0x0008,

        /// <summary>
        /// No format is specified.
        /// </summary>
        None = -1
    }
}
