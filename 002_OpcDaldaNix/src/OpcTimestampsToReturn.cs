namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify which OPC UA attribute timestamp(s)
    /// should be returned from asynchronous OPC UA data service operation.
    /// </summary>
    public enum OpcTimestampsToReturn
    {
        /// <summary>
        /// Source time stamps are returned.
        /// </summary>
        Source = 0,

        /// <summary>
        /// Server time stamps are returned.
        /// </summary>
        Server = 1,

        /// <summary>
        /// Source and server time stamps are returned.
        /// </summary>
        Both = 2,

        /// <summary>
        /// No timestamps are returned.
        /// </summary>
        Neither = 3
    }
}
