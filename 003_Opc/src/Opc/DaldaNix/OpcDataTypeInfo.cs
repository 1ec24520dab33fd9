using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Describes an OPC UA data type.
	/// </summary>
	public abstract class OpcDataTypeInfo : IOpcType, IOpcDataTypeInfo
	{
		#region Static Members

		/// <summary>
		/// Created lazily on first read of Empty; the field is volatile so a finished instance is
		/// seen by other threads, but two threads may each create one and the last write wins.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static volatile OpcDataTypeInfo emptyInstance;

		/// <summary>
		/// Contains an empty OPC UA data type.
		/// </summary>
		public static OpcDataTypeInfo Empty
		{
			get
			{
				if (emptyInstance == null)
				{
					// Bound to the empty dictionary, so Empty never belongs to a real dictionary.
					emptyInstance = new EmptyTypeInfo( OpcDataTypeDictionary.Empty );
				}

				return emptyInstance;
			}
		}

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		private OpcDataFieldInfo[] fieldCache;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		private Type underlyingTypeCache;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		private XmlQualifiedName xmlNameCache;
		private readonly OpcDataTypeInfo baseType;
		private readonly OpcByteOrder? byteOrder;
		private readonly string documentation;
		private readonly bool isArray;
		private readonly bool isEnum;
		private readonly bool isOpaque;
		private readonly bool isPrimitive;
		private readonly bool isStruct;
		private readonly OpcName name;
		private readonly long? size;
		private readonly long? sizeInBits;
		private readonly OpcNodeId typeId;
		private readonly OpcDataTypeDictionary typeDictionary;
		private bool flag;

		/// <summary>
		/// Reports IsEmpty as true even though it is built like an unknown type, with a null id and
		/// a null name.
		/// </summary>
		private sealed class EmptyTypeInfo : OpcDataTypeInfo
		{
			public EmptyTypeInfo(OpcDataTypeDictionary typeDictionary) : base( typeDictionary, OpcNodeId.Null, OpcName.Null )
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
		/// Stands for a type that could not be resolved, whether it has no details, only a node id,
		/// or only an XML name.
		/// </summary>
		private sealed class UnknownTypeInfo : OpcDataTypeInfo
		{
			public UnknownTypeInfo(OpcDataTypeDictionary typeDictionary) : base( typeDictionary, OpcNodeId.Null, OpcName.Null )
			{
			}

			public UnknownTypeInfo(OpcDataTypeDictionary typeDictionary, OpcNodeId typeId)

				: base( typeDictionary, typeId, OpcName.Null )
			{
			}

			/// <summary>
			/// The name is taken from the local part of the XML name, and the full qualified name
			/// is kept so XmlName keeps the original namespace.
			/// </summary>
			public UnknownTypeInfo(OpcDataTypeDictionary typeDictionary, XmlQualifiedName xmlName)

				: base( typeDictionary, OpcNodeId.Null, (OpcName)xmlName?.Name )
			{
				XmlName = xmlName;
			}

			public override bool IsUnknown
			{
				get
				{
					return true;
				}
			}

			/// <inheritdoc />
			public override string ToString()
			{
				var typeName = Name;
				var underlyingType = UnderlyingType;

				// Gives "Unknown" only when there is neither a name nor a resolved .NET type;
				// otherwise the base text is used.
				if (OpcName.IsNullOrEmpty( typeName ) && underlyingType == null)
				{
					return "Unknown";
				}

				return base.ToString();
			}
		}

		/// <summary>
		/// Rank 0 means a plain one-dimensional array written "[]", while rank 1 is written "[*]".
		/// GetArrayRank reports both as 1.
		/// </summary>
		internal sealed class ArrayTypeInfo : OpcDataTypeInfo
		{
			[DebuggerBrowsable( DebuggerBrowsableState.Never )]
			private readonly OpcDataTypeInfo elementType;

			[DebuggerBrowsable( DebuggerBrowsableState.Never )]
			private readonly int rank;

			/// <summary>
			/// The base constructor runs before this guard, so a null element type reaches the base
			/// null checks first; the null-conditional calls keep BuildArrayName from throwing
			/// there.
			/// </summary>
			public ArrayTypeInfo(OpcDataTypeInfo elementType)

				: base( elementType?.TypeDictionary, elementType?.TypeId, BuildArrayName( elementType, 0 ) )
			{
				Guard.ThrowIfNullDeep( elementType, "elementType", false );

				this.elementType = elementType;
				this.rank = 0;
			}

			public ArrayTypeInfo(OpcDataTypeInfo elementType, int rank)

				: base( elementType?.TypeDictionary, elementType?.TypeId, BuildArrayName( elementType, rank ) )
			{
				// Rank is limited to 1 through 32, which matches the most dimensions a .NET array
				// can have.
				Guard.ThrowIfOutOfRange( rank, "rank", 1, 32 );

				this.elementType = elementType;
				this.rank = rank;
			}

			/// <inheritdoc />
			public override OpcByteOrder? ByteOrder
			{
				get
				{
					return elementType.ByteOrder;
				}
			}

			/// <inheritdoc />
			public override bool IsArray
			{
				get
				{
					return true;
				}
			}

			/// <inheritdoc />
			public override bool IsEnum
			{
				get
				{
					return false;
				}
			}

			/// <inheritdoc />
			public override bool IsOpaque
			{
				get
				{
					return false;
				}
			}

			/// <inheritdoc />
			public override bool IsPrimitive
			{
				get
				{
					return false;
				}
			}

			/// <inheritdoc />
			public override bool IsStruct
			{
				get
				{
					return false;
				}
			}

			/// <inheritdoc />
			public override bool IsSystemType
			{
				get
				{
					return elementType.IsSystemType;
				}
			}

			internal static OpcName BuildArrayName(IOpcDataTypeInfo elementType, int rank)
			{
				var elementTypeName = elementType?.Name;

				if (OpcName.IsNullOrEmpty( elementTypeName ))
				{
					return OpcNamespace.Default.GetName( "Array" );
				}

				var arrayTypeName = "[]";

				if (rank == 1)
				{
					arrayTypeName = "[*]";
				}
				else if (rank > 1)
				{
					// One comma per extra dimension, so rank 3 gives "Int32[,,]".
					arrayTypeName = "[" + new string( ',', rank - 1 ) + "]";
				}

				// The array name stays in the element's namespace, so "Int32" becomes "Int32[]"
				// with rank 0 and "Int32[*]" with rank 1.
				return elementTypeName.Namespace.GetName( elementTypeName.Value + arrayTypeName );
			}

			/// <inheritdoc />
			public override int GetArrayRank()
			{
				if (rank == 0)
				{
					return 1;
				}

				return rank;
			}

			/// <inheritdoc />
			public override OpcDataTypeInfo GetElementType()
			{
				return elementType;
			}

			protected override Type GetUnderlyingType()
			{
				var elementUnderlyingType = elementType.UnderlyingType;
				if (elementUnderlyingType == null)
				{
					return null;
				}

				var arrayRank = GetArrayRank();
				// Rank 1 goes through MakeArrayType() so it builds the single-dimension zero-based
				// array type (int[]), not the one-dimension multi-dim form that MakeArrayType(1)
				// would give.
				if (arrayRank == 1)
				{
					return elementUnderlyingType.MakeArrayType();
				}
				else
				{
					return elementUnderlyingType.MakeArrayType( arrayRank );
				}
			}
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcDataTypeInfo"/> class.
		/// </summary>
		/// <param name="typeDictionary">
		/// The OPC UA data type dictionary that contains
		/// information about the data type.
		/// </param>
		/// <param name="typeId">
		/// The <see cref="OpcNodeId"/> that uniquely identifies the data type.
		/// </param>
		/// <param name="name">
		/// The <see cref="OpcName"/> that identifies the data type.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="typeDictionary"/>, <paramref name="typeId"/>, or <paramref name="name"/> is <see langword="null"/>.
		/// </exception>
		internal OpcDataTypeInfo(OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name)
		{
			// The id and name are checked deeply, so callers must pass OpcNodeId.Null and
			// OpcName.Null rather than null.
			Guard.ThrowIfNullDeep( typeDictionary, "typeDictionary", false );
			Guard.ThrowIfNullDeep( typeId, "typeId", false );
			Guard.ThrowIfNullDeep( name, "name", false );

			this.typeDictionary = typeDictionary;
			this.typeId = typeId;
			this.name = name;
		}

		#region Properties

		/// <summary>
		/// Gets the <see cref="OpcDataTypeInfo"/> that represents the direct base type.
		/// </summary>
		public virtual OpcDataTypeInfo BaseType
		{
			get
			{
				return baseType;
			}
		}

		/// <inheritdoc />
		IOpcDataTypeInfo IOpcDataTypeInfo.BaseType
		{
			get
			{
				return BaseType;
			}
		}

		/// <inheritdoc />
		public virtual OpcByteOrder? ByteOrder
		{
			get
			{
				return byteOrder;
			}
		}

		/// <summary>
		/// Gets the category of the type.
		/// </summary>
		public OpcTypeCategory Category
		{
			get
			{
				return OpcTypeCategory.DataType;
			}
		}

		/// <summary>
		/// Gets the optional list of additional type attributes.
		/// </summary>
		public virtual string[] CustomAttributes
		{
			get
			{
				return Array.Empty<string>();
			}
		}

		/// <summary>
		/// Gets the optional type documentation.
		/// </summary>
		public virtual string Documentation
		{
			get
			{
				return documentation;
			}
		}

		/// <summary>
		/// Gets the OPC UA encoding for this type.
		/// </summary>
		public OpcEncoding Encoding
		{
			get
			{
				// Picks from the encodings this type declares, using the dictionary's encoding
				// type; the base class declares none.
				return EncodingSelector.Select<OpcEncoding>( OpcEncoding.Of( TypeDictionary.EncodingType, Encodings ) );
			}
		}

		/// <summary>
		/// Gets a value that specifies how the content of the data type maybe encoded.
		/// </summary>
		public virtual OpcEncodingMask EncodingMask
		{
			get
			{
				var fields = LoadFields();
				// A field counts as switched by a mask bit only when its switch has a bit other
				// than -1; name-based switches do not make a mask.
				var hasDataFieldSwitches = System.Linq.Enumerable.Any( fields, field => (field.Switch?.Bit ?? -1) != -1 );
				if (hasDataFieldSwitches)
				{
					return OpcEncodingMask.Default;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the encodings supported by this type.
		/// </summary>
		public virtual OpcEncoding[] Encodings
		{
			get
			{
				return Array.Empty<OpcEncoding>();
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is an array.
		/// </summary>
		public virtual bool IsArray
		{
			get
			{
				return isArray;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is an empty, <see langword="null"/> instance.
		/// </summary>
		public virtual bool IsEmpty
		{
			get
			{
				// Both the name and the id must be null; an unknown type that has either one is
				// not empty.
				return Name.IsNull && TypeId.IsNull;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is an enumeration.
		/// </summary>
		public virtual bool IsEnum
		{
			get
			{
				return isEnum;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is an opaque type.
		/// </summary>
		public virtual bool IsOpaque
		{
			get
			{
				return isOpaque;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is a primitive type
		/// such as <see cref="Boolean"/> or <see cref="Int32"/>.
		/// </summary>
		public virtual bool IsPrimitive
		{
			get
			{
				return isPrimitive;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is an structure.
		/// </summary>
		public virtual bool IsStruct
		{
			get
			{
				return isStruct;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the type is defined by the OPC UA standards.
		/// </summary>
		public virtual bool IsSystemType
		{
			get
			{
				// True when the node id maps to an OPC UA built-in type; a type without node
				// content maps to Null and counts as not a system type.
				var builtInType = Opc.Ua.TypeInfo.GetBuiltInType( ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>( TypeId )?.Content );
				return builtInType != Opc.Ua.BuiltInType.Null;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the specified type is an unknown type.
		/// </summary>
		public virtual bool IsUnknown
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the <see cref="OpcName"/> that identifies this type.
		/// </summary>
		public OpcName Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the size (in bytes) of the type or <see langword="null"/> if its unknown.
		/// </summary>
		public virtual long? Size
		{
			get
			{
				return size;
			}
		}

		/// <summary>
		/// Gets the size (in bits) of the type or <see langword="null"/> if its unknown.
		/// </summary>
		public virtual long? SizeInBits
		{
			get
			{
				return sizeInBits;
			}
		}

		/// <summary>
		/// Gets the <see cref="OpcNodeId"/> that uniquely identifies this type.
		/// </summary>
		public OpcNodeId TypeId
		{
			get
			{
				return typeId;
			}
		}

		/// <summary>
		/// Gets the OPC UA data type dictionary that contains information about this type.
		/// </summary>
		public OpcDataTypeDictionary TypeDictionary
		{
			get
			{
				return typeDictionary;
			}
		}

		/// <summary>
		/// Gets a <see cref="Type"/> that represents this OPC UA data type.
		/// </summary>
		public Type UnderlyingType
		{
			get
			{
				// A null result is not cached, so unresolved types repeat the lookup on every
				// read.
				if (underlyingTypeCache == null)
				{
					underlyingTypeCache = GetUnderlyingType();
				}

				return underlyingTypeCache;
			}
		}

		/// <summary>
		/// Gets the <see cref="XmlQualifiedName"/> that identifies this type in XML.
		/// </summary>
		public XmlQualifiedName XmlName
		{
			get
			{
				// A cached name without a namespace is computed again, so a name cached before the
				// dictionary's namespace was known is rebuilt later.
				if (xmlNameCache == null || xmlNameCache.Namespace.Length == 0)
				{
					if (IsArray)
					{
						// Arrays take the XML name of their element type.
						xmlNameCache = GetElementType()?.XmlName;
					}
					else
					{
						xmlNameCache = GetXmlName( Name.Value, TypeDictionary );
					}
				}

				return xmlNameCache;
			}
			protected set
			{
				xmlNameCache = value;
			}
		}

		internal virtual bool GetFlag()
		{
			return flag;
		}

		internal virtual void SetFlag(bool value)
		{
			flag = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Builds an <see cref="XmlQualifiedName"/> object from the values
		/// contained in the specified <paramref name="name"/> and <paramref name="xmlNamespace"/>.
		/// </summary>
		/// <param name="name">
		/// The XML qualified name.
		/// </param>
		/// <param name="xmlNamespace">
		/// The XML namespace.
		/// </param>
		/// <returns>
		/// A new <see cref="XmlQualifiedName"/> instance initialized to the specified
		/// parameter values.
		/// </returns>
		public static XmlQualifiedName GetXmlName(string name, string xmlNamespace)
		{
			// With no namespace, the name is created unqualified instead of with an empty
			// namespace.
			if (string.IsNullOrEmpty( xmlNamespace ))
			{
				return new XmlQualifiedName( name );
			}

			return new XmlQualifiedName( name, xmlNamespace );
		}

		/// <summary>
		/// Builds an <see cref="XmlQualifiedName"/> object from the values
		/// contained in the specified <paramref name="name"/> and <paramref name="namespace"/>.
		/// </summary>
		/// <param name="name">
		/// The XML qualified name.
		/// </param>
		/// <param name="namespace">
		/// The OPC UA namespace.
		/// </param>
		/// <returns>
		/// A new <see cref="XmlQualifiedName"/> instance initialized to the specified
		/// parameter values.
		/// </returns>
		public static XmlQualifiedName GetXmlName(string name, OpcNamespace @namespace)
		{
			var namespaceUri = OpcDataTypeDictionary.GetXmlNamespace( @namespace );

			return GetXmlName( name, namespaceUri );
		}

		/// <summary>
		/// Builds an <see cref="XmlQualifiedName"/> object from the values
		/// contained in the specified <paramref name="name"/> and <paramref name="typeDictionary"/>.
		/// </summary>
		/// <param name="name">
		/// The XML qualified name.
		/// </param>
		/// <param name="typeDictionary">
		/// The type dictionary.
		/// </param>
		/// <returns>
		/// A new <see cref="XmlQualifiedName"/> instance initialized to the specified
		/// parameter values.
		/// </returns>
		public static XmlQualifiedName GetXmlName(string name, OpcDataTypeDictionary typeDictionary)
		{
			var xmlNamespace = typeDictionary?.XmlNamespace;

			return GetXmlName( name, xmlNamespace );
		}

		internal static OpcDataTypeInfo CreateEmpty(OpcDataTypeDictionary typeDictionary)
		{
			return new EmptyTypeInfo( typeDictionary );
		}

		internal static OpcDataTypeInfo CreateUnknown(OpcDataTypeDictionary typeDictionary)
		{
			return new UnknownTypeInfo( typeDictionary );
		}

		internal static OpcDataTypeInfo CreateFromId(OpcDataTypeDictionary typeDictionary, OpcNodeId typeId)
		{
			return new UnknownTypeInfo( typeDictionary, typeId );
		}

		internal static OpcDataTypeInfo CreateFromXmlName(OpcDataTypeDictionary typeDictionary, XmlQualifiedName xmlName)
		{
			return new UnknownTypeInfo( typeDictionary, xmlName );
		}

		/// <summary>
		/// Asks the stack's global encodeable factory for a type registered under this id and
		/// encoding, then unwraps it to the type the client exposes.
		/// </summary>
		private static Type FindSystemType(OpcNodeId typeId, OpcEncoding encoding)
		{
			var expandedTypeId = typeId.ToExpandedNodeId();
			var systemType = Opc.Ua.EncodeableFactory.GlobalFactory?.GetSystemType( expandedTypeId, (Opc.Ua.EncodingType)encoding.Type );

			if (systemType != null)
			{
				systemType = OpcData.ToUnwrappedType( systemType );
			}

			return systemType;
		}
		#endregion

		/// <summary>
		/// When overridden in a derived class, this returns the count of array ranks
		/// or <c>1</c> if array has no multiple dimensions.
		/// </summary>
		/// <returns>
		/// The count of array ranks or <c>1</c> if array has no multiple dimensions.
		/// </returns>
		/// <exception cref="ArgumentException">
		/// The current type is not an array.
		/// </exception>
		public virtual int GetArrayRank()
		{
			// Only array types override this; every other type throws.
			throw new ArgumentException( "The current type is not an array." );
		}

		/// <summary>
		/// When overridden in a derived class, returns the element-type of
		/// the data type if its an array or <see langword="null"/> otherwise.
		/// </summary>
		/// <returns>
		/// The element-type of the data type if its an array or
		/// <see langword="null"/> otherwise.
		/// </returns>
		public virtual OpcDataTypeInfo GetElementType()
		{
			return null;
		}

		/// <inheritdoc />
		IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType()
		{
			return GetElementType();
		}

		/// <summary>
		/// Returns the member field with the specified <paramref name="name"/>.
		/// </summary>
		/// <param name="name">
		/// The name of the data field.
		/// </param>
		/// <returns>
		/// An <see cref="OpcDataFieldInfo"/> object that represents
		/// the data field with the specified <paramref name="name"/>
		/// or <see langword="null"/> if no field with the specified
		/// name could be found.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="name"/> is <see langword="null"/>.
		/// </exception>
		public OpcDataFieldInfo GetField(string name)
		{
			Guard.ThrowIfNullDeep( name, "name", false );

			var fields = LoadFields();
			foreach (var currentField in fields)
			{
				// Matching is ordinal and case-sensitive, and the first field with the name wins
				// if there are duplicates.
				if (string.Equals( currentField.Name, name, StringComparison.Ordinal ))
				{
					return currentField;
				}
			}

			return null;
		}

		/// <inheritdoc />
		IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name)
		{
			return GetField( name );
		}

		/// <summary>
		/// Returns an array of <see cref="OpcDataFieldInfo"/> objects
		/// that represents the members declared in the type.
		/// </summary>
		/// <returns>
		/// An array of <see cref="OpcDataFieldInfo"/> objects
		/// that represents the members declared in the type.
		/// </returns>
		public OpcDataFieldInfo[] GetFields()
		{
			var fields = LoadFields();

			// Returns a copy so callers cannot change the cached field array.
			return fields.ToArray();
		}

		/// <inheritdoc />
		IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields()
		{
			var fields = GetFields();

			return fields;
		}

		/// <summary>
		/// Returns an array of <see cref="OpcDataFieldInfo"/> objects
		/// that represents the members declared in the type.
		/// </summary>
		/// <returns>
		/// An array of <see cref="OpcDataFieldInfo"/> objects
		/// that represents the members declared in the type.
		/// </returns>
		protected virtual IEnumerable<OpcDataFieldInfo> GetFieldsCore()
		{
			yield break;
		}

		/// <summary>
		/// Gets an array type that represents a array with the current
		/// data type as the array element type.
		/// </summary>
		/// <returns>
		/// An <see cref="OpcDataTypeInfo"/> object that represents an array type.
		/// </returns>
		public OpcDataTypeInfo MakeArrayType()
		{
			return new ArrayTypeInfo( this );
		}

		/// <inheritdoc />
		IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType()
		{
			return MakeArrayType();
		}

		/// <summary>
		/// Gets an array type that represents a multi-dimensional array with the current
		/// data type as the array element type.
		/// </summary>
		/// <param name="rank">
		/// The rank of the multi-dimensional array.
		/// </param>
		/// <returns>
		/// A <see cref="OpcDataTypeInfo"/> object that represents a multi-dimensional array type
		/// with the specified <paramref name="rank"/>.
		/// </returns>
		public OpcDataTypeInfo MakeArrayType(int rank)
		{
			return new ArrayTypeInfo( this, rank );
		}

		/// <inheritdoc />
		IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(int rank)
		{
			return MakeArrayType( rank );
		}

		/// <summary>
		/// When overridden in a derived class returns the underlying type
		/// of the data type.
		/// </summary>
		/// <returns>
		/// The underlying type that represents the data type.
		/// </returns>
		protected virtual Type GetUnderlyingType()
		{
			Type underlyingType = null;

			var typeId = TypeId;
			if (!typeId.IsNull)
			{
				// The selected encoding is used if there is one, otherwise the default for the
				// dictionary's encoding type.
				var encoding = Encoding;
				var encodingType = TypeDictionary.EncodingType;

				if (encoding == null)
				{
					encoding = OpcEncoding.Default( encodingType );
				}

				// The order is the stack's registered type, then the client's resolver, then a
				// lookup by name, then fallbacks by kind.
				underlyingType = FindSystemType( typeId, encoding );
				if (underlyingType == null)
				{
					if (OpcData.TryResolveType( typeId, encoding, out var nativeType ))
					{
						underlyingType = nativeType;
					}
				}
			}

			var typeName = Name.Value;
			if (underlyingType == null && !string.IsNullOrEmpty( typeName ))
			{
				// Some types may already exist within the source code. In this case
				// we can lookup the deserialized type in our own library instead of
				// generating a similar type with the same name.

				underlyingType = Type.GetType( "Opc.Ua." + typeName );

				if (underlyingType == null)
				{
					underlyingType = Type.GetType( "Opc.DaldaNix." + typeName );
				}

				// When we haven't found a type at this point or it is declared in
				// the .NET framework itself, we can lookup the type there.

				if (underlyingType == null)
				{
					underlyingType = Type.GetType( "System." + typeName );
				}
			}

			// When we haven't found the underlying .NET data type for this
			// OPC UA type, we are going to fallback on standard .NET types.

			if (underlyingType == null)
			{
				// Enums fall back to int, opaque non-struct types to byte[], and structs to
				// OpcDataObject; anything else stays null.
				if (IsEnum)
				{
					underlyingType = typeof( int );
				}
				else if (IsOpaque && !IsStruct)
				{
					underlyingType = typeof( byte[] );
				}
				else if (IsStruct)
				{
					underlyingType = typeof( OpcDataObject );
				}
			}

			return underlyingType;
		}

		public override string ToString()
		{
			var typeName = Name;

			if (!OpcName.IsNullOrEmpty( typeName ))
			{
				return typeName.Value;
			}

			var underlyingType = UnderlyingType;
			if (underlyingType == null)
			{
				return base.ToString();
			}

			return underlyingType.ToString();
		}

		/// <summary>
		/// Retrieves and caches all field/property members inside this data type.
		/// </summary>
		/// <returns>
		/// An array of <see cref="OpcDataFieldInfo"/> objects that represents
		/// the data fields of the type.
		/// </returns>
		private OpcDataFieldInfo[] LoadFields()
		{
			if (fieldCache == null)
			{
				// A null result from GetFieldsCore leaves the cache null, so it is asked again
				// next time, while an empty result is cached.
				fieldCache = GetFieldsCore()?.ToArray();
			}

			return fieldCache ?? Array.Empty<OpcDataFieldInfo>();
		}
	}
}
