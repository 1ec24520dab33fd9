using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a system of types.
    /// </summary>
    public interface IOpcTypeSystem
    {
        /// <summary>
        /// Gets the type system asked when a type is not found, or <c>null</c>.
        /// </summary>
        IOpcTypeSystem FallbackTypeSystem { get; }
    }
}
