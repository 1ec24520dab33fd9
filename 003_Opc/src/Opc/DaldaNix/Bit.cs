/*
 * Represents a single binary value stored as a Boolean, printed and parsed as High or Low. It
 * converts implicitly from Boolean and from every integer type, where any nonzero value becomes
 * High, and back to Boolean or to Int32 as 1 or 0. Comparison puts Low before High, and the
 * internal ToByte and ToBytes helpers pack a Bit array into bytes, with the platform byte order as
 * the default for both source and destination order.
 */
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    public struct Bit
        : IComparable, IConvertible, IComparable<Bit>, IEquatable<Bit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const String HighLiteral = "High";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private const String LowLiteral = "Low";

        /// <summary>
        /// Backing value; default(Bit) holds false and so is Low.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Boolean value;

        [DebuggerStepThrough]
        private Bit(Boolean value)
        {
            this.value = value;
        }

        /// <summary>
        /// Numeric forms of the two states, used by the Int32 conversion, GetHashCode and the
        /// nonzero tests in the implicit conversions.
        /// </summary>
        public static readonly Int32 High = 1;
        public static readonly Int32 Low = 0;
        public static readonly String HighString = "High";
        public static readonly String LowString = "Low";

        [DebuggerStepThrough]
        public static Boolean operator <(Bit left, Bit right)
            => left.CompareTo(right) < 0;

        [DebuggerStepThrough]
        public static Boolean operator <=(Bit left, Bit right)
            => left.CompareTo(right) <= 0;

        [DebuggerStepThrough]
        public static Boolean operator !=(Bit left, Bit right)
            => !(left == right);

        [DebuggerStepThrough]
        public static Boolean operator ==(Bit left, Bit right)
            => left.Equals(right);

        /// <summary>
        /// The greater-than forms swap the operands of the less-than operators, so all four follow
        /// CompareTo.
        /// </summary>
        [DebuggerStepThrough]
        public static Boolean operator >(Bit left, Bit right)
            => right < left;

        [DebuggerStepThrough]
        public static Boolean operator >=(Bit left, Bit right)
            => right <= left;

        [DebuggerStepThrough]
        public static implicit operator Bit(Boolean value)
            => new Bit(value);

        /// <summary>
        /// Any nonzero value is High, so 2 converts to High and then back to Int32 as 1; the
        /// original number is not kept.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator Bit(Byte value)
            => new Bit(value != Low);

        [DebuggerStepThrough]
        public static implicit operator Bit(SByte value)
            => new Bit(value != Low);

        [DebuggerStepThrough]
        public static implicit operator Bit(Int16 value)
            => new Bit(value != Low);

        [DebuggerStepThrough]
        public static implicit operator Bit(UInt16 value)
            => new Bit(value != Low);

        [DebuggerStepThrough]
        public static implicit operator Bit(Int32 value)
            => new Bit(value != Low);

        [DebuggerStepThrough]
        public static implicit operator Bit(UInt32 value)
            => new Bit(value != Low);

        [DebuggerStepThrough]
        public static implicit operator Bit(Int64 value)
            => new Bit(value != Low);

        /// <summary>
        /// The value is cast to Int64 first; numbers above Int64.MaxValue turn negative but stay
        /// nonzero, so they still give High.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator Bit(UInt64 value)
            => new Bit((Int64)value != Low);

        [DebuggerStepThrough]
        public static implicit operator Boolean(Bit value)
            => value.value;

        [DebuggerStepThrough]
        public static implicit operator Int32(Bit value)
            => value.value ? High : Low;

        public static Bit Parse(String value)
        {
            Guard.ArgumentNotNull(value, nameof(value));

            // Low converts through the implicit Int32 operator, and any text TryParse refuses
            // raises FormatException.
            Bit result = Low;

            if (!TryParse(value, out result))
                throw new FormatException();

            return result;
        }

        internal static Byte ToByte(Bit[] bits)
        {
            // Uses the platform order for both source and destination, so bits are packed the
            // same-order way described below.
            var order = BitConverter.IsLittleEndian ? BitOrder.LittleEndian : BitOrder.BigEndian;
            return ToByte(bits, order);
        }

        internal static Byte ToByte(Bit[] bits, Int32 startIndex)
        {
            var order = BitConverter.IsLittleEndian ? BitOrder.LittleEndian : BitOrder.BigEndian;
            return ToByte(bits, startIndex, order, order);
        }

        internal static Byte ToByte(Bit[] bits, BitOrder sourceEndianess)
            => ToByte(bits, sourceEndianess, sourceEndianess);

        internal static Byte ToByte(Bit[] bits, BitOrder sourceEndianess, BitOrder destinationEndianess)
            => ToByte(bits, 0, sourceEndianess, destinationEndianess);

        /// <summary>
        /// Packs up to eight bits from startIndex into one byte and returns 0 when startIndex is
        /// past the end. With equal orders the first bit lands on the highest of the positions in
        /// use, so bits 1,1,0 give 4+2=6; with different orders the first bit is the lowest, so the
        /// same bits give 1+2=3.
        /// </summary>
        internal static Byte ToByte(Bit[] bits, Int32 startIndex, BitOrder sourceEndianess, BitOrder destinationEndianess)
        {
            Byte result = 0;
            var sameOrder = sourceEndianess == destinationEndianess;

            if (startIndex < bits.Length)
            {
                // The top position is limited by how many bits remain: with three left the mask is
                // 4, with eight or more it is 128.
                var highMask = (Byte)(1 << Math.Min(7, bits.Length - 1 - startIndex));

                for (Int32 offset = 0; offset < 8; offset++)
                {
                    var bitIndex = startIndex + offset;

                    if (bitIndex < bits.Length && bits[bitIndex].value)
                        result |= sameOrder ? (Byte)(highMask >> offset) : (Byte)(1 << offset);
                }
            }

            return result;
        }

        internal static Byte[] ToBytes(Bit[] bits)
        {
            var order = BitConverter.IsLittleEndian ? BitOrder.LittleEndian : BitOrder.BigEndian;
            return ToBytes(bits, order);
        }

        internal static Byte[] ToBytes(Bit[] bits, Int32 startIndex)
        {
            var order = BitConverter.IsLittleEndian ? BitOrder.LittleEndian : BitOrder.BigEndian;
            return ToBytes(bits, startIndex, order, order);
        }

        internal static Byte[] ToBytes(Bit[] bits, BitOrder sourceEndianess)
            => ToBytes(bits, sourceEndianess, sourceEndianess);

        internal static Byte[] ToBytes(Bit[] bits, BitOrder sourceEndianess, BitOrder destinationEndianess)
            => ToBytes(bits, 0, sourceEndianess, destinationEndianess);

        /// <summary>
        /// Splits the bits into groups of eight from startIndex, rounding up, so 10 bits give 2
        /// bytes and the last byte holds 2 bits. When the orders differ the bytes are also stored
        /// back to front.
        /// </summary>
        internal static Byte[] ToBytes(Bit[] bits, Int32 startIndex, BitOrder sourceEndianess, BitOrder destinationEndianess)
        {
            var result = Array.Empty<Byte>();
            var sameOrder = sourceEndianess == destinationEndianess;

            if (startIndex < bits.Length)
            {
                result = new Byte[(bits.Length - startIndex + 7) / 8];

                for (Int32 index = 0; index < result.Length; index++)
                {
                    // For a final short group in same order, its bits end up right-aligned, since
                    // ToByte lowers the mask to the bits that remain.
                    var byteValue = ToByte(bits, index * 8 + startIndex, sourceEndianess, destinationEndianess);

                    if (sameOrder)
                        result[index] = byteValue;
                    else
                        result[result.Length - 1 - index] = byteValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares case-insensitively with High and Low, then again after trimming whitespace and
        /// NUL characters from both ends, so " high\0" parses as High. Null or any other text
        /// returns false with result Low.
        /// </summary>
        public static Boolean TryParse(String value, out Bit result)
        {
            result = Low;

            if (value == null)
                return false;

            if (HighLiteral.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = High;
                return true;
            }

            if (LowLiteral.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = Low;
                return true;
            }

            value = TrimWhiteSpaceAndNull(value);

            if (HighLiteral.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = High;
                return true;
            }

            if (LowLiteral.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = Low;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks inward from both ends; when every character is trimmed, start reaches Length and
        /// the substring is empty, as it is for empty input.
        /// </summary>
        private static String TrimWhiteSpaceAndNull(String value)
        {
            var start = 0;
            var end = value.Length - 1;
            var nullChar = '\0';

            for (; start < value.Length; start++)
            {
                if (!Char.IsWhiteSpace(value[start]) && value[start] != nullChar)
                    break;
            }

            for (; end >= start; end--)
            {
                if (!Char.IsWhiteSpace(value[end]) && value[end] != nullChar)
                    break;
            }

            return value.Substring(start, end - start + 1);
        }

        /// <summary>
        /// Null sorts before any Bit, and a non-Bit object raises ArgumentException.
        /// </summary>
        public Int32 CompareTo(Object other)
        {
            if (other == null)
                return 1;

            if (!(other is Bit))
                throw new ArgumentException();

            return this.CompareTo((Bit)other);
        }

        public Int32 CompareTo(Bit other)
        {
            if (this.value == other.value)
                return 0;

            // Low compares below High.
            return this.value ? 1 : -1;
        }

        public override Boolean Equals(Object other)
        {
            if (!(other is Bit))
                return false;

            return this.value == ((Bit)other).value;
        }

        public Boolean Equals(Bit other)
            => this.value == other.value;

        /// <summary>
        /// The hash is 1 or 0, matching Equals, which compares only the stored Boolean.
        /// </summary>
        public override Int32 GetHashCode()
            => this.value ? High : Low;

        /// <summary>
        /// Reports Boolean, and the IConvertible members below give 1 or 0 for numeric targets,
        /// while Char and DateTime raise InvalidCastException.
        /// </summary>
        public TypeCode GetTypeCode()
            => TypeCode.Boolean;

        Boolean IConvertible.ToBoolean(IFormatProvider provider)
            => this.value;

        Char IConvertible.ToChar(IFormatProvider provider)
            => throw new InvalidCastException();

        SByte IConvertible.ToSByte(IFormatProvider provider)
            => Convert.ToSByte(this.value);

        Byte IConvertible.ToByte(IFormatProvider provider)
            => Convert.ToByte(this.value);

        Int16 IConvertible.ToInt16(IFormatProvider provider)
            => Convert.ToInt16(this.value);

        UInt16 IConvertible.ToUInt16(IFormatProvider provider)
            => Convert.ToUInt16(this.value);

        Int32 IConvertible.ToInt32(IFormatProvider provider)
            => Convert.ToInt32(this.value);

        UInt32 IConvertible.ToUInt32(IFormatProvider provider)
            => Convert.ToUInt32(this.value);

        Int64 IConvertible.ToInt64(IFormatProvider provider)
            => Convert.ToInt64(this.value);

        UInt64 IConvertible.ToUInt64(IFormatProvider provider)
            => Convert.ToUInt64(this.value);

        Single IConvertible.ToSingle(IFormatProvider provider)
            => Convert.ToSingle(this.value);

        Double IConvertible.ToDouble(IFormatProvider provider)
            => Convert.ToDouble(this.value);

        Decimal IConvertible.ToDecimal(IFormatProvider provider)
            => Convert.ToDecimal(this.value);

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
            => throw new InvalidCastException();

        /// <summary>
        /// Other target types are handed to the stored Boolean's own conversion.
        /// </summary>
        Object IConvertible.ToType(Type type, IFormatProvider provider)
            => ((IConvertible)this.value).ToType(type, provider);

        /// <summary>
        /// The text produced here is what TryParse accepts, so ToString and Parse round-trip.
        /// </summary>
        public override String ToString()
            => this.value ? HighLiteral : LowLiteral;

        /// <summary>
        /// The provider is ignored.
        /// </summary>
        public String ToString(IFormatProvider provider)
            => this.ToString();
    }
}
