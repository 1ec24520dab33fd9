using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the modes to open a file node with; the bits of the Open method's mode of the OPC UA specification.
    /// </summary>
    [Flags]
    public enum OpcFileMode : byte
    {
        /// <summary>
        /// No mode.
        /// </summary>
        None = 0,
        /// <summary>
        /// The file is opened for reading.
        /// </summary>
        Read = 1,
        /// <summary>
        /// The file is opened for writing.
        /// </summary>
        Write = 2,
        /// <summary>
        /// The existing content of the file is erased.
        /// </summary>
        EraseExisting = 4,
        /// <summary>
        /// The writes are appended at the end of the file.
        /// </summary>
        Append = 8,
        /// <summary>
        /// The file is opened for writing at its end.
        /// </summary>
        AppendWrite = Append | Write
    }
}
