using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Configures the state export of nodes.
    /// </summary>
    public class OpcNodeExportOptions
    {
        #region Private Members

        private readonly OpcEncodingOptions _encoding;
        private bool _omitDescription;
        private bool _omitSymbolicName;
        private OpcNodeParental _parental;
        private readonly OpcNodeReferenceExportOptions _references;

        #endregion

        #region Static Members

        /// <summary>
        /// This single shared instance is returned by Default. Changing its properties or nested
        /// options changes them for every caller of Default.
        /// </summary>
        private static readonly OpcNodeExportOptions _default;

        /// <summary>
        /// Initializes the <see cref="OpcNodeExportOptions" /> class.
        /// </summary>
        static OpcNodeExportOptions()
        {
            // The defaults are: both parental forms are encoded, and descriptions and symbolic
            // names are omitted.
            _default = new OpcNodeExportOptions() {
                Parental = OpcNodeParental.Attribute | OpcNodeParental.Reference,
                OmitDescription = true,
                OmitSymbolicName = true,
            };

            // Encoding returns the same instance each time, so the settings made in this block
            // stay on _default.
            var encodingOptions = _default.Encoding;
            {
                // Byte strings are wrapped after 76 characters per line.
                encodingOptions.MaxByteStringLineLength = 76;
                encodingOptions.OmitDefaultValues = true;
            }

            // References also returns the stored instance, so these flags stay on _default.
            var referenceOptions = _default.References;
            {
                referenceOptions.OmitHasDescription = true;
                referenceOptions.OmitHasEncoding = true;
                referenceOptions.OmitHasSubtype = true;
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeExportOptions" /> class.
        /// </summary>
        public OpcNodeExportOptions()
        {
            // The nested options are created once per instance and cannot be replaced, only
            // changed.
            _encoding = new OpcEncodingOptions();
            _references = new OpcNodeReferenceExportOptions();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a node export default configuration.
        /// </summary>
        public static OpcNodeExportOptions Default
        {
            get
            {
                return _default;
            }
        }

        /// <summary>
        /// Gets the options for encoding multiple nodes to a document.
        /// </summary>
        public OpcEncodingOptions Encoding
        {
            get
            {
                return _encoding;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether node descriptions should be omitted from the export.
        /// </summary>
        /// <value>
        ///   <c>true</c> if node descriptions should be omitted from the export; otherwise, <c>false</c>.
        /// </value>
        public bool OmitDescription
        {
            get
            {
                return _omitDescription;
            }
            set
            {
                _omitDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether symbolic name references should be omitted from the export.
        /// </summary>
        /// <value>
        ///   <c>true</c> if symbolic name references should be omitted from the export; otherwise, <c>false</c>.
        /// </value>
        public bool OmitSymbolicName
        {
            get
            {
                return _omitSymbolicName;
            }
            set
            {
                _omitSymbolicName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates in which order nodes and references are encoded in the document.
        /// </summary>
        /// <value>
        /// A value indicating in which order nodes and references are encoded in the document.
        /// </value>
        public OpcNodeParental Parental
        {
            get
            {
                return _parental;
            }
            set
            {
                _parental = value;
            }
        }

        /// <summary>
        /// Gets the configuration for exporting information about node references.
        /// </summary>
        /// <value>
        /// The options configuring the node reference export.
        /// </value>
        public OpcNodeReferenceExportOptions References
        {
            get
            {
                return _references;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// This maps the option properties onto stack flags by OR-ing one omit flag per enabled
        /// setting onto UANodeSetExportOptions.Default.
        /// </summary>
        internal UANodeSetExportOptions ToNodeSetExportOptions()
        {
            var exportOptions = UANodeSetExportOptions.Default;
            {
                if (this.OmitDescription)
                {
                    exportOptions |= UANodeSetExportOptions.OmitDescription;
                }

                if (this.OmitSymbolicName)
                {
                    exportOptions |= UANodeSetExportOptions.OmitSymbolicName;
                }

                // Automatic adds neither parent flag and leaves the choice to the stack's
                // defaults.
                if (this.Parental != OpcNodeParental.Automatic)
                {
                    if ((this.Parental & OpcNodeParental.Attribute) != OpcNodeParental.Attribute)
                    {
                        exportOptions |= UANodeSetExportOptions.OmitParentNodeId;
                    }

                    if ((this.Parental & OpcNodeParental.Reference) != OpcNodeParental.Reference)
                    {
                        exportOptions |= UANodeSetExportOptions.OmitParentReference;
                    }
                }

                // This setting comes from the encoding options, not from the node options
                // themselves.
                if (this.Encoding.OmitDefaultValues)
                {
                    exportOptions |= UANodeSetExportOptions.OmitDefaultValues;
                }

                var referenceOptions = this.References;
                {
                    if (referenceOptions.OmitHasDescription)
                    {
                        exportOptions |= UANodeSetExportOptions.OmitHasDescription;
                    }

                    if (referenceOptions.OmitHasEncoding)
                    {
                        exportOptions |= UANodeSetExportOptions.OmitHasEncoding;
                    }

                    if (referenceOptions.OmitHasSubtype)
                    {
                        exportOptions |= UANodeSetExportOptions.OmitHasSubtype;
                    }
                }
            }

            return exportOptions;
        }

        #endregion
    }
}
