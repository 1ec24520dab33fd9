namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Indicates whether the <see cref="OpcServer"/> confirmed
    /// or rejected a service request.
    /// </summary>
    public enum OpcRequestImpeachment
    {
        /// <summary>
        /// Indicates that the <see cref="OpcServer"/> did not
        /// reject a service request.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that the <see cref="OpcServer"/> rejected
        /// a service request because the request was outdated.
        /// </summary>
        Outdated
    }
}
