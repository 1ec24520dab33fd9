/*
 * Represents one binary value as a struct that wraps a single bool. It converts from bool and from
 * every integer type, where nonzero means set, and it supports comparison operators, text parsing
 * and IConvertible. The static constructor fixes the high and low values 1 and 0 and their
 * invariant-culture strings, which ToString, TryParse, GetHashCode and the int conversion all rely
 * on. The internal packing helpers turn a Bit array into bytes: PackBytesAt splits the array into
 * groups of eight and calls PackByteAt for each group. The overloads without explicit orders pass
 * the host's byte order as both source and target.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Diagnostics;

    public partial struct Bit :
        IComparable,
        IConvertible
    {
        /// <summary>
        /// Reached only through the implicit conversions; a default Bit holds false, so it equals
        /// Low.
        /// </summary>
        [DebuggerStepThrough]
        private Bit(bool value)
        {
            this.crx = value;
        }

        /// <summary>
        /// High and Low must be assigned before the strings are built from them, and the invariant
        /// culture makes printing and parsing give the same text on every locale.
        /// </summary>
        static Bit()
        {
            Bit.High = 1;
            Bit.Low = 0;
            Bit.HighString = FormattableString.Invariant($"{Bit.High}");
            Bit.LowString = FormattableString.Invariant($"{Bit.Low}");
        }

        /// <summary>
        /// The ordering follows CompareTo, where a cleared bit sorts before a set one.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator <(Bit left, Bit right)
        {
            return left.CompareTo(right) < 0;
        }

        [DebuggerStepThrough]
        public static bool operator <=(Bit left, Bit right)
        {
            return left.CompareTo(right) <= 0;
        }

        [DebuggerStepThrough]
        public static bool operator !=(Bit left, Bit right)
        {
            return !(left == right);
        }

        [DebuggerStepThrough]
        public static bool operator ==(Bit left, Bit right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// The &gt; and &gt;= operators swap the operands of &lt; and &lt;=, so all four operators
        /// share CompareTo.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator >(Bit left, Bit right)
        {
            return right < left;
        }

        [DebuggerStepThrough]
        public static bool operator >=(Bit left, Bit right)
        {
            return right <= left;
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(bool value)
        {
            return new Bit(value);
        }

        /// <summary>
        /// Each integer conversion treats zero as Low and any other value, negatives included, as
        /// High; for example, 2 and -1 both become a set bit.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator Bit(byte value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(sbyte value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(short value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(ushort value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(int value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(uint value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(long value)
        {
            return new Bit(value != Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator Bit(ulong value)
        {
            return new Bit(value != (ulong)Bit.Low);
        }

        [DebuggerStepThrough]
        public static implicit operator bool(Bit value)
        {
            return value.crx;
        }

        /// <summary>
        /// Gives High for a set bit and Low otherwise, that is 1 or 0.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator int(Bit value)
        {
            if (!value.crx)
            {
                return Bit.Low;
            }

            return Bit.High;
        }

        /// <summary>
        /// Throws FormatException whenever TryParse rejects the text, so Parse accepts exactly the
        /// forms that TryParse accepts.
        /// </summary>
        public static Bit Parse(String value)
        {
            ArgumentCheck.Q(value, nameof(value), false);

            Bit result = Bit.Low;

            if (!Bit.TryParse(value, out result))
            {
                throw new FormatException();
            }

            return result;
        }

        /// <summary>
        /// Passes the host's byte order as both source and target, so PackByteAt takes its
        /// same-order branch and the first bit lands in the highest used position.
        /// </summary>
        internal static Byte PackByte(Bit[] bits)
        {
            ByteOrder order = ByteOrder.LittleEndian;

            if (!BitConverter.IsLittleEndian)
            {
                order = ByteOrder.BigEndian;
            }

            return Bit.PackByte(bits, order);
        }

        internal static Byte PackByte(Bit[] bits, int index)
        {
            ByteOrder order = ByteOrder.LittleEndian;

            if (!BitConverter.IsLittleEndian)
            {
                order = ByteOrder.BigEndian;
            }

            return Bit.PackByteAt(bits, index, order, order);
        }

        internal static Byte PackByte(Bit[] bits, ByteOrder order)
        {
            return Bit.PackByte(bits, order, order);
        }

        internal static Byte PackByte(Bit[] bits, ByteOrder sourceOrder, ByteOrder targetOrder)
        {
            return Bit.PackByteAt(bits, 0, sourceOrder, targetOrder);
        }

        /// <summary>
        /// Packs up to eight bits, starting at index, into one byte. With equal orders, the first
        /// bit takes the highest position that the remaining bits fill: 3 bits from index 0 give
        /// mask 1 &lt;&lt; 2 = 4, so bits 0, 1 and 2 map to 4, 2 and 1, and 10 bits from index 8
        /// give mask 2, mapping to 2 and 1. With differing orders, bit i goes to 1 &lt;&lt; i, so
        /// the first bit is least significant. An index at or past the end gives 0.
        /// </summary>
        internal static Byte PackByteAt(Bit[] bits, int index, ByteOrder sourceOrder, ByteOrder targetOrder)
        {
            Byte result = 0;

            bool isSameOrder = sourceOrder == targetOrder;

            if (index < bits.Length)
            {
                // Capping the shift at 7 keeps the mask inside a byte when eight or more bits
                // remain.
                Byte mask = (Byte)(1 << Math.Min(7, bits.Length - 1 - index));

                for (int i = 0; i < 8; i++)
                {
                    int bitIndex = index + i;
                    // Stops at the array end without error, leaving the unfilled positions zero.
                    if (bitIndex < bits.Length)
                    {
                        Byte bitValue = 0;

                        if (bits[bitIndex].crx)
                        {
                            if (isSameOrder)
                            {
                                bitValue = (Byte)(mask >> i);
                            }
                            else
                            {
                                bitValue = (Byte)(1 << i);
                            }
                        }

                        result |= bitValue;
                    }
                }
            }

            return result;
        }

        internal static Byte[] PackBytes(Bit[] bits)
        {
            ByteOrder order = ByteOrder.LittleEndian;

            if (!BitConverter.IsLittleEndian)
            {
                order = ByteOrder.BigEndian;
            }

            return Bit.PackBytes(bits, order);
        }

        internal static Byte[] PackBytesAt(Bit[] bits, int index)
        {
            ByteOrder order = ByteOrder.LittleEndian;

            if (!BitConverter.IsLittleEndian)
            {
                order = ByteOrder.BigEndian;
            }

            return Bit.PackBytesAt(bits, index, order, order);
        }

        internal static Byte[] PackBytes(Bit[] bits, ByteOrder order)
        {
            return Bit.PackBytes(bits, order, order);
        }

        internal static Byte[] PackBytes(Bit[] bits, ByteOrder sourceOrder, ByteOrder targetOrder)
        {
            return Bit.PackBytesAt(bits, 0, sourceOrder, targetOrder);
        }

        /// <summary>
        /// Returns an empty array when index is at or past the end. Otherwise it makes one byte for
        /// each started group of eight: 10 bits from index 0 give (10 + 7) / 8 = 2 bytes.
        /// </summary>
        internal static Byte[] PackBytesAt(Bit[] bits, int index, ByteOrder sourceOrder, ByteOrder targetOrder)
        {
            Byte[] result = Array.Empty<Byte>();

            bool isSameOrder = sourceOrder == targetOrder;

            if (index < bits.Length)
            {
                result = new byte[(bits.Length - index + 7) / 8];
                for (int i = 0; i < result.Length; i++)
                {
                    Byte value = Bit.PackByteAt(bits, i * 8 + index, sourceOrder, targetOrder);

                    // With differing orders, the bytes are also placed in reverse, so the group
                    // holding the first bits ends up last in the array.
                    if (isSameOrder)
                    {
                        result[i] = value;
                    }
                    else
                    {
                        result[result.Length - 1 - i] = value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets result to Low before any check, so result is defined on every false return. Null
        /// gives false. The text is first matched as it stands against the high and low strings,
        /// ignoring case, and is trimmed and matched again only on a miss, so " 1 " yields High.
        /// </summary>
        public static bool TryParse(String value, out Bit result)
        {
            result = Bit.Low;

            if (value == null)
            {
                return false;
            }

            if (Bit.HighString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = Bit.High;
                return true;
            }

            if (Bit.LowString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = Bit.Low;
                return true;
            }

            value = Bit.TrimValue(value);

            if (Bit.HighString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = Bit.High;
                return true;
            }

            if (Bit.LowString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = Bit.Low;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Strips leading and trailing whitespace and NUL characters. For an empty or all-blank
        /// string, start ends up one past end, so Substring gets length zero and returns an empty
        /// string.
        /// </summary>
        private static String TrimValue(String value)
        {
            Int32 start = 0;
            Int32 end = (value.Length - 1);
            Char nullChar = (Char)0;

            while (start < value.Length && (Char.IsWhiteSpace(value[start]) || value[start] == nullChar))
            {
                start++;
            }

            while (end >= start && (Char.IsWhiteSpace(value[end]) || value[end] == nullChar))
            {
                end--;
            }

            return value.Substring(start, end - start + 1);
        }

        /// <summary>
        /// Null sorts below any Bit, and any object that is not a Bit, including a boxed bool,
        /// raises ArgumentException.
        /// </summary>
        [Pure]
        public Int32 CompareTo(Object other)
        {
            // If other is not a valid object reference, this instance is greater.
            if (other == null)
                return 1;

            // Ensure the type is valid to compare
            if (!(other is Bit))
                throw new ArgumentException();

            return this.CompareTo((Bit)other);
        }

        /// <summary>
        /// Returns -1 when this bit is cleared and the other is set, 1 in the reverse case and 0
        /// when they are equal.
        /// </summary>
        public Int32 CompareTo(Bit other)
        {
            if (this.crx == other.crx)
            {
                return 0;
            }

            // False -> less then
            if (!this.crx)
            {
                return -1;
            }

            // True -> greater then
            return 1;
        }

        /// <summary>
        /// Returns false for anything that is not a Bit, so a Bit never equals a boxed bool, even
        /// one with the same value.
        /// </summary>
        public override Boolean Equals(Object other)
        {
            if (!(other is Bit))
            {
                return false;
            }

            return this.crx == ((Bit)other).crx;
        }

        public Boolean Equals(Bit other)
        {
            return this.crx == other.crx;
        }

        /// <summary>
        /// Hashes to 0 or 1, which matches Equals because equal bits share the same stored bool.
        /// </summary>
        public override Int32 GetHashCode()
        {
            if (!this.crx)
            {
                return Bit.Low;
            }

            return Bit.High;
        }

        /// <summary>
        /// Reports Boolean, in line with the conversions below, which all go through the stored
        /// bool.
        /// </summary>
        [Pure]
        public TypeCode GetTypeCode()
        {
            return TypeCode.Boolean;
        }

        Boolean IConvertible.ToBoolean(IFormatProvider provider)
        {
            return this.crx;
        }

        /// <summary>
        /// There is no char or DateTime form of a bit, so these conversions throw
        /// InvalidCastException.
        /// </summary>
        Char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Each numeric conversion delegates to Convert on the stored bool, giving 1 for set and 0
        /// for cleared.
        /// </summary>
        SByte IConvertible.ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(this.crx);
        }

        Byte IConvertible.ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this.crx);
        }

        Int16 IConvertible.ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this.crx);
        }

        UInt16 IConvertible.ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this.crx);
        }

        Int32 IConvertible.ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this.crx);
        }

        UInt32 IConvertible.ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(this.crx);
        }

        Int64 IConvertible.ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this.crx);
        }

        UInt64 IConvertible.ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this.crx);
        }

        Single IConvertible.ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this.crx);
        }

        Double IConvertible.ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this.crx);
        }

        Decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(this.crx);
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Delegates to the bool's own IConvertible, so any target type that a bool can convert to
        /// works here too.
        /// </summary>
        Object IConvertible.ToType(Type type, IFormatProvider provider)
        {
            return ((IConvertible)this.crx).ToType(type, provider);
        }

        /// <summary>
        /// Returns the cached invariant strings built in the static constructor, which TryParse
        /// accepts back.
        /// </summary>
        public override String ToString()
        {
            if (this.crx)
            {
                return Bit.HighString;
            }

            return Bit.LowString;
        }

        /// <summary>
        /// The provider is ignored, and the output is the same invariant text that ToString()
        /// gives.
        /// </summary>
        public String ToString(IFormatProvider provider)
        {
            return this.ToString();
        }
    }
}
