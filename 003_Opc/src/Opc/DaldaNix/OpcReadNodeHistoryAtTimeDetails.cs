using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the parameter of request to read the history of a node for the specified times.
    /// </summary>
    public class OpcReadNodeHistoryAtTimeDetails : OpcReadHistoryDetails, IOpcContainer<ReadAtTimeDetails>
    {
        #region Fields

        private ReadAtTimeDetails content;
        private DateTime maximalTime;
        private DateTime minimalTime;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="time">
        /// A <see cref="DateTime"/> containing the time used to request the historical value.
        /// </param>
        public OpcReadNodeHistoryAtTimeDetails(DateTime time)
            : this(new DateTime[] { time })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="times">
        /// An <see cref="IEnumerable{T}"/> or <see cref="DateTime"/> values containing the times
        /// used to request the historical values.
        /// </param>
        public OpcReadNodeHistoryAtTimeDetails(IEnumerable<DateTime> times)
            : this(new ReadAtTimeDetails())
        {
            Guard.ThrowIfNullDeep(times, nameof(times), false);

            // Times are appended in the given order and duplicates are kept. Start and end are
            // then recomputed from the full list.
            this.content.ReqTimes.AddRange(times);

            this.UpdateValues();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="times">
        /// An array of <see cref="DateTime"/> values containing the times used to request the
        /// historical values.
        /// </param>
        public OpcReadNodeHistoryAtTimeDetails(params DateTime[] times)
            : this((IEnumerable<DateTime>)times)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryAtTimeDetails"/> class.
        /// </summary>
        /// <param name="content">
        /// A <see cref="ReadAtTimeDetails"/> containing the details parameter.
        /// </param>
        internal OpcReadNodeHistoryAtTimeDetails(ReadAtTimeDetails content)
            : base(content)
        {
            this.content = content;

            // Start and end are computed only here. Editing the Times list afterwards does not
            // update StartTime or EndTime.
            this.UpdateValues();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying content.
        /// </summary>
        /// <value>
        /// The underlying <see cref="ReadAtTimeDetails"/>.
        /// </value>
        ReadAtTimeDetails IOpcContainer<ReadAtTimeDetails>.Content => this.content;

        /// <summary>
        /// Gets a value indicating the latest time.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> containing the maximal time used to request the historical value.
        /// </value>
        public DateTime EndTime => this.maximalTime;

        /// <summary>
        /// Gets a value indicating the earliest time.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> containing the minimal time used to request the historical value.
        /// </value>
        public DateTime StartTime => this.minimalTime;

        /// <summary>
        /// Gets the times used to request the historical values.
        /// </summary>
        /// <value>
        /// An <see cref="IEnumerable{T}"/> of <see cref="DateTime"/> values containing the
        /// times used to request the historical values.
        /// </value>
        public IEnumerable<DateTime> Times => this.content.ReqTimes;

        #endregion

        #region Methods

        /// <summary>
        /// Updates the minimal and maximal times from the requested times.
        /// </summary>
        private void UpdateValues()
        {
            // Sentinels start inverted so that the first time sets both bounds. Example: 10:00,
            // 08:00 and 12:00 give a start of 08:00 and an end of 12:00.
            this.minimalTime = DateTime.MaxValue;
            this.maximalTime = DateTime.MinValue;

            for (Int32 i = 0; i < this.content.ReqTimes.Count; i++)
            {
                var time = this.content.ReqTimes[i];

                if (this.minimalTime > time)
                {
                    this.minimalTime = time;
                }

                if (this.maximalTime < time)
                {
                    this.maximalTime = time;
                }
            }

            // With no times, the bounds fall back to the full range: start becomes MinValue and
            // end becomes MaxValue.
            if (this.minimalTime == DateTime.MaxValue)
            {
                this.minimalTime = DateTime.MinValue;
            }

            if (this.maximalTime == DateTime.MinValue)
            {
                this.maximalTime = DateTime.MaxValue;
            }
        }

        #endregion
    }
}
