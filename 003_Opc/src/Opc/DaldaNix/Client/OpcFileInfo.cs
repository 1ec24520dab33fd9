using System;
using System.IO;
using System.Text;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides properties and instance-methods for file nodes under OPC UA.
    /// </summary>
    public sealed class OpcFileInfo
    {
        /// <summary>
        /// These fields are filled by Refresh and guarded by Exists, so they are never read before
        /// the first lookup.
        /// </summary>
        private bool canUserWrite;
        private bool canWrite;
        private OpcFileNodeContext context;
        /// <summary>
        /// Null means the node has not been looked up yet; the first read of Exists runs that
        /// lookup.
        /// </summary>
        private bool? exists;
        private long length;
        private string mimeType;
        private OpcName name;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileInfo"/> class with the specified context.
        /// </summary>
        /// <param name="context">
        /// An object defining the context of the file.
        /// </param>
        public OpcFileInfo(OpcFileNodeContext context)
        {
            // No server call happens here; the lookup waits for the first Exists, Open or Refresh.
            ArgumentGuard.ThrowIfNullDeep(context, nameof(context), false);

            this.context = context;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileInfo"/> class with the specified context.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node.
        /// </param>
        public OpcFileInfo(OpcClient client, OpcNodeId fileNodeId)
            : this(new OpcFileNodeContext(client, fileNodeId))
        {
        }

        /// <summary>
        /// Gets a value indicating whether the file can be written by the current user.
        /// </summary>
        public bool CanUserWrite {
            get {
                if (!this.Exists) {
                    // Every metadata getter checks Exists first, so a missing node fails with this
                    // error instead of returning a default.
                    throw new InvalidOperationException(ErrorMessages.DataNotAvailable());
                }

                return this.canUserWrite;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the file can be edited.
        /// </summary>
        public bool CanWrite {
            get {
                if (!this.Exists) {
                    throw new InvalidOperationException(ErrorMessages.DataNotAvailable());
                }
                
                return this.canWrite;
            }
        }

        /// <summary>
        /// Gets the <see cref="Context"/> of this file.
        /// </summary>
        public OpcFileNodeContext Context {
            get { return this.context; }
        }
        
        /// <summary>
        /// Gets a value indicating whether the file exists.
        /// </summary>
        /// <remarks>
        /// The value of the <see cref="Exists"/> property is <see langword="false" /> if the file does not exist,
        /// maybe because the definition is not a file node, or because of a permissions issue.
        /// </remarks>
        public bool Exists {
            get {
                if (!this.exists.HasValue) {
                    // Only the first access triggers a lookup, so a cached value can go out of
                    // date until Refresh is called again.
                    Refresh();
                }

                // Refresh always sets exists, so Value cannot throw here.
                return this.exists.Value;
            }
        }

        /// <summary>
        /// Gets the size, in bytes, of the current file.
        /// </summary>
        /// <value>
        /// The size of the current file in bytes.
        /// </value>
        public long Length {
            get {
                if (!this.Exists) {
                    throw new InvalidOperationException(ErrorMessages.DataNotAvailable());
                }
                
                // Zero when the node has no Size child or it has no value.
                return this.length;
            }
        }

        /// <summary>
        /// Gets the mime-type of this file.
        /// </summary>
        public string MimeType {
            get {
                if (!this.Exists) {
                    throw new InvalidOperationException(ErrorMessages.DataNotAvailable());
                }
                
                // Null when the node has no MimeType child.
                return this.mimeType;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcName"/> of the file node this instance represents.
        /// </summary>
        /// <value>
        /// The name of the node that specifies the name of this file.
        /// </value>
        public OpcName Name {
            get {
                if (!this.Exists) {
                    throw new InvalidOperationException(ErrorMessages.DataNotAvailable());
                }
                
                return this.name;
            }
        }

        /// <summary>
        /// Creates a <see cref="StreamWriter"/> that appends UTF-8 encoded text to an existing file, or to a new file
        /// if the specified file does not exist.
        /// </summary>
        /// <returns>
        /// A stream writer that appends UTF-8 encoded text to the specified file or creates a new file.
        /// </returns>
        public StreamWriter AppendText()
        {
            // The client is reached through the context, so a buffer size is read before the open
            // checks the file.
            var buffer = this.context.Client.Configuration.TransportQuotas.MaxByteStringLength;
            // Open refreshes the metadata first and throws if the node cannot be found.
            var file = this.Open(OpcFileMode.AppendWrite);

            return new StreamWriter(file, Encoding.UTF8, buffer);
        }

        /// <summary>
        /// Creates a file stream with the specified mode.
        /// </summary>
        /// <param name="mode">
        /// One of the values that determines how to open or create the file.
        /// </param>
        /// <returns>
        /// A file stream located under the path represented by the current file with the specified mode.
        /// </returns>
        public OpcFileStream Open(OpcFileMode mode)
        {
            // Metadata is always reloaded before opening, so a file removed or added since the
            // last lookup is noticed.
            this.Refresh();

            if (!this.Exists)
            {
                throw new InvalidOperationException(ErrorMessages.DataNotAvailable());
            }

            return new OpcFileStream(this, mode);
        }

        /// <summary>
        /// Creates a read-only <see cref="OpcFileStream"/>.
        /// </summary>
        /// <returns>
        /// A read-only file stream located under the path represented by the current file.
        /// </returns>
        public OpcFileStream OpenRead()
        {
            return Open(OpcFileMode.Read);
        }

        /// <summary>
        /// Creates a stream reader that reads UTF-8 encoded text from an existing file.
        /// </summary>
        /// <returns>
        /// A stream reader with UTF-8 encoding that reads from an existing file
        /// located under the path represented by the current file.
        /// </returns>
        public StreamReader OpenText()
        {
            
            var buffer = this.context.Client.Configuration.TransportQuotas.MaxByteStringLength;
            var file = this.OpenRead();

            // Byte order mark detection is on, so a marked file is read in the encoding its mark
            // names.
            return new StreamReader(file, Encoding.UTF8, true, buffer);
        }

        /// <summary>
        /// Creates a write-only <see cref="OpcFileStream"/>.
        /// </summary>
        /// <returns>
        /// A write-only file stream located under the path represented by the current file.
        /// </returns>
        public OpcFileStream OpenWrite()
        {
            return Open(OpcFileMode.Write);
        }

        /// <summary>
        /// Refreshes the state of the <see cref="OpcFileInfo"/>.
        /// </summary>
        public void Refresh()
        {
            var data = default(OpcNodeInfo);

            try
            {
                // Any failure in the lookup or reading children is caught below and treated as a
                // missing file.
                data = OpcFileMethods.GetNodeInfo(this.context);

                if (data != null)
                {
                    this.name = data.Name;

                    // The child is looked up by its browse name; a missing child leaves the
                    // previous value in place instead of resetting it.
                    var sizeNode = data.Child("Size");
                    if (sizeNode != null)
                    {
                        // A missing or non-numeric value becomes 0.
                        this.length = sizeNode?.Attribute(OpcAttribute.Value)?.Value?.As(0L) ?? 0L;
                    }

                    var writableNode = data.Child("Writable");
                    if (writableNode != null)
                    {
                        // A missing value is read as not writable.
                        this.canWrite = writableNode?.Attribute(OpcAttribute.Value)?.Value?.As(false) ?? false;
                    }

                    var userWritableNode = data.Child("UserWritable");
                    if (userWritableNode != null)
                    {
                        this.canUserWrite = userWritableNode?.Attribute(OpcAttribute.Value)?.Value?.As(false) ?? false;
                    }

                    var mimeTypeNode = data.Child("MimeType");
                    if (mimeTypeNode != null)
                    {
                        this.mimeType = mimeTypeNode?.Attribute(OpcAttribute.Value)?.Value?.As<string>(null);
                    }     
                }
            }
            catch (Exception)
            {
            }
                
            // exists depends only on whether a node was found, so a throw while reading children
            // after that still counts as existing, with only some fields updated.
            this.exists = data != null;
        }

        /// <summary>
        /// Returns a string that describes the file by its name or node.
        /// </summary>
        /// <returns>
        /// A string that describes the file by its name or node.
        /// </returns>
        public override string ToString()
        {
            // According to Microsoft the conventional output for a ToString is:
            // ClassName: Property=Value, Property=Value...
            // - https://docs.microsoft.com/en-us/dotnet/csharp/programming-guide/classes-and-structs/how-to-override-the-tostring-method

            if (this.name == null) {
                // With no lookup done yet, or none that found a name, the node ID is shown; this
                // never triggers a server call.
                return string.Format("File, Node={0}", this.context.NodeId);
            }

            return string.Format("File, Name={0}", this.name.Value);
        }
    }
}
