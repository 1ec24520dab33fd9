using System;

namespace Opc.DaldaNix {
    /// <summary>
    /// Determines the definition of a data type based on an 
    /// <see cref="OpcNodeId"/> resource identifier.
    /// <http://reference.opcfoundation.org/v104/Core/DataTypes/>
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    /// <ocsadoc order="14" />
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)] 
    public partial class OpcDataTypeAttribute : Attribute {
        /// <summary>
        /// Fixed at construction; the namespace URI may be overridden later through NamespaceUri.
        /// </summary>
        private readonly OpcNodeId id;
        private string description;
        private string namespaceUri;
        private bool useDataTypeDescription;

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        public OpcDataTypeAttribute(byte[] id) {
            this.id = new OpcNodeId(id);
            // Every constructor enables UseDataTypeDescription; callers must set it to false
            // explicitly to encode with the builtin type id instead.
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public OpcDataTypeAttribute(byte[] id, int namespaceIndex) {
            this.id = new OpcNodeId(id, namespaceIndex);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceUri">The URI of the namespace.</param>
        public OpcDataTypeAttribute(byte[] id, string namespaceUri) {
            // The URI form parses the namespace immediately, so an invalid URI fails when the
            // attribute is constructed.
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        public OpcDataTypeAttribute(int id) {
            this.id = new OpcNodeId(id);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public OpcDataTypeAttribute(int id, int namespaceIndex) {
            this.id = new OpcNodeId(id, namespaceIndex);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceUri">The URI of the namespace.</param>
        public OpcDataTypeAttribute(int id, string namespaceUri) {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        public OpcDataTypeAttribute(uint id) {
            this.id = new OpcNodeId(id);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public OpcDataTypeAttribute(uint id, int namespaceIndex) {
            this.id = new OpcNodeId(id, namespaceIndex);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceUri">The URI of the namespace.</param>
        public OpcDataTypeAttribute(uint id, string namespaceUri) {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        public OpcDataTypeAttribute(string id) {
            // Only the single-string form parses the full node id text; the forms with a namespace
            // treat the string as a plain identifier.
            this.id = OpcNodeId.FromText(id);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public OpcDataTypeAttribute(string id, int namespaceIndex) {
            this.id = new OpcNodeId(id, namespaceIndex);
            UseDataTypeDescription = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeAttribute"/> class.
        /// </summary>
        /// <param name="id">The node id of the data type definition.</param>
        /// <param name="namespaceUri">The URI of the namespace.</param>
        public OpcDataTypeAttribute(string id, string namespaceUri) {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            UseDataTypeDescription = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the node id of the data type definition.
        /// </summary>
        /// <value>
        /// The <see cref="OpcNodeId"/> of the data type.
        /// </value>
        public OpcNodeId Id {
          get { return id; }
        }
        /// <summary>
        /// Gets or sets the description of the data type.
        /// </summary>
        /// <value>
        /// The description of the data type.
        /// </value>
        public string Description {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Gets or sets the URI of the namespace of the data type.
        /// </summary>
        /// <value>
        /// The URI of the namespace of the data type.
        /// </value>
        public string NamespaceUri {
            get { return namespaceUri; }
            set { namespaceUri = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the data type description
        /// for encoding instead of the id of the builtin type.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the data type description should be used for encoding;
        /// otherwise, <see langword="false"/> for the
        /// <see cref="OpcNodeId"/> of the builtin type.
        /// </value>
        public bool UseDataTypeDescription {
            get { return useDataTypeDescription; }
            set { useDataTypeDescription = value; }
        }

        #endregion

        /// <summary>
        /// Gets the namespace of the data type.
        /// </summary>
        /// <returns>
        /// The namespace given by <see cref="NamespaceUri"/> or else the namespace of the <see cref="Id"/>.
        /// </returns>
        /// <ocsadoc order="3" ignore="true" />
        public OpcNamespace GetNamespace() {
            // Stays null when NamespaceUri is set but cannot be parsed; it does not fall back to
            // the id's namespace.
            OpcNamespace result = null;

            string nsUri = NamespaceUri;
            // Without an explicit URI the namespace comes from Id, so a namespace index given in
            // the constructor is used.
            if (String.IsNullOrEmpty(nsUri)) {
                result = Id.Namespace;
            } else if (OpcNamespace.TryParse(nsUri, out OpcNamespace ns)) {
                result = ns;
            }
            return result;
        }
    }
}
