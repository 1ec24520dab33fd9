using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix {

    /// Represents a modified OPC node value.
    public class OpcModifiedHistoryValue : OpcHistoryValue, IOpcContainer<ModificationInfo> {

        /// Initializes a new instance of the OpcModifiedHistoryValue class.
        ///  Value of the OPC node.
        ///  Timestamp of the value.
        ///  Modification information of the value.
        public OpcModifiedHistoryValue(Object value, DateTime timestamp, OpcHistoryModificationInfo modificationInfo) : base(value, timestamp) {

            Guard.ThrowIfNullDeep(modificationInfo, nameof(modificationInfo), false);

            this.modificationInfo = modificationInfo;
        }

        /// Initializes a new instance of the OpcModifiedHistoryValue class.
        ///  Value of the OPC node.
        ///  Timestamp of the value.
        ///  Status of the value.
        ///  Modification information of the value.
        public OpcModifiedHistoryValue(Object value, DateTime timestamp, OpcStatus status, OpcHistoryModificationInfo modificationInfo) : base(value, timestamp, status) {

            Guard.ThrowIfNullDeep(modificationInfo, nameof(modificationInfo), false);

            this.modificationInfo = modificationInfo;
        }

        /// Initializes a new instance of the OpcModifiedHistoryValue class.
        ///  Value of the OPC node.
        ///  Timestamp of the value.
        ///  Status of the value.
        ///  Modification information of the value.
        [CLSCompliant(false)]
        public OpcModifiedHistoryValue(Object value, DateTime timestamp, OpcStatusCode statusCode, OpcHistoryModificationInfo modificationInfo) : base(value, timestamp, statusCode) {

            Guard.ThrowIfNullDeep(modificationInfo, nameof(modificationInfo), false);

            this.modificationInfo = modificationInfo;
        }

        /// Initializes a new instance of the OpcModifiedHistoryValue class.
        ///  Data value of the OPC node.
        ///  Modification information of the OPC node.
        internal OpcModifiedHistoryValue(DataValue content, ModificationInfo modificationContent) : this(content, modificationContent, null) {
        }

        /// Initializes a new instance of the OpcModifiedHistoryValue class.
        ///  Data value of the OPC node.
        ///  Modification information of the OPC node.
        ///  Data value encoding of the underlying stack.
        internal OpcModifiedHistoryValue(DataValue content, ModificationInfo modificationContent, ConversionOptions? defaultValueEncoding) : base(content, defaultValueEncoding) {

            Guard.ThrowIfNullDeep(modificationContent, nameof(modificationContent), false);

            // Stack content is wrapped in a new info object, so ModificationInfo here is a wrapper
            // over the same stack ModificationInfo.
            this.modificationInfo = new OpcHistoryModificationInfo(modificationContent);
        }

        ModificationInfo IOpcContainer<ModificationInfo>.Content {

            get {
                return ContainerExtensions.GetContent<ModificationInfo>((IOpcContainer<ModificationInfo>)modificationInfo);
            }
        }

        /// Gets the modification information of the value.
        public OpcHistoryModificationInfo ModificationInfo {

            get {
                return modificationInfo;
            }
        }

        /// Gets the modification timestamp of the value.
        public DateTime ModificationTime {

            get {
                return modificationInfo.Time;
            }
        }

        /// Gets the modification type of the value.
        public OpcHistoryModificationType ModificationType {

            get {
                return modificationInfo.Type;
            }
        }

        /// Gets the modification user name of the value.
        public String ModificationUserName {

            get {
                return modificationInfo.UserName;
            }
        }

        /// Gets the timestamp of the value.
        public override DateTime Timestamp {

            get {
                // For a modified value, the timestamp is the modification time rather than the
                // server or source time. This changes both what ToString shows and the Timestamp
                // the base class reports.
                return modificationInfo.Time;
            }
        }

        /// Determines whether one specified OPC modified history value is bitwise less than another specified OPC modified history value.
        /// 
        ///  A OpcModifiedHistoryValue.
        ///  A OpcModifiedHistoryValue.
        /// true if left is bitwise less than right; otherwise, false.
        [DebuggerStepThrough]
        public static Boolean operator <(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right) {

            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }

        /// Determines whether one specified OPC modified history value is bitwise less than or equal to another specified OPC modified history value.
        /// 
        ///  A OpcModifiedHistoryValue.
        ///  A OpcModifiedHistoryValue.
        /// true if left is bitwise less than or equal to right; otherwise, false.
        [DebuggerStepThrough]
        public static Boolean operator <=(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right) {

            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }

        /// Determines whether one specified OPC modified history value is bitwise not equal to another specified OPC modified history value.
        /// 
        ///  A OpcModifiedHistoryValue.
        ///  A OpcModifiedHistoryValue.
        /// true if left is not equal to right; otherwise, false.
        [DebuggerStepThrough]
        public static Boolean operator !=(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right) {

            return !(left == right);
        }

        /// Determines whether two specified OPC modified history value have the same value.
        /// 
        ///  A OpcModifiedHistoryValue.
        ///  A OpcModifiedHistoryValue.
        /// true if left is equal to right; otherwise, false.
        [DebuggerStepThrough]
        public static Boolean operator ==(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right) {

            if ((Object)left == null) {
                return (Object)right == null;
            }

            return left.Equals(right);
        }

        /// Determines whether one specified OPC modified history value is bitwise greater than another specified OPC modified history value.
        /// 
        ///  A OpcModifiedHistoryValue.
        ///  A OpcModifiedHistoryValue.
        /// true if left is bitwise greater than right; otherwise, false.
        [DebuggerStepThrough]
        public static Boolean operator >(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right) {

            return right < left;
        }

        /// Determines whether one specified OPC modified history value is bitwise greater than or equal to another specified OPC modified history value.
        /// 
        ///  A OpcModifiedHistoryValue.
        ///  A OpcModifiedHistoryValue.
        /// true if left is bitwise greater than or equal to right; otherwise, false.
        [DebuggerStepThrough]
        public static Boolean operator >=(OpcModifiedHistoryValue left, OpcModifiedHistoryValue right) {

            return right <= left;
        }

        /// Compares the current value of the OpcModifiedHistoryValue class with another instance of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other instance.
        /// 
        ///  An OpcModifiedHistoryValue to compare with this instance.
        /// A signed number indicating the relative values of this instance and the value parameter.
        public Int32 CompareTo(OpcModifiedHistoryValue other) {

            // This uses the history value comparison, so modification details do not take part in
            // ordering or equality.
            return base.CompareTo(other);
        }

        /// Determines whether this instance and another OPC modified history value instance have the same value.
        ///  An OpcModifiedHistoryValue to compare with this instance.
        /// true if the value of the value parameter is the same as the value of this instance; otherwise, false.
        public override Boolean Equals(Object other) {

            return Equals(other as OpcModifiedHistoryValue);
        }

        /// Determines whether this instance and another OPC modified history value instance have the same value.
        ///  An OpcModifiedHistoryValue to compare with this instance.
        /// true if the value of the value parameter is the same as the value of this instance; otherwise, false.
        public Boolean Equals(OpcModifiedHistoryValue other) {

            return CompareTo(other) == 0;
        }

        /// Returns the hash code for this instance.
        /// A 32-bit signed integer hash code.
        public override Int32 GetHashCode() {

            // The hash matches the base one so that it stays consistent with Equals, which ignores
            // modification details.
            return base.GetHashCode();
        }

        private OpcHistoryModificationInfo modificationInfo;
    }
}
