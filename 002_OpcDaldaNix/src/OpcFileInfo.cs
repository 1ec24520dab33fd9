using System;
using System.IO;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Encapsulates access to files.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    public class OpcFileInfo : IOpcFileInfo
    {
        /// <summary>
        /// The wrapped FileInfo caches file metadata, so Exists, IsReadOnly and Length can be stale
        /// until Refresh is called.
        /// </summary>
        readonly FileInfo m_underlyingFileInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileInfo" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// </requirements>
        public OpcFileInfo(string filePath)
            : this(new FileInfo(filePath))
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileInfo" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// </requirements>
        public OpcFileInfo(FileInfo underlyingFileInfo)
        {
            // A null FileInfo is rejected at construction, so every member below can use the field
            // without checking it.
            ArgumentValidator.ThrowIfNull(underlyingFileInfo, StringTable.Lookup(414780565), false);

            m_underlyingFileInfo = underlyingFileInfo;
        }

        /// <inheritdoc />
        public bool Exists
        {
            // Reflects the FileInfo's cached state, not a fresh file system query.
            get { return m_underlyingFileInfo.Exists; }
        }

        /// <inheritdoc />
        public virtual bool IsReadOnly
        {
            // Virtual so subclasses can report read-only status by another rule.
            get { return m_underlyingFileInfo.IsReadOnly; }
        }

        /// <inheritdoc />
        public long Length
        {
            // The FileInfo throws here if the file does not exist.
            get { return m_underlyingFileInfo.Length; }
        }
        
        /// <summary>
        /// Gets the underlying file object.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// </requirements>
        public FileInfo UnderlyingFileInfo
        {
            get { return m_underlyingFileInfo; }
        }
        
        /// <summary>
        /// Maps the file mode to the file system mode, access and share options.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// </requirements>
        private static void MapFileMode(OpcFileMode mode, out FileMode fileMode, out FileAccess fileAccess, out FileShare fileShare)
        {
            // CreateNew and zero access act as markers meaning "no read or write flag matched",
            // and Open checks for them and rejects the mode.
            fileMode = FileMode.CreateNew;
            fileAccess = 0;
            fileShare = FileShare.None;
            
            // Read alone opens an existing file and allows other readers to share it.
            if ((mode & OpcFileMode.Read) == OpcFileMode.Read)
            {
                fileMode = FileMode.Open;
                fileAccess = fileAccess | FileAccess.Read;
                fileShare = fileShare | FileShare.Read;
            }

            // Any write access removes read sharing, so a file opened for writing is locked
            // exclusively.
            if ((mode & OpcFileMode.Write) == OpcFileMode.Write)
            {
                fileMode = FileMode.Open;
                fileAccess = fileAccess | FileAccess.Write;
                fileShare = FileShare.None;
                fileShare = FileShare.None;
            }
            
            // Checked after Write so it overrides the file mode: an existing file is cut to zero
            // length.
            if ((mode & OpcFileMode.EraseExisting) == OpcFileMode.EraseExisting)
            {
                fileMode = FileMode.Truncate;
                fileAccess = fileAccess | FileAccess.Write;
                fileShare = FileShare.None;
            }
            
            // Checked last, so Append wins over Truncate when both flags are set; FileMode.Append
            // only works with write-only access.
            if ((mode & OpcFileMode.Append) == OpcFileMode.Append)
            {
                fileMode = FileMode.Append;
                fileAccess = fileAccess | FileAccess.Write;
                fileShare = FileShare.None;
            }
        }
        
        /// <inheritdoc />
        public string GetMimeType()
        {
            // The MIME type comes from the wrapped FileInfo, not from reading the file's contents.
            return MimeTypes.GetMimeType(m_underlyingFileInfo);
        }

        /// <inheritdoc />
        public virtual Stream Open(OpcFileMode mode)
        {
            // For example, Read alone gives Open, Read and FileShare.Read, while Read plus Append
            // gives Append with both Read and Write access.
            MapFileMode(mode, out var fileMode, out var fileAccess, out var fileShare);

            // the open method should not receive an invalid disposition code.
            if (fileMode == FileMode.CreateNew || fileAccess == 0)
                throw new ArgumentException(StringTable.Lookup(414780594));

            // Validation is done here so that subclasses overriding OpenCore only ever receive a
            // mapped, valid combination.
            return OpenCore(fileMode, fileAccess, fileShare);
        }

        /// <inheritdoc />
        public void Refresh()
        {
            // Reloads the cached metadata that Exists, IsReadOnly and Length report.
            m_underlyingFileInfo.Refresh();
        }
        
        /// <summary>
        /// Opens the actual underlying file.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// </requirements>
        protected virtual Stream OpenCore(FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            // Any failure from the file system, such as a missing file, propagates to the caller
            // unchanged.
            return m_underlyingFileInfo.Open(fileMode, fileAccess, fileShare);
        }
    }
}
