namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Specifies the kinds of service requests a server validates.
    /// </summary>
    public enum OpcRequestType
    {
        /// <summary>
        /// The kind of the request is not known.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A read request.
        /// </summary>
        Read = 1,
        /// <summary>
        /// A history read request.
        /// </summary>
        HistoryRead = 2,
        /// <summary>
        /// A write request.
        /// </summary>
        Write = 3,
        /// <summary>
        /// A history update request.
        /// </summary>
        HistoryUpdate = 4,
        /// <summary>
        /// A method call request.
        /// </summary>
        Call = 5
    }
}
