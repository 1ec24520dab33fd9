namespace Opc.DaldaNix;

using Opc.Ua;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Represents the identity of an OPC UA X509 certificate.
/// </summary>
public class OpcCertificateIdentity : OpcUserIdentity
{
    #region Fields

    private X509Certificate2 m_certificate;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcCertificateIdentity" /> class
    /// with the given OPC UA X509 certificate.
    /// </summary>
    /// <param name="certificate">
    /// The OPC UA <see cref="X509Certificate2"/> that represents the identity to use.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="certificate"/> is <see langword="null" />.
    /// </exception>
    public OpcCertificateIdentity(X509Certificate2 certificate)
        : base(new UserIdentity(certificate))
    {
        Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);

        m_certificate = certificate;
    }

    internal OpcCertificateIdentity(X509IdentityToken identity)
        : base(identity)
    {
        // The certificate is read straight from the token, with no null check on the token.
        m_certificate = identity.Certificate;
    }

    internal OpcCertificateIdentity(IUserIdentity identity)
        : base(identity)
    {
        // A token that is not X509 leaves the certificate null, which is why Certificate is
        // nullable.
        if (this.Token is X509IdentityToken token)
        {
            m_certificate = token.Certificate;
        }
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the OPC UA X509 certificate that represents the identity to use;
    /// or <see langword="null"/> if this identity uses a custom user token.
    /// </summary>
    /// <value>
    /// An <see cref="X509Certificate2"/> object.
    /// </value>
    public X509Certificate2? Certificate => m_certificate;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Impersonates a user with the given authenticated user identity for a certain
    /// duration of time and returns a context to stop the impersonification afterwards.
    /// </summary>
    /// <returns>
    /// An <see cref="OpcImpersonationContext"/> object that encapsulates the impersonification.
    /// </returns>
    public override OpcImpersonationContext Impersonate()
    {
        // Always returns a new default context; the certificate has no part in it.
        return new OpcDefaultImpersonationContext();
    }

    /// <summary>
    /// Determines whether the specified certificate is equal to the certificate
    /// assigned to this OPC UA identity.
    /// </summary>
    /// <param name="certificate">
    /// The certificate to compare with the certificate of this OPC UA identity.
    /// </param>
    /// <returns>
    /// <see langword="true" /> if the specified certificate is equal to the
    /// certificate of this OPC UA identity; otherwise, <see langword="false" />.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="certificate" /> is <see langword="null" />.
    /// </exception>
    public Boolean Matches(X509Certificate2 certificate)
    {
        Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);

        // Compares by thumbprint, not by reference; when this identity holds no certificate, the
        // null thumbprint never equals the argument's thumbprint.
        return m_certificate?.Thumbprint == certificate.Thumbprint;
    }

    #endregion Methods
}
