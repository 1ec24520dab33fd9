namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of secure
    /// security token request types.
    /// </summary>
    /// <remarks>
    /// Security tokens are negotiated within the scope of a secure channel. To
    /// avoid complication each new secure channel starts out with a security
    /// token.
    /// </remarks>
    public enum OpcSecurityTokenRequestType
    {
        /// <summary>
        /// Specifies that a secure channel token is issued during an open secure
        /// channel request.
        /// </summary>
        Issue = 0,

        /// <summary>
        /// Specifies that a secure channel token will be renewed permitting the
        /// specified client to extend to a secure channel over multiple transport
        /// connections.
        /// </summary>
        Renew = 1,
    }
}
