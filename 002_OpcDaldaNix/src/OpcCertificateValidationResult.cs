namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the results of validating a certificate.
    /// </summary>
    public enum OpcCertificateValidationResult
    {
        /// <summary>
        /// The certificate is valid.
        /// </summary>
        Valid = 0,
        /// <summary>
        /// The certificate is invalid.
        /// </summary>
        Invalid = 1,
        /// <summary>
        /// The certificate is not trusted.
        /// </summary>
        Untrusted = 2,
        /// <summary>
        /// The chain of the certificate is incomplete.
        /// </summary>
        ChainIncomplete = 3,
        /// <summary>
        /// The URI of the certificate is invalid.
        /// </summary>
        UriInvalid = 4,
        /// <summary>
        /// The host name of the certificate is invalid.
        /// </summary>
        HostNameInvalid = 5,
        /// <summary>
        /// The use of the certificate is not allowed.
        /// </summary>
        UseNotAllowed = 6,
        /// <summary>
        /// The revocation state of the certificate is not known.
        /// </summary>
        RevocationUnknown = 7,
        /// <summary>
        /// The certificate is revoked.
        /// </summary>
        Revoked = 8,
        /// <summary>
        /// The validity period of the certificate is invalid.
        /// </summary>
        TimeInvalid = 9,
        /// <summary>
        /// The use of the issuer certificate is not allowed.
        /// </summary>
        IssuerUseNotAllowed = 10,
        /// <summary>
        /// The revocation state of the issuer certificate is not known.
        /// </summary>
        IssuerRevocationUnknown = 11,
        /// <summary>
        /// The issuer certificate is revoked.
        /// </summary>
        IssuerRevoked = 12,
        /// <summary>
        /// The validity period of the issuer certificate is invalid.
        /// </summary>
        IssuerTimeInvalid = 13,
        /// <summary>
        /// The certificate is missing.
        /// </summary>
        Missing = 14,
        /// <summary>
        /// The private key of the certificate is missing.
        /// </summary>
        MissingPrivateKey = 15,
        /// <summary>
        /// The identifier of the certificate is missing.
        /// </summary>
        MissingIdentifier = 16,
        /// <summary>
        /// The application URI of the certificate is missing.
        /// </summary>
        MissingApplicationUri = 17,
        /// <summary>
        /// The thumbprint of the certificate is invalid.
        /// </summary>
        InvalidThumbrint = 18,
        /// <summary>
        /// The domain of the certificate is invalid.
        /// </summary>
        InvalidDomain = 19
    }
}
