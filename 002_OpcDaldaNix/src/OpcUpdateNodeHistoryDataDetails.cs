/*
 * Describes a history update of raw values for one node, backed by an SDK UpdateDataDetails. The
 * public constructors start in Update mode, set NodeId through the base and build Values over the
 * container's UpdateValues. UpdateType reads and writes the SDK field PerformInsertReplace by
 * cast.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public class OpcUpdateNodeHistoryDataDetails : OpcUpdateNodeHistoryDetails, IOpcContainer<Opc.Ua.UpdateDataDetails>
    {
        private readonly Opc.Ua.UpdateDataDetails container;
        private readonly OpcValueCollection values;

        public OpcUpdateNodeHistoryDataDetails(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : this(new Opc.Ua.UpdateDataDetails { PerformInsertReplace = Opc.Ua.PerformUpdateType.Update })
        {
            ArgumentValidator.AssertArgument(nodeId, nameof(nodeId));
            // Nulls are allowed by this check; a null sequence leaves the values empty.
            ArgumentValidator.AssertArgument(values, nameof(values), allowNull: true);

            this.NodeId = nodeId;
            this.values = new OpcValueCollection(this.container.UpdateValues);

            // A null sequence is replaced by an empty array, so the details are created with no
            // values.
            foreach (var value in values ?? new OpcValue[0])
            {
                this.values.Add(value);
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable overload instead of calling this constructor again.
        /// </summary>
        public OpcUpdateNodeHistoryDataDetails(OpcNodeId nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        internal OpcUpdateNodeHistoryDataDetails(Opc.Ua.UpdateDataDetails container)
            : base(container)
        {
            this.container = container;
        }

        Opc.Ua.UpdateDataDetails IOpcContainer<Opc.Ua.UpdateDataDetails>.Content => this.container;

        public OpcHistoryUpdateType UpdateType
        {
            get { return (OpcHistoryUpdateType)this.container.PerformInsertReplace; }
            set { this.container.PerformInsertReplace = (Opc.Ua.PerformUpdateType)value; }
        }

        public OpcValueCollection Values => this.values;
    }
}
