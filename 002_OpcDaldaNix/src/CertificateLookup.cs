namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies how the certificate of an application is looked up in its store.
    /// </summary>
    internal enum CertificateLookup
    {
        /// <summary>
        /// A certificate with its private key is looked up.
        /// </summary>
        WithPrivateKey = 0,
        /// <summary>
        /// A certificate is looked up with or without its private key.
        /// </summary>
        WithoutPrivateKey = 1,
        /// <summary>
        /// A certificate is looked up without regard to the thumbprint configured.
        /// </summary>
        IgnoreThumbprint = 2
    }
}
