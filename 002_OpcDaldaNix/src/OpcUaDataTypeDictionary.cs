using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a type containing the definition of the application data structures used by a
    ///   server implementing an OPC UA interface.
    /// </summary>
    /// <seealso cref="OpcDataTypeDictionary" />
    /// <seealso cref="IOpcContainer{T}" />
    internal class OpcUaDataTypeDictionary
        : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcUaDataTypeDictionary EmptyInstance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TypeDictionary content;

        #region Construction

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcDataTypeDictionary" /> class.
        /// </summary>
        /// <param name="content">
        ///   The type declared in the data type dictionary.
        /// </param>
        /// <param name="typeSystem">
        ///   The type system in which the dictionary is defined.
        /// </param>
        /// <param name="nodeId">
        ///   The <see cref="OpcNodeId" /> that identifies the dictionary within the type system.
        /// </param>
        /// <param name="name">
        ///   The name of the dictionary.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <para>
        ///     <paramref name="typeSystem" /> is <see langword="null" />.
        ///   </para>
        ///   <para>-or-</para>
        ///   <para>
        ///     <paramref name="name" /> is <see langword="null" />.
        ///   </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string ("").
        /// </exception>
        public OpcUaDataTypeDictionary(TypeDictionary content, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
            : this(content, typeSystem, nodeId, name, GetNamespace(content))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcDataTypeDictionary" /> class.
        /// </summary>
        /// <param name="content">
        ///   The type declared in the data type dictionary.
        /// </param>
        /// <param name="typeSystem">
        ///   The type system in which the dictionary is defined.
        /// </param>
        /// <param name="nodeId">
        ///   The <see cref="OpcNodeId" /> that identifies the dictionary within the type system.
        /// </param>
        /// <param name="name">
        ///   The name of the dictionary.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <para>
        ///     <paramref name="typeSystem" /> is <see langword="null" />.
        ///   </para>
        ///   <para>-or-</para>
        ///   <para>
        ///     <paramref name="name" /> is <see langword="null" />.
        ///   </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string ("").
        /// </exception>
        public OpcUaDataTypeDictionary(TypeDictionary content, OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
            : base(typeSystem, nodeId, name, @namespace ?? GetNamespace(content))
        {
            // content is checked only after the base constructor ran with GetNamespace(content),
            // which is why GetNamespace has to accept null.
            Guard.NotNull(content, nameof(content));

            this.content = content;
        }

        #endregion

        /// <summary>
        ///   Gets an empty <see cref="OpcUaDataTypeDictionary" /> instance.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcUaDataTypeDictionary" /> instance that represents an empty
        ///   dictionary.
        /// </value>
        public static OpcUaDataTypeDictionary Empty
        {
            get {
                // Built lazily on first read, over the empty type system.
                if (OpcUaDataTypeDictionary.EmptyInstance == null) {
                    OpcUaDataTypeDictionary.EmptyInstance = new EmptyDictionary(OpcDataTypeSystem.Empty);
                }

                return OpcUaDataTypeDictionary.EmptyInstance;
            }
        }


        /// <summary>
        ///   Gets the default byte order of types in the dictionary.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcByteOrder" /> value that describes the default byte order of types
        ///   in the dictionary.
        /// </value>
        public override OpcByteOrder? ByteOrder
            => this.content.DefaultByteOrderSpecified ? (OpcByteOrder?)this.content.DefaultByteOrder : base.ByteOrder;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TypeDictionary IOpcContainer<TypeDictionary>.Content => this.content;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;


        /// <summary>
        ///   Gets the editable description of the element.
        /// </summary>
        /// <value>
        ///   A string that represents the editable description of the element.
        /// </value>
        public override String Documentation
            => this.content.Documentation.GetText();

        /// <summary>
        ///   Gets the XML namespace.
        /// </summary>
        /// <returns>
        ///   A string that represents the XML namespace; or <see langword="null" />, if the
        ///   element has no XML namespace.
        /// </returns>
        public override String XmlNamespace
            => this.content.TargetNamespace;


        /// <summary>
        ///   Deserializes a data type dictionary from the specified stream.
        /// </summary>
        /// <param name="stream">
        ///   The stream that contains the serialized data type dictionary.
        /// </param>
        /// <returns>
        ///   An <see cref="TypeDictionary" /> instance that represents the deserialized
        ///   data type dictionary.
        /// </returns>
        public static TypeDictionary Deserialize(Stream stream)
            => Deserialize(OpcContext.Empty, stream);

        /// <summary>
        ///   Deserializes a data type dictionary from the specified stream.
        /// </summary>
        /// <param name="context">
        ///   The <see cref="OpcContext"/> to resolve namespace references.
        /// </param>
        /// <param name="stream">
        ///   The stream that contains the serialized data type dictionary.
        /// </param>
        /// <returns>
        ///   An <see cref="TypeDictionary" /> instance that represents the deserialized
        ///   data type dictionary.
        /// </returns>
        public static TypeDictionary Deserialize(OpcContext context, Stream stream)
        {
            TypeDictionary content = null;

            // No extra types are registered, so only TypeDictionary and the types it declares can
            // be read.
            var xmlSerializer = new XmlSerializer(typeof(TypeDictionary), Type.EmptyTypes);
            using (var xmlReader = CreateXmlReader(stream)) {
                try {
                    // Any failure in this block, including the two BadNoData cases thrown below,
                    // is caught and reported as BadDataEncodingInvalid with the original exception
                    // as inner exception.
                    var result = xmlSerializer.Deserialize(xmlReader);
                    if (result == null) {
                        throw new OpcException(context, OpcStatusCode.BadNoData, Resources.OpcUa_TypeDictionaryHasNoData);
                    }

                    content = result as TypeDictionary;
                    if (content == null) {
                        // A result of another type is reported by its type name.
                        throw new OpcException(context, OpcStatusCode.BadNoData, string.Format(Resources.OpcUa_TypeDictionaryHasInvalidData, result.GetType().GetName()));
                    }
                }
                catch (Exception ex) {
                    throw new OpcException(context, OpcStatusCode.BadDataEncodingInvalid, Resources.OpcUa_DeserializeTypeDictionaryError, ex);
                }
            }

            return content;
        }

        /// <summary>
        ///   Wraps the specified data type dictionary.
        /// </summary>
        public static OpcUaDataTypeDictionary Wrap(OpcContext context, OpcDataTypeDictionary dictionary)
        {
            // Dictionaries that already are OPC UA dictionaries are returned as they are, not
            // wrapped again.
            if (dictionary is OpcUaDataTypeDictionary wrappedDictionary) {
                return wrappedDictionary;
            }

            return WrappedDictionary.Create(context, dictionary);
        }


        private static XmlReader CreateXmlReader(Stream stream)
        {
            // The reader detects the encoding from a byte order mark, and with no XmlResolver no
            // external entities or documents are loaded while parsing.
            return new XmlTextReader(new StreamReader(stream, true)) { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit };
        }

        private static OpcNamespace GetNamespace(TypeDictionary content)
        {
            // Null content and an empty target namespace both map to the default namespace.
            if (content is null) {
                return OpcNamespace.Default;
            }

            var xmlnsString = content.TargetNamespace;
            if (String.IsNullOrEmpty(xmlnsString)) {
                return OpcNamespace.Default;
            }

            return OpcNamespace.Get(xmlnsString);
        }

        /// <summary>
        ///   Serializes the data type dictionary.
        /// </summary>
        /// <param name="context">
        ///   The <see cref="OpcContext"/>.
        /// </param>
        /// <returns>
        ///   A <see cref="Byte" /> array that contains the serialized data type dictionary.
        /// </returns>
        public byte[] Serialize(OpcContext context)
        {
            // Update runs first so a wrapped dictionary rebuilds its items from the source before
            // writing; the base Update does nothing.
            this.Update();

            try {
                var xmlDocument = this.content.ToXDocument();
                return System.Text.Encoding.UTF8.GetBytes(xmlDocument.ToString());
            }
            catch (Exception ex) {
                // Any serialization failure becomes an OpcException with status Bad and the cause
                // as inner exception.
                throw new OpcException(context, OpcStatusCode.Bad, Resources.OpcUa_SerializeTypeDictionaryError, ex);
            }
        }


        private static Boolean IsBuiltInType(OpcNodeId typeId)
        {
            if (typeId.Namespace.IsDefault) {
                if (typeId.Value is UInt32 value) {
                    // Ids in the default namespace with a numeric value of 25 or less count as
                    // built in; non-numeric ids never do.
                    return value <= 25u;
                }
            }

            return false;
        }

        /// <summary>
        ///   Returns the type that has the specified <paramref name="typeName" />.
        /// </summary>
        /// <param name="item">
        ///   The name of the type to get.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcDataTypeInfo" /> instance that has the specified
        ///   <paramref name="typeName" />; or <see langword="null" />, if a type with the specified
        ///   <paramref name="typeName" /> does not exist.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(TypeDescription item)
        {
            // DataTypes can be derived from well-known types. TypeDictionary has the
            // BaseType attribute, but it is not used by most servers.
            var typeIdField = typeof(DataTypeIds).GetField(item.Name);
            // The item name must match both a NodeId field of DataTypeIds and a string field of
            // BrowseNames; only then does the type get that well-known id and browse name.
            if (typeIdField != null && typeIdField.FieldType == typeof(NodeId)) {
                if (typeIdField.GetValue(null) is NodeId typeId) {
                    var typeNameField = typeof(Opc.Ua.BrowseNames).GetField(item.Name);
                    if (typeNameField != null && typeNameField.FieldType == typeof(String)) {
                        if (typeNameField.GetValue(null) is String typeName) {
                            return new OpcUaDataTypeInfo(item, this, typeId, typeName);
                        }
                    }
                }
            }

            // Enumeration is not matched above, so it is given the BaseDataType id.
            if (item.Name == "Enumeration") {
                return new OpcUaDataTypeInfo(item, this, DataTypeIds.BaseDataType, item.Name);
            }

            // Every other type gets a null id.
            return new OpcUaDataTypeInfo(item, this, OpcNodeId.Null, item.Name);
        }

        /// <summary>
        ///   Returns the types in the dictionary.
        /// </summary>
        /// <returns>
        ///   An <see cref="IEnumerable{T}" /> that contains the types in the dictionary.
        /// </returns>
        protected internal override IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            // Types from the base dictionary come before the items of this dictionary.
            foreach (var type in base.RetrieveTypesCore(knownTypes)) {
                yield return type;
            }

            var items = this.content.Items;
            if (items != null) {
                for (var i = 0; i < items.Length; i++) {
                    var item = items[i];
                    // Null items are skipped.
                    if (item == null) {
                        continue;
                    }

                    var typeInfo = this.GetTypeCore(item);
                    // Within an OPC UA type system, opaque items with a non-null id outside the
                    // built-in range are left out; opaque items with a null or built-in id are
                    // kept.
                    if (this.TypeSystem is OpcUaDataTypeSystem && item is OpaqueType && !typeInfo.TypeId.IsNull && !OpcUaDataTypeDictionary.IsBuiltInType(typeInfo.TypeId)) {
                        continue;
                    }

                    yield return typeInfo;
                }
            }
        }

        /// <summary>
        /// Updates the data type dictionary.
        /// </summary>
        protected virtual void Update()
        {
        }

        private class EmptyDictionary
            : OpcUaDataTypeDictionary
        {

            public EmptyDictionary(OpcDataTypeSystem typeSystem)
                : base(new TypeDictionary(), typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public EmptyDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
                : base(new TypeDictionary(), typeSystem, nodeId, name)
            {
            }

            /// <summary>
            /// Built over a new TypeDictionary with no items and reports itself as empty.
            /// </summary>
            public override Boolean IsEmpty => true;

        }

        private class WrappedDictionary
            : OpcUaDataTypeDictionary
        {

            private WrappedDictionary(OpcNamespace sourceNamespace, OpcDataTypeDictionary source)
                : base(new TypeDictionary(), source.TypeSystem, source.NodeId, source.Name, sourceNamespace)
            {
                this.Source = source;

                // The wrapped dictionary is always little-endian, imports nothing and takes its
                // target namespace from the resolved source namespace.
                this.content.DefaultByteOrder = Opc.Ua.Schema.Binary.ByteOrder.LittleEndian;
                this.content.DefaultByteOrderSpecified = true;
                this.content.Import = Array.Empty<ImportDirective>();
                this.content.TargetNamespace = sourceNamespace.Value;
                this.content.Documentation = (Documentation)source.Documentation;

                // Update is called last because it reads Source and fills content.Items next to
                // the settings made above.
                this.Update();
            }

            public OpcDataTypeDictionary Source { get; }

            public static WrappedDictionary Create(OpcContext context, OpcDataTypeDictionary source)
            {
                var sourceNamespace = source.Namespace;
                // An unresolved namespace is resolved through the context's resolver; if that
                // yields null the unresolved namespace is kept.
                if (!sourceNamespace.IsResolved) {
                    sourceNamespace = context.To<IOpcNamespaceResolver>().Resolve(sourceNamespace) ?? sourceNamespace;
                }

                return new WrappedDictionary(sourceNamespace, source);
            }

            protected override void Update()
            {
                // Only published types that have a description are wrapped. Items is replaced as a
                // whole on every Update, so types removed from the source disappear on the next
                // call.
                var items = this.Source.GetTypes()
                    .Where(type => type.IsPublished && type.HasDescription)
                    .Select(type => new { Source = type, Wrapped = OpcUaDataTypeInfo.Wrap(this, type) })
                    .Select(x => x.Wrapped.GetContent());

                this.content.Items = items.ToArray();
            }

        }

    }

}
