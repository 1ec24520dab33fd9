// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>Reads values in the OPC UA XML encoding (OPC UA Part 6, 5.3), as found in the Value elements of node sets.</summary>
    public partial class XmlDecoder : IDisposable
    {
        public XmlDecoder(XmlElement element, ServiceMessageContext context)
        {
            m_element = element;
            m_context = context ?? ServiceMessageContext.GlobalContext;
        }

        public ServiceMessageContext Context => m_context;

        public EncodingType EncodingType => EncodingType.Xml;

        /// <summary>Reads the value whose element name is its type ("Int32", "ListOfString", ...); a Value element is stepped into.</summary>
        public object ReadVariantContents(out TypeInfo typeInfo)
        {
            typeInfo = TypeInfo.Unknown;
            XmlElement element = m_element;
            if (element is not null && element.LocalName == "Value") element = FirstChild(element);
            if (element is null) return null;
            string name = element.LocalName;
            bool isArray = name.StartsWith("ListOf", StringComparison.Ordinal);
            string typeName = isArray ? name.Substring(6) : name;
            if (!Enum.TryParse(typeName, false, out BuiltInType builtInType) || builtInType == BuiltInType.Null)
                throw ServiceResultException.Create(StatusCodes.BadDecodingError, "Unknown XML type '{0}'.", name);
            if (!isArray)
            {
                typeInfo = new TypeInfo(builtInType, ValueRanks.Scalar);
                return ReadScalar(builtInType, element);
            }
            var items = new List<object>();
            foreach (XmlNode node in element.ChildNodes)
                if (node is XmlElement item) items.Add(ReadScalar(builtInType, item));
            Type elementType = builtInType == BuiltInType.Variant ? typeof(Variant) : builtInType == BuiltInType.Guid ? typeof(Uuid) : items.Count > 0 && items[0] != null ? items[0].GetType() : typeof(object);
            Array array = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
            typeInfo = new TypeInfo(builtInType, ValueRanks.OneDimension);
            return array;
        }

        private object ReadScalar(BuiltInType type, XmlElement element)
        {
            string text = element.InnerText.Trim();
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (type)
            {
                case BuiltInType.Boolean: return XmlConvert.ToBoolean(text.ToLowerInvariant());
                case BuiltInType.SByte: return sbyte.Parse(text, c);
                case BuiltInType.Byte: return byte.Parse(text, c);
                case BuiltInType.Int16: return short.Parse(text, c);
                case BuiltInType.UInt16: return ushort.Parse(text, c);
                case BuiltInType.Int32: return int.Parse(text, c);
                case BuiltInType.UInt32: return uint.Parse(text, c);
                case BuiltInType.Int64: return long.Parse(text, c);
                case BuiltInType.UInt64: return ulong.Parse(text, c);
                case BuiltInType.Float: return XmlConvert.ToSingle(text);
                case BuiltInType.Double: return XmlConvert.ToDouble(text);
                case BuiltInType.String: return element.InnerText;
                case BuiltInType.DateTime: return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
                case BuiltInType.Guid: return new Uuid(ChildText(element, "String") ?? text);
                case BuiltInType.ByteString: return Convert.FromBase64String(text);
                case BuiltInType.XmlElement: return FirstChild(element);
                case BuiltInType.NodeId: return NodeId.Parse(ChildText(element, "Identifier") ?? text);
                case BuiltInType.ExpandedNodeId: return ExpandedNodeId.Parse(ChildText(element, "Identifier") ?? text);
                case BuiltInType.StatusCode: return new StatusCode(uint.Parse(ChildText(element, "Code") ?? "0", c));
                case BuiltInType.QualifiedName:
                    return new QualifiedName(ChildText(element, "Name"), ushort.Parse(ChildText(element, "NamespaceIndex") ?? "0", c));
                case BuiltInType.LocalizedText: return new LocalizedText(ChildText(element, "Locale"), ChildText(element, "Text"));
                case BuiltInType.ExtensionObject:
                    XmlElement typeId = Child(element, "TypeId");
                    XmlElement body = Child(element, "Body");
                    return new ExtensionObject(ExpandedNodeId.Parse(typeId is null ? null : ChildText(typeId, "Identifier")), body is null ? null : FirstChild(body));
                case BuiltInType.Variant:
                    XmlElement value = Child(element, "Value") ?? element;
                    return new Variant(new XmlDecoder(value, m_context).ReadVariantContents(out TypeInfo _));
                default: throw ServiceResultException.Create(StatusCodes.BadDecodingError, "The XML type '{0}' is not supported.", type);
            }
        }

        private static XmlElement FirstChild(XmlElement element)
        {
            foreach (XmlNode node in element.ChildNodes)
                if (node is XmlElement child) return child;
            return null;
        }

        private static XmlElement Child(XmlElement element, string name)
        {
            foreach (XmlNode node in element.ChildNodes)
                if (node is XmlElement child && child.LocalName == name) return child;
            return null;
        }

        private static string ChildText(XmlElement element, string name) => Child(element, name)?.InnerText.Trim();

        /// <summary>
        /// Dispose does nothing in this stub, which reads the XmlElement directly; the stack's
        /// XmlDecoder disposes the XmlReader it reads from.
        /// </summary>
        public void Dispose() { }

        private readonly XmlElement m_element;
        private readonly ServiceMessageContext m_context;
    }
}
