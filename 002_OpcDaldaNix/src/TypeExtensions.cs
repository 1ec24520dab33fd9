/*
 * Converts .NET types between the toolkit's own types and the OPC UA stack's types in both
 * directions, with reflection helpers used along the way. AsDaldaNixType and AsUaType strip
 * by-ref, then ask IsDaldaNixType or IsUaType, which reduce the type through GetElementaryType to
 * an element type plus array and nullable flags. A type not yet in the target form has only its
 * element type mapped, and then its nullability and array rank are put back. Implements and
 * GetGenericInterfaceArguments remember each answer per type pair in static dictionaries that all
 * threads share under locks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Holds no instance state; the only shared state is the two static caches and their lock
	/// objects.
	/// </summary>
	static internal class TypeExtensions
	{
		/// <summary>
		/// Keyed by (type, generic interface) and holding misses as an empty array; only touched
		/// while interfaceArgumentsCacheSyncRoot is held and never cleared, so it grows with each
		/// distinct pair asked about.
		/// </summary>
		static readonly Dictionary<(Type type, Type interfaceType), Type[]> interfaceArgumentsCache = new Dictionary<(Type type, Type interfaceType), Type[]>();
		static readonly object interfaceArgumentsCacheSyncRoot = new object();

		/// <summary>
		/// Stores both true and false answers of Implements per (type, interface) pair, guarded by
		/// implementsCacheSyncRoot; no entry is ever removed.
		/// </summary>
		static readonly Dictionary<(Type, Type), Boolean> implementsCache = new Dictionary<(Type, Type), Boolean>();
		static readonly object implementsCacheSyncRoot = new object();

		static public Type AsDaldaNixType(
			this Type type)
			=> type.AsDaldaNixType(out _);

		/// <summary>
		/// By-ref types are unwrapped first. Null returns null with isDaldaNixType left true.
		/// isDaldaNixType is false whenever the input was not already a toolkit type, even if no
		/// mapping below applies.
		/// </summary>
		static public Type AsDaldaNixType(
			this Type type,
			out Boolean isDaldaNixType)
		{
			isDaldaNixType = true;

			if (type == null)
			{
				return null;
			}

			if (type.IsByRef)
			{
				type = type.GetElementType();
			}


			// The call also fills elementaryType, isArray and isNullable, which the mapping below
			// relies on even when the answer is false.
			if (type.IsDaldaNixType(out var elementaryType, out var isArray, out var isNullable))
			{
				// Returned unchanged, except that a by-ref type has already lost its by-ref
				// wrapper above.
				return type;
			}
			else
			{
				isDaldaNixType = false;
			}


			// Enums keep their whole shape, array and nullable wrappers included, and are not
			// mapped.
			if (elementaryType.IsEnum)
			{
				return type;
			}

			var arrayRank = 0;

			if (isArray)
			{
				// Read from the original array type before type is overwritten; stays 0 for
				// non-arrays.
				arrayRank = type.GetArrayRank();
			}


			// Only the element type is mapped here: Opc.Ua.NodeId[,] has element NodeId and rank
			// 2, becomes OpcNodeId, and is rebuilt below as OpcNodeId[,].
			if (elementaryType == typeof(Opc.Ua.ExtensionObject))
			{
				type = typeof(Opc.Ua.ExtensionObject);
			}
			else if (elementaryType.Implements(typeof(Opc.Ua.IEncodeable)))
			{
				// Range and EUInformation are tested before the general encoded-type lookup so
				// they get their dedicated toolkit types.
				if (elementaryType == typeof(Opc.Ua.Range))
				{
					// Range is encoded by OpcValueRange.
					type = typeof(OpcValueRange);
				}
				else if (elementaryType == typeof(Opc.Ua.EUInformation))
				{
					// EUInformation contains detailed information about engineering units. It
					// is encoded by OpcEngineeringUnitInfo.
					type = typeof(OpcEngineeringUnitInfo);
				}
				else
				{
					type = OpcData.GetEncodedType(elementaryType);
				}
			}
			else if (elementaryType == typeof(Opc.Ua.DataValue))
			{
				type = typeof(OpcValue);
			}
			else if (elementaryType == typeof(Opc.Ua.QualifiedName))
			{
				type = typeof(OpcName);
			}
			else if (elementaryType == typeof(Opc.Ua.ExpandedNodeId))
			{
				type = typeof(OpcNodeId);
			}
			else if (elementaryType == typeof(Opc.Ua.LocalizedText))
			{
				type = typeof(OpcText);
			}
			else if (elementaryType == typeof(Opc.Ua.NodeId))
			{
				type = typeof(OpcNodeId);
			}
			else if (elementaryType == typeof(Opc.Ua.StatusCode))
			{
				type = typeof(OpcStatus);
			}
			else if (elementaryType == typeof(Opc.Ua.Uuid))
			{
				type = typeof(Guid);
			}
			else if (elementaryType == typeof(Opc.Ua.Variant))
			{
				type = typeof(Object);
			}
			else if (elementaryType == typeof(Opc.Ua.Matrix))
			{
				type = typeof(Object[,]);
			}
			else
			{
				type = elementaryType;
			}


			// Nullable is applied before the array, the reverse of how GetElementaryType peeled
			// them, so StatusCode?[] comes back as OpcStatus?[] rather than a nullable array.
			if (isNullable)
			{
				type = typeof(Nullable<>).MakeGenericType(type);
			}

			if (isArray)
			{
				// MakeArrayType() yields the vector type T[], while MakeArrayType(1) would yield a
				// distinct rank-1 multidimensional type, so rank 1 takes the parameterless form.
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


		static public Type AsUaType(
			this Type type)
			=> type.AsUaType(out _);

		/// <summary>
		/// This mirrors AsDaldaNixType in the other direction, with the same by-ref, null and enum
		/// handling.
		/// </summary>
		static public Type AsUaType(
			this Type type,
			out Boolean isUaType)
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


			// Tested before IsUaType so these byte-string types go straight to byte arrays; other
			// array shapes of ByteString take the general path.
			if (type == typeof(ByteString))
			{
				// ByteString should be byte[] instead
				return typeof(Byte[]);
			}
			else if (type == typeof(ByteString[]))
			{
				return typeof(Byte[][]);
			}


			if (type.IsUaType(out var elementaryType, out var isArray, out var isNullable))
			{
				return type;
			}
			else
			{
				isUaType = false;
			}


			if (elementaryType.IsEnum)
			{
				return type;
			}


			var arrayRank = 0;

			if (isArray)
			{
				arrayRank = type.GetArrayRank();
			}


			if (elementaryType == typeof(OpcNodeId))
			{
				type = typeof(Opc.Ua.NodeId);
			}
			else if (elementaryType.Implements(typeof(IOpcContainer<>)))
			{
				// Implements accepts any construction of IOpcContainer<>, and the container's
				// first type argument becomes the stack type; a container of Opc.Ua.LocalizedText
				// maps to LocalizedText.
				type = elementaryType.GetGenericInterfaceArgument(typeof(IOpcContainer<>));
			}
			else if (elementaryType == typeof(Guid))
			{
				type = typeof(Opc.Ua.Uuid);
			}
			else if (elementaryType == typeof(Guid?))
			{
				type = typeof(Opc.Ua.Uuid?);
			}
			else if (elementaryType == typeof(Array))
			{
				type = typeof(Opc.Ua.Matrix);
			}
			else if (elementaryType == typeof(Object))
			{
				type = typeof(Opc.Ua.Variant);
			}
			else
			{
				// Every element type not matched above is resolved by OpcData.GetEncodableType.
				type = OpcData.GetEncodableType(elementaryType);
			}


			if (isNullable)
			{
				type = typeof(Nullable<>).MakeGenericType(type);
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


		static public OpcEncodingMask GetEncodingMask(
			this Type type)
			=> type.GetCustomAttribute<OpcDataTypeEncodingMaskAttribute>()?.GetEncodingMask();

		static public OpcEncoding[] GetEncodings(
			this Type type)
		{
			// Each OpcDataTypeEncodingAttribute contributes its encoding; attributes whose
			// GetEncoding yields null are dropped, and a type without such attributes gives an
			// empty array.
			return type.GetCustomAttributes<OpcDataTypeEncodingAttribute>()
				.Select(encodingAttribute => new
				{
					Attribute = encodingAttribute,
					Encoding = encodingAttribute.GetEncoding()
				})
				.Where(ar => ar.Encoding != null)
				.Select(ar => ar.Encoding)
				.ToArray();
		}

		static public OpcNodeId GetDataTypeId(
			this Type type)
			=> type.GetCustomAttribute<OpcDataTypeAttribute>()?.Id;

		static public OpcNodeId GetDataTypeId(
			this Type type,
			out OpcNamespace typeNamespace)
		{
			var typeAttribute = type.GetCustomAttribute<OpcDataTypeAttribute>();

			// Both the namespace and the returned id are null when the attribute is absent.
			typeNamespace = typeAttribute?.GetNamespace();

			return typeAttribute?.Id;
		}


		static public Type GetElementaryType(
			this Type type)
			=> type.GetElementaryType(out _);

		static public Type GetElementaryType(
			this Type type,
			out Boolean isArray)
			=> type.GetElementaryType(out isArray, out _);

		static public Type GetElementaryType(
			this Type type,
			out Boolean isArray,
			out Boolean isNullable)
		{
			// Peels in a fixed order, by-ref, then one array level, then Nullable: ref Int32?[]
			// yields Int32 with both flags true, while Int32[][] yields Int32[] with isArray true,
			// since only the outer array is removed.
			OpcArgument.NotNull(type, nameof(type));


			if (type.IsByRef)
			{
				type = type.GetElementType();
			}


			isArray = type.IsArray;

			if (isArray)
			{
				// It is an array and we need to check the element type.
				type = type.GetElementType();
			}
			else if (type == typeof(Array))
			{
				// Use object (Opc.Ua.Variant) for unspecified arrays
				type = typeof(Object);
			}


			var underlyingType = Nullable.GetUnderlyingType(type);

			isNullable = underlyingType != null;

			if (isNullable)
			{
				// It is nullable and we need to check the underlying type.
				type = underlyingType;
			}


			return type;
		}

		/// <summary>
		/// The type that declares the member.
		/// </summary>
		static public Type OriginType(
			this MemberInfo member)
			=> member.DeclaringType;

		/// <summary>
		/// Unlike the other attribute readers here, this one searches base classes too, so a
		/// derived event class without its own attribute reports its base's id.
		/// </summary>
		static public OpcNodeId GetEventTypeId(
			this Type type)
			=> type.GetCustomAttribute<OpcEventTypeAttribute>(inherit: true)?.Id;


		static public Type GetGenericInterfaceArgument(
			this Type type,
			Type genericInterfaceType)
		{
			// Only the first type argument is returned; null results both for a null type and, via
			// FirstOrDefault on the cached empty array, when no matching interface exists.
			var arguments = type.GetGenericInterfaceArguments(genericInterfaceType);
			if (arguments == null)
			{
				return null;
			}

			return arguments.FirstOrDefault();
		}

		static public Type[] GetGenericInterfaceArguments(
			this Type type,
			Type genericInterfaceType)
		{
			// A null type returns null before genericInterfaceType is validated.
			if (type == null)
			{
				return null;
			}


			OpcArgument.NotNull(genericInterfaceType, nameof(genericInterfaceType));


			if (!genericInterfaceType.IsInterface)
			{
				throw new ArgumentException("The type must be an interface.", nameof(type));
			}

			if (!genericInterfaceType.IsGenericType)
			{
				throw new ArgumentException("The interface must be generic.", nameof(genericInterfaceType));
			}


			var interfaceArgumentsCacheKey = (type, genericInterfaceType);

			Type[] arguments = null;


			// The lookup and the store take the lock separately with the reflection work between
			// them, so two threads may compute the same entry and the later store overwrites the
			// earlier.
			lock (interfaceArgumentsCacheSyncRoot)
			{
				if (interfaceArgumentsCache.TryGetValue(interfaceArgumentsCacheKey, out arguments))
				{
					return arguments;
				}
			}


			// GetInterfaces on an interface does not list that interface itself, so a type that is
			// itself a construction of the definition, such as IEnumerable<Int32> asked about
			// IEnumerable<>, is matched here first.
			if (type.IsInterface && type.IsGenericType)
			{
				if (type.GetGenericTypeDefinition() == genericInterfaceType)
				{
					arguments = type.GetGenericArguments();
				}
			}


			if (arguments == null)
			{
				var interfaceTypes = type.GetInterfaces();
				// Scanned from the last interface back, so when several constructions of the
				// definition are present the one nearest the end of the GetInterfaces array wins.
				for (var i = interfaceTypes.Length - 1; i >= 0; i--)
				{
					var interfaceType = interfaceTypes[i];
					if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == genericInterfaceType)
					{
						arguments = interfaceType.GetGenericArguments();
						break;
					}
				}
			}


			if (arguments == null)
			{
				// A miss is cached as an empty array, so repeated negative lookups skip
				// reflection; callers tell failure by length, not by null.
				arguments = Type.EmptyTypes;
			}


			lock (interfaceArgumentsCacheSyncRoot)
			{
				interfaceArgumentsCache[interfaceArgumentsCacheKey] = arguments;
			}


			return arguments;
		}

		static public IEnumerable<Type> GetLoadableTypes(
			this Type type)
		{
			IEnumerable<Type> types = null;

			try
			{
				// Only nested types are returned, and GetNestedTypes without binding flags lists
				// just the public ones; a null type yields an empty sequence.
				types = type?.GetNestedTypes();
			}
			catch (TypeLoadException)
			{
				// No worries when the type(s) inside the assembly can't be
				// loaded anymore.
			}
			catch (FileNotFoundException)
			{
				// No worries when the assembly was not found any more.
			}
			catch (FileLoadException)
			{
				// No worries when the assembly could not be loaded.
			}

			return types ?? Array.Empty<Type>();
		}

		/// <summary>
		/// Gets the name of the type as it would be declared in code.
		/// </summary>
		/// <remarks>
		/// This returns additional type argument names for generic types.
		/// </remarks>
		static public String GetName(
			this Type type)
		{
			OpcArgument.NotNull(type, nameof(type));


			// Dictionary<String,List<Int32>> has Name Dictionary`2, which is cut at the backtick
			// and given its recursively formatted arguments, giving Dictionary<String,List<Int32>>
			// with no namespace and no space after the comma.
			var name = type.Name;

			if (type.IsGenericType)
			{
				var name_IndexOf_Tilde = name.IndexOf('`');
				if (name_IndexOf_Tilde != -1)
				{
					name = name.Substring(0, name_IndexOf_Tilde);
				}


				name += '<';

				var typeArguments = type.GetGenericArguments();
				for (var i = 0; i < typeArguments.Length; i++)
				{
					if (i > 0)
					{
						name += ',';
					}

					name += typeArguments[i].GetName();
				}

				name += '>';
			}


			return name;
		}

		static public OpcNodeId GetNodeTypeId(
			this Type type)
			=> type.GetCustomAttribute<OpcNodeTypeAttribute>()?.Id;

		static public Boolean Implements(
			this Type type,
			Type interfaceType)
		{
			OpcArgument.NotNull(type, nameof(type));
			OpcArgument.NotNull(interfaceType, nameof(interfaceType));


			if (!interfaceType.IsInterface)
			{
				throw new ArgumentException("The type must be an interface.", nameof(interfaceType));
			}


			var implementsCacheKey = (type, interfaceType);

			Boolean implements = false;


			// Same pattern as GetGenericInterfaceArguments: locked lookup, unlocked reflection,
			// locked store.
			lock (implementsCacheSyncRoot)
			{
				if (implementsCache.TryGetValue(implementsCacheKey, out implements))
				{
					return implements;
				}
			}


			Type genericInterfaceType = null;

			// For a generic interfaceType its definition is compared, so any construction counts:
			// asking for IEnumerable<Int32> is true for a type implementing only
			// IEnumerable<String>. A non-generic interfaceType leaves this null, so only exact
			// matches count.
			if (interfaceType.IsGenericType)
			{
				genericInterfaceType = interfaceType.GetGenericTypeDefinition();
			}

			// Only interfaces returned by GetInterfaces are examined, so an interface type does
			// not count as implementing itself.
			var interfaceTypes = type.GetInterfaces();
			foreach (var @interface in interfaceTypes)
			{
				if (@interface == interfaceType)
				{
					implements = true;
					break;
				}
				else if (@interface.IsGenericType)
				{
					if (@interface.GetGenericTypeDefinition() == genericInterfaceType)
					{
						implements = true;
						break;
					}
				}
			}


			lock (implementsCacheSyncRoot)
			{
				implementsCache[implementsCacheKey] = implements;
			}


			return implements;
		}

		static public Boolean IsGenericSubclassOf(
			this Type type,
			Type subclass)
		{
			if (type == null || !subclass.IsGenericTypeDefinition)
			{
				return false;
			}

			if (!type.IsGenericType)
			{
				return false;
			}

			var generic = type.GetGenericTypeDefinition();
			if (!generic.IsGenericType)
			{
				return false;
			}

			// Only the direct base of the generic definition is compared: for class B<T> : A<T>,
			// typeof(B<Int32>) against A<> takes B<>, whose base A<T> has definition A<>, and
			// gives true; a grandparent is never reached.
			return IsGenericTypeOf(generic.BaseType, subclass);
		}

		static public Boolean IsGenericTypeOf(
			this Type type,
			Type genericType)
		{
			// genericType must be an open definition such as List<>; a constructed type like
			// List<Int32> makes the result false.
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

		static public Boolean IsNullable(
			this Type type)
		{
			OpcArgument.NotNull(type, nameof(type));


			// Only Nullable<T> counts; reference types return false although they accept null.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				return true;
			}


			return false;
		}

		static public Boolean IsObjectType(
			this Type type)
		{
			OpcArgument.NotNull(type, nameof(type));


			// TypeCode is Object for classes and for structs without their own code, such as Guid,
			// but not for String, DateTime, Decimal, primitives or enums, which report their
			// underlying integer code.
			var typeCode = Type.GetTypeCode(type);

			return typeCode == TypeCode.Object;
		}

		static public Boolean IsDaldaNixType(
			this Type type)
			=> type.IsDaldaNixType(out _);

		static public Boolean IsDaldaNixType(
			this Type type,
			out Type elementaryType)
			=> type.IsDaldaNixType(out elementaryType, out _);

		static public Boolean IsDaldaNixType(
			this Type type,
			out Type elementaryType,
			out Boolean isArray)
			=> type.IsDaldaNixType(out elementaryType, out isArray, out _);

		static public Boolean IsDaldaNixType(
			this Type type,
			out Type elementaryType,
			out Boolean isArray,
			out Boolean isNullable)
		{
			elementaryType = null;
			isArray = false;
			isNullable = false;

			// A null type counts as a toolkit type, with elementaryType null and both flags false.
			if (type == null)
			{
				return true;
			}


			type = type.GetElementaryType(out isArray, out isNullable);
			elementaryType = type;

			// Enums skip the TypeCode test, so an enum declared outside the core library and this
			// assembly returns false and reaches the enum branch of AsDaldaNixType.
			if (!type.IsEnum)
			{
				TypeCode typeCode = Type.GetTypeCode(type);

				if (typeCode != TypeCode.Object)
				{
					return true;
				}
			}

			// Every type from the core library, Object and Guid included, and from the assembly
			// holding XmlElement counts as a toolkit type.
			if (type.Assembly == typeof(Byte).Assembly ||
				type.Assembly == typeof(System.Xml.XmlElement).Assembly)
			{
				return true;
			}


			var typeName = type.Name;
			// A nested type is judged by its declaring type's name joined with a plus sign, so
			// anything nested in an Opc-prefixed type passes; only one enclosing level is added.
			if (type.IsNested)
			{
				typeName = type.DeclaringType.Name + "+" + typeName;
			}

			return (typeName.StartsWith("Opc") || typeName.StartsWith("IOpc"))
				&& type.Assembly == typeof(TypeExtensions).Assembly;
		}

		static public Boolean IsUaType(
			this Type type)
			=> type.IsUaType(out _);

		static public Boolean IsUaType(
			this Type type,
			out Type elementaryType)
			=> type.IsUaType(out elementaryType, out _);

		static public Boolean IsUaType(
			this Type type,
			out Type elementaryType,
			out Boolean isArray)
			=> type.IsUaType(out elementaryType, out isArray, out _);

		/// <summary>
		/// Unlike IsDaldaNixType, enums return true here through their non-Object type code. A type
		/// marked with OpcDataTypeAttribute is never a stack type.
		/// </summary>
		static public Boolean IsUaType(
			this Type type,
			out Type elementaryType,
			out Boolean isArray,
			out Boolean isNullable)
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

			TypeCode typeCode = Type.GetTypeCode(type);

			if (typeCode != TypeCode.Object)
			{
				return true;
			}

			if (type.GetCustomAttribute<OpcDataTypeAttribute>() != null)
			{
				return false;
			}


			// Object skips the stack's TypeInfo lookup, and since it lives in the core library the
			// final test also fails, so Object is reported as not a stack type and AsUaType maps
			// it to Variant.
			if (type != typeof(Object))
			{
				var typeInfo = Opc.Ua.TypeInfo.Construct(type);
				if (typeInfo != null && typeInfo != Opc.Ua.TypeInfo.Unknown)
				{
					// This is not our internal type because the OPC UA Stack
					// was able to build a type information for this type.
					return true;
				}
			}


			var typeName = type.Name;
			if (type.IsNested)
			{
				typeName = type.DeclaringType.Name + "+" + typeName;
			}

			// Otherwise a type counts as a stack type only when it lives in this assembly and its
			// name lacks both the Opc and IOpc prefixes, the reverse of the toolkit test.
			return !typeName.StartsWith("Opc") && !typeName.StartsWith("IOpc")
				&& type.Assembly == typeof(TypeExtensions).Assembly;
		}



		static public T CreateUaGeneric<
			T,
			TArgument>(
			this Type type,
			params (Type Type, Object Value)[] parameters)
			where T : class
		{
			type = type.MakeGenericUaType<TArgument>();


			System.Reflection.ConstructorInfo constructor = null;
			
			var constructors = type.GetConstructors();
			// With exactly one public constructor it is used without checking parameter types;
			// otherwise a public constructor whose parameter types match exactly is looked up, and
			// finding none returns null.
			if (constructors.Length == 1)
			{
				// No need to find the constructor explicitly.
				constructor = constructors[0];
			}
			else
			{
				var argumentTypes = parameters
					.Select(parameter => parameter.Type)
					.ToArray();
				constructor = type.GetConstructor(argumentTypes);
			}

			if (constructor == null)
			{
				return default;
			}


			var arguments = parameters
				.Select(parameter => parameter.Value)
				.ToArray();


			// The values are passed in parameter order; an instance not assignable to T becomes
			// null through the as cast.
			return (constructor.Invoke(arguments) as T);
		}

		static public Type MakeGenericUaType<T>(
			this Type type)
		{
			OpcArgument.NotNull(type, nameof(type));


			if (!type.IsGenericType)
			{
				throw new ArgumentException("The generic type is not generic.", nameof(type));
			}


			var typeOfT = typeof(T);

			var typeOfT_AsUaType = typeOfT.AsUaType();

			// A type nested in a generic class carries the outer type parameter as its first
			// generic argument, so it receives both T and T's stack form, for example (OpcNodeId,
			// Opc.Ua.NodeId); any other generic type receives the stack form alone.
			// MakeGenericType throws when the count differs from the type's arity.
			if (type.IsNested && type.DeclaringType.IsGenericType)
			{
				return type.MakeGenericType(typeOfT, typeOfT_AsUaType);
			}
			else
			{
				return type.MakeGenericType(typeOfT_AsUaType);
			}
		}

		static public IEnumerable<Type> TraverseTypes(
			this IEnumerable<Type> types)
		{
			// Depth-first preorder and lazy: each type is yielded before its nested types, which
			// are only read as the caller enumerates.
			foreach (var type in types)
			{
				yield return type;

				foreach (var nestedType in type.GetLoadableTypes().TraverseTypes())
				{
					yield return nestedType;
				}
			}
		}

		static public IEnumerable<Type> TraverseTypes(
			this IEnumerable<Type> types,
			Func<Type, bool> predicate)
		{
			foreach (var type in types)
			{
				// The predicate only filters what is yielded; nested types of a rejected type are
				// still visited and may be yielded.
				if (predicate(type))
				{
					yield return type;
				}

				foreach (var nestedType in type.GetLoadableTypes().TraverseTypes(predicate))
				{
					yield return nestedType;
				}
			}
		}

		static public Boolean TryGetElementType(
			this Type type,
			out Type elementType)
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
				elementType = typeof(Object);
			}
			else if (type != typeof(string))
			{
				if (typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
				{
					elementType = type.GetGenericInterfaceArgument(typeof(IEnumerable<>));

					if (elementType == null)
					{
						elementType = typeof(Object);
					}
				}
			}

			return (elementType != null);
		}
	}
}
