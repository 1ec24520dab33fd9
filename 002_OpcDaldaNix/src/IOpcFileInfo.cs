using System;
using System.IO;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the file a file node gives access to.
    /// </summary>
    public interface IOpcFileInfo
    {
        /// <summary>
        /// Gets a value indicating whether the file exists.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Gets a value indicating whether the file is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the length of the file in bytes.
        /// </summary>
        long Length { get; }

        /// <summary>
        /// Gets the MIME type of the file.
        /// </summary>
        string GetMimeType();

        /// <summary>
        /// Opens the file in the mode specified.
        /// </summary>
        Stream Open(OpcFileMode mode);

        /// <summary>
        /// Refreshes the state of the file.
        /// </summary>
        void Refresh();
    }
}
