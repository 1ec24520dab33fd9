namespace Opc.DaldaNix;
using System;
using System.Collections.ObjectModel;
using System.Net;

/// <summary>
///   Provides settings for creating or managing X.509 certificates.
/// </summary>
public class OpcCertificateSettings {

    /// <summary>
    ///   Default key size in bit.
    /// </summary>
    public static readonly Int32 DefaultKeySize = Opc.Ua.CertificateFactory.DefaultKeySize;

    /// <summary>
    ///   Default lifetime for a certificate is <c>600</c>months.
    /// </summary>
    public static readonly Int32 DefaultLifetime = 10 * 12 * 5;



    /// <summary>
    /// Fixed at construction and never empty; the constructor rejects null and empty names.
    /// </summary>
    private readonly String applicationName;

    private Uri? applicationUri;

    /// <summary>
    /// Exposed directly and changeable by callers. Certificate creation also adds the host name
    /// here when it is empty.
    /// </summary>
    private readonly Collection<String> domainNames;

    private Int32 keySize;

    private Int32 lifetime;

    private String? subjectName;



    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateSettings" /> with an application name.
    /// </summary>
    /// <param name="applicationName">
    ///   An instance of the application name.
    /// </param>
    public OpcCertificateSettings(String applicationName) {
        ArgumentValidator.IsNotNullOrEmpty(applicationName, nameof(applicationName));

        this.applicationName = applicationName;
        this.domainNames = new Collection<String>();
        this.keySize = OpcCertificateSettings.DefaultKeySize;
        this.lifetime = OpcCertificateSettings.DefaultLifetime;
    }



    /// <summary>
    ///   Gets the application name.
    /// </summary>
    /// <value>
    ///   The application name of the certificate.
    /// </value>
    public String ApplicationName => this.applicationName;

    /// <summary>
    ///   Gets or sets the application URI.
    /// </summary>
    /// <value>
    ///   The application URI of the certificate.
    /// </value>
    public Uri? ApplicationUri {
        get => this.applicationUri;
        set => this.applicationUri = value;
    }

    /// <summary>
    ///   Gets a collection of applicable domain names.
    /// </summary>
    /// <value>
    ///   A collection of applicable domain names.
    /// </value>
    public Collection<String> DomainNames => this.domainNames;

    /// <summary>
    ///   Gets or sets a key size in bit.
    /// </summary>
    /// <value>
    ///   An <see cref="Int32" /> value defining the key size in bit.
    /// </value>
    public Int32 KeySize {
        get => this.keySize;
        set {
            // Sizes below 8 bits are rejected.
            ArgumentValidator.IsInRangeOrEqual(value, nameof(value), 0x08, Int32.MaxValue);

            // This only checks divisibility by 8, so a size such as 24 passes even though it is
            // not a power of two.
            if ((value % 0x08) != 0) {
                throw new ArgumentException("The key size in bit MUST be a power of 2.");
            }

            this.keySize = value;
        }
    }

    /// <summary>
    ///   Gets or sets a lifetime in month.
    /// </summary>
    /// <value>
    ///   An <see cref="Int32" /> value defining the lifetime in month.
    /// </value>
    public Int32 Lifetime {
        get => this.lifetime;
        set {
            // At least one month; the upper bound is only Int32.MaxValue, though creation later
            // casts it to ushort.
            ArgumentValidator.IsInRangeOrEqual(value, nameof(value), 0x01, Int32.MaxValue);

            this.lifetime = value;
        }
    }

    /// <summary>
    ///   Gets or sets a subject name.
    /// </summary>
    /// <value>
    ///   The subject name of the certificate.
    /// </value>
    public String? SubjectName {
        get => this.subjectName;
        set => this.subjectName = value;
    }



    /// <summary>
    ///   Creates an instance of <see cref="OpcCertificateSettings" /> based on an application instance.
    /// </summary>
    /// <param name="instance">
    ///   An instance of the application.
    /// </param>
    /// <returns>
    ///   An instance of <see cref="OpcCertificateSettings" />.
    /// </returns>
    [CLSCompliant(false)]
    public static OpcCertificateSettings Of(IOpcApplicationInstance instance) {
        ArgumentValidator.IsNotNull(instance, nameof(instance));

        // The subject name is not set here, so certificates created from an instance get a null
        // subject name.
        var settings = new OpcCertificateSettings(instance.ApplicationName);
        settings.ApplicationUri = instance.ApplicationUri;

        var serverDomainNames = instance.Configuration.GetServerDomainNames();
        // With no configured server domain names, the host name becomes the only entry. Otherwise
        // it is not added.
        if (serverDomainNames.Count == 0) {
            settings.domainNames.Add(Dns.GetHostName());
        }
        else {
            foreach (var serverDomainName in serverDomainNames) {
                settings.domainNames.Add(serverDomainName);
            }
        }

        return settings;
    }

}
