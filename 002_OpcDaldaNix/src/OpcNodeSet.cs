using Opc.Ua;
using Opc.Ua.Export;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents metadata loaded from an OPC UA XML nodeset file (v1.02 or v1.03), which defines one or more OPC UA server models.
    /// </summary>
    [DebuggerDisplay("Name = {Name}, Namespaces = {Namespaces.Count}")]
    public partial class OpcNodeSet
    {
        private readonly UANodeSet exportedNodeSet;
        private readonly NamespaceTable namespaceTable;
        private readonly Dictionary<NodeId, string> nodeIdNameCache;

        private OpcDataTypeSystem[] dataTypeSystems;
        private OpcNodeTypeSystem nodeTypeSystem;

        private readonly DateTime? lastModified;
        private readonly OpcReadOnlyModelCollection models;
        private readonly string name;
        private readonly OpcReadOnlyNamespaceCollection namespaces;

        private static readonly Dictionary<string, NodeId> builtInAliases = new Dictionary<string, NodeId>() {
            { "Boolean", DataTypeIds.Boolean },
            { "SByte", DataTypeIds.SByte },
            { "Byte", DataTypeIds.Byte },
            { "Int16", DataTypeIds.Int16 },
            { "UInt16", DataTypeIds.UInt16 },
            { "Int32", DataTypeIds.Int32 },
            { "UInt32", DataTypeIds.UInt32 },
            { "Int64", DataTypeIds.Int64 },
            { "UInt64", DataTypeIds.UInt64 },
            { "Float", DataTypeIds.Float },
            { "Double", DataTypeIds.Double },
            { "DateTime", DataTypeIds.DateTime },
            { "String", DataTypeIds.String },
            { "ByteString", DataTypeIds.ByteString },
            { "Guid", DataTypeIds.Guid },
            { "XmlElement", DataTypeIds.XmlElement },
            { "NodeId", DataTypeIds.NodeId },
            { "ExpandedNodeId", DataTypeIds.ExpandedNodeId },
            { "QualifiedName", DataTypeIds.QualifiedName },
            { "LocalizedText", DataTypeIds.LocalizedText },
            { "StatusCode", DataTypeIds.StatusCode },
            { "Structure", DataTypeIds.Structure },
            { "Number", DataTypeIds.Number },
            { "Integer", DataTypeIds.Integer },
            { "UInteger", DataTypeIds.UInteger },
            { "HasComponent", ReferenceTypeIds.HasComponent },
            { "HasProperty", ReferenceTypeIds.HasProperty },
            { "HasChild", ReferenceTypeIds.HasChild },
            { "Organizes", ReferenceTypeIds.Organizes },
            { "HasEventSource", ReferenceTypeIds.HasEventSource },
            { "HasNotifier", ReferenceTypeIds.HasNotifier },
            { "HasSubtype", ReferenceTypeIds.HasSubtype },
            { "HasTypeDefinition", ReferenceTypeIds.HasTypeDefinition },
            { "HasModellingRule", ReferenceTypeIds.HasModellingRule },
            { "HasEncoding", ReferenceTypeIds.HasEncoding },
            { "HasDescription", ReferenceTypeIds.HasDescription },
            { "GeneratesEvent", ReferenceTypeIds.GeneratesEvent },
        };

        /// <summary>
        /// Gets the date and time when the OPC UA model XML file for this node-set was last modified.
        /// </summary>
        /// <value>
        /// The date and time when the OPC UA model XML file for this node-set was last modified, or
        /// <c>null</c> when this node-set does not contain a source file.
        /// </value>
        public DateTime? LastModified
        {
            get { return lastModified; }
        }

        /// <summary>
        /// Gets a collection of OPC UA models defined by this node-set.
        /// </summary>
        /// <value>
        /// A collection of OPC UA models defined in the node-set.
        /// </value>
        public OpcReadOnlyModelCollection Models
        {
            get { return models; }
        }

        /// <summary>
        /// Gets the name of the first OPC UA model from this node-set.
        /// </summary>
        /// <value>
        /// The name of the first OPC UA model from this node-set, which should be equal to the name
        /// of the file containing this node-set.
        /// </value>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets a definitive list of source namespace URIs in this node-set.
        /// </summary>
        public OpcReadOnlyNamespaceCollection Namespaces
        {
            get { return namespaces; }
        }


        private OpcNodeSet(UANodeSet nodeSet)
        {
            IEnumerable<string> namespaceUris = nodeSet?.NamespaceUris;
            // A node-set with no namespace URI at all is rejected here. Every entry point ends in
            // this constructor, so no instance exists without at least one namespace.
            if (namespaceUris == null || !namespaceUris.Any())
                throw new InvalidDataException("The node-set does not contain any namespace URI.");

            // URIs are URL-decoded before use, so an escaped character and its plain form give the
            // same namespace and compare equal in lookups.
            namespaceUris = namespaceUris.Select(w => HttpUtility.UrlDecode(w));

            this.exportedNodeSet = nodeSet;
            // Index 0 of the namespace table is always the OPC UA base namespace, so the file's
            // first URI lands at index 1, matching how node-set files number their namespaces.
            this.namespaceTable = new NamespaceTable(new[] { Opc.Ua.Namespaces.OpcUa }.Concat(namespaceUris));

            // A missing model table counts as empty. Name then stays null unless a fallback name
            // is given.
            ModelTableEntry[] modelEntries = nodeSet.Models ?? Array.Empty<ModelTableEntry>();
            this.models = new OpcReadOnlyModelCollection(modelEntries.Select(w => new OpcModel(w)).ToList());

            // Only the first model names the node-set. Later models are kept in Models but never
            // affect Name.
            this.name = this.Models.FirstOrDefault()?.Name;
            this.namespaces = new OpcReadOnlyNamespaceCollection(namespaceUris.Select(w => OpcNamespace.Create(w)).ToArray());

            this.nodeIdNameCache = new Dictionary<NodeId, string>();
        }

        private OpcNodeSet(UANodeSet nodeSet, string name)
            : this(nodeSet)
        {
            // The fallback name applies only when the first model gave no name, so a model name
            // always wins over a file name.
            if (String.IsNullOrEmpty(Name))
                this.name = name;
        }

        private OpcNodeSet(UANodeSet nodeSet, string name, DateTime? lastModified)
            : this(nodeSet, name)
        {
            this.lastModified = lastModified;
        }

        /// <summary>
        /// Loads an OPC UA XML model definition from file into a new instance of the
        /// <see cref="OpcNodeSet"/> class and validates its contents.
        /// </summary>
        /// <param name="filePath">
        /// A path to the OPC UA XML model definition file to load.
        /// </param>
        /// <returns>
        /// A new <see cref="OpcNodeSet"/>, which contains metadata of the namespaces defined
        /// in the specified model file.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="filePath"/> is a zero-length string, contains only white space, or contains one
        /// or more invalid characters.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="filePath"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="FileNotFoundException">
        /// The specified file path does not exist.
        /// </exception>
        public static OpcNodeSet Load(string filePath)
        {
            filePath.ThrowIfNullOrEmpty(nameof(filePath));
            filePath = Path.GetFullPath(filePath);

            if (!File.Exists(filePath))
                throw new FileNotFoundException("The specified file does not exist.", filePath);

            UANodeSet uaNodeSet = null;

            var fileInfo = new FileInfo(filePath);
            using (var file = fileInfo.OpenRead())
            {
                uaNodeSet = UANodeSet.Read(file);
            }

            // The file's write time is only a default. A LastModified value declared inside the
            // node-set overrides it.
            DateTime lastModified = fileInfo.LastWriteTime;

            if (uaNodeSet.LastModifiedSpecified)
                lastModified = uaNodeSet.LastModified;

            string name = Path.GetFileNameWithoutExtension(filePath);
            // Only the file overload passes a name and a last-modified value. Node-sets loaded
            // from a stream or string keep a null LastModified, and their Name may be null.
            return new OpcNodeSet(uaNodeSet, name, lastModified);
        }

        /// <summary>
        /// Loads an OPC UA XML model definition from a stream into a new instance of the
        /// <see cref="OpcNodeSet"/> class and validates its contents.
        /// </summary>
        /// <param name="stream">
        /// A stream that contains the OPC UA XML model definition to load.
        /// </param>
        /// <returns>
        /// A new <see cref="OpcNodeSet"/>, which contains metadata of the namespaces defined
        /// in the specified model.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="stream"/> is <c>null</c>.
        /// </exception>
        public static OpcNodeSet Load(Stream stream)
        {
            stream.ThrowIfNullOrEmpty(nameof(stream));
            return new OpcNodeSet(UANodeSet.Read(stream));
        }

        /// <summary>
        /// Parses a string that contains an OPC UA XML model definition and converts it into a
        /// new instance of the <see cref="OpcNodeSet"/> class and validates its contents.
        /// </summary>
        /// <param name="data">
        /// A string that contains a model definition to parse.
        /// </param>
        /// <returns>
        /// A new <see cref="OpcNodeSet"/>, which contains metadata of the namespaces defined
        /// in the specified model.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="data"/> is a zero-length string, contains only white space, or contains one
        /// or more invalid characters.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="data"/> is <c>null</c>.
        /// </exception>
        public static OpcNodeSet Parse(string data)
        {
            data.ThrowIfNullOrEmpty(nameof(data));
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            try
            {
                // Load reads the whole stream before returning, so disposing the memory stream in
                // the finally block after the return is fine.
                return Load(stream);
            }
            finally
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// Attempts to parse a string that contains an OPC UA XML model definition and convert it to
        /// a new instance of the <see cref="OpcNodeSet"/> class and validates its contents.
        /// A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="data">
        /// A string that contains a model definition to parse.
        /// </param>
        /// <param name="nodeSet">
        /// When this method returns, contains a new <see cref="OpcNodeSet"/>,
        /// which contains metadata of the namespaces defined in the specified
        /// model, if the conversion succeeded, or <c>null</c> if the conversion failed.
        /// The conversion fails if the <paramref name="data"/> parameter is null, is an empty string (""), or its
        /// formatting is not correct. This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        /// <c>true</c> if the source string was converted successfully; otherwise, <c>false</c>.
        /// </returns>
        public static bool TryParse(string data, out OpcNodeSet nodeSet)
        {
            nodeSet = null;
            // A null or empty string skips parsing and returns false without throwing.
            if (!String.IsNullOrEmpty(data))
            {
                try
                {
                    nodeSet = Parse(data);
                }
                catch
                {
                    return false;
                }
            }
            return nodeSet != null;
        }

        /// <summary>
        /// Exports the nodes into a node set of the model with the specified URI, with the default
        /// export options.
        /// </summary>
        internal static OpcNodeSet Export(ISystemContext context, Uri modelUri, IEnumerable<IOpcNode> nodes)
        {
            return ExportNodeSet(context, modelUri.ToString(), nodes, OpcNodeExportOptions.Default);
        }

        internal static OpcNodeSet ExportNodeSet(ISystemContext context, string modelUri, IEnumerable<IOpcNode> nodes, OpcNodeExportOptions options)
        {
            var nodeSet = new UANodeSet();
            nodeSet.Models = CreateModelTable(modelUri);

            // Aliases are added in NodeId order, so the alias list comes out the same on every
            // export no matter how the dictionary is enumerated.
            foreach (var item in builtInAliases.OrderBy(w => w.Value))
            {
                nodeSet.AddAlias(context, item.Key, item.Value);
            }

            // Nodes that cannot become a NodeState are dropped. The rest are exported by
            // SequenceId, which keeps their creation order, not the order of the input sequence.
            IEnumerable<NodeState> nodeStates = nodes
                .Select(w => new { Node = w, State = NodeStateExtensions.ToNodeState(w) })
                .Where(w => w.State != null)
                .OrderBy(w => w.State.SequenceId)
                .Select(w => w.State);

            var exportOptions = options.ToNodeSetExportOptions();
            var maximumByteStringLineCharacters = options.Encoding.MaxByteStringLineLength;

            if (maximumByteStringLineCharacters.HasValue)
            {
                int maximumByteStringLineCharactersValue = maximumByteStringLineCharacters.GetValueOrDefault();
                // A byte-string line limit below 10 is raised to 10. For example, a limit of 4
                // becomes 10, while a limit of 76 is used as given. A missing limit stays null.
                if (maximumByteStringLineCharactersValue < 10)
                {
                    maximumByteStringLineCharacters = 10;
                }
            }

            foreach (var nodeState in nodeStates)
                nodeSet.Export(context, nodeState, exportOptions, maximumByteStringLineCharacters);

            // Aliases are optimized only after every node is exported, because that is when all
            // used references are known.
            nodeSet.OptimizeAliases();

            return new OpcNodeSet(nodeSet);
        }

        private static ModelTableEntry[] CreateModelTable(string modelUri)
        {
            var modelEntry = new ModelTableEntry
            {
                ModelUri = modelUri,
                PublicationDate = DateTime.UtcNow.Date,
                PublicationDateSpecified = true,
                Version = "1.0.0"
            };

            modelEntry.RequiredModel = new[]
            {
                new ModelTableEntry()
                {
                    // The required base model entry always carries a fixed publication date and
                    // version, whatever the stack in use provides.
                    ModelUri = Opc.Ua.Namespaces.OpcUa,
                    PublicationDate = DateTime.Parse("2019-01-01T00:00:00Z", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                    PublicationDateSpecified = true,
                    Version = "1.0.0"
                }
            };

            return new[]
            {
                modelEntry
            };
        }

        internal static string[] GetReferenceValues(UANode node, string referenceTypeId, bool? isForward)
        {
            var references = node.References;
            if (references == null || references.Length == 0)
                return Array.Empty<string>();

            var referenceIds = new List<string>();
            for (int i = 0; i < references.Length; i++)
            {
                var reference = references[i];
                // A null isForward accepts references in both directions. Otherwise only
                // references in the given direction are returned.
                if (isForward != null && reference.IsForward != isForward)
                    continue;

                // Reference types are compared as exact strings. An alias such as "HasSubtype" and
                // its NodeId form never match each other.
                if (reference.ReferenceType == referenceTypeId)
                    referenceIds.Add(reference.Value);
            }

            return referenceIds.ToArray();
        }

        /// <summary>
        /// Each condition must be met by at least one reference, and an empty typeIds array accepts
        /// any target. An empty conditions array yields true, but only when the node has
        /// references.
        /// </summary>
        internal static bool HasMatchingReferences(UANode node, (string referenceTypeId, bool isForward, string[] typeIds)[] conditions)
        {
            var references = node.References;
            if (references == null || references.Length == 0)
                return false;

            int i;
            int j;
            var flags = new bool[conditions.Length];

            for (i = 0; i < conditions.Length; i++)
            {
                var (referenceTypeId, isForward, typeIds) = conditions[i];

                for (j = 0; j < references.Length; j++)
                {
                    var reference = references[j];
                    if (reference.IsForward != isForward)
                        continue;

                    if (reference.ReferenceType != referenceTypeId)
                        continue;

                    // The inner break stops at the first matching reference. The outer loop still
                    // checks every condition and does not stop early on a failure.
                    if (typeIds.Length == 0 || typeIds.Contains(reference.Value))
                    {
                        flags[i] = true;
                        break;
                    }
                }
            }

            return flags.All(w => w);
        }

        /// <summary>
        /// Gets the data type metadata located by the specified OPC UA data type name
        /// including all supported encodings.
        /// </summary>
        /// <param name="name">
        /// An unqualified name of the definition to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/>, which contains metadata of the definition
        /// with the specified index; or <c>null</c> if the collection contains no
        /// definition named <paramref name="name"/>.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if the OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance.
        /// </remarks>
        public OpcDataTypeInfo GetDataType(string name)
        {
            return GetDataTypeSystem()?.GetType(name);
        }

        /// <summary>
        /// Gets the data type metadata located by the specified OPC UA qualified name
        /// including all supported encodings.
        /// </summary>
        /// <param name="name">
        /// A qualified name of the data type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/>, which contains metadata of the definition
        /// with the specified index; or <c>null</c> if the collection contains no
        /// definition named <paramref name="name"/>.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if the OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance.
        /// </remarks>
        public OpcDataTypeInfo GetDataType(OpcName name)
        {
            return GetDataTypeSystem()?.GetType(name);
        }

        /// <summary>
        /// Gets the data type metadata located by the specified OPC UA node ID including
        /// all supported encodings.
        /// </summary>
        /// <param name="typeId">
        /// A node ID of the data type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/>, which contains metadata of the definition
        /// with the specified index; or <c>null</c> if the collection contains no
        /// definition named <paramref name="typeId"/>.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if the OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance.
        /// </remarks>
        public OpcDataTypeInfo GetDataType(OpcNodeId typeId)
        {
            return GetDataTypeSystem().GetType(typeId);
        }

        /// <summary>
        /// Gets the data type metadata located by the specified underlying CLR type including
        /// all supported encodings, which represents the data type value.
        /// </summary>
        /// <param name="underlyingType">
        /// An underlying CLR type of the OPC UA data type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/>, which contains metadata of the definition
        /// with the specified index; or <c>null</c> if the collection contains no
        /// definition named <paramref name="underlyingType"/>.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if the OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance.
        /// </remarks>
        public OpcDataTypeInfo GetDataType(Type underlyingType)
        {
            return GetDataTypeSystem().GetType(underlyingType);
        }

        /// <summary>
        /// Gets the data type metadata for the specified encoding, which contains the node
        /// identifier of the data type and data type dictionary namespace.
        /// </summary>
        /// <param name="encoding">
        /// An encoding of the data type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/>, which contains metadata of the definition
        /// with the specified index; or <c>null</c> if the collection contains no
        /// definition named <paramref name="encoding"/>.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if the OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance.
        /// </remarks>
        public OpcDataTypeInfo GetDataType(OpcEncoding encoding)
        {
            return GetDataTypeSystem().GetType(encoding);
        }

        /// <summary>
        /// Gets the data type metadata located by the specified XML qualified name.
        /// </summary>
        /// <param name="xmlName">
        /// A qualified name of the data type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/>, which contains metadata of the definition
        /// with the specified index; or <c>null</c> if the collection contains no
        /// definition named <paramref name="xmlName"/>.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if the OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance.
        /// </remarks>
        public OpcDataTypeInfo GetDataType(XmlQualifiedName xmlName)
        {
            return GetDataTypeSystem().GetType(xmlName);
        }

        /// <summary>
        /// Gets a collection of data type metadata including all supported encodings including binary and XML.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcDataTypeInfo"/> array with each type definition in type system.
        /// </returns>
        /// <remarks>
        /// Note that multiple type information instances may exist if an OPC UA structure
        /// type definition has also custom encodings defined, in which case the type system
        /// will create a new type information instance for each of custom encodings.
        /// </remarks>
        public OpcDataTypeInfo[] GetDataTypes()
        {
            // This guards against a missing binary type system. The single-type GetDataType
            // overloads do not, and they throw in that case.
            return this.GetDataTypeSystem()?.GetTypes() ?? Array.Empty<OpcDataTypeInfo>();
        }

        /// <summary>
        /// Gets the first data type system using the binary encoding defined in a data type node-set.
        /// </summary>
        /// <returns>
        /// The OPC UA type system with binary encoding defined in the node-set.
        /// </returns>
        public OpcDataTypeSystem GetDataTypeSystem()
        {
            return GetDataTypeSystem(OpcEncodingType.Binary);
        }

        /// <summary>
        /// Gets the first data type system using the specified encoding defined in a data type node-set.
        /// </summary>
        /// <param name="encodingType">
        /// An encoding ID to be used by the encoder and decoder.
        /// </param>
        /// <returns>
        /// The OPC UA type system with the encoding specified by <paramref name="encodingType"/>, or <c>null</c>
        /// if data type information schema with this encoding is not available.
        /// </returns>
        public OpcDataTypeSystem GetDataTypeSystem(OpcEncodingType encodingType)
        {
            // Type systems are built once on first use and then cached. They are not rebuilt after
            // that, and the lazy set-up has no locking.
            if (dataTypeSystems == null)
            {
                var builder = NodeSetModelBuilder.Create(this);
                dataTypeSystems = builder.GetTypeSystems()
                    .Select(w => new DataTypeSystemFromNodeSet(builder, w))
                    .ToArray();
            }

            // Only the first type system with the requested encoding is returned, or null if there
            // is none.
            return dataTypeSystems
                .Where(w => w.EncodingType == encodingType)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets the OPC UA node type metadata located by the specified name.
        /// </summary>
        /// <param name="name">
        /// An unqualified name of the node type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcNodeTypeInfo"/>, which contains metadata of the OPC UA node
        /// type with specified index; or <c>null</c> if the collection contains
        /// no node type named <paramref name="name"/>.
        /// </returns>
        public OpcNodeTypeInfo GetNodeType(string name)
        {
            return GetNodeTypeSystem().GetType(name);
        }

        /// <summary>
        /// Gets the OPC UA node type metadata located by the specified qualified name.
        /// </summary>
        /// <param name="name">
        /// A qualified name of the node type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcNodeTypeInfo"/>, which contains metadata of the OPC UA node
        /// type with specified index; or <c>null</c> if the collection contains
        /// no node type named <paramref name="name"/>.
        /// </returns>
        public OpcNodeTypeInfo GetNodeType(OpcName name)
        {
            return GetNodeTypeSystem().GetType(name);
        }

        /// <summary>
        /// Gets the OPC UA node type metadata located by the specified qualified name.
        /// </summary>
        /// <param name="typeId">
        /// A qualified name of the node type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcNodeTypeInfo"/>, which contains metadata of the OPC UA node
        /// type with specified index; or <c>null</c> if the collection contains
        /// no node type named <paramref name="typeId"/>.
        /// </returns>
        public OpcNodeTypeInfo GetNodeType(OpcNodeId typeId)
        {
            return GetNodeTypeSystem().GetType(typeId);
        }

        /// <summary>
        /// Gets the OPC UA node type metadata located by the specified qualified name.
        /// </summary>
        /// <param name="underlyingType">
        /// A CLR type represented by the OPC UA node type to retrieve.
        /// </param>
        /// <returns>
        /// An <see cref="OpcNodeTypeInfo"/>, which contains metadata of the OPC UA node
        /// type with specified index; or <c>null</c> if the collection contains
        /// no node type named <paramref name="underlyingType"/>.
        /// </returns>
        public OpcNodeTypeInfo GetNodeType(Type underlyingType)
        {
            return GetNodeTypeSystem().GetType(underlyingType);
        }

        /// <summary>
        /// Gets an array of OPC UA node types metadata defined in the system.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcNodeTypeInfo"/> array with each node type definition in the type system.
        /// </returns>
        public OpcNodeTypeInfo[] GetNodeTypes()
        {
            return GetNodeTypeSystem().GetTypes();
        }

        /// <summary>
        /// Gets the first node type system defined in this node-set.
        /// </summary>
        /// <returns>
        /// The OPC UA node type system defined in the node-set.
        /// </returns>
        public OpcNodeTypeSystem GetNodeTypeSystem()
        {
            if (this.nodeTypeSystem == null)
            {
                this.nodeTypeSystem = new NodeTypeSystem(this, null);
            }
            return this.nodeTypeSystem;
        }

        /// <summary>
        /// Saves the current instance to a local file.
        /// </summary>
        /// <param name="filePath">
        /// A path to use when saving the current instance to a file.
        /// </param>
        /// <remarks>
        /// Use this method to save the <see cref="OpcNodeSet"/> instance
        /// as a valid OPC UA Model file.
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// <paramref name="filePath"/> is a zero-length string, contains only white space, or contains one
        /// or more invalid characters.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="filePath"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="IOException">
        /// <paramref name="filePath"/> is invalid, (for example, it is on an unmapped drive).
        /// </exception>
        public void Save(string filePath)
        {
            filePath.ThrowIfNullOrEmpty(nameof(filePath));
            filePath = Path.GetFullPath(filePath);

            var fileInfo = new FileInfo(filePath);
            using (var file = fileInfo.Create())
            {
                exportedNodeSet.Write(file);
            }
        }

        /// <summary>
        /// Saves the current instance to a stream.
        /// </summary>
        /// <param name="stream">
        /// A stream to use when saving the current instance.
        /// </param>
        /// <remarks>
        /// Use this method to save the <see cref="OpcNodeSet"/> instance
        /// as a valid OPC UA Model file.
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="stream"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="IOException">
        /// <paramref name="stream"/> is closed.
        /// </exception>
        public void Save(Stream stream)
        {
            stream.ThrowIfNullOrEmpty(nameof(stream));
            exportedNodeSet.Write(stream);
        }

        internal string GetAliasForNodeId(string nodeId)
        {
            // Alias values are compared case-insensitively. If nothing matches, the NodeId string
            // is returned as is.
            foreach (var alias in this.exportedNodeSet.Aliases ?? Array.Empty<NodeIdAlias>())
            {
                if (alias.Value.Equals(nodeId, StringComparison.OrdinalIgnoreCase))
                    return alias.Alias;
            }

            return nodeId;
        }

        internal string GetNodeIdString(NodeId nodeId)
        {
            string alias;
            // Results are cached per NodeId. The cache is a plain Dictionary, so concurrent
            // callers need outside synchronization.
            if (this.nodeIdNameCache.TryGetValue(nodeId, out alias))
                return alias;

            alias = GetAliasForNodeId(nodeId.ToString());
            this.nodeIdNameCache.Add(nodeId, alias);
            return alias;
        }

        internal string GetNodeIdForAlias(string alias)
        {
            foreach (var item in this.exportedNodeSet.Aliases ?? Array.Empty<NodeIdAlias>())
            {
                if (item.Alias.Equals(alias, StringComparison.OrdinalIgnoreCase))
                    return item.Value;
            }

            // An unknown alias is passed back unchanged, on the assumption that it is already a
            // NodeId string.
            return alias;
        }

        internal Opc.Ua.DataTypeDefinition ImportDataTypeDefinition(UADataType uaDataType)
        {
            var uaDefinition = uaDataType.Definition;
            if (uaDefinition != null)
            {
                return this.exportedNodeSet.Import(uaDefinition, this.namespaceTable);
            }

            return null;
        }

        internal string GetNamespaceUri(uint namespaceIndex)
        {
            return this.namespaceTable.GetString(namespaceIndex);
        }

        internal UANode[] GetExportedNodes()
        {
            return this.exportedNodeSet.Items;
        }

        internal IEnumerable<NodeState> ImportNodeStates(ISystemContext context)
        {
            context.ThrowIfNullOrEmpty(nameof(context));

            var nodes = new NodeStateCollection();
            this.exportedNodeSet.ImportRecursive(context, nodes);
            return nodes;
        }

        private uint[] ImportArrayDimensions(string arrayDimensions)
        {
            return this.exportedNodeSet.ImportArrayDimensions(arrayDimensions);
        }

        private IEnumerable<IOpcNodeInfo> CreateChildNodes(IOpcNodeInfo localParent)
        {
            foreach (var modelNode in this.GetExportedNodes())
            {
                var nodeInfo = this.CreateNodeInfo(modelNode, localParent);
                if (nodeInfo != null)
                    yield return nodeInfo;
            }
        }

        private OpcNodeId ExportNodeId(OpcContext context, OpcNodeId dataTypeId)
        {
            // A typeId that does not wrap a NodeId gives a null NodeId here, and that null is
            // passed on to the import.
            var nodeId = (dataTypeId as IOpcContainer<NodeId>)?.Content;
            var namespaceUris = OpcContainerExtensions.ContentOrDefault<ISystemContext>(context).NamespaceUris;
            return (OpcNodeId)this.exportedNodeSet.ImportNodeId(nodeId, namespaceUris);
        }

        private IOpcNodeInfo CreateNodeInfo(UANode uaNode, IOpcNodeInfo localParent)
        {
            if (uaNode is UAObject uaObject)
                return new ObjectNodeInfo(this, uaObject, localParent);

            if (uaNode is UAVariable uaValue)
                return new VariableNodeInfo(this, uaValue, localParent);

            if (uaNode is UAMethod uaMethod)
                return new MethodNodeInfo(this, uaMethod, localParent);

            // Node kinds other than objects, variables and methods are skipped as children.
            return null;
        }
        #region Private Classes

        private sealed class DataTypeFieldInfo : OpcDataFieldInfo, IOpcContainer<IDataTypeField>, IOpcContainer
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly IDataTypeField dataField;

            public DataTypeFieldInfo(IDataTypeField dataField, OpcDataTypeInfo declaringType, OpcDataTypeInfo dataType, OpcDataTypeInfo valueType, string name)
                : base(declaringType, dataType, valueType, name)
            {
                dataField.ThrowIfNullOrEmpty(nameof(dataField));
                this.dataField = dataField;
            }

            IDataTypeField IOpcContainer<IDataTypeField>.Content
            {
                get { return this.dataField; }
            }

            object IOpcContainer.Content
            {
                get { return this.dataField; }
            }

            public override string Documentation
            {
                get { return this.dataField.Description?.Text; }
            }

            public override OpcMemberLength Length
            {
                get { return null; }
            }

            public override OpcDataFieldInfo LengthField
            {
                get { return null; }
            }

            public override OpcMemberSwitch Switch
            {
                get { return null; }
            }

            public override OpcDataFieldInfo SwitchField
            {
                get { return null; }
            }

            public override object GetValue(object containerObject)
            {
                // An enum field's value is fixed by the definition and never read from the
                // container object.
                if (this.dataField is EnumField enumField)
                    return enumField.Value;

                return OpcDataFieldInfo.ReadMemberValue(this, containerObject);
            }

            public override void SetValue(object containerObject, object fieldValue)
            {
                // Enum members are constants, so writing to them is refused.
                if (this.DeclaringType.IsEnum)
                    throw new InvalidOperationException("An enumeration value cannot be set.");

                OpcDataFieldInfo.WriteMemberValue(this, containerObject, fieldValue);
            }
        }

        private sealed partial class DataTypeInfoFromDefinition : OpcDataTypeInfo, IOpcContainer<Opc.Ua.DataTypeDefinition>, IOpcContainer
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly NodeSetModelBuilder.DataTypeNode definitionWrapper;

            private readonly OpcEncoding[] encodings;

            public override OpcDataTypeInfo BaseType
            {
                get
                {
                    OpcDataTypeInfo dataType = null;

                    var basetype = this.definitionWrapper.GetDefinition().BaseType;
                    if (basetype != null)
                    {
                        dataType = TypeDictionary.TypeSystem.GetType((OpcName)basetype);
                    }

                    if (dataType == null && OpcNodeId.TryParse(this.definitionWrapper.GetSupertypeNodeId(), out OpcNodeId basetypeId))
                    {
                        dataType = TypeDictionary.TypeSystem.GetType(basetypeId);
                    }

                    if (dataType == null)
                        return null;

                    // Type extending Opc.Ua.ExtensionObject instead with a structure/struct base type.
                    if (dataType.UnderlyingType == typeof(ExtensionObject))
                        return null;

                    return dataType;
                }
            }

            public override OpcByteOrder? ByteOrder
            {
                get { return null; }
            }

            Opc.Ua.DataTypeDefinition IOpcContainer<Opc.Ua.DataTypeDefinition>.Content
            {
                get { return definitionWrapper.GetDefinition(); }
            }

            object IOpcContainer.Content
            {
                get { return definitionWrapper.GetDefinition(); }
            }

            public override OpcEncoding[] Encodings
            {
                get { return encodings; }
            }

            public override bool IsEnum
            {
                get
                {
                    if (this.definitionWrapper.IsEnumeration())
                        return true;

                    if (this.definitionWrapper.GetSupertypeNodeId() == DataTypeIds.Enumeration.ToString())
                        return true;

                    var fields = this.definitionWrapper.GetDefinition().GetFields();

                    if (fields == null || !fields.Any())
                        return false;

                    // With no definition, a type counts as an enum only when every field is a
                    // scalar BaseDataType without a nested definition.
                    return fields
                        .Select(w => w.Definition == null && w.DataType == DataTypes.BaseDataType && w.ValueRank == -1)
                        .All(w => w);
                }
            }

            public override bool IsOpaque
            {
                get { return this.IsPrimitive || this.IsEnum; }
            }

            public override bool IsPrimitive
            {
                get { return OpcUaDataTypeInfo.IsPrimitiveType(this.Name.Value); }
            }

            public override bool IsStruct
            {
                // A type is a struct when it is neither primitive nor enum, or when its supertype
                // is Structure directly.
                get { return (!this.IsPrimitive && !this.IsEnum) || definitionWrapper.GetSupertypeNodeId() == DataTypeIds.Structure.ToString(); }
            }

            protected OpcDataFieldInfo CreateDataField(IDataTypeField dataField)
            {
                string fieldName = dataField.SymbolicName;
                // The symbolic name is preferred. The browse name is used only when the symbolic
                // name is blank.
                if (String.IsNullOrWhiteSpace(fieldName))
                    fieldName = dataField.Name;

                if (this.IsEnum)
                    return new DataTypeFieldInfo(dataField, this, this, OpcDataTypeDictionary.GetIntTypeInfo(), fieldName);

                OpcDataTypeInfo fieldType = null;
                OpcDataTypeInfo declaringType = this;
                var typeSystem = TypeDictionary.TypeSystem;
                var typeId = dataField.DataType == null ? null : new OpcNodeId(dataField.DataType);

                if (typeId == null)
                {
                    var definition = dataField.Definition;
                    if (definition != null)
                    {
                        var typeDictionary = this.TypeDictionary;

                        // Inside this branch typeId is always null, so typeNamespace is null too
                        // and the type's own dictionary is used.
                        var typeNamespace = typeId?.Namespace;
                        if (typeNamespace != null)
                            typeDictionary = typeSystem.GetDictionary(typeNamespace);

                        if (typeDictionary == null)
                        {
                            typeDictionary = typeSystem.EmptyDictionary;

                            var typeName = definition.SymbolicName;
                            if (String.IsNullOrWhiteSpace(typeName))
                                typeName = definition.Name.Name;

                            XmlQualifiedName xmlName = null;
                            if (typeNamespace == null)
                                xmlName = OpcDataTypeInfo.GetXmlName(typeName, typeDictionary);
                            else
                                xmlName = OpcDataTypeInfo.GetXmlName(typeName, typeNamespace);

                            fieldType = OpcDataTypeInfo.CreateUnknownInfo(typeDictionary, xmlName);
                        }
                        else if (typeDictionary is NodeDataTypeDictionary fieldTypeDictionary)
                        {
                            fieldType = fieldTypeDictionary.CreateStructType(definition);
                        }
                    }
                }
                else
                {
                    var typeDictionary = this.TypeDictionary;
                    var typeNamespace = typeId.Namespace;
                    fieldType = typeSystem.GetType(typeId);

                    if (fieldType == null)
                    {
                        if (typeNamespace != null)
                            typeDictionary = typeSystem.GetDictionary(typeNamespace);

                        if (typeDictionary == null)
                            typeDictionary = typeSystem.EmptyDictionary;

                        fieldType = OpcDataTypeInfo.CreateUnknownInfo(typeDictionary, typeId);
                    }
                }

                // No field is left without a type. When nothing is found, the empty type of the
                // empty dictionary stands in.
                if (fieldType == null)
                    fieldType = typeSystem.EmptyDictionary.EmptyType;

                // Only value ranks 1 and 2 create array types. Any other rank, including "any" or
                // "scalar or array", stays scalar.
                if (dataField.ValueRank == ValueRanks.OneDimension)
                    fieldType = fieldType.MakeArrayType();
                else if (dataField.ValueRank == ValueRanks.TwoDimensions)
                    fieldType = fieldType.MakeArrayType(2);

                return new DataTypeFieldInfo(dataField, declaringType, this, fieldType, fieldName);
            }

            protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
            {
                var definition = definitionWrapper.GetDefinition();
                var fields = definition.GetFields();
                if (fields != null)
                {
                    foreach (var field in fields)
                        yield return this.CreateDataField(field);
                }
            }

            protected override Type GetUnderlyingType()
            {
                return OpcUaDataTypeInfo.GetUnderlyingType(this.Name.Value, this.IsPrimitive) ?? base.GetUnderlyingType();
            }
        }

        private sealed class BinaryDataTypeDictionary : OpcUaDataTypeDictionary
        {
            private readonly NodeSetModelBuilder.TypeDictionaryNode typeDictionary;

            private BinaryDataTypeDictionary(Opc.Ua.Schema.Binary.TypeDictionary dictionary, DataTypeSystemFromNodeSet typeSystem, NodeSetModelBuilder.TypeDictionaryNode typeDictionaryNode)
                : base(dictionary, typeSystem, (OpcNodeId)typeDictionaryNode.GetNodeId(), typeDictionaryNode.GetBrowseName(), (OpcNamespace)typeDictionaryNode.GetDescriptionText())
            {
                this.typeDictionary = typeDictionaryNode;
            }

            public static OpcDataTypeDictionary Create(DataTypeSystemFromNodeSet typeSystem, NodeSetModelBuilder.TypeDictionaryNode typeDictionaryNode)
            {
                var dictionary = typeDictionaryNode.GetTypeDictionary();
                // A dictionary node without a binary schema still gives a named but empty
                // dictionary, so its NodeId and name stay available.
                if (dictionary == null)
                    return OpcDataTypeDictionary.CreateNamed(typeSystem, (OpcNodeId)typeDictionaryNode.GetNodeId(), typeDictionaryNode.GetBrowseName());

                return new BinaryDataTypeDictionary(dictionary, typeSystem, typeDictionaryNode);
            }

            protected override OpcDataTypeInfo GetTypeCore(Opc.Ua.Schema.Binary.TypeDescription description)
            {
                NodeSetModelBuilder.DataTypeNode dataType = null;

                if (description is Opc.Ua.Schema.Binary.OpaqueType)
                {
                    // Opaque types are matched by data type name. Other descriptions are matched
                    // through the encoding object of the variable with the same name.
                    dataType = this.typeDictionary.GetDataTypes()
                        .Where(w => w.GetName() == description.Name)
                        .FirstOrDefault();
                }
                else
                {
                    dataType = this.typeDictionary.GetVariables()
                        .Where(w => w.GetName() == description.Name)
                        .Select(w => w.GetEncodingObject()?.GetDataType())
                        .FirstOrDefault();
                }

                if (dataType != null)
                    return new OpaqueDataTypeInfo(description, this, dataType);

                return base.GetTypeCore(description);
            }
        }

        private sealed partial class OpaqueDataTypeInfo : OpcUaDataTypeInfo
        {
            private readonly OpcEncoding[] encodings;

            public override OpcEncoding[] Encodings
            {
                get { return encodings; }
            }
        }

        private sealed class NodeDataTypeDictionary : OpcDataTypeDictionary
        {
            private readonly NodeSetModelBuilder.NamespaceGroup typeDictionaryInfo;

            private NodeDataTypeDictionary(DataTypeSystemFromNodeSet typeSystem, NodeSetModelBuilder.NamespaceGroup namespaceGroup)
                : base(typeSystem, namespaceGroup.GetNamespace().GetId(0), (OpcName)namespaceGroup.GetNamespace().Value, namespaceGroup.GetNamespace())
            {
                this.typeDictionaryInfo = namespaceGroup;
            }

            public override OpcByteOrder? ByteOrder
            {
                get { return null; }
            }

            public override string Documentation
            {
                get { return "Defines all structured types of the type domain."; }
            }

            public static OpcDataTypeDictionary Create(DataTypeSystemFromNodeSet typeSystem, NodeSetModelBuilder.NamespaceGroup namespaceGroup)
            {
                return new NodeDataTypeDictionary(typeSystem, namespaceGroup);
            }

            internal OpcDataTypeInfo CreateStructType(Opc.Ua.DataTypeDefinition definition)
            {
                var fieldType = GetType((OpcName)definition.Name);
                if (fieldType != null)
                    return fieldType;

                return null;
            }

            protected internal override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> existingTypes)
            {
                foreach (var typeInfo in base.RetrieveTypesCore(existingTypes))
                    yield return typeInfo;
            }
        }

        private sealed class DataTypeNode : OpcDataTypeNode
        {
            public DataTypeNode(DataTypeState state)
                : base(state)
            {
            }
        }

        private sealed class DataTypeSystemFromNodeSet : OpcDataTypeSystem
        {
            private readonly NodeSetModelBuilder typeSystemFactory;
            private readonly NodeSetModelBuilder.TypeSystemInfo dataTypeSystemInfo;

            public DataTypeSystemFromNodeSet(NodeSetModelBuilder builder, NodeSetModelBuilder.TypeSystemInfo typeSystemInfo)
                : base(typeSystemInfo.GetNodeId(), typeSystemInfo.GetName(), typeSystemInfo.GetEncodingType(), typeSystemInfo.GetTypeSystem())
            {
                this.typeSystemFactory = builder;
                this.dataTypeSystemInfo = typeSystemInfo;
            }

            protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> predefinedDictionaries)
            {
                foreach (var dictionary in base.RetrieveDictionariesCore(predefinedDictionaries))
                    yield return dictionary;

                // The node set's dictionaries of this type system, then one per namespace group.
                var typeSystemNodeId = this.NodeId.ToString(OpcNodeIdFormat.Foundation);
                foreach (var typeDictionaryNode in this.typeSystemFactory.GetDictionaries())
                {
                    if (typeDictionaryNode.GetTypeSystemNodeId() == typeSystemNodeId)
                        yield return BinaryDataTypeDictionary.Create(this, typeDictionaryNode);
                }

                foreach (var namespaceGroup in this.typeSystemFactory.GetNamespaces())
                    yield return NodeDataTypeDictionary.Create(this, namespaceGroup);
            }
        }

        private sealed class VariableNode : OpcDataVariableNode
        {
            public VariableNode(BaseDataVariableState state)
                : base(state)
            {
            }
        }

        private sealed class MethodNode : OpcMethodNode
        {
            public MethodNode(MethodState state)
                : base(state,OpcMethodCommands.NotImplemented, Array.Empty<OpcArgument>(), Array.Empty<OpcArgument>())
            {
            }
        }

        private abstract class NodeInfoBase : IOpcNodeInfo, IOpcContainer<UANode>, IOpcContainer
        {
            private readonly UANode nodeState;
            private IEnumerable<IOpcNodeInfo> children;
            private OpcText description;
            private OpcText displayName;
            private OpcNodeId id;
            private OpcName name;
            private OpcNodeSet owner;
            private readonly IOpcNodeInfo parentInfo;

            protected NodeInfoBase(OpcNodeSet model, UANode uaNode, IOpcNodeInfo parent)
            {
                this.owner = model;
                this.nodeState = uaNode;
                this.parentInfo = parent;
            }

            UANode IOpcContainer<UANode>.Content
            {
                get { return this.nodeState; }
            }

            object IOpcContainer.Content
            {
                get { return this.nodeState; }
            }

            public abstract OpcNodeCategory Category { get; }

            public OpcText Description
            {
                get
                {
                    if (this.description == null)
                    {
                        Opc.Ua.Export.LocalizedText[] descriptions = this.nodeState.Description;
                        if (descriptions != null && descriptions.Length > 0)
                        {
                            Opc.Ua.Export.LocalizedText uaText = descriptions[0];
                            this.description = new OpcText(uaText.Value, uaText.Locale);
                        }
                    }

                    return this.description;
                }
            }

            public OpcText DisplayName
            {
                get
                {
                    if (this.displayName == null)
                    {
                        Opc.Ua.Export.LocalizedText[] displayNames = this.nodeState.DisplayName;
                        if (displayNames != null && displayNames.Length > 0)
                        {
                            Opc.Ua.Export.LocalizedText uaText = displayNames[0];
                            this.displayName = new OpcText(uaText.Value, uaText.Locale);
                        }
                    }

                    return this.displayName;
                }
            }

            public OpcNodeId Id
            {
                get
                {
                    if (this.id == null)
                    {
                        this.id = (OpcNodeId)NodeId.Parse(this.nodeState.NodeId);
                    }

                    return this.id;
                }
            }

            public OpcName Name
            {
                get
                {
                    if (this.name == null)
                    {
                        this.name = (OpcName)QualifiedName.Parse(this.nodeState.BrowseName);
                    }

                    return this.name;

                }
            }

            public IOpcNodeInfo Parent
            {
                get { return this.parentInfo; }
            }

            public string SymbolicName
            {
                get
                {
                    var symbolicName = nodeState.SymbolicName;
                    if (!String.IsNullOrEmpty(symbolicName))
                        return symbolicName;

                    return null;
                }
            }

            public OpcAttributeWriteAccess UserWriteAccess
            {
                get { return (OpcAttributeWriteAccess)nodeState.UserWriteMask; }
            }

            public OpcAttributeWriteAccess WriteAccess
            {
                get { return (OpcAttributeWriteAccess)nodeState.WriteMask; }
            }

            public virtual object AttributeValue(OpcAttribute attribute)
            {
                if (attribute == OpcAttribute.NodeCategory)
                    return this.Category;

                if (attribute == OpcAttribute.Description)
                    return this.Description;

                if (attribute == OpcAttribute.DisplayName)
                    return this.DisplayName;

                if (attribute == OpcAttribute.NodeId)
                    return this.Id;

                if (attribute == OpcAttribute.BrowseName)
                    return this.Name;

                return null;
            }

            public T AttributeValue<T>(OpcAttribute attribute)
            {
                if (this.AttributeValue(attribute) is T value)
                    return value;

                return default;
            }

            public IOpcNodeInfo Child(string name)
            {
                foreach (var child in this.Children())
                {
                    if (child.Name?.Value == name || child.DisplayName?.Value == name)
                        return child;
                }

                return null;
            }

            public IOpcNodeInfo Child(OpcName qualifiedName)
            {
                qualifiedName.ThrowIfNullOrEmpty(nameof(qualifiedName));

                foreach (var child in this.Children())
                {
                    if (child.Name == qualifiedName)
                        return child;
                }

                return null;
            }

            public IOpcNodeInfo Child(OpcNamePath qualifiedNamePath)
            {
                qualifiedNamePath.ThrowIfNullOrEmpty(nameof(qualifiedNamePath));
                if (qualifiedNamePath.Length == 0)
                    return null;

                IOpcNodeInfo child = this;
                for (int i = 0; i < qualifiedNamePath.Length; i++)
                {
                    child = child.Child(qualifiedNamePath[i]);
                    if (child == null)
                        return null;
                }

                return child;
            }

            public IEnumerable<IOpcNodeInfo> Children()
            {
                if (this.children == null)
                    this.children = this.owner.CreateChildNodes(this);

                return this.children;
            }

            public IEnumerable<OpcReference> References()
            {
                var references = this.nodeState.References ?? Array.Empty<Opc.Ua.Export.Reference>();
                return references
                    .Select(w => new OpcReference(OpcNodeId.Parse(w.Value), w.IsForward ? OpcReferenceDirection.ParentToChild : OpcReferenceDirection.ChildToParent, (OpcNodeId)NodeId.Parse(this.owner.GetNodeIdForAlias(w.ReferenceType))))
                    .ToArray();
            }
        }

        private sealed class MethodNodeInfo : NodeInfoBase
        {
            public MethodNodeInfo(OpcNodeSet model, UAMethod uaMethod, IOpcNodeInfo localParent)
                : base(model, uaMethod, localParent)
            {
            }

            public sealed override OpcNodeCategory Category
            {
                get { return OpcNodeCategory.Method; }
            }

            public override object AttributeValue(OpcAttribute attribute)
            {
                UAMethod uaMethod = OpcContainerExtensions.ContentAs<UAMethod>(this);

                if (attribute == OpcAttribute.Executable)
                    return uaMethod.Executable;

                if (attribute == OpcAttribute.UserExecutable)
                    return uaMethod.UserExecutable;

                return base.AttributeValue(attribute);
            }
        }

        private sealed class NodeTypeInfo : OpcNodeTypeInfo
        {
            private readonly UAType nodeType;
            private OpcNodeTypeInfo baseTypeInfo;
            private IEnumerable<IOpcNodeInfo> childrenCache;
            private OpcText[] descriptionCache;
            private OpcText[] displayNameCache;
            private OpcReference[] referenceCache;

            public NodeTypeInfo(UAType uaType, NodeTypeSystem model, OpcNodeId typeId, OpcName name)
                : base(model, typeId, name)
            {
                this.nodeType = uaType;
            }

            public override OpcNodeTypeInfo BaseType
            {
                get
                {
                    if (this.baseTypeInfo == null)
                    {
                        var nodeTypeSystem = ((NodeTypeSystem)this.TypeSystem);
                        // The base type is the target of the first inverse HasSubtype reference.
                        // It is looked up by NodeId first and then by qualified name. A NodeId not
                        // found in the system gets a placeholder type info.
                        string baseTypeId = ArrayHelpers.FirstElementOrDefault(OpcNodeSet.GetReferenceValues(this.nodeType, nodeTypeSystem.GetAllTypes(), false));
                        if (baseTypeId != null)
                        {
                            if (OpcNodeId.TryParse(baseTypeId, out var baseNodeId))
                            {
                                this.baseTypeInfo = nodeTypeSystem.GetType(baseNodeId);
                                if (this.baseTypeInfo == null)
                                    this.baseTypeInfo = OpcNodeTypeInfo.CreateWithId(nodeTypeSystem, baseNodeId);
                            }
                            else if (OpcName.TryParse(baseTypeId, out var baseTypeName))
                            {
                                this.baseTypeInfo = OpcNodeTypeInfo.CreateWithName(nodeTypeSystem, baseTypeName);
                            }
                        }
                    }

                    return this.baseTypeInfo;
                }
            }

            public override OpcNodeCategory Category
            {
                get
                {
                    if (this.nodeType is UAObjectType)
                        return OpcNodeCategory.ObjectType;

                    if (this.nodeType is UAVariableType)
                        return OpcNodeCategory.VariableType;

                    return OpcNodeCategory.Unspecified;
                }
            }

            public override string Documentation
            {
                get { return this.nodeType.Documentation; }
            }

            public override bool IsAbstract
            {
                get { return this.nodeType.IsAbstract; }
            }

            public override string SymbolicName
            {
                get
                {
                    var symbolicName = nodeType.SymbolicName;
                    if (!String.IsNullOrEmpty(symbolicName))
                        return symbolicName;

                    return null;
                }
            }

            public override OpcAttributeWriteAccess UserWriteAccess
            {
                get { return (OpcAttributeWriteAccess)nodeType.UserWriteMask; }
            }

            public override OpcAttributeWriteAccess WriteAccess
            {
                get { return (OpcAttributeWriteAccess)nodeType.WriteMask; }
            }

            public override IEnumerable<IOpcNodeInfo> Children()
            {
                if (this.childrenCache == null)
                {
                    var nodeTypeSystem = ((NodeTypeSystem)this.TypeSystem);
                    this.childrenCache = nodeTypeSystem.GetNodeInfos(this);
                }
                return this.childrenCache;
            }

            public override IEnumerable<OpcText> Descriptions()
            {
                if (this.descriptionCache == null)
                {
                    var descriptions = this.nodeType.Description ?? Array.Empty<Opc.Ua.Export.LocalizedText>();
                    this.descriptionCache = descriptions
                        .Select(w => new OpcText(w.Value, w.Locale))
                        .ToArray();
                }

                return this.descriptionCache;
            }

            public override IEnumerable<OpcText> DisplayNames()
            {
                if (this.displayNameCache == null)
                {
                    var displayNames = this.nodeType.DisplayName ?? Array.Empty<Opc.Ua.Export.LocalizedText>();
                    this.displayNameCache = displayNames
                        .Select(w => new OpcText(w.Value, w.Locale))
                        .ToArray();
                }

                return this.displayNameCache;
            }

            public override IEnumerable<OpcReference> References()
            {
                if (this.referenceCache == null)
                {
                    var references = this.nodeType.References ?? Array.Empty<Opc.Ua.Export.Reference>();
                    // Each reference's target and type are parsed as NodeIds. An alias string in
                    // ReferenceType is resolved through the alias table first.
                    this.referenceCache = references
                        .Select(w => new { Reference = w, TargetNodeId = OpcNodeId.Parse(w.Value)})
                        .Select(w => new { Owner = w, IsForward = w.Reference.IsForward ? OpcReferenceDirection.ParentToChild : OpcReferenceDirection.ChildToParent})
                        .Select(w => new { Owner = w, ReferenceType = ((NodeTypeSystem)this.TypeSystem).ParseDataTypeId(w.Owner.Reference.ReferenceType)})
                        .Select(w => new OpcReference(w.Owner.Owner.TargetNodeId, w.Owner.IsForward, w.ReferenceType))
                        .ToArray();
                }
                return this.referenceCache;
            }

            internal override OpcNodeId AsVariableTypeId(OpcContext context)
            {
                var nodeTypeSystem = ((NodeTypeSystem)this.TypeSystem);
                return nodeTypeSystem.GetOrImportDataTypeNodeId(context, this.TypeId);
            }
        }

        private sealed class NodeTypeSystem : OpcNodeTypeSystem
        {
            private readonly OpcNodeSet nodeSet;

            public NodeTypeSystem(OpcNodeSet model, OpcNodeTypeSystem baseTypeSystem)
                : base(baseTypeSystem)
            {
                this.nodeSet = model;
            }

            internal string GetAllTypes()
            {
                return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasSubtype);
            }

            internal uint[] GetArrayDimensions(string arrayDimensions)
            {
                return this.nodeSet.ImportArrayDimensions(arrayDimensions);
            }

            internal IEnumerable<IOpcNodeInfo> GetNodeInfos(IOpcNodeInfo localParent)
            {
                return this.nodeSet.CreateChildNodes(localParent);
            }

            internal OpcNodeId ParseDataTypeId(string dataTypeId)
            {
                return (OpcNodeId)NodeId.Parse(this.nodeSet.GetNodeIdForAlias(dataTypeId));
            }

            internal OpcNodeId GetOrImportDataTypeNodeId(OpcContext context, OpcNodeId dataTypeId)
            {
                return this.nodeSet.ExportNodeId(context, dataTypeId);
            }

            protected OpcNodeTypeInfo CreateNodeType(UAType uaType)
            {
                if (uaType is UAObjectType uaObjectType)
                    return new ObjectTypeInfo(uaObjectType, this, (OpcNodeId)uaType.NodeId, (OpcName)uaType.BrowseName);

                if (uaType is UAVariableType uaVariableType)
                    return new VariableTypeInfo(uaVariableType, this, (OpcNodeId)uaType.NodeId, (OpcName)uaType.BrowseName);

                return null;
            }

            protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> readOnlyDictionary)
            {
                var nodes = this.nodeSet.GetExportedNodes() ?? Array.Empty<UANode>();

                foreach (UAType nodeType in nodes.OfType<UAType>())
                {
                    var foundNodeType = false;

                    var references = nodeType.References;
                    if (references != null)
                    {
                        foreach (var reference in references)
                        {
                            // Only types that are the target of an inverse HasSubtype reference,
                            // meaning they name a supertype, are listed as node types.
                            if (reference.IsForward == true)
                                continue;

                            if (reference.ReferenceType != this.GetAllTypes())
                                continue;

                            foundNodeType = true;
                            break;
                        }
                    }

                    if (foundNodeType)
                    {
                        var typeInfo = this.CreateNodeType(nodeType);
                        if (typeInfo != null)
                            yield return typeInfo;
                    }
                }
            }
        }

        private sealed class ObjectNode : OpcObjectNode
        {
            public ObjectNode(BaseObjectState state)
                : base(state)
            {
            }
        }

        private sealed class ObjectNodeInfo : NodeInfoBase
        {
            public ObjectNodeInfo(OpcNodeSet model, UAObject uaObject, IOpcNodeInfo localParent)
                : base(model, uaObject, localParent)
            {
            }

            public sealed override OpcNodeCategory Category
            {
                get { return OpcNodeCategory.Object; }
            }
        }

        private sealed class ObjectTypeInfo : OpcObjectTypeInfo
        {
            private readonly UAObjectType uaType;
            private readonly NodeTypeInfo typeInfo;

            public ObjectTypeInfo(UAObjectType uaType, NodeTypeSystem model, OpcNodeId typeId, OpcName name)
                : base(model, typeId, name)
            {
                this.uaType = uaType;
                this.typeInfo = new NodeTypeInfo(uaType, model, typeId, name);
            }

            public override OpcNodeTypeInfo BaseType
            {
                get { return this.typeInfo.BaseType; }
            }

            public override string Documentation
            {
                get { return this.typeInfo.Documentation; }
            }

            public override bool IsAbstract
            {
                get { return this.typeInfo.IsAbstract; }
            }

            public override string SymbolicName
            {
                get { return this.typeInfo.SymbolicName; }
            }

            public override OpcAttributeWriteAccess UserWriteAccess
            {
                get { return this.typeInfo.UserWriteAccess; }
            }

            public override OpcAttributeWriteAccess WriteAccess
            {
                get { return this.typeInfo.WriteAccess; }
            }

            public override IEnumerable<IOpcNodeInfo> Children()
            {
                return this.typeInfo.Children();
            }

            public override IEnumerable<OpcText> Descriptions()
            {
                return this.typeInfo.Descriptions();
            }

            public override IEnumerable<OpcText> DisplayNames()
            {
                return this.typeInfo.DisplayNames();
            }

            public override IEnumerable<OpcReference> References()
            {
                return this.typeInfo.References();
            }

            internal override OpcNodeId AsVariableTypeId(OpcContext context)
            {
                return this.typeInfo.AsVariableTypeId(context);
            }
        }

        private sealed class PropertyNode : OpcPropertyNode
        {
            public PropertyNode(PropertyState state)
                : base(state)
            {
            }
        }

        private sealed class TypeNode : OpcTypeNode
        {
            public TypeNode(BaseTypeState state)
                : base(state)
            {
            }
        }

        private sealed class BaseVariableNode : OpcVariableNode
        {
            public BaseVariableNode(BaseVariableState state)
                : base(state)
            {
            }
        }

        private sealed class VariableNodeInfo : NodeInfoBase
        {
            public VariableNodeInfo(OpcNodeSet model, UAVariable uaValue, IOpcNodeInfo localParent)
                : base(model, uaValue, localParent)
            {
            }

            public sealed override OpcNodeCategory Category
            {
                get { return OpcNodeCategory.Variable; }
            }

            public override object AttributeValue(OpcAttribute attribute)
            {
                if (attribute == OpcAttribute.Value)
                {
                    var uaValue = OpcContainerExtensions.ContentAs<UAVariable>(this);
                    var variableValue = uaValue.Value;

                    var systemContext = OpcContainerExtensions.ContentOrDefault<ISystemContext>(OpcContext.Empty);
                    var serviceContext = new ServiceMessageContext()
                    {
                        NamespaceUris = systemContext.NamespaceUris,
                        ServerUris = systemContext.ServerUris,
                        Factory = systemContext.EncodeableFactory
                    };

                    object value = null;
                    // The stored value is read as XML and decoded with the default empty context's
                    // namespace table. Namespace indexes in the value are resolved against that
                    // table, not against this node-set's table.
                    var valueDecoder = new XmlDecoder(variableValue, serviceContext);
                    try
                    {
                        value = valueDecoder.ReadVariantContents(out var builtInType);
                    }
                    finally
                    {
                        valueDecoder.Dispose();
                    }

                    return ValueConversions.AsObject<object>(value);
                }

                return base.AttributeValue(attribute);
            }
        }

        private sealed class VariableTypeInfo : OpcVariableTypeInfo
        {
            private readonly UAVariableType uaType;
            private readonly NodeTypeInfo typeInfo;
            private uint[] arrayDimensions;
            private OpcNodeId dataTypeId;

            public VariableTypeInfo(UAVariableType uaType, NodeTypeSystem model, OpcNodeId typeId, OpcName name)
                : base(model, typeId, name)
            {
                this.uaType = uaType;
                this.typeInfo = new NodeTypeInfo(uaType, model, typeId, name);
            }

            public override uint[] ArrayDimensions
            {
                get
                {
                    if (this.arrayDimensions == null)
                    {
                        NodeTypeSystem nodeTypeSystem = (NodeTypeSystem)this.TypeSystem;
                        this.arrayDimensions = nodeTypeSystem.GetArrayDimensions(this.uaType.ArrayDimensions);
                    }

                    return this.arrayDimensions;
                }
            }

            public override OpcNodeTypeInfo BaseType
            {
                get { return this.typeInfo.BaseType; }
            }

            public override OpcNodeId DataTypeId
            {
                get
                {
                    if (this.dataTypeId == null)
                    {
                        var nodeTypeSystem = ((NodeTypeSystem)this.TypeSystem);
                        // The DataType attribute may be an alias such as "Int32". It is turned
                        // into its NodeId before parsing.
                        this.dataTypeId = nodeTypeSystem.ParseDataTypeId(this.uaType.DataType);
                    }

                    return this.dataTypeId;
                }
            }

            public override string Documentation
            {
                get { return this.typeInfo.Documentation; }
            }

            public override bool IsAbstract
            {
                get { return this.typeInfo.IsAbstract; }
            }

            public override string SymbolicName
            {
                get { return this.typeInfo.SymbolicName; }
            }

            public override OpcAttributeWriteAccess UserWriteAccess
            {
                get { return this.typeInfo.UserWriteAccess; }
            }

            public override int ValueRank
            {
                get { return this.uaType.ValueRank; }
            }

            public override OpcAttributeWriteAccess WriteAccess
            {
                get { return this.typeInfo.WriteAccess; }
            }

            public override object AttributeValue(OpcAttribute attribute)
            {
                if (attribute == OpcAttribute.Value)
                {
                    var variableValue = this.uaType.Value;

                    var systemContext = OpcContainerExtensions.ContentOrDefault<ISystemContext>(OpcContext.Empty);
                    var serviceContext = new ServiceMessageContext()
                    {
                        NamespaceUris = systemContext.NamespaceUris,
                        ServerUris = systemContext.ServerUris,
                        Factory = systemContext.EncodeableFactory
                    };

                    object value = null;
                    var valueDecoder = new XmlDecoder(variableValue, serviceContext);
                    try
                    {
                        value = valueDecoder.ReadVariantContents(out var builtInType);
                    }
                    finally
                    {
                        valueDecoder.Dispose();
                    }

                    return ValueConversions.AsObject<object>(value);
                }

                return base.AttributeValue(attribute);
            }

            public override IEnumerable<IOpcNodeInfo> Children()
            {
                return this.typeInfo.Children();
            }

            public override IEnumerable<OpcText> Descriptions()
            {
                return this.typeInfo.Descriptions();
            }

            public override IEnumerable<OpcText> DisplayNames()
            {
                return this.typeInfo.DisplayNames();
            }

            public override IEnumerable<OpcReference> References()
            {
                return this.typeInfo.References();
            }

            internal override OpcNodeId AsVariableTypeId(OpcContext context)
            {
                return this.typeInfo.AsVariableTypeId(context);
            }
        }
        #endregion
    }
}
