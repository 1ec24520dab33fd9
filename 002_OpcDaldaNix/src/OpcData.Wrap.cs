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
