/*
 * Sets up a discovery server: each constructor passes the discovery server type and address to the
 * base, then Init stores an owned empty context and creates the DiscoveryServerCore that StartCore
 * and StopCore delegate to. CreateConfiguration adds a default security policy when none is
 * configured.
 */
using System;

using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    public partial class OpcDiscoveryServer : OpcServerBase
    {
        private OpcContext                   _context;
        private DiscoveryServerCore _core;

        internal DiscoveryServerCore Core {
            get => _core;
            private set => _core = value;
        }
        public override OpcContext SystemContext {
            // Until Init assigns _context, each read builds a fresh owned empty context.
            get => _context ?? OpcContext.Empty.WithOwner(this);
        }

        /// <summary>
        /// The default address comes from a string table lookup and is passed through the Uri
        /// constructor.
        /// </summary>
        public OpcDiscoveryServer() : this(new Uri(StringTable.Lookup(414795112)))
        {
            this.Init();
        }

        public OpcDiscoveryServer(string address) : base(OpcServerType.DiscoveryServer, address)
        {
            this.Init();
        }

        public OpcDiscoveryServer(Uri address) : base(OpcServerType.DiscoveryServer, address)
        {
            this.Init();
        }
        [CLSCompliant(false)]
        protected override OpcApplicationConfiguration CreateConfiguration()
        {
            OpcApplicationConfiguration ac = base.CreateConfiguration();
            ServerSecurityPolicyCollection ssc = ac.DiscoveryServerConfiguration.SecurityPolicies;

            // Only an empty policy list gets the SignAndEncrypt Basic256 default; configured
            // policies are kept and nothing is added beside them.
            if (ssc.Count == 0) {
                ServerSecurityPolicy ssp = new ServerSecurityPolicy();

                ssp.SecurityMode      = MessageSecurityMode.SignAndEncrypt;
                ssp.SecurityPolicyUri = SecurityPolicies.Basic256;

                ssc.Add(ssp);
            }

            return ac;
        }

        [CLSCompliant(false)]
        protected override void StartCore(OpcApplicationConfiguration configuration)
        {
            // Core is assigned in Init, which the constructors run, so it is set before any start.
            this.Core.Start(configuration);
        }

        protected override void StopCore()
        {
            this.Core.Stop();
        }

        private void Init()
        {
            // Stored before the core is created, so from then on SystemContext returns this one
            // instance.
            _context = OpcContext.Empty.WithOwner(this);
            this.Core = new DiscoveryServerCore(this);
            this.CheckLicense();
        }
    }
}
