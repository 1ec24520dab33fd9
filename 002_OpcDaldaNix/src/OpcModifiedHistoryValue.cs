using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a result returned by the OPC UA server for a request to read the raw historic
    ///   events for an OPC UA node.
    /// </summary>
    public partial class OpcModifiedHistoryValue : OpcHistoryValue, IOpcContainer<Ua.ModificationInfo>
    {
        /// <summary>
        /// Never null after construction, because every constructor passes the value through the
        /// argument guard; the modification properties below dereference it without checks.
        /// </summary>
        private OpcHistoryModificationInfo _modificationInfo;

        /// <summary>
        ///   Creates and initializes a new instance of the
        ///   <see cref="OpcModifiedHistoryValue" /> class.
        /// </summary>
        /// <param name="value">
        ///   The OPC UA historic value of the OPC UA node at <paramref name="timestamp" />.
        /// </param>
        /// <param name="timestamp">
        ///   The OPC UA timestamp of the <paramref name="value" />.
        /// </param>
        /// <param name="modificationInfo">
        ///   The OPC UA history modification information for the OPC UA history value
        ///   represented by the current <see cref="OpcModifiedHistoryValue" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="value" /> is <see langword="null" />.
        /// </exception>
        public OpcModifiedHistoryValue(Object value, DateTime timestamp, OpcHistoryModificationInfo modificationInfo)
            : base(value, timestamp)
        {
            // Rejects a null modification info after the base constructor has already run.
            ArgumentGuard.a(modificationInfo, ResourceStringCache.Lookup(414781419), false);
            _modificationInfo = modificationInfo;
        }

        /// <summary>
        ///   Creates and initializes a new instance of the
        ///   <see cref="OpcModifiedHistoryValue" /> class.
        /// </summary>
        /// <param name="value">
        ///   The OPC UA historic value of the OPC UA node at <paramref name="timestamp" />.
        /// </param>
        /// <param name="timestamp">
        ///   The OPC UA timestamp of the <paramref name="value" />.
        /// </param>
        /// <param name="status">
        ///   The OPC UA quality of the <paramref name="value" />.
        /// </param>
        /// <param name="modificationInfo">
        ///   The OPC UA history modification information for the OPC UA history value
        ///   represented by the current <see cref="OpcModifiedHistoryValue" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="value" /> is <see langword="null" /> or
        ///   <paramref name="status" /> is <see langword="null" />.
        /// </exception>
        public OpcModifiedHistoryValue(Object value, DateTime timestamp, OpcStatus status, OpcHistoryModificationInfo modificationInfo)
            : base(value, timestamp, status)
        {
            ArgumentGuard.a(modificationInfo, ResourceStringCache.Lookup(414781419), false);
            _modificationInfo = modificationInfo;
        }

        /// <summary>
        ///   Creates and initializes a new instance of the
        ///   <see cref="OpcModifiedHistoryValue" /> class.
        /// </summary>
        /// <param name="value">
        ///   The OPC UA historic value of the OPC UA node at <paramref name="timestamp" />.
        /// </param>
        /// <param name="timestamp">
        ///   The OPC UA timestamp of the <paramref name="value" />.
        /// </param>
        /// <param name="statusCode">
        ///   The OPC UA quality of <paramref name="value" />.
        /// </param>
        /// <param name="modificationInfo">
        ///   The OPC UA history modification information for the OPC UA history value
        ///   represented by the current <see cref="OpcModifiedHistoryValue" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="value" /> is <see langword="null" />.
        /// </exception>
        [CLSCompliant(false)]
        public OpcModifiedHistoryValue(Object value, DateTime timestamp, OpcStatusCode statusCode, OpcHistoryModificationInfo modificationInfo)
            : base(value, timestamp, statusCode)
        {
            ArgumentGuard.a(modificationInfo, ResourceStringCache.Lookup(414781419), false);
            _modificationInfo = modificationInfo;
        }

        internal OpcModifiedHistoryValue(DataValue dataValue, ModificationInfo modificationInfo)
            : this(dataValue, modificationInfo, null)
        {
        }

        /// <summary>
        /// Wraps the stack's ModificationInfo in a new OpcHistoryModificationInfo, so each call
        /// creates a separate wrapper instance.
        /// </summary>
        internal OpcModifiedHistoryValue(DataValue dataValue, ModificationInfo modificationInfo, ServiceKind? serviceKind)
            : base(dataValue, serviceKind)
        {
            ArgumentGuard.a(modificationInfo, ResourceStringCache.Lookup(414781947), false);
            _modificationInfo = new OpcHistoryModificationInfo(modificationInfo);
        }

        ModificationInfo IOpcContainer<ModificationInfo>.Content
        {
            // Returns the wrapped stack object, or its default when the wrapper has none.
            get { return OpcContainerExtensions.ContentOrDefault<ModificationInfo>(_modificationInfo); }
        }

        /// <summary>
        ///   Gets the OPC UA history modification information associated with the current
        ///   <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcHistoryModificationInfo" /> object instance specifying the OPC UA
        ///   history modification information for the OPC UA history value represented by the
        ///   current <see cref="OpcModifiedHistoryValue" />.
        /// </value>
        public OpcHistoryModificationInfo ModificationInfo
        {
            get { return _modificationInfo; }
        }

        /// <summary>
        ///   Gets the time whan the OPC UA history value has been modified.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcHistoryModificationInfo" /> object instance specifying the OPC UA
        ///   history modification information for the OPC UA history value represented by the
        ///   current <see cref="OpcModifiedHistoryValue" />.
        /// </value>
        public DateTime ModificationTime
        {
            get { return _modificationInfo.Time; }
        }

        /// <summary>
        ///   Gets the sort of modification which occurred.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcHistoryModificationInfo" /> object instance specifying the OPC UA
        ///   history modification information for the OPC UA history value represented by the
        ///   current <see cref="OpcModifiedHistoryValue" />.
        /// </value>
        public OpcHistoryModificationType ModificationType
        {
            get { return _modificationInfo.Type; }
        }

        /// <summary>
        ///   Gets the user name of the person who performed the modification.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcHistoryModificationInfo" /> object instance specifying the OPC UA
        ///   history modification information for the OPC UA history value represented by the
        ///   current <see cref="OpcModifiedHistoryValue" />.
        /// </value>
        public String ModificationUserName
        {
            get { return _modificationInfo.UserName; }
        }

        /// <summary>
        ///   Gets the time the OPC Data Access server received the OPC UA history value.
        /// </summary>
        /// <value>
        ///   The time the OPC Data Access server received the OPC UA history value. The time is
        ///   derived from the <see cref="OpcModifiedHistoryValue.ModificationTime" /> property.
        /// </value>
        public override DateTime Timestamp
        {
            // Overrides the base timestamp with the modification time, so the source timestamp
            // passed to the constructors is not what this property reports.
            get { return _modificationInfo.Time; }
        }
        
                #region Comparable Members

        /// <summary>
        ///   Determines whether the first <see cref="OpcModifiedHistoryValue" /> object is
        ///   less-than the second <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" />
        ///   is less than the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        [DebuggerStepThrough]
        public static Boolean operator <(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right)
        {
            // Only the left operand is guarded; a null right operand is passed through to
            // CompareTo.
            ArgumentGuard.a(left, ResourceStringCache.Lookup(414777758), false);
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcModifiedHistoryValue" /> object is
        ///   less-than or equal-to the second <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is less than
        ///   or equal to the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        [DebuggerStepThrough]
        public static Boolean operator <=(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right)
        {
            ArgumentGuard.a(left, ResourceStringCache.Lookup(414777758), false);
            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcModifiedHistoryValue" /> object
        ///   is not equal to the second <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the <paramref name="left" /> is not equal to
        ///   <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        [DebuggerStepThrough]
        public static Boolean operator !=(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right)
        {
            // Defined through == so that both operators agree on null handling.
            return !(left == right);
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcModifiedHistoryValue" /> object
        ///   is equal to the second <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the <paramref name="left" /> is equal to
        ///   <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        [DebuggerStepThrough]
        public static Boolean operator ==(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right)
        {
            // Two null references are equal; a null left never reaches Equals.
            if (left is null)
                return right is null;

            return left.Equals(right);
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcModifiedHistoryValue" /> object is
        ///   greater-than the second <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is greater than the
        ///   value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        [DebuggerStepThrough]
        public static Boolean operator >(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right)
        {
            // Expressed through < with swapped operands, so a null right operand hits the guard in
            // < and throws.
            return right < left;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcModifiedHistoryValue" /> object is
        ///   greater-than or equal-to the second <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is greater than
        ///   or equal to the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        [DebuggerStepThrough]
        public static Boolean operator >=(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right)
        {
            // Expressed through <= with swapped operands, so a null right operand throws there.
            return right <= left;
        }

        /// <summary>
        ///   Compares the current <see cref="OpcModifiedHistoryValue" /> object to the
        ///   specified <see cref="OpcModifiedHistoryValue" /> object.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcModifiedHistoryValue" />.
        /// </param>
        /// <returns>
        ///   A signed number indicating the relative values of the current
        ///   <see cref="OpcModifiedHistoryValue" /> and the specified <see cref="OpcModifiedHistoryValue" />.
        /// </returns>
        /// <remarks>
        ///   This method determines whether the specified <see cref="OpcModifiedHistoryValue" />
        ///   has a value that is less than, equal to, or greater than the value of the current
        ///   <see cref="OpcModifiedHistoryValue" />.
        /// </remarks>
        public Int32 CompareTo(OpcModifiedHistoryValue other)
        {
            // Ordering is entirely the base class ordering; the modification info takes no part in
            // it.
            return base.CompareTo(other);
        }

        /// <summary>
        ///   Determines whether the current <see cref="OpcModifiedHistoryValue" /> is the
        ///   equal to the specified <see cref="Object" />.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcModifiedHistoryValue" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the current <see cref="OpcModifiedHistoryValue" />
        ///   is equal to the specified <see cref="Object" />; otherwise,
        ///   <see langword="false" />.
        /// </returns>
        public override Boolean Equals(Object other)
        {
            return Equals(other as OpcModifiedHistoryValue);
        }

        /// <summary>
        ///   Determines whether the current <see cref="OpcModifiedHistoryValue" /> is the
        ///   equal to the specified <see cref="OpcModifiedHistoryValue" />.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcModifiedHistoryValue" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the current <see cref="OpcModifiedHistoryValue" />
        ///   is equal to the specified <see cref="OpcModifiedHistoryValue" />; otherwise,
        ///   <see langword="false" />.
        /// </returns>
        public Boolean Equals(OpcModifiedHistoryValue other)
        {
            // Equality is derived from ordering, so it matches the base comparison and ignores the
            // modification info. This agrees with GetHashCode, which also uses the base.
            return CompareTo(other) == 0;
        }

        /// <summary>
        ///   Returns the hash code for the current <see cref="OpcModifiedHistoryValue" />.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref="OpcModifiedHistoryValue" />.
        /// </returns>
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
