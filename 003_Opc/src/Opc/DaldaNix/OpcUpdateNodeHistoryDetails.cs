/*
 * Base for history update descriptions. It keeps the stack HistoryUpdateDetails and exposes its
 * NodeId, converting between OpcNodeId and NodeId on each get and set rather than storing a copy.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public abstract class OpcUpdateNodeHistoryDetails : IOpcContainer<HistoryUpdateDetails>
    {
        HistoryUpdateDetails content;

        protected OpcUpdateNodeHistoryDetails(OpcNodeId nodeId)
            : this(new HistoryUpdateDetails())
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            this.content.NodeId = (NodeId)nodeId;
        }

        /// <summary>
        /// Subclasses pass their derived stack object here, so the base and the subclass share one
        /// content instance.
        /// </summary>
        internal OpcUpdateNodeHistoryDetails(HistoryUpdateDetails content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
        }

        HistoryUpdateDetails IOpcContainer<HistoryUpdateDetails>.Content
        {
            get { return this.content; }
        }

        /// <summary>
        /// Returns the same object as the typed Content.
        /// </summary>
        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        public OpcNodeId NodeId
        {
            get { return (OpcNodeId)this.content.NodeId; }
            set
            {
                Guard.ThrowIfNullDeep(value, nameof(value), false);

                this.content.NodeId = (NodeId)value;
            }
        }
    }
}
