using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the marks set on an <see cref="OpcName"/>.
    /// </summary>
    [Flags]
    internal enum NameFlags
    {
        /// <summary>
        /// No mark.
        /// </summary>
        None = 0,
        /// <summary>
        /// The name is marked readable.
        /// </summary>
        Readable = 1 << 0,
        /// <summary>
        /// The name is marked writable.
        /// </summary>
        Writable = 1 << 1
    }
}
