#region Using Directives

using Opc.Ua;

using System;
using System.Collections.Generic;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's history as the value at the specified time.
    /// </summary>
    public partial class OpcReadNodeHistoryAtTimeDetails : OpcReadHistoryDetails, IOpcContainer<ReadAtTimeDetails>
    {
        #region Private Fields

        /// <summary>
        /// Requested times live in this stack object; StartTime and EndTime are derived from them
        /// and cached.
        /// </summary>
        private readonly ReadAtTimeDetails m_content;

        private DateTime m_endTime;
        private DateTime m_startTime;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="time">The date time of the value.</param>
        public OpcReadNodeHistoryAtTimeDetails(DateTime time)
            : this(new DateTime[] { time })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="times">The date times of the read values.</param>
        public OpcReadNodeHistoryAtTimeDetails(IEnumerable<DateTime> times)
            : this(new ReadAtTimeDetails())
        {
            ArgumentValidator.NotNull(times, nameof(times), false);

            // Adds the times in the order given; duplicates are kept.
            m_content.ReqTimes.AddRange(times);
            // Must run after the times are added, otherwise the cached bounds describe an empty
            // list.
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="times">The date timess of the read values.</param>
        public OpcReadNodeHistoryAtTimeDetails(params DateTime[] times)
            : this((IEnumerable<DateTime>)times)
        {
        }

        #endregion

        #region Internal Constructors

        internal OpcReadNodeHistoryAtTimeDetails(ReadAtTimeDetails content)
            : base(content)
        {
            m_content = content;

            // Initialize the start and end time.
            this.Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the end time.
        /// </summary>
        public DateTime EndTime
        {
            get { return m_endTime; }
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        public DateTime StartTime
        {
            get { return m_startTime; }
        }

        /// <summary>
        /// Gets the list of requested times.
        /// </summary>
        public IEnumerable<DateTime> Times
        {
            get { return m_content.ReqTimes; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the earliest and latest requested time. For 10:00, 08:00 and 12:00 the start is
        /// 08:00 and the end 12:00.
        /// </summary>
        private void Initialize()
        {
            // The search starts from the opposite extremes so that the first time always replaces
            // both.
            m_startTime = DateTime.MaxValue;
            m_endTime = DateTime.MinValue;

            for (int i = 0; i < m_content.ReqTimes.Count; i++)
            {
                DateTime time = m_content.ReqTimes[i];

                if (m_startTime > time)
                {
                    m_startTime = time;
                }

                if (m_endTime < time)
                {
                    m_endTime = time;
                }
            }

            // With no times the start stays at MaxValue and is reset to MinValue; the same happens
            // when every requested time is MaxValue.
            if (m_startTime == DateTime.MaxValue)
            {
                m_startTime = DateTime.MinValue;
            }

            // With no times the range becomes the widest one, MinValue to MaxValue; a single
            // MinValue time also ends up with end MaxValue.
            if (m_endTime == DateTime.MinValue)
            {
                m_endTime = DateTime.MaxValue;
            }
        }

        #endregion

        #region IOpcContainer<ReadAtTimeDetails> Members

        ReadAtTimeDetails IOpcContainer<ReadAtTimeDetails>.Content
        {
            get { return m_content; }
        }

        #endregion
    }
}
