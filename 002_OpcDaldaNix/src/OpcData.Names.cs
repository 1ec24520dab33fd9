using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The wrapping helpers of the class under the names that the encoders and decoders call
    /// them by.
    /// </summary>
    public abstract partial class OpcData
    {
        #region Methods

        /// <summary>
        /// Determines whether the type is a data type applicable for the serialization and
        /// deserialization process (see <see cref="IsRegistrableType"/>).
        /// </summary>
        internal static bool IsDataType(Type type) => OpcData.IsRegistrableType(type);

        /// <summary>
        /// Gets the encodeable wrapper type of the data type (see <see cref="ToWrapperType"/>).
        /// </summary>
        internal static Type GetEncodableType(Type type) => OpcData.ToWrapperType(type);

        /// <summary>
        /// Gets the data type of the encodeable wrapper type (see <see cref="ToUnwrappedType"/>).
        /// </summary>
        internal static Type GetEncodedType(Type type) => OpcData.ToUnwrappedType(type);

        /// <summary>
        /// Wraps the value (see <see cref="WrapValueAs"/>).
        /// </summary>
        internal static object Wrap(object value, Type type = null) => OpcData.WrapValueAs(value, type);

        /// <summary>
        /// Unwraps the value (see <see cref="UnwrapValueAs"/>).
        /// </summary>
        internal static object Unwrap(object value, Type type = null) => OpcData.UnwrapValueAs(value, type);

        /// <summary>
        /// Gets the nearest base class of the type that is a data type, or the type of an
        /// <see cref="Opc.Ua.ExtensionObject"/> when the type derives from no data type.
        /// </summary>
        internal static Type GetBaseDataType(Type type)
        {
            var baseType = type?.BaseType;

            while (baseType != null && !OpcData.IsRegistrableType(baseType))
            {
                baseType = baseType.BaseType;
            }

            return baseType ?? typeof(Opc.Ua.ExtensionObject);
        }

        /// <summary>
        /// Gets the mapper that converts values of the type to the type of the stack. The SDK
        /// registers no mappers, so none is found.
        /// </summary>
        internal static bool TryGetTypeMapper(Type type, out IOpcDataTypeMapper mapper, out Type targetType)
        {
            mapper = null;
            targetType = null;
            return false;
        }

        #endregion
    }
}
