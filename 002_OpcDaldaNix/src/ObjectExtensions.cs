using System;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    internal static partial class ObjectExtensions
    {
        #region Public Methods

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value)
        {
            Boolean isDaldaNixObject;

            // The conversion flag is discarded. Use the out overload when the caller must know
            // whether the result is a DaldaNix object.
            return value.AsDaldaNixObject(out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object to convert.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, Type expectedType)
        {
            Boolean isDaldaNixObject;

            return value.AsDaldaNixObject(expectedType, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <typeparam name="TExpected">The expected return type.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static TExpected AsDaldaNixObject<T, TExpected>(this T value)
        {
            // A result that is not a TExpected, including null, becomes default(TExpected).
            // Callers cannot tell a failed conversion from a genuine null or zero.
            var result = value.AsDaldaNixObject(typeof(TExpected));

            return (result is TExpected)
                ? (TExpected)result
                : default(TExpected);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="isDaldaNixObject">Determines if the result value is an <c>DALDANIX</c> object.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// If <paramref name="isDaldaNixObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, out Boolean isDaldaNixObject)
        {
            // The cast selects the service-type overload. A bare null would be ambiguous between
            // the Type and OpcServiceType? overloads.
            return value.AsDaldaNixObject((OpcServiceType?)null, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object to convert.</param>
        /// <param name="isDaldaNixObject">Determines if the result value is an <c>DALDANIX</c> object.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// If <paramref name="isDaldaNixObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, Type expectedType, out Boolean isDaldaNixObject)
        {
            // Passing no service type means the conversion runs without a caller service context.
            return value.AsDaldaNixObject(expectedType, null, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <typeparam name="TExpected">The expected return type.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="isDaldaNixObject">Determines if the result value is an <c>DALDANIX</c> object.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// If <paramref name="isDaldaNixObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static TExpected AsDaldaNixObject<T, TExpected>(this T value, out Boolean isDaldaNixObject)
        {
            // isDaldaNixObject reports the conversion as made, even when the type test below discards
            // the result.
            var result = AsDaldaNixObject(value, typeof(TExpected), out isDaldaNixObject);

            return (result is TExpected)
                ? (TExpected)result
                : default(TExpected);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, OpcServiceType? serviceType)
        {
            Boolean isDaldaNixObject;

            return value.AsDaldaNixObject(serviceType, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object to convert.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, Type expectedType, OpcServiceType? serviceType)
        {
            Boolean isDaldaNixObject;

            return value.AsDaldaNixObject(expectedType, serviceType, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object to convert.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, TypeInfo expectedType)
        {
            // The cast picks the TypeInfo and service-type overload rather than recursing into
            // this one.
            return value.AsDaldaNixObject(expectedType, null);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object to convert.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, TypeInfo expectedType, OpcServiceType? serviceType)
        {
            // This stays null for every built-in type except ByteString. The expected TypeInfo
            // therefore only steers ByteString values, and everything else converts as if no type
            // were given.
            Type daldaNixExpectedType = null;

            if (expectedType != null)
            {
                // The ByteString type is defined as being sent as an array of bytes.
                // However, when the expected field type is used, the attribute is ignored.
                // Because the ByteString option currently has a higher priority for bytes
                // and the native type of the .NET Standard version is already byte[], the
                // DaldaNix library falls back on defaults, since it does not know the .NET type
                // and maps to byte[] instead of ByteString. The following lines undo this
                // problem by returning ByteString instead of byte[].

                if (expectedType.BuiltInType == BuiltInType.ByteString)
                {
                    daldaNixExpectedType = typeof(ByteString);
                }

                // Only a one-dimensional rank adds an array level, turning ByteString into
                // ByteString[]. Any other rank keeps the scalar type.
                if (expectedType.ValueRank == ValueRanks.OneDimension)
                {
                    // The null-conditional call keeps a one-dimensional non-ByteString at null
                    // rather than throwing.
                    daldaNixExpectedType = daldaNixExpectedType?.MakeArrayType();
                }
            }
            
            Boolean isDaldaNixObject;

            return value.AsDaldaNixObject(daldaNixExpectedType, serviceType, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <typeparam name="TExpected">The expected return type.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// </returns>
        public static TExpected AsDaldaNixObject<T, TExpected>(this T value, OpcServiceType? serviceType)
        {
            // A mismatched or null result becomes default(TExpected), as in the other typed
            // overloads.
            var result = value.AsDaldaNixObject(typeof(TExpected), serviceType);

            return (result is TExpected)
                ? (TExpected)result
                : default(TExpected);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <param name="isDaldaNixObject">Determines if the result value is an <c>DALDANIX</c> object.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// If <paramref name="isDaldaNixObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static object AsDaldaNixObject<T>(this T value, OpcServiceType? serviceType, out Boolean isDaldaNixObject)
        {
            // The cast is needed to choose the Type overload over the TypeInfo one, since both
            // accept null.
            return value.AsDaldaNixObject(null, serviceType, out isDaldaNixObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>DALDANIX</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <typeparam name="TExpected">The expected return type.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="serviceType">The service type of the caller's context.</param>
        /// <param name="isDaldaNixObject">Determines if the result value is an <c>DALDANIX</c> object.</param>
        /// <returns>
        /// An <c>DaldaNix</c> object representing the specified object.
        /// If <paramref name="isDaldaNixObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static TExpected AsDaldaNixObject<T, TExpected>(this T value, OpcServiceType? serviceType, out Boolean isDaldaNixObject)
        {
            // isDaldaNixObject is still set from the conversion when the result is replaced by
            // default.
            var result = AsDaldaNixObject(value, typeof(TExpected), serviceType, out isDaldaNixObject);

            return (result is TExpected)
                ? (TExpected)result
                : default(TExpected);
        }

        /// <summary>
        /// Converts the specified object to an <c>UA</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <returns>
        /// An <c>UA</c> object representing the specified object.
        /// </returns>
        public static object AsUaObject<T>(this T value)
        {
            Boolean isUaObject;

            return value.AsUaObject(out isUaObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>UA</c> object based on the expected type.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <param name="expectedType">The expected type of the object to convert.</param>
        /// <returns>
        /// An <c>UA</c> object representing the specified object.
        /// </returns>
        public static object AsUaObject<T>(this T value, Type expectedType)
        {
            Boolean isUaObject;

            return value.AsUaObject(expectedType, out isUaObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>UA</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <typeparam name="TExpected">The expected return type.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <returns>
        /// An <c>UA</c> object representing the specified object.
        /// </returns>
        public static TExpected AsUaObject<T, TExpected>(this T value)
        {
            var result = value.AsUaObject(typeof(TExpected));

            return (result is TExpected)
                ? (TExpected)result
                : default(TExpected);
        }

        /// <summary>
        /// Converts the specified object to an <c>UA</c> object.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="isUaObject">Determines if the result value is an <c>UA</c> object.</param>
        /// <returns>
        /// An <c>UA</c> object representing the specified object.
        /// If <paramref name="isUaObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static object AsUaObject<T>(this T value, out Boolean isUaObject)
        {
            return value.AsUaObject(null, out isUaObject);
        }

        /// <summary>
        /// Converts the specified object to an <c>UA</c> object based on the expected type.
        /// </summary>
        /// <typeparam name="T">The type of the object to convert.</typeparam>
        /// <typeparam name="TExpected">The expected return type.</typeparam>
        /// <param name="value">The object to convert.</param>
        /// <param name="isUaObject">Determines if the result value is an <c>UA</c> object.</param>
        /// <returns>
        /// An <c>UA</c> object representing the specified object.
        /// If <paramref name="isUaObject" /> is <c>false</c>, the result is a .NET object.
        /// </returns>
        public static object AsUaObject<T, TExpected>(this T value, out Boolean isUaObject)
        {
            var result = value.AsUaObject(typeof(TExpected), out isUaObject);

            // This returns object, so a mismatch yields null rather than a boxed default. For a
            // value-type TExpected, the caller gets null instead of 0.
            return (result is TExpected)
                ? (TExpected)result
                : null;
        }

        /// <summary>
        /// Gets the type of the specified object.
        /// </summary>
        public static Type GetObjectType<T>(this T value)
        {
            // Uses the runtime type when there is a value and the declared type otherwise. An int?
            // holding 5 boxes to int and gives typeof(int), while a null int? gives typeof(int?).
            return value?.GetType() ?? typeof(T);
        }

        /// <summary>
        /// Gets the type of the specified object including its elementary base type.
        /// </summary>
        public static Type GetObjectTypeElementary<T>(this T value)
        {
            var type = value.GetObjectType();

            return typeof(Type).IsAssignableFrom(type)
                ? ((Type)(object)value)?.GetElementaryType()
                : type.GetElementaryType();
        }

        /// <summary>
        /// Gets the UA type of the DaldaNix container of the specified object.
        /// </summary>
        public static Type GetUaObjectType<T>(this T value)
        {
            var type = value.GetObjectTypeElementary();
            // When the type is not a generic container, the elementary type itself is returned.
            // The result is null only when there is no elementary type.
            var uaObjectType = type?.GetGenericInterfaceArgument(typeof(IOpcContainer<>))
                ?? type;

            return uaObjectType;
        }

        /// <summary>
        /// Determines if the specified object is a container type.
        /// </summary>
        /// <typeparam name="T">The type of the object to check.</typeparam>
        /// <param name="value">The object to check for being a container type.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="value" /> is a container type; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean IsUaContainer<T>(this T value)
        {
            var type = value.GetObjectTypeElementary();

            // Both the non-generic and the open generic interface count as a container. Comparing
            // with true turns a missing type into false instead of null.
            return type?.Implements(typeof(IOpcContainer)) == true
                || type?.Implements(typeof(IOpcContainer<>)) == true;
        }

        /// <summary>
        /// Determines if the specified object equals an <c>UA</c> type.
        /// </summary>
        public static Boolean IsUaObject<T>(this T value)
        {
            // A null value is classified by its declared type T, because GetObjectType falls back
            // to it. The other IsUaObject and IsDaldaNixObject overloads follow the same rule.
            return value.GetObjectType().IsUaType();
        }

        /// <summary>
        /// Determines if the specified object equals an <c>UA</c> type.
        /// </summary>
        public static Boolean IsUaObject<T>(this T value, out Type elementaryType)
        {
            return value.GetObjectType().IsUaType(out elementaryType);
        }

        /// <summary>
        /// Determines if the specified object equals an <c>UA</c> type.
        /// </summary>
        public static Boolean IsUaObject<T>(this T value, out Type elementaryType, out Boolean isArray)
        {
            return value.GetObjectType().IsUaType(out elementaryType, out isArray);
        }

        /// <summary>
        /// Determines if the specified object equals an <c>UA</c> type.
        /// </summary>
        public static Boolean IsUaObject<T>(this T value, out Type elementaryType, out Boolean isArray, out Boolean isNullable)
        {
            return value.GetObjectType().IsUaType(out elementaryType, out isArray, out isNullable);
        }

        /// <summary>
        /// Determines if the specified object equals an <c>DALDANIX</c> type.
        /// </summary>
        public static Boolean IsDaldaNixObject<T>(this T value)
        {
            return value.GetObjectType().IsDaldaNixType();
        }

        /// <summary>
        /// Determines if the specified object equals an <c>DALDANIX</c> type.
        /// </summary>
        public static Boolean IsDaldaNixObject<T>(this T value, out Type elementaryType)
        {
            return value.GetObjectType().IsDaldaNixType(out elementaryType);
        }

        /// <summary>
        /// Determines if the specified object equals an <c>DALDANIX</c> type.
        /// </summary>
        public static Boolean IsDaldaNixObject<T>(this T value, out Type elementaryType, out Boolean isArray)
        {
            return value.GetObjectType().IsDaldaNixType(out elementaryType, out isArray);
        }

        /// <summary>
        /// Determines if the specified object equals an <c>DALDANIX</c> type.
        /// </summary>
        public static Boolean IsDaldaNixObject<T>(this T value, out Type elementaryType, out Boolean isArray, out Boolean isNullable)
        {
            return value.GetObjectType().IsDaldaNixType(out elementaryType, out isArray, out isNullable);
        }

        /// <summary>
        /// Gets the type of the data container which can hold an <c>UA</c> value of the specified object.
        /// </summary>
        public static Boolean TryGetUaObjectType<T>(this T value, out Type type)
        {
            // Unlike GetUaObjectType there is no fallback, so non-containers give false with a
            // null type.
            type = value.GetObjectTypeElementary()?.GetGenericInterfaceArgument(typeof(IOpcContainer<>));
            return type != null;
        }

        #endregion
    }
}
