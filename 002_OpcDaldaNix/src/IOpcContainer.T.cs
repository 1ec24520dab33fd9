using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that wraps another object of the type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The type of the wrapped object.</typeparam>
    public interface IOpcContainer<T> : IOpcContainer
    {
        /// <summary>
        /// Gets the wrapped object.
        /// </summary>
        T Content { get; }
    }
}
