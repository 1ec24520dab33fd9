// Stand-in of the OPC UA stack, written from this project's callers: the Server object of the
// standard address space with the children the project reads.
using System;

namespace Opc.Ua
{
    /// <summary>The Server object: server and namespace arrays, status and capabilities.</summary>
    public partial class ServerObjectState : BaseObjectState
    {
        public ServerObjectState(NodeState parent) : base(parent)
        {
        }

        public PropertyState<string[]> ServerArray { get => GetChild<PropertyState<string[]>>(); set => SetChild(value); }
        public PropertyState<string[]> NamespaceArray { get => GetChild<PropertyState<string[]>>(); set => SetChild(value); }
        public ServerStatusState ServerStatus { get => GetChild<ServerStatusState>(); set => SetChild(value); }
        public PropertyState<byte> ServiceLevel { get => GetChild<PropertyState<byte>>(); set => SetChild(value); }
        public ServerCapabilitiesState ServerCapabilities { get => GetChild<ServerCapabilitiesState>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ServerType;
    }

    /// <summary>The ServerStatus variable with its state, times and build info.</summary>
    public partial class ServerStatusState : BaseDataVariableState
    {
        public ServerStatusState(NodeState parent) : base(parent)
        {
        }

        public BaseDataVariableState<DateTime> StartTime { get => GetChild<BaseDataVariableState<DateTime>>(); set => SetChild(value); }
        public BaseDataVariableState<DateTime> CurrentTime { get => GetChild<BaseDataVariableState<DateTime>>(); set => SetChild(value); }
        public BaseDataVariableState<ServerState> State { get => GetChild<BaseDataVariableState<ServerState>>(); set => SetChild(value); }
        public BuildInfoVariableState BuildInfo { get => GetChild<BuildInfoVariableState>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.ServerStatusType;
    }
}
