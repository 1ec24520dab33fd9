namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the directions of references to browse; the values of the OPC UA specification.
    /// </summary>
    public enum OpcBrowseDirection
    {
        /// <summary>
        /// Forward references are browsed.
        /// </summary>
        Forward = 0,
        /// <summary>
        /// Inverse references are browsed.
        /// </summary>
        Inverse = 1,
        /// <summary>
        /// Forward and inverse references are browsed.
        /// </summary>
        Both = 2
    }
}
