using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the data of a request to create a certificate from its raw data or from a file.
    /// </summary>
    public class OpcCertificateQueryInstanceEventArgs : EventArgs
    {
        #region Constructors

        public OpcCertificateQueryInstanceEventArgs(byte[] rawData)
        {
            this.RawData = rawData;
        }

        public OpcCertificateQueryInstanceEventArgs(byte[] rawData, string password)
            : this(rawData)
        {
            this.Password = password;
        }

        public OpcCertificateQueryInstanceEventArgs(byte[] rawData, string password, X509KeyStorageFlags keyStorageFlags)
            : this(rawData, password)
        {
            this.KeyStorageFlags = keyStorageFlags;
        }

        public OpcCertificateQueryInstanceEventArgs(string path)
        {
            this.Path = path;
        }

        public OpcCertificateQueryInstanceEventArgs(string path, string password)
            : this(path)
        {
            this.Password = password;
        }

        public OpcCertificateQueryInstanceEventArgs(string path, string password, X509KeyStorageFlags keyStorageFlags)
            : this(path, password)
        {
            this.KeyStorageFlags = keyStorageFlags;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the certificate created by a handler; the first handler that sets it ends the request.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Gets the key storage flags requested, or <c>null</c>.
        /// </summary>
        public X509KeyStorageFlags? KeyStorageFlags { get; }

        /// <summary>
        /// Gets the password of the certificate, or <c>null</c>.
        /// </summary>
        public string Password { get; }

        /// <summary>
        /// Gets the path of the certificate file, or <c>null</c>.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets the raw data of the certificate, or <c>null</c>.
        /// </summary>
        public byte[] RawData { get; }

        #endregion
    }
}
