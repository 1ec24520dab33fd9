using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Opc.Ua;
namespace Opc.DaldaNix
{
	/// <summary>
	/// Extension methods for <see cref="T:System.Type"/>.
	/// </summary>
	internal static class TypeExtensions
	{
		/// <summary>
		/// Returns the UA type which corresponds to the type.
		/// </summary>
		public static Type AsDaldaNixType(this Type type)
		{
			bool isDaldaNixType = default(bool);
			return type.AsDaldaNixType(out isDaldaNixType);
		}

		/// <summary>
		/// Returns the UA type which corresponds to the type and if the type is
		/// also a DALDANIX type.
		/// </summary>
		public static Type AsDaldaNixType(this Type type, out bool isDaldaNixType)
		{
			// A null type counts as matching and yields null, so callers can pass an absent type
			// without a check.
			isDaldaNixType = true;
			if (type == null)
			{
				return null;
			}
			if (type.IsByRef)
			{
				type = type.GetElementType();
			}
			Type elementaryType;
			bool isArray;
			bool isNullable;
			if (type.IsDaldaNixType(out elementaryType, out isArray, out isNullable))
			{
				return type;
			}
			isDaldaNixType = false;
			// Enums keep their own type, including any array or nullable wrapping, because they
			// need no mapping in either direction.
			if (elementaryType.IsEnum)
			{
				return type;
			}
			// The rank is read before the element type is swapped, because the rebuilt array must
			// keep the original rank, e.g. a DataValue[,] becomes OpcValue[,] and not OpcValue[].
			int arrayRank = 0;
			if (isArray)
			{
				arrayRank = type.GetArrayRank();
			}
			// The order of these checks matters: ExtensionObject implements IEncodeable, so it
			// must be matched first or it would be routed through OpcData.GetEncodedType instead
			// of staying as is.
			if (elementaryType == typeof(Opc.Ua.ExtensionObject))
			{
				type = typeof(Opc.Ua.ExtensionObject);
			}
			else if (elementaryType.Implements(typeof(Opc.Ua.IEncodeable)))
			{
				if (elementaryType == typeof(Opc.Ua.Range))
				{
					type = typeof(OpcValueRange);
				}
				else if (elementaryType == typeof(EUInformation))
				{
					type = typeof(OpcEngineeringUnitInfo);
				}
				else
				{
					type = OpcData.GetEncodedType(elementaryType);
				}
			}
			else if (elementaryType == typeof(DataValue))
			{
				type = typeof(OpcValue);
			}
			else if (elementaryType == typeof(QualifiedName))
			{
				type = typeof(OpcName);
			}
			else if (elementaryType == typeof(ExpandedNodeId))
			{
				type = typeof(OpcNodeId);
			}
			else if (elementaryType == typeof(LocalizedText))
			{
				type = typeof(OpcText);
			}
			else if (elementaryType == typeof(NodeId))
			{
				type = typeof(OpcNodeId);
			}
			else if (elementaryType == typeof(StatusCode))
			{
				type = typeof(OpcStatus);
			}
			else if (elementaryType == typeof(Uuid))
			{
				type = typeof(Guid);
			}
			else if (elementaryType == typeof(Variant))
			{
				type = typeof(object);
			}
			else if (elementaryType == typeof(Matrix))
			{
				type = typeof(object[,]);
			}
			else
			{
				type = elementaryType;
			}
			// Nullable is reapplied before the array wrap so that, for example, Uuid?[] is rebuilt
			// as Guid?[] rather than a nullable array.
			if (isNullable)
			{
				type = typeof(Nullable<>).MakeGenericType(new global::System.Type[1] { type });
			}
			if (isArray)
			{
				// MakeArrayType() with no rank gives a vector (T[]) while MakeArrayType(1) gives a
				// multi-dimensional rank-one array (T[*]), so rank 1 needs the separate call.
				if (arrayRank == 1)
				{
					type = type.MakeArrayType();
				}
				else
				{
					type = type.MakeArrayType(arrayRank);
				}
			}
			return type;
		}

		/// <summary>
		/// Returns the UA encodable type of the type.
		/// </summary>
		public static Type AsUaType(this Type type)
		{
			bool isUaType = default(bool);
			return type.AsUaType(out isUaType);
		}

		/// <summary>
		/// Returns the UA encodable type of the type and if the type is
		/// also a UA encodable type.
		/// </summary>
		public static Type AsUaType(this Type type, out bool isUaType)
		{
			isUaType = true;
			if (type == null)
			{
				return null;
			}
			if (type.IsByRef)
			{
				type = type.GetElementType();
			}
			// ByteString is handled before IsUaType because its elementary type would otherwise
			// not map to byte[]; a ByteString array likewise becomes a jagged byte[][].
			if (type == typeof(ByteString))
			{
				return typeof(byte[]);
			}
			if (type == typeof(ByteString[]))
			{
				return typeof(byte[][]);
			}
			Type elementaryType;
			bool isArray;
			bool isNullable;
			if (type.IsUaType(out elementaryType, out isArray, out isNullable))
			{
				return type;
			}
			isUaType = false;
			if (elementaryType.IsEnum)
			{
				return type;
			}
			int arrayRank = 0;
			if (isArray)
			{
				arrayRank = type.GetArrayRank();
			}
			if (elementaryType == typeof(OpcNodeId))
			{
				type = typeof(NodeId);
			}
			else if (elementaryType.Implements(typeof(IOpcContainer<>)))
			{
				type = elementaryType.GetGenericInterfaceArgument(typeof(IOpcContainer<>));
			}
			else if (elementaryType == typeof(Guid))
			{
				type = typeof(Uuid);
			}
			else if (elementaryType == typeof(Guid?))
			{
				type = typeof(Uuid?);
			}
			else if (elementaryType == typeof(Array))
			{
				type = typeof(Matrix);
			}
			else if (elementaryType == typeof(object))
			{
				type = typeof(Variant);
			}
			else
			{
				// Everything not matched above is resolved by OpcData; whatever it returns is then
				// rewrapped in the nullable and array shape of the input.
				type = OpcData.GetEncodableType(elementaryType);
			}
			if (isNullable)
			{
				type = typeof(Nullable<>).MakeGenericType(new global::System.Type[1] { type });
			}
			if (isArray)
			{
				if (arrayRank == 1)
				{
					type = type.MakeArrayType();
				}
				else
				{
					type = type.MakeArrayType(arrayRank);
				}
			}
			return type;
		}

		/// <summary>
		/// Returns the encoding mask of the data type type.
		/// </summary>
		public static OpcEncodingMask GetEncodingMask(this Type type)
		{
			return (type?.GetCustomAttribute<OpcDataTypeEncodingMaskAttribute>())?.GetEncodingMask();
		}

		/// <summary>
		/// Returns the encodings of the data type type.
		/// </summary>
		public static OpcEncoding[] GetEncodings(this Type type)
		{
			// Attributes whose GetEncoding returns null are dropped, so the result may be empty;
			// it is null only when the type itself is null.
			IEnumerable<OpcEncoding> source = type?.GetCustomAttributes<OpcDataTypeEncodingAttribute>()
				.Select(encodingAttribute => new KeyValuePair<OpcDataTypeEncodingAttribute, OpcEncoding>(encodingAttribute, encodingAttribute.GetEncoding()))
				.Where(pair => pair.Value != null)
				.Select(pair => pair.Value);
			if (source != null)
			{
				return source.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Returns the data type node id of the data type type.
		/// </summary>
		public static OpcNodeId GetDataTypeId(this Type type)
		{
			return (type?.GetCustomAttribute<OpcDataTypeAttribute>())?.Id;
		}

		/// <summary>
		/// Returns the data type node id of the data type type and the namespace
		/// the node id belongs to.
		/// </summary>
		public static OpcNodeId GetDataTypeId(this Type type, out OpcNamespace typeNamespace)
		{
			OpcDataTypeAttribute customAttribute = type?.GetCustomAttribute<OpcDataTypeAttribute>();
			typeNamespace = customAttribute?.GetNamespace();
			return customAttribute?.Id;
		}

		/// <summary>
		/// Returns the elementary type of the given type.
		/// </summary>
		public static Type GetElementaryType(this Type type)
		{
			bool isArray;
			return type.GetElementaryType(out isArray);
		}

		/// <summary>
		/// Returns the elementary type of the given type and if the type is an array.
		/// </summary>
		public static Type GetElementaryType(this Type type, out bool isArray)
		{
			bool isNullable;
			return type.GetElementaryType(out isArray, out isNullable);
		}

		/// <summary>
		/// Returns the elementary type of the given type if the type is an array
		/// and if the type is also nullable.
		/// </summary>
		public static Type GetElementaryType(this Type type, out bool isArray, out bool isNullable)
		{
			type.RequireNonNull(nameof(type));
			if (type.IsByRef)
			{
				type = type.GetElementType();
			}
			isArray = type.IsArray;
			if (isArray)
			{
				type = type.GetElementType();
			}
			else if (type == typeof(Array))
			{
				type = typeof(object);
			}
			// Nullable is stripped after the array, so int?[] yields int with both flags set,
			// while a Nullable of an array cannot occur.
			Type underlyingType = Nullable.GetUnderlyingType(type);
			isNullable = underlyingType != null;
			if (isNullable)
			{
				type = underlyingType;
			}
			return type;
		}

		/// <summary>
		/// Returns the node id of the event type type.
		/// </summary>
		public static OpcNodeId GetEventTypeId(this Type type)
		{
			return (type?.GetCustomAttribute<OpcEventTypeAttribute>(inherit: true))?.Id;
		}

		/// <summary>
		/// Returns the first generic argument of the given generic interface type.
		/// </summary>
		public static Type GetGenericInterfaceArgument(this Type type, Type genericInterfaceType)
		{
			return type.GetGenericInterfaceArguments(genericInterfaceType)?.FirstOrDefault();
		}

		private static readonly Dictionary<ValueTuple<global::System.Type, global::System.Type>, global::System.Type[]> interfaceArgumentsCache = new Dictionary<global::System.ValueTuple<global::System.Type, global::System.Type>, global::System.Type[]>();

		private static readonly object interfaceArgumentsCacheSyncRoot = new object();

		/// <summary>
		/// Gets the generic arguments of the given generic interface type exposed by
		/// the given type if the given type implements the generic interface.
		/// </summary>
		public static Type[] GetGenericInterfaceArguments(this Type type, Type genericInterfaceType)
		{
			if (type == null)
			{
				return null;
			}
			genericInterfaceType.RequireNonNull(nameof(genericInterfaceType));
			if (!genericInterfaceType.IsInterface)
			{
				throw new ArgumentException("The type needs to be an interface type.", "genericInterfaceType");
			}
			if (!genericInterfaceType.IsGenericType)
			{
				throw new ArgumentException("The type needs to be a generic interface type.", "genericInterfaceType");
			}
			// The cache is read and written under a lock, but the reflection in between runs
			// unlocked; two threads may compute the same entry, which is harmless because the
			// result is deterministic.
			Type[] value = null;
			lock (interfaceArgumentsCacheSyncRoot)
			{
				if (interfaceArgumentsCache.TryGetValue((type, genericInterfaceType), out value))
				{
					return value;
				}
			}
			if (type.IsInterface && type.IsGenericType && type.GetGenericTypeDefinition() == genericInterfaceType)
			{
				value = type.GetGenericArguments();
			}
			if (value == null)
			{
				Type[] interfaces = type.GetInterfaces();
				// The interfaces are scanned from last to first, and the first generic match wins,
				// so a type implementing the interface with several arguments returns only one of
				// them.
				for (int index = interfaces.Length - 1; index >= 0; index--)
				{
					Type interfaceType = interfaces[index];
					if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == genericInterfaceType)
					{
						value = interfaceType.GetGenericArguments();
						break;
					}
				}
			}
			if (value == null)
			{
				// A miss is cached as an empty array, so GetGenericInterfaceArgument then returns
				// null through FirstOrDefault.
				value = Type.EmptyTypes;
			}
			lock (interfaceArgumentsCacheSyncRoot)
			{
				interfaceArgumentsCache[(type, genericInterfaceType)] = value;
				return value;
			}
		}

		/// <summary>
		/// Returns all types nested within the type or an empty array if the
		/// type is <c>null</c>.
		/// </summary>
		public static IEnumerable<Type> GetLoadableTypes(this Type type)
		{
			Type[] result = null;
			// Nested types that cannot be loaded because of a missing or broken assembly are
			// skipped, yielding an empty sequence instead of failing the traversal.
			try
			{
				result = type?.GetNestedTypes();
			}
			catch (TypeLoadException)
			{
			}
			catch (FileNotFoundException)
			{
			}
			catch (FileLoadException)
			{
			}
			return result ?? Array.Empty<Type>();
		}

		/// <summary>
		/// Returns the full name of the type.
		/// </summary>
		public static string GetName(this Type type)
		{
			type.RequireNonNull(nameof(type));
			string text = type.Name;
			if (type.IsGenericType)
			{
				// The generic arity suffix is cut from the name, e.g. "Dictionary`2" with int and
				// string becomes "Dictionary<Int32, String>".
				int index = text.IndexOf('`');
				if (index != -1)
				{
					text = text.Substring(0, index);
				}
				text += "<";
				Type[] genericArguments = type.GetGenericArguments();
				for (int i = 0; i < genericArguments.Length; i++)
				{
					if (i > 0)
					{
						text += ", ";
					}
					text += genericArguments[i].GetName();
				}
				text += ">";
			}
			return text;
		}

		private static readonly Dictionary<ValueTuple<global::System.Type, global::System.Type>, bool> implementsCache = new Dictionary<global::System.ValueTuple<global::System.Type, global::System.Type>, bool>();

		private static readonly object implementsCacheSyncRoot = new object();

		/// <summary>
		/// Determines whether the the type implements the interface type.
		/// </summary>
		public static bool Implements(this Type type, Type interfaceType)
		{
			type.RequireNonNull(nameof(type));
			interfaceType.RequireNonNull(nameof(interfaceType));
			if (!interfaceType.IsInterface)
			{
				throw new ArgumentException("The type needs to be an interface type.", "interfaceType");
			}
			bool value = false;
			lock (implementsCacheSyncRoot)
			{
				if (implementsCache.TryGetValue((type, interfaceType), out value))
				{
					return value;
				}
			}
			// A generic interface also matches any construction of the same definition, so passing
			// IEnumerable<int> returns true for a type implementing IEnumerable<string>.
			Type genericInterfaceType = null;
			if (interfaceType.IsGenericType)
			{
				genericInterfaceType = interfaceType.GetGenericTypeDefinition();
			}
			// GetInterfaces is not an identity check, so a type never counts as implementing
			// itself when it is the interface type.
			Type[] interfaces = type.GetInterfaces();
			foreach (Type implementedType in interfaces)
			{
				if (implementedType == interfaceType)
				{
					value = true;
					break;
				}
				if (implementedType.IsGenericType && implementedType.GetGenericTypeDefinition() == genericInterfaceType)
				{
					value = true;
					break;
				}
			}
			lock (implementsCacheSyncRoot)
			{
				implementsCache[(type, interfaceType)] = value;
				return value;
			}
		}

		/// <summary>
		/// Determines whether the type is a generic subtype of the given generic type.
		/// </summary>
		public static bool IsGenericSubclassOf(this Type type, Type subclass)
		{
			if (type == null || !subclass.IsGenericTypeDefinition)
			{
				return false;
			}
			if (!type.IsGenericType)
			{
				return false;
			}
			Type genericTypeDefinition = type.GetGenericTypeDefinition();
			// A generic type definition is always generic, so this check only guards; BaseType may
			// still be null, which IsGenericTypeOf treats as false.
			if (!genericTypeDefinition.IsGenericType)
			{
				return false;
			}
			return genericTypeDefinition.BaseType.IsGenericTypeOf(subclass);
		}

		/// <summary>
		/// Determines whether the type is a generic type of the given generic type.
		/// </summary>
		public static bool IsGenericTypeOf(this Type type, Type genericType)
		{
			if (type == null || !genericType.IsGenericTypeDefinition)
			{
				return false;
			}
			if (!type.IsGenericType)
			{
				return false;
			}
			return type.GetGenericTypeDefinition() == genericType;
		}

		/// <summary>
		/// Determines whether the type is a nullable value type (see <see cref="T:System.Nullable`1"/>).
		/// </summary>
		public static bool IsNullable(this Type type)
		{
			type.RequireNonNull(nameof(type));
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the type is an object.
		/// </summary>
		public static bool IsObjectType(this Type type)
		{
			type.RequireNonNull(nameof(type));
			return Type.GetTypeCode(type) == TypeCode.Object;
		}

		/// <summary>
		/// Determines whether the type is a supported DALDANIX type.
		/// </summary>
		public static bool IsDaldaNixType(this Type type)
		{
			Type elementaryType;
			return type.IsDaldaNixType(out elementaryType);
		}

		/// <summary>
		/// Determines whether the type is a supported DALDANIX type and also returns the
		/// elementary type of the given type.
		/// </summary>
		public static bool IsDaldaNixType(this Type type, out Type elementaryType)
		{
			bool isArray;
			return type.IsDaldaNixType(out elementaryType, out isArray);
		}

		/// <summary>
		/// Determines whether the type is a supported DALDANIX type and also returns the
		/// elementary type of the given type if the elementary type is an array.
		/// </summary>
		public static bool IsDaldaNixType(this Type type, out Type elementaryType, out bool isArray)
		{
			bool isNullable;
			return type.IsDaldaNixType(out elementaryType, out isArray, out isNullable);
		}

		/// <summary>
		/// Determines whether the type is a supported DALDANIX type and also returns the
		/// elementary type of the given type if the elementary type is an array and
		/// if the type is also nullable.
		/// </summary>
		public static bool IsDaldaNixType(this Type type, out Type elementaryType, out bool isArray, out bool isNullable)
		{
			elementaryType = null;
			isArray = false;
			isNullable = false;
			if (type == null)
			{
				// A null type is reported as supported with null elementary type and both flags
				// false.
				return true;
			}
			type = type.GetElementaryType(out isArray, out isNullable);
			elementaryType = type;
			// Primitives, string, decimal and DateTime have a non-Object type code and count as
			// supported; enums are excluded here and only pass through the later assembly and name
			// checks.
			if (!type.IsEnum && Type.GetTypeCode(type) != TypeCode.Object)
			{
				return true;
			}
			// These are the core library and System.Xml assemblies, so framework types such as
			// XmlElement or Guid count as supported.
			if (type.Assembly == typeof(byte).Assembly || type.Assembly == typeof(XmlElement).Assembly)
			{
				return true;
			}
			string text = type.Name;
			if (type.IsNested)
			{
				text = type.DeclaringType.Name + "." + text;
			}
			// Library types qualify only by the "Opc" or "IOpc" name prefix, and for nested types
			// the prefix of the declaring type applies, e.g. "OpcValue.Inner".
			if ((text.StartsWith("Opc") || text.StartsWith("IOpc")) && type.Assembly == typeof(TypeExtensions).Assembly)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the type is a supported UA type.
		/// </summary>
		public static bool IsUaType(this Type type)
		{
			Type elementaryType;
			return type.IsUaType(out elementaryType);
		}

		/// <summary>
		/// Determines whether the type is a supported UA type and also returns the
		/// elementary type of the given type.
		/// </summary>
		public static bool IsUaType(this Type type, out Type elementaryType)
		{
			bool isArray;
			return type.IsUaType(out elementaryType, out isArray);
		}

		/// <summary>
		/// Determines whether the type is a supported UA type and also returns the
		/// elementary type of the given type if the elementary type is an array.
		/// </summary>
		public static bool IsUaType(this Type type, out Type elementaryType, out bool isArray)
		{
			bool isNullable;
			return type.IsUaType(out elementaryType, out isArray, out isNullable);
		}

		/// <summary>
		/// Determines whether the type is a supported UA type and also returns the
		/// elementary type of the given type if the elementary type is an array and
		/// if the type is also nullable.
		/// </summary>
		public static bool IsUaType(this Type type, out Type elementaryType, out bool isArray, out bool isNullable)
		{
			elementaryType = null;
			isArray = false;
			isNullable = false;
			if (type == null)
			{
				return true;
			}
			type = type.GetElementaryType(out isArray, out isNullable);
			elementaryType = type;
			if (Type.GetTypeCode(type) != TypeCode.Object)
			{
				return true;
			}
			// A type marked as a library data type is never treated as a stack type, even when the
			// stack could describe it.
			if (type.GetCustomAttribute<OpcDataTypeAttribute>() != null)
			{
				return false;
			}
			if (type != typeof(object))
			{
				global::Opc.Ua.TypeInfo typeInfo = global::Opc.Ua.TypeInfo.Construct(type);
				if (typeInfo != null && (object)typeInfo != (object)global::Opc.Ua.TypeInfo.Unknown)
				{
					return true;
				}
			}
			string text = type.Name;
			if (type.IsNested)
			{
				text = type.DeclaringType.Name + "." + text;
			}
			// The fallback accepts only unprefixed types from this library's assembly, the mirror
			// of the IsDaldaNixType name rule.
			return !text.StartsWith("Opc") && !text.StartsWith("IOpc") && type.Assembly == typeof(TypeExtensions).Assembly;
		}

		/// <summary>
		/// Closes the generic type with the given argument and creates an instance of
		/// the closed type with the given constructor parameters.
		/// </summary>
		/// <typeparam name="T">
		/// The result type.
		/// </typeparam>
		/// <typeparam name="TArgument">
		/// The argument type.
		/// </typeparam>
		public static T CreateUaGeneric<T, TArgument>(this Type type, params ValueTuple<Type, object>[] parameters) where T : class
		{
			type = type.MakeGenericUaType<TArgument>();
			ConstructorInfo constructorInfo = null;
			ConstructorInfo[] constructors = type.GetConstructors();
			// With a single public constructor the parameter types are not checked, so a mismatch
			// surfaces only when Invoke fails.
			if (constructors.Length == 1)
			{
				constructorInfo = constructors[0];
			}
			else
			{
				Type[] types = parameters.Select(new global::System.Func<ValueTuple<global::System.Type, object>, global::System.Type>((ValueTuple<global::System.Type, object> parameter) => parameter.Item1)).ToArray();
				constructorInfo = type.GetConstructor(types);
			}
			if (constructorInfo == null)
			{
				return null;
			}
			object[] arguments = parameters.Select(new global::System.Func<ValueTuple<global::System.Type, object>, object>((ValueTuple<global::System.Type, object> parameter) => parameter.Item2)).ToArray();
			return constructorInfo.Invoke(arguments) as T;
		}

		/// <summary>
		/// Converts a generic DALDANIX type into a generic UA type.
		/// </summary>
		public static Type MakeGenericUaType<T>(this Type type)
		{
			type.RequireNonNull(nameof(type));
			if (!type.IsGenericType)
			{
				throw new ArgumentException("The type needs to be a generic type.", "type");
			}
			Type argumentType = typeof(T);
			Type uaArgumentType = argumentType.AsUaType();
			// A generic nested in a generic type also carries the outer type parameter, so it is
			// closed over both the original argument and its stack type.
			if (type.IsNested && type.DeclaringType.IsGenericType)
			{
				return type.MakeGenericType(new global::System.Type[2] { argumentType, uaArgumentType });
			}
			return type.MakeGenericType(new global::System.Type[1] { uaArgumentType });
		}

		/// <summary>
		/// Represents a type as well as all children types nested within the type.
		/// </summary>
		public static IEnumerable<Type> TraverseTypes(this IEnumerable<Type> types)
		{
			foreach (Type type in types)
			{
				yield return type;
				// The traversal is depth-first and lazy, and a type is returned before its nested
				// types.
				foreach (Type loadableType in type.GetLoadableTypes().TraverseTypes())
				{
					yield return loadableType;
				}
			}
		}

		/// <summary>
		/// Represents a type as well as all children types nested within the type
		/// where the predicate applies to.
		/// </summary>
		public static IEnumerable<Type> TraverseTypes(this IEnumerable<Type> types, Func<Type, bool> predicate)
		{
			foreach (Type type in types)
			{
				if (predicate(type))
				{
					yield return type;
				}
				// Nested types are visited even when their parent fails the predicate, so a match
				// deep inside a rejected type is still returned.
				foreach (Type loadableType in type.GetLoadableTypes().TraverseTypes(predicate))
				{
					yield return loadableType;
				}
			}
		}

		/// <summary>
		/// Determines the collection item type of a collection type.
		/// </summary>
		public static bool TryGetElementType(this Type type, out Type elementType)
		{
			elementType = null;
			if (type.IsByRef)
			{
				type = type.GetElementType();
			}
			if (type.IsArray)
			{
				elementType = type.GetElementType();
			}
			else if (type == typeof(Array))
			{
				elementType = typeof(object);
			}
			else if (type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
			{
				elementType = type.GetGenericInterfaceArgument(typeof(IEnumerable<>));
				if (elementType == null)
				{
					elementType = typeof(object);
				}
			}
			return elementType != null;
		}
	}
}
