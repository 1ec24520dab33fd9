/*
 * Wraps one boxed value of any of the eleven .NET numeric primitives together with its TypeCode,
 * so one struct can carry anything from sbyte to decimal. The implicit operators box a primitive
 * and pair it with the matching code. The explicit operators unbox it again and succeed only for
 * the exact stored type. The relational operators rest on CompareTo, which defers to the boxed
 * value's own IComparable, while Equals also requires equal type codes. The IConvertible members
 * fall back on System.Convert when the requested type differs, and the ToString overloads dispatch
 * on the boxed type so that format strings and providers reach the primitive's own formatter.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [OpcDataType(26u)]
    public struct Number
        : IComparable, IConvertible, IComparable<Number>, IEquatable<Number>
    {
        /// <summary>
        /// Holds the boxed primitive that every member reads. It is readonly, so it never changes
        /// after construction, and it is hidden from debugger variable windows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly object value;

        /// <summary>
        /// Holds the numeric kind that GetTypeCode reports and that Equals compares first. It is
        /// stored rather than recomputed from value, so it must be set together with value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly TypeCode typeCode;

        [DebuggerStepThrough]
        internal Number(object value, TypeCode typeCode)
        {
            // Both arguments are checked before either field is assigned. The range given to
            // Guard.InRange, SByte through Decimal, is the span of TypeCode that holds exactly the
            // eleven numeric codes, so Empty, Object, Boolean, Char, DateTime and String fall
            // outside it.
            Guard.NotNull(value, StringTable.Get(-2142983822), false);
            Guard.InRange(typeCode, StringTable.Get(-2142982123), TypeCode.SByte, TypeCode.Decimal);

            this.value = value;
            this.typeCode = typeCode;
        }

        #region Comparisons

        [DebuggerStepThrough]
        public static bool operator <(Number left, Number right)
        {
            // Example: 3 < 5 with both Int32 makes Int32.CompareTo return a negative value, so the
            // result is true. Mixed kinds, such as an Int32 and a Double, reach the boxed value's
            // CompareTo(object), which throws ArgumentException.
            return left.CompareTo(right) < 0;
        }

        [DebuggerStepThrough]
        public static bool operator <=(Number left, Number right)
        {
            return left.CompareTo(right) <= 0;
        }

        [DebuggerStepThrough]
        public static bool operator !=(Number left, Number right)
        {
            // Defined as the negation of ==.
            return !(left == right);
        }

        [DebuggerStepThrough]
        public static bool operator ==(Number left, Number right)
        {
            // Unlike the ordering operators, equality does not throw on mixed kinds: Equals checks
            // the type codes first, so an Int32 5 and an Int64 5 are simply unequal.
            return left.Equals(right);
        }

        [DebuggerStepThrough]
        public static bool operator >(Number left, Number right)
        {
            // Swapping the operands reuses <: for example, 7 > 2 becomes 2 < 7, CompareTo returns
            // a negative value, and the result is true.
            return right < left;
        }

        [DebuggerStepThrough]
        public static bool operator >=(Number left, Number right)
        {
            // left >= right holds exactly when right <= left, so this shares the mixed-kind
            // behaviour of CompareTo.
            return right <= left;
        }

        #endregion

        #region Conversion Operators

        [DebuggerStepThrough]
        public static implicit operator Number(sbyte value)
        {
            // Each implicit conversion boxes the primitive with its own TypeCode, which keeps the
            // two fields in agreement for every Number built this way.
            return new Number(value, TypeCode.SByte);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(byte value)
        {
            return new Number(value, TypeCode.Byte);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(short value)
        {
            return new Number(value, TypeCode.Int16);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(ushort value)
        {
            return new Number(value, TypeCode.UInt16);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(int value)
        {
            return new Number(value, TypeCode.Int32);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(uint value)
        {
            return new Number(value, TypeCode.UInt32);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(long value)
        {
            return new Number(value, TypeCode.Int64);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(ulong value)
        {
            return new Number(value, TypeCode.UInt64);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(float value)
        {
            return new Number(value, TypeCode.Single);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(double value)
        {
            return new Number(value, TypeCode.Double);
        }

        [DebuggerStepThrough]
        public static implicit operator Number(decimal value)
        {
            return new Number(value, TypeCode.Decimal);
        }

        [DebuggerStepThrough]
        public static explicit operator sbyte(Number value)
        {
            // An unboxing cast needs the exact stored type, so each explicit operator succeeds
            // only when the Number was made from that primitive. The IConvertible members are the
            // path for converting between kinds.
            return (sbyte)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator byte(Number value)
        {
            return (byte)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator short(Number value)
        {
            return (short)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator ushort(Number value)
        {
            return (ushort)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator int(Number value)
        {
            // Example: after Number n = 42, (int)n returns 42, while (long)n throws
            // InvalidCastException because the box holds an Int32 even though the value would fit.
            return (int)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator uint(Number value)
        {
            return (uint)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator long(Number value)
        {
            return (long)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator ulong(Number value)
        {
            return (ulong)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator float(Number value)
        {
            return (float)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator double(Number value)
        {
            return (double)value.value;
        }

        [DebuggerStepThrough]
        public static explicit operator decimal(Number value)
        {
            return (decimal)value.value;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order 
        /// of the objects being compared. The return value has these meanings:
        /// <list type="table">
        /// <listheader>
        ///     <term>Value</term>
        ///     <description>Meaning</description>
        /// </listheader>
        /// <item>
        ///     <term>&lt; Zero</term>
        ///     <description>This object is less than the other parameter.</description>
        /// </item>
        /// <item>
        ///     <term>Zero</term>
        ///     <description>This object is equal to other.</description>
        /// </item>
        /// <item>
        ///     <term> Zero</term>
        ///     <description>This object is greater than other.</description>
        /// </item>
        /// </list>
        /// 
        /// </returns>
        public int CompareTo(object other)
        {
            // A null argument sorts before every Number, so a positive value is returned.
            if (other == null)
            {
                return 1;
            }

            if (!(other is Number))
            {
                // Any argument that is not a Number, including a bare int, is rejected rather than
                // wrapped.
                throw new ArgumentException();
            }

            return this.CompareTo((Number)other);
        }

        #endregion

        #region IComparable<Number> Members

        public int CompareTo(Number other)
        {
            // The cast is needed to call CompareTo(object) on the box, and each of the eleven
            // numeric primitives implements IComparable.
            IComparable thisValue = (IComparable)this.value;
            object otherValue = other.value;

            // This is a reference comparison of the two boxes. It is true only when both Numbers
            // share one box, as copies of the same struct do, and then skips the call. Equal
            // values held in separate boxes go on to CompareTo.
            if (this.value == otherValue)
            {
                return 0;
            }

            // The primitive's CompareTo(object) compares the values when the other box has the
            // same type and throws ArgumentException otherwise. For float and double, NaN sorts
            // below every other value.
            return thisValue.CompareTo(otherValue);
        }

        #endregion

        #region Object Members

        public override bool Equals(object other)
        {
            // A boxed Number is unboxed and compared by the typed overload, and any other
            // argument, including null, gives false.
            if (other is Number)
            {
                return this.Equals((Number)other);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from the wrapped value alone. Equal Numbers always wrap the same
            // type, because Equals compares the type codes first, so their hashes agree.
            return this.value.GetHashCode();
        }

        #endregion

        #region IEquatable<Number> Members

        public bool Equals(Number other)
        {
            // Equality is defined by ordering, so double.NaN equals double.NaN here. Values of
            // different kinds are not equal and never reach CompareTo.
            return this.typeCode == other.typeCode && this.CompareTo(other) == 0;
        }

        #endregion

        #region IConvertible Members

        public TypeCode GetTypeCode()
        {
            // Returns the stored code. The conversions below never consult it and test the box
            // directly instead.
            return this.typeCode;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            // Boolean is refused for every stored value, including 0 and 1.
            throw new InvalidCastException();
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            // Fast path: if the box already holds the target type, it is unboxed directly.
            // Otherwise Convert throws OverflowException for values outside -128..127, for example
            // an Int32 of 200.
            if (this.value is sbyte)
            {
                return (sbyte)this.value;
            }

            return Convert.ToSByte(this.value);
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            if (this.value is byte)
            {
                return (byte)this.value;
            }

            // Example: an Int16 of 255 converts to 255, while an Int16 of -1 throws
            // OverflowException.
            return Convert.ToByte(this.value);
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            if (this.value is short)
            {
                return (short)this.value;
            }

            return Convert.ToInt16(this.value);
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            if (this.value is ushort)
            {
                return (ushort)this.value;
            }

            return Convert.ToUInt16(this.value);
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            if (this.value is int)
            {
                return (int)this.value;
            }

            // Floating sources are rounded, not truncated, with halves going to the even
            // neighbour, so a Double of 2.5 gives 2 and a Double of 3.5 gives 4.
            return Convert.ToInt32(this.value);
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            if (this.value is uint)
            {
                return (uint)this.value;
            }

            return Convert.ToUInt32(this.value);
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            if (this.value is long)
            {
                return (long)this.value;
            }

            return Convert.ToInt64(this.value);
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            if (this.value is ulong)
            {
                return (ulong)this.value;
            }

            // A negative value of any signed kind throws OverflowException here, for example an
            // Int64 of -1.
            return Convert.ToUInt64(this.value);
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            if (this.value is float)
            {
                return (float)this.value;
            }

            // Wide integers can lose precision here: an Int64 of 16777217 comes back as 16777216.
            return Convert.ToSingle(this.value);
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            if (this.value is double)
            {
                return (double)this.value;
            }

            return Convert.ToDouble(this.value);
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            if (this.value is decimal)
            {
                return (decimal)this.value;
            }

            // Converting a Double or Single that holds NaN or infinity throws OverflowException.
            return Convert.ToDecimal(this.value);
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        object IConvertible.ToType(Type type, IFormatProvider provider)
        {
            // Both the target type and the provider are handed to the stored primitive's own
            // IConvertible.ToType.
            return ((IConvertible)this.value).ToType(type, provider);
        }

        #endregion

        #region Formatting

        public override string ToString()
        {
            // This uses the primitive's parameterless ToString, so the current culture applies; a
            // Double of 1.5 can print as 1,5.
            return this.value.ToString();
        }

        public string ToString(IFormatProvider provider)
        {
            // The type tests pick the typed overload so that the provider's culture settings reach
            // the primitive's formatter.
            if (this.value is sbyte)
            {
                return ((sbyte)this.value).ToString(provider);
            }
            if (this.value is byte)
            {
                return ((byte)this.value).ToString(provider);
            }
            if (this.value is short)
            {
                return ((short)this.value).ToString(provider);
            }
            if (this.value is ushort)
            {
                return ((ushort)this.value).ToString(provider);
            }
            if (this.value is int)
            {
                return ((int)this.value).ToString(provider);
            }
            if (this.value is uint)
            {
                return ((uint)this.value).ToString(provider);
            }
            if (this.value is long)
            {
                return ((long)this.value).ToString(provider);
            }
            if (this.value is ulong)
            {
                return ((ulong)this.value).ToString(provider);
            }
            if (this.value is float)
            {
                return ((float)this.value).ToString(provider);
            }
            if (this.value is double)
            {
                return ((double)this.value).ToString(provider);
            }
            if (this.value is decimal)
            {
                return ((decimal)this.value).ToString(provider);
            }

            // This is reached only when the box holds none of the eleven numeric types, and in
            // that case the provider is not used.
            return this.ToString();
        }

        public string ToString(string format)
        {
            // Example: a Double of 3.14159 with "F2" gives 3.14. "X" works for the integer kinds
            // but throws FormatException for float, double and decimal.
            if (this.value is sbyte)
            {
                return ((sbyte)this.value).ToString(format);
            }

            if (this.value is byte)
            {
                return ((byte)this.value).ToString(format);
            }

            if (this.value is short)
            {
                return ((short)this.value).ToString(format);
            }

            if (this.value is ushort)
            {
                return ((ushort)this.value).ToString(format);
            }

            if (this.value is int)
            {
                return ((int)this.value).ToString(format);
            }

            if (this.value is uint)
            {
                return ((uint)this.value).ToString(format);
            }

            if (this.value is long)
            {
                return ((long)this.value).ToString(format);
            }

            if (this.value is ulong)
            {
                return ((ulong)this.value).ToString(format);
            }

            if (this.value is float)
            {
                return ((float)this.value).ToString(format);
            }

            if (this.value is double)
            {
                return ((double)this.value).ToString(format);
            }

            if (this.value is decimal)
            {
                return ((decimal)this.value).ToString(format);
            }

            // This fallback drops the format string.
            return this.ToString();
        }

        public string ToString(string format, IFormatProvider provider)
        {
            // Both format and provider reach the primitive, so a Decimal of 1234.5 with "N1" under
            // a German culture gives 1.234,5.
            if (this.value is sbyte)
            {
                return ((sbyte)this.value).ToString(format, provider);
            }
            if (this.value is byte)
            {
                return ((byte)this.value).ToString(format, provider);
            }
            if (this.value is short)
            {
                return ((short)this.value).ToString(format, provider);
            }
            if (this.value is ushort)
            {
                return ((ushort)this.value).ToString(format, provider);
            }
            if (this.value is int)
            {
                return ((int)this.value).ToString(format, provider);
            }
            if (this.value is uint)
            {
                return ((uint)this.value).ToString(format, provider);
            }
            if (this.value is long)
            {
                return ((long)this.value).ToString(format, provider);
            }
            if (this.value is ulong)
            {
                return ((ulong)this.value).ToString(format, provider);
            }
            if (this.value is float)
            {
                return ((float)this.value).ToString(format, provider);
            }
            if (this.value is double)
            {
                return ((double)this.value).ToString(format, provider);
            }
            if (this.value is decimal)
            {
                return ((decimal)this.value).ToString(format, provider);
            }

            // This fallback keeps the provider but drops the format, and the fallback inside
            // ToString(IFormatProvider) then ignores the provider too.
            return this.ToString(provider);
        }

        #endregion
    }
}
