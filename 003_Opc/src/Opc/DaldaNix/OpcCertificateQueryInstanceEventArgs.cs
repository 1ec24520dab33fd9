/*
 * Request object for the QueryInstance lookup. It holds either a non-empty path string or a raw
 * byte array, with an optional password and optional key storage flags, and a handler answers by
 * setting Certificate. The constructors chain from three arguments to two to one, so every
 * construction runs the path or raw-data guard. Exactly one of Path and RawData is set, and the
 * other stays null.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    public class OpcCertificateQueryInstanceEventArgs : EventArgs
    {
        private X509Certificate2 certificate;
        /// <summary>
        /// Null means no flags were given, which is distinct from
        /// X509KeyStorageFlags.DefaultKeySet.
        /// </summary>
        private readonly X509KeyStorageFlags? keyStorage;
        private readonly String password;
        private readonly String path;
        private readonly Byte[] rawData;

        public OpcCertificateQueryInstanceEventArgs(String path)
        {
            Guard.ThrowIfNullOrEmpty(path, "path");
            this.path = path;
        }

        public OpcCertificateQueryInstanceEventArgs(String path, String password)
            : this(path)
        {
            // The password is not validated and may be null or empty.
            this.password = password;
        }

        public OpcCertificateQueryInstanceEventArgs(String path, String password, X509KeyStorageFlags keyStorage)
            : this(path, password)
        {
            this.keyStorage = keyStorage;
        }

        public OpcCertificateQueryInstanceEventArgs(Byte[] rawData)
        {
            Guard.ThrowIfNullDeep(rawData, "rawData", false);
            this.rawData = rawData;
        }

        public OpcCertificateQueryInstanceEventArgs(Byte[] rawData, String password)
            : this(rawData)
        {
            this.password = password;
        }

        public OpcCertificateQueryInstanceEventArgs(Byte[] rawData, String password, X509KeyStorageFlags keyStorage)
            : this(rawData, password)
        {
            this.keyStorage = keyStorage;
        }

        /// <summary>
        /// Stays null until a handler assigns it. The manager stops asking further subscribers as
        /// soon as this is non-null after a handler returns.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get { return this.certificate; }
            set { this.certificate = value; }
        }

        public X509KeyStorageFlags? KeyStorage
        {
            get { return this.keyStorage; }
        }

        public String Password
        {
            get { return this.password; }
        }

        public String Path
        {
            get { return this.path; }
        }

        public Byte[] RawData
        {
            get { return this.rawData; }
        }
    }
}
