/*
 * Wraps an OPC UA binary schema `TypeDictionary` as an `OpcDataTypeDictionary`. The dictionary can
 * be loaded from an XML stream, turned into type infos, and written back as UTF-8 XML. When no
 * namespace is given, it is derived from the schema's `TargetNamespace`. Each type description
 * becomes an `OpcUaDataTypeInfo`, whose id and browse name are looked up by reflection on the
 * stack's `DataTypeIds` and `BrowseNames` classes. `Wrap` turns any other dictionary into this
 * form. `Serialize` calls the `Update` hook first so that derived dictionaries can refresh
 * `content.Items` before writing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    internal partial class OpcUaDataTypeDictionary : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>
    {
        /// <summary>
        /// Holds the shared `Empty` instance, which is built on first access to `Empty` and then
        /// reused.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcUaDataTypeDictionary EmptyInstance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TypeDictionary content;

        public OpcUaDataTypeDictionary(TypeDictionary content, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
            : this(content, typeSystem, nodeId, name, GetNamespace(content))
        {
        }

        /// <summary>
        /// A null namespace falls back to the schema's target namespace, or to `Default` when that
        /// is missing.
        /// </summary>
        public OpcUaDataTypeDictionary(TypeDictionary content, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
            : base(typeSystem, nodeId, name, @namespace ?? GetNamespace(content))
        {
            content.AssertNotNull(nameof(content));
            this.content = content;
        }

        public static OpcUaDataTypeDictionary Empty 
        {
            get
            {
                if (EmptyInstance == null)
                {
                    EmptyInstance = new EmptyDictionary(OpcDataTypeSystem.Empty);
                }
                return EmptyInstance;
            }
        }

        public override OpcByteOrder? ByteOrder
        {
            get
            {
                // The schema's byte order is used only when its "specified" flag is set. Otherwise
                // the base class decides.
                if (this.content.DefaultByteOrderSpecified)
                {
                    return (OpcByteOrder?)this.content.DefaultByteOrder;
                }
                return base.ByteOrder;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TypeDictionary IOpcContainer<TypeDictionary>.Content => this.content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        public override string Documentation => this.content.Documentation.GetText();

        public override string XmlNamespace => this.content.TargetNamespace;

        public static TypeDictionary Deserialize(Stream stream)
            => Deserialize(OpcContext.Empty, stream);

        public static TypeDictionary Deserialize(OpcContext context, Stream stream)
        {
            TypeDictionary content = null;
            // No extra types are registered, so only `TypeDictionary` and the types it declares
            // are recognized.
            var serializer = new XmlSerializer(typeof(TypeDictionary), Type.EmptyTypes);
            using (XmlReader reader = CreateXmlReader(stream))
            {
                try
                {
                    var deserialized = serializer.Deserialize(reader);
                    if (deserialized == null)
                    {
                        throw new OpcException(context, OpcStatusCode.BadNoData, 
                            $"Could not load type dictionary from stream.");
                    }
                    content = deserialized as TypeDictionary;
                    if (content == null)
                    {
                        throw new OpcException(context, OpcStatusCode.BadNoData, 
                            $"Could not load type dictionary from stream. " +
                            $"Expected 'UaContent' " +
                            $"deserialized '{deserialized.GetType().GetName()}'.");
                    }
                }
                catch (Exception ex)
                {
                    throw new OpcException(context, OpcStatusCode.BadDataEncodingInvalid, 
                        "Failed to deserialize type dicitionary from stream.", ex);
                }
            }
            return content;
        }

        public static OpcUaDataTypeDictionary Wrap(OpcContext context, OpcDataTypeDictionary dictionary)
        {
            // An instance that is already this type is returned as it is. Any other dictionary
            // gets a wrapping copy.
            if (dictionary is OpcUaDataTypeDictionary uaTypeDictionary)
            {
                return uaTypeDictionary;
            }
            return WrappedDictionary.Create(context, dictionary);
        }

        private static XmlReader CreateXmlReader(Stream stream)
        {
            // DTDs are refused and XmlResolver is null, so no entity is expanded or loaded; the
            // encoding is detected from the byte order mark.
            return new XmlTextReader(new StreamReader(stream, true)) { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit };
        }

        private static OpcNamespace GetNamespace(TypeDictionary content)
        {
            // A null dictionary or an empty `TargetNamespace` both map to the default namespace.
            if (content == null)
            {
                return OpcNamespace.Default;
            }

            var ns = content.TargetNamespace;
            if (String.IsNullOrEmpty(ns))
            {
                return OpcNamespace.Default;
            }

            return OpcNamespace.Get(ns);
        }
        
        public byte[] Serialize(OpcContext context)
        {
            // `Update` must run first, so that a wrapping dictionary rebuilds its items from its
            // source before they are written.
            this.Update();

            try
            {
                var document = this.content.ToXDocument();
                // `Encoding.UTF8.GetBytes` adds no byte order mark, so the result is the plain
                // document text in UTF-8.
                return System.Text.Encoding.UTF8.GetBytes(document.ToString());
            }
            catch (Exception ex)
            {
                throw new OpcException(
                    context, OpcStatusCode.Bad, "Failed to serialize type dicitionary.", ex);
            }
        }

        private static bool IsBuiltInType(OpcNodeId typeId)
        {
            // Only numeric ids from 0 to 25 in the default namespace count as built-in. For
            // example, id 12 there qualifies, while id 26 or a string id does not.
            return typeId.Namespace.IsDefault
                && typeId.Value is uint typeValue && typeValue <= 25;
        }

        protected virtual OpcDataTypeInfo GetTypeCore(TypeDescription item)
        {
            // A description whose name matches a public `NodeId` field of `DataTypeIds`, such as
            // `Int32`, takes that id. The browse name comes from the field of the same name in
            // `BrowseNames`. If either lookup fails, the code falls through to the cases below.
            var dataTypeIdField = typeof(DataTypeIds).GetField(item.Name);
            if (dataTypeIdField != null 
             && dataTypeIdField.FieldType == typeof(NodeId))
            {
                var typeId = dataTypeIdField.GetValue(null) as NodeId;
                if (typeId != null)
                {
                    var browseNameField = typeof(BrowseNames).GetField(item.Name);
                    if (browseNameField != null
                     && browseNameField.FieldType == typeof(string))
                    {
                        var browseName = browseNameField.GetValue(null) as string;
                        if (browseName != null)
                        {
                            return new OpcUaDataTypeInfo(item,
                                this, typeId, browseName);
                        }
                    }
                }
            }
            // `Variant` is given the `BaseDataType` id.
            if (item.Name == "Variant")
            {
                return new OpcUaDataTypeInfo(item,
                    this, DataTypeIds.BaseDataType, item.Name);
            }
            // Any other name gets a null node id.
            return new OpcUaDataTypeInfo(item,
                this, OpcNodeId.Null, item.Name);
        }

        protected internal override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<System.Xml.XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            // Types from the base implementation are yielded before those from the schema items.
            foreach (var type in base.RetrieveTypesCore(knownTypes))
            {
                yield return type;
            }
            var items = this.content.Items;
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    var item = items[i];
                    if (item == null)
                    {
                        continue;
                    }
                    var type = this.GetTypeCore(item);
                    // In a UA type system, an opaque item whose reflected id is not null and not
                    // built-in is left out. An opaque type with id 30 in the default namespace is
                    // skipped, while one with id 12 is kept.
                    if (this.TypeSystem is OpcUaDataTypeSystem
                     && item is OpaqueType
                     && !type.TypeId.IsNull
                     && !IsBuiltInType(type.TypeId))
                    {
                        continue;
                    }
                    yield return type;
                }
            }
        }

        /// <summary>
        /// Does nothing here. `Serialize` calls it before writing.
        /// </summary>
        protected virtual void Update()
        {
        }
    }
}
