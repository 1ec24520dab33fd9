/*
 * Holds the parameters the certificate manager passes to the OPC UA factory: a required
 * application name, optional URI and subject, domain names, key size and lifetime. The constructor
 * applies the defaults and starts with an empty domain name list. Of builds settings from an
 * application instance and guarantees that at least one domain name is present. The setters
 * enforce the key size and lifetime rules.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using Opc.Ua;
using Opc.Ua.Configuration;

namespace Opc.DaldaNix
{
    public class OpcCertificateSettings
    {
        /// <summary>
        /// Copied once from the factory's default when the type is initialized.
        /// </summary>
        public static readonly Int32 DefaultKeySize = Opc.Ua.CertificateFactory.DefaultKeySize;

        public static readonly Int32 DefaultLifetime = 600;

        private String applicationName;
        private Uri applicationUri;
        /// <summary>
        /// Read-only reference with a mutable collection. Callers add names to it directly, and
        /// CreateCertificate adds the host name to it when it is empty.
        /// </summary>
        private Collection<String> domainNames;
        private Int32 keySize;
        private Int32 lifetime;
        private String subjectName;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCertificateSettings" /> class with specified application name.
        /// </summary>
        public OpcCertificateSettings(String applicationName)
        {
            Guard.ThrowIfNullOrEmpty(applicationName, "applicationName");
            this.applicationName = applicationName;
            this.domainNames = new Collection<String>();
            this.keySize = OpcCertificateSettings.DefaultKeySize;
            this.lifetime = OpcCertificateSettings.DefaultLifetime;
        }

        public String ApplicationName
        {
            get { return this.applicationName; }
        }

        public Uri ApplicationUri
        {
            get { return this.applicationUri; }
            set { this.applicationUri = value; }
        }

        public Collection<String> DomainNames
        {
            get { return this.domainNames; }
        }

        public Int32 KeySize
        {
            get { return this.keySize; }
            set
            {
                // The value must be at least 8 and a multiple of eight. For example, 2048 passes,
                // 2047 throws ArgumentException, and 0 fails the range guard.
                Guard.ThrowIfOutOfRange<Int32>(value, "value", 8, Int32.MaxValue);
                if (value % 8 != 0)
                    throw new ArgumentException("The key size have to be a multiple of eight.");

                this.keySize = value;
            }
        }

        public Int32 Lifetime
        {
            get { return this.lifetime; }
            set
            {
                // Zero or negative values are rejected; any positive value is kept, although
                // CreateCertificate later narrows it to ushort.
                Guard.ThrowIfOutOfRange<Int32>(value, "value", 1, Int32.MaxValue);
                this.lifetime = value;
            }
        }

        /// <summary>
        /// May remain null; it is passed to the factory unchanged.
        /// </summary>
        public String SubjectName
        {
            get { return this.subjectName; }
            set { this.subjectName = value; }
        }

        /// <summary>
        ///   Creates a new instance of the <see cref="OpcCertificateSettings" /> class using information from specified application instance.
        /// </summary>
        /// <param name="instance">
        ///   The application instance to use.
        /// </param>
        [CLSCompliant(false)]
        public static OpcCertificateSettings Of(IOpcApplicationInstance instance)
        {
            Guard.ThrowIfNullDeep(instance, "instance", false);

            // Copies the instance's URI even when it is null; the name goes through the
            // constructor's null-or-empty guard.
            var settings = new OpcCertificateSettings(instance.ApplicationName)
            {ApplicationUri = instance.ApplicationUri};

            var domainNames = instance.Configuration.GetServerDomainNames();

            // Uses the local host name when the configuration lists no server domain names, so the
            // settings returned here never start with an empty list.
            if (domainNames.Count == 0)
            {
                // Writes through the field, which is the same collection the DomainNames property
                // returns.
                settings.domainNames.Add(Dns.GetHostName());
            }
            else
            {
                foreach (var name in domainNames)
                    settings.domainNames.Add(name);
            }

            return settings;
        }
    }
}
