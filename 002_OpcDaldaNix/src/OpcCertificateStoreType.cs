namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the certificate stores of an application.
    /// </summary>
    public enum OpcCertificateStoreType
    {
        /// <summary>
        /// The store of the application's own certificate.
        /// </summary>
        Application = 0,
        /// <summary>
        /// The store of the trusted issuer certificates.
        /// </summary>
        TrustedIssuer = 1,
        /// <summary>
        /// The store of the trusted peer certificates.
        /// </summary>
        TrustedPeer = 2,
        /// <summary>
        /// The store of the rejected certificates.
        /// </summary>
        Rejected = 3
    }
}
