namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Reject is 0, so an unassigned decision defaults to rejecting the request.
    /// </summary>
    internal enum OpcAuthenticationDecision
        : int
    {
        /// <summary>
        /// Reject the request.
        /// </summary>
        Reject = 0,

        /// <summary>
        /// The request should be delayed to mitigate denial of service attacks.
        /// </summary>
        Delay = 1,

        /// <summary>
        /// The request is permitted.
        /// </summary>
        Allow = 2
    }
}
