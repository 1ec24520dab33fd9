// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Opc.Ua.Export
{
    /// <summary>Turns node states into the nodes of a node set.</summary>
    public partial class UANodeSet
    {
        private readonly HashSet<string> m_exported = new HashSet<string>();

        #region Identifiers
        /// <summary>Adds an alias for a node id.</summary>
        public void AddAlias(ISystemContext context, string alias, NodeId nodeId)
        {
            var aliases = (Aliases ?? new NodeIdAlias[0]).Where(a => a.Alias != alias).ToList();
            aliases.Add(new NodeIdAlias { Alias = alias, Value = ExportNodeId(nodeId, context.NamespaceUris) });
            Aliases = aliases.ToArray();
        }

        /// <summary>Drops the aliases no node uses.</summary>
        public void OptimizeAliases()
        {
            if (Aliases == null) return;
            var used = new HashSet<string>();
            foreach (var node in Items ?? new UANode[0])
            {
                foreach (var reference in node.References ?? new Reference[0]) used.Add(reference.ReferenceType);
                if (node is UAVariable variable) used.Add(variable.DataType);
                if (node is UAVariableType variableType) used.Add(variableType.DataType);
            }
            Aliases = Aliases.Where(a => used.Contains(a.Alias)).ToArray();
        }

        private ushort ExportNamespaceIndex(ushort index, NamespaceTable namespaceUris)
        {
            if (index == 0 || namespaceUris == null) return index;
            string uri = namespaceUris.GetString(index);
            if (uri == null) return index;
            var uris = (NamespaceUris ?? new string[0]).ToList();
            int position = uris.IndexOf(uri);
            if (position < 0)
            {
                uris.Add(uri);
                NamespaceUris = uris.ToArray();
                position = uris.Count - 1;
            }
            return (ushort)(position + 1);
        }

        private string ExportNodeId(NodeId nodeId, NamespaceTable namespaceUris)
        {
            if (NodeId.IsNull(nodeId)) return null;
            return new NodeId(nodeId.Identifier, ExportNamespaceIndex(nodeId.NamespaceIndex, namespaceUris)).ToString();
        }

        private string ExportNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceUris)
        {
            if (NodeId.IsNull(nodeId)) return null;
            var local = nodeId.NamespaceUri != null ? new NodeId(nodeId.Identifier, namespaceUris.GetIndexOrAppend(nodeId.NamespaceUri)) : nodeId.InnerNodeId;
            return ExportNodeId(local, namespaceUris);
        }

        /// <summary>The alias of a node id when there is one, else the node id.</summary>
        private string ExportAlias(NodeId nodeId, NamespaceTable namespaceUris)
        {
            string text = ExportNodeId(nodeId, namespaceUris);
            return Aliases?.FirstOrDefault(a => a.Value == text)?.Alias ?? text;
        }

        private string ExportQualifiedName(QualifiedName name, NamespaceTable namespaceUris)
        {
            if (QualifiedName.IsNull(name)) return null;
            return new QualifiedName(name.Name, ExportNamespaceIndex(name.NamespaceIndex, namespaceUris)).ToString();
        }

        private static LocalizedText[] ExportText(Opc.Ua.LocalizedText text)
        {
            if (Opc.Ua.LocalizedText.IsNullOrEmpty(text)) return null;
            return new[] { new LocalizedText { Locale = text.Locale ?? "", Value = text.Text } };
        }
        #endregion

        #region Nodes
        /// <summary>Adds the node and its children to the node set, each once.</summary>
        public void Export(ISystemContext context, NodeState node, UANodeSetExportOptions options, int? maximumByteStringLineLength)
        {
            var ns = context.NamespaceUris;
            string nodeId = ExportNodeId(node.NodeId, ns);
            if (nodeId == null || !m_exported.Add(nodeId)) return;
            bool omitDefaults = (options & UANodeSetExportOptions.OmitDefaultValues) != 0;
            UANode exported;
            switch (node)
            {
                case BaseObjectState o:
                    exported = new UAObject { EventNotifier = o.EventNotifier };
                    break;
                case BaseVariableState v:
                    exported = new UAVariable
                    {
                        DataType = ExportAlias(v.DataType, ns) ?? "i=24",
                        ValueRank = v.ValueRank,
                        ArrayDimensions = v.ArrayDimensions == null ? "" : string.Join(",", v.ArrayDimensions),
                        AccessLevel = v.AccessLevel,
                        UserAccessLevel = v.UserAccessLevel,
                        MinimumSamplingInterval = v.MinimumSamplingInterval,
                        Historizing = v.Historizing,
                        Value = v.Value == null && omitDefaults ? null : ExportValue(v.Value, ns, maximumByteStringLineLength)
                    };
                    break;
                case MethodState m:
                    exported = new UAMethod { Executable = m.Executable, UserExecutable = m.UserExecutable, MethodDeclarationId = ExportNodeId(m.MethodDeclarationId, ns) };
                    break;
                case BaseObjectTypeState _:
                    exported = new UAObjectType();
                    break;
                case BaseVariableTypeState vt:
                    exported = new UAVariableType
                    {
                        DataType = ExportAlias(vt.DataType, ns) ?? "i=24",
                        ValueRank = vt.ValueRank,
                        ArrayDimensions = vt.ArrayDimensions == null ? "" : string.Join(",", vt.ArrayDimensions),
                        Value = ExportValue(vt.Value, ns, maximumByteStringLineLength)
                    };
                    break;
                case DataTypeState dt:
                    exported = new UADataType { Definition = ExportDefinition(dt.Definition, ns) };
                    break;
                case ReferenceTypeState rt:
                    exported = new UAReferenceType { Symmetric = rt.Symmetric, InverseName = ExportText(rt.InverseName) };
                    break;
                default:
                    return;
            }
            if (exported is UAType type) type.IsAbstract = ((BaseTypeState)node).IsAbstract;
            var parent = (node as BaseInstanceState)?.Parent;
            if (exported is UAInstance instance && parent != null && (options & UANodeSetExportOptions.OmitParentNodeId) == 0)
            {
                instance.ParentNodeId = ExportNodeId(parent.NodeId, ns);
            }
            exported.NodeId = nodeId;
            exported.BrowseName = ExportQualifiedName(node.BrowseName, ns);
            exported.DisplayName = ExportText(node.DisplayName);
            if ((options & UANodeSetExportOptions.OmitDescription) == 0) exported.Description = ExportText(node.Description);
            if ((options & UANodeSetExportOptions.OmitSymbolicName) == 0 && node.SymbolicName != node.BrowseName?.Name) exported.SymbolicName = node.SymbolicName;
            exported.WriteMask = (uint)node.WriteMask;
            exported.UserWriteMask = (uint)node.UserWriteMask;

            var references = new List<IReference>();
            node.GetReferences(context, references);
            var exportedReferences = new List<Reference>();
            foreach (var reference in references)
            {
                var referenceTypeId = reference.ReferenceTypeId;
                if (reference.IsInverse && parent != null && reference.TargetId == parent.NodeId && (options & UANodeSetExportOptions.OmitParentReference) != 0) continue;
                if (referenceTypeId == ReferenceTypeIds.HasDescription && (options & UANodeSetExportOptions.OmitHasDescription) != 0) continue;
                if (referenceTypeId == ReferenceTypeIds.HasEncoding && (options & UANodeSetExportOptions.OmitHasEncoding) != 0) continue;
                if (referenceTypeId == ReferenceTypeIds.HasSubtype && (options & UANodeSetExportOptions.OmitHasSubtype) != 0) continue;
                var item = new Reference { ReferenceType = ExportAlias(referenceTypeId, ns), IsForward = !reference.IsInverse, Value = ExportNodeId(reference.TargetId, ns) };
                if (!exportedReferences.Any(r => r.ReferenceType == item.ReferenceType && r.IsForward == item.IsForward && r.Value == item.Value)) exportedReferences.Add(item);
            }
            exported.References = exportedReferences.ToArray();
            Items = (Items ?? new UANode[0]).Concat(new[] { exported }).ToArray();

            var children = new List<BaseInstanceState>();
            node.GetChildren(context, children);
            foreach (var child in children)
            {
                Export(context, child, options, maximumByteStringLineLength);
            }
        }

        private DataTypeDefinition ExportDefinition(UADataTypeDefinition definition, NamespaceTable namespaceUris)
        {
            if (definition == null) return null;
            return new DataTypeDefinition
            {
                Name = ExportQualifiedName(definition.Name, namespaceUris),
                SymbolicName = definition.SymbolicName,
                Field = definition.Fields.Select(f => new DataTypeField
                {
                    Name = f.Name,
                    SymbolicName = f.SymbolicName,
                    Description = ExportText(f.Description),
                    DataType = ExportAlias(f.DataType, namespaceUris) ?? "i=24",
                    ValueRank = f.ValueRank,
                    Value = f.Value
                }).ToArray()
            };
        }
        #endregion

        #region Values
        /// <summary>Writes a value in the XML encoding of OPC UA Part 6 (5.3); null gives null.</summary>
        private static XmlElement ExportValue(object value, NamespaceTable namespaceUris, int? maximumByteStringLineLength)
        {
            if (value == null) return null;
            var document = new XmlDocument();
            var writer = new XmlValueWriter(document, maximumByteStringLineLength);
            var parent = document.CreateElement("Value", UANodeSet.Ns);
            writer.WriteValue(parent, null, value is Variant variant ? variant.Value : value);
            return parent.FirstChild as XmlElement;
        }

        /// <summary>Writes values and encodeable structures as OPC UA XML elements.</summary>
        private sealed class XmlValueWriter : IEncoder
        {
            private const string Types = ServicesCodec.Xsd;
            private readonly XmlDocument m_document;
            private readonly int? m_lineLength;
            private XmlElement m_current;

            public XmlValueWriter(XmlDocument document, int? lineLength)
            {
                m_document = document;
                m_lineLength = lineLength;
            }

            /// <summary>Adds the value to the parent, in an element named by the field or by its type.</summary>
            public void WriteValue(XmlElement parent, string fieldName, object value)
            {
                if (value is Variant variant) value = variant.Value;
                if (value == null) return;
                var typeInfo = TypeInfo.Construct(value);
                var type = typeInfo.BuiltInType;
                if (typeInfo.ValueRank >= 0 && value is Array array && !(value is byte[]))
                {
                    var list = Add(parent, fieldName ?? "ListOf" + type);
                    foreach (var item in array) WriteScalar(list, type == BuiltInType.Variant ? "Variant" : type.ToString(), type, item);
                    return;
                }
                WriteScalar(parent, fieldName ?? type.ToString(), type, value);
            }

            private XmlElement Add(XmlElement parent, string name, string text = null)
            {
                var element = m_document.CreateElement(name, Types);
                if (text != null) element.InnerText = text;
                parent.AppendChild(element);
                return element;
            }

            private void WriteScalar(XmlElement parent, string name, BuiltInType type, object value)
            {
                switch (value)
                {
                    case null: Add(parent, name); return;
                    case bool b: Add(parent, name, b ? "true" : "false"); return;
                    case float f: Add(parent, name, XmlConvert.ToString(f)); return;
                    case double d: Add(parent, name, XmlConvert.ToString(d)); return;
                    case DateTime t: Add(parent, name, XmlConvert.ToString(t, XmlDateTimeSerializationMode.Utc)); return;
                    case string s: Add(parent, name, s); return;
                    case Guid g: Add(Add(parent, name), "String", g.ToString()); return;
                    case Uuid u: Add(Add(parent, name), "String", u.ToString()); return;
                    case byte[] bytes: Add(parent, name, Base64(bytes)); return;
                    case XmlElement xml: Add(parent, name).AppendChild(m_document.ImportNode(xml, true)); return;
                    case NodeId id: Add(Add(parent, name), "Identifier", id.ToString()); return;
                    case ExpandedNodeId eid: Add(Add(parent, name), "Identifier", eid.ToString()); return;
                    case StatusCode code: Add(Add(parent, name), "Code", code.Code.ToString(CultureInfo.InvariantCulture)); return;
                    case QualifiedName qn:
                        var qualified = Add(parent, name);
                        Add(qualified, "NamespaceIndex", qn.NamespaceIndex.ToString(CultureInfo.InvariantCulture));
                        Add(qualified, "Name", qn.Name);
                        return;
                    case Opc.Ua.LocalizedText lt:
                        var localized = Add(parent, name);
                        if (lt.Locale != null) Add(localized, "Locale", lt.Locale);
                        Add(localized, "Text", lt.Text);
                        return;
                    case Variant v:
                        var wrapper = Add(parent, name);
                        WriteValue(Add(wrapper, "Value"), null, v.Value);
                        return;
                    case ExtensionObject eo:
                        WriteExtensionObject(parent, name, eo.TypeId, eo.Body);
                        return;
                    case IEncodeable encodeable:
                        WriteExtensionObject(parent, name, encodeable.XmlEncodingId, encodeable);
                        return;
                    case Enum e: Add(parent, name, Convert.ToInt32(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return;
                    case IFormattable number: Add(parent, name, number.ToString(null, CultureInfo.InvariantCulture)); return;
                    default: Add(parent, name, value.ToString()); return;
                }
            }

            private void WriteExtensionObject(XmlElement parent, string name, ExpandedNodeId typeId, object body)
            {
                var element = Add(parent, name);
                if (body is IEncodeable encodeable) typeId = encodeable.XmlEncodingId;
                Add(Add(element, "TypeId"), "Identifier", typeId?.ToString());
                var container = Add(element, "Body");
                if (body is XmlElement xml) container.AppendChild(m_document.ImportNode(xml, true));
                else if (body is byte[] bytes) Add(container, "ByteString", Base64(bytes));
                else if (body is IEncodeable structure)
                {
                    var previous = m_current;
                    m_current = Add(container, structure.GetType().Name);
                    structure.Encode(this);
                    m_current = previous;
                }
            }

            private string Base64(byte[] bytes)
            {
                string text = Convert.ToBase64String(bytes);
                if (m_lineLength == null || m_lineLength <= 0) return text;
                int length = m_lineLength.Value;
                return string.Join("\n", Enumerable.Range(0, (text.Length + length - 1) / length).Select(i => text.Substring(i * length, Math.Min(length, text.Length - i * length))));
            }

            private void Field(string fieldName, object value) => WriteValue(m_current, fieldName, value);

            private void FieldList<T>(string fieldName, IList<T> values)
            {
                var list = Add(m_current, fieldName);
                if (values == null) return;
                var type = TypeInfo.Construct(typeof(T)).BuiltInType;
                foreach (var item in values) WriteScalar(list, type == BuiltInType.Null ? typeof(T).Name : type.ToString(), type, item);
            }

            /// <summary>
            /// In this stub the context is always the global message context, whereas the stack's
            /// XmlEncoder uses the message context it was built with.
            /// </summary>
            public EncodingType EncodingType => EncodingType.Xml;
            public ServiceMessageContext Context => ServiceMessageContext.GlobalContext;
            /// <summary>
            /// In this stub namespace pushes and pops are ignored, so every element is named in the
            /// types namespace; the stack's XmlEncoder names the following elements in the pushed
            /// namespace until the matching pop.
            /// </summary>
            public void PushNamespace(string namespaceUri) { }
            public void PopNamespace() { }
            public void WriteBoolean(string fieldName, bool value) => Field(fieldName, value);
            public void WriteSByte(string fieldName, sbyte value) => Field(fieldName, value);
            public void WriteByte(string fieldName, byte value) => Field(fieldName, value);
            public void WriteInt16(string fieldName, short value) => Field(fieldName, value);
            public void WriteUInt16(string fieldName, ushort value) => Field(fieldName, value);
            public void WriteInt32(string fieldName, int value) => Field(fieldName, value);
            public void WriteUInt32(string fieldName, uint value) => Field(fieldName, value);
            public void WriteInt64(string fieldName, long value) => Field(fieldName, value);
            public void WriteUInt64(string fieldName, ulong value) => Field(fieldName, value);
            public void WriteFloat(string fieldName, float value) => Field(fieldName, value);
            public void WriteDouble(string fieldName, double value) => Field(fieldName, value);
            public void WriteString(string fieldName, string value) => Field(fieldName, value);
            public void WriteDateTime(string fieldName, DateTime value) => Field(fieldName, value);
            public void WriteGuid(string fieldName, Uuid value) => Field(fieldName, value);
            public void WriteGuid(string fieldName, Guid value) => Field(fieldName, value);
            public void WriteByteString(string fieldName, byte[] value) => Field(fieldName, value);
            public void WriteXmlElement(string fieldName, XmlElement value) => Field(fieldName, value);
            public void WriteNodeId(string fieldName, NodeId value) => Field(fieldName, value);
            public void WriteExpandedNodeId(string fieldName, ExpandedNodeId value) => Field(fieldName, value);
            public void WriteStatusCode(string fieldName, StatusCode value) => Field(fieldName, value);
            /// <summary>
            /// In this stub a DiagnosticInfo writes nothing, unlike the stack's XmlEncoder, which
            /// writes a DiagnosticInfo element for the field.
            /// </summary>
            public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value) { }
            public void WriteQualifiedName(string fieldName, QualifiedName value) => Field(fieldName, value);
            public void WriteLocalizedText(string fieldName, Opc.Ua.LocalizedText value) => Field(fieldName, value);
            public void WriteVariant(string fieldName, Variant value) => WriteScalar(m_current, fieldName, BuiltInType.Variant, value);
            /// <summary>
            /// In this stub a DataValue writes nothing, unlike the stack's XmlEncoder, which writes
            /// a DataValue element holding the value, its status code and its timestamps.
            /// </summary>
            public void WriteDataValue(string fieldName, DataValue value) { }
            public void WriteExtensionObject(string fieldName, ExtensionObject value) => Field(fieldName, value);
            public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
            {
                var previous = m_current;
                m_current = Add(m_current, fieldName);
                value?.Encode(this);
                m_current = previous;
            }
            public void WriteEnumerated(string fieldName, Enum value) => Add(m_current, fieldName, value == null ? null : value + "_" + Convert.ToInt32(value, CultureInfo.InvariantCulture));
            public void WriteBooleanArray(string fieldName, IList<bool> values) => FieldList(fieldName, values);
            public void WriteSByteArray(string fieldName, IList<sbyte> values) => FieldList(fieldName, values);
            public void WriteByteArray(string fieldName, IList<byte> values) => FieldList(fieldName, values);
            public void WriteInt16Array(string fieldName, IList<short> values) => FieldList(fieldName, values);
            public void WriteUInt16Array(string fieldName, IList<ushort> values) => FieldList(fieldName, values);
            public void WriteInt32Array(string fieldName, IList<int> values) => FieldList(fieldName, values);
            public void WriteUInt32Array(string fieldName, IList<uint> values) => FieldList(fieldName, values);
            public void WriteInt64Array(string fieldName, IList<long> values) => FieldList(fieldName, values);
            public void WriteUInt64Array(string fieldName, IList<ulong> values) => FieldList(fieldName, values);
            public void WriteFloatArray(string fieldName, IList<float> values) => FieldList(fieldName, values);
            public void WriteDoubleArray(string fieldName, IList<double> values) => FieldList(fieldName, values);
            public void WriteStringArray(string fieldName, IList<string> values) => FieldList(fieldName, values);
            public void WriteDateTimeArray(string fieldName, IList<DateTime> values) => FieldList(fieldName, values);
            public void WriteGuidArray(string fieldName, IList<Uuid> values) => FieldList(fieldName, values);
            public void WriteGuidArray(string fieldName, IList<Guid> values) => FieldList(fieldName, values);
            public void WriteByteStringArray(string fieldName, IList<byte[]> values) => FieldList(fieldName, values);
            public void WriteXmlElementArray(string fieldName, IList<XmlElement> values) => FieldList(fieldName, values);
            public void WriteNodeIdArray(string fieldName, IList<NodeId> values) => FieldList(fieldName, values);
            public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values) => FieldList(fieldName, values);
            public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values) => FieldList(fieldName, values);
            /// <summary>
            /// In this stub a DiagnosticInfo array writes nothing, not even an empty list element,
            /// unlike the stack's XmlEncoder, which writes a list of DiagnosticInfo elements.
            /// </summary>
            public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values) { }
            public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values) => FieldList(fieldName, values);
            public void WriteLocalizedTextArray(string fieldName, IList<Opc.Ua.LocalizedText> values) => FieldList(fieldName, values);
            public void WriteVariantArray(string fieldName, IList<Variant> values) => FieldList(fieldName, values);
            /// <summary>
            /// In this stub a DataValue array writes nothing, not even an empty list element,
            /// unlike the stack's XmlEncoder, which writes a list of DataValue elements.
            /// </summary>
            public void WriteDataValueArray(string fieldName, IList<DataValue> values) { }
            public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values) => FieldList(fieldName, values);
            public void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType)
            {
                var list = Add(m_current, fieldName);
                var previous = m_current;
                foreach (var value in values ?? new IEncodeable[0])
                {
                    m_current = Add(list, systemType?.Name ?? value.GetType().Name);
                    value.Encode(this);
                }
                m_current = previous;
            }
            public void WriteEnumeratedArray(string fieldName, Array values, Type systemType) => FieldList(fieldName, values?.Cast<object>().ToList());
        }
        #endregion
    }
}
