namespace Opc.DaldaNix
{
    internal static partial class ObjectExtensions
    {
        /// <summary>
        /// Returns the value as it is, typed as <typeparamref name="T"/> (the same as the
        /// global ObjectExtensions.Identity, which the callers in this namespace cannot reach).
        /// </summary>
        public static T Identity<T>(this T value) => value;
    }
}
