namespace Opc.DaldaNix;
using System;
using System.Security.Cryptography.X509Certificates;

/// <summary>
///   Provides data for the <see cref="OpcCertificateManager.QueryInstance" /> event.
/// </summary>
public class OpcCertificateQueryInstanceEventArgs : EventArgs {

    /// <summary>
    /// The only mutable state; the handler writes the result here and the manager reads it after
    /// each handler call.
    /// </summary>
    private X509Certificate2? certificate;

    private readonly X509KeyStorageFlags? keyStorage;

    private readonly String? password;

    private readonly String? path;

    private readonly Byte[]? rawData;



    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateQueryInstanceEventArgs" /> with a path to the certificate.
    /// </summary>
    /// <param name="path">
    ///    The path of the certificate file.
    /// </param>
    public OpcCertificateQueryInstanceEventArgs(String path) {
        // Path and raw data are exclusive: each constructor chain sets only one of them, and the
        // other stays null.
        ArgumentValidator.IsNotNullOrEmpty(path, nameof(path));

        this.path = path;
    }

    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateQueryInstanceEventArgs" /> with a path to the certificate
    ///    and a the password to read it.
    /// </summary>
    /// <param name="path">
    ///    The path of the certificate file.
    /// </param>
    /// <param name="password">
    ///    The password to read the certificate.
    /// </param>
    public OpcCertificateQueryInstanceEventArgs(String path, String password) : this(path) {
        this.password = password;
    }

    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateQueryInstanceEventArgs" /> with a path to the certificate
    ///    and a the password to read it.
    /// </summary>
    /// <param name="path">
    ///    The path of the certificate file.
    /// </param>
    /// <param name="password">
    ///    The password to read the certificate.
    /// </param>
    /// <param name="keyStorage">
    ///    Flags that control the behavior of the X.509 private key. This parameter may be 0 (zero), meaning no X509KeyStorageFlags are used.
    /// </param>
    public OpcCertificateQueryInstanceEventArgs(String path, String password, X509KeyStorageFlags keyStorage) : this(path, password) {
        // Key storage is only set together with a password, so a non-null KeyStorage implies the
        // password argument was given, though it may itself be null when called from the manager.
        this.keyStorage = keyStorage;
    }

    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateQueryInstanceEventArgs" /> with the raw data of the certificate.
    /// </summary>
    /// <param name="rawData">
    ///    A byte array containing data from a certificate.
    /// </param>
    public OpcCertificateQueryInstanceEventArgs(Byte[] rawData) {
        // An empty array passes this check; only null is rejected, unlike the path, which must
        // also be non-empty.
        ArgumentValidator.IsNotNull(rawData, nameof(rawData));

        this.rawData = rawData;
    }

    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateQueryInstanceEventArgs" /> with the raw data of the certificate.
    /// </summary>
    /// <param name="rawData">
    ///    A byte array containing data from a certificate.
    /// </param>
    /// <param name="password">
    ///    The password required to access the X.509 certificate data.
    /// </param>
    public OpcCertificateQueryInstanceEventArgs(Byte[] rawData, String password) : this(rawData) {
        this.password = password;
    }

    /// <summary>
    ///   Constructs an instance of <see cref="OpcCertificateQueryInstanceEventArgs" /> with the raw data of the certificate.
    /// </summary>
    /// <param name="rawData">
    ///    A byte array containing data from a certificate.
    /// </param>
    /// <param name="password">
    ///    The password required to access the X.509 certificate data.
    /// </param>
    /// <param name="keyStorage">
    ///    Flags that control the behavior of the X.509 private key. This parameter may be 0 (zero), meaning no X509KeyStorageFlags are used.
    /// </param>
    public OpcCertificateQueryInstanceEventArgs(Byte[] rawData, String password, X509KeyStorageFlags keyStorage) : this(rawData, password) {
        this.keyStorage = keyStorage;
    }



    /// <summary>
    ///   Gets or sets the X.509 certificate, which should be provided by the event handler.
    /// </summary>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> object.
    /// </returns>
    public X509Certificate2? Certificate {
        // Left null when the handler cannot supply a certificate, which makes the manager try the
        // next handler.
        get => this.certificate;
        set => this.certificate = value;
    }

    /// <summary>
    ///   Gets keyStorage parameter of the constructor.
    /// </summary>
    /// <returns>
    ///   A <see cref="X509KeyStorageFlags" /> object, or <see langword="null"/>.
    /// </returns>
    public X509KeyStorageFlags? KeyStorage => this.keyStorage;

    /// <summary>
    ///   Gets password parameter of the constructor.
    /// </summary>
    /// <returns>
    ///   A <see cref="String" /> object, or <see langword="null"/>.
    /// </returns>
    public String? Password => this.password;

    /// <summary>
    ///   Gets path parameter of the constructor.
    /// </summary>
    /// <returns>
    ///   A <see cref="String" /> object, or <see langword="null"/>.
    /// </returns>
    public String? Path => this.path;

    /// <summary>
    ///   Gets rawData parameter of the constructor.
    /// </summary>
    /// <returns>
    ///   A <see cref="Byte" /> array, or <see langword="null"/>.
    /// </returns>
    public Byte[]? RawData => this.rawData;

}
