/*
 * Describes a history update of structure values for one node, backed by an SDK
 * UpdateStructureDataDetails. The public constructors set NodeId through the base and build Values
 * over the container's UpdateValues list.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public class OpcUpdateNodeHistoryStructureDataDetails : OpcUpdateNodeHistoryDetails, IOpcContainer<Opc.Ua.UpdateStructureDataDetails>
    {
        private readonly Opc.Ua.UpdateStructureDataDetails container;
        private readonly OpcValueCollection values;

        public OpcUpdateNodeHistoryStructureDataDetails(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : this(new Opc.Ua.UpdateStructureDataDetails())
        {
            ArgumentValidator.AssertArgument(nodeId, nameof(nodeId));
            ArgumentValidator.AssertArgument(values, nameof(values), allowNull: true);

            this.NodeId = nodeId;
            this.values = new OpcValueCollection(this.container.UpdateValues);

            // A null sequence is replaced by an empty array, leaving the update list empty.
            foreach (var value in values ?? new OpcValue[0])
            {
                this.values.Add(value);
            }
        }

        public OpcUpdateNodeHistoryStructureDataDetails(OpcNodeId nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        internal OpcUpdateNodeHistoryStructureDataDetails(Opc.Ua.UpdateStructureDataDetails container)
            : base(container)
        {
            this.container = container;
        }

        Opc.Ua.UpdateStructureDataDetails IOpcContainer<Opc.Ua.UpdateStructureDataDetails>.Content => this.container;

        /// <summary>
        /// Read-only here. The constructors never set PerformInsertReplace, so this reports
        /// whatever the SDK container holds.
        /// </summary>
        public OpcHistoryUpdateType UpdateType => (OpcHistoryUpdateType)this.container.PerformInsertReplace;

        public OpcValueCollection Values => this.values;
    }
}
