using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a <i>OPC Unified Architecture</i> information model node set.
    /// </summary>
    [DebuggerDisplay("Name = {Name}, Namespaces = {Namespaces.Count}")]
    public partial class OpcNodeSet
    {
        private readonly UANodeSet nodeSet;
        private readonly NamespaceTable namespaceTable;

        private readonly Dictionary<NodeId, String> aliasCache;
        private OpcDataTypeSystem[] dataTypeSystems;
        private OpcNodeTypeSystem nodeTypeSystem;

        private readonly DateTime? lastModified;
        private readonly OpcReadOnlyModelCollection models;
        private readonly String nodeSetName;
        private readonly OpcReadOnlyNamespaceCollection namespaceCollection;

        /// <summary>
        ///   A mapping describing how built-in data types are mapped to UA-defined standard data types.
        /// </summary>
        private static readonly Dictionary<String, NodeId> builtInTypeIds = new Dictionary<String, NodeId>()
        {
            { nameof(Boolean),                   DataTypeIds.Boolean                 },
            { nameof(SByte),                     DataTypeIds.SByte                   },
            { nameof(Byte),                      DataTypeIds.Byte                    },
            { nameof(Int16),                     DataTypeIds.Int16                   },
            { nameof(UInt16),                    DataTypeIds.UInt16                  },
            { nameof(Int32),                     DataTypeIds.Int32                   },
            { nameof(UInt32),                    DataTypeIds.UInt32                  },
            { nameof(Int64),                     DataTypeIds.Int64                   },
            { nameof(UInt64),                    DataTypeIds.UInt64                  },
            { "Float",                           DataTypeIds.Float                   },
            { nameof(Double),                    DataTypeIds.Double                  },
            { nameof(DateTime),                  DataTypeIds.DateTime                },
            { nameof(String),                    DataTypeIds.String                  },
            { "ByteString",                      DataTypeIds.ByteString              },
            { "Guid",                            DataTypeIds.Guid                    },
            { "XmlElement",                      DataTypeIds.XmlElement              },
            { "NodeId",                          DataTypeIds.NodeId                  },
            { "ExpandedNodeId",                  DataTypeIds.ExpandedNodeId          },
            { "QualifiedName",                   DataTypeIds.QualifiedName           },
            { "LocalizedText",                   DataTypeIds.LocalizedText           },
            { "StatusCode",                      DataTypeIds.StatusCode              },

            { "Structure",                       DataTypeIds.Structure               },
            { "Number",                          DataTypeIds.Number                  },
            { "Integer",                         DataTypeIds.Integer                 },
            { "UInteger",                        DataTypeIds.UInteger                },
            
            { "HasComponent",                    ReferenceTypeIds.HasComponent       },
            { "HasProperty",                     ReferenceTypeIds.HasProperty        },
            { "HasChild",                        ReferenceTypeIds.HasChild           },
            { "Organizes",                       ReferenceTypeIds.Organizes          },
            { "HasEventSource",                  ReferenceTypeIds.HasEventSource     },
            { "HasNotifier",                     ReferenceTypeIds.HasNotifier        },
            { "HasSubtype",                      ReferenceTypeIds.HasSubtype         },
            { "HasTypeDefinition",               ReferenceTypeIds.HasTypeDefinition  },
            { "HasModellingRule",                ReferenceTypeIds.HasModellingRule   },
            { "HasEncoding",                     ReferenceTypeIds.HasEncoding        },
            { "HasDescription",                  ReferenceTypeIds.HasDescription     },
            { "GeneratesEvent",                  ReferenceTypeIds.GeneratesEvent     },
        };

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcNodeSet" /> class from the specified node set.
        /// </summary>
        /// <param name="nodeSet">A node set.</param>
        private OpcNodeSet(UANodeSet nodeSet)
        {
            // A null node set and a node set with a null or empty NamespaceUris array are both
            // rejected here. The constructor therefore never builds an instance whose namespace
            // table holds only the standard namespace.
            var namespaceUris = nodeSet?.NamespaceUris as IEnumerable<String>;

            if (namespaceUris == null || !namespaceUris.Any())
            {
                throw new InvalidDataException("The node set does not contain any namespace.");
            }

            // URIs are URL-decoded before they enter the namespace table and the namespace
            // collection, so both see the same text. An escaped "%20" in a URI becomes a space in
            // both places. The query is deferred, so it runs again for each use below.
            namespaceUris = namespaceUris.Select(HttpUtility.UrlDecode);

            this.nodeSet = nodeSet;
            // Index 0 is always the standard UA namespace, so the decoded URIs of the file take
            // indexes 1, 2 and onward, matching the namespace indexes used by node identifiers in
            // a node set file. With two URIs in the file, the table holds three entries and "ns=2"
            // maps to the second file URI.
            this.namespaceTable = new NamespaceTable(new[] { "http://opcfoundation.org/UA/" }.Concat(namespaceUris));

            // Models is optional in the file, so a missing table becomes an empty collection
            // rather than null. In that case Name stays null until a constructor further down the
            // chain supplies one.
            var models = nodeSet.Models ?? Array.Empty<ModelTableEntry>();

            this.models = new OpcReadOnlyModelCollection(
                models.Select(item => new OpcModel(item)).ToList());
            // The name of the first model wins. The overload taking a name uses its argument only
            // when this yields null or an empty string.
            this.nodeSetName = this.Models.FirstOrDefault()?.Name;

            this.namespaceCollection = new OpcReadOnlyNamespaceCollection(
                namespaceUris.Select(OpcNamespace.Create).ToArray());

            // This cache is filled lazily by GetAlias and never invalidated. That holds only
            // because the aliases of the wrapped node set are not changed through this class.
            this.aliasCache = new Dictionary<NodeId, String>();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcNodeSet" /> class from the specified node set and name.
        /// </summary>
        /// <param name="nodeSet">A node set.</param>
        /// <param name="name">The name of the node set.</param>
        private OpcNodeSet(UANodeSet nodeSet, String name)
            : this(nodeSet)
        {
            // This reads the property set by the chained constructor, so a model name from the
            // file takes precedence over the file name passed in.
            if (String.IsNullOrEmpty(Name))
            {
                nodeSetName = name;
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcNodeSet" /> class from the specified node set, name and last modified date.
        /// </summary>
        /// <param name="nodeSet">A node set.</param>
        /// <param name="name">The name of the node set.</param>
        /// <param name="lastModified">The date and time when the node set was last modified.</param>
        private OpcNodeSet(UANodeSet nodeSet, String name, DateTime? lastModified)
            : this(nodeSet, name)
        {
            // This is assigned after the chained constructors have run. Only this overload stores
            // a date, so instances created from a stream or string report a null LastModified.
            this.lastModified = lastModified;
        }

        /// <summary>
        ///   Gets the date and time when the current node set was last modified.
        /// </summary>
        /// <value>
        ///   An object that represents the date and time when the current node set was last modified.
        /// </value>
        public DateTime? LastModified
        {
            get => lastModified;
        }

        /// <summary>
        ///   Gets the collection of models imported from the node set.
        /// </summary>
        /// <value>
        ///   A collection of models.
        /// </value>
        public OpcReadOnlyModelCollection Models
        {
            get => models;
        }

        /// <summary>
        ///   Gets the name of the node set.
        /// </summary>
        /// <value>
        ///   The name of the node set; otherwise, <see langword="null" />.
        /// </value>
        public String Name
        {
            get => nodeSetName;
        }

        /// <summary>
        ///   Gets the collection of namespaces exported with the node set.
        /// </summary>
        /// <value>
        ///   A collection of namespaces exported with the node set.
        /// </value>
        public OpcReadOnlyNamespaceCollection Namespaces
        {
            get => namespaceCollection;
        }

        #region Loading and parsing node sets

        /// <summary>
        ///   Load an <i>OPC Unified Architecture</i> node set from the specified file.
        /// </summary>
        /// <param name="filePath">The name of the file containing the <i>OPC UA</i> node set.</param>
        public static OpcNodeSet Load(String filePath)
        {
            Guard.ThrowIfNullOrEmpty(filePath, nameof(filePath));

            // The path is normalised once so that the existence check, the read, the name and the
            // file timestamp all refer to the same absolute file.
            filePath = Path.GetFullPath(filePath);

            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("File not found.", filePath);
            }

            UANodeSet nodeSet = null;
            // The stream is closed before the instance is built. Nothing created afterwards keeps
            // the file open.
            using (var stream = new FileInfo(filePath).OpenRead())
            {
                nodeSet = UANodeSet.Read(stream);
            }

            // The file name without extension is used as the fallback name. It is applied only
            // when the first model of the file has no name.
            var name = Path.GetFileNameWithoutExtension(filePath);
            // The local last write time of the file is the default. A LastModified value declared
            // inside the node set replaces it whenever the file marks it as specified.
            var lastModified = new FileInfo(filePath).LastWriteTime;

            if (nodeSet.LastModifiedSpecified)
            {
                lastModified = nodeSet.LastModified;
            }

            return new OpcNodeSet(nodeSet, name, lastModified);
        }

        /// <summary>
        ///   Load an <i>OPC Unified Architecture</i> node set from the specified stream.
        /// </summary>
        /// <param name="stream">The input stream of the node set.</param>
        public static OpcNodeSet Load(Stream stream)
        {
            Guard.ThrowIfNullDeep(stream, nameof(stream), false);

            // No name and no date are available for a stream, so Name comes only from the models
            // and LastModified stays null. The caller keeps ownership of the stream, and it is not
            // closed here.
            return new OpcNodeSet(UANodeSet.Read(stream));
        }

        /// <summary>
        ///   Parses the specified node set.
        /// </summary>
        /// <param name="data">The data to parse as node set.</param>
        public static OpcNodeSet Parse(String data)
        {
            Guard.ThrowIfNullOrEmpty(data, nameof(data));

            // The text is encoded as UTF-8 before it is read. An XML declaration naming another
            // encoding is therefore not reflected in the bytes handed to the reader.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
            {
                return Load(stream);
            }
        }

        /// <summary>
        ///   Tries to parse specified node set.
        /// </summary>
        /// <param name="data">The data to parse as node set.</param>
        /// <param name="nodeSet">When this method returns, contains the parsed node, if the parsing succeeded; otherwise, <see langword="null" />.</param>
        /// <returns>
        ///   <see langword="true" /> when the node set has been parsed successfully; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean TryParse(String data, out OpcNodeSet nodeSet)
        {
            // The out value is null on every failure path, including null or empty input, which
            // returns false without attempting a parse.
            nodeSet = null;

            if (!String.IsNullOrEmpty(data))
            {
                try
                {
                    // Any exception from reading or from the constructor, such as a node set
                    // without namespaces, is swallowed and reported only as false.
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
        /// This builds a one-entry model table for the given URI, versioned "1.0.0" and dated today
        /// in UTC, with a single required model that points at the standard UA namespace.
        /// </summary>
        private static ModelTableEntry[] CreateModelTable(String modelUri)
        {
            var standardModel = new ModelTableEntry()
            {
                ModelUri = modelUri,
                PublicationDate = DateTime.UtcNow.Date,
                PublicationDateSpecified = true,
                Version = "1.0.0",
            };

            standardModel.RequiredModel = new ModelTableEntry[]
            {
                new ModelTableEntry()
                {
                    // The required standard model carries a fixed publication date and version.
                    // Parsing with the round-trip style keeps the "Z" suffix, so the value stays
                    // UTC regardless of the local time zone.
                    ModelUri = "http://opcfoundation.org/UA/",
                    PublicationDate = DateTime.Parse(
                        "2013-12-02T00:00:00Z",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind
                    ),
                    PublicationDateSpecified = true,
                    Version = "1.03",
                },
            };

            return new ModelTableEntry[] { standardModel };
        }

        /// <summary>
        ///   Retrieves the values of the references of the specified type declared by the node.
        /// </summary>
        /// <param name="node">The node whose references are examined.</param>
        /// <param name="referenceType">The reference type to match.</param>
        /// <param name="isForward">The direction to match, if any.</param>
        /// <returns>An array of the matching reference values.</returns>
        internal static String[] GetReferenceValues(UANode node, String referenceType, Boolean? isForward)
        {
            var references = node.References;

            // A node without references yields an empty array rather than null, so callers can
            // enumerate the result directly.
            if (references == null || references.Length == 0)
            {
                return Array.Empty<String>();
            }

            var values = new List<String>();

            for (var index = 0; index < references.Length; index++)
            {
                var reference = references[index];

                if (isForward.HasValue && reference.IsForward != isForward.Value)
                {
                    continue;
                }

                if (reference.ReferenceType == referenceType)
                {
                    values.Add(reference.Value);
                }
            }

            return values.ToArray();
        }

        /// <summary>
        ///   Determines whether the node declares a matching reference for each of the specified conditions.
        /// </summary>
        /// <param name="node">The node whose references are examined.</param>
        /// <param name="conditions">The reference type, direction and accepted values of each condition.</param>
        /// <returns><see langword="true" /> if all conditions are matched; otherwise, <see langword="false" />.</returns>
        internal static Boolean HasMatchingReferences(UANode node, (String referenceType, Boolean isForward, String[] values)[] conditions)
        {
            var references = node.References;

            if (references == null || references.Length == 0)
            {
                // A node without references fails even when conditions is empty, which differs
                // from the result of All on an empty set.
                return false;
            }

            var matches = new Boolean[conditions.Length];

            for (var conditionIndex = 0; conditionIndex < conditions.Length; conditionIndex++)
            {
                var condition = conditions[conditionIndex];

                for (var referenceIndex = 0; referenceIndex < references.Length; referenceIndex++)
                {
                    var reference = references[referenceIndex];

                    if (reference.IsForward == condition.isForward && reference.ReferenceType == condition.referenceType)
                    {
                        if (condition.values.Length == 0 || condition.values.Contains(reference.Value))
                        {
                            matches[conditionIndex] = true;
                            // The first matching reference is enough, so the rest of the
                            // references are skipped for this condition.
                            break;
                        }
                    }
                }
            }

            return matches.All(match => match);
        }

        #endregion

        #region Loading data types

        /// <summary>
        ///   Retrieves a specific data type from the current node set.
        /// </summary>
        /// <param name="name">The name of the data type to retrieve.</param>
        /// <returns>An object that represents the data type if any; otherwise, <see langword="null" />.</returns>
        public OpcDataTypeInfo GetDataType(String name)
        {
            return GetDataTypeSystem()?.GetType(name);
        }

        /// <summary>
        ///   Retrieves a specific data type from the current node set.
        /// </summary>
        /// <param name="name">The name of the data type to retrieve.</param>
        /// <returns>An object that represents the data type if any; otherwise, <see langword="null" />.</returns>
        public OpcDataTypeInfo GetDataType(OpcName name)
        {
            return GetDataTypeSystem().GetType(name);
        }

        /// <summary>
        ///   Retrieves a specific data type from the current node set.
        /// </summary>
        /// <param name="typeId">The node identifier of the data type to retrieve.</param>
        /// <returns>An object that represents the data type if any; otherwise, <see langword="null" />.</returns>
        public OpcDataTypeInfo GetDataType(OpcNodeId typeId)
        {
            return GetDataTypeSystem().GetType(typeId);
        }

        /// <summary>
        ///   Retrieves a data type from the current node set that is mapped to the specified standard type.
        /// </summary>
        /// <param name="underlyingType">
        ///   The standard data type, whose mapped data type will be retrieved.
        /// </param>
        /// <returns>
        ///   An object that represents the data type associated with the standard data type mapped; otherwise, <see langword="null" />.
        /// </returns>
        public OpcDataTypeInfo GetDataType(Type underlyingType)
        {
            return GetDataTypeSystem().GetType(underlyingType);
        }

        /// <summary>
        ///   Retrieves a specific data type from the current node set.
        /// </summary>
        /// <param name="encoding">The encoding assigned to the data type to retrieve.</param>
        /// <returns>An object that represents the data type if any; otherwise, <see langword="null" />.</returns>
        public OpcDataTypeInfo GetDataType(OpcEncoding encoding)
        {
            return GetDataTypeSystem().GetType(encoding);
        }

        /// <summary>
        ///   Retrieves a specific data type from the current node set.
        /// </summary>
        /// <param name="xmlName">A name identifying the data type to retrieve.</param>
        /// <returns>An object that represents the data type if any; otherwise, <see langword="null" />.</returns>
        public OpcDataTypeInfo GetDataType(XmlQualifiedName xmlName)
        {
            return GetDataTypeSystem().GetType(xmlName);
        }

        /// <summary>
        ///   Retrieves the data types declared in the current node set.
        /// </summary>
        /// <returns>An array of objects that represent the respective data types.</returns>
        public OpcDataTypeInfo[] GetDataTypes()
        {
            // Only this overload tolerates a missing binary type system and returns an empty
            // array. The other GetDataType overloads call into the result directly.
            return GetDataTypeSystem()?.GetTypes() ?? Array.Empty<OpcDataTypeInfo>();
        }

        /// <summary>
        ///   Retrieves the default data type system declared in the current node set.
        /// </summary>
        /// <returns>An object that represents the default data type system.</returns>
        public OpcDataTypeSystem GetDataTypeSystem()
        {
            // The binary encoding is treated as the default data type system.
            return GetDataTypeSystem(OpcEncodingType.Binary);
        }

        /// <summary>
        ///   Retrieves the data type system declared in the current node set for the specified encoding type.
        /// </summary>
        /// <param name="encodingType">The encoding type of the data type system to retrieve.</param>
        /// <returns>An object that represents the data type system for the specified encoding.</returns>
        public OpcDataTypeSystem GetDataTypeSystem(OpcEncodingType encodingType)
        {
            // All data type systems are built together on the first request for any encoding and
            // are then cached for the lifetime of the instance. The cache is filled without
            // locking, so concurrent first calls may each build their own set of systems.
            if (dataTypeSystems == null)
            {
                var context = NodeSetTypeIndex.Create(this);

                dataTypeSystems = context.GetEncodingTypes()
                    .Select(system => new NodeSetDataTypeSystem(context, system))
                    .ToArray();
            }

            // If the node set declares no system for the requested encoding, the result is null.
            return dataTypeSystems.Where(item => item.EncodingType == encodingType).FirstOrDefault();
        }

        #endregion

        #region Loading node types

        /// <summary>
        ///   Retrieves a specific node type from the current node set.
        /// </summary>
        /// <param name="name">The name of the node type to retrieve.</param>
        /// <returns>An object that represents the node type if any; otherwise, <see langword="null" />.</returns>
        public OpcNodeTypeInfo GetNodeType(String name)
        {
            return GetNodeTypeSystem().GetType(name);
        }

        /// <summary>
        ///   Retrieves a specific node type from the current node set.
        /// </summary>
        /// <param name="name">The name of the node type to retrieve.</param>
        /// <returns>An object that represents the node type if any; otherwise, <see langword="null" />.</returns>
        public OpcNodeTypeInfo GetNodeType(OpcName name)
        {
            return GetNodeTypeSystem().GetType(name);
        }

        /// <summary>
        ///   Retrieves a specific node type from the current node set.
        /// </summary>
        /// <param name="typeId">The node identifier of the node type to retrieve.</param>
        /// <returns>An object that represents the node type if any; otherwise, <see langword="null" />.</returns>
        public OpcNodeTypeInfo GetNodeType(OpcNodeId typeId)
        {
            return GetNodeTypeSystem().GetType(typeId);
        }

        /// <summary>
        ///   Retrieves a node type from the current node set that is mapped to the specified CLR type.
        /// </summary>
        /// <param name="underlyingType">
        ///   The CLR type, whose mapped node type will be retrieved.
        /// </param>
        /// <returns>
        ///   An object that represents the node type associated with the CLR type mapped; otherwise, <see langword="null" />.
        /// </returns>
        public OpcNodeTypeInfo GetNodeType(Type underlyingType)
        {
            return GetNodeTypeSystem().GetType(underlyingType);
        }

        /// <summary>
        ///   Retrieves the node types declared in the current node set.
        /// </summary>
        /// <returns>An array of objects that represent the respective node types.</returns>
        public OpcNodeTypeInfo[] GetNodeTypes()
        {
            return GetNodeTypeSystem().GetTypes();
        }

        /// <summary>
        ///   Retrieves the node type system declared in the current node set.
        /// </summary>
        /// <returns>An object that represents the node type system.</returns>
        public OpcNodeTypeSystem GetNodeTypeSystem()
        {
            // The node type system is created lazily once, without a parent system, and reused
            // afterwards. There is no locking around this initialisation.
            if (nodeTypeSystem == null)
            {
                nodeTypeSystem = new NodeSetTypeSystem(this, null);
            }

            return nodeTypeSystem;
        }

        #endregion

        #region Save

        /// <summary>
        /// Method to export the nodeset2.xml file to a file or stream.
        /// </summary>
        /// <param name="filePath">Path and filename to store the nodeset file</param>
        public void Save(String filePath)
        {
            Guard.ThrowIfNullOrEmpty(filePath, nameof(filePath));

            // The target is created or overwritten in full. Only the wrapped node set as loaded is
            // written out, and the name and LastModified values held by this instance are not
            // written back.
            filePath = Path.GetFullPath(filePath);

            var fileInfo = new FileInfo(filePath);
            using (var fileStream = fileInfo.Create())
            {
                nodeSet.Write(fileStream);
            }
        }

        /// <summary>
        /// Method to export the nodeset2.xml file to a file or stream.
        /// </summary>
        /// <param name="stream">A stream to store the resulting XML</param>
        public void Save(Stream stream)
        {
            Guard.ThrowIfNullDeep(stream, nameof(stream), false);

            // The caller keeps ownership of the stream, and it is neither rewound nor closed here.
            nodeSet.Write(stream);
        }

        #endregion

        #region Internal util methods

        /// <summary>
        ///   Retrieves the alias for the specified node identifier.
        /// </summary>
        /// <param name="nodeId">The node identifier of the alias to retrieve.</param>
        /// <returns>An alias is the node identifier was matched; otherwise, the specified node identifier.</returns>
        internal String GetAliasForValue(String nodeId)
        {
            // This is a linear scan of the alias table, and the first entry whose value matches
            // without regard to case wins. A node id without an alias is returned unchanged, so
            // the result can always be used in place of the input.
            foreach (var alias in nodeSet.Aliases ?? Array.Empty<NodeIdAlias>())
            {
                if (alias.Value.Equals(nodeId, StringComparison.OrdinalIgnoreCase))
                {
                    return alias.Alias;
                }
            }

            return nodeId;
        }

        /// <summary>
        ///   Retrieves a string representing the formatted form of specified node identifier.
        /// </summary>
        /// <param name="nodeId">The node identifier to format.</param>
        /// <returns>An string that represents the formatted form.</returns>
        internal String GetAlias(NodeId nodeId)
        {
            // The key is a NodeId, so equal identifiers share one cached result. The first lookup
            // pays for the scan of the alias table.
            if (aliasCache.TryGetValue(nodeId, out var text))
            {
                return text;
            }

            // The standard string form of the identifier, such as "i=45", is compared with the
            // alias values of the file.
            text = GetAliasForValue(nodeId.ToString());
            aliasCache.Add(nodeId, text);

            return text;
        }

        /// <summary>
        ///   Retrieves the node identifier of the specified alias.
        /// </summary>
        /// <param name="alias">The alias to resolve.</param>
        /// <returns>The node identifier of the alias if any; otherwise, the specified alias.</returns>
        internal String GetValueForAlias(String alias)
        {
            // This is the reverse of GetAliasForValue. An unknown alias is returned as given, so
            // plain node id text passes through unchanged and can be parsed by the caller.
            foreach (var ns in nodeSet.Aliases ?? Array.Empty<NodeIdAlias>())
            {
                if (ns.Alias.Equals(alias, StringComparison.OrdinalIgnoreCase))
                {
                    return ns.Value;
                }
            }

            return alias;
        }

        /// <summary>
        /// Converts the data type definition declared in the node set to an actual
        /// <see cref="Opc.Ua.DataTypeDefinition"/> using the namespaces of the node set.
        /// </summary>
        internal Opc.Ua.DataTypeDefinition ImportDataTypeDefinition(UADataType dataType)
        {
            var definition = dataType.Definition;

            if (definition != null)
            {
                // The file namespace table is used here, in which index 0 is the standard
                // namespace.
                return nodeSet.Import(definition, namespaceTable);
            }

            // Data types without a definition element, such as primitives and abstract types,
            // yield null here.
            return null;
        }

        /// <summary>
        ///   Returns the namespace URI that corresponds to the specified namespace index.
        /// </summary>
        internal String GetNamespaceUri(UInt32 namespaceIndex)
        {
            // The index is resolved against the file namespace table, so 0 is the standard
            // namespace and 1 is the first URI declared in the file.
            return namespaceTable.GetString(namespaceIndex);
        }

        /// <summary>
        /// Retrieves the nodes declared in the node set.
        /// </summary>
        internal UANode[] GetItems()
        {
            return nodeSet.Items;
        }

        /// <summary>
        /// Imports all nodes in the current node set.
        /// </summary>
        /// <param name="context">The context for translating browse paths.</param>
        internal IEnumerable<NodeState> ImportNodes(ISystemContext context)
        {
            // The library imports every node into a fresh collection using the namespaces of the
            // given context. This node set is not modified.
            Guard.ThrowIfNullDeep(context, nameof(context), false);

            // create an object to host the nodes.
            var nodes = new NodeStateCollection();

            nodeSet.ImportRecursive(context, nodes);

            return nodes;
        }

        /// <summary>
        /// Pre-processes the array dimensions embedded in the node set.
        /// </summary>
        private UInt32[] ImportArrayDimensions(String arrayDimensions)
        {
            return nodeSet.ImportArrayDimensions(arrayDimensions);
        }

        /// <summary>
        /// Imports the node identifier using the namespaces of the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The imported node identifier.</returns>
        private OpcNodeId ImportNodeId(OpcContext context, OpcNodeId nodeId)
        {
            // The identifier is translated from the file namespace indexes into the namespace
            // table of the context. The same identifier text can therefore resolve to different
            // indexes in different contexts.
            var expandedNodeId = (OpcNodeId)nodeSet.ImportNodeId(
                ((IOpcContainer<NodeId>)nodeId)?.Content,
                ContainerExtensions.GetContent<ISystemContext>((IOpcContainer<ISystemContext>)context).NamespaceUris);

            return expandedNodeId;
        }

        /// <summary>
        /// Children are found by scanning every item for a ParentNodeId equal to the parent id, so
        /// each call costs one pass over the whole node set. The enumeration is lazy and runs again
        /// each time it is enumerated.
        /// </summary>
        private IEnumerable<IOpcNodeInfo> CreateChildren(IOpcNodeInfo parent)
        {
            foreach (var nodeInfo in nodeSet.Items)
            {
                // This compares the raw ParentNodeId text with the parent identifier. Children
                // whose parent is written in a different text form are not matched.
                if (nodeInfo.ParentNodeId != parent.Id)
                {
                    continue;
                }

                var decodedNode = CreateNodeInfo(nodeInfo, parent);
                // Only objects, variables and methods become children. Types, views and other node
                // classes are skipped.
                if (decodedNode == null)
                {
                    continue;
                }

                yield return decodedNode;
            }
        }

        /// <summary>
        /// Creates a node descriptor from descriptor in the nodeset file.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        private IOpcNodeInfo CreateNodeInfo(UANode node, IOpcNodeInfo parent)
        {
            switch (node)
            {
                case UAObject uaObject: return new ObjectNodeInfo(this, uaObject, parent);
                case UAVariable uaVariable: return new VariableNodeInfo(this, uaVariable, parent);
                case UAMethod uaMethod: return new MethodNodeInfo(this, uaMethod, parent);
            }

            // All other node classes yield null, and callers skip them.
            return null;
        }

        #endregion

        #region Nested types

        /// <summary>
        /// A field of a data type definition. Enumeration fields expose their declared number as
        /// their value, and structure fields read and write through the shared instance accessors.
        /// </summary>
        private sealed class DataTypeFieldInfo : OpcDataFieldInfo, IOpcContainer<IDataTypeField>, IOpcContainer
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly IDataTypeField dataTypeField;

            public DataTypeFieldInfo(
                IDataTypeField content,
                OpcDataTypeInfo declaringType,
                OpcDataTypeInfo reflectedType,
                OpcDataTypeInfo fieldType,
                String name)
                : base(declaringType, reflectedType, fieldType, name)
            {
                Guard.ThrowIfNullDeep(content, nameof(content), false);
                dataTypeField = content;
            }

            IDataTypeField IOpcContainer<IDataTypeField>.Content => dataTypeField;

            object IOpcContainer.Content => dataTypeField;

            public override String Documentation => dataTypeField.Description?.Text;

            public override OpcMemberLength Length => null;

            public override OpcDataFieldInfo LengthField => null;

            public override OpcMemberSwitch Switch => null;

            public override OpcDataFieldInfo SwitchField => null;

            public override Object GetValue(Object instance)
            {
                // For an enum field the declared number is returned and the instance argument is
                // ignored.
                if (dataTypeField is EnumField enumField)
                {
                    return enumField.Value;
                }

                return OpcDataFieldInfo.ReadInstanceValue(this, instance);
            }

            public override void SetValue(Object instance, Object value)
            {
                // Enumeration members are constants, so writing them is refused rather than passed
                // on to the instance accessor.
                if (DeclaringType.IsEnum)
                {
                    throw new InvalidOperationException("An enumeration field can't modified.");
                }

                OpcDataFieldInfo.WriteInstanceValue(this, instance, value);
            }
        }

        /// <summary>
        ///   Represents a data type whose definition is declared using a type node.
        /// </summary>
        private sealed partial class DataTypeInfo : OpcDataTypeInfo, IOpcContainer<Opc.Ua.DataTypeDefinition>, IOpcContainer
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly NodeSetTypeIndex.DataTypeEntry typeDefinition;
            private readonly OpcEncoding[] supportedEncodings;

            public override OpcDataTypeInfo BaseType
            {
                get
                {
                    OpcDataTypeInfo baseType = null;
                    // The base type is looked up first by the base type name in the definition and
                    // then by the supertype id. A base of ExtensionObject is reported as no base
                    // type at all.
                    var baseTypeName = typeDefinition.GetDefinition().BaseType;

                    if (baseTypeName != null)
                    {
                        baseType = TypeDictionary.TypeSystem.GetType((OpcName)baseTypeName);
                    }

                    if (baseType == null && OpcNodeId.TryParse(typeDefinition.GetSuperTypeId(), out var baseTypeId))
                    {
                        baseType = TypeDictionary.TypeSystem.GetType(baseTypeId);
                    }

                    if (baseType == null)
                    {
                        return null;
                    }

                    // ExtensionObject is the generic container for structures, so it is not
                    // exposed as a real base type.
                    if (baseType.UnderlyingType == typeof(ExtensionObject))
                    {
                        return null;
                    }

                    return baseType;
                }
            }

            public override OpcByteOrder? ByteOrder => null;

            Opc.Ua.DataTypeDefinition IOpcContainer<Opc.Ua.DataTypeDefinition>.Content => typeDefinition.GetDefinition();

            object IOpcContainer.Content => typeDefinition.GetDefinition();

            public override OpcEncoding[] Encodings => supportedEncodings;

            public override Boolean IsEnum
            {
                get
                {
                    // A type counts as an enumeration if its definition says so, if it directly
                    // derives from Enumeration, or if every field is a scalar with no nested
                    // definition and the BaseDataType type. The last case matches the shape in
                    // which enumeration fields are imported.
                    if (typeDefinition.IsEnumeration())
                    {
                        return true;
                    }

                    if (typeDefinition.GetSuperTypeId() == DataTypeIds.Enumeration.ToString())
                    {
                        return true;
                    }

                    var fields = typeDefinition.GetDefinition().GetFields();

                    // A type with no fields is never treated as an enumeration through this field
                    // test.
                    if (fields == null || !fields.Any())
                    {
                        return false;
                    }

                    return fields
                        .Select(field => field.Definition == null
                            && field.DataType == DataTypeIds.BaseDataType
                            && field.ValueRank == ValueRanks.Scalar)
                        .All(value => value);
                }
            }

            /// <summary>
            /// Primitives and enumerations are opaque. Everything else counts as a structure,
            /// according to the rule further down.
            /// </summary>
            public override Boolean IsOpaque => IsPrimitive || IsEnum;

            public override Boolean IsPrimitive => BinaryTypeInfo.IsPrimitiveName(Name.Value);

            /// <summary>
            /// A type is a structure if it derives directly from Structure or if it is neither
            /// primitive nor an enumeration. This makes IsStruct the default category.
            /// </summary>
            public override Boolean IsStruct => typeDefinition.GetSuperTypeId() == DataTypeIds.Structure.ToString() || !IsPrimitive && !IsEnum;

            protected OpcDataFieldInfo CreateField(IDataTypeField field)
            {
                // The symbolic name is preferred over the field name, and the field name is used
                // when the symbolic name is blank.
                var name = field.SymbolicName;

                if (String.IsNullOrWhiteSpace(name))
                {
                    name = field.Name;
                }

                // Enumeration fields are typed as integers regardless of their declared DataType.
                if (IsEnum)
                {
                    return new DataTypeFieldInfo(field, this, this, OpcDataTypeDictionary.GetIntType(), name);
                }

                var typeSystem = TypeDictionary.TypeSystem;
                var fieldType = default(OpcDataTypeInfo);
                // A field with a DataType is resolved by id, and a field without one falls back to
                // its nested definition.
                var fieldTypeId = field.DataType == null ? null : new OpcNodeId(field.DataType);

                if (fieldTypeId == null)
                {
                    var definition = field.Definition;

                    if (definition != null)
                    {
                        var dictionary = TypeDictionary;
                        var @namespace = fieldTypeId?.Namespace;

                        if (@namespace != null)
                        {
                            dictionary = typeSystem.GetDictionary(@namespace);
                        }

                        // If no dictionary is found, the type is created in the empty dictionary
                        // from the XML name of the nested definition, so there is always a type
                        // object to return.
                        if (dictionary == null)
                        {
                            dictionary = typeSystem.EmptyDictionary;
                            var typeName = definition.SymbolicName;

                            // The symbolic name is preferred, and the browse name of the nested
                            // definition is used when it is blank.
                            if (String.IsNullOrWhiteSpace(typeName))
                            {
                                typeName = definition.Name.Name;
                            }

                            var xmlName = default(XmlQualifiedName);

                            if (@namespace == null)
                            {
                                xmlName = OpcDataTypeInfo.GetXmlName(typeName, dictionary);
                            }
                            else
                            {
                                xmlName = OpcDataTypeInfo.GetXmlName(typeName, @namespace);
                            }

                            fieldType = OpcDataTypeInfo.CreateFromXmlName(dictionary, xmlName);
                        }
                        else if (dictionary is NodeSetDataTypeDictionary nodeSetDictionary)
                        {
                            fieldType = nodeSetDictionary.FindTypeByName(definition);
                        }
                    }
                }
                else
                {
                    var dictionary = TypeDictionary;
                    var @namespace = fieldTypeId.Namespace;

                    // The type system is consulted first. A placeholder is created from the id
                    // only when the type is unknown, in the dictionary of the namespace of that id
                    // or else in the empty dictionary.
                    fieldType = typeSystem.GetType(fieldTypeId);

                    if (fieldType == null)
                    {
                        if (@namespace != null)
                        {
                            dictionary = typeSystem.GetDictionary(@namespace);
                        }

                        if (dictionary == null)
                        {
                            dictionary = typeSystem.EmptyDictionary;
                        }

                        fieldType = OpcDataTypeInfo.CreateFromId(dictionary, fieldTypeId);
                    }
                }

                // A field never ends up without a type. An unresolved field falls back to the
                // empty type.
                if (fieldType == null)
                {
                    fieldType = typeSystem.EmptyDictionary.EmptyType;
                }

                // Value rank 1 becomes a one-dimensional array and value rank 2 a two-dimensional
                // one. Scalars and other ranks keep the element type unchanged.
                if (field.ValueRank == ValueRanks.OneDimension)
                {
                    fieldType = fieldType.MakeArrayType();
                }
                else if (field.ValueRank == ValueRanks.TwoDimensions)
                {
                    fieldType = fieldType.MakeArrayType(2);
                }

                return new DataTypeFieldInfo(field, this, this, fieldType, name);
            }

            protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
                => base.GetFieldsCore();

            protected override Type GetUnderlyingType()
            {
                // Primitive names map directly to a CLR type. Other types fall back to the type
                // resolution of the base class.
                return BinaryTypeInfo.GetPrimitiveType(Name.Value, IsPrimitive) ?? base.GetUnderlyingType();
            }
        }

        /// <summary>
        ///   Represents a binary data type dictionary declared in an <i>XML</i> information model.
        /// </summary>
        private sealed class BinaryTypeDictionary : global::BinaryTypeDictionary
        {
            private readonly NodeSetTypeIndex.TypeDictionaryEntry binaryDefinition;

            private BinaryTypeDictionary(
                Opc.Ua.Schema.Binary.TypeDictionary typeDictionary,
                NodeSetDataTypeSystem typeSystem,
                NodeSetTypeIndex.TypeDictionaryEntry dictionary)
                : base(
                    typeDictionary,
                    typeSystem,
                    (OpcNodeId)dictionary.GetNodeId(),
                    dictionary.GetBrowseName(),
                    (OpcNamespace)dictionary.GetDictionaryName()
                )
            {
                binaryDefinition = dictionary;
            }

            /// <summary>
            /// If the dictionary node carries no schema, an empty dictionary with the same node id
            /// and browse name is returned, so every dictionary node yields a dictionary object.
            /// </summary>
            public static OpcDataTypeDictionary Create(NodeSetDataTypeSystem typeSystem, NodeSetTypeIndex.TypeDictionaryEntry dictionary)
            {
                var typeDictionary = dictionary.GetDictionary();

                if (typeDictionary == null)
                {
                    return OpcDataTypeDictionary.CreateWithNodeId(typeSystem, (OpcNodeId)dictionary.GetNodeId(), dictionary.GetBrowseName());
                }

                return new BinaryTypeDictionary(typeDictionary, typeSystem, dictionary);
            }

            protected override OpcDataTypeInfo CreateDataTypeInfo(Opc.Ua.Schema.Binary.TypeDescription typeDescription)
            {
                NodeSetTypeIndex.DataTypeEntry typeDefinition = null;

                // Opaque schema types are matched to attached data types by symbolic name. Other
                // schema types are matched through the encoding variables named after them, and
                // the data type is then reached through their encoding object.
                if (typeDescription is Opc.Ua.Schema.Binary.OpaqueType)
                {
                    typeDefinition = binaryDefinition.GetAttachedDataTypes()
                        .Where(item => item.GetSymbolicName() == typeDescription.Name)
                        .FirstOrDefault();
                }
                else
                {
                    typeDefinition = binaryDefinition.GetLinkedVariables()
                            .Where(item => item.GetName() == typeDescription.Name)
                            .Select(item => item.GetEncodingObject()?.GetDataType())
                            .FirstOrDefault()
                        ;
                }

                // Schema types that have no matching DataType node keep the plain binary type info
                // of the base class.
                if (typeDefinition != null)
                {
                    return new EncodedDataTypeInfo(typeDescription, this, typeDefinition);
                }

                return base.CreateDataTypeInfo(typeDescription);
            }
        }

        private sealed partial class EncodedDataTypeInfo : BinaryTypeInfo
        {
            private readonly OpcEncoding[] encodings;

            public override OpcEncoding[] Encodings => encodings;
        }

        /// <summary>
        /// A dictionary holding the types of one namespace whose definitions come from DataType
        /// nodes. Its id is the id 0 in that namespace, and its name is the namespace value.
        /// </summary>
        private sealed class NodeSetDataTypeDictionary : OpcDataTypeDictionary
        {
            private readonly NodeSetTypeIndex.NamespaceGroup schemaDefinition;

            private NodeSetDataTypeDictionary(
                NodeSetDataTypeSystem typeSystem,
                NodeSetTypeIndex.NamespaceGroup schemaDefinition)
                : base(
                    typeSystem,
                    schemaDefinition.GetOpcNamespace().GetId(0),
                    (OpcName)schemaDefinition.GetOpcNamespace().Value,
                    schemaDefinition.GetOpcNamespace()
                )
            {
                this.schemaDefinition = schemaDefinition;
            }

            public override OpcByteOrder? ByteOrder => null;

            public override String Documentation =>
                "This dictionary defines the types their definitions are declared using type nodes.";

            public static OpcDataTypeDictionary Create(NodeSetDataTypeSystem typeSystem, NodeSetTypeIndex.NamespaceGroup schemaDefinition)
            {
                return new NodeSetDataTypeDictionary(typeSystem, schemaDefinition);
            }

            /// <summary>
            /// Returns a type only if one with the definition name is already registered in this
            /// dictionary, and null otherwise.
            /// </summary>
            internal OpcDataTypeInfo FindTypeByName(Opc.Ua.DataTypeDefinition definition)
            {
                var baseType = GetType((OpcName)definition.Name);

                if (baseType != null)
                    return baseType;

                return null;
            }
        }

        private sealed class NodeSetDataTypeSystem : OpcDataTypeSystem
        {
            private readonly NodeSetTypeIndex dataTypeSource;
            private readonly NodeSetTypeIndex.TypeSystemInfo dataTypeDefinition;

            public NodeSetDataTypeSystem(NodeSetTypeIndex source, NodeSetTypeIndex.TypeSystemInfo typeSystem)
                : base(
                    typeSystem.GetTypeSystemNodeId(),
                    typeSystem.GetDisplayName(),
                    typeSystem.GetEncodingType(),
                    typeSystem.GetDataTypeSystem()
                )
            {
                dataTypeSource = source;
                dataTypeDefinition = typeSystem;
            }
        }

        /// <summary>
        /// The shared base of object, variable and method nodes. Most attributes are parsed on
        /// first access and cached, so the wrapped node must not change afterwards.
        /// </summary>
        private abstract class NodeInfoBase :
            IOpcNodeInfo,
            IOpcContainer<UANode>,
            IOpcContainer
        {
            private readonly UANode nodeContent;
            private IEnumerable<IOpcNodeInfo> children;
            private OpcText descriptionCache;
            private OpcText displayNameCache;
            private OpcNodeId nodeIdCache;
            private OpcName nameCache;
            private OpcNodeSet nodeSet;
            private readonly IOpcNodeInfo parentNode;

            protected NodeInfoBase(
                OpcNodeSet context,
                UANode descriptor,
                IOpcNodeInfo parent)
            {
                nodeSet = context;
                nodeContent = descriptor;
                parentNode = parent;
            }

            UANode IOpcContainer<UANode>.Content => nodeContent;
            object IOpcContainer.Content => nodeContent;
            public abstract OpcNodeCategory Category { get; }

            public OpcText Description
            {
                get
                {
                    // An absent description is not cached as a value, so it is looked up again on
                    // each access and still returns null.
                    if (descriptionCache == null)
                    {
                        var descriptions = nodeContent.Description;

                        if (descriptions != null && descriptions.Length != 0)
                        {
                            // Only the first localized text is exposed, and other locales are
                            // ignored.
                            var description = descriptions[0];
                            descriptionCache = new OpcText(description.Value, description.Locale);
                        }
                    }

                    return descriptionCache;
                }
            }

            public OpcText DisplayName
            {
                get
                {
                    if (displayNameCache == null)
                    {
                        var displayNames = nodeContent.DisplayName;

                        if (displayNames != null && displayNames.Length != 0)
                        {
                            // Only the first localized display name is exposed.
                            var displayName = displayNames[0];
                            displayNameCache = new OpcText(displayName.Value, displayName.Locale);
                        }
                    }

                    return displayNameCache;
                }
            }

            public OpcNodeId Id
            {
                get
                {
                    if (nodeIdCache == null)
                    {
                        // This is parsed once. Malformed node id text makes the first access
                        // throw.
                        nodeIdCache = (OpcNodeId)NodeId.Parse(nodeContent.NodeId);
                    }

                    return nodeIdCache;
                }
            }

            public OpcName Name
            {
                get
                {
                    if (nameCache == null)
                    {
                        // This is parsed once from the browse name text, including any namespace
                        // index prefix.
                        nameCache = (OpcName)QualifiedName.Parse(nodeContent.BrowseName);
                    }

                    return nameCache;
                }
            }

            public IOpcNodeInfo Parent => parentNode;

            public String SymbolicName
            {
                get
                {
                    var symbolicName = nodeContent.SymbolicName;

                    // An empty symbolic name is reported as null, so callers only need to check
                    // for null.
                    if (!String.IsNullOrEmpty(symbolicName))
                    {
                        return symbolicName;
                    }

                    return null;
                }
            }

            /// <summary>
            ///   Gets the value for the specified attribute.
            /// </summary>
            /// <param name="attribute">The attribute to retrieve.</param>
            /// <returns>The formatted data of the attribute.</returns>
            public virtual Object AttributeValue(OpcAttribute attribute)
            {
                // Only the attributes common to all nodes are answered here. Subclasses answer
                // their own attributes first, and anything unknown yields null.
                if (attribute == OpcAttribute.NodeCategory)
                {
                    return Category;
                }
                if (attribute == OpcAttribute.Description)
                {
                    return Description;
                }
                if (attribute == OpcAttribute.DisplayName)
                {
                    return DisplayName;
                }
                if (attribute == OpcAttribute.NodeId)
                {
                    return Id;
                }
                if (attribute == OpcAttribute.BrowseName)
                {
                    return Name;
                }

                return null;
            }

            /// <summary>
            ///   Gets the value for the specified attribute.
            /// </summary>
            /// <typeparam name="T">The type of the value.</typeparam>
            /// <param name="attribute">The attribute to retrieve.</param>
            /// <returns>The formatted data of the attribute.</returns>
            public T AttributeValue<T>(OpcAttribute attribute)
            {
                // A missing attribute and an attribute of another type both give default(T), so
                // the two cases cannot be told apart.
                if (AttributeValue(attribute) is T data)
                {
                    return data;
                }

                return default(T);
            }

            /// <summary>
            ///   Retrieves a child using the specified name.
            /// </summary>
            /// <param name="name">The name of the instance to retrieve.</param>
            /// <returns>A child instance if any; otherwise, <see langword="null" />.</returns>
            public IOpcNodeInfo Child(OpcName name)
            {
                Guard.ThrowIfNullDeep(name, nameof(name), false);

                // Returns the first child with an equal name, and null if none matches.
                foreach (var child in Children())
                {
                    if (child.Name == name)
                    {
                        return child;
                    }
                }

                return null;
            }

            /// <summary>
            ///   Retrieves a child using the specified name.
            /// </summary>
            /// <param name="namePath">The path composed of names.</param>
            /// <returns>A child instance if any; otherwise, <see langword="null" />.</returns>
            public IOpcNodeInfo Child(OpcNamePath namePath)
            {
                Guard.ThrowIfNullDeep(namePath, nameof(namePath), false);

                // An empty path returns null rather than the current node.
                if (namePath.Length == 0)
                {
                    return null;
                }

                var current = (IOpcNodeInfo)this;

                for (var i = 0; i < namePath.Length; i++)
                {
                    // Each step descends one level by name, and the first missing segment ends the
                    // walk with null.
                    current = current.Child(namePath[i]);

                    if (current == null)
                    {
                        return null;
                    }
                }

                return current;
            }

            /// <summary>
            ///   Retrieves the children of the current node set node.
            /// </summary>
            /// <returns>An enumerable collection of child nodes.</returns>
            public IEnumerable<IOpcNodeInfo> Children()
            {
                if (children == null)
                {
                    // The cached sequence is lazy, so every enumeration scans the node set again.
                    // Only the sequence object itself is reused.
                    children = nodeSet.CreateChildren(this);
                }

                return children;
            }
        }

        /// <summary>
        ///   Represents a method entity described in a node set node set.
        /// </summary>
        private sealed class MethodNodeInfo : NodeInfoBase
        {
            public MethodNodeInfo(OpcNodeSet context, UAMethod descriptor, IOpcNodeInfo parent)
                : base(context, descriptor, parent)
            {
            }

            public sealed override OpcNodeCategory Category => OpcNodeCategory.Method;

            /// <summary>
            ///   Gets the value for the specified attribute.
            /// </summary>
            /// <param name="attribute">The attribute to retrieve.</param>
            /// <returns>The formatted data of the attribute.</returns>
            public override Object AttributeValue(OpcAttribute attribute)
            {
                // The content is cast to UAMethod here, which holds because only method nodes
                // produce this class.
                var node = ContainerExtensions.GetContentAs<UAMethod>(this);
                if (attribute == OpcAttribute.Executable)
                {
                    return node.Executable;
                }
                if (attribute == OpcAttribute.UserExecutable)
                {
                    return node.UserExecutable;
                }

                return base.AttributeValue(attribute);
            }
        }

        /// <summary>
        /// Shared type data for object and variable types. The public wrapper classes forward to it
        /// and cache parsed values on first use.
        /// </summary>
        private sealed class UANodeTypeInfo : OpcNodeTypeInfo
        {
            private readonly UAType uaType;
            private OpcNodeTypeInfo baseTypeCache;
            private IEnumerable<IOpcNodeInfo> childrenCache;
            private OpcText[] descriptionsCache;
            private OpcText[] displayNamesCache;
            private OpcReference[] referencesCache;

            public UANodeTypeInfo(UAType nodeType, NodeSetTypeSystem context, OpcNodeId id, OpcName name)
                : base(
                    context,
                    id,
                    name
                )
            {
                uaType = nodeType;
            }

            /// <summary>
            ///   Gets the base type of the current node set.
            /// </summary>
            /// <value>An object that represents the base type of the current node set. </value>
            public override OpcNodeTypeInfo BaseType
            {
                get
                {
                    if (baseTypeCache == null)
                    {
                        var typeSys = (NodeSetTypeSystem)TypeSystem;

                        // The supertype is declared by an inverse HasSubtype reference, written
                        // here in its alias form. The first matching value is the one used.
                        var inherits = EncodingSelector.SelectFirst(
                            OpcNodeSet.GetReferenceValues(uaType, typeSys.GetAllCachedTypes(), false));

                        if (inherits != null)
                        {
                            // A node id string is resolved through the type system first. If that
                            // fails, a placeholder type is created from the id, and if the string
                            // is not a node id at all, it is treated as a qualified name.
                            if (OpcNodeId.TryParse(inherits, out var baseTypeId))
                            {
                                baseTypeCache = typeSys.GetType(baseTypeId);

                                // Types declared outside this node set still get a placeholder, so
                                // the chain of base types does not break.
                                if (baseTypeCache == null)
                                {
                                    baseTypeCache = OpcNodeTypeInfo.CreateFromId(typeSys, baseTypeId);
                                }
                            }
                            else if (OpcName.TryParse(inherits, out var baseTypeName))
                            {
                                baseTypeCache = OpcNodeTypeInfo.CreateFromName(typeSys, baseTypeName);
                            }
                        }
                    }

                    return baseTypeCache;
                }
            }

            /// <summary>
            ///   Gets the category of the current node set.
            /// </summary>
            /// <value>An enumeration that represents the category of the current node set.</value>
            public override OpcNodeCategory Category
            {
                get
                {
                    if (uaType is UAObjectType)
                    {
                        return OpcNodeCategory.ObjectType;
                    }
                    if (uaType is UAVariableType)
                    {
                        return OpcNodeCategory.VariableType;
                    }

                    // Only object and variable types are created by CreateTypeInfo, so this case
                    // is not reached from there.
                    return OpcNodeCategory.Unspecified;
                }
            }

            /// <summary>
            ///   Gets the string representing the additional information on the current node set.
            /// </summary>
            /// <value>
            ///   A string value representing the documentation in human-readable form.
            /// </value>
            public override String Documentation => uaType.Documentation;

            /// <summary>
            ///   Gets a value indicating whether the current node set is abstract.
            /// </summary>
            /// <value>
            ///   <see langword="true" /> if the node set is abstract; otherwise, <see langword="false" />.
            /// </value>
            public override Boolean IsAbstract => uaType.IsAbstract;

            /// <summary>
            ///   Gets the string representing the symbolic name of the current node set
            /// </summary>
            /// <value>
            ///   A string value representing the symbolic name if any; otherwise, <see langword="null" />.
            /// </value>
            public override String SymbolicName
            {
                get
                {
                    var symbolicName = uaType.SymbolicName;

                    // An empty symbolic name is reported as null.
                    if (!String.IsNullOrEmpty(symbolicName))
                    {
                        return symbolicName;
                    }

                    return null;
                }
            }

            /// <summary>
            ///   Gets an object that represents the user write access mask of the current node set.
            /// </summary>
            /// <value>
            ///   The user write access of the node set.
            /// </value>
            public override OpcAttributeWriteAccess UserWriteAccess => (OpcAttributeWriteAccess)uaType.UserWriteMask;

            /// <summary>
            ///   Gets an object that represents the write access mask of the current node set.
            /// </summary>
            /// <value>
            ///   The write access of the node set.
            /// </value>
            public override OpcAttributeWriteAccess WriteAccess => (OpcAttributeWriteAccess)uaType.WriteMask;

            /// <summary>
            ///   Retrieves the children of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of child nodes.</returns>
            public override IEnumerable<IOpcNodeInfo> Children()
            {
                if (childrenCache == null)
                {
                    var context = (NodeSetTypeSystem)TypeSystem;
                    childrenCache = context.CreateChildNodes(this);
                }

                return childrenCache;
            }

            /// <summary>
            ///   Retrieves the descriptions of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of description texts.</returns>
            public override IEnumerable<OpcText> Descriptions()
            {
                if (descriptionsCache == null)
                {
                    var descriptions = uaType.Description;
                    // A missing description array yields an empty result rather than null.
                    descriptionsCache = (descriptions ?? Array.Empty<Opc.Ua.Export.LocalizedText>()).Select(
                        item => new OpcText(item.Value, item.Locale)
                    ).ToArray();
                }

                return descriptionsCache;
            }

            /// <summary>
            ///   Retrieves the display names of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of display names.</returns>
            public override IEnumerable<OpcText> DisplayNames()
            {
                if (displayNamesCache == null)
                {
                    var nodeDisplayNames = uaType.DisplayName;

                    // A missing display name array yields an empty result rather than null.
                    displayNamesCache = (nodeDisplayNames ?? Array.Empty<Opc.Ua.Export.LocalizedText>())
                        .Select(item => new OpcText(item.Value, item.Locale))
                        .ToArray();
                }

                return displayNamesCache;
            }

            /// <summary>
            ///   Retrieves the references of the current node sate.
            /// </summary>
            /// <returns>An enumerable collection of reference nodes.</returns>
            public override IEnumerable<OpcReference> References()
            {
                if (referencesCache == null)
                {
                    var references = uaType.References;

                    // Without references the cache becomes an empty array, so the conversion runs
                    // only once.
                    if (references == null || references.Length == 0)
                    {
                        references = Array.Empty<Opc.Ua.Export.Reference>();
                    }

                    // Target and reference type are parsed as node ids. A reference type written
                    // as an alias, such as "HasSubtype", is resolved through the alias table first.
                    referencesCache = references
                        .Select(item => (reference: item, targetId: OpcNodeId.Parse(item.Value)))
                        .Select(item => (item.reference, item.targetId, direction: item.reference.IsForward ? OpcReferenceDirection.Forward : OpcReferenceDirection.Inverse))
                        .Select(item => (item.reference, item.targetId, item.direction, referenceTypeId: ((NodeSetTypeSystem)TypeSystem).ParseDataTypeId(item.reference.ReferenceType)))
                        .Select(item => new OpcReference(item.targetId, item.direction, item.referenceTypeId))
                        .ToArray();
                }

                return referencesCache;
            }

            /// <summary>
            /// The type id is translated into the namespace indexes of the given context.
            /// </summary>
            internal override OpcNodeId ResolveTypeId(OpcContext context)
            {
                return ((NodeSetTypeSystem)TypeSystem).ImportTypeNodeId(context, TypeId);
            }
        }

        private sealed class NodeSetTypeSystem : OpcNodeTypeSystem
        {
            private readonly OpcNodeSet owner;

            public NodeSetTypeSystem(OpcNodeSet context, OpcNodeTypeSystem parent)
                : base(parent)
            {
                this.owner = context;
            }

            /// <summary>
            /// Returns the alias used for HasSubtype in this file, or its node id text if there is
            /// no alias. That text is what GetReferenceValues compares against.
            /// </summary>
            internal String GetAllCachedTypes()
            {
                return owner.GetAlias(ReferenceTypeIds.HasSubtype);
            }

            internal UInt32[] GetImportArrayDimensions(String arrayDimensions)
            {
                return owner.ImportArrayDimensions(arrayDimensions);
            }

            internal IEnumerable<IOpcNodeInfo> CreateChildNodes(IOpcNodeInfo parent)
            {
                return owner.CreateChildren(parent);
            }

            /// <summary>
            /// An alias is replaced by its node id before parsing. Plain node id text passes
            /// through unchanged.
            /// </summary>
            internal OpcNodeId ParseDataTypeId(String text)
            {
                var nodeId = NodeId.Parse(owner.GetValueForAlias(text));

                return (OpcNodeId)nodeId;
            }

            internal OpcNodeId ImportTypeNodeId(OpcContext context, OpcNodeId nodeId)
            {
                return this.owner.ImportNodeId(context, nodeId);
            }

            /// <summary>
            ///   Creates the type information for the specified type node.
            /// </summary>
            /// <param name="nodeType">The type node to describe.</param>
            /// <returns>An object describing the type if it is an object or variable type; otherwise, <see langword="null" />.</returns>
            protected OpcNodeTypeInfo CreateTypeInfo(UAType nodeType)
            {
                // The node id and browse name of the type are converted directly from their text.
                if (nodeType is UAObjectType uaObjectType)
                {
                    return new ObjectTypeNodeInfo(
                        uaObjectType,
                        this,
                        (OpcNodeId)nodeType.NodeId,
                        (OpcName)nodeType.BrowseName
                    );
                }

                if (nodeType is UAVariableType uaVariableType)
                {
                    return new VariableTypeNodeInfo(
                        uaVariableType,
                        this,
                        (OpcNodeId)nodeType.NodeId,
                        (OpcName)nodeType.BrowseName
                    );
                }

                return null;
            }

            /// <summary>
            ///   Retrieves the type nodes declared in the current node type system.
            /// </summary>
            /// <returns>An enumerable collection of node types.</returns>
            protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> processedTypes)
            {
                // Only object and variable types are yielded. Data, reference and other type nodes
                // are skipped. The processed types argument is not consulted, so every call yields
                // new type objects.
                foreach (var item in owner.GetItems())
                {
                    var nodeType = item is UAType type ? CreateTypeInfo(type) : null;

                    if (nodeType != null)
                    {
                        yield return nodeType;
                    }
                }
            }
        }

        private sealed class ObjectNodeInfo : NodeInfoBase
        {
            public ObjectNodeInfo(OpcNodeSet context, UAObject descriptor, IOpcNodeInfo parent)
                : base(context, descriptor, parent)
            {
            }

            public sealed override OpcNodeCategory Category => OpcNodeCategory.Object;
        }

        /// <summary>
        /// An object type that forwards everything except its constructor data to a shared
        /// UANodeTypeInfo.
        /// </summary>
        private sealed class ObjectTypeNodeInfo : OpcObjectTypeInfo
        {
            private readonly UAObjectType _objectType;
            private readonly UANodeTypeInfo commonNodeType;

            public ObjectTypeNodeInfo(
                UAObjectType objectType,
                NodeSetTypeSystem context,
                OpcNodeId id,
                OpcName name)
                : base(
                    context,
                    id,
                    name
                )
            {
                _objectType = objectType;
                // The helper is built from the same id and name as this wrapper, so both report
                // the same identity.
                commonNodeType = new UANodeTypeInfo(objectType, context, id, name);
            }

            /// <summary>
            ///   Gets the base type of the current node set.
            /// </summary>
            /// <value>An object that represents the base type of the current node set. </value>
            public override OpcNodeTypeInfo BaseType => commonNodeType.BaseType;

            /// <summary>
            ///   Gets the string representing the additional information on the current node set.
            /// </summary>
            /// <value>
            ///   A string value representing the documentation in human-readable form.
            /// </value>
            public override String Documentation => commonNodeType.Documentation;

            /// <summary>
            ///   Gets a value indicating whether the current node set is abstract.
            /// </summary>
            /// <value>
            ///   <see langword="true" /> if the node set is abstract; otherwise, <see langword="false" />.
            /// </value>
            public override Boolean IsAbstract => commonNodeType.IsAbstract;

            /// <summary>
            ///   Gets the string representing the symbolic name of the current node set.
            /// </summary>
            /// <value>
            ///   A string value representing the symbolic name; otherwise, <see langword="null" />.
            /// </value>
            public override String SymbolicName => commonNodeType.SymbolicName;

            /// <summary>
            ///   Gets an object representing the user write access mask of the current node set.
            /// </summary>
            /// <value>
            ///   An object representing the user write access mask of the node set.
            /// </value>
            public override OpcAttributeWriteAccess UserWriteAccess => commonNodeType.UserWriteAccess;

            /// <summary>
            ///   Gets an object representing the write access mask of the current node set.
            /// </summary>
            /// <value>
            ///   An object representing the write access mask of the node set.
            /// </value>
            public override OpcAttributeWriteAccess WriteAccess => commonNodeType.WriteAccess;

            /// <summary>
            ///   Retrieves the children of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of child nodes.</returns>
            public override IEnumerable<IOpcNodeInfo> Children()
                => commonNodeType.Children();

            /// <summary>
            ///   Retrieves the descriptions of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of description texts.</returns>
            public override IEnumerable<OpcText> Descriptions()
                => commonNodeType.Descriptions();

            /// <summary>
            ///   Retrieves the display names of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of display names.</returns>
            public override IEnumerable<OpcText> DisplayNames()
                => commonNodeType.DisplayNames();

            /// <summary>
            ///   Retrieves the references of the current node sate.
            /// </summary>
            /// <returns>An enumerable collection of reference nodes.</returns>
            public override IEnumerable<OpcReference> References()
                => commonNodeType.References();

            internal override OpcNodeId ResolveTypeId(OpcContext context)
                => commonNodeType.ResolveTypeId(context);
        }

        /// <summary>
        ///   Represents a variable entity described in a node set node set.
        /// </summary>
        private sealed class VariableNodeInfo : NodeInfoBase
        {
            public VariableNodeInfo(OpcNodeSet context, UAVariable descriptor, IOpcNodeInfo parent)
                : base(context, descriptor, parent)
            {
            }

            public sealed override OpcNodeCategory Category => OpcNodeCategory.Variable;

            /// <summary>
            ///   Gets the value for the specified attribute.
            /// </summary>
            /// <param name="attribute">The attribute to retrieve.</param>
            /// <returns>The formatted data of the attribute.</returns>
            public override Object AttributeValue(OpcAttribute attribute)
            {
                if (attribute == OpcAttribute.Value)
                {
                    // The Value element from the file is decoded with an empty context, so
                    // namespace indexes inside the value are not translated. A node without a
                    // Value element yields null.
                    var node = ContainerExtensions.GetContentAs<UAVariable>(this);
                    var valueElement = node.Value;
                    if (valueElement == null)
                    {
                        return null;
                    }
                    var context = ContainerExtensions.GetContent<ISystemContext>((IOpcContainer<ISystemContext>)OpcContext.Empty);
                    var encodingContext = new ServiceMessageContext
                    {
                        NamespaceUris = context.NamespaceUris,
                        ServerUris = context.ServerUris,
                        Factory = context.EncodeableFactory
                    };

                    Object value = null;

                    using (var decoder = new XmlDecoder(valueElement, encodingContext))
                    {
                        value = decoder.ReadVariantContents(out _);
                    }

                    // The decoded variant is unwrapped into a plain object.
                    return value.From<Object>();
                }

                return base.AttributeValue(attribute);
            }
        }

        /// <summary>
        /// A variable type that forwards the shared data to the helper and adds array dimensions,
        /// data type, value rank and value.
        /// </summary>
        private sealed class VariableTypeNodeInfo : OpcVariableTypeInfo
        {
            private readonly UAVariableType uaVariableType;
            private readonly UANodeTypeInfo typeInfoHelper;

            private UInt32[] arrayDimensionsCache;
            private OpcNodeId dataTypeIdCache;

            public VariableTypeNodeInfo(UAVariableType variableType,
                NodeSetTypeSystem context,
                OpcNodeId id,
                OpcName name)
                : base(
                    context,
                    id,
                    name
                )
            {
                uaVariableType = variableType;
                typeInfoHelper = new UANodeTypeInfo(variableType, context, id, name);
            }

            /// <summary>
            ///   Gets the array dimensions of the current node set.
            /// </summary>
            /// <value>
            ///   An enumerable collection of integers representing the respective dimensions.
            /// </value>
            public override UInt32[] ArrayDimensions
            {
                get
                {
                    if (arrayDimensionsCache == null)
                    {
                        var context = (NodeSetTypeSystem)TypeSystem;
                        // This is parsed once from the text in the file.
                        arrayDimensionsCache = context.GetImportArrayDimensions(uaVariableType.ArrayDimensions);
                    }

                    return arrayDimensionsCache;
                }
            }

            /// <summary>
            ///   Gets the base type of the current node set.
            /// </summary>
            /// <value>
            ///   An object that represents the base type of the current node set.
            /// </value>
            public override OpcNodeTypeInfo BaseType => typeInfoHelper.BaseType;

            /// <summary>
            ///   Gets the identifier of the data type contained in the current node set.
            /// </summary>
            /// <value>
            ///   The identifier of the data type contained in the current node set.
            /// </value>
            public override OpcNodeId DataTypeId
            {
                get
                {
                    if (dataTypeIdCache == null)
                    {
                        var context = (NodeSetTypeSystem)TypeSystem;
                        // An alias such as "Double" is resolved to its node id before parsing, and
                        // the result is cached.
                        dataTypeIdCache = context.ParseDataTypeId(uaVariableType.DataType);
                    }

                    return dataTypeIdCache;
                }
            }

            /// <summary>
            ///   Gets the string representing the additional information on the current node set.
            /// </summary>
            /// <value>
            ///   A string value representing the documentation in human-readable form.
            /// </value>
            public override String Documentation => typeInfoHelper.Documentation;

            /// <summary>
            ///   Gets a value indicating whether the current node set is abstract.
            /// </summary>
            /// <value>
            ///   <see langword="true" /> if the node set is abstract; otherwise, <see langword="false" />.
            /// </value>
            public override Boolean IsAbstract => typeInfoHelper.IsAbstract;

            /// <summary>
            ///   Gets the string representing the symbolic name of the current node set.
            /// </summary>
            /// <value>
            ///   A string value representing the symbolic name; otherwise, <see langword="null" />.
            /// </value>
            public override String SymbolicName => typeInfoHelper.SymbolicName;

            /// <summary>
            ///   Gets an object that represents the user write access mask of the current node set.
            /// </summary>
            /// <value>
            ///   An object that represents the user write access mask of the node set.
            /// </value>
            public override OpcAttributeWriteAccess UserWriteAccess => typeInfoHelper.UserWriteAccess;

            /// <summary>
            ///   Gets the value rank of the current node set.
            /// </summary>
            /// <value>
            ///   An integer representing the value rank.
            /// </value>
            public override Int32 ValueRank => uaVariableType.ValueRank;

            /// <summary>
            ///   Gets an object that represents the write access mask of the current node set.
            /// </summary>
            /// <value>
            ///   An object that represents the write access mask of the node set.
            /// </value>
            public override OpcAttributeWriteAccess WriteAccess => typeInfoHelper.WriteAccess;

            /// <summary>
            ///   Gets the value for the specified attribute.
            /// </summary>
            /// <param name="attribute">The attribute to retrieve.</param>
            /// <returns>The formatted data of the attribute.</returns>
            public override Object AttributeValue(OpcAttribute attribute)
            {
                if (attribute == OpcAttribute.Value)
                {
                    // This decodes the default value of the type with the same empty context as
                    // variable nodes.
                    var valueElement = uaVariableType.Value;
                    if (valueElement == null)
                    {
                        return null;
                    }
                    var context = ContainerExtensions.GetContent<ISystemContext>((IOpcContainer<ISystemContext>)OpcContext.Empty);
                    var encodingContext = new ServiceMessageContext
                    {
                        NamespaceUris = context.NamespaceUris,
                        ServerUris = context.ServerUris,
                        Factory = context.EncodeableFactory
                    };

                    Object value = null;

                    using (var decoder = new XmlDecoder(valueElement, encodingContext))
                    {
                        value = decoder.ReadVariantContents(out _);
                    }

                    return value.From<Object>();
                }

                return base.AttributeValue(attribute);
            }

            /// <summary>
            ///   Retrieves the children of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of child nodes.</returns>
            public override IEnumerable<IOpcNodeInfo> Children()
                => typeInfoHelper.Children();

            /// <summary>
            ///   Retrieves the descriptions of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of description texts.</returns>
            public override IEnumerable<OpcText> Descriptions()
                => typeInfoHelper.Descriptions();

            /// <summary>
            ///   Retrieves the display names of the current node set.
            /// </summary>
            /// <returns>An enumerable collection of display names.</returns>
            public override IEnumerable<OpcText> DisplayNames()
                => typeInfoHelper.DisplayNames();

            /// <summary>
            ///   Retrieves the references of the current node sate.
            /// </summary>
            /// <returns>An enumerable collection of reference nodes.</returns>
            public override IEnumerable<OpcReference> References()
                => typeInfoHelper.References();

            internal override OpcNodeId ResolveTypeId(OpcContext context)
                => typeInfoHelper.ResolveTypeId(context);
        }

        #endregion
    }
}
