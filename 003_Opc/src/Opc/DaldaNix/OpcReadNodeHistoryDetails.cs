using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the parameter of request to read the history of a node between two times.
    /// </summary>
    public abstract class OpcReadNodeHistoryDetails : OpcReadHistoryDetails, IOpcContainer<ReadRawModifiedDetails>
    {
        private ReadRawModifiedDetails content;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        protected OpcReadNodeHistoryDetails(Int32 numberOfValues) : this()
        {
            // Zero or negative counts are rejected. The defaults from the private constructor stay
            // in place, so this shape is recognised by IsLatestValuesRequest.
            if (numberOfValues <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    "The number of values can not be lower or equals zero.");
            }

            this.content.NumValuesPerNode = (UInt32) numberOfValues;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        protected OpcReadNodeHistoryDetails(DateTime? startTime, Int32 numberOfValues) : this()
        {
            // A start is required here, because the request reads forward from it.
            if (startTime == null || startTime == DateTime.MinValue)
            {
                const String message = "The start time can not be a " +
                    "null reference (Nothing in Visual Basic) or equals DateTime.MinValue.";

                throw new ArgumentException(message);
            }

            if (numberOfValues <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    "The number of values can not be lower or equals zero.");
            }

            this.content.NumValuesPerNode = (UInt32) numberOfValues;
            this.content.StartTime = startTime.Value;
            // MinValue stands for no end time, so the read runs from the start until
            // numberOfValues values are returned.
            this.content.EndTime = DateTime.MinValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// earliest time used to request the historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        /// <param name="numberOfValues">
        /// The number of values per node to return.
        /// </param>
        protected OpcReadNodeHistoryDetails(DateTime? startTime, DateTime? endTime, Int32 numberOfValues) : this()
        {
            // A count of zero or less is accepted only when at least one bound is a real time.
            if (numberOfValues <= 0)
            {
                if ((startTime == null || startTime == DateTime.MinValue) &&
                    (endTime == null || endTime == DateTime.MinValue))
                {
                    const String message = "The start time and end time can not be a " +
                        "null reference (Nothing in Visual Basic) or equals " +
                        "DateTime.MinValue at the same time while the number of values is " +
                        "lower or equals zero.";

                    throw new ArgumentException(message);
                }
            }

            this.content.NumValuesPerNode = (UInt32) numberOfValues;

            // This evaluates as (s xor e) or (s and e), which is true whenever at least one bound
            // is non-null. If both are null, the private constructor's defaults remain. A null
            // bound is stored as MinValue.
            Boolean allowedReverseParameters = (startTime != null) ^
                (endTime != null) || (startTime != null && endTime != null);

            if (allowedReverseParameters)
            {
                this.content.StartTime = startTime ?? DateTime.MinValue;
                this.content.EndTime = endTime ?? DateTime.MinValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="startTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// earliest time used to request the historical value.
        /// </param>
        /// <param name="endTime">
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </param>
        protected OpcReadNodeHistoryDetails(DateTime? startTime, DateTime? endTime) : this()
        {
            // At least one bound must be a real time; MinValue counts as missing.
            if ((startTime == null || startTime == DateTime.MinValue) &&
                (endTime == null || endTime == DateTime.MinValue))
            {
                const String message = "The start time and end time can not be a " +
                    "null reference (Nothing in Visual Basic) or equals DateTime.MinValue at the " +
                    "same time.";

                throw new ArgumentException(message);
            }

            Boolean allowedReverseParameters = (startTime != null) ^
                (endTime != null) || (startTime != null && endTime != null);

            if (allowedReverseParameters)
            {
                this.content.StartTime = startTime ?? DateTime.MinValue;
                this.content.EndTime = endTime ?? DateTime.MinValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        /// <param name="content">
        /// A <see cref="HistoryReadDetails"/> containing the details parameter.
        /// </param>
        [CLSCompliant(false)]
        protected internal OpcReadNodeHistoryDetails(ReadRawModifiedDetails content) : base(content)
        {
            this.content = content;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeHistoryDetails"/> class.
        /// </summary>
        private OpcReadNodeHistoryDetails() : this(new ReadRawModifiedDetails())
        {
            // Defaults: start is MinValue and end is one day past the current UTC time.
            // IsLatestValuesRequest detects exactly this shape.
            this.content.IsReadModified = false;
            this.content.ReturnBounds = false;
            this.content.StartTime = DateTime.MinValue;
            this.content.EndTime = DateTime.UtcNow.AddDays(1);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the details request a number of the latest values instead of a
        /// time range.
        /// </summary>
        internal Boolean IsLatestValuesRequest()
        {
            // Only the date of the end is compared with tomorrow's UTC date. A request built just
            // before UTC midnight and checked after it no longer matches.
            if (this.content.StartTime == DateTime.MinValue &&
                (this.content.EndTime).Date == DateTime.UtcNow.AddDays(1).Date)
            {
                return this.content.NumValuesPerNode != 0;
            }

            return false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying content.
        /// </summary>
        /// <value>
        /// The underlying <see cref="ReadRawModifiedDetails"/>.
        /// </value>
        ReadRawModifiedDetails IOpcContainer<ReadRawModifiedDetails>.Content => this.content;

        /// <summary>
        /// Gets a value indicating the latest time.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// latest time used to request the historical value.
        /// </value>
        public DateTime? EndTime
        {
            get
            {
                DateTime dateTime = this.content.EndTime;

                // MinValue maps to null on read, and null maps to MinValue on write.
                if (dateTime == DateTime.MinValue)
                {
                    return null;
                }

                return dateTime;
            }
            set => this.content.EndTime = value ?? DateTime.MinValue;
        }

        /// <summary>
        /// The number of values per node to return.
        /// </summary>
        public Int32 NumberOfValues
        {
            get => (Int32)this.content.NumValuesPerNode;
            // Unlike the constructors, there is no validation here. The value is cast directly to
            // the native unsigned count.
            set => this.content.NumValuesPerNode = (UInt32)value;
        }

        /// <summary>
        /// Gets a value indicating the earliest time.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> or <c>null</c> containing the
        /// earliest time used to request the historical value.
        /// </value>
        public DateTime? StartTime
        {
            get
            {
                DateTime dateTime = this.content.StartTime;

                if (dateTime == DateTime.MinValue)
                {
                    return null;
                }

                return dateTime;
            }
            set => this.content.StartTime = value ?? DateTime.MinValue;
        }

        #endregion
    }
}
