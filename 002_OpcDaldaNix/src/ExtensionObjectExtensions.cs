using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Extensions methods for the <see cref="ExtensionObject"/> class.
    /// </summary>
    public static class ExtensionObjectExtensions
    {
        #region Public Methods

        /// <summary>
        /// Converts an extension object to a class instance.
        /// </summary>
        /// <typeparam name="T">The .NET type to convert to.</typeparam>
        /// <param name="extensionObject">The extension object.</param>
        /// <returns>The class instance.</returns>
        /// <exception cref="NullReferenceException"><paramref name="extensionObject"/> is null.</exception>
        /// <exception cref="InvalidCastException">The content of <paramref name="extensionObject"/> cannot be converted to <typeparamref name="T"/>.</exception>
        public static T To<T>(this ExtensionObject extensionObject)
        {
            // A body wrapped in EncodeableWrapper<T> is unwrapped. Otherwise the direct cast throws
            // InvalidCastException on a type mismatch, and throws NullReferenceException when Body
            // is null and T is a value type.
            if (extensionObject.Body is OpcData.EncodeableWrapper<T> encodable)
            {
                return encodable.Instance;
            }

            return (T)extensionObject.Body;
        }

        #endregion
    }
}
