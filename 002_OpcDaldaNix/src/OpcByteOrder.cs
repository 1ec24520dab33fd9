namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the byte orders of the OPC binary type system of the OPC UA specification.
    /// </summary>
    public enum OpcByteOrder
    {
        /// <summary>
        /// Big endian.
        /// </summary>
        BigEndian = 0,
        /// <summary>
        /// Little endian.
        /// </summary>
        LittleEndian = 1,
        /// <summary>
        /// The network byte order.
        /// </summary>
        Network = 2,
        /// <summary>
        /// The byte order of the machine.
        /// </summary>
        Native = 3
    }
}
