/*
 * Holds the settings for reading event history and keeps them in a stack ReadEventDetails object,
 * which every constructor and setter writes into directly. Each public constructor first runs the
 * private one. That sets a default window from DateTime.MinValue to one day after the current UTC
 * time. The public constructor then checks its own arguments and overwrites the count, filter and
 * times. DateTime.MinValue in the stored details stands for an unset time, and the nullable
 * StartTime and EndTime properties translate it to and from null. The OpcEventFilter object is
 * kept beside its stack EventFilter content so that Filter can return it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The details used when invoking a read request for history events.
    /// </summary>
    /// <remarks>
    /// This class wraps the underlying stack settings in a more manageable way.
    /// </remarks>
    public class OpcReadEventHistoryDetails : IOpcContainer<ReadEventDetails>, IOpcContainer
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly ReadEventDetails content;
        /// <summary>
        /// Kept alongside content.Filter. The internal constructor leaves it null even when the
        /// wrapped details already have a filter.
        /// </summary>
        private OpcEventFilter filter;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Keeps the default time window, so with a positive count IsUnlimited is true.
        /// </summary>
        public OpcReadEventHistoryDetails(int numberOfEvents, OpcEventFilter filter)
            : this()
        {
            if (numberOfEvents <= 0) {
                throw new ArgumentOutOfRangeException("The number of events can not be lower or equals zero.");
            }
            this.content.NumValuesPerNode = (uint)numberOfEvents;

            Ensure.IsNotNull(filter, nameof(filter));
            this.filter = filter;
            this.content.Filter = ((IOpcContainer<EventFilter>)filter).GetContent();
        }

        /// <summary>
        /// EndTime is set to MinValue, which the EndTime property reports as null.
        /// </summary>
        public OpcReadEventHistoryDetails(DateTime? startTime, int numberOfEvents, OpcEventFilter filter)
            : this()
        {
            if (startTime == null || startTime == DateTime.MinValue) {
                throw new ArgumentException("The start time can not be a null reference (Nothing in Visual Basic) or equals DateTime.MinValue.");
            }
            if (numberOfEvents <= 0) {
                throw new ArgumentOutOfRangeException("The number of events can not be lower or equals zero.");
            }
            this.content.NumValuesPerNode = (uint)numberOfEvents;

            Ensure.IsNotNull(filter, nameof(filter));
            this.filter = filter;
            this.content.Filter = ((IOpcContainer<EventFilter>)filter).GetContent();

            this.content.StartTime = startTime.Value;
            this.content.EndTime = DateTime.MinValue;
        }

        public OpcReadEventHistoryDetails(DateTime? startTime, DateTime? endTime, int numberOfEvents, OpcEventFilter filter)
            : this()
        {
            // Throws only when the count is not positive and neither time is given. A negative
            // count with a time given is cast to uint, so -1 becomes 4294967295.
            if (numberOfEvents <= 0 && (startTime == null || startTime == DateTime.MinValue) && (endTime == null || endTime == DateTime.MinValue)) {
                throw new ArgumentException("The start time and end time can not be a null reference (Nothing in Visual Basic) or equals DateTime.MinValue at the same time while the number of events is lower or equals zero.");
            }
            this.content.NumValuesPerNode = (uint)numberOfEvents;

            Ensure.IsNotNull(filter, nameof(filter));
            this.filter = filter;
            this.content.Filter = ((IOpcContainer<EventFilter>)filter).GetContent();

            // The XOR expression is true exactly when at least one time is non-null: one set gives
            // true ^ false, and both set gives false ^ true. The missing time then becomes
            // MinValue, replacing the default end; with both null, the default window stays.
            if (((startTime != null)^(endTime != null))^((startTime != null)&&(endTime != null))){
                this.content.StartTime = startTime ?? DateTime.MinValue;
                this.content.EndTime = endTime ?? DateTime.MinValue;
            } 
        }

        public OpcReadEventHistoryDetails(DateTime? startTime, DateTime? endTime, OpcEventFilter filter)
            : this()
        {
            // Requires at least one usable time. NumValuesPerNode is not set here and keeps the
            // value of a new ReadEventDetails.
            if ((startTime == null || startTime == DateTime.MinValue) && (endTime == null || endTime == DateTime.MinValue)) {
                throw new ArgumentException("The start time and end time can not be a null reference (Nothing in Visual Basic) or equals DateTime.MinValue at the same time.");
            }

            Ensure.IsNotNull(filter, nameof(filter));
            this.filter = filter;
            this.content.Filter = ((IOpcContainer<EventFilter>)filter).GetContent();

            if (((startTime != null)^(endTime != null))^((startTime != null)&&(endTime != null))){
                this.content.StartTime = startTime ?? DateTime.MinValue;
                this.content.EndTime = endTime ?? DateTime.MinValue;
            } 

        }

        /// <summary>
        /// Wraps existing details as they are, without the defaults or checks of the public
        /// constructors.
        /// </summary>
        [CLSCompliant(false)]
        internal OpcReadEventHistoryDetails(ReadEventDetails content)
        {
            this.content = content;
        }

        private OpcReadEventHistoryDetails()
            : this(new ReadEventDetails())
        {
            this.content.StartTime = DateTime.MinValue;
            // Default end time; IsUnlimited recognises it by its date.
            this.content.EndTime = DateTime.UtcNow.AddDays(1);
        }

        #endregion Public Constructors

        #region Internal Properties

        internal bool IsUnlimited {
            // Compares dates only. Details built with the defaults still count as unlimited later
            // on the same UTC day, but not once the UTC date has changed.
            get => (this.content.StartTime == DateTime.MinValue) && (this.content.EndTime.Date == DateTime.UtcNow.AddDays(1).Date) && (this.content.NumValuesPerNode != 0);
        }

        #endregion Internal Properties

        #region Private Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ReadEventDetails IOpcContainer<ReadEventDetails>.Content
        {
            get => this.content;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object IOpcContainer.Content
        {
            get => this.content;
        }

        #endregion Private Properties

        #region Public Properties

        public DateTime? EndTime
        {
            get
            {
                DateTime time = this.content.EndTime;
                return (time != DateTime.MinValue) ? time : new DateTime?();
            }
            set
            {
                this.content.EndTime = value ?? DateTime.MinValue;
            }
        }

        public OpcEventFilter Filter
        {
            get => this.filter;
            // Rejects null, and refreshes content.Filter only when a different filter is assigned.
            set
            {
                Ensure.IsNotNull(value, nameof(value));

                if (this.filter != value)
                {
                    this.filter = value;
                    this.content.Filter = ((IOpcContainer<EventFilter>)this.filter).GetContent();
                }
            }
        }

        public int NumberOfEvents
        {
            get => (int)this.content.NumValuesPerNode;
            // Casts without checks. Negative values wrap to large unsigned counts and read back as
            // the same negative number.
            set => this.content.NumValuesPerNode = (uint)value;
        }

        public DateTime? StartTime
        {
            get
            {
                DateTime time = this.content.StartTime;
                return (time != DateTime.MinValue) ? time : new DateTime?();
            }
            set
            {
                this.content.StartTime = value ?? DateTime.MinValue;
            }
        }

        #endregion Public Properties
    }
}
