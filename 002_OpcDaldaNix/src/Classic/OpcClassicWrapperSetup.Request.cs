// The client names the wrapper setup DiscoveryRequest and sets it through the members below.
global using DiscoveryRequest = Opc.DaldaNix.Classic.OpcClassicWrapperSetup;

using System;

using Opc.DaldaNix.Client.Classic;

namespace Opc.DaldaNix.Classic
{
    internal partial class OpcClassicWrapperSetup
    {
        #region Methods

        /// <summary>
        /// The same as <see cref="TryCreate(Uri, out OpcClassicWrapperSetup)"/>.
        /// </summary>
        internal static bool a(Uri address, out OpcClassicWrapperSetup setup) => TryCreate(address, out setup);

        /// <summary>
        /// Each overload named a sets one property of the setup, and the argument's type picks
        /// which one. Several overloads take reference types, so a null literal argument needs a
        /// cast to select one.
        /// </summary>
        internal void a(OpcCertificateStores certificateStores) => this.CertificateStores = certificateStores;

        internal void a(OpcSecurity security) => this.Security = security;

        internal void a(OpcTransport transport) => this.Transport = transport;

        internal void a(OpcClassicOrganization organization) => this.Organization = organization;

        /// <summary>
        /// A bool argument always resolves to this overload. An OpcClassicOrganization value goes
        /// to the overload above it.
        /// </summary>
        internal void a(bool supportsBrowseTo) => this.SupportsBrowseTo = supportsBrowseTo;

        internal void a(OpcClassicIdentity hostIdentity) => this.HostIdentity = hostIdentity;

        /// <summary>
        /// These three return the setup's interface, endpoint policy and locale collections. None
        /// of them has a setter here, so callers change them through what is returned.
        /// </summary>
        internal OpcClassicInterfaceCollection ele() => this.Interfaces;

        internal OpcSecurityPolicyCollection elc() => this.EndpointPolicies;

        internal OpcLocaleCollection elf() => this.Locales;

        #endregion
    }
}
