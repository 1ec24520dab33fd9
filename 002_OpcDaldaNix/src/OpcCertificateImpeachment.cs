namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies why a certificate is impeached.
    /// </summary>
    public enum OpcCertificateImpeachment
    {
        /// <summary>
        /// The certificate is not impeached.
        /// </summary>
        None = 0
    }
}
