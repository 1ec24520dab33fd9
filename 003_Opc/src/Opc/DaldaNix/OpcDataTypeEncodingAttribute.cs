using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes an additional encoding to a <see cref="OpcDataTypeInfo"/>.
    /// <para>Use the encodings attribute to ensure more than one encoding to a certain data type.</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class OpcDataTypeEncodingAttribute : Attribute
    {
        /// <summary>
        /// Assigned by every public constructor; the private one leaves it null.
        /// </summary>
        private readonly OpcNodeId m_id;

        private string m_namespaceUri;
        private OpcEncodingType m_type;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        public OpcDataTypeEncodingAttribute(byte[] id)
            : this()
        {
            this.m_id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceIndex">The index of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(byte[] id, int namespaceIndex)
            : this()
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceUri">The URI of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(byte[] id, string namespaceUri)
            : this()
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        public OpcDataTypeEncodingAttribute(int id)
            : this()
        {
            this.m_id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceIndex">The index of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(int id, int namespaceIndex)
            : this()
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceUri">The URI of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(int id, string namespaceUri)
            : this()
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        public OpcDataTypeEncodingAttribute(uint id)
            : this()
        {
            this.m_id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceIndex">The index of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(uint id, int namespaceIndex)
            : this()
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceUri">The URI of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(uint id, string namespaceUri)
            : this()
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        public OpcDataTypeEncodingAttribute(string id)
            : this()
        {
            this.m_id = OpcNodeId.FromStringIdentifier(id);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceIndex">The index of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(string id, int namespaceIndex)
            : this()
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeEncodingAttribute"/>.
        /// </summary>
        /// <param name="id">The encoding id in the opc_server_address_space.</param>
        /// <param name="namespaceUri">The URI of the namespace where the encoding is stored (NamespaceArray).</param>
        public OpcDataTypeEncodingAttribute(string id, string namespaceUri)
            : this()
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        private OpcDataTypeEncodingAttribute()
        {
            // Binary is the default encoding kind unless the Type named argument changes it.
            this.Type = OpcEncodingType.Binary;
        }

        /// <summary>
        /// Gets the encoding id in the opc_server_address_space.
        /// </summary>
        public OpcNodeId Id
        {
            get { return this.m_id; }
        }

        /// <summary>
        /// Gets or sets the namespace the encoding is stored for.
        /// <para>NamespaceArray in opc_server_address_space.</para>
        /// </summary>
        public string NamespaceUri
        {
            get { return this.m_namespaceUri; }
            set { this.m_namespaceUri = value; }
        }

        /// <summary>
        /// Gets or sets the encoding kind.
        /// </summary>
        public OpcEncodingType Type
        {
            get { return this.m_type; }
            set { this.m_type = value; }
        }

        /// <summary>
        /// Creates and returns an <see cref="OpcEncoding"/> with information
        /// about the encoding defined by the data type encoding attribute.
        /// </summary>
        /// <returns>
        /// The <see cref="OpcEncoding"/> configured by the attribute or <see langword="null"/>
        /// if the type of encoding or the encoding namespace URI are invalid.
        /// </returns>
        public OpcEncoding GetEncoding()
        {
            // NamespaceUri is a named property separate from the namespace passed to a
            // constructor; when set it is passed in addition to Id.
            OpcEncodingType type = this.Type;
            string namespaceUri = this.NamespaceUri;

            // Without a NamespaceUri the encoding uses only the ID and its own namespace.
            if (string.IsNullOrEmpty(namespaceUri))
            {
                switch (type)
                {
                    case OpcEncodingType.Binary:
                        return OpcEncoding.Binary(this.Id);
                    case OpcEncodingType.Xml:
                        return OpcEncoding.Xml(this.Id);
                    // Encoding kinds other than Binary and Xml are not expressible and yield null.
                    default:
                        return null;
                }
            }

            OpcNamespace @namespace;
            // An unparsable NamespaceUri makes the attribute produce no encoding rather than
            // throw.
            if (!OpcNamespace.TryParse(namespaceUri, out @namespace))
                return null;

            switch (type)
            {
                case OpcEncodingType.Binary:
                    return OpcEncoding.Binary(this.Id, @namespace);
                case OpcEncodingType.Xml:
                    return OpcEncoding.Xml(this.Id, @namespace);
                default:
                    return null;
            }
        }
    }
}
