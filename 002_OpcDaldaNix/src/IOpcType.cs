using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a type (a data type or a node type).
    /// </summary>
    public interface IOpcType
    {
        /// <summary>
        /// Gets the category of the type.
        /// </summary>
        OpcTypeCategory Category { get; }
    }
}
