namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the encodings of data.
    /// </summary>
    public enum OpcEncodingType
    {
        /// <summary>
        /// The binary encoding.
        /// </summary>
        Binary = 0,
        /// <summary>
        /// The XML encoding.
        /// </summary>
        Xml = 1
    }
}
