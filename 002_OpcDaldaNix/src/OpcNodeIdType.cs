namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of identifiers
    /// that can be assigned to OPC UA address space nodes.
    /// </summary>
    public enum OpcNodeIdType
    {
        /// <summary>
        /// The identifier is a numeric value.
        /// </summary>
        Numeric = 0,

        /// <summary>
        /// The identifier is a string.
        /// </summary>
        String = 1,

        /// <summary>
        /// The identifier is a Guid.
        /// </summary>
        Guid = 2,

        /// <summary>
        /// The identifier is an opaque byte string.
        /// </summary>
        Opaque = 3
    }
}
