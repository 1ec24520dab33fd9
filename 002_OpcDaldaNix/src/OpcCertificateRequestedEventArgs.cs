namespace Opc.DaldaNix;
using System;
using System.Security.Cryptography.X509Certificates;

/// <summary>
///   Provides data for the <see cref="OpcApplication.CertificateRequested" /> event.
/// </summary>
public class OpcCertificateRequestedEventArgs : EventArgs {

    private X509Certificate2? alternativeCertificate;

    private readonly Boolean autoCreateCertificate;

    private readonly X509Certificate2? originalCertificate;

    private readonly OpcCertificateValidationResult reason;



    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateRequestedEventArgs" /> with a original
    ///   certificate, validation reason, and auto creation flag to control the request behavior.
    /// </summary>
    /// <param name="originalCertificate">
    ///   The original certificate of the application.
    /// </param>
    /// <param name="reason">
    ///   The validation result causing the request.
    /// </param>
    /// <param name="autoCreateCertificate">
    ///   Set to true when the request should created a new certificate, otherwise false.
    /// </param>
    public OpcCertificateRequestedEventArgs(X509Certificate2? originalCertificate, OpcCertificateValidationResult reason, Boolean autoCreateCertificate) {
        // The alternative starts out as the original, so a handler that does nothing keeps the
        // current certificate.
        this.originalCertificate = originalCertificate;
        this.AlternativeCertificate = originalCertificate;
        this.reason = reason;
        this.autoCreateCertificate = autoCreateCertificate;
    }



    /// <summary>
    ///   Gets or sets the alternative certificate, which should be provided by the event handler.
    /// </summary>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> object.
    /// </returns>
    public X509Certificate2? AlternativeCertificate {
        // May be set to null by a handler. The original stays available through
        // OriginalCertificate.
        get => this.alternativeCertificate;
        set => this.alternativeCertificate = value;
    }

    /// <summary>
    ///   Gets a value indicating whether a new certificate should be created.
    /// </summary>
    /// <returns>
    ///   <see langword="true" /> when a new certificate is requested, otherwise <see langword="false" />.
    /// </returns>
    public Boolean AutoCreateCertificate => this.autoCreateCertificate;

    /// <summary>
    ///   Gets the original certificate of the application.
    /// </summary>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> object.
    /// </returns>
    public X509Certificate2? OriginalCertificate => this.originalCertificate;

    /// <summary>
    ///   Gets the reason, why the alternative certificate was requested. 
    /// </summary>
    /// <returns>
    ///   A combination of <see cref="OpcCertificateValidationResult" /> values.
    /// </returns>
    public OpcCertificateValidationResult Reason => this.reason;

}
