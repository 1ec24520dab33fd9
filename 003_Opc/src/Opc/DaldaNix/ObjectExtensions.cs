/*
 * Extension methods on any value that convert it to DaldaNix or UA form and classify its type. The
 * conversion overloads fill in defaults and forward to fuller overloads, ending at the form that
 * takes an expected type, a service type and an out flag. Every type query starts from
 * GetObjectType, which uses the runtime type of a non-null value and the static type T for null,
 * so a null reference still has a type to inspect. GetObjectTypeElementary treats a value that is
 * itself a Type as the type to inspect.
 */
namespace Opc.DaldaNix
{
    using System;

    internal static partial class ObjectExtensions
    {
        /// <summary>
        /// Overloads funnel into the full AsDaldaNixObject form; discarded out flags and null types or
        /// service types mean no expectation was given.
        /// </summary>
        public static object AsDaldaNixObject<T>(this T value)
        {
            return AsDaldaNixObject(value, out _);
        }

        public static object AsDaldaNixObject<T>(this T value, Type expectedType)
        {
            return AsDaldaNixObject(value, expectedType, out _);
        }

        public static TExpected AsDaldaNixObject<T, TExpected>(this T value)
        {
            // The pattern match yields default(TExpected) whenever the result is null or of
            // another type, so a value-type TExpected gets zero instead of an exception.
            return value.AsDaldaNixObject(typeof(TExpected)) is TExpected result ? result : default;
        }

        public static object AsDaldaNixObject<T>(this T value, out bool isDaldaNixObject)
        {
            return value.AsDaldaNixObject(default(Services.OpcServiceType?), out isDaldaNixObject);
        }

        public static object AsDaldaNixObject<T>(this T value, Type expectedType, out bool isDaldaNixObject)
        {
            return value.AsDaldaNixObject(expectedType, default(Services.OpcServiceType?), out isDaldaNixObject);
        }

        public static TExpected AsDaldaNixObject<T, TExpected>(this T value, out bool isDaldaNixObject)
        {
            return value.AsDaldaNixObject(typeof(TExpected), out isDaldaNixObject) is TExpected result ? result : default;
        }

        public static object AsDaldaNixObject<T>(this T value, Services.OpcServiceType? serviceType)
        {
            return AsDaldaNixObject(value, serviceType, out _);
        }

        public static object AsDaldaNixObject<T>(this T value, Type expectedType, Services.OpcServiceType? serviceType)
        {
            return AsDaldaNixObject(value, expectedType, serviceType, out _);
        }

        public static object AsDaldaNixObject<T>(this T value, Opc.Ua.TypeInfo expectedType)
        {
            return value.AsDaldaNixObject(expectedType, default(Services.OpcServiceType?));
        }

        public static object AsDaldaNixObject<T>(this T value, Opc.Ua.TypeInfo expectedType, Services.OpcServiceType? serviceType)
        {
            // Only ByteString maps to an expected type here; every other built-in type leaves this
            // null, which means no expectation.
            Type expectedDaldaNixType = null;

            if (expectedType != null)
            {
                if (expectedType.BuiltInType == Opc.Ua.BuiltInType.ByteString)
                {
                    expectedDaldaNixType = typeof(ByteString);
                }

                // A ValueRank of 1 is a one-dimensional array, so ByteString with rank 1 becomes
                // ByteString[]; Int32 with rank 1 stays null because the null-conditional call
                // skips MakeArrayType.
                if (expectedType.ValueRank == 1)
                {
                    expectedDaldaNixType = expectedDaldaNixType?.MakeArrayType();
                }
            }

            // The out flag is discarded, so callers of the TypeInfo overloads cannot tell whether
            // a conversion took place.
            return AsDaldaNixObject(value, expectedDaldaNixType, serviceType, out _);
        }

        public static TExpected AsDaldaNixObject<T, TExpected>(this T value, Services.OpcServiceType? serviceType)
        {
            return value.AsDaldaNixObject(typeof(TExpected), serviceType) is TExpected result ? result : default;
        }

        public static object AsDaldaNixObject<T>(this T value, Services.OpcServiceType? serviceType, out bool isDaldaNixObject)
        {
            return value.AsDaldaNixObject((Type)null, serviceType, out isDaldaNixObject);
        }

        public static TExpected AsDaldaNixObject<T, TExpected>(this T value, Services.OpcServiceType? serviceType, out bool isDaldaNixObject)
        {
            return value.AsDaldaNixObject(typeof(TExpected), serviceType, out isDaldaNixObject) is TExpected result ? result : default;
        }

        public static object AsUaObject<T>(this T value)
        {
            return AsUaObject(value, out _);
        }

        public static object AsUaObject<T>(this T value, Type expectedType)
        {
            return AsUaObject(value, expectedType, out _);
        }

        public static TExpected AsUaObject<T, TExpected>(this T value)
        {
            return value.AsUaObject(typeof(TExpected)) is TExpected result ? result : default;
        }

        public static object AsUaObject<T>(this T value, out bool isUaObject)
        {
            return value.AsUaObject((Type)null, out isUaObject);
        }

        /// <summary>
        /// Unlike the other typed overloads, this returns object and gives null on a mismatch, even
        /// when TExpected is a value type.
        /// </summary>
        public static object AsUaObject<T, TExpected>(this T value, out bool isUaObject)
        {
            return value.AsUaObject(typeof(TExpected), out isUaObject) is TExpected result ? (object)result : null;
        }

        public static Type GetObjectType<T>(this T value)
        {
            // For example, a null string variable gives typeof(string), while a string boxed in an
            // object variable also gives typeof(string) rather than typeof(object).
            return value?.GetType() ?? typeof(T);
        }

        public static Type GetObjectTypeElementary<T>(this T value)
        {
            Type valueType = value.GetObjectType();

            // A value that is a Type is inspected as the type it describes, not as its own runtime
            // class; the cast goes through object because T is generic. A null value with T of
            // Type also lands here, and the null-conditional call then returns null.
            if (typeof(Type).IsAssignableFrom(valueType))
            {
                return ((Type)(object)value)?.GetElementaryType();
            }

            return valueType.GetElementaryType();
        }

        public static Type GetUaObjectType<T>(this T value)
        {
            Type elementaryType = value.GetObjectTypeElementary();
            // The content type is the generic argument of IOpcContainer<>; a type that is not such
            // a container falls back to its own elementary type.
            Type contentType = elementaryType?.GetGenericInterfaceArgument(typeof(IOpcContainer<>));
            return contentType ?? elementaryType;
        }

        public static bool IsUaContainer<T>(this T value)
        {
            // The pattern match rules out the null elementary type that a null Type value
            // produces, which counts as not a container.
            if (value.GetObjectTypeElementary() is Type elementaryType)
            {
                // Either the non-generic or the generic container interface is enough.
                return
                    elementaryType.Implements(typeof(IOpcContainer)) ||
                    elementaryType.Implements(typeof(IOpcContainer<>));
            }

            return false;
        }

        public static bool IsUaObject<T>(this T value)
        {
            // The IsUaObject and IsDaldaNixObject overloads differ only in how many details of the
            // type check they pass back through out parameters.
            return value.GetObjectType().IsUaType();
        }

        public static bool IsUaObject<T>(this T value, out Type elementaryType)
        {
            return value.GetObjectType().IsUaType(out elementaryType);
        }

        public static bool IsUaObject<T>(this T value, out Type elementaryType, out bool isArray)
        {
            return value.GetObjectType().IsUaType(out elementaryType, out isArray);
        }

        public static bool IsUaObject<T>(this T value, out Type elementaryType, out bool isArray, out bool isNullable)
        {
            return value.GetObjectType().IsUaType(out elementaryType, out isArray, out isNullable);
        }

        public static bool IsDaldaNixObject<T>(this T value)
        {
            return value.GetObjectType().IsDaldaNixType();
        }

        public static bool IsDaldaNixObject<T>(this T value, out Type elementaryType)
        {
            return value.GetObjectType().IsDaldaNixType(out elementaryType);
        }

        public static bool IsDaldaNixObject<T>(this T value, out Type elementaryType, out bool isArray)
        {
            return value.GetObjectType().IsDaldaNixType(out elementaryType, out isArray);
        }

        public static bool IsDaldaNixObject<T>(this T value, out Type elementaryType, out bool isArray, out bool isNullable)
        {
            return value.GetObjectType().IsDaldaNixType(out elementaryType, out isArray, out isNullable);
        }

        public static bool TryGetUaObjectType<T>(this T value, out Type type)
        {
            Type elementaryType = value.GetObjectTypeElementary();
            // Unlike GetUaObjectType there is no fallback, so this reports true only when the
            // elementary type implements IOpcContainer<>, and type is null otherwise.
            type = elementaryType?.GetGenericInterfaceArgument(typeof(IOpcContainer<>));
            return type != null;
        }
    }
}
