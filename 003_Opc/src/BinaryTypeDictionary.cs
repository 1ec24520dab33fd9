/*
 * Wraps an OPC UA binary schema TypeDictionary as an OpcDataTypeDictionary, taking its namespace,
 * byte order, documentation and XML namespace from that content. Static helpers read such a
 * dictionary from an XML stream, with DTDs prohibited and no resolver, and write it back as UTF-8
 * bytes; the write step first calls PrepareForSerialize so subclasses can fill the content. A
 * shared empty instance covers the no-content case. ToBinaryDictionary turns any other dictionary
 * type into a ResolvedBinaryTypeDictionary, which builds its content from the source dictionary's
 * types and a resolved namespace. Type infos map description names to well-known OPC UA node ids
 * by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Opc.Ua;
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal partial class BinaryTypeDictionary : Opc.DaldaNix.OpcDataTypeDictionary, Opc.DaldaNix.IOpcContainer<TypeDictionary>, Opc.DaldaNix.IOpcContainer
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static volatile BinaryTypeDictionary empty;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TypeDictionary content;

    public BinaryTypeDictionary(TypeDictionary typeDictionary, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
        : this(typeDictionary, typeSystem, nodeId, name, GetNamespace(typeDictionary))
    {
    }

    public BinaryTypeDictionary(TypeDictionary typeDictionary, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace ns)
        : base(typeSystem, nodeId, name, ns ?? GetNamespace(typeDictionary))
    {
        Guard.ThrowIfNullDeep(typeDictionary, "content", false);
        content = typeDictionary;
    }

    public static BinaryTypeDictionary GetIntType()
    {
        if (empty == null)
        {
            empty = new EmptyBinaryTypeDictionary(OpcDataTypeSystem.Empty);
        }
        return empty;
    }

    /// <summary>
    ///     Gets the default byte order for the specified the dictionary, or <c>null</c> when no byte order is specified.
    /// </summary>
    /// <value>The default byte order for the dictionary or <c>null</c>.</value>
    public override OpcByteOrder? ByteOrder
    {
        get
        {
            // A byte order written in the schema wins; otherwise the base class decides.
            if (content.DefaultByteOrderSpecified)
            {
                return new OpcByteOrder?((OpcByteOrder)content.DefaultByteOrder);
            }
            return base.ByteOrder;
        }
    }

    TypeDictionary Opc.DaldaNix.IOpcContainer<Opc.Ua.Schema.Binary.TypeDictionary>.Content => content;

    object Opc.DaldaNix.IOpcContainer.Content => content;

    public override string Documentation => DocumentationExtensions.GetDocumentationText(content.Documentation);

    public override string XmlNamespace => content.TargetNamespace;

    public static TypeDictionary LoadTypeDictionary(Stream typeDictionaryStream)
    {
        return LoadTypeDictionary(OpcContext.Empty, typeDictionaryStream);
    }

    public static TypeDictionary LoadTypeDictionary(OpcContext context, Stream typeDictionaryStream)
    {
        TypeDictionary result = null;
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(TypeDictionary), Type.EmptyTypes);
        using (XmlReader xmlReader = CreateXmlReader(typeDictionaryStream))
        {
            // The BadNoData exceptions thrown inside this try are caught by the handler below as
            // well. Callers therefore always see BadDataEncodingInvalid, with the original
            // exception as the inner one.
            try
            {
                object obj = xmlSerializer.Deserialize(xmlReader);
                if (obj == null)
                {
                    throw new OpcException(context, OpcStatusCode.BadNoData, "Could not load type dictionary from stream.");
                }
                result = obj as TypeDictionary;
                if (result == null)
                {
                    throw new OpcException(context, OpcStatusCode.BadNoData, "Could not load type dictionary from stream. Expected 'UaContent' deserialized '" + TypeHierarchy.ccw(obj.GetType()) + "'.");
                }
                return result;
            }
            catch (Exception innerException)
            {
                throw new OpcException(context, OpcStatusCode.BadDataEncodingInvalid, "Failed to deserialize type dicitionary from stream.", innerException);
            }
        }
    }

    public static BinaryTypeDictionary ToBinaryDictionary(OpcContext context, OpcDataTypeDictionary typeDictionary)
    {
        // An existing binary dictionary is returned as is; any other kind is wrapped in a new
        // resolved instance on each call.
        if (typeDictionary is BinaryTypeDictionary result)
        {
            return result;
        }
        return ResolvedBinaryTypeDictionary.ToBinaryDictionary(context, typeDictionary);
    }

    private static XmlReader CreateXmlReader(Stream stream)
    {
        // The StreamReader picks the encoding from a byte order mark, DTDs make reading fail, and
        // with no resolver no external resources are fetched.
        return new XmlTextReader(new StreamReader(stream, detectEncodingFromByteOrderMarks: true)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
    }

    private static OpcNamespace GetNamespace(TypeDictionary typeDictionary)
    {
        // Both a missing dictionary and an empty target namespace map to the default namespace.
        if (typeDictionary == null)
        {
            return OpcNamespace.Default;
        }
        string targetNamespace = typeDictionary.TargetNamespace;
        if (string.IsNullOrEmpty(targetNamespace))
        {
            return OpcNamespace.Default;
        }
        return OpcNamespace.Get(targetNamespace);
    }

    public byte[] Serialize(OpcContext context)
    {
        // This runs before the conversion so that a subclass can rebuild content.Items first.
        PrepareForSerialize();
        try
        {
            XDocument xDocument = content.ToXDocument();
            return Encoding.UTF8.GetBytes(xDocument.ToString());
        }
        catch (Exception innerException)
        {
            throw new OpcException(context, OpcStatusCode.Bad, "Failed to serialize type dicitionary.", innerException);
        }
    }

    protected virtual OpcDataTypeInfo CreateDataTypeInfo(TypeDescription description)
    {
        // A description is tied to a standard node only when its name matches a NodeId field in
        // DataTypeIds and a string field in BrowseNames. Both values then become the node id and
        // the name.
        FieldInfo field = typeof(Opc.Ua.DataTypeIds).GetField(description.Name);
        if ((object)field != null && field.FieldType == typeof(NodeId) && field.GetValue(null) is NodeId nodeId)
        {
            FieldInfo field2 = typeof(Opc.Ua.BrowseNames).GetField(description.Name);
            if ((object)field2 != null && field2.FieldType == typeof(string))
            {
                string value = field2.GetValue(null) as string;
                if (value != null)
                {
                    return new BinaryTypeInfo(description, this, (OpcNodeId)nodeId, (OpcName)value);
                }
            }
        }
        // Variant has no entry of its own, so it is mapped to BaseDataType. Every other unmatched
        // name gets a null node id.
        if (description.Name == "Variant")
        {
            return new BinaryTypeInfo(description, this, (OpcNodeId)Opc.Ua.DataTypeIds.BaseDataType, (OpcName)description.Name);
        }
        return new BinaryTypeInfo(description, this, OpcNodeId.Null, (OpcName)description.Name);
    }

    protected override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> typeInfos)
    {
        return new BinaryTypeInfoSequence(-2) { d = this, f = typeInfos };
    }

    protected virtual void PrepareForSerialize()
    {
    }

    /// <summary>
    /// Returns the base class's type sequence, skipping this class's RetrieveTypesCore override.
    /// </summary>
    [DebuggerHidden]
    private IEnumerable<OpcDataTypeInfo> a(IDictionary<XmlQualifiedName, OpcDataTypeInfo> typeInfos)
    {
        return base.RetrieveTypesCore(typeInfos);
    }

    private sealed class EmptyBinaryTypeDictionary : BinaryTypeDictionary
    {
        public EmptyBinaryTypeDictionary(OpcDataTypeSystem typeSystem)
            : base(new TypeDictionary(), typeSystem, OpcNodeId.Null, OpcName.Null)
        {
        }

        public EmptyBinaryTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
            : base(new TypeDictionary(), typeSystem, nodeId, name)
        {
        }

        /// <summary>
        /// Marks the shared content-less instance, whose TypeDictionary is freshly constructed and
        /// carries no types.
        /// </summary>
        public override bool IsEmpty => true;
    }

    private sealed class ResolvedBinaryTypeDictionary : BinaryTypeDictionary
    {
        private readonly OpcDataTypeDictionary sourceDictionary;

        /// <summary>
        /// The order matters: sourceDictionary is set before PrepareForSerialize runs, and the
        /// virtual call reaches the override below, which reads the source types. The content is
        /// written little-endian, with no imports and the resolved namespace as target.
        /// </summary>
        private ResolvedBinaryTypeDictionary(OpcNamespace ns, OpcDataTypeDictionary typeDictionary)
            : base(new TypeDictionary(), typeDictionary.TypeSystem, typeDictionary.NodeId, typeDictionary.Name, ns)
        {
            sourceDictionary = typeDictionary;
            content.DefaultByteOrder = Opc.Ua.Schema.Binary.ByteOrder.LittleEndian;
            content.DefaultByteOrderSpecified = true;
            content.Import = Array.Empty<ImportDirective>();
            content.TargetNamespace = ns.Value;
            content.Documentation = (Opc.Ua.Schema.Binary.Documentation)typeDictionary.Documentation;
            ((BinaryTypeDictionary)this).PrepareForSerialize();
        }

        public OpcDataTypeDictionary GetIntType()
        {
            return sourceDictionary;
        }

        public static ResolvedBinaryTypeDictionary ToBinaryDictionary(OpcContext context, OpcDataTypeDictionary typeDictionary)
        {
            OpcNamespace opcNamespace = typeDictionary.Namespace;
            if (!opcNamespace.IsResolved)
            {
                // The context must implement IOpcNamespaceResolver or the cast throws. If
                // resolving returns null, the unresolved namespace is kept.
                opcNamespace = ((Opc.DaldaNix.IOpcNamespaceResolver)context).Identity().Resolve(opcNamespace) ?? opcNamespace;
            }
            return new ResolvedBinaryTypeDictionary(opcNamespace, typeDictionary);
        }

        protected override void PrepareForSerialize()
        {
            // Items are rebuilt from the source dictionary on every call, so a later Serialize
            // picks up the source's current types. Only types passing the filter are kept, and the
            // TypeDescription in each pair's UaType() is stored.
            content.Items = (from i in GetIntType().GetTypes()
                             where i.ff6r9dd5j58e5nppp3y9quthq2kcd5bqhPXta()
                             select new TypePair<OpcDataTypeInfo, BinaryTypeInfo>(i, BinaryTypeInfo.a(this, i)) into t
                             select ContainerExtensions.GetContent<TypeDescription>((IOpcContainer<TypeDescription>)t.UaType())).ToArray();
        }
    }
}
