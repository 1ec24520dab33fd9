using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different scopes defined
    /// for a custom type system.
    /// </summary>
    /// <remarks>
    /// The OPC UA specification does not explain how these scopes are used and
    /// what special rules rely on the scopes, such as extension objects, therefor
    /// it is not considered or supported in this library.
    /// </remarks>
    [Flags]
    public enum OpcTypeSystemScopes
    {
        /// <summary>
        /// The type scope is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The type scope is object.
        /// </summary>
        Object = 1 << 0,

        /// <summary>
        /// The type scope is variable.
        /// </summary>
        Variable = 1 << 1,

        /// <summary>
        /// The type scope is data.
        /// </summary>
        Data = 1 << 2
    }
}
