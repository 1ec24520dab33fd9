// Stand-in of the OPC UA stack, written from the callers in this project.
namespace Opc.Ua
{
    public partial class ServerConfiguration
    {
        /// <summary>The longest interval, in milliseconds, between two registrations with a discovery server; 0 turns registration off.</summary>
        public int MaxRegistrationInterval { get; set; }
    }
}
