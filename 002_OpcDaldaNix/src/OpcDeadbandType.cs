namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the kinds of deadbands of data change filters; the values of the DeadbandType of the
    /// OPC UA specification.
    /// </summary>
    public enum OpcDeadbandType
    {
        /// <summary>
        /// No deadband.
        /// </summary>
        None = 0,
        /// <summary>
        /// An absolute deadband.
        /// </summary>
        Absolute = 1,
        /// <summary>
        /// A deadband in percent of the range of the value.
        /// </summary>
        Percent = 2
    }
}
