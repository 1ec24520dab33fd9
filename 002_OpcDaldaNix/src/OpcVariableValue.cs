using System;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Defines a combined value, status and timestamp pair representing the
    ///     OPC UA <see cref="OpcVariableNode" />.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class OpcVariableValue<T> : OpcAttributeValue<T>
    {
        /// <summary>
        ///     The status code.
        /// </summary>
        private OpcStatus status;

        /// <summary>
        ///     The timestamp.
        /// </summary>
        private DateTime? timestamp;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcVariableValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public OpcVariableValue(T value)
            : base(OpcAttribute.Value, value)
        {
            // Every constructor chains through here, so status starts Good unless a later overload
            // replaces it.
            status = OpcStatusCode.Good;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcVariableValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="timestamp">The timestamp.</param>
        public OpcVariableValue(T value, DateTime timestamp)
            : this(value)
        {
            // DateTime.MinValue is treated as "no timestamp", leaving Timestamp null instead of
            // storing the minimum date.
            if (timestamp != DateTime.MinValue)
            {
                this.timestamp = timestamp;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcVariableValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="status">The status.</param>
        public OpcVariableValue(T value, DateTime timestamp, OpcStatus status)
            : this(value, timestamp)
        {
            // A null status keeps the Good default set by the first constructor.
            if (status != null)
            {
                this.status = status;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcVariableValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="statusCode">The status code.</param>
        [CLSCompliant(false)]
        public OpcVariableValue(T value, DateTime timestamp, OpcStatusCode statusCode)
            : this(value, timestamp)
        {
            // A status code always overwrites the default; there is no null case for it.
            status = statusCode;
        }

        /// <summary>
        ///     Gets the value of the node attribute as a status code.
        /// </summary>
        public OpcStatus Status => status;

        /// <summary>
        ///     Gets the value of the node attribute as a time stamp.
        /// </summary>
        public DateTime? Timestamp => timestamp;

        /// <summary>
        ///     Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Two formats are used so a missing timestamp is left out of the text rather than
            // printed as empty.
            if (!timestamp.HasValue)
            {
                return string.Format(ResourceStringCache.Lookup(414907233), status.Description, base.ToString());
            }

            // Status description, timestamp and base text are passed in that order to the format
            // string.
            return string.Format(ResourceStringCache.Lookup(414907159), status.Description, timestamp, base.ToString());
        }
    }
}
