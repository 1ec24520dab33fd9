namespace Opc.DaldaNix.Server
{
    public partial class OpcServer
    {
        /// <summary>
        /// Gets the stack server instance the host runs, or null when the server is not started.
        /// </summary>
        internal OpcServerInstance Instance => this.serverHost?.Instance;
    }
}
