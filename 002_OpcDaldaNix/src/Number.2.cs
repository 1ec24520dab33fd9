/*
 * Wraps one boxed value of any of the eleven CLR numeric types together with its TypeCode, so one
 * struct can carry an OPC UA Number of any width. Values enter through the implicit conversions
 * and leave through exact-type explicit casts, the IConvertible members or the formatting
 * overloads. Ordering defers to the boxed value's own IComparable, while equality also requires
 * both sides to hold the same TypeCode.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Extended OPC UA Built-In Type "Number".
    /// </summary>
    [OpcDataType(26u)]
    public readonly struct Number : IComparable, IConvertible
    {
        /// <summary>
        /// Boxed primitive; most members below test or unbox its runtime type, and only Equals and
        /// GetTypeCode read mTypeCode.
        /// </summary>
        private readonly Object mValue;
        /// <summary>
        /// Recorded type of mValue; Equals compares it first, so an Int32 5 and an Int64 5 are
        /// unequal without their values ever being compared.
        /// </summary>
        private readonly TypeCode mTypeCode;

        /// <summary>
        /// Internal, so code outside the assembly gets a Number through the implicit conversions,
        /// each of which pairs the value with the TypeCode of its static type.
        /// </summary>
        [DebuggerStepThrough]
        internal Number(Object value, TypeCode typeCode)
        {
            ArgumentCheck.Q(value, ResourceStrings.Q(231874671), false);
            ArgumentCheck.Q((IComparable)typeCode, ResourceStrings.Q(231888579), TypeCode.SByte, TypeCode.Decimal);

            mValue = value;
            mTypeCode = typeCode;
        }

        /// <summary>
        /// The ordering operators all go through CompareTo, so both operands must hold the same
        /// underlying type: the boxed primitive's CompareTo(Object) throws ArgumentException for,
        /// say, an Int32 compared against a Double.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator <(Number left, Number right) => left.CompareTo(right) < 0;
        [DebuggerStepThrough]
        public static bool operator <=(Number left, Number right) => left.CompareTo(right) <= 0;
        [DebuggerStepThrough]
        public static bool operator !=(Number left, Number right) => !(left == right);
        [DebuggerStepThrough]
        public static bool operator ==(Number left, Number right) => left.Equals(right);
        /// <summary>
        /// &gt; and &gt;= swap their operands and reuse &lt; and &lt;=, so a &gt; b is evaluated as
        /// b &lt; a.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator >(Number left, Number right) => right < left;
        [DebuggerStepThrough]
        public static bool operator >=(Number left, Number right) => right <= left;

        /// <summary>
        /// Each implicit conversion boxes the value and tags it with the TypeCode of the source
        /// type, e.g. (Number)(short)7 stores a boxed Int16 with TypeCode.Int16.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator Number(SByte value) => new Number(value, TypeCode.SByte);
        [DebuggerStepThrough]
        public static implicit operator Number(Byte value) => new Number(value, TypeCode.Byte);
        [DebuggerStepThrough]
        public static implicit operator Number(Int16 value) => new Number(value, TypeCode.Int16);
        [DebuggerStepThrough]
        public static implicit operator Number(UInt16 value) => new Number(value, TypeCode.UInt16);
        [DebuggerStepThrough]
        public static implicit operator Number(Int32 value) => new Number(value, TypeCode.Int32);
        [DebuggerStepThrough]
        public static implicit operator Number(UInt32 value) => new Number(value, TypeCode.UInt32);
        [DebuggerStepThrough]
        public static implicit operator Number(Int64 value) => new Number(value, TypeCode.Int64);
        [DebuggerStepThrough]
        public static implicit operator Number(UInt64 value) => new Number(value, TypeCode.UInt64);
        [DebuggerStepThrough]
        public static implicit operator Number(Single value) => new Number(value, TypeCode.Single);
        [DebuggerStepThrough]
        public static implicit operator Number(Double value) => new Number(value, TypeCode.Double);
        [DebuggerStepThrough]
        public static implicit operator Number(Decimal value) => new Number(value, TypeCode.Decimal);

        /// <summary>
        /// Explicit casts unbox, which needs the stored type exactly: (Int64)(Number)5 throws
        /// InvalidCastException because the literal 5 was stored as Int32; the IConvertible members
        /// below convert between types instead.
        /// </summary>
        [DebuggerStepThrough]
        public static explicit operator SByte(Number value) => (SByte)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Byte(Number value) => (Byte)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Int16(Number value) => (Int16)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator UInt16(Number value) => (UInt16)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Int32(Number value) => (Int32)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator UInt32(Number value) => (UInt32)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Int64(Number value) => (Int64)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator UInt64(Number value) => (UInt64)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Single(Number value) => (Single)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Double(Number value) => (Double)value.mValue;
        [DebuggerStepThrough]
        public static explicit operator Decimal(Number value) => (Decimal)value.mValue;

        /// <summary>
        /// Null sorts below every Number (result 1), and any other non-Number object raises
        /// ArgumentException.
        /// </summary>
        public int CompareTo(Object other)
        {
            if (other == null) return 1;
            if (!(other is Number)) throw new ArgumentException();

            return CompareTo((Number)other);
        }

        public int CompareTo(Number other)
        {
            // The result comes from the boxed primitive, e.g. Int32 3 against Int32 7 gives a
            // negative number.
            return ((IComparable)mValue).CompareTo(other.mValue);
        }

        public override Boolean Equals(Object other)
        {
            if (other is Number number) {
                return Equals(number);
            }
            return false;
        }

        /// <summary>
        /// Numbers of different underlying types are never equal, so == between them returns false
        /// without reaching CompareTo.
        /// </summary>
        public Boolean Equals(Number other) => mTypeCode == other.mTypeCode && CompareTo(other) == 0;

        /// <summary>
        /// Hashes only the boxed value and ignores mTypeCode.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public TypeCode GetTypeCode() => mTypeCode;

        /// <summary>
        /// Boolean, Char and DateTime targets always throw InvalidCastException.
        /// </summary>
        Boolean IConvertible.ToBoolean(IFormatProvider provider) => throw new InvalidCastException();
        Char IConvertible.ToChar(IFormatProvider provider) => throw new InvalidCastException();
        /// <summary>
        /// Each numeric IConvertible member returns the boxed value directly when it already has
        /// the target type and otherwise defers to Convert, ignoring provider; narrowing can throw
        /// OverflowException, e.g. an Int32 300 through ToByte, and Convert rounds fractions to
        /// even, so a Double 2.5 through ToInt32 gives 2.
        /// </summary>
        SByte IConvertible.ToSByte(IFormatProvider provider)
        {
            if (mValue is SByte sbyteValue)
                return sbyteValue;

            return Convert.ToSByte(mValue);
        }
        Byte IConvertible.ToByte(IFormatProvider provider)
        {
            if (mValue is Byte byteValue)
                return byteValue;

            return Convert.ToByte(mValue);
        }
        Int16 IConvertible.ToInt16(IFormatProvider provider)
        {
            if (mValue is Int16 int16Value)
                return int16Value;

            return Convert.ToInt16(mValue);
        }
        UInt16 IConvertible.ToUInt16(IFormatProvider provider)
        {
            if (mValue is UInt16 uint16Value)
                return uint16Value;

            return Convert.ToUInt16(mValue);
        }
        Int32 IConvertible.ToInt32(IFormatProvider provider)
        {
            if (mValue is Int32 int32Value)
                return int32Value;

            return Convert.ToInt32(mValue);
        }
        UInt32 IConvertible.ToUInt32(IFormatProvider provider)
        {
            if (mValue is UInt32 uint32Value)
                return uint32Value;

            return Convert.ToUInt32(mValue);
        }
        Int64 IConvertible.ToInt64(IFormatProvider provider)
        {
            if (mValue is Int64 int64Value)
                return int64Value;

            return Convert.ToInt64(mValue);
        }
        UInt64 IConvertible.ToUInt64(IFormatProvider provider)
        {
            if (mValue is UInt64 uint64Value)
                return uint64Value;

            return Convert.ToUInt64(mValue);
        }
        Single IConvertible.ToSingle(IFormatProvider provider)
        {
            if (mValue is Single singleValue)
                return singleValue;

            return Convert.ToSingle(mValue);
        }
        Double IConvertible.ToDouble(IFormatProvider provider)
        {
            if (mValue is Double doubleValue)
                return doubleValue;

            return Convert.ToDouble(mValue);
        }
        Decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            if (mValue is Decimal decimalValue)
                return decimalValue;

            return Convert.ToDecimal(mValue);
        }
        DateTime IConvertible.ToDateTime(IFormatProvider provider) => throw new InvalidCastException();
        /// <summary>
        /// Defers entirely to the boxed primitive's IConvertible, passing type and provider through
        /// unchanged.
        /// </summary>
        Object IConvertible.ToType(Type type, IFormatProvider provider) => ((IConvertible)mValue).ToType(type, provider);

        /// <summary>
        /// Uses the boxed primitive's parameterless ToString, which formats with its default format
        /// for the current culture.
        /// </summary>
        public override string ToString() => mValue.ToString();
        /// <summary>
        /// Tests the runtime type in a fixed order and unboxes to call that type's own
        /// provider-aware ToString; the trailing ToString() is reached only if mValue is none of
        /// the eleven types.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            if (mValue is SByte) return ((SByte)mValue).ToString(provider);
            if (mValue is Byte) return ((Byte)mValue).ToString(provider);
            if (mValue is Int16) return ((Int16)mValue).ToString(provider);
            if (mValue is UInt16) return ((UInt16)mValue).ToString(provider);
            if (mValue is Int32) return ((Int32)mValue).ToString(provider);
            if (mValue is UInt32) return ((UInt32)mValue).ToString(provider);
            if (mValue is Int64) return ((Int64)mValue).ToString(provider);
            if (mValue is UInt64) return ((UInt64)mValue).ToString(provider);
            if (mValue is Single) return ((Single)mValue).ToString(provider);
            if (mValue is Double) return ((Double)mValue).ToString(provider);
            if (mValue is Decimal) return ((Decimal)mValue).ToString(provider);

            return ToString();
        }
        /// <summary>
        /// Same dispatch with a format string only; the format is interpreted by the stored type,
        /// so "X" works for the integer types but throws FormatException for Single, Double and
        /// Decimal.
        /// </summary>
        public string ToString(string format)
        {
            if (mValue is SByte) return ((SByte)mValue).ToString(format);
            if (mValue is Byte) return ((Byte)mValue).ToString(format);
            if (mValue is Int16) return ((Int16)mValue).ToString(format);
            if (mValue is UInt16) return ((UInt16)mValue).ToString(format);
            if (mValue is Int32) return ((Int32)mValue).ToString(format);
            if (mValue is UInt32) return ((UInt32)mValue).ToString(format);
            if (mValue is Int64) return ((Int64)mValue).ToString(format);
            if (mValue is UInt64) return ((UInt64)mValue).ToString(format);
            if (mValue is Single) return ((Single)mValue).ToString(format);
            if (mValue is Double) return ((Double)mValue).ToString(format);
            if (mValue is Decimal) return ((Decimal)mValue).ToString(format);

            return ToString();
        }
        /// <summary>
        /// Combined overload; its fallback keeps provider but drops format.
        /// </summary>
        public string ToString(string format, IFormatProvider provider)
        {
            if (mValue is SByte) return ((SByte)mValue).ToString(format, provider);
            if (mValue is Byte) return ((Byte)mValue).ToString(format, provider);
            if (mValue is Int16) return ((Int16)mValue).ToString(format, provider);
            if (mValue is UInt16) return ((UInt16)mValue).ToString(format, provider);
            if (mValue is Int32) return ((Int32)mValue).ToString(format, provider);
            if (mValue is UInt32) return ((UInt32)mValue).ToString(format, provider);
            if (mValue is Int64) return ((Int64)mValue).ToString(format, provider);
            if (mValue is UInt64) return ((UInt64)mValue).ToString(format, provider);
            if (mValue is Single) return ((Single)mValue).ToString(format, provider);
            if (mValue is Double) return ((Double)mValue).ToString(format, provider);
            if (mValue is Decimal) return ((Decimal)mValue).ToString(format, provider);

            return ToString(provider);
        }
    }
}
