using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides extension methods supporting <see cref="ExtensionObject"/> types.
    /// </summary>
    public static class ExtensionObjectExtensions
    {
        /// <summary>
        /// Returns the <see cref="ExtensionObject"/> body converted to the specified type.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// The type to convert from the <see cref="ExtensionObject"/> body.
        /// </typeparam>
        /// 
        /// <param name="extensionObject">
        /// The extension object.
        /// </param>
        /// 
        /// <returns>
        /// The <see cref="ExtensionObject"/> body converted to the specified type.
        /// </returns>
        public static T To<T>(this ExtensionObject extensionObject)
        {
            // unwrap the instance of encodable data types
            OpcData.Encodable<T> encodable = extensionObject.Body as OpcData.Encodable<T>;
            // Encodable data types are stored wrapped, so the inner instance is returned rather
            // than the wrapper.
            if (encodable != null)
            {
                return (T)encodable.Instance;
            }

            // Any other body is cast directly; a null body gives default for reference types, and
            // a body of another type throws InvalidCastException.
            return (T)extensionObject.Body;
        }
    }
}
