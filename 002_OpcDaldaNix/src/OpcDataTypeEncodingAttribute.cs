using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the attribute used to mark an OPC data type with its respective encodings usable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = true, Inherited = false)]
    public class OpcDataTypeEncodingAttribute : Attribute
    {
        /// <summary>
        /// Set once by whichever constructor runs; no setter exists, so the encoding ID cannot
        /// change after the attribute is built.
        /// </summary>
        private readonly OpcNodeId id;
        /// <summary>
        /// Stays null unless set through the named property; GetEncoding treats null and empty
        /// alike as "no namespace URI".
        /// </summary>
        private string namespaceUri;
        private OpcEncodingType type;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        public OpcDataTypeEncodingAttribute(byte[] id) : this()
        {
            // No namespace is given here, so the node ID is built from the bytes alone.
            this.id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace index.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceIndex">The data type namespace index.</param>
        public OpcDataTypeEncodingAttribute(byte[] id, int namespaceIndex) : this()
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace URI.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceUri">The data type namespace URI.</param>
        public OpcDataTypeEncodingAttribute(byte[] id, string namespaceUri) : this()
        {
            // The URI is parsed here, when the attribute is constructed; it is separate from the
            // NamespaceUri property, which GetEncoding reads later.
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        public OpcDataTypeEncodingAttribute(int id) : this()
        {
            // Each numeric and string overload chains to the private constructor first, so Type is
            // Binary before the ID is assigned.
            this.id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace index.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceIndex">The data type namespace index.</param>
        public OpcDataTypeEncodingAttribute(int id, int namespaceIndex) : this()
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace URI.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceUri">The data type namespace URI.</param>
        public OpcDataTypeEncodingAttribute(int id, string namespaceUri) : this()
        {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        public OpcDataTypeEncodingAttribute(uint id) : this()
        {
            this.id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace index.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceIndex">The data type namespace index.</param>
        public OpcDataTypeEncodingAttribute(uint id, int namespaceIndex) : this()
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace URI.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceUri">The data type namespace URI.</param>
        public OpcDataTypeEncodingAttribute(uint id, string namespaceUri) : this()
        {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        public OpcDataTypeEncodingAttribute(string id) : this()
        {
            // The single-argument string overload parses the text as a full node ID, unlike the
            // two-argument string overloads, which use the text as the identifier value.
            this.id = OpcNodeId.FromText(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace index.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceIndex">The data type namespace index.</param>
        public OpcDataTypeEncodingAttribute(string id, int namespaceIndex) : this()
        {
            // Here the string is the identifier itself, paired with the given namespace index, not
            // parsed node ID text.
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeEncodingAttribute"/> class
        /// with the specified namespace URI.
        /// </summary>
        /// <param name="id">The data type encoding ID.</param>
        /// <param name="namespaceUri">The data type namespace URI.</param>
        public OpcDataTypeEncodingAttribute(string id, string namespaceUri) : this()
        {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Shared by every public constructor through this(), so every instance starts with the
        /// Binary encoding unless Type is set afterwards.
        /// </summary>
        private OpcDataTypeEncodingAttribute()
        {
            // Binary is the documented default for Type; a named Type argument on the attribute
            // overrides it after this runs.
            this.Type = OpcEncodingType.Binary;
        }

        /// <summary>
        /// Gets the data type encoding ID.
        /// </summary>
        /// <value>
        /// The data type encoding ID.
        /// </value>
        public OpcNodeId Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Gets or sets the Namespace URI for the data type.
        /// </summary>
        /// <value>
        /// The Namespace URI the data type.
        /// </value>
        public string NamespaceUri
        {
            get
            {
                return this.namespaceUri;
            }
            set
            {
                this.namespaceUri = value;
            }
        }

        /// <summary>
        /// Gets or sets the encoding type the data type.
        /// </summary>
        /// <value>
        /// One of the <see cref="OpcEncodingType"/> values. The default is
        /// <see cref="OpcEncodingType.Binary"/>.
        /// </value>
        public OpcEncodingType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// Returns the <see cref="OpcEncoding"/> instance from the attribute properties.
        /// </summary>
        /// <returns>
        ///     Returns an <see cref="OpcEncoding"/> instance from the attribute
        ///     or <see langword="null"/> if the attribute does not specify a valid encoding.
        /// </returns>
        public OpcEncoding GetEncoding()
        {
            // Stays null for any encoding type other than Binary or Xml, and when a non-empty
            // NamespaceUri fails to parse.
            OpcEncoding result = null;

            OpcNodeId id = this.Id;
            OpcEncodingType type = this.Type;
            string namespaceUri = this.NamespaceUri;

            // With no namespace URI, the encoding is built from the ID alone, so it carries
            // whatever namespace the ID got from the constructor.
            if (String.IsNullOrEmpty(namespaceUri))
            {
                switch (type)
                {
                    case OpcEncodingType.Binary:
                        result = OpcEncoding.Binary(id);
                        break;
                    case OpcEncodingType.Xml:
                        result = OpcEncoding.Xml(id);
                        break;
                }
            }
            else
            {
                OpcNamespace @namespace;

                // TryParse is used so an unparsable URI makes this return null instead of
                // throwing.
                if (OpcNamespace.TryParse(namespaceUri, out @namespace))
                {
                    switch (type)
                    {
                        case OpcEncodingType.Binary:
                            result = OpcEncoding.Binary(id, @namespace);
                            break;
                        case OpcEncodingType.Xml:
                            result = OpcEncoding.Xml(id, @namespace);
                            break;
                    }
                }
            }

            return result;
        }
    }
}
