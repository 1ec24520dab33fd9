using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// The base class of all dynamic OPC data objects.
	/// </summary>
	[OpcDataType(OpcDataTypeId.Structure)]
	public abstract partial class OpcData
	{
		private IOpcDataStore _dataStore;

		/// <summary>
		/// Initializes the global state of the <see cref="OpcData"/> class.
		/// </summary>
		static OpcData()
		{
			// The resolver is installed once per process in the static constructor, so every
			// factory lookup that misses falls through to the TypeResolve event. It returns the
			// wrapper type because the factory can only instantiate IEncodeable types.
			EncodeableFactory.TypeResolver = (typeId, encodingType) => {
				Type dataType = null;
				// When no encoding type is given, every encoding of the id is tried in the order
				// OpcEncoding.All returns them, and the first type that resolves wins.
				if (encodingType == null) {
					var encodings = OpcEncoding.All((OpcNodeId)typeId);
					for (int index = 0; index < encodings.Length; index++) {
						if (TryResolveType((OpcNodeId)typeId, encodings[index], out dataType)) {
							return ToWrapperType(dataType);
						}
					}
				}
				else {
					var encoding = new OpcEncoding((OpcNodeId)typeId, (OpcEncodingType)encodingType.Value);
					if (TryResolveType((OpcNodeId)typeId, encoding, out dataType)) {
						return ToWrapperType(dataType);
					}
				}
				// Null tells the factory that the id is unknown here.
				return null;
			};
			// The XML name is taken from a DataContractAttribute first. Without one it falls back
			// to the XML encoding namespace, then the data type id namespace, and finally the CLR
			// namespace.
			EncodeableFactory.XmlNameResolver = type => {
				// Unwrap first so the attributes of the user type are read rather than those of
				// EncodeableWrapper.
				type = ToUnwrappedType(type);
				var dataContractAttribute = AttributeExtensions.GetAttribute<DataContractAttribute>(type);
				if (dataContractAttribute == null) {
					var namespaceId = OpcEncoding.Xml(UaTypeConverter.GetEncodings(type))?.Namespace?.Value;
					if (namespaceId == null) {
						namespaceId = UaTypeConverter.GetDataTypeId(type)?.Namespace?.Value;
						if (namespaceId == null) {
							return new XmlQualifiedName(UaTypeConverter.GetTypeDisplayName(type), type.Namespace);
						}
					}
					return new XmlQualifiedName(UaTypeConverter.GetTypeDisplayName(type), namespaceId);
				}
				// A DataContract without a Name still supplies the namespace; only the local name
				// falls back to the display name.
				if (string.IsNullOrEmpty(dataContractAttribute.Name)) {
					return new XmlQualifiedName(UaTypeConverter.GetTypeDisplayName(type), dataContractAttribute.Namespace);
				}
				return new XmlQualifiedName(dataContractAttribute.Name, dataContractAttribute.Namespace);
			};
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="OpcData"/> class.
		/// </summary>
		/// <param name="dataStore">The data store of the OPC data.</param>
		[Binding]
		protected OpcData(IOpcDataStore dataStore)
		{
			ArgumentGuard.a(dataStore, "dataStore", false);
			this._dataStore = dataStore;
		}
		/// <summary>
		/// Occurs when OPC data type information must be resolved.
		/// </summary>
		public static event OpcTypeResolveEventHandler TypeResolve;
		/// <summary>
		/// Creates data type instance for the specified node.
		/// </summary>
		/// <param name="typeId">Node representing the type definition.</param>
		/// <param name="encoding">Encoding used to parse data.</param>
		/// <param name="dataStore">Data store used to create a new type instance.</param>
		/// <returns>Data type instance for the specified node.</returns>
		internal static object CreateObjectFor(OpcNodeId typeId, OpcEncoding encoding, IOpcDataStore dataStore)
		{
			ArgumentGuard.a(typeId, "typeId", false);
			ArgumentGuard.a(encoding, "encoding", false);
			ArgumentGuard.a(dataStore, "dataStore", false);
			//  1. Attempt to create type using OpcDataTypeInfo
			var result = CreateObjectFromTypeInfo(typeId, encoding, dataStore);
			// Registered type information takes precedence. The TypeResolve event is raised only
			// when no data type system knows the id or the encoding.
			if (result == null) {
				//  2. Invoke TypeResolve event to resolve type
				if (TryResolveType(typeId, encoding, out var underlyingType)) {
					//  3. Create type from resolved type
					result = CreateInstance(underlyingType, dataStore);
				}
			}
			return result;
		}
		/// <summary>
		/// Resolves the underlying type for the specified OPC data.
		/// </summary>
		/// <param name="typeId">The type identifier of the OPC data.</param>
		/// <param name="encoding">The encoding of the OPC data.</param>
		/// <param name="underlyingType">Returns the underlying dynamic type of the data.</param>
		/// <returns><c>true</c> if the underlying type could be resolved; otherwise <c>false</c>.</returns>
		internal static bool TryResolveType(OpcNodeId typeId, OpcEncoding encoding, out Type underlyingType)
		{
			ArgumentGuard.a(typeId, "typeId", false);
			ArgumentGuard.a(encoding, "encoding", false);
			underlyingType = null;
			var eventArgs = new OpcTypeResolveEventArgs(typeId, encoding);
			// The invocation list is walked by hand so that the handlers after the first one that
			// sets ResolvedType are never called.
			var eventHandler = TypeResolve?.GetInvocationList();
			if (eventHandler != null) {
				for (int index = 0; index < eventHandler.Length; index++) {
					// Handlers receive a null sender and share one event args instance.
					eventHandler[index].DynamicInvoke(null, eventArgs);
					underlyingType = eventArgs.ResolvedType;
					if (underlyingType != null) {
						break;
					}
				}
			}
			return underlyingType != null;
		}
		/// <summary>
		/// Creates data type instance for the specified node.
		/// </summary>
		/// <param name="typeId">Node representing the type definition.</param>
		/// <param name="encoding">Encoding used to parse data.</param>
		/// <param name="dataStore">Data store used to create a new type instance.</param>
		/// <returns>Data type instance for the specified node.</returns>
		private static object CreateObjectFromTypeInfo(OpcNodeId typeId, OpcEncoding encoding, IOpcDataStore dataStore)
		{
			object result = null;
			// Lookup by type id comes before lookup by encoding.
			var dataType = GetTypeInfo(typeId);
			if (dataType == null) {
				dataType = GetTypeInfo(encoding);
			}
			if (dataType != null) {
				var underlyingType = dataType.UnderlyingType;
				if (underlyingType != null) {
					result = CreateInstance(underlyingType, dataStore);
				}
			}
			return result;
		}
		/// <summary>
		/// Creates a data type instance for the specified type.
		/// </summary>
		/// <param name="dataType">The base type of the new data type instance.</param>
		/// <param name="dataStore">The object's data store.</param>
		/// <returns>The created data type instance.</returns>
		private static object CreateInstance(Type dataType, IOpcDataStore dataStore)
		{
			object result = null;
			// Unwrapping first means a wrapper type handed in by the factory produces the user
			// object rather than another wrapper.
			var underlyingType = ToUnwrappedType(dataType);
			//  1. Attempt to create OPC data instance
			try {
				var dataObjectType = typeof(OpcData);
				// OpcData subclasses are built through their data store constructor; any other
				// type needs a public parameterless constructor, which is what RegisterTypeCore
				// checks for.
				if (underlyingType.IsSubclassOf(dataObjectType)) {
					result = Activator.CreateInstance(underlyingType, dataStore);
				}
				else {
					result = Activator.CreateInstance(underlyingType);
				}
			}
			catch (Exception) {
			}
			// Any constructor failure is swallowed and yields null, which callers treat as
			// unresolvable.
			return result;
		}
		/// <summary>
		/// Gets data store of this OPC data object.
		/// </summary>
		protected internal IOpcDataStore DataStore {
			get { return _dataStore; }
		}
		/// <summary>
		/// Sets the data store containing the property values of this data object.
		/// </summary>
		/// <param name="dataStore"></param>
		private void SetDataStore(IOpcDataStore dataStore)
		{
			_dataStore = dataStore;
		}
		/// <summary>
		/// Determines whether the specified type is registerable by OpcData.
		/// </summary>
		/// <returns><c>true</c> if the type is registerable; otherwise <c>false</c>.</returns>
		internal static bool IsRegistrableType(Type type)
		{
			if (type == null)
				return false;
			// Enums qualify without an encoding attribute and other types need
			// OpcDataTypeEncodingAttribute. All must be concrete and carry OpcDataTypeAttribute.
			var validEnum = type.IsEnum || AttributeExtensions.IsAttributeDefined<OpcDataTypeEncodingAttribute>(type);
			return !type.IsAbstract && validEnum && AttributeExtensions.IsAttributeDefined<OpcDataTypeAttribute>(type);
		}
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A a new object that is a copy of this instance.</returns>
		protected internal virtual object DeepCopy()
		{
			// The copy gets a store of its own, so field values set through either stay apart.
			var copy = (OpcData)this.MemberwiseClone();
			var dataStore = this._dataStore as DynamicStructure;
			if (dataStore != null) {
				copy.SetDataStore(dataStore.Copy());
			}
			return copy;
		}
		/// <summary>
		/// Creates a shallow copy of the current <see cref="OpcData"/> object.
		/// </summary>
		/// <returns>A shallow copy of the current <see cref="OpcData"/> object.</returns>
		protected internal virtual object ShallowCopy()
		{
			return this.MemberwiseClone();
		}
		/// <summary>
		/// Gets the underlying type registered for the specified data type identifier.
		/// </summary>
		/// <param name="typeId">The identifier of the data type.</param>
		/// <returns>The underlying type or <c>null</c> if there is none.</returns>
		public static Type GetType(OpcNodeId typeId)
		{
			ArgumentGuard.a(typeId, "typeId", false);
			return GetTypeInfo(typeId)?.UnderlyingType;
		}
		/// <summary>
		/// Gets the data type information of the specified type.
		/// </summary>
		/// <returns>The data type information or <c>null</c> if there is none.</returns>
		public static OpcDataTypeInfo GetTypeInfo<T>()
		{
			return GetTypeInfo(typeof(T));
		}
		/// <summary>
		/// Gets the data type information of the specified encoding.
		/// </summary>
		/// <param name="encoding">The encoding of the data type.</param>
		/// <returns>The data type information or <c>null</c> if there is none.</returns>
		public static OpcDataTypeInfo GetTypeInfo(OpcEncoding encoding)
		{
			ArgumentGuard.a(encoding, ResourceStringCache.Lookup(414794914), false);
			// The systems are searched in the order Default, Binary, Xml, and the first hit wins.
			var dataType = OpcDataTypeSystem.Default.GetType(encoding);
			if (dataType == null) {
				dataType = OpcDataTypeSystem.Binary.GetType(encoding);
			}
			if (dataType == null) {
				dataType = OpcDataTypeSystem.Xml.GetType(encoding);
			}
			return dataType;
		}
		/// <summary>
		/// Gets the data type information of the specified data type identifier.
		/// </summary>
		/// <param name="typeId">The identifier of the data type.</param>
		/// <returns>The data type information or <c>null</c> if there is none.</returns>
		public static OpcDataTypeInfo GetTypeInfo(OpcNodeId typeId)
		{
			ArgumentGuard.a(typeId, "typeId", false);
			var dataType = OpcDataTypeSystem.Default.GetType(typeId);
			if (dataType == null) {
				dataType = OpcDataTypeSystem.Binary.GetType(typeId);
			}
			if (dataType == null) {
				dataType = OpcDataTypeSystem.Xml.GetType(typeId);
			}
			return dataType;
		}
		/// <summary>
		/// Gets the data type information of the specified underlying type.
		/// </summary>
		/// <param name="underlyingType">The underlying type of the data type.</param>
		/// <returns>The data type information or <c>null</c> if there is none.</returns>
		public static OpcDataTypeInfo GetTypeInfo(Type underlyingType)
		{
			ArgumentGuard.a(underlyingType, ResourceStringCache.Lookup(414777905), false);
			OpcDataTypeInfo dataType = null;
			// A type id declared on the type wins over lookups by CLR type.
			var typeId = UaTypeConverter.GetDataTypeId(underlyingType);
			if (typeId != null) {
				dataType = GetTypeInfo(typeId);
			}
			if (dataType == null) {
				dataType = OpcDataTypeSystem.Default.GetType(underlyingType);
				if (dataType == null) {
					dataType = OpcDataTypeSystem.Binary.GetType(underlyingType);
				}
				if (dataType == null) {
					dataType = OpcDataTypeSystem.Xml.GetType(underlyingType);
				}
			}
			return dataType;
		}
		/// <summary>
		/// Creates a new data object of the specified data type.
		/// </summary>
		/// <param name="dataType">The data type of the new data object.</param>
		/// <returns>The new data object.</returns>
		public static OpcDataObject New(OpcDataTypeInfo dataType)
		{
			ArgumentGuard.a(dataType, "dataType", false);
			return new OpcDataObject(dataType);
		}
		/// <summary>
		/// Creates an array of new data objects of the specified data type.
		/// </summary>
		/// <param name="dataType">The data type of the new data objects.</param>
		/// <param name="length">The number of data objects to create.</param>
		/// <returns>The array of new data objects.</returns>
		public static OpcDataObject[] NewArray(OpcDataTypeInfo dataType, int length)
		{
			ArgumentGuard.a(dataType, "dataType", false);
			// A length of zero gives an empty array; a negative length throws from the array
			// allocation.
			var dataObjects = new OpcDataObject[length];
			for (int index = 0; index < length; index++) {
				dataObjects[index] = new OpcDataObject(dataType);
			}
			return dataObjects;
		}
	}
}
