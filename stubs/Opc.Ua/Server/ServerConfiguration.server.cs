// Stand-in of the OPC UA stack, written from this project's callers: the server section's limit
// that the event manager of the project reads.
namespace Opc.Ua
{
    public partial class ServerConfiguration
    {
        /// <summary>The most events an event monitored item queues.</summary>
        public int MaxEventQueueSize { get; set; } = 10000;
    }
}
