/*
 * Wraps a single boolean as a Bit value that converts implicitly to and from bool and the integer
 * types, orders false below true, parses the texts True and False, and packs arrays of bits into
 * bytes. The packing methods all end in ToByteFrom, which builds one byte from up to eight
 * consecutive array entries; ToBytesFrom calls it once per group of eight and stores each byte
 * forward or reversed. The overloads taking zero or one byte order pass the same order as source
 * and target, so they always take the same-order path. High, Low, HighString and LowString are set
 * once by the static constructor and read by conversions, parsing, hashing and ToString.
 */
namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    ///   Serves as a data type identifier for bit data used by the OPC Unified 
    ///   Architecture protocol.
    /// </summary>
    public struct Bit : IComparable, IConvertible
    {
        /// <summary>
        ///   The value <c>1</c> (<c>true</c>).
        /// </summary>
        public static readonly int High;

        /// <summary>
        ///   The value <c>0</c> (<c>false</c>).
        /// </summary>
        public static readonly int Low;


        /// <summary>
        ///   The <see cref="string"/> representation of the <see cref="High"/> 
        ///   constant.
        /// </summary>
        public static readonly string HighString;

        /// <summary>
        ///   The <see cref="string"/> representation of the <see cref="Low"/> 
        ///   constant.
        /// </summary>
        public static readonly string LowString;


        /// <summary>
        ///   The <see cref="bool"/> value of the <see cref="Bit"/> data.
        /// </summary>
        private readonly bool state;


        static Bit()
        {
            // High and Low are the integer results of converting a Bit to int, and Low is the zero
            // that every integer-to-Bit conversion tests against.
            Bit.High = 1;
            Bit.Low = 0;

            // bool.ToString yields "True" and "False", the same texts TryParse accepts, so
            // ToString output parses back to the same Bit.
            Bit.HighString = true.ToString();
            Bit.LowString = false.ToString();
        }

        [System.Diagnostics.DebuggerStepThrough]
        private Bit(bool value)
        {
            // state is the only instance data, so default(Bit) holds false and equals
            // (Bit)Bit.Low.
            this.state = value;
        }


        [System.Diagnostics.DebuggerStepThrough]
        public static bool operator <(Bit left, Bit right)
        {
            // CompareTo orders false before true, so (Bit)false < (Bit)true holds and two equal
            // states give false.
            return left.CompareTo(right) < 0;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static bool operator <=(Bit left, Bit right)
        {
            return left.CompareTo(right) <= 0;
        }


        [System.Diagnostics.DebuggerStepThrough]
        public static bool operator !=(Bit left, Bit right)
        {
          // Built on == so that == and != always agree with Equals.
          return !(left == right);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static bool operator ==(Bit left, Bit right)
        {
            return left.Equals(right);
        }


        [System.Diagnostics.DebuggerStepThrough]
        public static bool operator >(Bit left, Bit right)
        {
            // Swapping the operands reuses < and <= instead of separate comparisons, so all four
            // orderings rest on CompareTo.
            return right < left;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static bool operator >=(Bit left, Bit right)
        {
            return right <= left;
        }


        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(bool value)
        {
            return new Bit(value);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(byte value)
        {
          // Any non-zero value maps to true, not only 1: (Bit)(byte)2 is true, and converting it
          // back to int gives 1.
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(sbyte value)
        {
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(short value)
        {
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(ushort value)
        {
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(int value)
        {
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(uint value)
        {
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(long value)
        {
          return new Bit(value != Bit.Low);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator Bit(ulong value)
        {
          // The cast lets the ulong be compared with zero, since C# has no built-in comparison
          // between ulong and int.
          return new Bit(value != (uint)Bit.Low);
        }


        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator bool(Bit value)
        {
            return value.state;
        }


        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator int(Bit value)
        {
            // Always exactly 1 or 0, whatever integer the Bit was created from.
            return value.state ? Bit.High : Bit.Low;
        }


        /// <summary>
        ///   Parses the specified <see cref="string"/> and converts it to its 
        ///   <see cref="Bit"/> representation.
        /// </summary>
        /// <param name="value">
        ///   A <see cref="string"/> with the <see cref="bool"/> representation
        ///   of the <see cref="Bit"/> to convert.
        /// </param>
        /// <returns>
        ///   The <see cref="Bit"/> value represented by the specified 
        ///   <see cref="string"/>.
        /// </returns>
        public static Bit Parse(string value)
        {
            ArgumentValidator.NotNull(value, nameof(value), false);

            Bit result = (Bit)Bit.Low;
            // Any text TryParse rejects, such as "1" or an empty string, ends here as a
            // FormatException; the Low value assigned above is overwritten through the out
            // parameter.
            if (!Bit.TryParse(value, out result))
                throw new FormatException();
            return result;
        }


        internal static byte ToByte(Bit[] values)
        {
            // ToByteOrdered passes this one order as both source and target, so ToByteFrom only
            // sees them as equal and the chosen value has no effect on the result.
            ByteOrder endian = BitConverter.IsLittleEndian
                ? ByteOrder.BigEndian
                : ByteOrder.LittleEndian;

            return Bit.ToByteOrdered(values, endian);
        }

        internal static byte ToByteAt(Bit[] values, int index)
        {
            ByteOrder endian = BitConverter.IsLittleEndian
                ? ByteOrder.BigEndian
                : ByteOrder.LittleEndian;

            // Source and target are the same order, so the first entry of the group lands in the
            // highest bit the group fills.
            return Bit.ToByteFrom(values, index, endian, endian);
        }

        internal static byte ToByteOrdered(Bit[] values, ByteOrder order)
        {
            return Bit.ToByteWithOrder(values, order, order);
        }
        internal static byte ToByteWithOrder(Bit[] values, ByteOrder sourceOrder, ByteOrder targetOrder)
        {
            return Bit.ToByteFrom(values, 0, sourceOrder, targetOrder);
        }
        internal static byte ToByteFrom(
            Bit[] values, int index,
            ByteOrder sourceOrder,
            ByteOrder targetOrder)
        {
            // Stays 0 when index is at or past the end, so an empty array or an out-of-range start
            // yields 0.
            byte result = 0;

            bool sameEndianness = sourceOrder == targetOrder;
            // Create a mask byte with the first 0-7 bits set.
            if (index < values.Length)
            {
                // firstMask is the highest bit the group fills: 3 entries from index 0 give 2^2 =
                // 4, and 8 or more remaining give 2^7 = 128. The exponent cannot be negative
                // because index is below Length here.
                byte firstMask = (byte)(Math.Pow(2, Math.Min(7, (values.Length - 1) - index)));
                for (int i = 0; i < 8; i++)
                {
                    int arrayIndex = index + i;
                    // Entries past the end are skipped, so a final group shorter than eight leaves
                    // the remaining positions clear.
                    if (arrayIndex < values.Length)
                    {
                        byte bit = 0;
                        // Set bit to 1 if the value is true.
                        if (values[arrayIndex])
                        {
                            // if the endianness is the same, we should
                            // shift the first bit to the right, otherwise
                            // shift to the left.
                            if (sameEndianness)
                            {
                                // Same order: values[index] goes to firstMask and each later entry
                                // one bit lower, so true,false,true gives 4|1 = 5 and
                                // true,true,false gives 4|2 = 6.
                                bit = (byte)(firstMask >> i);
                            }
                            else
                            {
                                // Differing orders: values[index] goes to bit 0 and later entries
                                // upward, so true,false,true still gives 5 but true,true,false
                                // gives 1|2 = 3.
                                bit = (byte)(1 << i);
                            }
                        }

                        // Set the bit in the target mask using an inclusive OR.
                        result |= bit;
                    }
                }
            }
            return result;
        }

        internal static byte[] ToBytes(Bit[] values)
        {
            // As in ToByte, this single order becomes both source and target, so the value chosen
            // does not change the bytes produced.
            ByteOrder endie = BitConverter.IsLittleEndian
                ? ByteOrder.BigEndian
                : ByteOrder.LittleEndian;

            return Bit.ToBytesOrdered(values, endie);
        }

        internal static byte[] ToBytesAt(Bit[] values, int startIndex)
        {
            ByteOrder endie = BitConverter.IsLittleEndian
                ? ByteOrder.BigEndian
                : ByteOrder.LittleEndian;

            // Same order for source and target, so the bytes come out in array order.
            return Bit.ToBytesFrom(values, startIndex, endie, endie);
        }

        internal static byte[] ToBytesOrdered(Bit[] values, ByteOrder byteOrder)
        {
            return Bit.ToBytesWithOrder(values, byteOrder, byteOrder);
        }

        internal static byte[] ToBytesWithOrder(Bit[] values, ByteOrder sourceByteOrder, ByteOrder targetByteOrder)
        {
            return Bit.ToBytesFrom(values, 0, sourceByteOrder, targetByteOrder);
        }

        internal static byte[] ToBytesFrom(Bit[] values, int startIndex,
            ByteOrder sourceByteOrder,
            ByteOrder targetByteOrder)
        {
            byte[] bytes = Array.Empty<byte>();

            // Create mask bytes with the first 0-7 bits set.
            bool sameEndianness = sourceByteOrder == targetByteOrder;
            if (startIndex < values.Length)
            {
                // One byte per started group of eight: 10 entries from index 0 give ceil(10 / 8) =
                // 2 bytes.
                bytes = new byte[(int)Math.Ceiling((double)(values.Length - startIndex) / 8)];

                for (int b = 0; b < bytes.Length; b++)
                {
                    // Group b starts at startIndex + 8b; with 10 entries the second group holds
                    // values[8] and values[9], whose firstMask is 2, so in the same-order case
                    // they become bits 1 and 0.
                    byte mask = Bit.ToByteFrom(values, (b * 8) + startIndex, sourceByteOrder, targetByteOrder);

                    // if the same endianness, we need to set the byte-array
                    // to first position. Otherwise insert from behind to
                    // consider endianness.
                    if (sameEndianness)
                    {
                        bytes[b] = mask;
                    }
                    else
                    {
                        // With differing orders the group bytes are stored last to first, so the
                        // group starting at startIndex becomes the final byte.
                        bytes[(bytes.Length - 1) - b] = mask;
                    }

                }
            }

            // Empty when startIndex is at or past Length.
            return bytes;
        }

        /// <summary>
        ///   Converts the specified <see cref="string"/> to its <see cref="Bit"/> 
        ///   value.
        /// </summary>
        /// <param name="value">
        ///   A <see cref="string"/> with a <see cref="Bit"/> representation.
        /// </param>
        /// <param name="result">
        ///   When the method returns, contains the <see cref="Bit"/> value 
        ///   equivalent to the value contained in the specified <see cref="string"/>, if 
        ///   the conversion succeeded, or zero if the conversion failed. This 
        ///   parameter is passed uninitialized; any value originally supplied 
        ///   in result will be overwritten.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the conversion succeeded; otherwise, <c>false</c>.
        /// </returns>
        public static bool TryParse(string value, out Bit result)
        {
            // Set first so that every failing path leaves result false.
            result = (Bit)Bit.Low;
            if (value == null)
            {
                return false;
            }

            // The untrimmed text is tried first; the comparison ignores case, so "TRUE" and "true"
            // both succeed.
            if (bool.TrueString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = (Bit)Bit.High;
                return true;
            }

            if (bool.FalseString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = (Bit)Bit.Low;
                return true;
            }

            // Trim invalid characters and retry.
            value = Bit.Trim(value);
            // After trimming, text such as " true\0" matches as well; numeric text such as "1"
            // never matches.
            if (bool.TrueString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = (Bit)Bit.High;
                return true;
            }

            if (bool.FalseString.Equals(value, StringComparison.OrdinalIgnoreCase))
            {
                result = (Bit)Bit.Low;
                return true;
            }

            return false;
        }


        private static string Trim(string s)
        {
            int sourceStart = 0;
            // For an empty string sourceEnd starts at -1, the loops below do nothing, and
            // Substring(0, 0) returns an empty string.
            int sourceEnd = s.Length - 1;

            // NUL characters are stripped together with whitespace, but only at the two ends and
            // never from inside the text.
            char invalidChar = '\0';

            for (; sourceStart < s.Length; sourceStart++)
            {
                if (!char.IsWhiteSpace(s[sourceStart]) && s[sourceStart] != invalidChar)
                    break;
            }

            // The scan stops at sourceStart, so for an all-whitespace string of length n sourceEnd
            // stays at n - 1 and Substring(n, 0) returns an empty string.
            for (; sourceEnd >= sourceStart; sourceEnd--)
            {
                if (!char.IsWhiteSpace(s[sourceEnd]) && s[sourceEnd] != invalidChar)
                    break;
            }

            return s.Substring(sourceStart, sourceEnd - sourceStart + 1);
        }


        public int CompareTo(object other)
        {
            // null sorts before any Bit, as the IComparable convention expects.
            if (other == null)
                return 1;

            // Any non-null argument that is not a boxed Bit throws instead of being compared.
            if (!(other is Bit))
                throw new ArgumentException();

            return this.CompareTo((Bit)other);
        }

        public int CompareTo(Bit other)
        {
            if (this.state == other.state)
                return 0;

            // Reached only when the states differ, so false compares as -1 and true as +1.
            return !this.state
                ? -1
                : +1;
        }


        public override bool Equals(object other)
        {
            // A boxed bool is not a Bit, so Equals((object)true) is false even when state is true.
            if (!(other is Bit))
                return false;

            return this.state == ((Bit)other).state;
        }

        public bool Equals(Bit other)
        {
            return this.state == other.state;
        }


        public override int GetHashCode()
        {
            // The hash is 1 or 0, so it depends only on state, just as Equals does.
            return this.state
                ? Bit.High
                : Bit.Low;
        }


        public TypeCode GetTypeCode()
        {
            // Reports the type code of the wrapped bool.
            return TypeCode.Boolean;
        }


        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return this.state;
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            // char and DateTime have no mapping from a bit, so both of these conversions throw
            // InvalidCastException.
            throw new InvalidCastException();
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            // The numeric conversions use Convert's bool overloads, giving 1 for true and 0 for
            // false.
            return Convert.ToSByte(this.state);
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this.state);
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this.state);
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this.state);
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this.state);
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(this.state);
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this.state);
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this.state);
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this.state);
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this.state);
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(this.state);
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Other target types are handled by the bool's own IConvertible, so converting to
            // string yields "True" or "False".
            return ((IConvertible)this.state).ToType(conversionType, provider);
        }


        public override string ToString()
        {
            return this.state
                ? Bit.HighString
                : Bit.LowString;
        }

        public string ToString(IFormatProvider provider)
        {
            // provider is ignored; the result is always HighString or LowString.
            return this.ToString();
        }
    }
}
