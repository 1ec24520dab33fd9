using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the parameter of request to read the processed history of a node.
    /// </summary>
    public class OpcReadNodeHistoryProcessedDetails : OpcReadHistoryDetails, IOpcContainer<ReadProcessedDetails>
    {
        #region Fields

        private OpcAggregateConfiguration aggregateConfiguration;
        private OpcNodeIdCollection aggregateTypes;
        private ReadProcessedDetails content;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryProcessedDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> containing the earliest time used to request the
        /// historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> containing the latest time used to request the
        /// historical value.
        /// </param>
        /// <param name="aggregateTypes">
        /// The node ids of the aggregate functions used to request the processed history.
        /// </param>
        public OpcReadNodeHistoryProcessedDetails(DateTime startTime, DateTime endTime, IEnumerable<OpcNodeId> aggregateTypes)
            : this(new ReadProcessedDetails())
        {
            // Neither bound may be MinValue, because this request needs a full range.
            if (startTime == DateTime.MinValue || endTime == DateTime.MinValue)
            {
                throw new ArgumentException(
                    "The start and end time can not be DateTime.MinValue.");
            }

            Guard.ThrowIfNullDeep(aggregateTypes, nameof(aggregateTypes), false);

            this.content.StartTime = startTime;
            this.content.EndTime = endTime;
            // These are built from the content's collections only after the content has been
            // assigned by the chained constructor.
            this.aggregateConfiguration = new OpcAggregateConfiguration(this.content.AggregateConfiguration);
            this.aggregateTypes = new OpcNodeIdCollection(this.content.AggregateType);

            foreach (var type in aggregateTypes)
            {
                this.aggregateTypes.Add(type);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryProcessedDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> containing the earliest time used to request the
        /// historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> containing the latest time used to request the
        /// historical value.
        /// </param>
        /// <param name="aggregateTypes">
        /// The node ids of the aggregate functions used to request the processed history.
        /// </param>
        public OpcReadNodeHistoryProcessedDetails(DateTime startTime, DateTime endTime, params OpcNodeId[] aggregateTypes)
            : this(startTime, endTime, (IEnumerable<OpcNodeId>)aggregateTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryProcessedDetails"/> class.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ReadProcessedDetails"/> containing the details parameter.
        /// </param>
        internal OpcReadNodeHistoryProcessedDetails(ReadProcessedDetails content)
            : base(content)
        {
            // This path also creates the configuration and the types wrapper from the
            // native content.
            this.content = content;
            this.aggregateConfiguration = new OpcAggregateConfiguration(this.content.AggregateConfiguration);
            this.aggregateTypes = new OpcNodeIdCollection(this.content.AggregateType);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating characteristics for how aggregates compute their value.
        /// </summary>
        /// <value>
        /// An <see cref="OpcAggregateConfiguration"/> containing the configuration for the
        /// aggregation functions.
        /// </value>
        public OpcAggregateConfiguration AggregateConfiguration => this.aggregateConfiguration;

        /// <summary>
        /// Gets or sets time in milliseconds between each value returned.
        /// </summary>
        /// <value>
        /// A <see cref="Double"/> value containing the aggregation interval.
        /// </value>
        public Double AggregateInterval
        {
            get => this.content.ProcessingInterval;
            set => this.content.ProcessingInterval = value;
        }

        /// <summary>
        /// Gets a value indicating the node ids of the aggregate functions used to request
        /// the processed history.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeIdCollection"/> containing the node ids of the used
        /// aggregate functions.
        /// </value>
        public OpcNodeIdCollection AggregateTypes => this.aggregateTypes;

        /// <summary>
        /// Gets the underlying content.
        /// </summary>
        /// <value>
        /// The underlying <see cref="ReadProcessedDetails"/>.
        /// </value>
        ReadProcessedDetails IOpcContainer<ReadProcessedDetails>.Content => this.content;

        /// <summary>
        /// Gets or sets a value indicating the end of the range to read.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> containing the latest time used to request the
        /// historical value.
        /// </value>
        public DateTime EndTime
        {
            get => this.content.EndTime;
            set
            {
                // Same MinValue rule as the constructor. The order of start and end is not
                // checked.
                if (value == DateTime.MinValue)
                {
                    throw new ArgumentException(
                        "The end time can not be DateTime.MinValue.");
                }

                this.content.EndTime = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the start of the range to read.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> containing the earliest time used to request the
        /// historical value.
        /// </value>
        public DateTime StartTime
        {
            get => this.content.StartTime;
            set
            {
                // Same MinValue rule as the constructor. The order of start and end is not
                // checked.
                if (value == DateTime.MinValue)
                {
                    throw new ArgumentException(
                        "The start time can not be DateTime.MinValue.");
                }

                this.content.StartTime = value;
            }
        }

        #endregion
    }
}
