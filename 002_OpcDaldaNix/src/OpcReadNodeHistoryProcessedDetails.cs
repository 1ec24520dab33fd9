#region Using Directives

using Opc.Ua;

using System;
using System.Collections.Generic;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's processed history.
    /// </summary>
    public class OpcReadNodeHistoryProcessedDetails : OpcReadHistoryDetails, IOpcContainer<ReadProcessedDetails>
    {
        #region Private Fields

        /// <summary>
        /// Both wrappers are created by every constructor, also for content that wraps stack
        /// details.
        /// </summary>
        private readonly OpcAggregateConfiguration m_aggregateConfig;
        private readonly OpcNodeIdCollection m_aggregateTypes;
        private readonly ReadProcessedDetails m_content;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryProcessedDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="aggregateTypes">The aggregate types.</param>
        public OpcReadNodeHistoryProcessedDetails(DateTime startTime, DateTime endTime, IEnumerable<OpcNodeId> aggregateTypes)
            : this(new ReadProcessedDetails())
        {
            // Both times are required, since MinValue means "not set".
            if (startTime == DateTime.MinValue || endTime == DateTime.MinValue)
            {
                throw new ArgumentException(Resources.OpcReadNodeHistory_NoStartOrEndTime);
            }

            ArgumentValidator.NotNull(aggregateTypes, nameof(aggregateTypes), false);

            m_content.StartTime = startTime;
            m_content.EndTime = endTime;

            // The wrappers work on the collections inside the content, so edits through these
            // properties reach the request.
            m_aggregateConfig = new OpcAggregateConfiguration(m_content.AggregateConfiguration);
            m_aggregateTypes = new OpcNodeIdCollection(m_content.AggregateType);

            // Types are added in the order given; duplicates are not removed.
            foreach (OpcNodeId aggregateType in aggregateTypes)
            {
                m_aggregateTypes.Add(aggregateType);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryProcessedDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="aggregateTypes">The aggregate types.</param>
        public OpcReadNodeHistoryProcessedDetails(DateTime startTime, DateTime endTime, params OpcNodeId[] aggregateTypes)
            : this(startTime, endTime, (IEnumerable<OpcNodeId>)aggregateTypes)
        { }

        #endregion

        #region Internal Constructors

        internal OpcReadNodeHistoryProcessedDetails(ReadProcessedDetails content)
            : base(content)
        {
            m_content = content;
            m_aggregateConfig = new OpcAggregateConfiguration(m_content.AggregateConfiguration);
            m_aggregateTypes = new OpcNodeIdCollection(m_content.AggregateType);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the aggregate configuration.
        /// </summary>
        public OpcAggregateConfiguration AggregateConfiguration
        {
            get { return m_aggregateConfig; }
        }

        /// <summary>
        /// Gets or sets the aggregate interval.
        /// </summary>
        public double AggregateInterval
        {
            get { return m_content.ProcessingInterval; }
            set { m_content.ProcessingInterval = value; }
        }

        /// <summary>
        /// Gets the aggregate types.
        /// </summary>
        public OpcNodeIdCollection AggregateTypes
        {
            get { return m_aggregateTypes; }
        }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public DateTime EndTime
        {
            get { return m_content.EndTime; }
            set
            {
                // MinValue is rejected because it means "not set" in the request.
                if (value == DateTime.MinValue)
                {
                    throw new ArgumentException(Resources.OpcReadNodeHistory_InvalidEndTime);
                }
                m_content.EndTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_content.StartTime; }
            set
            {
                // Same check as the end time; the start is not compared with the end.
                if (value == DateTime.MinValue)
                {
                    throw new ArgumentException(Resources.OpcReadNodeHistory_InvalidStartTime);
                }

                m_content.StartTime = value;
            }
        }

        #endregion

        #region IOpcContainer<ReadProcessedDetails> Members

        ReadProcessedDetails IOpcContainer<ReadProcessedDetails>.Content
        {
            get { return m_content; }
        }

        #endregion
    }
}
