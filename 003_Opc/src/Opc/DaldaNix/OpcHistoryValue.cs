using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix {

        /// Represents a value of a historical OPC node.
        public class OpcHistoryValue : OpcValue {

                /// Initializes a new instance of the OpcHistoryValue class.
                ///  Value of the OPC node.
                ///  Timestamp of the value.
                public OpcHistoryValue(Object value, DateTime timestamp)
                        : base(value, timestamp, timestamp)
                { }

                /// Initializes a new instance of the OpcHistoryValue class.
                ///  Value of the OPC node.
                ///  Timestamp of the value.
                ///  Status of the value.
                public OpcHistoryValue(Object value, DateTime timestamp, OpcStatus status)
                        : base(value, timestamp, timestamp, status)
                { }

                /// Initializes a new instance of the OpcHistoryValue class.
                ///  Value of the OPC node.
                ///  Timestamp of the value.
                ///  Status of the value.
                [CLSCompliant(false)]
                public OpcHistoryValue(Object value, DateTime timestamp, OpcStatusCode statusCode)
                        : base(value, timestamp, statusCode)
                { }

                /// Initializes a new instance of the OpcHistoryValue class.
                ///  Data value of the OPC node.
                internal OpcHistoryValue(DataValue content)
                        : base(content)
                { }

                /// Initializes a new instance of the OpcHistoryValue class.
                ///  Data value of the OPC node.
                ///  Data value encoding of the underlying stack.
                internal OpcHistoryValue(DataValue content, ConversionOptions? defaultValueEncoding)
                        : base(content, defaultValueEncoding)
                { }

                /// Gets the history timestamp of the OPC node value.
                public virtual DateTime Timestamp {

                        // History reads use the server timestamp first and fall back to the source
                        // timestamp. The public constructors pass the same timestamp for both, so
                        // for those instances this is simply that timestamp. DateTime.MinValue is
                        // returned only when neither is set.
                        get {
                                /* DEVNOTE: https://reference.opcfoundation.org/Core/Part13/v104/docs/5.4.6
                                 * 
                                 * History value timestamp is __server timestamp__ if exists, otherwise use
                                 * __source timestamp__.
                                 */
                                return ServerTimestamp ?? SourceTimestamp ?? DateTime.MinValue;
                        }
                }
                  
                /// Determines whether one specified OPC history value is bitwise less than another
                /// specified OPC history value.
                /// 
                 ///  A OpcHistoryValue.
                 ///  A OpcHistoryValue.
                ///  true if left is bitwise less than right; otherwise, false.
                [DebuggerStepThrough]
                public static Boolean operator <(OpcHistoryValue left, OpcHistoryValue right) {

                        // Only left is checked. A null right is passed on to CompareTo, so the
                        // result for null depends on the base comparison.
                        Guard.ThrowIfNullDeep(left, nameof(left), false);

                        return left.CompareTo(right) < 0;
                }

                /// Determines whether one specified OPC history value is bitwise less than or equal
                /// to another specified OPC history value.
                /// 
                 ///  A OpcHistoryValue.
                 ///  A OpcHistoryValue.
                ///  true if left is bitwise less than or equal to right; otherwise, false.
                [DebuggerStepThrough]
                public static Boolean operator <=(OpcHistoryValue left, OpcHistoryValue right) {

                        Guard.ThrowIfNullDeep(left, nameof(left), false);

                        return left.CompareTo(right) <= 0;
                }

                /// Determines whether one specified OPC history value is bitwise not equal to another
                /// specified OPC history value.
                /// 
                 ///  A OpcHistoryValue.
                 ///  A OpcHistoryValue.
                ///  true if left is not equal to right; otherwise, false.
                [DebuggerStepThrough]
                public static Boolean operator !=(OpcHistoryValue left, OpcHistoryValue right) {

                        // This goes through operator ==, so two nulls count as equal and never
                        // reach Equals.
                        return !(left == right);
                }

                /// Determines whether two specified OPC history value have the same value.
                /// 
                 ///  A OpcHistoryValue.
                 ///  A OpcHistoryValue.
                ///  true if left is equal to right; otherwise, false.
                [DebuggerStepThrough]
                public static Boolean operator ==(OpcHistoryValue left, OpcHistoryValue right) {

                        // The cast to Object forces a reference check. Using == on the typed
                        // operands here would call this operator again and recurse without end.
                        if ((Object)left == null) {
                                return (Object)right == null;
                        }

                        return left.Equals(right);
                }

                /// Determines whether one specified OPC history value is bitwise greater than another
                /// specified OPC history value.
                /// 
                 ///  A OpcHistoryValue.
                 ///  A OpcHistoryValue.
                ///  true if left is bitwise greater than right; otherwise, false.
                [DebuggerStepThrough]
                public static Boolean operator >(OpcHistoryValue left, OpcHistoryValue right) {

                        // Swapping the operands reuses operator <, so the null check then applies
                        // to right rather than left.
                        return right < left;
                }

                /// Determines whether one specified OPC history value is bitwise greater than or equal
                /// to another specified OPC history value.
                /// 
                 ///  A OpcHistoryValue.
                 ///  A OpcHistoryValue.
                ///  true if left is bitwise greater than or equal to right; otherwise, false.
                [DebuggerStepThrough]
                public static Boolean operator >=(OpcHistoryValue left, OpcHistoryValue right) {

                        // Swapping the operands reuses operator <=, so the null check then applies
                        // to right rather than left.
                        return right <= left;
                }

                /// Creates a OpcHistoryValue from a common base class value.
                /// 
                 ///  A OpcValue.
                ///  A OpcHistoryValue.
                ///  value is a null reference.
                public static OpcHistoryValue Create(OpcValue value) {

                        Guard.ThrowIfNullDeep(value, nameof(value), false);

                        // The explicit DataValue conversion unwraps the stack value, so the new
                        // instance reads the server and source timestamps from that value. It does
                        // not get the single timestamp that the public constructors set.
                        return new OpcHistoryValue((DataValue)value);
                }

                /// Compares the current instance of the OpcHistoryValue class with another instance
                /// of the same type and returns an integer that indicates whether the current instance
                /// precedes, follows, or occurs in the same position in the sort order as the other
                /// instance.
                /// 
                 ///  An OpcHistoryValue to compare with this instance.
                /// A signed number indicating the relative values of this instance and the value parameter.
                public Int32 CompareTo(OpcHistoryValue other) {

                        // Ordering and equality are both defined by the base OpcValue comparison.
                        // Timestamp takes part only as far as that comparison uses it.
                        return base.CompareTo((OpcValue)other);
                }

                /// Creates a modified OpcHistoryValue with the specified default modification information.
                ///  A value defining the type of modification.
                /// A new OpcModifiedHistoryValue instance with the specified default modification information.
                public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType) {

                        return CreateModified(new OpcHistoryModificationInfo(modificationType));
                }

                /// Creates a modified OpcHistoryValue with the specified modification information.
                ///  A value defining the type of modification.
                ///  The name of the user changing the value.
                /// A new OpcModifiedHistoryValue instance with the specified modification information.
                public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType, String userName) {

                        return CreateModified(new OpcHistoryModificationInfo(modificationType, userName));
                }

                /// Creates a modified OpcHistoryValue with the specified modification information.
                ///  A value defining the type of modification.
                ///  The name of the user changing the value.
                ///  The data and time of the modification.
                /// A new OpcModifiedHistoryValue instance with the specified modification information.
                public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType, String userName, DateTime timestamp) {

                        return CreateModified(new OpcHistoryModificationInfo(modificationType, userName, timestamp));
                }

                /// Creates a modified OpcHistoryValue with the specified modification information.
                ///  A value defining the type of modification.
                ///  The name of the user changing the value.
                ///  The data and time of the modification.
                ///  The value of the OPC node.
                /// A new OpcModifiedHistoryValue instance with the specified modification information.
                public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationType modificationType, String userName, DateTime timestamp, Object value) {

                        return CreateModified(new OpcHistoryModificationInfo(modificationType, userName, timestamp), value);
                }

                /// Creates a modified OpcHistoryValue with the specified modification information.
                ///  Additional information about the modification.
                /// A new OpcModifiedHistoryValue instance with the specified modification information.
                public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationInfo modificationInfo) {

                        Guard.ThrowIfNullDeep(modificationInfo, nameof(modificationInfo), false);

                        // This reuses this value's stack DataValue and the info's stack
                        // ModificationInfo rather than building new ones from the public
                        // properties.
                        return new OpcModifiedHistoryValue(((IOpcContainer<DataValue>)this).Content, ((IOpcContainer<ModificationInfo>)modificationInfo).Content);
                }

                /// Creates a modified OpcHistoryValue with the specified modification information.
                ///  Additional information about the modification.
                ///  The value of the OPC node.
                /// A new OpcModifiedHistoryValue instance with the specified modification information.
                public OpcModifiedHistoryValue CreateModified(OpcHistoryModificationInfo modificationInfo, Object value) {

                        // The value is assigned after construction, so it replaces whatever value
                        // was carried over from this instance.
                        var modifiedValue = CreateModified(modificationInfo);
                        modifiedValue.Value = value;

                        return modifiedValue;
                }

                /// Determines whether this instance and another OPC history value instance have the
                /// same value.
                ///  An OpcHistoryValue to compare with this instance.
                /// true if the value of the value parameter is the same as the value of this instance;
                /// otherwise, false.
                public override Boolean Equals(Object other) {

                        return Equals(other as OpcHistoryValue);
                }

                /// Determines whether this instance and another OPC history value instance have the
                /// same value.
                ///  An OpcHistoryValue to compare with this instance.
                /// true if the value of the value parameter is the same as the value of this instance; otherwise, false.
                public Boolean Equals(OpcHistoryValue other) {

                        // Equals agrees with CompareTo: a result of 0 means equal. Any null
                        // handling is left to the base comparison.
                        return CompareTo(other) == 0;
                }

                /// Returns the hash code for this instance.
                /// A 32-bit signed integer hash code.
                public override Int32 GetHashCode() {

                        // The base hash is kept so that equal values, which compare as 0 in the
                        // base comparison, hash the same.
                        return base.GetHashCode();
                }

                /// Returns the fully qualified type name of this instance.
                /// A System.String containing a fully qualified type name.
                public override String ToString() {

                        return ToString(null, null);
                }

                /// Returns a System.String representation of the current value of this instance,
                /// formatted as specified.
                ///  A format string.
                ///  An object that supplies format information about the current instance.
                /// A System.String representation of the value of the current instance as specified by format.
                public override String ToString(String format, IFormatProvider formatProvider) {

                        var baseValueString = base.ToString(format, formatProvider);

                        // The prefix uses Timestamp, so a subclass that overrides Timestamp shows
                        // its own time here.
                        return $"Timestamp=[{Timestamp}], {baseValueString}";
                }
        }
}
