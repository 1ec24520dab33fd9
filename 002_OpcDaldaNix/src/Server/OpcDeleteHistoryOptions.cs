using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Flags enum; None is 0 and therefore the default value.
    /// </summary>
    [Flags]
    public enum OpcDeleteHistoryOptions
    {
        /// <summary>
        /// Do not any specify any options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Single flag; None | Modified is still 1.
        /// </summary>
        Modified = 1
    }
}
