using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that provides types.
    /// </summary>
    public interface IOpcTypeProvider
    {
        /// <summary>
        /// Gets the type of the name specified, or <c>null</c>.
        /// </summary>
        IOpcType GetType(string name);

        /// <summary>
        /// Gets the type of the name specified, or <c>null</c>.
        /// </summary>
        IOpcType GetType(OpcName name);

        /// <summary>
        /// Gets the type of the identifier specified, or <c>null</c>.
        /// </summary>
        IOpcType GetType(OpcNodeId typeId);

        /// <summary>
        /// Gets the type that stands for the .NET type specified, or <c>null</c>.
        /// </summary>
        IOpcType GetType(Type underlyingType);

        /// <summary>
        /// Gets all types.
        /// </summary>
        IOpcType[] GetTypes();
    }
}
