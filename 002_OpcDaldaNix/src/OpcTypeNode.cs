/*
 * Wraps an SDK BaseTypeState as a type node and exposes its abstract flag and supertype id. When
 * the constructors are not given a node id or browse name, they take them from the state, and
 * null-conditional access lets a null state through. SuperTypeId keeps an OpcNodeId wrapper cached
 * beside the state and refreshes it when the state's own id has changed.
 */
namespace Opc.DaldaNix
{
    public abstract class OpcTypeNode : OpcNode, IStateBacked<Opc.Ua.BaseTypeState>, IOpcContainer<Opc.Ua.BaseTypeState>, IOpcContainer
    {
        private OpcNodeId superTypeId;

        private protected OpcTypeNode(Opc.Ua.BaseTypeState description)
            : this(description, description?.NodeId)
        {
        }

        private protected OpcTypeNode(Opc.Ua.BaseTypeState description, OpcNodeId nodeId)
            : this(description, nodeId, description?.BrowseName)
        {
        }

        private protected OpcTypeNode(Opc.Ua.BaseTypeState description, OpcNodeId nodeId, OpcName browseName)
            : base(description, browseName, nodeId)
        {
        }

        Opc.Ua.BaseTypeState IOpcContainer<Opc.Ua.BaseTypeState>.Content => this.GetState<Opc.Ua.BaseTypeState>();

        public bool IsAbstract
        {
            get
            {
                return this.GetState<Opc.Ua.BaseTypeState>().IsAbstract;
            }
            set
            {
                this.GetState<Opc.Ua.BaseTypeState>().IsAbstract = value;
            }
        }

        public OpcNodeId SuperTypeId
        {
            get
            {
                var state = this.GetState<Opc.Ua.BaseTypeState>();

                // Rewraps only when the cached wrapper no longer matches the state. A supertype
                // set directly on the state is picked up, while an unchanged one keeps the same
                // wrapper instance.
                if (ContainerUnwrapper.ContentOrDefault(this.superTypeId) != state.SuperTypeId)
                {
                    this.superTypeId = (OpcNodeId)state.SuperTypeId;
                }

                return this.superTypeId;
            }
            set
            {
                var state = this.GetState<Opc.Ua.BaseTypeState>();

                this.superTypeId = value;
                // A null value, or one with no SDK container, clears the state's supertype.
                state.SuperTypeId = ContainerLookup.GetContainerOrDefault<IOpcContainer<Opc.Ua.NodeId>>(value)?.Content;
            }
        }
    }
}
