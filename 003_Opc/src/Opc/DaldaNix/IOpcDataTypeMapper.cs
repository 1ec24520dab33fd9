using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the method that is provided to map between .NET Framework objects and UA objects.
    /// </summary>
    public interface IOpcDataTypeMapper
    {
        /// <summary>
        /// Converts the specified .NET Framework object to the corresponding UA object.
        /// </summary>
        /// <param name="source">The .NET Framework object.</param>
        /// <param name="provider">The provider.</param>
        /// <returns>
        /// The UA object.
        /// </returns>
        /// <exception cref="InvalidOperationException">Data conversion from the source to the target object failed.</exception>
        Object Convert(Object source, IFormatProvider provider);

        /// <summary>
        /// Converts the specified UA object to the corresponding .NET Framework object.
        /// </summary>
        /// <param name="target">The UA object.</param>
        /// <param name="provider">The provider.</param>
        /// <returns>
        /// The .NET Framework object.
        /// </returns>
        /// <exception cref="InvalidOperationException">Data conversion from the target to the source object failed.</exception>
        Object ConvertBack(Object target, IFormatProvider provider);
    }
}
