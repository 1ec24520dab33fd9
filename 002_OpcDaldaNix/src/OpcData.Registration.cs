using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public abstract partial class OpcData
	{
		/// <summary>
		/// Unwraps the specified value.
		/// </summary>
		/// <param name="value">The value to unwrap.</param>
		/// <returns>The unwrapped value.</returns>
		internal static object UnwrapValue(object value)
		{
			return OpcData.UnwrapValueAs(value, null);
		}
		/// <summary>
		/// Unwraps the specified value.
		/// </summary>
		/// <param name="value">The value to unwrap.</param>
		/// <param name="type">The actual type to be returned.</param>
		/// <returns>The unwrapped value.</returns>
		internal static object UnwrapValueAs(object value, Type type)
		{
			if (type == null) {
				// Without an explicit type the runtime type of the value is used, or object when
				// the value is null.
				type = value?.GetType() ?? typeof(object);
			}
			if (value == null) {
				// A null value unwraps to default(T) for value types and to null for reference
				// types.
				return CreateDefaultInstance(type);
			}
			var arrayValue = value as Array;
			// Only arrays whose element type implements IValueHolder are unwrapped element by
			// element; other arrays are returned unchanged.
			if (arrayValue != null && UaTypeConverter.ImplementsInterface(ValueConversions.GetContainedType<Array>(arrayValue), typeof(IValueHolder))) {
				return UnwrapArray(type, arrayValue);
			}
			var otherValue = value as IValueHolder;
			if (otherValue != null) {
				return otherValue.Value;
			}
			return value;
		}
		/// <summary>
		/// Wraps the specified value.
		/// </summary>
		/// <param name="value">The value to wrap.</param>
		/// <returns>The wrapped value.</returns>
		internal static object WrapValue(object value)
		{
			return WrapValueAs(value, null);
		}
		/// <summary>
		/// Wraps the specified value.
		/// </summary>
		/// <param name="value">The value to wrap.</param>
		/// <param name="type">The actual type of the value.</param>
		/// <returns>The wrapped value.</returns>
		internal static object WrapValueAs(object value, Type type)
		{
			if (type == null) {
				type = value?.GetType() ?? typeof(object);
			}
			if (value == null) {
				// A null value wraps to an empty wrapper for value types, whose Value stays null,
				// and to null for reference types.
				return CreateInitialInstance(type);
			}

			//  1. Create initial value
			Array arrayValue = value as Array;
			if (arrayValue != null) {
				return OpcData.WrapArray(type, arrayValue);
			}
			return WrapScalar(value, type);
		}
		/// <summary>
		/// Unwraps the elements of the specified array.
		/// </summary>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The array that represents the specified type.</returns>
		private static object UnwrapArray(Type type, Array value)
		{
			var targetType = ToUnwrappedType(type);

			//  1. Resolve base type in case we have an array
			var scalarType = targetType;
			if (targetType.IsArray) {
				scalarType = targetType.GetElementType();
			}

			//  2. Create the array instance using simple reflection
			if (value.Rank == 1) {
				//		  1-dimension array
				return OpcData.UnwrapSingleDimensionArray(value, scalarType);
			}
			else {
				//		  n-dimension array
				return OpcData.UnwrapMultiDimensionArray(value, scalarType);
			}
		}
		/// <summary>
		/// Unwraps the elements of the specified one-dimensional array.
		/// </summary>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The object that represents the specified type.</returns>
		private static Array UnwrapSingleDimensionArray(Array array, Type type)
		{
			// Elements that are not IValueHolder, null included, leave the default value in their
			// slot of the new array.
			int length = array.Length;
			//  Create the new array
			var newArray = Array.CreateInstance(type, length);

			for (int index = 0; index < length; index++) {
				var dataObject = array.GetValue(index) as IValueHolder;
				if (dataObject != null) {
					newArray.SetValue(dataObject.Value, index);
				}
			}
			return newArray;
		}
		/// <summary>
		/// Unwraps the elements of the specified n-dimensional array.
		/// </summary>
		/// <param name="array">Array instance used to create new type instances.</param>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The array that represents the specified type.</returns>
		private static Array UnwrapMultiDimensionArray(Array array, Type type)
		{
			int rank = array.Rank;

			//  Get dimensions
			var r_dimensions = new long[rank];
			// Long dimensions let the Array.CreateInstance and GetValue overloads that take long[]
			// be used.
			int index;
			for (index = 0; index < rank; index++) {
				r_dimensions[index] = array.GetLongLength(index);
			}

			//  Per-dimension indexes
			var r_indexes = new long[rank];
			//  Create the new array
			var newArray = Array.CreateInstance(type, r_dimensions);

			//  Copy values
			for (int i = 0; i < newArray.Length; i++) {
				var dataObject = array.GetValue(r_indexes) as IValueHolder;
				if (dataObject != null) {
					newArray.SetValue(dataObject.Value, r_indexes);
				}
				// increment the per-dimension indexes
				r_indexes[r_indexes.Length - 1]++;
				// The index vector advances like an odometer. The last dimension is bumped, and
				// each dimension that reaches its length resets to zero and carries into the one
				// before it. For a 2x3 array the order is [0,0], [0,1], [0,2], [1,0] and so on.
				for (index = rank - 1; index >= 0; index--) {
					if (r_indexes[index] > 0 && r_indexes[index] < r_dimensions[index]) {
						break;
					}
					r_indexes[index] = 0;
					if (index > 0) {
						r_indexes[index - 1]++;
					}
				}
			}
			return newArray;
		}
		/// <summary>
		/// Creates default instance for the specific type.
		/// </summary>
		/// <param name="type">Type to create default instance of.</param>
		/// <returns>An instance of the type created or <c>null</c> if the type cannot be created.</returns>
		private static object CreateDefaultInstance(Type type)
		{
			//  1. Get scalar type
			var scalarType = ToUnwrappedType(type);
			//  2. The object is a value-type: attempt to create a new instance
			if (scalarType.IsValueType) {
				// A value type always has a parameterless constructor, so this never returns null.
				return Activator.CreateInstance(scalarType);
			}
			return null;
		}
		/// <summary>
		/// Wraps the elements of the specified array.
		/// </summary>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The object that represents the specified type.</returns>
		private static object WrapArray(Type type, Array value)
		{
			var targetType = ToWrapperType(type);

			//  1. Resolve base type in case we have an array
			var scalarType = targetType;
			if (targetType.IsArray) {
				scalarType = targetType.GetElementType();
			}

			//  2. Create the array instance using simple reflection
			if (value.Rank == 1) {
				//		  1-dimension array
				return OpcData.WrapSingleDimensionArray(value, scalarType);
			}
			else {
				//		  n-dimension array
				return OpcData.WrapMultiDimensionArray(value, scalarType);
			}
		}
		/// <summary>
		/// Wraps the elements of the specified one-dimensional array.
		/// </summary>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The array that represents the specified type.</returns>
		private static Array WrapSingleDimensionArray(Array array, Type type)
		{
			int length = array.Length;
			//  Create the new array
			var newArray = Array.CreateInstance(type, length);
			//  Copy values
			for (int index = 0; index < length; index++) {
				var arrayElement = array.GetValue(index);
				// Every element, null included, is wrapped in a fresh element wrapper. The cast
				// relies on the element type implementing IValueHolder.
				var dataObject = Activator.CreateInstance(type) as IValueHolder;
				dataObject.Value = arrayElement;
				newArray.SetValue(dataObject, index);
			}
			return newArray;
		}
		/// <summary>
		/// Wraps the elements of the specified n-dimensional array.
		/// </summary>
		/// <param name="array">Array instance used to create new type instances.</param>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The array that represents the specified type.</returns>
		private static Array WrapMultiDimensionArray(Array array, Type type)
		{
			int rank = array.Rank;

			//  Get dimensions
			var r_dimensions = new long[rank];
			int index;
			for (index = 0; index < rank; index++) {
				r_dimensions[index] = array.GetLongLength(index);
			}

			//  Per-dimension indexes
			var r_indexes = new long[rank];
			//  Create the new array
			var newArray = Array.CreateInstance(type, r_dimensions);
			//  Copy values
			for (int elementIndex = 0; elementIndex < array.Length; elementIndex++) {
				// Uses the same odometer walk as UnwrapMultiDimensionArray, bounded by the source
				// element count.
				var arrayElement = array.GetValue(r_indexes);
				var dataObject = Activator.CreateInstance(type) as IValueHolder;
				dataObject.Value = arrayElement;
				newArray.SetValue(dataObject, r_indexes);
				// increment the per-dimension indexes
				r_indexes[r_indexes.Length - 1]++;
				for (index = rank - 1; index >= 0; index--) {
					if (r_indexes[index] > 0 && r_indexes[index] < r_dimensions[index]) {
						break;
					}
					r_indexes[index] = 0;
					if (index > 0) {
						r_indexes[index - 1]++;
					}
				}
			}
			return newArray;
		}
		/// <summary>
		/// Wraps a scalar for the specified type.
		/// </summary>
		/// <param name="type">Type used to create new type instances.</param>
		/// <returns>The object that represents the specified type.</returns>
		private static object WrapScalar(object value, Type type)
		{
			// ToWrapperType turns a value type into a Nullable wrapper, for example int into
			// EncodeableWrapper<int?>.
			var newValue = Activator.CreateInstance(ToWrapperType(type)) as IValueHolder;
			newValue.Value = value;
			return newValue;
		}
		/// <summary>
		/// Creates initial data type instance for the specified type.
		/// </summary>
		/// <param name="type">Type used to create new type instance.</param>
		/// <returns>The object that represents the specified type.</returns>
		private static object CreateInitialInstance(Type type)
		{
			var objectType = type;

			//  1. Value-type: attempt to create a new instance
			if (objectType.IsValueType) {
				// A value type yields an empty wrapper; a reference type yields null.
				return Activator.CreateInstance(ToWrapperType(objectType));
			}

			//  2. Reference-type: return nothing
			return null;
		}
		/// <summary>
		/// Registers the specified data type.
		/// </summary>
		public static void RegisterType<T>()
		{
			RegisterType(typeof(T));
		}
		/// <summary>
		/// Registers the specified data type.
		/// </summary>
		/// <param name="dataType">The data type to register.</param>
		public static void RegisterType(Type dataType)
		{
			ArgumentGuard.a(dataType, "dataType", false);

			//  1. Resolve type identifier
			var typeId = UaTypeConverter.GetDataTypeId(dataType);
			// Registration without an explicit id needs an id declared on the type itself.
			if (typeId == null) {
				//  2. The data type does not define a node identifier
				throw new ArgumentException(ResourceStringCache.Lookup(414777475) + UaTypeConverter.GetTypeDisplayName(dataType) + ResourceStringCache.Lookup(414777534));
			}

			//  3. Register the type
			RegisterType(dataType, typeId);
		}
		/// <summary>
		/// Registers the data type using the specified data type identifier.
		/// </summary>
		/// <param name="dataTypeId">The data type identifier to use.</param>
		public static void RegisterType<T>(OpcNodeId dataTypeId)
		{
			ArgumentGuard.a(dataTypeId, "typeId", false);
			RegisterTypeCore(typeof(T), dataTypeId, (OpcName)UaTypeConverter.GetTypeDisplayName(typeof(T)));
		}
		/// <summary>
		/// Registers the data type using the specified data type identifier.
		/// </summary>
		/// <param name="dataType">The data type to register.</param>
		/// <param name="dataTypeId">The data type identifier to use.</param>
		public static void RegisterType(Type dataType, OpcNodeId dataTypeId)
		{
			ArgumentGuard.a(dataType, "dataType", false);
			ArgumentGuard.a(dataTypeId, "typeId", false);
			RegisterTypeCore(dataType, dataTypeId, (OpcName)UaTypeConverter.GetTypeDisplayName(dataType));
		}
		/// <summary>
		/// Registers the data type using the specified data type identifier and encodings.
		/// </summary>
		/// <param name="dataTypeId">The data type identifier to use.</param>
		/// <param name="dataTypeEncodings">The data type encodings to use.</param>
		public static void RegisterType<T>(OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings)
		{
			ArgumentGuard.a(dataTypeId, "typeId", false);
			ArgumentGuard.a(dataTypeEncodings, "dataTypeEncodings", true);
			RegisterType(typeof(T), dataTypeId, dataTypeEncodings);
		}
		/// <summary>
		/// Registers the data type using the specified data type identifier and encodings.
		/// </summary>
		/// <param name="dataType">The data type to register.</param>
		/// <param name="dataTypeId">The data type identifier to use.</param>
		/// <param name="dataTypeEncodings">The data type encodings to use.</param>
		public static void RegisterType(Type dataType, OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings)
		{
			ArgumentGuard.a(dataType, "dataType", false);
			ArgumentGuard.a(dataTypeId, "typeId", false);
			ArgumentGuard.a(dataTypeEncodings, "dataTypeEncodings", true);

			RegisterTypeCore(dataType, dataTypeId, (OpcName)UaTypeConverter.GetTypeDisplayName(dataType), dataTypeEncodings);
		}
		/// <summary>
		/// Registers the data types defined in the specified assembly.
		/// </summary>
		/// <param name="assembly">The assembly containing the data types.</param>
		public static void RegisterTypes(Assembly assembly)
		{
			ArgumentGuard.a(assembly, "assembly", false);
			RegisterTypes(AssemblyTypeLister.a(assembly));
		}
		/// <summary>
		/// Registers the data types in the specified enumeration.
		/// A type with a shorter namespace is registered first.
		/// </summary>
		/// <param name="dataTypes">The data types to register.</param>
		public static void RegisterTypes(IEnumerable<Type> dataTypes)
		{
			ArgumentGuard.a(dataTypes, "dataTypes", false);
			// Types are ordered by namespace length so that shorter namespaces register first.
			// OrderBy is stable, so types with equal lengths keep their input order.
			foreach (var dataType in UaTypeConverter.FilterTypes(dataTypes, IsRegistrableType).OrderBy(type => type.Namespace.Length)) {
				RegisterType(dataType);
			}
		}
		/// <summary>
		/// Registers the specified data types.
		/// </summary>
		/// <param name="dataType">The data type to register.</param>
		/// <param name="dataTypes">Additional data types.</param>
		public static void RegisterTypes(Type dataType, params Type[] dataTypes)
		{
			ArgumentGuard.a(dataType, "dataType", false);
			ArgumentGuard.a(dataTypes, "dataTypes", false);
			RegisterTypes(new Type[] { dataType }.Concat(dataTypes));
		}
		/// <summary>
		/// Unregisters the data type.
		/// </summary>
		public static void UnregisterType<T>()
		{
			OpcData.UnregisterEncodeableType(typeof(T));
		}
		/// <summary>
		/// Unregisters the data type using the specified data type identifier.
		/// </summary>
		/// <param name="dataTypeId">The data type identifier to use.</param>
		public static void UnregisterType<T>(OpcNodeId dataTypeId)
		{
			ArgumentGuard.a(dataTypeId, "typeId", false);
			UnregisterTypeCore(typeof(T), dataTypeId);
		}
		/// <summary>
		/// Unregisters the data type using the specified data type identifier and encodings.
		/// </summary>
		/// <param name="dataTypeId">The data type identifier to use.</param>
		/// <param name="dataTypeEncodings">The data type encodings to use.</param>
		public static void UnregisterType<T>(OpcNodeId dataTypeId, params OpcEncoding[] dataTypeEncodings)
		{
			ArgumentGuard.a(dataTypeId, "typeId", false);
			ArgumentGuard.a(dataTypeEncodings, "dataTypeEncodings", true);
			UnregisterTypeCore(typeof(T), dataTypeId, dataTypeEncodings);
		}
		/// <summary>
		/// Unregisters the data types defined in the specified assembly.
		/// </summary>
		/// <param name="assembly">The assembly containing the data types.</param>
		public static void UnregisterTypes(Assembly assembly)
		{
			ArgumentGuard.a(assembly, "assembly", false);
			UnregisterTypes(AssemblyTypeLister.a(assembly));
		}
		/// <summary>
		/// Unregisters the data types in the specified enumeration including their nested types.
		/// </summary>
		/// <param name="dataTypes">The data types to unregister.</param>
		public static void UnregisterTypes(IEnumerable<Type> dataTypes)
		{
			ArgumentGuard.a(dataTypes, "dataTypes", false);
			// Nested types are visited recursively even when the outer type itself is not
			// registrable.
			foreach (var dataType in dataTypes) {
				if (dataType == null)
					continue;
				if (IsRegistrableType(dataType)) {
					OpcData.UnregisterEncodeableType(dataType);
				}
				UnregisterTypes(UaTypeConverter.GetNestedTypesSafe(dataType));
			}
		}
		/// <summary>
		/// Unregisters the specified data types.
		/// </summary>
		/// <param name="dataType">The data type to unregister.</param>
		/// <param name="dataTypes">Additional data types.</param>
		public static void UnregisterTypes(Type dataType, params Type[] dataTypes)
		{
			ArgumentGuard.a(dataType, "dataType", false);
			ArgumentGuard.a(dataTypes, "dataTypes", false);
			UnregisterTypes(new Type[] { dataType }.Concat(dataTypes));
		}
		/// <summary>
		/// Adds the data type encodings of all registered data types to the encodeable factory using the specified resolver.
		/// </summary>
		/// <param name="resolver">The namespace resolver to use.</param>
		internal static void RegisterEncodeableTypes(IOpcNamespaceResolver resolver)
		{
			ArgumentGuard.a(resolver, "resolver", false);
			var encodeableFactory = EncodeableFactory.GlobalFactory;
			// Ids are resolved through the resolver, so namespace-relative ids map to the current
			// namespace table before being added to the global factory.
			foreach (var dataTypeInfo in OpcDataTypeSystem.GetBinaryInstance().SnapshotTypes().Concat(OpcDataTypeSystem.GetXmlInstance().SnapshotTypes())) {
				var dataType = dataTypeInfo.UnderlyingType;
				if (dataType == null)
					continue;

				var scalarType = ToWrapperType(dataType);
				// Both the data type id and every encoding id map to the same wrapper type.
				foreach (var encodingId in new OpcNodeId[] { dataTypeInfo.TypeId }.Concat(dataTypeInfo.Encodings.Select(encodingInfo => encodingInfo.Id)).ToArray()) {
					var encodingIdNode = encodingId.Resolve(resolver).GetExpandedNodeId();
					encodeableFactory.AddEncodeableType(encodingIdNode, scalarType);
				}
			}
		}
		/// <summary>
		/// Unregisters the specified type using its own data type identifier.
		/// </summary>
		/// <param name="type">The type that should be removed.</param>
		internal static void UnregisterEncodeableType(Type type)
		{
			ArgumentGuard.a(type, "type", false);
			var typeId = UaTypeConverter.GetDataTypeId(type);
			if (typeId != null) {
				UnregisterTypeCore(type, typeId);
			}
		}
		/// <summary>
		/// Registers the data type using the specified data type identifier and the encodings defined by the type.
		/// </summary>
		/// <param name="dataType">The data type to register.</param>
		/// <param name="typeId">The data type identifier to use.</param>
		/// <param name="typeName">The name of the data type.</param>
		private static void RegisterTypeCore(Type dataType, OpcNodeId typeId, OpcName typeName)
		{
			var dataTypeEncodings = UaTypeConverter.GetEncodings(dataType);
			// Enums may omit encodings; every other type must declare at least one.
			if (!dataType.IsEnum && dataTypeEncodings.Length == 0) {
				//  1. The data type does not define any encodings
				throw new ArgumentException(ResourceStringCache.Lookup(414777475) + UaTypeConverter.GetTypeDisplayName(dataType) + ResourceStringCache.Lookup(414778258));
			}

			//  2. Register the type
			RegisterTypeCore(dataType, typeId, typeName, dataTypeEncodings);
		}
		/// <summary>
		/// Registers the data type using the specified data type identifier and encodings.
		/// </summary>
		/// <param name="dataType">The data type to register.</param>
		/// <param name="typeId">The data type identifier to use.</param>
		/// <param name="typeName">The name of the data type.</param>
		/// <param name="dataTypeEncodings">The data type encodings to use.</param>
		private static void RegisterTypeCore(Type dataType, OpcNodeId typeId, OpcName typeName, OpcEncoding[] dataTypeEncodings)
		{
			// These constructor checks match what CreateInstance calls later, so registration
			// fails early instead of creation failing silently.
			if (dataType.IsClass) {
				if (dataType.IsSubclassOf(typeof(OpcData))) {
					if (dataType.GetConstructor(new[] { typeof(IOpcDataStore) }) == null) {
						//  1. The data type does not define a data store constructor
						throw new ArgumentException(ResourceStringCache.Lookup(414778105) + UaTypeConverter.GetTypeDisplayName(dataType) + ResourceStringCache.Lookup(414778094));
					}
				}
				else if (dataType.GetConstructor(Type.EmptyTypes) == null) {
					//  1. The data type does not define a default constructor
					throw new ArgumentException(ResourceStringCache.Lookup(414778105) + UaTypeConverter.GetTypeDisplayName(dataType) + ResourceStringCache.Lookup(414777982));
				}
			}
			//  2. Instantiate data type description
			var dataTypeInfo = OpcReflectedDataType.Define(dataType, typeId, typeName, dataTypeEncodings);

			// A null result leaves the data type systems and the factory untouched.
			if (dataTypeInfo == null)
				return;

			var defaultDataTypeSystem = OpcDataTypeSystem.GetBinaryInstance();
			var binaryDataTypeSystem = OpcDataTypeSystem.GetXmlInstance();

			//  3. Register type description in data type systems
			if (dataType.IsEnum) {
				defaultDataTypeSystem.AddType(dataTypeInfo);
				binaryDataTypeSystem.AddType(dataTypeInfo);
			}
			else {
				for (int index = 0; index < dataTypeEncodings.Length; index++) {
					var dataTypeEncoding = dataTypeEncodings[index];
					if (dataTypeEncoding == null)
						continue;

					// Binary encodings add the type to the binary system and XML encodings to the XML
					// system. Other encoding types add it nowhere.
					switch (dataTypeEncoding.Type) {
						case OpcEncodingType.Binary: {
								defaultDataTypeSystem.AddType(dataTypeInfo);
								break;
							}
						case OpcEncodingType.Xml: {
								binaryDataTypeSystem.AddType(dataTypeInfo);
								break;
							}
					}
				}
			}
			//  4. Register type factory
			var encodingIdNodes = new[] { typeId }.Concat(dataTypeEncodings.Select(obj => obj.Id)).ToArray();
			var encodeableType = dataType;

			// Enums are registered unwrapped; everything else is registered through its
			// EncodeableWrapper.
			if (!encodeableType.IsEnum) {
				encodeableType = ToWrapperType(dataType);
			}
			var encodeableFactory = EncodeableFactory.GlobalFactory;
			for (int index = 0; index < encodingIdNodes.Length; index++) {
				var encodingIdNode = encodingIdNodes[index].GetExpandedNodeId();
				encodeableFactory.AddEncodeableType(encodingIdNode, encodeableType);
			}
		}
		/// <summary>
		/// Unregisters the data type using the specified data type identifier and the encodings defined by the type.
		/// </summary>
		/// <param name="dataType">The data type to unregister.</param>
		/// <param name="typeId">The data type identifier to use.</param>
		private static void UnregisterTypeCore(Type dataType, OpcNodeId typeId)
		{
			var dataTypeEncodings = UaTypeConverter.GetEncodings(dataType);
			UnregisterTypeCore(dataType, typeId, dataTypeEncodings);
		}
		/// <summary>
		/// Unregisters the data type using the specified data type identifier and encodings.
		/// </summary>
		/// <param name="dataType">The data type to unregister.</param>
		/// <param name="typeId">The data type identifier to use.</param>
		/// <param name="dataTypeEncodings">The data type encodings to use.</param>
		private static void UnregisterTypeCore(Type dataType, OpcNodeId typeId, OpcEncoding[] dataTypeEncodings)
		{
			// Types that were never registered are ignored.
			var dataTypeInfo = OpcReflectedDataType.Of(dataType);
			if (dataTypeInfo == null)
				return;

			OpcReflectedDataType.Undefine(dataType);

			var defaultDataTypeSystem = OpcDataTypeSystem.GetBinaryInstance();
			var binaryDataTypeSystem = OpcDataTypeSystem.GetXmlInstance();

			//  1. Remove type description from data type systems
			if (dataType.IsEnum) {
				defaultDataTypeSystem.RemoveType(dataTypeInfo);
				binaryDataTypeSystem.RemoveType(dataTypeInfo);
			}
			else {
				for (int index = 0; index < dataTypeEncodings.Length; index++) {
					var dataTypeEncoding = dataTypeEncodings[index];
					if (dataTypeEncoding == null)
						continue;

					switch (dataTypeEncoding.Type) {
						case OpcEncodingType.Binary: {
								defaultDataTypeSystem.RemoveType(dataTypeInfo);
								break;
							}
						case OpcEncodingType.Xml: {
								binaryDataTypeSystem.RemoveType(dataTypeInfo);
								break;
							}
					}
				}
			}
			//  2. Remove type factory
			var encodingIdNodes = new[] { typeId }.Concat(dataTypeEncodings.Select(obj => obj.Id)).ToArray();
			var encodeableFactory = EncodeableFactory.GlobalFactory;
			for (int index = 0; index < encodingIdNodes.Length; index++) {
				var encodingIdNode = encodingIdNodes[index].GetExpandedNodeId();
				encodeableFactory.RemoveEncodeableType(encodingIdNode);
			}
		}
	}
}
