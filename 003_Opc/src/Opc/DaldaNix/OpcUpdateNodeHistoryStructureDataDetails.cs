/*
 * Describes a history update of structure data for one node over a stack
 * UpdateStructureDataDetails. That object also serves as the base class's content, so NodeId is
 * stored in it too.
 */
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcUpdateNodeHistoryStructureDataDetails : OpcUpdateNodeHistoryDetails, IOpcContainer<UpdateStructureDataDetails>
    {
        UpdateStructureDataDetails content;
        OpcValueCollection values;

        public OpcUpdateNodeHistoryStructureDataDetails(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : this(new UpdateStructureDataDetails())
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);
            Guard.ThrowIfNullDeep(values, nameof(values), true);

            NodeId = nodeId;
            // Values is built over content.UpdateValues, and each input value is added through it.
            this.values = new OpcValueCollection(content.UpdateValues);

            foreach (var value in values)
            {
                this.values.Add(value);
            }
        }

        public OpcUpdateNodeHistoryStructureDataDetails(OpcNodeId nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        /// <summary>
        /// Unlike the raw data variant, no update mode is set here. UpdateType reports whatever
        /// PerformInsertReplace the content already holds, and it has no setter.
        /// </summary>
        internal OpcUpdateNodeHistoryStructureDataDetails(UpdateStructureDataDetails content)
            : base(content)
        {
            this.content = content;
        }

        UpdateStructureDataDetails IOpcContainer<UpdateStructureDataDetails>.Content
        {
            get { return this.content; }
        }

        public OpcHistoryUpdateType UpdateType
        {
            get { return (OpcHistoryUpdateType)this.content.PerformInsertReplace; }
        }

        public OpcValueCollection Values
        {
            get { return this.values; }
        }
    }
}
