using Opc.Ua;
using System;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a historical data value.
    /// </summary>
    public partial class OpcHistoryValue : OpcValue
    {
        #region Constructors

        /// <overloads>
        /// Initializes a new instance of the object with the specified value
        /// and timestamp.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the object with the specified value
        /// and timestamp.
        /// </summary>
        /// <param name="value">
        /// The actual data value that is contained in the object.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp of the contained value.
        /// </param>
        public OpcHistoryValue(object value, DateTime timestamp)
            : base(value, timestamp, timestamp)
        { }

        /// <inheritdoc />
        public OpcHistoryValue(object value, DateTime timestamp, OpcStatus status)
            : base(value, timestamp, timestamp, status)
        { }

        /// <inheritdoc />
        [CLSCompliant(false)]
        public OpcHistoryValue(object value, DateTime timestamp, OpcStatusCode statusCode)
            : base(value, timestamp, statusCode)
        { }

        /// <summary>
        /// This wraps a DataValue that already exists, as used by Create(OpcValue).
        /// </summary>
        internal OpcHistoryValue(DataValue content)
            : base(content)
        { }

        internal OpcHistoryValue(DataValue content, ServiceKind? serviceKind)
            : base(content, serviceKind)
        { }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the value timestamp.
        /// </summary>
        /// <returns>
        /// The server timestamp of the value; the source timestamp if no server
        /// timestamp is set.
        /// </returns>
        public virtual DateTime Timestamp { get { return ServerTimestamp ?? SourceTimestamp ?? DateTime.MinValue; } }

        #endregion

        #region Public Operators

        /// <summary>
        /// Determines whether left is less than right.
        /// </summary>
        /// <param name="left">
        /// A value to compare.
        /// </param>
        /// <param name="right">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left is less than right; otherwise
        /// <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcHistoryValue left, OpcHistoryValue right)
        {
            // Only the left operand is checked for null. A null right operand is passed to
            // CompareTo, whose handling is defined in the base class.
            ArgumentValidator.NotNull(left, StringTable.Lookup(414777758), false);
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Determines whether left is less than or equal to right.
        /// </summary>
        /// <param name="left">
        /// A value to compare.
        /// </param>
        /// <param name="right">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left is less than or equal to right; otherwise
        /// <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcHistoryValue left, OpcHistoryValue right)
        {
            ArgumentValidator.NotNull(left, StringTable.Lookup(414777758), false);
            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Determines whether left has a different value from right.
        /// </summary>
        /// <param name="left">
        /// A value to compare.
        /// </param>
        /// <param name="right">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left has a different value from right; otherwise
        /// <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcHistoryValue left, OpcHistoryValue right)
        {
            // This is defined through == so that the two operators can never disagree.
            return !(left == right);
        }

        /// <summary>
        /// Determines whether left has the same value as right.
        /// </summary>
        /// <param name="left">
        /// A value to compare.
        /// </param>
        /// <param name="right">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left has the same value as right; otherwise
        /// <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcHistoryValue left, OpcHistoryValue right)
        {
            // Two nulls are equal, and a null never equals a value that is not null. Equality
            // otherwise means an equal ordering, not an equal payload.
            if (left is null) return right is null;
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether left is greater than right.
        /// </summary>
        /// <param name="left">
        /// A value to compare.
        /// </param>
        /// <param name="right">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left is greater than right; otherwise
        /// <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcHistoryValue left, OpcHistoryValue right)
        {
            // Operand order is swapped, so the null check in < applies to the right operand of >
            // and >=.
            return right < left;
        }

        /// <summary>
        /// Determines whether left is greater than or equal to right.
        /// </summary>
        /// <param name="left">
        /// A value to compare.
        /// </param>
        /// <param name="right">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left is greater than or equal to right; otherwise
        /// <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcHistoryValue left, OpcHistoryValue right)
        {
            return right <= left;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new value of <see cref="OpcHistoryValue"/> by copying
        /// the current value.
        /// </summary>
        /// <param name="value">
        /// The value for which to create a copy as <see cref="OpcHistoryValue"/>.
        /// </param>
        /// <returns>
        /// The new value as <see cref="OpcHistoryValue"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="value"/> is <see langword="null"/>.
        /// </exception>
        public static OpcHistoryValue Create(OpcValue value)
        {
            // The value is converted to a DataValue and rewrapped, keeping its timestamps and
            // status as they are.
            ArgumentValidator.NotNull(value, StringTable.Lookup(414809231), false);

            return new OpcHistoryValue((DataValue)value);
        }

        /// <inheritdoc />
        public static OpcHistoryValue Create<T>(OpcVariableValue<T> value)
        {
            ArgumentValidator.NotNull(value, StringTable.Lookup(414809231), false);

            // A value without a timestamp is stamped with the current UTC time, and that time is
            // used as both the source and server timestamp.
            return new OpcHistoryValue(value.Value, value.Timestamp ?? DateTime.UtcNow, value.Status);
        }

        /// <summary>
        /// Determines the chronological order of this instance and the specified
        /// <see cref="OpcHistoryValue"/> object.
        /// </summary>
        /// <param name="other">
        /// A value to compare.
        /// </param>
        /// <returns>
        /// Indication whether the history values are before (-1), concurrent
        /// (0) or after (1).
        /// </returns>
        public int CompareTo(OpcHistoryValue other)
        {
            // Ordering is defined entirely by the base OpcValue comparison, which the doc comment
            // presents as chronological.
            return base.CompareTo(other);
        }

        /// <summary>
        /// Creates an instance of <see cref="OpcModifiedHistoryValue"/> with
        /// the specified type of modification.
        /// </summary>
        /// <param name="modificationType">
        /// The type of modification that corresponds to the modification to
        /// be applied to the value.
        /// </param>
        /// <returns>
        /// The new instance of <see cref="OpcModifiedHistoryValue"/> that
        /// contains the specified modification information.
        /// </returns>
        public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType)
        {
            return CreateModified(new OpcHistoryModificationInfo(modificationType));
        }

        /// <summary>
        /// Creates an instance of <see cref="OpcModifiedHistoryValue"/> with
        /// the specified type and user name of modification.
        /// </summary>
        /// <param name="modificationType">
        /// The type of modification that corresponds to the modification to
        /// be applied to the value.
        /// </param>
        /// <param name="userName">
        /// The name of the user that initiated the modification.
        /// </param>
        /// <returns>
        /// The new instance of <see cref="OpcModifiedHistoryValue"/> that
        /// contains the specified modification information.
        /// </returns>
        public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType, string userName)
        {
            return CreateModified(new OpcHistoryModificationInfo(modificationType, userName));
        }

        /// <summary>
        /// Creates an instance of <see cref="OpcModifiedHistoryValue"/> with
        /// the specified type of modification.
        /// </summary>
        /// <param name="modificationType">
        /// The type of modification that corresponds to the modification to
        /// be applied to the value.
        /// </param>
        /// <param name="userName">
        /// The name of the user that initiated the modification.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp of when the modification has been made.
        /// </param>
        /// <returns>
        /// The new instance of <see cref="OpcModifiedHistoryValue"/> that
        /// contains the specified modification information.
        /// </returns>
        public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType, string userName, DateTime timestamp)
        {
            return CreateModified(new OpcHistoryModificationInfo(modificationType, userName, timestamp));
        }

        /// <summary>
        /// Creates an instance of <see cref="OpcModifiedHistoryValue"/> with
        /// the specified type of modification.
        /// </summary>
        /// <param name="modificationType">
        /// The type of modification that corresponds to the modification to
        /// be applied to the value.
        /// </param>
        /// <param name="userName">
        /// The name of the user that initiated the modification.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp of when the modification has been made.
        /// </param>
        /// <param name="value">
        /// The value to be set in the modification.
        /// </param>
        /// <returns>
        /// The new instance of <see cref="OpcModifiedHistoryValue"/> that
        /// contains the specified modification information.
        /// </returns>
        public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType, string userName, DateTime timestamp, object value)
        {
            return CreateModified(new OpcHistoryModificationInfo(modificationType, userName, timestamp), value);
        }

        /// <summary>
        /// Creates an instance of <see cref="OpcModifiedHistoryValue"/> with
        /// the specified modification information.
        /// </summary>
        /// <param name="modificationInfo">
        /// The modification information to use for the new instance.
        /// </param>
        /// <returns>
        /// The new instance of <see cref="OpcModifiedHistoryValue"/> that
        /// contains the specified modification information.
        /// </returns>
        public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationInfo modificationInfo)
        {
            ArgumentValidator.NotNull(modificationInfo, StringTable.Lookup(414781419), false);

            // The new value is built from this value's DataValue and the info's ModificationInfo,
            // both passed as they are.
            return new OpcModifiedHistoryValue(((IOpcContainer<DataValue>)this).Content, ((IOpcContainer<ModificationInfo>)modificationInfo).Content);
        }

        /// <summary>
        /// Creates an instance of <see cref="OpcModifiedHistoryValue"/> with
        /// the specified modification information.
        /// </summary>
        /// <param name="modificationInfo">
        /// The modification information to use for the new instance.
        /// </param>
        /// <param name="value">
        /// The value to be set in the modification.
        /// </param>
        /// <returns>
        /// The new instance of <see cref="OpcModifiedHistoryValue"/> that
        /// contains the specified modification information.
        /// </returns>
        public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationInfo modificationInfo, object value)
        {
            var modified = CreateModified(modificationInfo);
            // The value is replaced after construction, so the modified entry keeps this entry's
            // timestamps and status.
            modified.Value = value;
            return modified;
        }

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return Equals(other as OpcHistoryValue);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the
        /// current object.
        /// </summary>
        /// <param name="other">
        /// The object to compare with the current object.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified object is equal to the
        /// current object; otherwise, <see langword="false"/>.
        /// </returns>
        public bool Equals(OpcHistoryValue other)
        {
            // Equality goes through CompareTo, so two entries with the same ordering compare equal
            // even when their values differ. GetHashCode below stays with the base.
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>
        /// A hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Gets a string that represents the current object.
        /// </summary>
        /// <param name="format">
        /// The format applied to the stringification of the contained
        /// value.
        /// </param>
        /// <param name="formatProvider">
        /// An object that supplies culture information to be used in
        /// formatting the contained value to string.
        /// </param>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            var value = base.ToString(format, formatProvider);
            return string.Format(StringTable.Lookup(414781330), Timestamp, value);
        }

        #endregion
    }
}
