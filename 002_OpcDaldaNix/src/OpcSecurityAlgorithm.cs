namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different message security
    /// algorithm URIs as part of the OPC UA message security specification.
    /// </summary>
    public enum OpcSecurityAlgorithm
    {
        /// <summary>
        /// The value can be used to select parameters, if no explicit message
        /// security algorithm URIs were specified.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// The value identifies a profile used for custom message security
        /// specifications.
        /// </summary>
        Custom = 1,

        /// <summary>
        /// The value identifies the profile that defines the messages are not
        /// secure.
        /// </summary>
        None = 2,

        /// <summary>
        /// The value identifies the obsolete Basic128Rsa15 profile used to
        /// define secure messages.
        /// </summary>
        Basic128Rsa15 = 3,

        /// <summary>
        /// The value identifies the obsolete profile Basic256 used to define
        /// secure messages.
        /// </summary>
        Basic256 = 4,

        /// <summary>
        /// The value identifies the recommended Basic256Sha256 profile used
        /// to define secure messages.
        /// </summary>
        Basic256Sha256 = 5,

        /// <summary>
        /// The value identifies the HTTPS security policy based on TLS.
        /// </summary>
        Https = 6,

        /// <summary>
        /// The value identifies the Aes128_Sha256_RsaOaep profile used to
        /// define secure messages.
        /// </summary>
        Aes128_Sha256_RsaOaep = 7,

        /// <summary>
        /// The value identifies the Aes256_Sha256_RsaPss profile used to
        /// define secure messages.
        /// </summary>
        Aes256_Sha256_RsaPss = 8
    }
}
