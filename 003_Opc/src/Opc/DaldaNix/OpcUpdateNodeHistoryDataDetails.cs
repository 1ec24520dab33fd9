/*
 * Describes a history update of raw data values for one node. It holds a stack UpdateDataDetails
 * that is also the base class's content, so NodeId and UpdateType both read and write that one
 * object.
 */
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcUpdateNodeHistoryDataDetails : OpcUpdateNodeHistoryDetails, IOpcContainer<UpdateDataDetails>
    {
        UpdateDataDetails content;
        OpcValueCollection values;

        /// <summary>
        /// The internal constructor runs first, so the content exists and its update mode is Update
        /// before NodeId is assigned and the values are added.
        /// </summary>
        public OpcUpdateNodeHistoryDataDetails(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : this(new UpdateDataDetails())
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);
            Guard.ThrowIfNullDeep(values, nameof(values), true);

            NodeId = nodeId;
            // Values is built over content.UpdateValues and filled through it; only the public
            // constructors create it.
            this.values = new OpcValueCollection(content.UpdateValues);

            foreach (var value in values)
            {
                this.values.Add(value);
            }
        }

        public OpcUpdateNodeHistoryDataDetails(OpcNodeId nodeId, params OpcValue[] values)
            : this(nodeId, (IEnumerable<OpcValue>)values)
        {
        }

        internal OpcUpdateNodeHistoryDataDetails(UpdateDataDetails content)
            : base(content)
        {
            this.content = content;
            this.content.PerformInsertReplace = PerformUpdateType.Update;
        }

        UpdateDataDetails IOpcContainer<UpdateDataDetails>.Content
        {
            get { return this.content; }
        }

        public OpcHistoryUpdateType UpdateType
        {
            get { return (OpcHistoryUpdateType)this.content.PerformInsertReplace; }
            set { this.content.PerformInsertReplace = (PerformUpdateType)value; }
        }

        public OpcValueCollection Values
        {
            get { return this.values; }
        }
    }
}
