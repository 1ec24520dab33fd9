/*
 * Abstract base for history update details. It owns the SDK HistoryUpdateDetails container and
 * exposes its node id as an OpcNodeId, converting by cast in both directions.
 */
namespace Opc.DaldaNix
{
    public abstract class OpcUpdateNodeHistoryDetails : IOpcContainer<Opc.Ua.HistoryUpdateDetails>
    {
        private readonly Opc.Ua.HistoryUpdateDetails container;

        /// <summary>
        /// Builds a plain container. Derived classes instead pass their specific container to the
        /// internal constructor and set NodeId afterwards.
        /// </summary>
        protected OpcUpdateNodeHistoryDetails(OpcNodeId nodeId)
            : this(new Opc.Ua.HistoryUpdateDetails())
        {
            ArgumentValidator.AssertArgument(nodeId, nameof(nodeId));
            this.container.NodeId = (Opc.Ua.NodeId)nodeId;
        }

        internal OpcUpdateNodeHistoryDetails(Opc.Ua.HistoryUpdateDetails container)
        {
            ArgumentValidator.AssertArgument(container, nameof(container));
            this.container = container;
        }

        Opc.Ua.HistoryUpdateDetails IOpcContainer<Opc.Ua.HistoryUpdateDetails>.Content => this.container;

        /// <summary>
        /// The same container is also exposed through the non-generic IOpcContainer.
        /// </summary>
        object IOpcContainer.Content => this.container;

        public OpcNodeId NodeId
        {
            get
            {
                return (OpcNodeId)this.container.NodeId;
            }
            set
            {
                ArgumentValidator.AssertArgument(value, nameof(value));
                this.container.NodeId = (Opc.Ua.NodeId)value;
            }
        }
    }
}
