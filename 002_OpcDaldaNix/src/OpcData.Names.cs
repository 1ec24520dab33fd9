using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The wrapper types of the class under the names that the encoders and decoders call them
    /// by.
    /// </summary>
    public abstract partial class OpcData
    {
        #region Methods

        /// <summary>
        /// Gets the encodeable wrapper type of the data type (see <see cref="ToWrapperType"/>).
        /// </summary>
        internal static Type GetEncodableType(Type type) => OpcData.ToWrapperType(type);

        /// <summary>
        /// Gets the data type of the encodeable wrapper type (see <see cref="ToUnwrappedType"/>).
        /// </summary>
        internal static Type GetEncodedType(Type type) => OpcData.ToUnwrappedType(type);

        #endregion
    }
}
