// Stand-in of the OPC UA stack, written from this project's callers: OpcServer names the node
// manager of its creation callback CustomNodeManager; the project's OpcDelegateNodeManager does
// that work.
using System;
using Opc.DaldaNix.Server;

namespace Opc.Ua.Server
{
    /// <summary>The node manager that fills its address space through a callback.</summary>
    internal partial class CustomNodeManager : OpcDelegateNodeManager
    {
        public CustomNodeManager(Uri serverAddress, Action<OpcAddressSpace> createNodes)
            : base(serverAddress, createNodes)
        {
        }
    }
}
