using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides methods and properties to obtain information about Data Type Definition (Specification Part 3) attributes
    /// of a <see cref="OpcDataTypeNode"/> reference and the underlying object.
    /// </summary>
    public abstract partial class OpcDataTypeInfo : IOpcType, IOpcDataTypeInfo
    {
        /// <summary>
        /// Created lazily by the Empty property and then shared by all callers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcDataTypeInfo emptyInstance;

        /// <summary>
        /// Filled on the first LoadFields call; GetFieldsCore is not called again after a non-null
        /// result.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataFieldInfo[] fieldCache;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Type underlyingTypeCache;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XmlQualifiedName xmlNameCache;

        /// <summary>
        /// The constructor never assigns these readonly values, so in this class they keep their
        /// defaults; subclasses override the virtual getters to supply real values.
        /// </summary>
        private readonly OpcDataTypeInfo baseType;
        private readonly OpcByteOrder? byteOrderValue;
        private readonly string documentationValue;
        private readonly bool isArrayValue;
        private readonly bool isEnumValue;
        private readonly bool isOpaqueValue;
        private readonly bool isPrimitiveValue;
        private readonly bool isStructValue;
        private readonly OpcName typeName;
        private readonly long? sizeValue;
        private readonly long? sizeInBitsValue;
        private readonly OpcNodeId typeId;
        private readonly OpcDataTypeDictionary typeDictionary;
        /// <summary>
        /// The only mutable state besides the caches; read and written through the two Retained
        /// overloads.
        /// </summary>
        private bool isRetained;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeInfo"/>
        /// class for the specified parent data type, data type id and name.
        /// </summary>
        /// <param name="typeDictionary">
        /// The type dictionary that holds the location of the parent namespace
        /// stored in the server.
        /// </param>
        /// <param name="typeId">The data type id.</param>
        /// <param name="name">The data type name.</param>
        /// <exception cref="ArgumentNullException">
        /// 	<para>
        /// 	The <paramref name="typeDictionary"/> is <see langword="null"/>.
        /// 	</para>
        /// 	
        /// 	<para>- or -</para>
        /// 	
        /// 	<para>
        /// 	The <paramref name="typeId"/> is <see langword="null"/>.
        /// 	</para>
        /// 	
        /// 	<para>- or -</para>
        /// 	
        /// 	<para>
        /// 	The <paramref name="name"/> is <see langword="null"/>.
        /// 	</para>
        /// </exception>
        internal OpcDataTypeInfo(OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name)
        {
            // All three arguments are required; ArrayTypeInfo passes its element's dictionary and
            // ID here, so a null element fails at this point.
            if (typeDictionary == null)
                throw new ArgumentNullException(nameof(typeDictionary));

            if (typeId == null)
                throw new ArgumentNullException(nameof(typeId));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            this.typeDictionary = typeDictionary;
            this.typeId = typeId;
            this.typeName = name;
        }

        /// <summary>Gets the empty data type info that represents the absence of a data type info.</summary>
        public static OpcDataTypeInfo Empty
        {
            get
            {
                // Checked again on every read; if two threads read at the same moment, each may
                // create an instance and the last write is kept.
                if (emptyInstance == null)
                    emptyInstance = new EmptyTypeInfo(OpcDataTypeDictionary.Empty);

                return emptyInstance;
            }
        }

        /// <summary>Gets the data type info from which the current data type info directly inherits.</summary>
        public virtual OpcDataTypeInfo BaseType
        {
            get
            {
                return this.baseType;
            }
        }

        /// <inheritdoc/>
        IOpcDataTypeInfo IOpcDataTypeInfo.BaseType
        {
            get
            {
                return this.BaseType;
            }
        }

        /// <summary>Gets the data type byte order, if any.</summary>
        /// <value>
        ///     One of the <see cref="OpcByteOrder"/> values containing the data type byte order.
        ///     Otherwise, a value of <see langword="null"/> if a unexisting byte order.
        /// </value>
        public virtual OpcByteOrder? ByteOrder
        {
            get
            {
                return this.byteOrderValue;
            }
        }

        /// <summary>Gets the data type category.</summary>
        public OpcTypeCategory Category
        {
            get
            {
                return OpcTypeCategory.DataType;
            }
        }

        /// <summary>Gets the names of the custom attributes for the
        /// data type node.</summary>
        /// <value>An array of custom attribute names.</value>
        public virtual string[] CustomAttributes
        {
            get
            {
                return Array.Empty<string>();
            }
        }

        /// <summary>Gets the data type documentation or <see langword="null"/> if the data type has no documentation.</summary>
        public virtual string Documentation
        {
            get
            {
                return this.documentationValue;
            }
        }

        /// <summary>Gets the <see cref="OpcEncoding"/> associated with the current data type.</summary>
        /// <value>One of the <see cref="OpcEncoding"/> values.</value>
        public OpcEncoding Encoding
        {
            get
            {
                // Takes the first of the declared encodings that matches the dictionary's encoding
                // type, or null when none match.
                return ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of(this.TypeDictionary.EncodingType, this.Encodings));
            }
        }

        /// <summary>Gets the data type encoding mask, if any.</summary>
        /// <value>
        ///     A <see cref="OpcEncodingMask"/> containing the data type encoding mask.
        ///     Otherwise, <see langword="null"/> if the data type does not expose
        ///     a encoding mask.
        /// </value>
        public virtual OpcEncodingMask EncodingMask
        {
            get
            {
                // The type reports the default mask when at least one field has a switch bit other
                // than -1; a null Switch counts as -1.
                return this.LoadFields().Any(@field => (@field.Switch?.Bit ?? -1) != -1)
                    ? OpcEncodingMask.Default
                    : null;
            }
        }

        /// <summary>Gets the data type encodings.</summary>
        /// <value>An array of <see cref="OpcEncoding"/> values.</value>
        public virtual OpcEncoding[] Encodings
        {
            get
            {
                return Array.Empty<OpcEncoding>();
            }
        }

        /// <summary>Gets a value that indicates whether the current data
        /// type is an array.</summary>
        public virtual bool IsArray
        {
            get
            {
                return this.isArrayValue;
            }
        }

        /// <summary>Gets a value that indicates whether the current instance
        /// represents a null or undefined data type.</summary>
        public virtual bool IsEmpty
        {
            get
            {
                // Only types with both a null name and a null ID count as empty; EmptyTypeInfo
                // returns true regardless.
                return this.Name.IsNull && this.TypeId.IsNull;
            }
        }

        /// <summary>Gets a value that indicates whether the current data
        /// type is an enumeration.</summary>
        public virtual bool IsEnum
        {
            get
            {
                return this.isEnumValue;
            }
        }

        /// <summary>Gets a value that indicates whether the current data
        /// type is an opaque data type.</summary>
        /// <remarks>
        /// Remarks section of <see cref="OpcDataTypeNode"/>.
        /// </remarks>
        public virtual bool IsOpaque
        {
            get
            {
                return this.isOpaqueValue;
            }
        }

        /// <summary>Gets a value that indicates whether the current data
        /// type is a primitive data type.</summary>
        public virtual bool IsPrimitive
        {
            get
            {
                return this.isPrimitiveValue;
            }
        }

        /// <summary>Gets a value that indicates whether the current data
        /// type is a structure.</summary>
        public virtual bool IsStruct
        {
            get
            {
                return this.isStructValue;
            }
        }

        /// <summary>Gets a value that indicates whether the current data
        /// type is an internal system OPC data type.</summary>
        public virtual bool IsSystemType
        {
            get
            {
                // The ID is unwrapped to the stack's NodeId; the type counts as a system type when
                // the stack maps it to a built-in type other than Null.
                return Opc.Ua.TypeInfo.GetBuiltInType(((IOpcContainer<NodeId>)this.TypeId)?.Content) != BuiltInType.Null;
            }
        }

        /// <summary>Gets a value that indicates whether the current instance
        /// represents an unknown data type.</summary>
        public virtual bool IsUnknown
        {
            get
            {
                return false;
            }
        }

        /// <summary>Gets the data type name.</summary>
        public OpcName Name
        {
            get
            {
                return this.typeName;
            }
        }

        /// <summary>Gets the size of the data type in bytes.</summary>
        /// <value>
        /// 	The size, in bytes, of a primitive, enumeration or opaque data type.
        /// 	The value of this property is <see langword="null"/> for non-primitive non-opaque
        /// 	data type.
        /// </value>
        public virtual long? Size
        {
            get
            {
                return this.sizeValue;
            }
        }

        /// <summary>Gets the size of the data type in bits.</summary>
        /// <value>
        /// 	The size, in bits, of a primitive, enumeration or opaque data type.
        /// 	The value of this property is <see langword="null"/> for non-primitive non-opaque
        /// 	data type.
        /// </value>
        public virtual long? SizeInBits
        {
            get
            {
                return this.sizeInBitsValue;
            }
        }

        /// <summary>Gets the data type ID.</summary>
        public OpcNodeId TypeId
        {
            get
            {
                return this.typeId;
            }
        }

        /// <summary>Gets the data type dictionary.</summary>
        public OpcDataTypeDictionary TypeDictionary
        {
            get
            {
                return this.typeDictionary;
            }
        }

        /// <summary>Gets the underlying system type for the data type when the type
        /// is native supported by the underlying Opc.Ua.Stack.Core library.</summary>
        public Type UnderlyingType
        {
            get
            {
                // Resolved once and cached; a null result is not cached, so it is resolved again
                // on the next read.
                if (this.underlyingTypeCache == null)
                    this.underlyingTypeCache = this.GetUnderlyingType();

                return this.underlyingTypeCache;
            }
        }

        /// <summary>Gets the XML qualified name of the data type.</summary>
        public XmlQualifiedName XmlName
        {
            get
            {
                // The name is recomputed while it is missing or has no namespace, so a name set
                // without a namespace can be replaced later.
                if (this.xmlNameCache == null || this.xmlNameCache.Namespace.Length == 0)
                {
                    // An array takes the XML name of its element type; this may be null when there
                    // is no element type.
                    this.xmlNameCache = this.IsArray
                        ? this.GetElementType()?.XmlName
                        : GetXmlName(this.Name.Value, this.TypeDictionary);
                }

                return this.xmlNameCache;
            }
            protected set
            {
                this.xmlNameCache = value;
            }
        }

        /// <summary>
        /// The getter and setter are overloads with the same name rather than a property.
        /// </summary>
        internal virtual bool Retained()
        {
            return this.isRetained;
        }

        internal virtual void Retained(bool value)
        {
            this.isRetained = value;
        }

        /// <summary>Returns the XML qualified name of the data type for the specified
        /// name and namespace.</summary>
        /// <param name="name">
        ///     The remote node browse name (without namespace).
        /// </param>
        /// <param name="xmlNamespace">
        ///     The namespace of the remote browse name.
        /// </param>
        /// <returns>
        ///     An <see cref="XmlQualifiedName"/> instance with values for
        ///     the name and namespace.
        /// </returns>
        /// <remarks>
        ///     <para>
        ///         <paramref name="xmlNamespace"/> can be <see langword="null"/> or
        ///         <see cref="String.Empty"/> to indicate no XML namespace must be assigned
        ///         for the qualified name.
        ///     </para>
        /// </remarks>
        public static XmlQualifiedName GetXmlName(string name, string xmlNamespace)
        {
            // XmlQualifiedName takes an empty namespace when only a name is given, so null and
            // empty both give no namespace.
            if (String.IsNullOrEmpty(xmlNamespace))
            {
                return new XmlQualifiedName(name);
            }

            return new XmlQualifiedName(name, xmlNamespace);
        }

        /// <summary>Returns the XML qualified name of the data type for the specified
        /// name and OPC namespace.</summary>
        /// <param name="name">
        ///     The remote node browse name (without namespace).
        /// </param>
        /// <param name="namespace">
        ///     The OPC namespace of the remote browse name.
        /// </param>
        /// <returns>
        ///     An <see cref="XmlQualifiedName"/> instance with values for
        ///     the name and namespace.
        /// </returns>
        public static XmlQualifiedName GetXmlName(string name, OpcNamespace @namespace)
        {
            string xmlNamespace = OpcDataTypeDictionary.GetXmlNamespace(@namespace);
            return GetXmlName(name, xmlNamespace);
        }

        /// <summary>Returns the fully qualified <see cref="XmlQualifiedName"/> of
        /// the data type for the specified name and session type dictionary.</summary>
        /// <param name="name">
        ///     The remote node browse name (without namespace).
        /// </param>
        /// <param name="typeDictionary">
        ///     The session type dictionary that holds the location of the parent namespace
        ///     stored in the server.
        /// </param>
        /// <returns>
        ///     An <see cref="XmlQualifiedName"/> instance with values for
        ///     the name and namespace.
        /// </returns>
        /// <remarks>
        ///     <para>
        ///         <paramref name="typeDictionary"/> can be <see langword="null"/> to
        ///         indicate no XML namespace must be assigned for the qualified name.
        ///     </para>
        /// </remarks>
        public static XmlQualifiedName GetXmlName(string name, OpcDataTypeDictionary typeDictionary)
        {
            // A null dictionary passes a null namespace, which gives a name without a namespace.
            return GetXmlName(name, typeDictionary?.XmlNamespace);
        }

        internal static OpcDataTypeInfo CreateEmptyInfo(OpcDataTypeDictionary typeDictionary)
        {
            return new EmptyTypeInfo(typeDictionary);
        }

        internal static OpcDataTypeInfo CreateUnknownInfo(OpcDataTypeDictionary typeDictionary)
        {
            return new UnknownTypeInfo(typeDictionary);
        }

        internal static OpcDataTypeInfo CreateUnknownInfo(OpcDataTypeDictionary typeDictionary, OpcNodeId typeId)
        {
            return new UnknownTypeInfo(typeDictionary, typeId);
        }

        internal static OpcDataTypeInfo CreateUnknownInfo(OpcDataTypeDictionary typeDictionary, XmlQualifiedName xmlName)
        {
            return new UnknownTypeInfo(typeDictionary, xmlName);
        }

        private static Type ResolveSystemType(OpcNodeId typeId, OpcEncoding encoding)
        {
            // The stack's global factory maps a type ID and encoding to a registered CLR type; the
            // factory itself may be null, which gives null.
            var expandedTypeId = typeId.GetExpandedNodeId();
            var systemType = EncodeableFactory.GlobalFactory?.GetSystemType(expandedTypeId, (EncodingType)encoding.Type);

            if (systemType != null)
            {
                // Wrapper types from the stack are unwrapped so callers get the plain CLR type.
                systemType = OpcData.ToUnwrappedType(systemType);
            }

            return systemType;
        }

        /// <summary>Returns the number of dimensions present in the current array data type.</summary>
        /// <returns>
        ///     An integer value containing the number of array dimensions.
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     The current data type is not an array data type.
        /// </exception>
        public virtual int GetArrayRank()
        {
            // The base type is not an array; only ArrayTypeInfo overrides this and returns a rank.
            throw new ArgumentException(StatusCodes.BadDataTypeIdUnknown.ToString());
        }

        /// <summary>Returns the type of the base data type info of one dimension less
        /// for the current array data type, or <see langword="null"/> if the current
        /// data type is not a array data type.</summary>
        /// <returns>
        ///     An <see cref="OpcDataTypeInfo"/> object with the element type of the
        ///     data type or the base data type one dimension less than the current instance
        ///     for the current array data type.
        /// </returns>
        public virtual OpcDataTypeInfo GetElementType()
        {
            return null;
        }

        /// <inheritdoc/>
        IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType()
        {
            return this.GetElementType();
        }

        /// <summary>Returns the field information for the specified field name.</summary>
        /// <returns>
        ///     A <see cref="OpcDataFieldInfo"/> object for the specified field name,
        ///     or <see langword="null"/> if no field exists with the specified name.
        /// </returns>
        /// <param name="name">The field name.</param>
        /// <exception cref="ArgumentNullException">
        /// 	The <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataFieldInfo GetField(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // Names are compared ordinally, so a match is case-sensitive, and the first field with
            // the name wins when names repeat.
            var fields = this.LoadFields();
            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];

                if (String.Equals(field.Name, name, StringComparison.Ordinal))
                    return field;
            }

            return null;
        }

        /// <inheritdoc/>
        IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name)
        {
            return this.GetField(name);
        }

        /// <summary>Returns a list of all field information of the data type.</summary>
        /// <returns>An array of all <see cref="OpcDataFieldInfo"/> instances 
        ///     defined in the data type.</returns>
        public OpcDataFieldInfo[] GetFields()
        {
            // Returns a copy, so callers cannot change the cached array.
            return this.LoadFields().ToArray();
        }

        /// <inheritdoc/>
        IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields()
        {
            return this.GetFields();
        }

        /// <summary>Returns the data type info of an array type that has a
        /// rank of one and type represented by the current data type info.</summary>
        /// <returns>
        ///     An <see cref="OpcDataTypeInfo"/> object that has a rank of 1 and the
        ///     current type as the element type.
        /// </returns>
        public OpcDataTypeInfo MakeArrayType()
        {
            // Uses rank 0, which GetArrayRank reports as 1 and CreateArrayName turns into "[]".
            return new ArrayTypeInfo(this);
        }

        /// <inheritdoc/>
        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType()
        {
            return this.MakeArrayType();
        }

        /// <summary>Returns the data type info of an array type that has the
        /// specified number of dimensions and type represented by the current
        /// data type info.</summary>
        /// <param name="rank">The rank of the array type.</param>
        /// <returns>
        ///     An <see cref="OpcDataTypeInfo"/> that has rank dimensions and
        ///     the current type as the element type.
        /// </returns>
        public OpcDataTypeInfo MakeArrayType(int rank)
        {
            return new ArrayTypeInfo(this, rank);
        }

        /// <inheritdoc/>
        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(int rank)
        {
            return this.MakeArrayType(rank);
        }

        /// <returns>
        ///     The browse name, declared type or underlying type of the current
        ///     data type info.
        /// </returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        public override string ToString()
        {
            var name = this.Name;

            // The name takes precedence; the CLR type is only used for unnamed types.
            if (!OpcName.IsNullOrEmpty(name))
                return name.Value;

            var clrType = this.UnderlyingType;

            if (clrType == null)
                return base.ToString();

            return clrType.ToString();
        }

        /// <summary>
        /// Gets a collection of all information for all fields.
        /// </summary>
        protected virtual IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            // Subclasses override this; a null return is stored as a null cache and read as an
            // empty array.
            return new OpcDataFieldInfo[0];
        }

        /// <summary>
        /// Gets the Common Language Runtime (CLR) type that underlies the data type
        /// if the type is native supported by OPC.
        /// </summary>
        protected virtual Type GetUnderlyingType()
        {
            Type clrType = null;

            var typeId = this.TypeId;

            // A null ID skips all ID-based lookups and goes straight to the name and shape
            // fallbacks.
            if (!typeId.IsNull)
            {
                var encoding = this.Encoding;
                var encodingType = this.TypeDictionary.EncodingType;

                // Falls back to the default encoding of the dictionary's encoding type when no
                // declared encoding matches.
                if (encoding == null)
                {
                    encoding = OpcEncoding.Default(encodingType);
                }

                // The stack's registry is tried first, then this library's own type resolution.
                clrType = ResolveSystemType(typeId, encoding);

                if (clrType == null)
                {
                    if (OpcData.TryResolveType(typeId, encoding, out Type encodedType))
                    {
                        clrType = encodedType;
                    }

                }
            }


            string typeName = this.Name.Value;

            // Name-based lookup tries three conventions in this order: an Opc-prefixed type in
            // Opc.DaldaNix, then Opc.Ua, then an Opc-prefixed type in Opc.Ua. The first match wins.
            if (clrType == null && !String.IsNullOrEmpty(typeName))
            {
                clrType = Type.GetType("Opc.DaldaNix.Opc" + typeName);

                if (clrType == null)
                {
                    clrType = Type.GetType("Opc.Ua." + typeName);
                }
                if (clrType == null)
                {
                    clrType = Type.GetType("Opc.Ua.Opc" + typeName);
                }
            }


            // The last fallbacks depend on the type's shape. An enum is checked first, so an enum
            // that is also opaque still resolves to Int32.
            if (clrType == null)
            {
                if (this.IsEnum)
                {
                    // Return System.Int32 for any enumeration type.
                    clrType = typeof(Int32);
                }
                else if (this.IsOpaque && !this.IsStruct)
                {
                    // Return System.Byte[] for any opaque encoded type.
                    clrType = typeof(Byte[]);
                }
                else if (this.IsStruct)
                {
                    // Return OpcDataObject for any data struct type.
                    clrType = typeof(OpcDataObject);
                }
            }

            return clrType;
        }

        private OpcDataFieldInfo[] LoadFields()
        {
            if (this.fieldCache == null)
            {
                var fieldsCore = this.GetFieldsCore();
                // The fields are copied to an array once, so a lazy sequence from GetFieldsCore is
                // enumerated only a single time.
                this.fieldCache = fieldsCore == null
                    ? null
                    : System.Linq.Enumerable.ToArray<OpcDataFieldInfo>(fieldsCore);
            }
            return this.fieldCache ?? Array.Empty<OpcDataFieldInfo>();
        }

        /// <summary>
        /// Describes an array of another type info and reuses that type's dictionary and ID; the
        /// element type drives byte order, system-type status and the CLR type.
        /// </summary>
        internal sealed class ArrayTypeInfo : OpcDataTypeInfo
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly OpcDataTypeInfo elementType;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly int rank;

            public ArrayTypeInfo(OpcDataTypeInfo elementType) :
                base(elementType?.TypeDictionary, elementType?.TypeId,
                    CreateArrayName(elementType, 0))
            {
                // The base constructor has already thrown for a null element when it checks the
                // dictionary, so this check is reached only with a non-null element.
                if (elementType == null)
                    throw new ArgumentNullException(nameof(elementType));

                this.elementType = elementType;
                // Rank 0 means an array made without a rank; it behaves as rank 1 but keeps the
                // distinction for CLR array creation.
                this.rank = 0;
            }

            public ArrayTypeInfo(OpcDataTypeInfo elementType, int rank) :
                base(elementType?.TypeDictionary, elementType?.TypeId,
                    CreateArrayName(elementType, rank))
            {
                // Rank must be between 1 and 32; 32 is the largest rank a CLR array can have.
                if (rank < 1 || rank > 32)
                    throw new ArgumentOutOfRangeException(nameof(rank), rank, "1 <= rank <= 32");

                this.elementType = elementType;
                this.rank = rank;
            }

            public override OpcByteOrder? ByteOrder
            {
                get
                {
                    return this.elementType.ByteOrder;
                }
            }

            public override bool IsArray
            {
                get
                {
                    return true;
                }
            }

            public override bool IsEnum
            {
                get
                {
                    return false;
                }
            }

            public override bool IsOpaque
            {
                get
                {
                    return false;
                }
            }

            public override bool IsPrimitive
            {
                get
                {
                    return false;
                }
            }

            public override bool IsStruct
            {
                get
                {
                    return false;
                }
            }

            public override bool IsSystemType
            {
                get
                {
                    return this.elementType.IsSystemType;
                }
            }

            internal static OpcName CreateArrayName(IOpcDataTypeInfo elementType, int rank)
            {
                var elementTypeName = elementType?.Name;

                // An element without a name gives the generic name "Array" in the default
                // namespace.
                if (OpcName.IsNullOrEmpty(elementTypeName))
                    return OpcNamespace.Default.GetName("Array");

                string arrayName = "[]";

                if (rank == 1)
                {
                    arrayName = "[]";
                }
                else if (rank > 1)
                {
                    // Rank 3 gives "[,,]", so an element named Foo becomes "Foo[,,]" in the
                    // element's namespace.
                    arrayName = "[" + new string(',', rank - 1) + "]";
                }

                return elementTypeName.Namespace.GetName(elementTypeName.Value + arrayName);
            }

            public override int GetArrayRank()
            {
                if (this.rank == 0)
                    return 1;

                return this.rank;
            }

            public override OpcDataTypeInfo GetElementType()
            {
                return this.elementType;
            }

            protected override Type GetUnderlyingType()
            {
                var clrType = this.elementType.UnderlyingType;

                if (clrType == null)
                    return null;

                int rank = this.GetArrayRank();

                // Rank 1 uses MakeArrayType() to get a vector such as Int32[]; MakeArrayType(1)
                // would give a multi-dimensional array of rank 1, which is a different CLR type.
                if (rank == 1)
                    return clrType.MakeArrayType();

                return clrType.MakeArrayType(rank);
            }
        }

        /// <summary>
        /// Backs the Empty property: null ID and null name, and always reports IsEmpty.
        /// </summary>
        private sealed class EmptyTypeInfo : OpcDataTypeInfo
        {
            public EmptyTypeInfo(OpcDataTypeDictionary typeDictionary)
                : base(typeDictionary, OpcNodeId.Null, OpcName.Null)
            {
            }

            public override bool IsEmpty
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Stands for a type that could not be resolved, keeping whichever ID or XML name was
        /// known.
        /// </summary>
        private sealed class UnknownTypeInfo : OpcDataTypeInfo
        {
            public UnknownTypeInfo(OpcDataTypeDictionary typeDictionary)
                : base(typeDictionary, OpcNodeId.Null, OpcName.Null)
            {
            }

            public UnknownTypeInfo(OpcDataTypeDictionary typeDictionary, OpcNodeId typeId)
                : base(typeDictionary, typeId, OpcName.Null)
            {
            }

            public UnknownTypeInfo(OpcDataTypeDictionary typeDictionary, XmlQualifiedName xmlName)
                : base(typeDictionary, OpcNodeId.Null, (OpcName)xmlName?.Name)
            {
                // The given XML name is stored as is; the XmlName getter recomputes it only if it
                // is null or has no namespace.
                this.XmlName = xmlName;
            }

            public override bool IsUnknown
            {
                get
                {
                    return true;
                }
            }

            [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
            public override string ToString()
            {
                var name = this.Name;
                var clrType = this.UnderlyingType;

                // "(Unknown)" is shown only when both the name and the CLR type are missing.
                if (OpcName.IsNullOrEmpty(name) && clrType == null)
                    return "(Unknown)";

                return base.ToString();
            }
        }
    }
}
