using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the access levels of a variable node; the AccessLevel bits of the OPC UA specification.
    /// </summary>
    [Flags]
    public enum OpcAccessLevel : byte
    {
        /// <summary>
        /// No access.
        /// </summary>
        None = 0,
        /// <summary>
        /// The current value can be read.
        /// </summary>
        CurrentRead = 1,
        /// <summary>
        /// The current value can be written.
        /// </summary>
        CurrentWrite = 2,
        /// <summary>
        /// The current value can be read and written.
        /// </summary>
        CurrentReadOrWrite = CurrentRead | CurrentWrite,
        /// <summary>
        /// The history can be read.
        /// </summary>
        HistoryRead = 4,
        /// <summary>
        /// The history can be updated.
        /// </summary>
        HistoryWrite = 8,
        /// <summary>
        /// The history can be read and updated.
        /// </summary>
        HistoryReadOrWrite = HistoryRead | HistoryWrite
    }
}
