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

        #endregion
    }
}
