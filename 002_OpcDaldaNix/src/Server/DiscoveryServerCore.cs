using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The stack server an <see cref="OpcDiscoveryServer"/> runs; it is started with the
    /// configuration of its owner and answers the discovery services.
    /// </summary>
    internal sealed class DiscoveryServerCore : StandardServer
    {
        #region Constructors

        public DiscoveryServerCore(OpcDiscoveryServer owner)
        {
            this.Owner = owner;
        }

        #endregion

        #region Properties

        public OpcDiscoveryServer Owner { get; }

        #endregion
    }
}
