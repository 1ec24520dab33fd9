// Stand-in of the OPC UA stack, written from this project's callers: the SDK keeps the states of its own
// wrapper (OpcContaineeStates) on each node state.
namespace Opc.Ua
{
    public partial class NodeState
    {
        /// <summary>The SDK's wrapper and proxy flags of this node.</summary>
        public Opc.DaldaNix.OpcContaineeStates ContaineeStates { get; set; }
    }
}
