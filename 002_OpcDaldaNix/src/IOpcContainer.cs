using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that wraps another object (most often the OPC UA stack's object it stands for).
    /// </summary>
    public interface IOpcContainer
    {
        /// <summary>
        /// Gets the wrapped object.
        /// </summary>
        object Content { get; }
    }
}
