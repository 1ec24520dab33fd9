// Stand-in of the OPC UA stack, written from this project's callers: the server of the OPC Classic
// (COM) wrapper. Without COM it wraps no server; it prepares the configured wrapped servers' settings.
using Opc.Ua.Com.Client;
using Opc.Ua.Server;

namespace Opc.Ua.Com
{
    /// <summary>A server that exposes wrapped OPC Classic servers (none can be reached without COM).</summary>
    public partial class ComWrapperServer : StandardServer
    {
        /// <summary>Called for each wrapped server's configuration before its client is created.</summary>
        protected virtual void PrepareConfiguration(ComClientConfiguration configuration)
        {
        }

        protected override void StartApplication(ApplicationConfiguration configuration)
        {
            base.StartApplication(configuration);

            var wrapper = configuration.ParseExtension<ComWrapperServerConfiguration>();

            if (wrapper?.WrappedServers != null)
            {
                foreach (var clientConfiguration in wrapper.WrappedServers)
                    PrepareConfiguration(clientConfiguration);
            }
        }
    }
}
