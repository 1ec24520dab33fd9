#region Using Directives

using Opc.Ua;

using System;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents details describing the reading of an OPC UA node's event history.
    /// </summary>
    public class OpcReadEventHistoryDetails : OpcReadHistoryDetails, IOpcContainer<ReadEventDetails>
    {
        #region Private Fields

        /// <summary>
        /// Wraps the stack's event details object; every public property reads and writes this one
        /// instance.
        /// </summary>
        private readonly ReadEventDetails m_content;
        /// <summary>
        /// Built once over the content's filter, so clauses added through Filter change the request
        /// that is sent.
        /// </summary>
        private readonly OpcEventFilter m_filter;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadEventHistoryDetails"/> class.
        /// </summary>
        public OpcReadEventHistoryDetails()
            : base(new ReadEventDetails())
        {
            // The base constructor has already stored the new details object; taking it back from
            // the container keeps both views on the same instance.
            m_content = (ReadEventDetails)ContainerUnwrapper.ContentOrDefault<HistoryReadDetails>(this);
            m_filter = new OpcEventFilter(m_content.Filter);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the end time to retrieve the history.
        /// </summary>
        /// <value>
        /// A <see cref="Nullable{DateTime}"/> object that contains the end time
        /// to retrieve the node's history. If not specified it's value will
        /// be <see cref="Nullable{DateTime}.Null"/>; this will retrieve the node's
        /// whole history.
        /// </value>
        public DateTime? EndTime
        {
            get
            {
                // DateTime.MinValue stands for "not set" on the wire, so the getter turns it into
                // null.
                var value = m_content.EndTime;
                return (
                    value != DateTime.MinValue
                    ? (DateTime?)value
                    : null);
            }
            set
            {
                // Null is stored as DateTime.MinValue; setting MinValue directly therefore also
                // reads back as null.
                if (value == null)
                {
                    m_content.EndTime = DateTime.MinValue;
                }
                else
                {
                    m_content.EndTime = value.Value;
                }
            }
        }

        /// <summary>
        /// Gets the event filter.
        /// </summary>
        /// <value>
        /// An <see cref="OpcEventFilter"/> object that contains a collection of filter clauses
        /// for OPC UA node's events to be returned. If the filter is empty than every event is returned.
        /// </value>
        public OpcEventFilter Filter
        {
            get { return m_filter; }
        }

        /// <summary>
        /// Gets or sets the number of values per node, that should be returned.
        /// </summary>
        /// <value>
        /// The number of values per node, that should be returned.
        /// </value>
        public int NumberOfValues
        {
            // Values above Int32.MaxValue read back as negative numbers because the cast is
            // unchecked.
            get { return (Int32)m_content.NumValuesPerNode; }
            // A negative value turns into a large unsigned count, for example -1 becomes
            // 4294967295.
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
                // Same MinValue-as-null mapping as EndTime.
                var value = m_content.StartTime;
                return (
                    value != DateTime.MinValue
                    ? (DateTime?)value
                    : null);
            }
            set
            {
                if (value == null)
                {
                    // Null is stored as DateTime.MinValue, the value the getter reports as null.
                    m_content.StartTime = DateTime.MinValue;
                }
                else
                {
                    m_content.StartTime = value.Value;
                }
            }
        }

        #endregion

        #region IOpcContainer<ReadEventDetails> Members

        ReadEventDetails IOpcContainer<ReadEventDetails>.Content
        {
            get { return m_content; }
        }

        #endregion
    }
}
