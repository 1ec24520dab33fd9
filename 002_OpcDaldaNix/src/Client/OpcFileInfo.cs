using System;
using System.IO;
using System.Text;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides access to the instance and informational properties of a file, and contains methods for opening files.
    /// This class cannot be inherited.
    /// </summary>
    public sealed class OpcFileInfo
    {
        private bool m_userWritable = false;
        private bool m_writable = false;
        private OpcFileNodeContext m_context = null;
        /// <summary>
        /// Null means not yet loaded; the first read of Exists triggers a Refresh.
        /// </summary>
        private bool? m_exists;
        private long m_length;
        private string m_mimeType;
        private OpcName m_name;


        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcFileInfo"/> class.</para>
        /// </summary>
        /// <param name="context">Specifies the OPC UA context containing all instance properties and methods of the file on an OPC UA server.</param>
        public OpcFileInfo(OpcFileNodeContext context)
        {
            ArgumentGuard.ThrowIfNull(context, StringResources.ArgumentName.context);

            m_context = context;
        }


        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcFileInfo"/> class.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file on an OPC UA server.</param>
        public OpcFileInfo(OpcClient client, OpcNodeId fileNodeId)
        : this(new OpcFileNodeContext(client, fileNodeId))
        {
        }


        /// <summary>
        /// <para>Gets a value indicating whether the specified current user has write permissions to the file.</para>
        /// </summary>
        public bool CanUserWrite
        {
            get
            {
                // Reading Exists loads the file information if it has not been loaded yet.
                if (Exists == false)
                {
                    throw new InvalidOperationException(ErrorMessages.FileInfoNotInitialized());
                }

                return m_userWritable;
            }
        }

        /// <summary>
        /// <para>Gets a value indicating whether the file can accept writes.</para>
        /// </summary>
        public bool CanWrite
        {
            get
            {
                if (Exists == false)
                {
                    throw new InvalidOperationException(ErrorMessages.FileInfoNotInitialized());
                }

                return m_writable;
            }
        }

        /// <summary>
        /// <para>Gets the context that contains OPC UA methods and properties of the file.</para>
        /// </summary>
        /// <returns>
        /// A <see cref="OpcFileNodeContext"/> with the OPC UA context for this file information.
        /// </returns>
        public OpcFileNodeContext Context
        {
            get { return m_context; }
        }

        /// <summary>
        /// <para>Gets a value indicating whether a file exists.</para>
        /// </summary>
        public bool Exists
        {
            get
            {
                // Loaded only once; later changes on the server are seen only after Refresh is
                // called explicitly.
                if (m_exists == null)
                {
                    Refresh();
                }

                // Refresh always assigns this field, so Value cannot throw.
                return m_exists.Value;
            }
        }

        /// <summary>
        /// <para>Gets the size, in bytes, of the current file.</para>
        /// </summary>
        public long Length
        {
            get
            {
                if (Exists == false)
                {
                    throw new InvalidOperationException(ErrorMessages.FileInfoNotInitialized());
                }

                return m_length;
            }
        }

        /// <summary>
        /// <para>Gets the mime type describing the content of the file.</para>
        /// </summary>
        public string MimeType
        {
            get
            {
                if (Exists == false)
                {
                    throw new InvalidOperationException(ErrorMessages.FileInfoNotInitialized());
                }

                return m_mimeType;
            }
        }

        /// <summary>
        /// <para>Gets the name of the file.</para>
        /// </summary>
        public OpcName Name
        {
            get
            {
                if (Exists == false)
                {
                    throw new InvalidOperationException(ErrorMessages.FileInfoNotInitialized());
                }

                return m_name;
            }
        }


        /// <summary>
        /// <para>Creates a stream writer that appends and encodes the source string to the file.</para>
        /// </summary>
        /// <returns>A new <see cref="StreamWriter"/> object.</returns>
        public StreamWriter AppendText()
        {
            // Opening refreshes the file state and throws if the file is missing.
            var bufferSize = m_context.Client.Configuration.TransportQuotas.MaxByteStringLength;

            return new StreamWriter(Open(OpcFileMode.AppendWrite), Encoding.UTF8, bufferSize);
        }

        /// <summary>
        /// <para>Opens a file on an OPC UA server with the specified mode.</para>
        /// </summary>
        /// <param name="mode">Specifies the access mode by which to open the file.</param>
        /// <returns>A new <see cref="OpcFileStream"/> object.</returns>
        public OpcFileStream Open(OpcFileMode mode)
        {
            // Refreshes every time so the existence check and properties are current before
            // opening.
            Refresh();

            if (Exists == false)
            {
                throw new InvalidOperationException(ErrorMessages.FileInfoNotInitialized());
            }

            return new OpcFileStream(this, mode);
        }

        /// <summary>
        /// <para>Opens an existing file for reading.</para>
        /// </summary>
        /// <returns>A read-only stream for reading text from the file to the OPC UA server.</returns>
        public OpcFileStream OpenRead()
        {
            return Open(OpcFileMode.Read);
        }

        /// <summary>
        /// <para>Opens an existing UTF-8 encoded text file for reading.</para>
        /// </summary>
        /// <returns>A stream reader on the file.</returns>
        public StreamReader OpenText()
        {
            var bufferSize = m_context.Client.Configuration.TransportQuotas.MaxByteStringLength;

            // Byte order marks are detected and override UTF-8 when present.
            return new StreamReader(OpenRead(), Encoding.UTF8, true, bufferSize);
        }

        /// <summary>
        /// <para>Opens an existing file for writing.</para>
        /// </summary>
        /// <returns>An unshared writable stream.</returns>
        public OpcFileStream OpenWrite()
        {
            return Open(OpcFileMode.Write);
        }

        /// <summary>
        /// <para>Refreshes the state of the file information.</para>
        /// </summary>
        public void Refresh()
        {
            OpcNodeInfo result = null;

            // Any failure while loading is swallowed and makes the file count as not existing.
            try
            {
                result = OpcFileMethods.GetNodeInfo(m_context);
                if (result != null)
                {
                    m_name = result.Name;
                    
                    var sizeNode = result.Child(StringResources.FileProperty_Size);
                    if (sizeNode != null)
                    {
                        // A missing or unconvertible size gives 0.
                        m_length = m_context.Client.ReadNode(sizeNode.NodeId)?.As<long>(0L) ?? default;
                    }

                    var writableNode = result.Child(StringResources.FileProperty_Writable);
                    if (writableNode != null)
                    {
                        // A missing or unconvertible value gives false, so the file is treated as
                        // not writable.
                        m_writable = m_context.Client.ReadNode(writableNode.NodeId)?.As<bool>(false) ?? default;
                    }

                    var userWritableNode = result.Child(StringResources.FileProperty_UserWritable);
                    if (userWritableNode != null)
                    {
                        m_userWritable = m_context.Client.ReadNode(userWritableNode.NodeId)?.As<bool>(false) ?? default;
                    }

                    var mimeTypeNode = result.Child(StringResources.FileProperty_MimeType);
                    if (mimeTypeNode != null)
                    {
                        // Can stay null even when the file exists.
                        m_mimeType = m_context.Client.ReadNode(mimeTypeNode.NodeId)?.As<string>(null);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Set even after an exception, so Exists never stays unloaded after a Refresh. Fields
            // set before the failure keep their new values.
            m_exists = result != null;
        }

        /// <summary>
        /// Returns the file name.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> with the OPC UA node ID if the file name is empty; otherwise the name of the file.
        /// </returns>
        public override string ToString()
        {
            // The name is known only after Refresh, so before that the node id is shown instead.
            if (m_name == null)
            {
                return string.Format(StringResources.FileNodeIdText, m_context.NodeId);
            }

            return string.Format(StringResources.FileNameText, m_name.Value);
        }
    }
}
