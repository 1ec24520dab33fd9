#region Using Directives

using Opc.Ua;

using System;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's history.
    /// </summary>
    public abstract partial class OpcReadNodeHistoryDetails : OpcReadHistoryDetails,
        IOpcContainer<ReadRawModifiedDetails>
    {
        #region Private Fields

        /// <summary>
        /// Shared by the raw and modified subclasses, which only set different flags on it.
        /// </summary>
        private ReadRawModifiedDetails m_content;

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        protected OpcReadNodeHistoryDetails(int numberOfValues)
            : this()
        {
            // Zero or less is rejected when only a count is given, because nothing else limits the
            // read.
            if (numberOfValues <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfValues));
            }

            m_content.NumValuesPerNode = (UInt32)numberOfValues;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        protected OpcReadNodeHistoryDetails(DateTime? startTime, int numberOfValues)
            : this()
        {
            // A start time is needed here, since the end is cleared to MinValue below and the read
            // runs forward from the start.
            if (startTime == null || startTime == DateTime.MinValue)
            {
                throw new ArgumentException(Resources.OpcReadNodeHistory_InvalidStartTime);
            }

            if (numberOfValues <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfValues));
            }

            m_content.NumValuesPerNode = (UInt32)numberOfValues;
            m_content.StartTime = startTime.Value;
            // Replaces the default end of one day ahead with MinValue, the "not set" value.
            m_content.EndTime = DateTime.MinValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="endTime">The end time of reading the values.</param>
        /// <param name="numberOfValues">The number of values per node, that should be returned.</param>
        protected OpcReadNodeHistoryDetails(DateTime? startTime, DateTime? endTime, int numberOfValues)
            : this()
        {
            // A count of zero or less is only allowed when a start or end time limits the read.
            if (numberOfValues <= 0)
            {
                if ((startTime == null || startTime == DateTime.MinValue) && (endTime == null || endTime == DateTime.MinValue))
                {
                    throw new ArgumentException(Resources.OpcReadNodeHistory_NoStartOrEndTimeAndNoNumberOfValues);
                }
            }

            // Stored even when zero or less; a negative count becomes a large unsigned value.
            m_content.NumValuesPerNode = (UInt32)numberOfValues;

            // When both times are null the default range from the private constructor is kept.
            if (startTime != null || endTime != null)
            {
                m_content.StartTime = startTime ?? DateTime.MinValue;
                m_content.EndTime = endTime ?? DateTime.MinValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="startTime">The start time of reading the values.</param>
        /// <param name="endTime">The end time of reading the values.</param>
        protected OpcReadNodeHistoryDetails(DateTime? startTime, DateTime? endTime)
            : this()
        {
            // A start or end time is required, since this overload sets no count.
            if ((startTime == null || startTime == DateTime.MinValue) && (endTime == null || endTime == DateTime.MinValue))
            {
                throw new ArgumentException(Resources.OpcReadNodeHistory_NoStartTimeOrEndTime);
            }

            if (startTime != null || endTime != null)
            {
                m_content.StartTime = startTime ?? DateTime.MinValue;
                m_content.EndTime = endTime ?? DateTime.MinValue;
            }
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails" /> class.
        /// </summary>
        /// <param name="content">The content.</param>
        [CLSCompliant(false)]
        protected internal OpcReadNodeHistoryDetails(ReadRawModifiedDetails content)
            : base(content)
        {
            m_content = content;
        }

        #endregion

        #region Private Constructors

        /// <summary>
        /// Defaults for every public constructor: raw values, no bounds, from MinValue up to one
        /// day after the current UTC time.
        /// </summary>
        private OpcReadNodeHistoryDetails()
            : this(new ReadRawModifiedDetails())
        {
            /* This constructor is only called to set the defaults that will be used by
             * other constructors.
             */
            m_content.IsReadModified = false;
            m_content.ReturnBounds = false;
            m_content.StartTime = DateTime.MinValue;
            // The end lies one day ahead so that values stamped up to now fall inside the range.
            m_content.EndTime = DateTime.UtcNow.AddDays(1);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// True while the defaults are in place: no start, an end on tomorrow's UTC date, and a
        /// count other than zero. The check compares dates only, so it turns false once the UTC
        /// date moves on past the stored end.
        /// </summary>
        internal bool IsOpenEndedToday()
        {
            return (
                m_content.StartTime == DateTime.MinValue &&
                m_content.EndTime.Date == DateTime.UtcNow.AddDays(1).Date &&
                m_content.NumValuesPerNode != 0);
        }

        #endregion

        #region IOpcContainer<ReadRawModifiedDetails> Members

        ReadRawModifiedDetails IOpcContainer<ReadRawModifiedDetails>.Content
        {
            get { return m_content; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the end time to retrieve the history.
        /// </summary>
        /// <value>
        /// A <see cref="Nullable{DateTime}"/> object that contains the end time
        /// to retrieve the node's history.  If not specified it's value will be
        /// <see cref="Nullable{DateTime}.Null"/>; this will retrieve the node's
        /// whole history.
        /// </value>
        public DateTime? EndTime
        {
            get
            {
                DateTime value = m_content.EndTime;

                // MinValue stands for "not set" and reads as null; the default end one day ahead
                // is returned as a real time.
                if (value == DateTime.MinValue)
                {
                    return null;
                }

                return value;
            }
            set { m_content.EndTime = value ?? DateTime.MinValue; }
        }

        /// <summary>
        /// Gets or sets the number of values per node, that should be returned.
        /// </summary>
        /// <value>
        /// The number of values per node, that should be returned.
        /// </value>
        public int NumberOfValues
        {
            get { return (Int32)m_content.NumValuesPerNode; }
            // The cast is unchecked, so a negative value is stored as a large unsigned count.
            set { m_content.NumValuesPerNode = (UInt32)value; }
        }

        /// <summary>
        /// Gets or sets the start time to retrieve the history.
        /// </summary>
        /// <value>
        /// A <see cref="Nullable{DateTime}"/> object that contains the start time
        /// to retrieve the node's history. If not specified it's value will
        /// be <see cref="Nullable{DateTime}.Null"/>; this will retrieve the node's
        /// whole history.
        /// </value>
        public DateTime? StartTime
        {
            get
            {
                DateTime value = m_content.StartTime;

                if (value == DateTime.MinValue)
                {
                    return null;
                }

                return value;
            }
            // Null is stored as MinValue, the same value the getter reports as null.
            set { m_content.StartTime = value ?? DateTime.MinValue; }
        }

        #endregion
    }
}
