using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the marks set on an <see cref="OpcNodeId"/>.
    /// </summary>
    [Flags]
    internal enum OpcNodeIdFlags
    {
        /// <summary>
        /// No mark.
        /// </summary>
        None = 0,
        /// <summary>
        /// The first mark.
        /// </summary>
        FlagOne = 1 << 0,
        /// <summary>
        /// The second mark.
        /// </summary>
        FlagTwo = 1 << 1
    }
}
