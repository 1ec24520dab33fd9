// Stand-in of the OPC UA stack, written from this project's callers: creates self-signed application
// certificates with .NET's own X509 and RSA classes, and loads certificates from files and bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    /// <summary>Creates and loads certificates.</summary>
    public static partial class CertificateFactory
    {
        #region Public Fields

        public static readonly ushort DefaultKeySize = 2048;

        public static readonly ushort DefaultHashSize = 256;

        public static readonly ushort DefaultLifeTime = 12;

        /// <summary>Asked first on each load with (source: path or raw data, password, key storage); a non-null answer is used.</summary>
        public static Func<(object source, string password, X509KeyStorageFlags? keyStorage), X509Certificate2> QueryCertificate { get; set; }

        /// <summary>The same hook under the name the client edition uses.</summary>
        public static Func<(object source, string password, X509KeyStorageFlags? keyStorage), X509Certificate2> QueryInstanceCallback
        {
            get { return QueryCertificate; }
            set { QueryCertificate = value; }
        }

        #endregion

        #region Load

        public static X509Certificate2 Load(string path, string password, X509KeyStorageFlags? keyStorage)
        {
            var certificate = QueryCertificate?.Invoke((path, password, keyStorage));
            if (certificate != null)
                return certificate;

            return new X509Certificate2(path, password ?? string.Empty, keyStorage ?? X509KeyStorageFlags.Exportable);
        }

        public static X509Certificate2 Load(byte[] rawData, string password, X509KeyStorageFlags? keyStorage)
        {
            var certificate = QueryCertificate?.Invoke((rawData, password, keyStorage));
            if (certificate != null)
                return certificate;

            if (password == null && keyStorage == null)
                return new X509Certificate2(rawData);

            return new X509Certificate2(rawData, password ?? string.Empty, keyStorage ?? X509KeyStorageFlags.Exportable);
        }

        public static X509Certificate2 Find(string path, string password, X509KeyStorageFlags? keyStorage) => Load(path, password, keyStorage);

        public static X509Certificate2 Find(byte[] rawData, string password, X509KeyStorageFlags? keyStorage) => Load(rawData, password, keyStorage);

        #endregion

        #region Create

        /// <summary>
        /// Creates a self-signed certificate (RSA, SHA-256) for the application and adds it, with its
        /// private key, to the store of that type and path (none when the path is empty).
        /// </summary>
        public static X509Certificate2 CreateCertificate(
            string storeType, string storePath, string password, string applicationUri, string applicationName,
            string subjectName, IList<string> domainNames, ushort keySize, DateTime startTime, ushort lifetimeInMonths,
            ushort hashSizeInBits, bool isCA, X509Certificate2 issuerCAKeyCert, byte[] publicKey, int pathLengthConstraint = 0)
        {
            if (string.IsNullOrEmpty(applicationName))
                applicationName = subjectName ?? "OPC UA Application";

            if (string.IsNullOrEmpty(subjectName))
                subjectName = applicationName;

            if (!subjectName.Contains("="))
                subjectName = "CN=" + subjectName + (domainNames != null && domainNames.Count > 0 ? ", DC=" + domainNames[0] : string.Empty);

            // A value that starts with '#' would be read as hex-encoded BER (Mono does not parse it): escape it.
            subjectName = System.Text.RegularExpressions.Regex.Replace(subjectName, @"(=\s*)#", "$1\\#");

            if (keySize == 0)
                keySize = DefaultKeySize;

            if (lifetimeInMonths == 0)
                lifetimeInMonths = DefaultLifeTime;

            // Only basic constraints, key usage, extended key usage and subject alternative name
            // extensions are written. The OPC UA stack also adds subject and authority key
            // identifier extensions.
            var extensions = new List<X509Extension>();
            extensions.Add(new X509BasicConstraintsExtension(isCA, isCA && pathLengthConstraint > 0, pathLengthConstraint, true));
            extensions.Add(new X509KeyUsageExtension(isCA
                ? X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature
                : X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment | X509KeyUsageFlags.KeyCertSign, true));
            extensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1"), new Oid("1.3.6.1.5.5.7.3.2") }, false));

            // subject alternative names: the application URI, the DNS names and IP addresses.
            var alternativeNames = new List<byte[]>();
            if (!string.IsNullOrEmpty(applicationUri))
                alternativeNames.Add(Der(0x86, System.Text.Encoding.ASCII.GetBytes(applicationUri)));
            if (domainNames != null)
            {
                foreach (var domain in domainNames)
                {
                    if (string.IsNullOrEmpty(domain))
                        continue;
                    if (System.Net.IPAddress.TryParse(domain, out var address))
                        alternativeNames.Add(Der(0x87, address.GetAddressBytes()));
                    else
                        alternativeNames.Add(Der(0x82, System.Text.Encoding.ASCII.GetBytes(domain)));
                }
            }
            extensions.Add(new X509Extension("2.5.29.17", Der(0x30, alternativeNames.ToArray()), false));

            var hash = hashSizeInBits > 256 ? (hashSizeInBits > 384 ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA384) : HashAlgorithmName.SHA256;
            var notAfter = startTime.AddMonths(lifetimeInMonths);
            X509Certificate2 certificate;

            // Mono's PKCS#12 reader drops the private key of about one key in a hundred (the same
            // key every time), so a certificate that comes back without its key gets a new key.
            do
            {
                using (var rsa = new RSACryptoServiceProvider(keySize))
                {
                    // The issuerCAKeyCert and publicKey arguments are ignored: the certificate is
                    // always self-signed with a freshly generated key. The OPC UA stack instead
                    // signs with the issuer's private key when an issuer certificate is given.
                    byte[] raw = Encode(new X500DistinguishedName(subjectName), rsa, extensions, startTime, notAfter, hash);
                    var withKey = new X509Certificate2(raw).CopyWithPrivateKey(rsa);
                    certificate = new X509Certificate2(withKey.Export(X509ContentType.Pfx, password ?? string.Empty), password ?? string.Empty,
                        X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                }
            }
            while (!certificate.HasPrivateKey);

            if (!string.IsNullOrEmpty(storePath))
            {
                using (var store = CertificateStoreIdentifier.CreateStore(storeType, storePath))
                {
                    store.Open(storePath);
                    store.Add(certificate, password).GetAwaiter().GetResult();
                }
            }

            return certificate;
        }

        #endregion

        #region DER encoding of the certificate

        private static byte[] Encode(X500DistinguishedName name, RSA rsa, List<X509Extension> extensions, DateTime notBefore, DateTime notAfter, HashAlgorithmName hash)
        {
            string signatureOid = hash == HashAlgorithmName.SHA512 ? "1.2.840.113549.1.1.13" : hash == HashAlgorithmName.SHA384 ? "1.2.840.113549.1.1.12" : "1.2.840.113549.1.1.11";
            byte[] algorithm = Der(0x30, Oid(signatureOid), new byte[] { 0x05, 0x00 });

            var serial = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(serial);
            serial[0] &= 0x7F;
            serial[0] |= 0x01;

            var key = rsa.ExportParameters(false);
            byte[] publicKey = Der(0x30, Integer(key.Modulus), Integer(key.Exponent));
            byte[] publicKeyInfo = Der(0x30,
                Der(0x30, Oid("1.2.840.113549.1.1.1"), new byte[] { 0x05, 0x00 }),
                BitString(publicKey));

            var encodedExtensions = new List<byte[]>();
            foreach (var extension in extensions)
            {
                encodedExtensions.Add(extension.Critical
                    ? Der(0x30, Oid(extension.Oid.Value), new byte[] { 0x01, 0x01, 0xFF }, Der(0x04, extension.RawData))
                    : Der(0x30, Oid(extension.Oid.Value), Der(0x04, extension.RawData)));
            }

            byte[] tbs = Der(0x30,
                Der(0xA0, Integer(new byte[] { 2 })),
                Integer(serial),
                algorithm,
                name.RawData,
                Der(0x30, Time(notBefore), Time(notAfter)),
                name.RawData,
                publicKeyInfo,
                Der(0xA3, Der(0x30, encodedExtensions.ToArray())));

            byte[] signature = rsa.SignData(tbs, hash, RSASignaturePadding.Pkcs1);
            return Der(0x30, tbs, algorithm, BitString(signature));
        }

        private static byte[] Der(byte tag, params byte[][] contents)
        {
            var body = new MemoryStream();
            foreach (var content in contents)
                body.Write(content, 0, content.Length);

            var result = new MemoryStream();
            result.WriteByte(tag);
            long length = body.Length;
            if (length < 0x80)
            {
                result.WriteByte((byte)length);
            }
            else
            {
                var bytes = new List<byte>();
                for (; length > 0; length >>= 8)
                    bytes.Insert(0, (byte)(length & 0xFF));
                result.WriteByte((byte)(0x80 | bytes.Count));
                result.Write(bytes.ToArray(), 0, bytes.Count);
            }
            body.WriteTo(result);
            return result.ToArray();
        }

        private static byte[] Integer(byte[] unsigned)
        {
            int start = 0;
            while (start < unsigned.Length - 1 && unsigned[start] == 0)
                start++;
            var value = new List<byte>();
            if ((unsigned[start] & 0x80) != 0)
                value.Add(0);
            for (int i = start; i < unsigned.Length; i++)
                value.Add(unsigned[i]);
            return Der(0x02, value.ToArray());
        }

        private static byte[] BitString(byte[] content)
        {
            var value = new byte[content.Length + 1];
            Array.Copy(content, 0, value, 1, content.Length);
            return Der(0x03, value);
        }

        private static byte[] Oid(string oid)
        {
            var parts = oid.Split('.');
            var value = new List<byte> { (byte)(int.Parse(parts[0]) * 40 + int.Parse(parts[1])) };
            for (int i = 2; i < parts.Length; i++)
            {
                long part = long.Parse(parts[i]);
                var bytes = new List<byte> { (byte)(part & 0x7F) };
                for (part >>= 7; part > 0; part >>= 7)
                    bytes.Insert(0, (byte)(0x80 | (part & 0x7F)));
                value.AddRange(bytes);
            }
            return Der(0x06, value.ToArray());
        }

        private static byte[] Time(DateTime time)
        {
            time = time.ToUniversalTime();
            return time.Year < 2050
                ? Der(0x17, System.Text.Encoding.ASCII.GetBytes(time.ToString("yyMMddHHmmss") + "Z"))
                : Der(0x18, System.Text.Encoding.ASCII.GetBytes(time.ToString("yyyyMMddHHmmss") + "Z"));
        }

        #endregion
    }
}
