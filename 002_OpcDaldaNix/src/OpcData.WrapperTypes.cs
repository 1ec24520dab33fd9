using System;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public abstract partial class OpcData
	{
		/// <summary>
		/// Gets the wrapper type of the specified type.
		/// </summary>
		/// <param name="type">Type used to get the wrapper type.</param>
		/// <returns>The wrapper type of the specified type.</returns>
		internal static Type ToWrapperType(Type type)
		{
			ArgumentGuard.a(type, "type", false);

			//  1. Get base type for by-ref types
			if (type.IsByRef) {
				type = type.GetElementType();
			}

			//  2. Get base type for arrays
			Type scalarType = type;
			if (type.IsArray) {
				scalarType = type.GetElementType();
			}

			//  3. Get wrapper type for types not yet wrapped
			if (!UaTypeConverter.IsGenericTypeOf(scalarType, typeof(OpcData.EncodeableWrapper<>))) {
				// int? and int map to the same wrapper.
				scalarType = Nullable.GetUnderlyingType(scalarType) ?? scalarType;
				// Types that already implement IEncodeable are kept as they are.
				if (!UaTypeConverter.ImplementsInterface(scalarType, typeof(IEncodeable))) {
					if (scalarType.IsClass) {
						scalarType = typeof(OpcData.EncodeableWrapper<>).MakeGenericType(scalarType);
					}
					else {
						// Value types are wrapped as Nullable so the wrapper can hold null. For
						// example int becomes EncodeableWrapper<int?>, and int[,] becomes
						// EncodeableWrapper<int?>[,].
						scalarType = typeof(OpcData.EncodeableWrapper<>).MakeGenericType(typeof(Nullable<>).MakeGenericType(scalarType));
					}
				}
				if (type.IsArray) {
					var arrayRank = type.GetArrayRank();
					// Rank 1 uses MakeArrayType() because MakeArrayType(1) would yield a
					// non-vector array type.
					if (arrayRank == 1) {
						scalarType = scalarType.MakeArrayType();
					}
					else {
						//  Multidimensional array
						scalarType = scalarType.MakeArrayType(arrayRank);
					}
				}
				type = scalarType;
			}

			return type;
		}
		internal static Type GetWrapperType<T>()
		{
			return ToWrapperType(typeof(T));
		}
		/// <summary>
		/// Gets the unwrapped type of the specified type.
		/// </summary>
		/// <param name="type">Type used to get the unwrapped type.</param>
		/// <returns>The unwrapped type of the specified type.</returns>
		internal static Type ToUnwrappedType(Type type)
		{
			ArgumentGuard.a(type, "type", false);

			//  1. Get base type for by-ref types
			if (type.IsByRef) {
				type = type.GetElementType();
			}

			//  2. Get base type for arrays
			Type scalarType = type;
			if (type.IsArray) {
				scalarType = type.GetElementType();
			}

			//  3. Get base type for wrapper types
			if (UaTypeConverter.IsGenericTypeOf(scalarType, typeof(OpcData.EncodeableWrapper<>)) || UaTypeConverter.IsGenericSubclassOf(scalarType, typeof(OpcData.EncodeableWrapper<>))) {
				scalarType = scalarType.GetGenericArguments()[0];
				if (UaTypeConverter.IsGenericTypeOf(scalarType, typeof(Nullable<>))) {
					scalarType = scalarType.GetGenericArguments()[0];
				}
				if (type.IsArray) {
					var arrayRank = type.GetArrayRank();
					if (arrayRank == 1) {
						scalarType = scalarType.MakeArrayType();
					}
					else {
						//  Multidimensional array
						scalarType = scalarType.MakeArrayType(arrayRank);
					}
				}
				type = scalarType;
			}

			return type;
		}
		internal static Type GetUnwrappedType<T>()
		{
			return ToUnwrappedType(typeof(T));
		}
		/// <summary>
		/// Gets data type information for the specified type.
		/// </summary>
		/// <returns>Type information of the specified type.</returns>
		internal static OpcDataTypeInfo GetTypeInfoFor<T>()
		{
			return GetTypeInfoInNamespace<T>(UaTypeConverter.GetDataTypeId(typeof(T)));
		}
		/// <summary>
		/// Gets the data type information of the specified type name.
		/// </summary>
		/// <param name="typeId">The type identifier used for resolving.</param>
		/// <returns>Type information of the specified type name.</returns>
		internal static OpcDataTypeInfo GetTypeInfoInNamespace<T>(OpcNodeId typeId)
		{
			var dataTypeRootName = typeId.Namespace.GetName(UaTypeConverter.GetTypeDisplayName(typeof(T)));
			return GetOrCreateTypeInfo<T>(typeId, dataTypeRootName);
		}
		internal static OpcDataTypeInfo GetOrCreateTypeInfo<T>(OpcNodeId typeId, OpcName dataTypeRootName)
		{
			OpcDataTypeInfo dataType = null;
			//  1. Try to resolve the type using type attributes
			if (typeId == null) {
				dataType = GetTypeInfo(typeof(T));
			}
			else {
				//  1.1. Attempt to lookup the data type by its node identifier
				dataType = GetTypeInfo(typeId) ?? GetTypeInfo(typeof(T));
			}

			//  2. Create and add a new data type information from the type.
			if (dataType == null) {
				// Unknown types are registered on demand with no encodings, and only into the
				// default system.
				var typeEntry = OpcReflectedDataType.Define<T>(typeId, dataTypeRootName, Array.Empty<OpcEncoding>());
				dataType = OpcDataTypeSystem.GetBinaryInstance().AddType(typeEntry);
			}
			return dataType;
		}
	}
}
